/*
 * Holds the data types for a single point along a computed path, plus a settings-change event
 * payload and a serializable exception type. Trajectory stores position, velocity vector, time of
 * flight, energy and momentum, and derives unit conversions on each read. It also caches the speed
 * as a Velocity built from its Vector's magnitude, and only assigning the Velocity property clears
 * that cache. Vector and Position are mutable three-component holders that Trajectory keeps by
 * reference.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Security;
using System.Security.Cryptography;
using System.Windows;

namespace InfinityCommon {
    /// <summary>
    /// Mutable carrier with no validation; Value is typed as object, so receivers must cast it to
    /// whatever type the key implies.
    /// </summary>
    public class SettingsEventArgs : EventArgs {
        #region Fields

        private string _contextName;
        private string _key;
        private object _value;

        #endregion

        #region Properties

        public string ContextName {
            get { return _contextName; }
            set { _contextName = value; }
        }

        public string Key {
            get { return _key; }
            set { _key = value; }
        }

        public object Value {
            get { return _value; }
            set { _value = value; }
        }

        #endregion
    }

    [Serializable]
    public class SierraException : Exception, ISerializable {
        #region Constructors

        public SierraException() {}

        public SierraException(string message) : base(message) {}

        public SierraException(string message, Exception innerException) : base(message, innerException) {}

        /// <summary>
        /// Deserialization constructor; with the [Serializable] attribute, it lets the exception be
        /// rebuilt from SerializationInfo.
        /// </summary>
        protected SierraException(SerializationInfo info, StreamingContext context) : base(info, context) {}

        #endregion

        #region Methods

        /// <summary>
        /// Explicit interface implementation that rejects a null info, then defers to Exception's
        /// own serialization, since this type adds no fields to store.
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context) {
            if (info == null) { throw new ArgumentNullException("info"); }

            base.GetObjectData(info, context);
        }

        #endregion
    }

    public class Trajectory {
        #region Constructors

        /// <summary>
        /// Everything starts at zero, with fresh Position and Vector instances; energy, momentum
        /// and IntegrationStep are not set by any constructor and stay 0 until assigned.
        /// </summary>
        public Trajectory() : this(new Position(), new Vector(), 0.0, new Position(), 0.0) {}

        /// <summary>
        /// Stores the passed Position and Vector objects themselves, so later changes the caller
        /// makes to them show up in this trajectory.
        /// </summary>
        public Trajectory(Position position, Vector velocity, double timeOfFlight, Position upDownhill, double midrange) {
            Position = position;
            Velocity = velocity;
            TimeOfFlight = timeOfFlight;
            UpDownhill = upDownhill;
            Midrange = midrange;
        }

        /// <summary>
        /// Builds new Position and Vector objects from raw components, so nothing is shared with
        /// the caller.
        /// </summary>
        public Trajectory(double positionX, double positionY, double positionZ,
            double velocityX, double velocityY, double velocityZ,
            double timeOfFlight, double upDownhillX, double upDownhillY, double upDownhillZ, double midrange) {
            Position = new Position(positionX, positionY, positionZ);
            Velocity = new Vector(velocityX, velocityY, velocityZ);
            TimeOfFlight = timeOfFlight;
            UpDownhill = new Position(upDownhillX, upDownhillY, upDownhillZ);
            Midrange = midrange;
        }

        #endregion

        #region Fields

        /// <summary>
        /// Lazily filled cache for TotalVelocity; null means it must be recomputed.
        /// </summary>
        private Velocity _totalVelocity;
        private Vector _velocity;
        private double _energy;
        private int _integrationStep;
        private double _midrange;
        private double _momentum;
        private Position _position;
        private double _timeOfFlight;
        private Position _upDownhill;

        #endregion

        #region Properties

        public double EnergyFootPounds {
            get { return _energy; }
            set { _energy = value; }
        }

        public double EnergyJoules {
            // Converted from the stored foot-pound value on every read, e.g. 1000 ft-lbf gives
            // about 1355.8 J.
            get { return EnergyFootPounds*1.355817948331400; }
        }

        public int IntegrationStep {
            get { return _integrationStep; }
            set { _integrationStep = value; }
        }

        public double Midrange {
            get { return _midrange; }
            set { _midrange = value; }
        }

        public double MomentumKilogramMeterSecond {
            // Derived on each read from MomentumPoundFootSecond, e.g. 10 gives about 1.3825.
            get { return MomentumPoundFootSecond*0.138249672414214800; }
        }

        /// <summary>
        /// Also derived on each read from MomentumPoundFootSecond, with its own factor; 10 gives
        /// about 1.3825.
        /// </summary>
        public double MomentumNewtonMeterSecond {
            get { return MomentumPoundFootSecond*0.138254954376; }
        }

        public double MomentumPoundFootSecond {
            get { return _momentum; }
            set { _momentum = value; }
        }

        public Position Position {
            get { return _position; }
            set { _position = value; }
        }

        public double TimeOfFlight {
            get { return _timeOfFlight; }
            set { _timeOfFlight = value; }
        }

        /// <summary>
        /// Computes once after each reset and then returns the same instance. Changing Vx, Vy or Vz
        /// on the current Vector does not clear the cache, so the old magnitude is kept until
        /// Velocity is reassigned.
        /// </summary>
        public Velocity TotalVelocity {
            get {
                if (_totalVelocity == null) { _totalVelocity = GetMagnitudeOfVelocityVector(); }

                return _totalVelocity;
            }
        }

        public Position UpDownhill {
            get { return _upDownhill; }
            set { _upDownhill = value; }
        }

        public Vector Velocity {
            get { return _velocity; }
            set {
                // Clearing the cache here forces TotalVelocity to recompute from the new vector on
                // its next read.
                _velocity = value;
                _totalVelocity = null;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Euclidean length of the vector, labelled as feet per second, e.g. (3, 4, 0) gives 5.
        /// Velocity must be non-null when this runs, or reading its components throws.
        /// </summary>
        private Velocity GetMagnitudeOfVelocityVector() {
            return new Velocity(VelocityUnit.FeetPerSecond,
                Math.Sqrt(Math.Pow(Velocity.Vx, 2.0) + Math.Pow(Velocity.Vy, 2.0) + Math.Pow(Velocity.Vz, 2.0)));
        }

        #endregion
    }

    public class Vector {
        #region Fields

        private double _vx;
        private double _vy;
        private double _vz;

        #endregion

        #region Constructors

        public Vector() : this(0.0, 0.0, 0.0) {}

        public Vector(double vx, double vy, double vz) {
            _vx = vx;
            _vy = vy;
            _vz = vz;
        }

        /// <summary>
        /// Copy constructor; a null argument leaves all components at 0.0, giving a zero vector
        /// rather than an exception.
        /// </summary>
        public Vector(Vector vector) {
            if (vector != null) {
                _vx = vector.Vx;
                _vy = vector.Vy;
                _vz = vector.Vz;
            }
        }

        #endregion

        #region Properties

        public double Vx {
            get { return _vx; }
            set {
                //Set the x component of the vector
                _vx = value;
            }
        }

        public double Vy {
            get { return _vy; }
            set {
                //Set the y component of the vector
                _vy = value;
            }
        }

        public double Vz {
            get { return _vz; }
            set {
                //Set the z component of the vector
                _vz = value;
            }
        }

        #endregion
    }

    /// <summary>
    /// Plain coordinate holder with no units or bounds checks; all three values are freely settable
    /// after construction.
    /// </summary>
    public class Position {
        #region Fields

        private double _x;
        private double _y;
        private double _z;

        #endregion

        #region Constructors

        public Position() : this(0.0, 0.0, 0.0) {}

        public Position(double x, double y, double z) {
            _x = x;
            _y = y;
            _z = z;
        }

        #endregion

        #region Properties

        public double X {
            get { return _x; }
            set { _x = value; }
        }

        public double Y {
            get { return _y; }
            set { _y = value; }
        }

        public double Z {
            get { return _z; }
            set { _z = value; }
        }

        #endregion
    }
}
