using System;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace InfinityCommon
{
    /// <summary>
    /// Table and Worksheet carry no DataMember, so they are not part of the data contract.
    /// </summary>
    [DataContract(Name = "Manufacturer", Namespace = "http://www.vendor.example")]
    public class Manufacturer : IComparable, IEquatable<Manufacturer>
    {
        #region Public Properties
        /// <summary>
        /// A false IsCustom is omitted from serialized output.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public bool IsCustom { get; set; }

        [DataMember]
        public string Name { get; set; }

        [XmlIgnore]
        public string Table { get; set; }

        [DataMember]
        public string Url { get; set; }

        [XmlIgnore]
        public object Worksheet { get; set; }
        #endregion

        #region Public Methods

        /// <summary>
        /// Compares two instances and returns an integer that indicates whether the first one precedes, follows, or occurs in the same position in the sort order as the second one.
        /// </summary>
        /// <returns>
        /// A 32-bit signed integer that indicates the relative order of the objects being compared. The return value has these meanings: 
        ///     - Value Meaning Less than zero: left precedes right in the sort order. 
        ///     - Zero: left occurs in the same position in the sort order as right. 
        ///     - Greater than zero: left follows right in the sort order. 
        /// </returns>
        /// <param name="left">An object to compare. </param>
        /// <param name="right">An object to compare. </param>
        public static int Compare(Manufacturer left, Manufacturer right)
        {
            // Null sorts before any instance, and two nulls compare equal.
            if (ReferenceEquals(left, right)) return 0;
            if (left == null) return -1;
            return left.CompareTo(right);
        }

        /// <summary>
        /// Makes a legal variable name from the given name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="privateName">if set to <c>true</c> [private name].</param>
        /// <returns></returns>
        public static string MakeLegalVariableName(string name, bool privateName)
        {
            if (name == null)
            {
                return name;
            }
            // The two removals run before the substitution. Keep this order if the patterns can
            // overlap.
            name = name.Replace("PATTERN_1", string.Empty);
            name = name.Replace("PATTERN_2", string.Empty);
            name = name.Replace("PATTERN_3", "REPLACEMENT_3");
            if (privateName)
            {
                // The first three characters, or fewer for short names, are lower-cased using the
                // current culture. For example, "ABCDef" becomes "abcDef". The rest is kept
                // unchanged.
                string lowerCaseName = name.ToLower(CultureInfo.CurrentCulture);
                int length = Math.Min(3, name.Length);
                name = lowerCaseName.Substring(0, length) + name.Substring(length);
            }
            return name;
        }

        /// <summary>
        ///     Determines whether the specified values are equal.
        /// </summary>
        /// <returns>
        ///     true if the specified objects are equal; otherwise, false.
        /// </returns>
        /// <param name="left">
        ///     First object to compare.
        /// </param>
        /// <param name="right">
        ///     second object to compare.
        /// </param>
        public static bool operator ==(Manufacturer left, Manufacturer right)
        {
            // ReferenceEquals avoids re-entering this operator. A null left side is equal only to
            // a null right side.
            return ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);
        }

        /// <summary>
        ///     Determines whether one instance is greater than another.
        /// </summary>
        /// <returns>
        ///     true if left&gt;right; otherwise false.
        /// </returns>
        /// <param name="left">
        ///     first object to compare.
        /// </param>
        /// <param name="right">
        ///     second object to compare.
        /// </param>
        public static bool operator >(Manufacturer left, Manufacturer right)
        {
            return Compare(left, right) > 0;
        }

        /// <summary>
        ///     Determines whether the specified values are NOT equal.
        /// </summary>
        /// <returns>
        ///     true if the specified objects are NOT equal; otherwise, false.
        /// </returns>
        /// <param name="left">
        ///     First object to compare.
        /// </param>
        /// <param name="right">
        ///     second object to compare.
        /// </param>
        public static bool operator !=(Manufacturer left, Manufacturer right)
        {
            return !(left == right);
        }

        /// <summary>
        ///     Determines whether one instance is smaller than another
        /// </summary>
        /// <returns>
        ///     True if left&lt;right; otherwise, false.
        /// </returns>
        /// <param name="left">
        ///     first object to compare.
        /// </param>
        /// <param name="right">
        ///     second object to compare.
        /// </param>
        public static bool operator <(Manufacturer left, Manufacturer right)
        {
            return Compare(left, right) < 0;
        }

        /// <summary>
        ///     Compares the current instance with another object of the same type.
        /// </summary>
        /// <returns>
        ///     A 32-bit signed integer that indicates the relative order of the objects being compared. The return value has these meanings: 
        ///     - Value Meaning Less than zero: This instance precedes obj in the sort order. 
        ///     - Zero: This instance occurs in the same position in the sort order as obj. 
        ///     - Greater than zero: This instance follows obj in the sort order. 
        /// </returns>
        /// <param name="manufacture">
        ///     An object to compare with this instance. 
        /// </param>
        public int CompareTo(object manufacture)
        {
            var manufacturer = manufacture as Manufacturer;
            // Any non-Manufacturer, including null, sorts before this instance. Names are compared
            // ordinally, so case matters.
            return manufacturer == null ? 1 :
                string.Compare(Name, manufacturer.Name, StringComparison.Ordinal);
        }

        /// <summary>
        ///     Determines whether the specified <see cref="T:Manufacturer" />, is equal to this instance.
        /// </summary>
        /// <returns>
        ///     <see langword="true" /> if the specified <see cref="T:Manufacturer" /> is equal to this instance; otherwise, <see langword="false" />.
        /// </returns>
        /// <param name="other">The <see cref="T:Manufacturer" /> to compare with the current <see cref="T:Manufacturer" />.</param>
        /// <filterpriority>2</filterpriority>
        public bool Equals(Manufacturer other)
        {
            // The != here goes through the overloaded operators. It still ends, because a null
            // left operand is settled by ReferenceEquals without calling Equals again.
            return other != null && string.Equals(Name, other.Name);
        }

        /// <summary>
        ///     Determines whether the specified object is equal to this instance.
        /// </summary>
        /// <returns>
        ///     true if the specified object is a <see cref="T:Manufacturer" /> with the same name; otherwise, false.
        /// </returns>
        /// <param name="manufacture">
        ///     An object to compare with this instance. 
        /// </param>
        public override bool Equals(object manufacture)
        {
            var manufacturer = manufacture as Manufacturer;
            if (manufacturer == null) return false;
            // Equality is by ordinal Name, so it always agrees with CompareTo and GetHashCode.
            return CompareTo(manufacturer) == 0;
        }

        /// <summary>
        /// Serves as a hash function for a particular type. 
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // This throws when Name is null. Changing Name after adding the instance to a hashed
            // collection makes it unfindable there.
            return Name.GetHashCode();
        }

        /// <summary>
        /// Returns a <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </returns>
        public override string ToString()
        {
            // This returns null when Name is unset.
            return Name;
        }

        #endregion
    }

    /// <summary>
    /// Instances order by BarrelLength first, then by Velocity.
    /// </summary>
    public class MuzzleVelocity : IComparable<MuzzleVelocity>
    {
        #region Public Properties
        public double BarrelLength { get; set; }

        public double Velocity { get; set; }
        #endregion

        #region Public Methods
        public static int Compare(MuzzleVelocity left, MuzzleVelocity right)
        {
            if (ReferenceEquals(left, right)) return 0;
            // Null sorts before any instance, and two nulls compare equal.
            if (left == null) return -1;
            return left.CompareTo(right);
        }

        /// <summary>
        /// Implements the == (equality) operator.
        /// </summary>
        /// <returns>
        /// true if left is equal to right; otherwise, false.
        /// </returns>
        /// <param name="left">
        /// Object on the left side of the operand.
        /// </param>
        /// <param name="right">
        /// Object on the right side of the operand.
        /// </param>
        public static bool operator ==(MuzzleVelocity left, MuzzleVelocity right)
        {
            return ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);
        }

        /// <summary>
        /// Implements the relational ">" operator.
        /// </summary>
        /// <returns>
        /// true if left is greater than right; otherwise, false.
        /// </returns>
        /// <param name="left">
        /// Object on the left side of the operand.
        /// </param>
        /// <param name="right">
        /// Object on the right side of the operand.
        /// </param>
        public static bool operator >(MuzzleVelocity left, MuzzleVelocity right)
        {
            return Compare(left, right) > 0;
        }

        /// <summary>
        /// Implements the != (inequality) operator.
        /// </summary>
        /// <returns>
        /// true if left is not equal to right; otherwise, false.
        /// </returns>
        /// <param name="left">
        /// Object on the left side of the operand.
        /// </param>
        /// <param name="right">
        /// Object on the right side of the operand.
        /// </param>
        public static bool operator !=(MuzzleVelocity left, MuzzleVelocity right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Implements the relational "&lt;" operator.
        /// </summary>
        /// <returns>
        /// true if left is less than right; otherwise, false.
        /// </returns>
        /// <param name="left">
        /// Object on the left side of the operand.
        /// </param>
        /// <param name="right">
        /// the object on the right side of the operand.
        /// </param>
        public static bool operator <(MuzzleVelocity left, MuzzleVelocity right)
        {
            return Compare(left, right) < 0;
        }

        /// <summary>
        /// Compares the current instance with another object of the same type.
        /// </summary>
        /// <returns>
        /// A 32-bit signed integer that indicates the relative order of the objects being compared. The return value has these meanings: 
        ///     - Value Meaning Less than zero: This instance precedes obj in the sort order. 
        ///     - Zero: This instance occurs in the same position in the sort order as obj. 
        ///     - Greater than zero: This instance follows obj in the sort order. 
        /// </returns>
        /// <param name="other">
        /// An obj to compare with this instance. 
        /// </param>
        public int CompareTo(MuzzleVelocity other)
        {
            // Null sorts before any instance, so this returns 1.
            if (other == null) return 1;
            int barrelLengthComparison = BarrelLength.CompareTo(other.BarrelLength);
            if (barrelLengthComparison != 0) return barrelLengthComparison;
            int velocityComparison = Velocity.CompareTo(other.Velocity);
            return velocityComparison;
        }

        /// <summary>
        ///     Determines whether the specified <see cref="T:System.Object"/>, is equal to this instance.
        /// </summary>
        /// <returns>
        ///     <see langword="true"/> if the specified <see cref="T:System.Object"/> is equal to this instance; otherwise, <see langword="false"/>.
        /// </returns>
        /// <param name="muzzleVelocity">
        ///     The <see cref="T:System.Object"/> to compare with the current <see cref="T:System.Object"/>.
        /// </param>
        /// <filterpriority>2</filterpriority>
        public override bool Equals(object muzzleVelocity)
        {
            // A non-MuzzleVelocity argument becomes null, compares as 1, and is therefore never
            // equal.
            return CompareTo(muzzleVelocity as MuzzleVelocity) == 0;
        }

        /// <summary>
        ///     Serves as a hash function for a particular type. 
        /// </summary>
        /// <returns>
        ///     A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // Equal pairs always hash alike. Swapped values such as (24, 2800) and (2800, 24) also
            // collide.
            return BarrelLength.GetHashCode() ^ Velocity.GetHashCode();
        }
        #endregion
    }
}
