using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace InfinityCommon
{
  /// <summary>
  /// A bullet of a firearm, the conditions it is fired in and its computed trajectory.
  /// </summary>
  [DataContract]
  public class Bullet
  {
    /// <summary>
    /// The furthest range computed, in yards.
    /// </summary>
    public const int MaximumRange = 1000;

    /// <summary>
    /// Air density of the standard atmosphere (59 °F, 29.53 inHg, 78 % humidity) in pounds per cubic foot,
    /// to which the G1 ballistic coefficients refer.
    /// </summary>
    private const double StandardAirDensity = 0.0751265;

    /// <summary>
    /// Grains in a pound.
    /// </summary>
    private const double GrainsPerPound = 7000.0;

    /// <summary>
    /// Gravity of the standard atmosphere in feet per second squared.
    /// </summary>
    private const double StandardGravity = 32.174;

    /// <summary>
    /// The standard G1 drag function: Mach number followed by the drag coefficient, in pairs.
    /// </summary>
    private static readonly double[] G1DragTable =
    {
      0.00, 0.2629, 0.05, 0.2558, 0.10, 0.2487, 0.15, 0.2413, 0.20, 0.2344, 0.25, 0.2278,
      0.30, 0.2214, 0.35, 0.2155, 0.40, 0.2104, 0.45, 0.2061, 0.50, 0.2032, 0.55, 0.2020,
      0.60, 0.2034, 0.70, 0.2165, 0.725, 0.2230, 0.75, 0.2313, 0.775, 0.2417, 0.80, 0.2546,
      0.825, 0.2706, 0.85, 0.2901, 0.875, 0.3136, 0.90, 0.3415, 0.925, 0.3734, 0.95, 0.4084,
      0.975, 0.4448, 1.0, 0.4805, 1.025, 0.5136, 1.05, 0.5427, 1.075, 0.5677, 1.10, 0.5883,
      1.125, 0.6053, 1.15, 0.6191, 1.20, 0.6393, 1.25, 0.6518, 1.30, 0.6589, 1.35, 0.6621,
      1.40, 0.6625, 1.45, 0.6607, 1.50, 0.6573, 1.55, 0.6528, 1.60, 0.6474, 1.65, 0.6413,
      1.70, 0.6347, 1.75, 0.6280, 1.80, 0.6210, 1.85, 0.6141, 1.90, 0.6072, 1.95, 0.6003,
      2.00, 0.5934, 2.05, 0.5867, 2.10, 0.5804, 2.15, 0.5743, 2.20, 0.5685, 2.25, 0.5630,
      2.30, 0.5577, 2.35, 0.5527, 2.40, 0.5481, 2.45, 0.5438, 2.50, 0.5397, 2.60, 0.5325,
      2.70, 0.5264, 2.80, 0.5211, 2.90, 0.5168, 3.00, 0.5133, 3.10, 0.5105, 3.20, 0.5084,
      3.30, 0.5067, 3.40, 0.5054, 3.50, 0.5040, 3.60, 0.5030, 3.70, 0.5022, 3.80, 0.5016,
      3.90, 0.5010, 4.00, 0.5006, 4.20, 0.4998, 4.40, 0.4995, 4.60, 0.4992, 4.80, 0.4990,
      5.00, 0.4988
    };

    /// <summary>
    /// Initializes a new instance of the <see cref="Bullet"/> class.
    /// </summary>
    public Bullet()
    {
      Coefficients = new List<CoefficientData>();
      DefaultMuzzleVelocities = new List<MuzzleVelocity>();
      SightHeight = new Distance(DistanceUnit.Inches, 1.6);
      Trajectories = new List<Trajectory>();
    }

    /// <summary>
    /// Gets or sets the atmosphere and winds the bullet is fired in.
    /// </summary>
    [DataMember]
    public Atmospherics AtmosphericsVariation { get; set; }

    /// <summary>
    /// Gets or sets the G1 ballistic coefficients; each applies from its Boundary velocity (fps) upward.
    /// </summary>
    [DataMember]
    public List<CoefficientData> Coefficients { get; set; }

    /// <summary>
    /// Gets or sets the muzzle velocities published for the bullet (Velocity in feet per second).
    /// </summary>
    [DataMember]
    public List<MuzzleVelocity> DefaultMuzzleVelocities { get; set; }

    /// <summary>
    /// Gets or sets the muzzle velocity the trajectory is computed for.
    /// </summary>
    [DataMember]
    public Velocity MuzzleVelocityVariation { get; set; }

    /// <summary>
    /// Gets or sets the height of the line of sight above the bore.
    /// </summary>
    [DataMember]
    public Distance SightHeight { get; set; }

    /// <summary>
    /// Gets the points computed by <see cref="CalculateTrajectory"/>, one a yard from the muzzle out to
    /// <see cref="MaximumRange"/> (index = yards). Position.X is the range in yards, Position.Y the path in
    /// inches above (+) or below (-) the line of sight, Position.Z the windage in inches, positive to the right;
    /// Velocity is in feet per second and TimeOfFlight in seconds.
    /// </summary>
    public List<Trajectory> Trajectories { get; private set; }

    /// <summary>
    /// Gets or sets the weight in grains.
    /// </summary>
    [DataMember]
    public double Weight { get; set; }

    /// <summary>
    /// Gets or sets the published zero range.
    /// </summary>
    [DataMember]
    public Distance ZeroRange { get; set; }

    /// <summary>
    /// Gets or sets the range at which the path meets the line of sight.
    /// </summary>
    [DataMember]
    public Distance ZeroRangeVariation { get; set; }

    /// <summary>
    /// Computes the point-mass trajectory with the G1 drag function into <see cref="Trajectories"/>.
    /// </summary>
    public void CalculateTrajectory()
    {
      var firingPoint = new FiringPoint(AtmosphericsVariation);
      // Copies are sorted so the caller's lists keep their order. Fly takes the last passing entry
      // in list order, so this sort decides which entry applies.
      var coefficients = new List<CoefficientData>(Coefficients);
      coefficients.Sort();
      var winds = new List<Wind>(AtmosphericsVariation.WindArray);
      winds.Sort(Wind.Compare);

      // Corrects the bore angle by miss/range, a small-angle approximation. It stops after 20
      // passes or once the miss is under 1e-6 ft. A zero range gives a non-finite angle.
      var zeroFeet = ZeroRangeVariation.Feet;
      var angle = 0.0;
      for (var i = 0; i < 20; i++)
      {
        var miss = Fly(angle, zeroFeet, firingPoint, coefficients, winds, null);
        angle -= miss / zeroFeet;
        if (Math.Abs(miss) < 1e-6)
        {
          break;
        }
      }

      var points = new List<Trajectory>();
      // 1000 yards times 3 gives 3000 ft, so the final pass records yards 0 to 1000, which is 1001
      // points.
      Fly(angle, MaximumRange * 3.0, firingPoint, coefficients, winds, points);
      Trajectories = points;
    }

    /// <summary>
    /// Returns the G1 drag coefficient at the given Mach number.
    /// </summary>
    private static double DragCoefficient(double mach)
    {
      // Linear interpolation between table pairs, clamped outside the table. Mach 0.525 gives
      // 0.2032 + 0.5 × (0.2020 − 0.2032) = 0.2026. The loop bound keeps i + 3 inside the array.
      var last = G1DragTable.Length - 2;
      var i = 0;
      while (i < last - 2 && G1DragTable[i + 2] <= mach)
      {
        i += 2;
      }

      var fraction = (mach - G1DragTable[i]) / (G1DragTable[i + 2] - G1DragTable[i]);
      fraction = Math.Max(0.0, Math.Min(1.0, fraction));
      return G1DragTable[i + 1] + (fraction * (G1DragTable[i + 3] - G1DragTable[i + 1]));
    }

    /// <summary>
    /// Integrates the flight with the bore raised by the given angle (radians) out to the given range in feet,
    /// adding a point a yard to <paramref name="points"/> when it is given.
    /// </summary>
    /// <returns>The path in feet against the line of sight at that range.</returns>
    private double Fly(double angle, double rangeFeet, FiringPoint firingPoint, List<CoefficientData> coefficients, List<Wind> winds, List<Trajectory> points)
    {
      var muzzleVelocity = MuzzleVelocityVariation.FeetPerSecond;
      // The bore starts one sight height below the line of sight, which is the x axis.
      double x = 0.0, y = -SightHeight.Feet, z = 0.0, time = 0.0;
      double vx = muzzleVelocity * Math.Cos(angle), vy = muzzleVelocity * Math.Sin(angle), vz = 0.0;
      var yard = 0;

      while (x < rangeFeet)
      {
        var speed = Math.Sqrt((vx * vx) + (vy * vy) + (vz * vz));
        // Uses the last coefficient whose Boundary is at or below the speed, or the first entry
        // below all boundaries. An empty Coefficients list throws here.
        var ballisticCoefficient = coefficients[0].Coefficient;
        foreach (var coefficient in coefficients)
        {
          if (coefficient.Boundary <= speed)
          {
            ballisticCoefficient = coefficient.Coefficient;
          }
        }

        Wind wind = null;
        // No wind applies before the first StartRange.
        foreach (var candidate in winds)
        {
          if (candidate.StartRange.Feet <= x)
          {
            wind = candidate;
          }
        }

        // Drag acts on the velocity relative to the air. Tailwind is subtracted along x, and
        // vertical wind and crosswind are added.
        var airX = vx - (wind == null ? 0.0 : wind.Tailwind);
        var airY = vy + (wind == null ? 0.0 : wind.VerticalWind);
        var airZ = vz + (wind == null ? 0.0 : wind.Crosswind);
        var airSpeed = Math.Sqrt((airX * airX) + (airY * airY) + (airZ * airZ));
        // ρ·Cd·π/(8·BC·144): the BC in lb/in² becomes lb/ft² through the factor 144. Multiplied by
        // an air-velocity component in ft/s, the result is a deceleration in ft/s².
        var drag = firingPoint.DensityRatio * StandardAirDensity * Math.PI / (8.0 * 144.0)
                   * DragCoefficient(airSpeed / firingPoint.SpeedOfSound) * airSpeed / ballisticCoefficient;

        // Each step covers about a quarter foot at any speed. At 2800 fps that is about 89 µs.
        var step = 0.25 / speed;
        var nextVx = vx - (drag * airX * step);
        var nextVy = vy - (((drag * airY) + firingPoint.Gravity) * step);
        var nextVz = vz - (drag * airZ * step);
        // Positions advance with the already updated velocities.
        var nextX = x + (nextVx * step);
        var nextY = y + (nextVy * step);
        var nextZ = z + (nextVz * step);

        // Records every whole yard this step crosses, interpolated linearly inside the step. Y and
        // Z are converted from feet to inches.
        while (points != null && yard <= MaximumRange && yard * 3.0 <= nextX)
        {
          var f = (yard * 3.0 - x) / (nextX - x);
          var point = new Trajectory
          {
            Position = new Position(yard, (y + (f * (nextY - y))) * 12.0, (z + (f * (nextZ - z))) * 12.0),
            Velocity = new Vector(vx + (f * (nextVx - vx)), vy + (f * (nextVy - vy)), vz + (f * (nextVz - vz))),
            TimeOfFlight = time + (f * step)
          };
          var pointSpeed = point.TotalVelocity.FeetPerSecond;
          // E = w·v²/(2·g·7000). For 168 gr at 2650 fps: 168 × 2650² / 450436 ≈ 2619 ft·lbf.
          point.EnergyFootPounds = Weight * pointSpeed * pointSpeed / (2.0 * StandardGravity * GrainsPerPound);
          point.MomentumPoundFootSecond = Weight * pointSpeed / GrainsPerPound;
          points.Add(point);
          yard++;
        }

        if (nextX >= rangeFeet)
        {
          // Interpolated so the result refers exactly to rangeFeet, not to the step boundary.
          return y + ((nextY - y) * (rangeFeet - x) / (nextX - x));
        }

        x = nextX;
        y = nextY;
        z = nextZ;
        vx = nextVx;
        vy = nextVy;
        vz = nextVz;
        time += step;
      }

      // Reached only when rangeFeet is zero or negative.
      return y;
    }
  }
}
