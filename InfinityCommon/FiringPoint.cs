using System;

namespace InfinityCommon
{
  /// <summary>
  /// Provides a mechanism for storing local firing point specifics.
  /// </summary>
  public class FiringPoint
  {
    /// <summary>
    /// The altitude
    /// </summary>
    private double altitude;

    /// <summary>
    /// The adjusted fahrenheit
    /// </summary>
    private double altitudeAdjustedTemperature;

    /// <summary>
    /// The ap
    /// </summary>
    private double ap;

    /// <summary>
    /// The density ratio
    /// </summary>
    private double densityRatio;

    /// <summary>
    /// The factor
    /// </summary>
    private double factor;

    /// <summary>
    /// The gravity
    /// </summary>
    private double gravity;

    /// <summary>
    /// The humidity
    /// </summary>
    private double humidity;

    /// <summary>
    /// The pressure
    /// </summary>
    private double pressure;

    /// <summary>
    /// The speed
    /// </summary>
    private double speedOfSound;

    /// <summary>
    /// Gets or sets the speed of sound range.
    /// </summary>
    /// <value>The speed of sound range.</value>
    private double speedOfSoundRange;

    /// <summary>
    /// The temperature english
    /// </summary>
    private double temperature;

    /// <summary>
    /// The water vapor pressure
    /// </summary>
    private double waterVaporPressure;

    /// <summary>
    /// Initializes a new instance of the <see cref="T:InfinityCommon.FiringPoint" /> class.
    /// </summary>
    /// <param name="atmospherics">The atmospherics.</param>
    /// <exception cref="SierraException">atmospherics</exception>
    public FiringPoint(Atmospherics atmospherics)
    {
      // Everything is derived once here and only SpeedOfSoundRange can change afterwards. A null
      // argument is logged and then rejected with SierraException.
      if (atmospherics != null)
      {
        Altitude = atmospherics.Altitude.Feet;
        // English pressure is used as given. Any other unit is multiplied by
        // Constants.ConvertMillimetersToInches, so Pressure is always in the English unit from
        // here on.
        Pressure = atmospherics.PressureUnits == UnitType.English ? atmospherics.Pressure : atmospherics.Pressure * Constants.ConvertMillimetersToInches;
        Humidity = atmospherics.Humidity;
        Temperature = atmospherics.TemperatureEnglish;
        Factor = 0.0;
        // This uses the supplied temperature, captured before the standard-atmosphere branch
        // replaces Temperature. Factor in that branch therefore still depends on the caller's
        // temperature.
        var degreesAboveFreezing = Temperature - 32.0;
        var altitudeSquared = Altitude * Altitude;
        if (atmospherics.StandardAtmosphere)
        {
          // The standard atmosphere discards the supplied temperature and falls 0.003566 degrees
          // per foot. For example, 5000 ft gives 59 - 17.83 = 41.17.
          Temperature = 59.0 - 0.003566 * Altitude;
          Factor = (3.8269E-05 * Altitude - 1.49E-10 * altitudeSquared) * (1.0 - 0.002144 * degreesAboveFreezing + 2.78E-06 * (degreesAboveFreezing * degreesAboveFreezing));
          // At 0 ft Factor is 0, so Pressure is exactly 29.5276. It shrinks exponentially with
          // altitude.
          Pressure = 29.5276 * Math.Exp(-Factor);
          // This is 1.0 at 0 ft and about 0.86 at 5000 ft (exp(-0.151)).
          DensityRatio = Math.Exp(-3.02149E-05 * Altitude);
        }
        else
        {
          // Readings below 28.5 skip the altitude factor and are used unchanged.
          if (Pressure >= 28.5)
          {
            Factor = (3.8269E-05 * Altitude - 1.49E-10 * altitudeSquared) * (1.0 - 0.002144 * degreesAboveFreezing + 2.78E-06 * (degreesAboveFreezing * degreesAboveFreezing));
            Pressure *= Math.Exp(-Factor);
          }
          // This reads WaterVaporPressure from atmospherics, because this object's own
          // WaterVaporPressure is only computed below and is still 0 here. Humidity is a
          // percentage. For example, 29.92 at 59 degrees with 0 % humidity gives about 1.018.
          DensityRatio = 17.654221 * ((Pressure - 0.378 * (atmospherics.Humidity / 100.0) * atmospherics.WaterVaporPressure) / (Temperature + 459.67));
        }
        // 518.67 is 59 degrees on the absolute scale, so Ap is 1.0 at 59 degrees and SpeedOfSound
        // is then 1120.27.
        Ap = Math.Sqrt((Temperature + 459.67) / 518.67);
        SpeedOfSound = Ap * 1120.27;
        // Gravity scales with the square of 20856258 / (20856258 + Altitude). It is 32.174 at 0 ft
        // and decreases with height.
        Gravity = 32.174 * Math.Pow(20856258.0 / (20856258.0 + Altitude), 2);
        AltitudeAdjustedTemperature = Temperature - 0.003566 * Altitude;
        // These tests must stay in ascending order. Each later block overwrites the earlier
        // result, giving four bands: below 0, 0 to 40, 40 to 80, and 80 or more.
        if (AltitudeAdjustedTemperature < 0.0)
        {
          WaterVaporPressure = 0.0;
        }
        if (AltitudeAdjustedTemperature >= 0.0)
        {
          WaterVaporPressure = 0.0377 + 0.00138 * AltitudeAdjustedTemperature + 9.58E-05 * Math.Pow(AltitudeAdjustedTemperature, 2);
        }
        if (AltitudeAdjustedTemperature >= 40.0)
        {
          // At exactly 40 degrees this band starts at 0.2478.
          WaterVaporPressure = 0.2478 + 0.0081 * (AltitudeAdjustedTemperature - 40.0) + 0.0002825 * Math.Pow(AltitudeAdjustedTemperature - 40.0, 2);
        }
        if (AltitudeAdjustedTemperature >= 80.0)
        {
          WaterVaporPressure = 1.0323 + 0.03004 * (AltitudeAdjustedTemperature - 80.0) + 0.000754 * Math.Pow(AltitudeAdjustedTemperature - 80.0, 2);
        }
      }
      else
      {
        AppData.Instance.Logger.LogMessage("atmospherics == null.", LogTypes.Unexpected);
        throw new SierraException("atmospherics == null.");
      }
    }

    /// <summary>
    /// Gets the altitude.
    /// </summary>
    /// <value>The altitude.</value>
    public double Altitude
    {
      get
      {
        return altitude;
      }

      private set
      {
        altitude = value;
      }
    }

    /// <summary>
    /// Gets the altitude adjusted fahrenheit temperature.
    /// </summary>
    /// <value>The altitude adjusted temperature.</value>
    public double AltitudeAdjustedTemperature
    {
      get
      {
        return altitudeAdjustedTemperature;
      }

      private set
      {
        altitudeAdjustedTemperature = value;
      }
    }

    /// <summary>
    /// Gets the ap.
    /// </summary>
    /// <value>The ap.</value>
    public double Ap
    {
      get
      {
        return ap;
      }

      private set
      {
        ap = value;
      }
    }

    /// <summary>
    /// Gets the density ratio.
    /// </summary>
    /// <value>The density ratio.</value>
    public double DensityRatio
    {
      get
      {
        return densityRatio;
      }

      private set
      {
        densityRatio = value;
      }
    }

    /// <summary>
    /// Gets the factor.
    /// </summary>
    /// <value>The factor.</value>
    public double Factor
    {
      get
      {
        return factor;
      }

      private set
      {
        factor = value;
      }
    }

    /// <summary>
    /// Gets the gravity.
    /// </summary>
    /// <value>The gravity.</value>
    public double Gravity
    {
      get
      {
        return gravity;
      }

      private set
      {
        gravity = value;
      }
    }

    /// <summary>
    /// Gets the humidity.
    /// </summary>
    /// <value>The humidity.</value>
    public double Humidity
    {
      get
      {
        return humidity;
      }

      private set
      {
        humidity = value;
      }
    }

    /// <summary>
    /// Gets the pressure.
    /// </summary>
    /// <value>The pressure.</value>
    public double Pressure
    {
      get
      {
        return pressure;
      }

      private set
      {
        pressure = value;
      }
    }

    /// <summary>
    /// Gets the speed of sound.
    /// </summary>
    /// <value>The speed of sound.</value>
    public double SpeedOfSound
    {
      get
      {
        return speedOfSound;
      }

      private set
      {
        speedOfSound = value;
      }
    }

    /// <summary>
    /// Gets or sets the speed of sound range.
    /// </summary>
    /// <value>The speed of sound range.</value>
    public double SpeedOfSoundRange
    {
      get
      {
        return speedOfSoundRange;
      }

      // This is the only public setter, and the constructor leaves the value at 0.0.
      set
      {
        speedOfSoundRange = value;
      }
    }

    /// <summary>
    /// Gets the temperature english.
    /// </summary>
    /// <value>The temperature english.</value>
    public double Temperature
    {
      get
      {
        return temperature;
      }

      private set
      {
        temperature = value;
      }
    }

    /// <summary>
    /// Gets the water vapor pressure.
    /// </summary>
    /// <value>The water vapor pressure.</value>
    public double WaterVaporPressure
    {
      get
      {
        return waterVaporPressure;
      }

      private set
      {
        waterVaporPressure = value;
      }
    }
  }
}
