/*
 * Checks conversion, arithmetic, equality and hashing of Distance and Velocity, and that a value's
 * unit cannot change once set.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace InfinityCommon.Tests
{
    public class UnitsTests
    {
        [Fact]
        public void DistancesConvertAndCombineAcrossUnits()
        {
            var range = new Distance(DistanceUnit.Yards, 100);

            Assert.Equal(300, range.Feet, 9);
            Assert.Equal(3600, range.Inches, 9);
            Assert.Equal(91.44, range.Meters, 3);
            Assert.Equal(101, (range + new Distance(DistanceUnit.Feet, 3)).Yards, 9);
            // The difference keeps the left operand's Yards, although the right operand is in
            // inches.
            Assert.Equal(DistanceUnit.Yards, (range - new Distance(DistanceUnit.Inches, 36)).SetUnits);
            Assert.True(new Distance(DistanceUnit.Feet, 300) == range);
            Assert.False(new Distance(DistanceUnit.Feet, 301) == range);
            // This differs from 91.44 m by about 0.00018, yet the set finds it, so hashing treats
            // it as the same distance; 301 feet is not equal.
            Assert.Contains(new Distance(DistanceUnit.Meters, 91.44018288036576), new HashSet<Distance> { range });
            range.Feet = 600;
            // Setting Feet converts into the stored unit: 600 feet becomes Value 200 yards.
            Assert.Equal(200, range.Value, 9);
            Assert.Throws<DivideByZeroException>(() => range / new Distance(DistanceUnit.Feet, 0));
            Assert.Throws<NotSupportedException>(() => range.SetUnits = DistanceUnit.Meters);

            // With no unit chosen, the first unit setter fixes it; 100 m then reads as 109.3611
            // yd.
            var unset = new Distance { Meters = 100 };
            Assert.Equal(DistanceUnit.Meters, unset.SetUnits);
            Assert.Equal(109.3611, unset.Yards, 4);
        }

        [Fact]
        public void VelocitiesConvertAcrossUnits()
        {
            var wind = new Velocity(VelocityUnit.MilesPerHour, 10);

            // 10 mph is 10 × 5280 / 3600 ≈ 14.6667 ft/s.
            Assert.Equal(14.6667, wind.FeetPerSecond, 4);
            Assert.Equal(16.0935, wind.KilometersPerHour, 4);
            Assert.Equal(4.4704, wind.Convert(VelocityUnit.MetersPerSecond).Data, 4);
            Assert.Equal(0, new Velocity().Convert(VelocityUnit.FeetPerSecond).Data);
            Assert.True(new Velocity(VelocityUnit.MilesPerHour, 10) == wind);
            Assert.True(wind == new Velocity(VelocityUnit.FeetPerSecond, 14.666666666666666));
            Assert.Contains(new Velocity(VelocityUnit.MetersPerSecond, 4.4704089408178815), new HashSet<Velocity> { wind });
            Assert.Equal(20, (wind + new Velocity(VelocityUnit.FeetPerSecond, 14.666666666666666)).MilesPerHour, 9);
            Assert.Throws<NotSupportedException>(() => wind.SetUnits = VelocityUnit.FeetPerSecond);
        }
    }
}
