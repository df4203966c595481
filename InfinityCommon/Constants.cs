/*
 * Shared numeric constants for unit conversion and angle math, along with a settings context name.
 * There is also a static Gamma list of nine coefficients, filled once in the static constructor.
 */
using System.Collections.ObjectModel;
using InfinityCommon.Annotations;

namespace InfinityCommon {
  public static class Constants {
    #region Constants

    [NotNull]
    public const string AppSettingsContext = "SierraAppSettings";
    public const double ConvertFeetToCentimeters = 30.48;
    public const double ConvertFeetToInches = 12.0;
    public const double ConvertInchesToCentimeters = 2.54;
    public const double ConvertInchesToMillimeters = 25.4000508001016;
    public const double ConvertMillimetersToInches = 0.03937;
    public const double Epsilon = 1e-10;
    public const double InchToCm = 2.5400051;
    public const double Pi = 3.141592653589793;
    /// <summary>
    /// This is pi/180 and converts degrees to radians; RadianToDegree below is its reciprocal,
    /// 180/pi.
    /// </summary>
    public const double PiDividedBy180 = 0.017453292519943295;
    public const double RadianToDegree = 57.29577951308232;
    #endregion
    static readonly Collection<double> _gammaCoefficients;

    /// <summary>
    /// Every caller gets the same Collection instance, which is mutable, so any change made through
    /// Gamma is seen by all other users.
    /// </summary>
    public static Collection<double> Gamma {
      get {return _gammaCoefficients;}
    }
    static Constants() {
      _gammaCoefficients = new Collection<double> {
      0.93997,
      0.85066,
      0.65188,
      0.60457,
      1.0323,
      1.9393,
      3.7908,
      1.8842,
      1.0
    };
    }
  }
}
