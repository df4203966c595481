/*
 * Holds air conditions (temperature, humidity, pressure, altitude, winds) and keeps derived values
 * in step with them. Temperature is always stored in Fahrenheit, whatever TemperatureUnits says.
 * Each input setter calls ComputeParameters, which rebuilds water vapor pressure, the
 * standard-atmosphere flag and the altitude-adjusted temperature. The derived properties have
 * private setters and are excluded from XML, so they are rebuilt whenever the serialized inputs
 * are assigned.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace InfinityCommon {
    public class Atmospherics {
        private bool _allowStandardAtmosphere;
        private Distance _altitude;
        private readonly List<Wind> _winds = new List<Wind>();
        private double _humidity;
        private double _pressure;
        private UnitType _pressureUnits;
        private double _temperature;
        private UnitType _temperatureUnits;
        private double _altitudeAdjustedTemperature;
        private bool _standardAtmosphere;
        private double _waterVaporPressure;

        /// <summary>
        /// These defaults (59°F, 78 humidity, 29.53 English pressure, 0 feet) are exactly the
        /// values ComputeParameters tests for, so a default instance reports StandardAtmosphere as
        /// true.
        /// </summary>
        public Atmospherics() : this(59, UnitType.English, 78, 29.53, UnitType.English, new Distance(DistanceUnit.Feet, 0)) {}

        public Atmospherics(double temperature, UnitType temperatureUnits, double humidity, double pressure, UnitType pressureUnits, Distance altitude) {
            _temperatureUnits = temperatureUnits;
            // Non-English input is taken as Celsius and converted, e.g. 15 becomes 15*9/5+32 = 59.
            if (_temperatureUnits == UnitType.English)
                _temperature = temperature;
            else _temperature = (temperature*9/5) + 32;
            _humidity = humidity;
            _pressure = pressure;
            _pressureUnits = pressureUnits;
            _altitude = altitude;
            AllowStandardAtmosphere = true;
            ComputeParameters();
        }

        public bool AllowStandardAtmosphere {
            get { return _allowStandardAtmosphere; }
            set {
                _allowStandardAtmosphere = value;
                ComputeParameters();
            }
        }

        public Distance Altitude {
            get { return _altitude; }
            set {
                _altitude = value;
                ComputeParameters();
            }
        }

        [XmlIgnore]
        public double AltitudeAdjustedTemperature {
            get { return _altitudeAdjustedTemperature; }
            private set { _altitudeAdjustedTemperature = value; }
        }

        public double Humidity {
            get { return _humidity; }
            set {
                _humidity = value;
                ComputeParameters();
            }
        }

        [XmlIgnore]
        public bool NonstandardAtmosphere { get { return !StandardAtmosphere; } }

        public double Pressure {
            get { return _pressure; }
            set {
                _pressure = value;
                ComputeParameters();
            }
        }

        public UnitType PressureUnits {
            get { return _pressureUnits; }
            set {
                _pressureUnits = value;
                ComputeParameters();
            }
        }

        [XmlIgnore]
        public bool StandardAtmosphere {
            get { return _standardAtmosphere; }
            private set { _standardAtmosphere = value; }
        }

        public double Temperature {
            get { return TemperatureUnits == UnitType.English ? TemperatureEnglish : TemperatureMetric; }
            // The value is read in the current TemperatureUnits, so in metric mode assigning 100
            // stores 212 in Fahrenheit.
            set {
                if (TemperatureUnits == UnitType.English)
                    TemperatureEnglish = value;
                else TemperatureEnglish = (value*9/5) + 32;
                ComputeParameters();
            }
        }

        public double TemperatureEnglish {
            get { return _temperature; }
            set {
                _temperature = value;
                ComputeParameters();
            }
        }

        [XmlIgnore]
        public double TemperatureMetric {
            get { return (_temperature-32)*5/9; }
            set { TemperatureEnglish = (value*9/5) + 32; }
        }

        /// <summary>
        /// Changing units converts nothing stored; it only changes how Temperature is read and
        /// which standard temperature the flag is tested against.
        /// </summary>
        public UnitType TemperatureUnits {
            get { return _temperatureUnits; }
            set {
                _temperatureUnits = value;
                ComputeParameters();
            }
        }

        [XmlIgnore]
        public double WaterVaporPressure {
            get { return _waterVaporPressure; }
            private set { _waterVaporPressure = value; }
        }

        /// <summary>
        /// Returns the live list, so callers can add or remove winds directly; winds play no part
        /// in ComputeParameters, so no recomputation is needed.
        /// </summary>
        public List<Wind> WindArray { get { return _winds; } }

        public Wind Winds(int index) {
            return _winds[index];
        }

        private void ComputeParameters() {
            WaterVaporPressure = 0;
            // Piecewise quadratic in Fahrenheit: each later band overwrites the earlier one, so
            // the highest matching threshold wins. For 59°F the 40 band gives 0.2478 + 0.0081*19 +
            // 0.0002825*361 ≈ 0.5037; below 0 the result stays 0.
            double temperature = TemperatureEnglish;
            if (temperature < 0) {
                WaterVaporPressure = 0;
            }
            if (temperature >= 0) {
                WaterVaporPressure = 0.0377 + 0.00138*temperature + 0.0000958*temperature.Pow(2);
            }
            if (temperature >= 40) {
                WaterVaporPressure = 0.2478 + 0.0081*(temperature - 40) + 0.0002825*(temperature - 40).Pow(2);
            }
            if (temperature >= 80) {
                WaterVaporPressure = 1.0323 + 0.03004*(temperature - 80) + 0.000754*(temperature - 80).Pow(2);
            }

            bool standardPressure;
            bool standardTemperature;

            // Comparing the difference with double.Epsilon amounts to exact equality, so 29.53 or
            // 750 must match precisely to count as standard.
            if (PressureUnits == UnitType.English) {
                standardPressure = (Pressure - 29.53).Abs() < double.Epsilon;
            }
            else {
                standardPressure = (Pressure - 750).Abs() < double.Epsilon;
            }

            if (TemperatureUnits == UnitType.English) {
                standardTemperature = (TemperatureEnglish - 59).Abs() < double.Epsilon;
            }
            else {
                standardTemperature = (TemperatureMetric - 15).Abs() < double.Epsilon;
            }

            // The flag also needs AllowStandardAtmosphere, so turning that off forces a
            // nonstandard atmosphere even with standard readings.
            StandardAtmosphere = (Humidity - 78).Abs() < double.Epsilon && standardPressure && standardTemperature && AllowStandardAtmosphere;
            // Subtracts 0.003566°F per foot, e.g. 59°F at 5000 feet gives 59 - 17.83 = 41.17°F.
            AltitudeAdjustedTemperature = TemperatureEnglish - (0.003566*Altitude.Feet);
        }
    }
}
