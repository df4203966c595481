/*
 * Holds one bullet's catalog record: a bullet's name, caliber, weight and descriptive text, plus
 * lists of coefficient bands and muzzle velocities. Most properties are plain get/set pairs over
 * private fields. The exception is NameNoCaliber, which derives a shorter display name from Name
 * on first read and caches it until Name is assigned again. Records sort by Name with a
 * case-insensitive comparison, and ToString shows the shortened name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using InfinityCommon.Annotations;

namespace InfinityCommon {
  public class BulletData : IComparable<BulletData> {
    #region Fields

    [CanBeNull] string _name;
    [CanBeNull] string _nameNoCaliber;
    double _caliber;
    [NotNull] List<CoefficientData> _coefficients;
    [CanBeNull] string _description;
    int _id;
    [CanBeNull] string _image;
    [CanBeNull] string _manufacturer;
    [NotNull] List<MuzzleVelocity> _muzzleVelocities;
    [CanBeNull] string _stockNumber;
    double _weight;
    #endregion

    #region Properties

    public double Caliber {
      get {return _caliber;}
      set {_caliber = value;}
    }

    [NotNull]
    public List<CoefficientData> Coefficients {
      get {return _coefficients;}
      set {_coefficients = value;}
    }

    [CanBeNull]
    public string Description {
      get {return _description;}
      set {_description = value;}
    }
    public int Id {
      get {return _id;}
      set {_id = value;}
    }

    [CanBeNull]
    public string Image {
      get {return _image;}
      set {_image = value;}
    }

    [CanBeNull]
    public string Manufacturer {
      get {return _manufacturer;}
      set {_manufacturer = value;}
    }
    [NotNull]
    public List<MuzzleVelocity> MuzzleVelocities {
      get {return _muzzleVelocities;}
      set {_muzzleVelocities = value;}
    }

    public string Name {
      get {return _name;}
      set {
        _name = value;
        // Clearing the cache forces NameNoCaliber to recompute from the new name on its next read.
        _nameNoCaliber = null;
      }
    }

    [CanBeNull]
    public string NameNoCaliber {
      get {
        // A cached empty string counts as absent, so it is recomputed each time.
        if (!string.IsNullOrEmpty (_nameNoCaliber))
          return _nameNoCaliber;

        // Skips the first space and the three characters after it. For "X YYY Z" the space is at
        // 1, so start is 5, which leaves " Z" and trims to "Z". With no space, IndexOf gives -1,
        // start becomes 3 (< 4), and the whole name is used.
        int start = Name.IndexOf (" ", StringComparison.Ordinal) + 4;
        if (start < 4 || start > Name.Length)
          start = 0;

        // A dash wins over the space rule only when the text after it has a "." past its first
        // character. For "A-B.C", end is 2 and "B.C" has "." at 1, so the result is "B.C".
        int end = Name.IndexOf ("-", StringComparison.Ordinal) + 1;
        if ((end > 0) && (end < Name.Length) && (Name.Substring (end).IndexOf (".", StringComparison.Ordinal) > 0))
          start = end;

        _nameNoCaliber = Name.Substring (start).Trim ();
        // If the cut leaves nothing, the full name is used instead.
        if (string.IsNullOrEmpty (_nameNoCaliber))
          _nameNoCaliber = Name;

        return _nameNoCaliber;
      }
    }
    [CanBeNull]
    public string StockNumber {
      get {return _stockNumber;}
      set {_stockNumber = value;}
    }
    public double Weight {
      get {return _weight;}
      set {_weight = value;}
    }

    #endregion

    #region Public methods

    public int CompareTo(BulletData other) {
      // A null argument returns -1, so a record precedes null.
      if (other == null)
        return -1;

      return string.Compare (Name, other.Name, StringComparison.CurrentCultureIgnoreCase);
    } 

    /// <inheritdoc />
    public override string ToString() {
      return NameNoCaliber;
    }

    #endregion
  }
}
