/*
 * Computes trajectories through AppData.Instance and checks them. ChangeBullet(true) on the
 * selected bullet fills Bullet.MaximumRange + 1 trajectory points and notifies BulletDataChanged.
 * Wind moves the path sideways only from its start range, each drag coefficient applies above its
 * boundary velocity, and a firearm survives the save-and-load round trip that MainWindow uses.
 * Calculate selects the bullet on the shared instance before it asks for the calculation, so the
 * order of those two calls matters.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using Xunit;

namespace InfinityCommon.Tests
{
    public class BulletTests
    {
        private static Bullet NewBullet(params CoefficientData[] coefficients)
        {
            // Builds a bullet of weight 168 leaving at 2800 ft/s, with a sight height of 1.5
            // inches, zeroed at 100 yards in the default atmosphere. With no coefficients given,
            // it gets a single 0.5 from boundary 0.
            var bullet = new Bullet
            {
                Weight = 168,
                SightHeight = new Distance(DistanceUnit.Inches, 1.5),
                MuzzleVelocityVariation = new Velocity(VelocityUnit.FeetPerSecond, 2800),
                ZeroRangeVariation = new Distance(DistanceUnit.Yards, 100),
                AtmosphericsVariation = new Atmospherics()
            };
            bullet.Coefficients.AddRange(coefficients.Length > 0 ? coefficients : new[] { new CoefficientData { Boundary = 0, Coefficient = 0.5 } });
            return bullet;
        }

        private static Bullet Calculate(Bullet bullet)
        {
            AppData.Instance.SetSelectedBullet(bullet);
            AppData.Instance.ChangeBullet(true);
            return bullet;
        }

        [Fact]
        public void ChangingTheBulletComputesItsTrajectoryAndTellsTheListeners()
        {
            var bullet = NewBullet();
            var raised = 0;
            EventHandler listener = (sender, e) => raised++;
            AppData.Instance.BulletDataChanged += listener;
            AppData.Instance.SetSelectedBullet(bullet);
            AppData.Instance.ChangeBullet(true);
            AppData.Instance.BulletDataChanged -= listener;

            Assert.Equal(1, raised);
            // Index i holds the point at X = i, as X of 500 at index 500 shows. So index 0 is the
            // muzzle and index 100 is the 100-yard zero, where the path must cross the line of
            // sight within 0.25.
            Assert.Equal(Bullet.MaximumRange + 1, bullet.Trajectories.Count);
            var muzzle = bullet.Trajectories[0];
            var zero = bullet.Trajectories[100];
            var far = bullet.Trajectories[500];
            // The muzzle point sits 1.5 below the line of sight, which is the sight height. Energy
            // is 168 × 2800² / 450240 ≈ 2925 ft·lb, and momentum is (168 / 7000) × 2800 = 67.2
            // lb·ft/s, about 9.29 in metric.
            Assert.Equal(-1.5, muzzle.Position.Y, 6);
            Assert.InRange(muzzle.EnergyFootPounds, 2915, 2935);
            Assert.InRange(muzzle.MomentumPoundFootSecond, 67.1, 67.3);
            Assert.InRange(muzzle.MomentumNewtonMeterSecond, 9.28, 9.30);
            Assert.InRange(zero.Position.Y, -0.25, 0.25);
            Assert.Equal(500, far.Position.X);
            Assert.InRange(far.Position.Y, -58, -48);
            Assert.InRange(far.TotalVelocity.FeetPerSecond, 1900, 2020);
            Assert.InRange(far.TimeOfFlight, 0.6, 0.7);
            Assert.Equal(0, far.Position.Z);
        }

        [Fact]
        public void ChangeBulletWithoutCalculationOnlyNotifies()
        {
            var bullet = NewBullet();
            AppData.Instance.SetSelectedBullet(null);
            var raised = 0;
            EventHandler listener = (sender, e) => raised++;
            AppData.Instance.BulletDataChanged += listener;
            AppData.Instance.ChangeBullet(true);
            AppData.Instance.SetSelectedBullet(bullet);
            AppData.Instance.ChangeBullet(false);
            AppData.Instance.BulletDataChanged -= listener;

            // Across the two calls BulletDataChanged is raised once, and ChangeBullet(false)
            // leaves the new bullet's Trajectories empty.
            Assert.Equal(1, raised);
            Assert.Empty(bullet.Trajectories);
        }

        [Fact]
        public void WindPushesThePathFromItsStartRangeOn()
        {
            var bullet = NewBullet();
            // Wind starting at 0 yards, 10 mph horizontally and none vertically, pushes the path
            // to negative Z: by 15 to 22 at 500, and further at 1000.
            bullet.AtmosphericsVariation.WindArray.Add(new Wind(new Distance(DistanceUnit.Yards, 0), 3, new Velocity(VelocityUnit.MilesPerHour, 10), new Velocity(VelocityUnit.MilesPerHour, 0)));
            Calculate(bullet);
            Assert.InRange(-bullet.Trajectories[500].Position.Z, 15, 22);
            Assert.True(-bullet.Trajectories[1000].Position.Z > -bullet.Trajectories[500].Position.Z);

            // Starting the wind at 300 leaves no drift up to 300, and with no horizontal speed
            // there is no drift anywhere.
            bullet.AtmosphericsVariation.WindArray[0].StartRange = new Distance(DistanceUnit.Yards, 300);
            Calculate(bullet);
            Assert.Equal(0, bullet.Trajectories[300].Position.Z);
            Assert.True(bullet.Trajectories[500].Position.Z < 0);

            bullet.AtmosphericsVariation.WindArray[0].HorizontalVelocity = new Velocity(VelocityUnit.MilesPerHour, 0);
            Calculate(bullet);
            Assert.Equal(0, bullet.Trajectories[1000].Position.Z);
        }

        [Fact]
        public void EachCoefficientAppliesFromItsBoundaryVelocityUp()
        {
            var single = Calculate(NewBullet()).Trajectories[300];
            // A 3000 boundary lies above the 2800 muzzle velocity and is never reached, so the
            // result matches the single 0.5. With 0.2 applying above 2500, and listed first here,
            // the bullet loses over 100 ft/s more by 300.
            var neverReached = Calculate(NewBullet(
                new CoefficientData { Boundary = 0, Coefficient = 0.5 },
                new CoefficientData { Boundary = 3000, Coefficient = 0.2 })).Trajectories[300];
            var fastOnly = Calculate(NewBullet(
                new CoefficientData { Boundary = 2500, Coefficient = 0.2 },
                new CoefficientData { Boundary = 0, Coefficient = 0.5 })).Trajectories[300];

            Assert.Equal(single.TotalVelocity.FeetPerSecond, neverReached.TotalVelocity.FeetPerSecond, 6);
            Assert.True(fastOnly.TotalVelocity.FeetPerSecond < single.TotalVelocity.FeetPerSecond - 100);
        }

        [Fact]
        public void AFirearmWithItsBulletsIsSavedAndLoadedAsMainWindowDoesIt()
        {
            var firearm = new Firearm { Name = "Rifle", Model = "M1A" };
            var bullet = Calculate(NewBullet());
            bullet.ZeroRange = new Distance(DistanceUnit.Yards, 100);
            bullet.DefaultMuzzleVelocities.Add(new MuzzleVelocity { BarrelLength = 24, Velocity = 2800 });
            firearm.Bullets.Add(bullet);

            // MainWindow.SaveFirearm
            var serializer = new DataContractSerializer(typeof(Firearm));
            var stringBuilder = new StringBuilder();
            using (var xmlWriter = XmlWriter.Create(stringBuilder))
            {
                serializer.WriteObject(xmlWriter, firearm);
            }

            var stored = EncryptionHelper.Compress(stringBuilder.ToString());

            // MainWindow.LoadFirearm
            Firearm loaded;
            using (var stringReader = new StringReader(EncryptionHelper.Decompress(stored)))
            {
                loaded = (Firearm)serializer.ReadObject(XmlReader.Create(stringReader));
            }

            // The firearm's sight height of 1.6 is its own default, separate from the bullet's
            // 1.5, and Version comes back as Firearm.CurrentVersion. Trajectories are recalculated
            // after loading and must give the same drop at 500.
            Assert.Equal("Rifle", loaded.Name);
            Assert.Equal(Firearm.CurrentVersion, loaded.Version);
            Assert.Equal(1.6, loaded.SightHeight.Inches, 6);
            var loadedBullet = Assert.Single(loaded.Bullets);
            Assert.Equal(2800, loadedBullet.DefaultMuzzleVelocities[0].Velocity);
            Assert.Equal(100, loadedBullet.ZeroRange.Yards, 6);
            loadedBullet.CalculateTrajectory();
            Assert.Equal(bullet.Trajectories[500].Position.Y, loadedBullet.Trajectories[500].Position.Y, 6);
        }
    }
}
