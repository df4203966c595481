/*
 * Holds a speed as a number plus a VelocityUnit, and converts it between feet per second, miles
 * per hour, meters per second and kilometers per hour. The conversion factors go into a jagged
 * table, where the row is the integer value of the stored unit and the column is the integer value
 * of the target unit. Addition, equality, hashing and the unit properties all read values through
 * GetValue, which multiplies by one table entry. The stored unit can be assigned only while it is
 * still Unknown.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;
using InfinityCommon.Annotations;

namespace InfinityCommon
{
    [DataContract]
    public class Velocity
    {
        #region Constants

        /// <summary>
        /// Each factor pairs with its reverse, and the two multiply to about 1. For example, 3.6
        /// times 0.2777… gives 1.
        /// </summary>
        public const double FeetPerSecondToKilometersPerHour = 1.0972821945643891;
        public const double FeetPerSecondToMetersPerSecond = 0.3048006096012192;
        public const double FeetPerSecondToMilesPerHour = 0.6818181818181818;
        public const double KilometersPerHourToFeetPerSecond = 0.9113425925925925;
        public const double KilometersPerHourToMetersPerSecond = 0.2777777777777778;
        public const double KilometersPerHourToMilesPerHour = 0.6213699494949495;
        public const double MetersPerSecondToFeetPerSecond = 3.2808333333333333;
        public const double MetersPerSecondToKilometersPerHour = 3.6;
        public const double MetersPerSecondToMilesPerHour = 2.236931818181818;
        public const double MilesPerHourToFeetPerSecond = 1.4666666666666666;
        public const double MilesPerHourToKilometersPerHour = 1.6093472186944373;
        public const double MilesPerHourToMetersPerSecond = 0.44704089408178815;

        #endregion

        #region Static Functions

        #region Add

        /// <summary>
        /// The result keeps the first operand's units, and the second operand is converted into
        /// them. For example, 10 m/s + 36 km/h turns 36 km/h into 36 × 0.2777… = 10 m/s, which
        /// gives 20 m/s.
        /// </summary>
        public static Velocity Add([NotNull] Velocity velocity1,[NotNull] Velocity velocity2)
        {
            if (velocity1 == null) throw new ArgumentNullException("velocity1");
            if (velocity2 == null) throw new ArgumentNullException("velocity2");

            return new Velocity(velocity1.SetUnits, velocity1.GetValue(velocity1.SetUnits) + velocity2.GetValue(velocity1.SetUnits));
        }

        #endregion

        #region Plus

        /// <summary>
        /// Returns a new instance with the same unit and amount, so the caller never gets the
        /// original reference back.
        /// </summary>
        public static Velocity Plus([NotNull] Velocity velocity1)
        {
            if (velocity1 == null) throw new ArgumentNullException("velocity1");

            return new Velocity(velocity1.SetUnits, velocity1.Data);
        }

        #endregion

        #region Operators

        public static Velocity operator +(Velocity velocity1, Velocity velocity2)
        {
            return Add(velocity1, velocity2);
        }

        public static bool operator ==(Velocity velocity1, Velocity velocity2)
        {
            // The operands are cast to object so that the null tests do not call this operator
            // again. Two nulls are equal, and a single null is not equal to anything.
            if ((object) velocity1 == null) return (object) velocity2 == null;

            return velocity1.Equals(velocity2);
        }

        public static bool operator !=(Velocity velocity1, Velocity velocity2)
        {
            return !(velocity1 == velocity2);
        }

        public static Velocity operator +(Velocity velocity1)
        {
            return Plus(velocity1);
        }

        #endregion

        #endregion

        #region Members

        /// <summary>
        /// The outer index is the source unit and the inner index is the target unit. Row 0 is
        /// filled with zeros.
        /// </summary>
        private static readonly double[][] ConversionTable;

        private double amount;

        private VelocityUnit units;

        #endregion

        #region CTor

        static Velocity()
        {
            #region Set up conversion table

            // Rows 1 to 4 list their columns in the order feet per second, miles per hour, meters
            // per second, kilometers per hour. The diagonal entries are 1.
            ConversionTable = new double[5][];
            ConversionTable[0] = new double[5];


            ConversionTable[1] = new[]
                                     {
                                         0, 1, FeetPerSecondToMilesPerHour,
                                         FeetPerSecondToMetersPerSecond, FeetPerSecondToKilometersPerHour,
                                     };

            ConversionTable[2] = new[]
                                     {
                                         0, MilesPerHourToFeetPerSecond, 1,
                                         MilesPerHourToMetersPerSecond, MilesPerHourToKilometersPerHour,
                                     };
            ConversionTable[3] = new[]
                                     {
                                         0, MetersPerSecondToFeetPerSecond, MetersPerSecondToMilesPerHour,
                                         1, MetersPerSecondToKilometersPerHour,
                                     };

            ConversionTable[4] = new[]
                                     {
                                         0, KilometersPerHourToFeetPerSecond, KilometersPerHourToMilesPerHour,
                                         KilometersPerHourToMetersPerSecond, 1,
                                     };

            #endregion
        }

        #endregion

        #region Constructors

        public Velocity() : this(VelocityUnit.Unknown)
        {
        }

        public Velocity(VelocityUnit type) : this(type, 0)
        {
        }

        public Velocity(VelocityUnit type, double value)
        {
            units = type;
            amount = value;
        }

        /// <summary>
        /// Copies the unit and amount from another instance, and throws ArgumentNullException when
        /// given null.
        /// </summary>
        public Velocity([NotNull] Velocity value)
        {
            if (value != null)
            {
                units = value.SetUnits;
                amount = value.Data;
            }
            else
            {
                throw new ArgumentNullException("value");
            }
        }

        #endregion

        [DataMember]
        public double Data
        {
            get { return amount; }
            set { amount = value; }
        }

        public double FeetPerSecond
        {
            get { return GetValue(VelocityUnit.FeetPerSecond); }
        }

        public double KilometersPerHour
        {
            get { return GetValue(VelocityUnit.KilometersPerHour); }
        }

        public double MetersPerSecond
        {
            get { return GetValue(VelocityUnit.MetersPerSecond); }
        }

        public double MilesPerHour
        {
            get { return GetValue(VelocityUnit.MilesPerHour); }
        }

        [DataMember]
        public VelocityUnit SetUnits
        {
            get { return units; }
            set
            {
                // The unit can be set once, and only while it is Unknown. After that, every
                // assignment throws, even one that repeats the same unit.
                if (units != VelocityUnit.Unknown)
                {
                    throw new NotSupportedException("This object's distance units has already been set!");
                }

                units = value;
            }
        }

        #region Convert

        /// <summary>
        /// When the unit is Unknown, the table is skipped and the result is 0 in the target unit.
        /// Otherwise, for example, 10 km/h converted to MetersPerSecond gives 10 × 0.2777… =
        /// 2.777….
        /// </summary>
        public Velocity Convert(VelocityUnit convertTo)
        {
            var value = 0d;

            if (units != VelocityUnit.Unknown)
            {
                value = amount*ConversionTable[(int) units][(int) convertTo];
            }

            return new Velocity(convertTo, value);
        }

        #endregion

        #region GetValue

        /// <summary>
        /// When the units already match, the stored amount is returned unchanged, so rounding from
        /// the table never applies to it.
        /// </summary>
        private double GetValue(VelocityUnit units)
        {
            return this.units == units ? 
                amount : amount*ConversionTable[(int)this.units][(int)units];
        }

        #region Equals

        public override bool Equals(object velocity)
        {
            if (velocity == null || GetType() != velocity.GetType()) return false;

            var other = (Velocity) velocity;

            // The other value is converted into this instance's units and then compared within
            // Constants.Epsilon. For example, 3.6 km/h compared with 1 m/s becomes 3.6 × 0.2777… =
            // 1.0, so the two count as equal.
            return Math.Abs(other.GetValue(SetUnits) - this.amount) < Constants.Epsilon;
        }

        #endregion

        #region GetHashCode

        public override int GetHashCode()
        {
            // The hash is taken from the value in feet per second, rounded to six decimals. This
            // way, one speed stored in two different units gives the same hash whenever both
            // convert to the same rounded number.
            return Math.Round(FeetPerSecond, 6).GetHashCode();
        }
        
        #endregion

        #region ToString

        public override string ToString()
        {
            // Uses the invariant culture, so the decimal separator is always a period. For
            // example, the output looks like "12.5 MetersPerSecond".
            return string.Format(CultureInfo.InvariantCulture, "{0} {1}", Data, SetUnits);
        }
        
        #endregion

        #endregion
    }
}
