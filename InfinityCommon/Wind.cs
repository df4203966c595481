using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using InfinityCommon.Annotations;
using System.Xml.Serialization;

namespace InfinityCommon
{
    /// <summary>
    /// Defines the direction and velocity of the wind.
    /// </summary>
    public sealed class Wind: IComparable, INotifyPropertyChanged
    {
        #region Fields

        #region Private

        /// <summary>
        /// The crosswind.
        /// </summary>
        private double crosswind;

        /// <summary>
        /// The direction angle.
        /// </summary>
        private double direction;

        /// <summary>
        /// The directionAngle.
        /// </summary>
        private double directionAngle;

        /// <summary>
        /// Defines whether the <see cref="Crosswind"/> and 
        /// <see cref="Tailwind"/> need to be recalculated.
        /// </summary>
        private bool isWindRecalculationRequired;

        /// <summary>
        /// The horizontalVelocity.
        /// </summary>
        private Velocity horizontalVelocity;

        /// <summary>
        /// The startRange.
        /// </summary>
        private Distance startRange;

        /// <summary>
        /// The tailwind.
        /// </summary>
        private double tailwind;

        /// <summary>
        /// The verticalVelocity.
        /// </summary>
        private Velocity verticalVelocity;

        /// <summary>
        /// The verticalWind.
        /// </summary>
        private double verticalWind;

        /// <summary>
        /// The property changed.
        /// </summary>
        private PropertyChangedEventHandler propertyChanged;

        /// <summary>
        ///   Hours field.
        /// </summary>
        private int hours;

        /// <summary>
        ///   The is hidden field.
        /// </summary>
        private bool isHidden;

        /// <summary>
        ///   Minutes field.
        /// </summary>
        private int minutes;
        #endregion

        #endregion

        #region Constructors and Destructors

        /// <summary>
        ///   Initializes a new instance of the <see cref="Wind" /> class. 
        /// </summary>
        public Wind()
            : this(new Distance(DistanceUnit.Yards, 0.0))
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="Wind" /> class. 
        /// </summary>
        /// <param name = "startRange">Wind starting range. Measured in <see cref="Distance"/> units.</param>
        public Wind(Distance startRange)
            : this(startRange, 12.0, new Velocity(VelocityUnit.MilesPerHour), new Velocity(VelocityUnit.MilesPerHour))
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref = "Wind" /> class. 
        /// </summary>
        /// <param name="wind">The wind to copy.</param>
        public Wind(Wind wind)
        {
            // Copying a wind whose velocities are null also throws, from the Velocity copy
            // constructor.
            if (wind is null)
            {
                throw new ArgumentNullException(nameof(wind));
            }

            // Rebuilds degrees from the source's clock form (hours plus minutes/100). Clock hour 0
            // was stored as 12, so a source angle of 15 comes back as 12.3, which gives 30 * 12 +
            // 0.3 * 50 = 375. CalculateWind reduces that to 15 again.
            this.DirectionAngle = (30.0 * ((int)wind.directionAngle)) + ((wind.directionAngle - ((int)wind.directionAngle)) * 50.0);
            this.isWindRecalculationRequired = true;
            // The velocities are copied into new instances, so changing one wind's velocity Data
            // does not affect the other.
            this.HorizontalVelocity = new Velocity(wind.HorizontalVelocity);
            this.VerticalVelocity = new Velocity(wind.VerticalVelocity);
            this.startRange = wind.startRange;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Wind"/> class.
        /// </summary>
        /// <param name="startRange">Wind starting range. Measured in <see cref="Distance"/> units.</param>
        /// <param name="direction">Direction, from where the wind is blowing. The direction is
        /// measured in Clock notation, where 12 o'clock is North, 03 o'clock is East, 06 o'clock
        /// is South and 09 o'clock is West.</param>
        /// <param name="horizontalVelocity">The horizontal velocity.</param>
        /// <param name="verticalVelocity">The vertical velocity.</param>
        public Wind(Distance startRange, double direction, Velocity horizontalVelocity, Velocity verticalVelocity)
        {
            // Clock to degrees: each hour is 30 degrees, and the fraction holds minutes/100 at 0.5
            // degrees per minute. For example, 3.30 gives 90 + 0.30 * 50 = 105 degrees, and 12.0
            // gives 360.
            this.DirectionAngle = (30.0 * ((int)direction)) + ((direction - ((int)direction)) * 50.0);
            this.isWindRecalculationRequired = true;
            this.HorizontalVelocity = horizontalVelocity;
            this.VerticalVelocity = verticalVelocity;
            this.startRange = startRange;
        }

        #endregion


        #region Events

        /// <summary>
        ///   Notifies the System.ComponentModel.PropertyChangedEventHandler about chages in property
        ///   value. A property change notification.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Lock-free subscribe: if another thread changed the handler between the read and the
            // exchange, the loop retries with the new value so no subscription is lost.
            add
            {
                var current = this.propertyChanged;
                PropertyChangedEventHandler original;
                do
                {
                    original = current;
                    var combined = (PropertyChangedEventHandler)Delegate.Combine(original, value);
                    current = Interlocked.CompareExchange(ref this.propertyChanged, combined, original);
                }
                while (current != original);
            }

            // Same retry loop as add, so a concurrent add or remove cannot be overwritten.
            remove
            {
                var current = this.propertyChanged;
                PropertyChangedEventHandler original;
                do
                {
                    original = current;
                    var remaining = (PropertyChangedEventHandler)Delegate.Remove(original, value);
                    current = Interlocked.CompareExchange(ref this.propertyChanged, remaining, original);
                }
                while (current != original);
            }
        }

        #endregion


        #region Public Properties

        /// <summary>
        /// Gets the crosswind.
        /// </summary>
        /// <value>The crosswind.</value>
        [XmlIgnore]
        public double Crosswind
        {
            get
            {
                // The components are computed lazily, on first read after a change to the
                // direction or either velocity.
                if (this.isWindRecalculationRequired)
                {
                    this.CalculateWind();
                    // Only this getter raises a notification after recalculating. Tailwind and
                    // VerticalWind recalculate silently.
                    this.OnPropertyChanged(nameof(this.Crosswind));
                }

                return this.crosswind;
            }
        }

        /// <summary>
        /// Gets or sets the direction angle in degrees; Angle is measured clockwise with 0 at North.
        /// </summary>
        public double DirectionAngle
        {
            get
            {
                return this.direction;
            }

            set
            {
                // The cast truncates toward zero. For example, 105 gives 3 hours, and (105 - 90) /
                // 50 = 0.3 gives 30 minutes, so directionAngle becomes 3.3.
                double clockHours = ((int)(value / 30.0));
                double clockMinutes = (value - (clockHours * 30.0)) / 50.0;

                // Angles below 30 degrees fall in hour 0, which is shown as 12 o'clock on a clock
                // face. For example, 15 gives 12.3.
                if (Math.Abs(clockHours) < double.Epsilon)
                {
                    clockHours = 12;
                }

                this.directionAngle = clockHours + clockMinutes;

                this.Hours = (int)clockHours;
                this.Minutes = (int)(clockMinutes * 100);

                // The degrees are stored as given. Values of 360 or more are reduced only in
                // CalculateWind.
                this.direction = value;
                // Any direction change invalidates the cached components.
                this.isWindRecalculationRequired = true;
                this.OnPropertyChanged(nameof(this.DirectionAngle));
            }
        }

        /// <summary>
        /// Gets or sets the horizontal velocity. Horizontal velocity is measured in
        /// <see cref="Velocity"/> units and determines the strength/power of the wind.
        /// </summary>
        public Velocity HorizontalVelocity
        {
            get
            {
                return this.horizontalVelocity;
            }

            set
            {
                this.horizontalVelocity = value;
                this.isWindRecalculationRequired = true;
                this.OnPropertyChanged(nameof(this.HorizontalVelocity));
            }
        }

        /// <summary>
        ///   Gets or sets clock hours.
        /// </summary>
        [XmlIgnore]
        public int Hours
        {
            get
            {
                return this.hours;
            }

            // Hours and Minutes are only written by the DirectionAngle setter, so they always
            // match the last angle set.
            private set
            {
                this.hours = value;
            }
        }

        /// <summary>
        ///   Gets or sets a value indicating whether is hidden.
        ///   This value if set to true defines the behaviour of the wind control.
        ///   If set to false the default settings of the wind control
        ///   will apply.
        /// </summary>
        [XmlIgnore]
        public bool IsHidden
        {
            get
            {
                return this.isHidden;
            }

            set
            {
                this.isHidden = value;
            }
        }

        /// <summary>
        ///   Gets or sets minutes.
        /// </summary>
        [XmlIgnore]
        public int Minutes
        {
            get
            {
                return this.minutes;
            }

            private set
            {
                this.minutes = value;
            }
        }

        /// <summary>
        ///   Gets or sets the start range. The start range is the range, from where
        ///   the wind obtains its speed. Start range is usually set to 0 but could
        ///   be also set (for example) at 50 yards. When the start range is set
        ///   to, for example 50 yards, the wind will not have affect on the trajectory,
        ///   before the bullet would reach 50 yards range.
        /// </summary>
        /// <value>The start range.</value>
        [XmlIgnore]
        public Distance StartRange
        {
            get
            {
                return this.startRange;
            }

            set
            {
                // StartRange does not mark the components for recalculation, because CalculateWind
                // does not use it.
                this.startRange = value;
                this.OnPropertyChanged(nameof(this.StartRange));
            }
        }

        /// <summary>
        /// Gets the tailwind.
        /// </summary>
        [XmlIgnore]
        public double Tailwind
        {
            get
            {
                if (this.isWindRecalculationRequired)
                {
                    this.CalculateWind();
                }

                return this.tailwind;
            }
        }

        /// <summary>
        /// Gets or sets the vertical velocity. Vertical velocity is measured in
        /// <see cref="Velocity"/> units and determines the downward wind.
        /// </summary>
        public Velocity VerticalVelocity
        {
            get
            {
                return this.verticalVelocity;
            }

            set
            {
                this.verticalVelocity = value;
                this.isWindRecalculationRequired = true;
                this.OnPropertyChanged(nameof(this.VerticalVelocity));
            }
        }

        /// <summary>
        /// Gets the vertical wind.
        /// </summary>
        [XmlIgnore]
        public double VerticalWind
        {
            get
            {
                if (this.isWindRecalculationRequired)
                {
                    this.CalculateWind();
                }

                return this.verticalWind;
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        ///   Compares the values of two specified wind objects.
        /// </summary>
        /// <returns>Returns a signed number indicating the relative values of LEFT and RIGHT.</returns>
        /// <param name="left">The first value to compare.  May be null.</param>
        /// <param name="right">The second value to compare.  May be null.</param>
        public static int Compare(Wind left, Wind right)
        {
            // This also returns 0 when both are null.
            if (ReferenceEquals(left, right))
            {
                return 0;
            }

            // A null left operand sorts first. A null right operand gives 1 through CompareTo.
            return left is null ? -1 : left.CompareTo(right);
        }

        /// <summary>
        ///   Converts the angle values to the clock time notaion.
        /// </summary>
        /// <returns>Returns the hours and minutes as double.</returns>
        /// <param name = "angle">The angle.</param>
        public static double ConvertAngleToClock(double angle)
        {
            // Only one full turn is removed. For example, 360 becomes 0 and gives 12.0, and 105
            // gives 3.3.
            if (angle >= 360)
            {
                angle -= 360;
            }

            double clockHours = ((int)(angle / 30.0));
            double clockMinutes = (angle - (clockHours * 30.0)) / 50.0;

            if (Math.Abs(clockHours) < double.Epsilon)
            {
                clockHours = 12;
            }

            return clockHours + clockMinutes;
        }

        /// <summary>
        ///   Compares the two wind objects for equality.
        /// </summary>
        /// <returns>true if the two wind objects are
        ///   equal. Otherwise, false.</returns>
        /// <param name="left">The first value to compare.  May be null.</param>
        /// <param name="right">The second value to compare.  May be null.</param>
        public static bool operator ==(Wind left, Wind right)
        {
            return left is null ? right is null : left.Equals(right);
        }

        /// <summary>
        ///   Defines whether the left wind
        ///   is greater than the right one.
        /// </summary>
        /// <returns><see langword="true" /> if left is greater,
        /// otherwise <see langword="false" />.</returns>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        public static bool operator >(Wind left, Wind right)
        {
            return Compare(left, right) > 0;
        }

        /// <summary>
        ///   Compares the two wind objects for non-equality.
        /// </summary>
        /// <returns>true if the two wind objects are
        ///   not equal. Otherwise, false.</returns>
        /// <param name="left">The first value to compare.  May be null.</param>
        /// <param name="right">The second value to compare.  May be null.</param>
        public static bool operator !=(Wind left, Wind right)
        {
            return !(left == right);
        }

        /// <summary>
        ///   Defines whether the left wind
        ///   is less than the right one.
        /// </summary>
        /// <returns><see langword="true" /> if left is less,
        /// otherwise <see langword="false" />.</returns>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        public static bool operator <(Wind left, Wind right)
        {
            return Compare(left, right) < 0;
        }

        /// <summary>
        ///   Compares the current instance with another object of the same type and returns an integer
        ///   that indicates whether the position of the current instance precedes, follows,
        ///   or occurs in the same position in the sort order as the other object.
        /// </summary>
        /// <returns>A value that indicates the relative order of the objects being compared.
        ///   The return value has these meanings: Value Meaning Less than zero This instance precedes 
        /// obj in the sort order. Zero This instance occurs in the same position in the sort order as obj. 
        /// Greater than zero This instance follows obj in the sort order.</returns>
        /// <param name="wind">An object to compare with this instance.</param>
        public int CompareTo(object wind)
        {
            var other = wind as Wind;
            // Anything that is not a Wind, including null, sorts before this instance.
            return other is null ? 1 : this.StartRange.Yards.CompareTo(other.StartRange.Yards);
        }

        /// <summary>
        ///   Compares the current instance with another object of the same type and returns an integer
        ///   that indicates whether the position of the current instance precedes, follows,
        ///   or occurs in the same position in the sort order as the other object.
        /// </summary>
        /// <returns>A value that indicates the relative order of the objects being compared.
        ///   The return value has these meanings: Value Meaning Less than zero This instance precedes 
        /// obj in the sort order. Zero This instance occurs in the same position in the sort order as obj. 
        /// Greater than zero This instance follows obj in the sort order.</returns>
        /// <param name="other">An object to compare with this instance.</param>
        public int CompareTo(Wind other)
        {
            if (other is null)
            {
                return 1;
            }

            // Ordering uses only the start range in yards, so winds sort by where they begin along
            // the trajectory.
            return this.StartRange.Yards.CompareTo(other.StartRange.Yards);
        }

        /// <summary>
        ///   Determines whether the specified object is a <see cref="Wind" />
        ///   with the same start range as this instance.
        /// </summary>
        /// <returns>
        ///   <see langword="true" /> if the object is a wind with the same start range,
        ///   otherwise <see langword="false" />.
        /// </returns>
        /// <param name="wind">The object to compare with this instance.</param>
        public override bool Equals(object wind)
        {
            var other = wind as Wind;
            // Equality, like ordering and the hash, depends only on StartRange.Yards. Two winds
            // with different speeds or directions at the same range are equal, and a hash set
            // keeps only one of them.
            return other is null ? false : this.CompareTo(other) == 0;
        }

        /// <summary>
        ///   Serves as a hash function for a particular type, suitable
        ///   for use in hashing algorithms and data structures like a hash table.
        /// </summary>
        /// <returns>
        ///   A hash code for the current <see cref="T:System.Object" />.
        /// </returns>
        public override int GetHashCode()
        {
            return this.StartRange.Yards.GetHashCode();
        }

        #endregion

        #region CalculateWind method

        /// <summary>
        /// Calculate the wind, using the current value of the speed and angle.
        /// </summary>
        private void CalculateWind()
        {
            double angle;
            double angleInRadians;

            // A zero horizontal speed skips the trigonometry and sets both components to zero.
            if (Math.Abs(this.HorizontalVelocity.FeetPerSecond) > double.Epsilon)
            {
                angle = this.DirectionAngle;
                // Reduces angles such as 375, produced by the clock round trip, back into 0..360.
                while (angle >= 360.0)
                {
                    angle -= 360.0;
                }

                // Angles up to 90 are used directly. At 0 degrees the whole speed becomes a
                // negative tailwind and the crosswind is 0. At 90 degrees the whole speed becomes
                // a positive crosswind.
                if (angle <= 90)
                {
                    angleInRadians = Constants.PiDividedBy180 * angle;
                    this.tailwind = -this.HorizontalVelocity.FeetPerSecond * Math.Cos(angleInRadians);
                    this.crosswind = this.HorizontalVelocity.FeetPerSecond * Math.Sin(angleInRadians);
                }
                else if (angle <= 180)
                {
                    // Each later quadrant is mapped to a reference angle of 0..90, and signs are
                    // applied per quadrant. At 180 degrees the tailwind is the full positive
                    // speed.
                    angle = 180 - angle;
                    angleInRadians = Constants.PiDividedBy180 * angle;
                    this.tailwind = this.HorizontalVelocity.FeetPerSecond * Math.Cos(angleInRadians);
                    this.crosswind = this.HorizontalVelocity.FeetPerSecond * Math.Sin(angleInRadians);
                }
                else if (angle <= 270)
                {
                    // Between 180 and 270 the crosswind is negative. At 270 degrees the whole
                    // speed becomes a negative crosswind.
                    angle = angle - 180;
                    angleInRadians = Constants.PiDividedBy180 * angle;
                    this.tailwind = this.HorizontalVelocity.FeetPerSecond * Math.Cos(angleInRadians);
                    this.crosswind = -this.HorizontalVelocity.FeetPerSecond * Math.Sin(angleInRadians);
                }
                else if (angle <= 360)
                {
                    // Between 270 and 360 both components are negative.
                    angle = 360 - angle;
                    angleInRadians = Constants.PiDividedBy180 * angle;
                    this.tailwind = -this.HorizontalVelocity.FeetPerSecond * Math.Cos(angleInRadians);
                    this.crosswind = -this.HorizontalVelocity.FeetPerSecond * Math.Sin(angleInRadians);
                }
            }
            else
            {
                this.tailwind = 0;
                this.crosswind = 0;
            }

            // The vertical component is taken as given in feet per second, with no angle applied.
            this.verticalWind = this.VerticalVelocity.FeetPerSecond;
            // Cleared last, so the cached values are marked current only after all three have been
            // written.
            this.isWindRecalculationRequired = false;
        }

        #endregion

        /// <summary>
        /// Called when a property changed.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        [NotifyPropertyChangedInvocator]
        private void OnPropertyChanged(string propertyName)
        {
            // Reading into a local first means a concurrent remove cannot turn the handler null
            // between the check and the call.
            var handler = this.propertyChanged;

            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
