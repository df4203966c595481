/*
 * Checks the ordering, equality and name rules of the catalog types: bullets, drag coefficients,
 * manufacturers and muzzle velocities. Each assertion pins one comparison outcome, so a changed
 * CompareTo or operator fails on its own line.
 */
using System.Collections.Generic;
using Xunit;

namespace InfinityCommon.Tests
{
    public class CatalogTests
    {
        [Theory]
        [InlineData("30 Cal 168gr HPBT MatchKing", "168gr HPBT MatchKing")]
        [InlineData("Cal.30-168 gr. HPBT", "168 gr. HPBT")]
        [InlineData("Custom", "Custom")]
        [InlineData("6.5 mm", "6.5 mm")]
        public void BulletNamesLoseTheirCaliber(string name, string withoutCaliber)
        {
            // Every theory case also checks this "6MM Cal" prefix first, before its own name is
            // set.
            var bullet = new BulletData { Name = "6MM Cal 70gr HPBT" };
            Assert.Equal("70gr HPBT", bullet.NameNoCaliber);

            bullet.Name = name;
            Assert.Equal(withoutCaliber, bullet.NameNoCaliber);
            // Names with no caliber, such as "Custom" and "6.5 mm", pass through unchanged, and
            // ToString must match NameNoCaliber.
            Assert.Equal(withoutCaliber, bullet.ToString());
        }

        [Fact]
        public void CatalogEntriesSortByTheirKeys()
        {
            var bullets = new List<BulletData> { new BulletData { Name = "b" }, new BulletData { Name = "A" } };
            bullets.Sort();
            Assert.Equal("A", bullets[0].Name);
            // A bullet compares as less than null, the opposite of Manufacturer below, which
            // returns 1.
            Assert.Equal(-1, bullets[0].CompareTo(null));

            var coefficients = new List<CoefficientData>
            {
                new CoefficientData { Boundary = 2000, Coefficient = 0.4 },
                new CoefficientData { Boundary = 0, Coefficient = 0.5 },
                new CoefficientData { Boundary = 0, Coefficient = 0.45 }
            };
            coefficients.Sort();
            // The two entries at Boundary 0 were given as 0.5 then 0.45 and must come out 0.45
            // first, so the comparison itself has to break the tie.
            Assert.Equal(new[] { 0.45, 0.5, 0.4 }, coefficients.ConvertAll(c => c.Coefficient));
            Assert.True(coefficients[2].Equals(new CoefficientData { Boundary = 2000, Coefficient = 0.4 }));
            Assert.False(coefficients[2].Equals(null));

            var sierra = new Manufacturer { Name = "Sierra" };
            var hornady = new Manufacturer { Name = "Hornady" };
            Assert.True(hornady < sierra);
            Assert.True(sierra > hornady);
            // The new "Sierra" is a separate object, so == must compare by value.
            Assert.True(new Manufacturer { Name = "Sierra" } == sierra);
            Assert.Equal(-1, Manufacturer.Compare(null, sierra));
            Assert.Equal(1, sierra.CompareTo(null));
            Assert.Equal("sieRRA", Manufacturer.MakeLegalVariableName("SIERRA", true));
            Assert.Equal("bc", Manufacturer.MakeLegalVariableName("BC", true));

            var shortBarrel = new MuzzleVelocity { BarrelLength = 20, Velocity = 2900 };
            var longBarrel = new MuzzleVelocity { BarrelLength = 24, Velocity = 2700 };
            // Barrel length decides first: 20 sorts below 24 despite its higher velocity, and at
            // equal length 2800 beats 2700.
            Assert.True(shortBarrel < longBarrel);
            Assert.True(new MuzzleVelocity { BarrelLength = 24, Velocity = 2800 } > longBarrel);
            Assert.True(new MuzzleVelocity { BarrelLength = 24, Velocity = 2700 } == longBarrel);
            Assert.Equal(1, longBarrel.CompareTo(null));
        }
    }
}
