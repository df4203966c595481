namespace InfinityCommon
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// calculates and stores distance which is constructed by type and data
    /// </summary>
    [DataContract]
    public class Distance
    {
        /// <summary>
        /// length multiplication factors
        /// </summary>
        private static readonly double[][] ConversionFactors;
        /// <summary>
        /// length value
        /// </summary>
        private double lengthValue;

        /// <summary>
        /// unit of the length value
        /// </summary>
        private DistanceUnit units;


        /// <summary>
        /// Initializes static members of the <see cref="Distance"/> class.
        /// </summary>
        static Distance()
        {
            // Rows are the source unit and columns the target unit, both indexed by the
            // DistanceUnit integer value, so a value in unit r becomes value *
            // ConversionFactors[r][c] in unit c. The entries fit the order inches, feet, yards,
            // miles, millimeters, centimeters, meters, kilometers at indexes 1 to 8. Row 0 and
            // column 0 are all zero, so any conversion into or out of index 0 yields 0. Example:
            // 24 inches to feet is 24 * (1 / 12) = 2. The metric entries follow 1 meter = 39.37
            // inches, so 39.37 * 0.0254000508001016 is about 1.0 and inch to millimeter values
            // round-trip. A new enum member needs both a new row and a new column.
            ConversionFactors = new[]
                                {
                                    new double[9],
                                    new[] { 0.0, 1.0, (1.0 / 12.0), (1.0 / 36.0), (1.0 / 63360.0), 25.4000508001016, 2.54000508001016, 0.0254000508001016, 0.0000254000508001016, },
                                    new[] { 0.0, 12.0, 1.0, (1.0 / 3.0), (1.0 / 5280.0), 304.8006096012192, 30.48006096012192, 0.3048006096012192, 0.0003048006096012192, },
                                    new[] { 0.0, 36.0, 3.0, 1.0, (1.0 / 1760.0), 914.4018288036576, 91.44018288036575, 0.9144018288036576, 0.0009144018288036576, },
                                    new[] { 0.0, 63360.0, 5280.0, 1760.0, 1.0, 1609347.2186944373, 160934.72186944375, 1609.3472186944373, 1.6093472186944373, },
                                    new[] { 0.0, 0.03937, 0.0032808333333333335, 0.0010936111111111112, 6.213699494949494E-07, 1.0, 0.1, 0.001, 0.000001, },
                                    new[] { 0.0, 0.3937, 0.032808333333333335, 0.010936111111111112, 6.213699494949495E-06, 10.0, 1.0, 0.01, 0.00001, },
                                    new[] { 0.0, 39.37, 3.2808333333333333, 1.093611111111111, 0.0006213699494949494, 1000.0, 100.0, 1.0, 0.001, },
                                    new[] { 0.0, 39370.0, 3280.8333333333335, 1093.611111111111, 0.6213699494949495, 1000000.0, 100000.0, 1000.0, 1.0, },
                                };
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Distance"/> class.
        /// </summary>
        public Distance()
            : this(DistanceUnit.Unknown, 0.0)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Distance"/> class.
        /// </summary>
        /// <param name="type">The type.</param>
        public Distance(DistanceUnit type)
            : this(type, 0.0)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Distance"/> class.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="data">The data.</param>
        public Distance(DistanceUnit type, double data)
        {
            this.units = type;
            this.lengthValue = data;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Distance"/> class.
        /// </summary>
        /// <param name="distance">The distance.</param>
        public Distance(Distance distance)
        {
            // A null source leaves the new instance at the field defaults: value 0 and the enum's
            // default unit.
            if (distance != null)
            {
                this.units = distance.SetUnits;
                this.lengthValue = distance.lengthValue;
            }
        }

        /// <summary>
        /// Gets or sets centimeters property
        /// </summary>
        public double Centimeters
        {
            get
            {
                // Converts from the stored unit on every read; nothing is cached, so a change to
                // Value shows up in every unit property.
                return this.CalculateLengthMeasurement(DistanceUnit.Centimeters);
            }

            set
            {
                // Writing a unit property converts into the stored unit rather than switching to
                // it, unless the stored unit is still Unknown.
                this.SetLengthMeasurement(DistanceUnit.Centimeters, value);
            }
        }

        /// <summary>
        /// Gets or sets feet property
        /// </summary>
        public double Feet
        {
            get
            {
                return this.CalculateLengthMeasurement(DistanceUnit.Feet);
            }

            set
            {
                this.SetLengthMeasurement(DistanceUnit.Feet, value);
            }
        }

        /// <summary>
        /// Gets or sets inches property
        /// </summary>
        public double Inches
        {
            get
            {
                return this.CalculateLengthMeasurement(DistanceUnit.Inches);
            }

            set
            {
                this.SetLengthMeasurement(DistanceUnit.Inches, value);
            }
        }

        /// <summary>
        /// Gets or sets Kilometers property
        /// </summary>
        public double Kilometers
        {
            get
            {
                return this.CalculateLengthMeasurement(DistanceUnit.Kilometers);
            }

            set
            {
                this.SetLengthMeasurement(DistanceUnit.Kilometers, value);
            }
        }

        /// <summary>
        /// Gets or sets meters property
        /// </summary>
        public double Meters
        {
            get
            {
                return this.CalculateLengthMeasurement(DistanceUnit.Meters);
            }

            set
            {
                this.SetLengthMeasurement(DistanceUnit.Meters, value);
            }
        }

        /// <summary>
        /// Gets or sets miles property
        /// </summary>
        public double Miles
        {
            get
            {
                return this.CalculateLengthMeasurement(DistanceUnit.Miles);
            }

            set
            {
                this.SetLengthMeasurement(DistanceUnit.Miles, value);
            }
        }

        /// <summary>
        /// Gets or sets millimeters property
        /// </summary>
        public double Millimeters
        {
            get
            {
                return this.CalculateLengthMeasurement(DistanceUnit.Millimeters);
            }

            set
            {
                this.SetLengthMeasurement(DistanceUnit.Millimeters, value);
            }
        }

        /// <summary>
        /// Gets or sets the set units. The units can only be set while they are unknown.
        /// </summary>
        /// <value>The set units.</value>
        [DataMember]
        public DistanceUnit SetUnits
        {
            // Only SetUnits and Value carry DataMember, so a serialized Distance holds the raw
            // value and its unit, and the unit properties are recomputed from those two.
            get
            {
                return this.units;
            }

            set
            {
                // Any assignment throws once the unit is known, even of the same unit, so the unit
                // can be assigned only once and the stored value never changes meaning.
                if (this.units != DistanceUnit.Unknown)
                {
                    throw new NotSupportedException();
                }

                this.units = value;
            }
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        [DataMember]
        public double Value
        {
            get
            {
                return this.lengthValue;
            }

            set
            {
                // Stores the raw number in the stored unit with no conversion, unlike the
                // unit-named setters.
                this.lengthValue = value;
            }
        }

        /// <summary>
        /// Yards Property
        /// </summary>
        [IgnoreDataMember]
        public double Yards
        {
            get
            {
                return this.CalculateLengthMeasurement(DistanceUnit.Yards);
            }

            set
            {
                this.SetLengthMeasurement(DistanceUnit.Yards, value);
            }
        }

        /// <summary>
        /// Adds the specified distance 1.
        /// </summary>
        /// <param name="distance1">The distance 1.</param>
        /// <param name="distance2">The distance 2.</param>
        /// <returns>distance object</returns>
        public static Distance Add(Distance distance1, Distance distance2)
        {
            if (distance1 == null)
            {
                throw new ArgumentNullException("distance1");
            }

            if (distance2 == null)
            {
                throw new ArgumentNullException("distance2");
            }

            // The result keeps distance1's unit, and distance2 is converted into it first.
            // Example: 1 foot + 6 inches = 1 + 6 * (1 / 12) = 1.5 feet.
            return new Distance(distance1.SetUnits, distance1.lengthValue + distance2.CalculateLengthMeasurement(distance1.SetUnits));
        }

        /// <summary>
        /// Conversions the factor.
        /// </summary>
        /// <param name="from">From.</param>
        /// <param name="to">To.</param>
        /// <returns>conversion factor</returns>
        public static double ConversionFactor(DistanceUnit from, DistanceUnit to)
        {
            // Indexes straight into the table with no range check; a unit value outside 0 to 8
            // throws IndexOutOfRangeException.
            return ConversionFactors[(int)from][(int)to];
        }

        /// <summary>
        /// Decrements the specified distance.
        /// </summary>
        /// <param name="distance">The distance.</param>
        /// <returns>distance object</returns>
        public static Distance Decrement(Distance distance)
        {
            if (distance == null)
            {
                throw new ArgumentNullException("distance");
            }

            // Steps by 1 in the stored unit, so the size of the step depends on that unit: 1 foot
            // for a value in feet, 1 kilometer for one in kilometers.
            return new Distance(distance.SetUnits, distance.lengthValue - 1.0);
        }

        /// <summary>
        /// Divides the specified distance 1.
        /// </summary>
        /// <param name="distance1">The distance 1.</param>
        /// <param name="distance2">The distance 2.</param>
        /// <returns>Distance object</returns>
        public static Distance Divide(Distance distance1, Distance distance2)
        {
            if (distance1 == null)
            {
                throw new ArgumentNullException("distance1");
            }

            if (distance2 == null)
            {
                throw new ArgumentNullException("distance2");
            }

            // |x| < double.Epsilon holds only for an exact zero, and the test looks at distance2's
            // own value before it is converted.
            if (Math.Abs(distance2.lengthValue - 0.0) < double.Epsilon)
            {
                throw new DivideByZeroException();
            }

            // The quotient keeps distance1's unit label; units are not cancelled. Example: 6 feet
            // / 24 inches = 6 / 2 = 3, labeled feet.
            return new Distance(distance1.SetUnits, distance1.lengthValue / distance2.CalculateLengthMeasurement(distance1.SetUnits));
        }

        /// <summary>
        /// Increments the specified distance.
        /// </summary>
        /// <param name="distance">The distance.</param>
        /// <returns>Distance object</returns>
        public static Distance Increment(Distance distance)
        {
            if (distance == null)
            {
                throw new ArgumentNullException("distance");
            }

            return new Distance(distance.SetUnits, distance.lengthValue + 1.0);
        }

        /// <summary>
        /// Modulus of the specified distance 1.
        /// </summary>
        /// <param name="distance1">The distance 1.</param>
        /// <param name="distance2">The distance 2.</param>
        /// <returns>Distance type</returns>
        public static Distance Mod(Distance distance1, Distance distance2)
        {
            if (distance1 == null)
            {
                throw new ArgumentNullException("distance1");
            }

            if (distance2 == null)
            {
                throw new ArgumentNullException("distance2");
            }

            // There is no zero check here; by IEEE rules x % 0.0 gives NaN instead of throwing.
            return new Distance(distance1.SetUnits, distance1.lengthValue % distance2.CalculateLengthMeasurement(distance1.SetUnits));
        }

        /// <summary>
        /// Modulus of distances.
        /// </summary>
        /// <param name="distance1">The distance 1.</param>
        /// <param name="distance2">The distance 2.</param>
        /// <returns>distance object</returns>
        public static Distance Modulus(Distance distance1, Distance distance2)
        {
            return Distance.Mod(distance1, distance2);
        }

        /// <summary>
        /// Multiplies the specified distance 1.
        /// </summary>
        /// <param name="distance1">The distance 1.</param>
        /// <param name="distance2">The distance 2.</param>
        /// <returns>Multiplied distance</returns>
        public static Distance Multiply(Distance distance1, Distance distance2)
        {
            if (distance1 == null)
            {
                throw new ArgumentNullException("distance1");
            }

            if (distance2 == null)
            {
                throw new ArgumentNullException("distance2");
            }

            // As with Divide, the product is labeled with distance1's unit, not a squared unit.
            return new Distance(distance1.SetUnits, distance1.lengthValue * distance2.CalculateLengthMeasurement(distance1.SetUnits));
        }

        /// <summary>
        /// Negates the specified distance.
        /// </summary>
        /// <param name="distance1">The distance.</param>
        /// <returns>distance object</returns>
        public static Distance Negate(Distance distance1)
        {
            if (distance1 == null)
            {
                throw new ArgumentNullException("distance1");
            }

            return new Distance(distance1.SetUnits, -distance1.lengthValue);
        }

        /// <summary>
        /// Pluses the specified distance 1.
        /// </summary>
        /// <param name="distance1">The distance 1.</param>
        /// <returns>distance object</returns>
        public static Distance Plus(Distance distance1)
        {
            if (distance1 == null)
            {
                throw new ArgumentNullException("distance1");
            }

            // Returns a new instance rather than distance1 itself, so the result can be changed
            // without touching the operand.
            return new Distance(distance1.SetUnits, distance1.lengthValue);
        }

        /// <summary>
        /// Subtracts the specified distance 1.
        /// </summary>
        /// <param name="distance1">The distance 1.</param>
        /// <param name="distance2">The distance 2.</param>
        /// <returns>Distace object</returns>
        public static Distance Subtract(Distance distance1, Distance distance2)
        {
            if (distance1 == null)
            {
                throw new ArgumentNullException("distance1");
            }

            if (distance2 == null)
            {
                throw new ArgumentNullException("distance2");
            }

            return new Distance(distance1.SetUnits, distance1.lengthValue - distance2.CalculateLengthMeasurement(distance1.SetUnits));
        }

        /// <summary>
        /// Implements the operator +.
        /// </summary>
        /// <param name="distance1">The distance 1.</param>
        /// <param name="distance2">The distance 2.</param>
        /// <returns>Adds the distances</returns>
        public static Distance operator +(Distance distance1, Distance distance2)
        {
            return Distance.Add(distance1, distance2);
        }

        /// <summary>
        /// Implements the operator --.
        /// </summary>
        /// <param name="distance">The distance.</param>
        /// <returns>Distance type</returns>
        public static Distance operator --(Distance distance)
        {
            return Distance.Decrement(distance);
        }

        /// <summary>
        /// Implements the operator /.
        /// </summary>
        /// <param name="distance1">The distance 1.</param>
        /// <param name="distance2">The distance 2.</param>
        /// <returns>Distance type</returns>
        public static Distance operator /(Distance distance1, Distance distance2)
        {
            return Distance.Divide(distance1, distance2);
        }

        /// <summary>
        /// Implements the operator ==.
        /// </summary>
        /// <param name="distance1">The distance 1.</param>
        /// <param name="distance2">The distance 2.</param>
        /// <returns>true/false</returns>
        public static bool operator ==(Distance distance1, Distance distance2)
        {
            // object.Equals returns true for two nulls or the same reference, false when only one
            // is null, and otherwise calls Equals, which goes to AreEqual.
            return object.Equals(distance1, distance2);
        }

        /// <summary>
        /// Implements the operator ++.
        /// </summary>
        /// <param name="distance">The distance.</param>
        /// <returns>Distance type</returns>
        public static Distance operator ++(Distance distance)
        {
            return Distance.Increment(distance);
        }

        /// <summary>
        /// Implements the operator !=.
        /// </summary>
        /// <param name="distance1">The distance 1.</param>
        /// <param name="distance2">The distance 2.</param>
        /// <returns>true ot false</returns>
        public static bool operator !=(Distance distance1, Distance distance2)
        {
            // Written out by hand to keep the same null rules as ==: two nulls are equal, and one
            // null is not.
            if ((object)distance1 == null)
            {
                return (object)distance2 != null;
            }

            return !distance1.AreEqual(distance2);
        }

        /// <summary>
        /// Implements the operator %.
        /// </summary>
        /// <param name="distance1">The distance 1.</param>
        /// <param name="distance2">The distance 2.</param>
        /// <returns>Distance type</returns>
        public static Distance operator %(Distance distance1, Distance distance2)
        {
            return Distance.Modulus(distance1, distance2);
        }

        /// <summary>
        /// Implements the operator *.
        /// </summary>
        /// <param name="distance1">The distance 1.</param>
        /// <param name="distance2">The distance 2.</param>
        /// <returns>Distance type</returns>
        public static Distance operator *(Distance distance1, Distance distance2)
        {
            return Distance.Multiply(distance1, distance2);
        }

        /// <summary>
        /// Implements the operator -.
        /// </summary>
        /// <param name="distance1">The distance 1.</param>
        /// <param name="distance2">The distance 2.</param>
        /// <returns>subtracts one distance from another</returns>
        public static Distance operator -(Distance distance1, Distance distance2)
        {
            return Distance.Subtract(distance1, distance2);
        }

        /// <summary>
        /// Implements the operator -.
        /// </summary>
        /// <param name="distance1">The distance 1.</param>
        /// <returns>Returns negation of distance</returns>
        public static Distance operator -(Distance distance1)
        {
            return Distance.Negate(distance1);
        }

        /// <summary>
        /// Implements the operator +.
        /// </summary>
        /// <param name="distance1">The distance.</param>
        /// <returns>distance object</returns>
        public static Distance operator +(Distance distance1)
        {
            return Distance.Plus(distance1);
        }

        /// <summary>
        /// Equalses the specified obj.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <returns>true or false</returns>
        public override bool Equals(object obj)
        {
            // A non-Distance object becomes null through as, which AreEqual treats as not equal.
            return this.AreEqual(obj as Distance);
        }

        /// <summary>
        /// Gets the hash code.
        /// </summary>
        /// <returns>Integer value</returns>
        public override int GetHashCode()
        {
            // Hashing the inch value lets distances in different units that compare equal usually
            // hash alike; rounding to 6 decimals absorbs small conversion drift. Example: 1 foot
            // and 12 inches both hash the value 12.0.
            return Math.Round(this.Inches, 6).GetHashCode();
        }

        /// <summary>
        /// Converts the specified distance to a string
        /// </summary>
        /// <returns>the string</returns>
        public override string ToString()
        {
            // A fixed en-US culture keeps '.' as the decimal separator whatever the thread
            // culture, so 2.5 feet prints as "2.5 Feet".
            return string.Format(System.Globalization.CultureInfo.CreateSpecificCulture("en-US"), "{0} {1}", this.Value, this.SetUnits.ToString());
        }

        /// <summary>
        /// Checks whethe the objects are equal.
        /// </summary>
        /// <param name="other">The other distance.</param>
        /// <returns>true or false</returns>
        private bool AreEqual(Distance other)
        {
            if ((object)other == null)
            {
                return false;
            }

            if (this.SetUnits == other.SetUnits)
            {
                // With the same unit the comparison is exact, since |x| < double.Epsilon holds
                // only for a zero difference.
                return Math.Abs(this.lengthValue - other.lengthValue) < double.Epsilon;
            }

            // With different units, other is converted into this instance's unit and compared
            // within Constants.Epsilon, so the tolerance is measured in this unit and a == b can
            // differ from b == a near the limit.
            return Constants.Epsilon > Math.Abs(this.lengthValue - other.CalculateLengthMeasurement(this.units));
        }

        /// <summary>
        /// Calculates the length measurement.
        /// </summary>
        /// <param name="unit">The unit.</param>
        /// <returns>length measurement</returns>
        private double CalculateLengthMeasurement(DistanceUnit unit)
        {
            // The shortcut also matters for index 0, whose diagonal entry is 0 rather than 1.
            if (this.units == unit)
            {
                return this.lengthValue;
            }

            return this.lengthValue * ConversionFactors[(int)this.units][(int)unit];
        }

        /// <summary>
        /// Sets the length measurement.
        /// </summary>
        /// <param name="unit">The unit of the value.</param>
        /// <param name="value">The value.</param>
        private void SetLengthMeasurement(DistanceUnit unit, double value)
        {
            // An Unknown distance takes the unit of the first unit property written; after that
            // the stored unit stays fixed.
            if (this.units == DistanceUnit.Unknown)
            {
                this.units = unit;
            }

            // Otherwise the value is converted from the written unit into the stored one. Example:
            // stored in feet, setting Inches = 24 stores 24 * (1 / 12) = 2.
            this.lengthValue = (this.units != unit) ? (value * ConversionFactors[(int)unit][(int)this.units]) : value;
        }
    }
}
