/*
 * Checks how Wind splits a clock direction into tailwind and crosswind in feet per second,
 * recalculates on change, and notifies listeners.
 */
using Xunit;

namespace InfinityCommon.Tests
{
    public class WindTests
    {
        private static Wind From(double clock, double milesPerHour)
        {
            // The fixed 2 mph vertical wind reads as 2.9333 ft/s in every case.
            return new Wind(new Distance(DistanceUnit.Yards, 0), clock, new Velocity(VelocityUnit.MilesPerHour, milesPerHour), new Velocity(VelocityUnit.MilesPerHour, 2));
        }

        /// <summary>
        /// At 14.6667 ft/s, 12 o'clock is a full headwind, shown as negative tailwind; half hours
        /// such as 1.30 give 14.6667 × cos 45° ≈ 10.3709 on each axis.
        /// </summary>
        [Theory]
        [InlineData(12.0, -14.6667, 0.0)]
        [InlineData(1.30, -10.3709, 10.3709)]
        [InlineData(3.0, 0.0, 14.6667)]
        [InlineData(4.30, 10.3709, 10.3709)]
        [InlineData(6.0, 14.6667, 0.0)]
        [InlineData(7.30, 10.3709, -10.3709)]
        [InlineData(9.0, 0.0, -14.6667)]
        [InlineData(10.30, -10.3709, -10.3709)]
        public void ClockDirectionSplitsTheWindIntoTailwindAndCrosswind(double clock, double tailwind, double crosswind)
        {
            var wind = From(clock, 10);

            Assert.Equal(tailwind, wind.Tailwind, 4);
            Assert.Equal(crosswind, wind.Crosswind, 4);
            Assert.Equal(2.9333, wind.VerticalWind, 4);
        }

        [Fact]
        public void ChangingSpeedOrDirectionRecalculatesTheWind()
        {
            var wind = From(3, 0);
            Assert.Equal(0, wind.Crosswind);

            wind.HorizontalVelocity = new Velocity(VelocityUnit.MilesPerHour, 10);
            Assert.Equal(14.6667, wind.Crosswind, 4);

            // At 30 degrees per hour, 270 degrees is 9 o'clock, which turns the crosswind
            // negative.
            wind.DirectionAngle = 270;
            Assert.Equal(9, wind.Hours);
            Assert.Equal(-14.6667, wind.Crosswind, 4);
        }

        [Fact]
        public void AListenerThatRereadsTheCrosswindIsToldOnceOfAChange()
        {
            var wind = From(3, 10);
            var told = 0;
            wind.PropertyChanged += (sender, e) =>
            {
                // The cap of five keeps a getter that keeps raising the event from recursing
                // endlessly, so the counts fail instead.
                if (e.PropertyName == nameof(Wind.Crosswind) && ++told < 5)
                {
                    Assert.Equal(14.6667, wind.Crosswind, 4);
                }
            };

            Assert.Equal(14.6667, wind.Crosswind, 4);
            // The first read raises exactly one Crosswind notification; rereading, inside the
            // handler or after it, raises none.
            Assert.Equal(1, told);
            Assert.Equal(14.6667, wind.Crosswind, 4);
            Assert.Equal(1, told);
        }
    }
}
