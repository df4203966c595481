/*
 * Checks Atmospherics and the air that FiringPoint derives from it. The default atmosphere and its
 * metric equivalent count as standard and give standard air, and warmer air is thinner and carries
 * sound faster. Metric and English pressures agree, altitude lowers the temperature, and a null
 * atmosphere is refused.
 */
using Xunit;

namespace InfinityCommon.Tests
{
    public class AtmosphericsTests
    {
        [Fact]
        public void TheStandardAtmosphereGivesStandardAir()
        {
            var english = new Atmospherics();
            var metric = new Atmospherics(15, UnitType.Metric, 78, 750, UnitType.Metric, new Distance(DistanceUnit.Meters, 0));
            var air = new FiringPoint(english);

            Assert.True(english.StandardAtmosphere);
            Assert.True(metric.StandardAtmosphere);
            // 15 °C becomes 59 °F (15 × 9 / 5 + 32). Standard air gives a density ratio of 1,
            // sound at 1120.27 ft/s and gravity at 32.174 ft/s².
            Assert.Equal(59, metric.TemperatureEnglish, 9);
            Assert.Equal(1.0, air.DensityRatio, 9);
            Assert.Equal(1120.27, air.SpeedOfSound, 9);
            Assert.Equal(32.174, air.Gravity, 9);
            Assert.Equal(0.86, new FiringPoint(new Atmospherics { Altitude = new Distance(DistanceUnit.Feet, 5000) }).DensityRatio, 2);
        }

        [Fact]
        public void WarmerAirIsThinnerAndCarriesSoundFaster()
        {
            var warm = new Atmospherics { Temperature = 100 };
            var air = new FiringPoint(warm);

            Assert.False(warm.StandardAtmosphere);
            Assert.True(warm.NonstandardAtmosphere);
            // 100 °F is 37.78 °C, from (100 − 32) × 5 / 9.
            Assert.Equal(37.78, warm.TemperatureMetric, 2);
            Assert.InRange(air.DensityRatio, 0.90, 0.94);
            Assert.InRange(air.SpeedOfSound, 1160, 1170);
            Assert.Equal(1.9347, warm.WaterVaporPressure, 4);
        }

        [Fact]
        public void MetricPressureGivesTheSameAirAsItsEnglishEquivalent()
        {
            // 762 millimetres of mercury equal 30 inches (30 × 25.4), so both firing points must
            // report the same pressure and density.
            var metric = new FiringPoint(new Atmospherics(15, UnitType.Metric, 50, 762, UnitType.Metric, new Distance(DistanceUnit.Meters, 0)));
            var english = new FiringPoint(new Atmospherics(59, UnitType.English, 50, 30, UnitType.English, new Distance(DistanceUnit.Feet, 0)));

            Assert.Equal(english.Pressure, metric.Pressure, 2);
            Assert.Equal(english.DensityRatio, metric.DensityRatio, 3);

            var metricHill = new Atmospherics(15, UnitType.Metric, 50, 762, UnitType.Metric, new Distance(DistanceUnit.Feet, 1000));
            var englishHill = new Atmospherics(59, UnitType.English, 50, 30, UnitType.English, new Distance(DistanceUnit.Feet, 1000));
            // At 1000 feet the 59 °F reading drops by 3.566 to 55.434. The metric atmosphere is
            // also given its altitude in feet, so the two must match.
            Assert.Equal(55.434, englishHill.AltitudeAdjustedTemperature, 9);
            Assert.Equal(englishHill.AltitudeAdjustedTemperature, metricHill.AltitudeAdjustedTemperature, 9);
        }

        [Fact]
        public void AFiringPointNeedsAnAtmosphere()
        {
            Assert.Throws<SierraException>(() => new FiringPoint(null));
        }
    }
}
