using System.Collections.Generic;
using System.Runtime.Serialization;

namespace InfinityCommon
{
  /// <summary>
  /// Firearm object.
  /// </summary>
  [DataContract]
  public class Firearm
  {
    /// <summary>
    /// The current version
    /// </summary>
    public const int CurrentVersion = 1;
    /// <summary>
    /// The length of the barrel
    /// </summary>
    private Distance barrelLength;

    /// <summary>
    /// The barrel twist
    /// </summary>
    private double barrelTwist;

    /// <summary>
    /// The bullets
    /// </summary>
    private List<Bullet> bullets;

    /// <summary>
    /// The caliber or gauge
    /// </summary>
    private string caliberOrGauge;

    /// <summary>
    /// The cost
    /// </summary>
    private double cost;

    /// <summary>
    /// The acquired
    /// </summary>
    private string dateAcquired;

    /// <summary>
    /// The manufacturer
    /// </summary>
    private string manufacturer;

    /// <summary>
    /// The model
    /// </summary>
    private string model;

    /// <summary>
    /// The name
    /// </summary>
    private string name;

    /// <summary>
    /// The notes
    /// </summary>
    private string notes;

    /// <summary>
    /// The photo paths
    /// </summary>
    private List<string> photoPaths;

    /// <summary>
    /// The purchase location
    /// </summary>
    private string purchaseLocation;

    /// <summary>
    /// The serial number
    /// </summary>
    private string serialNumber;

    /// <summary>
    /// Gets or sets the height of the sight.
    /// </summary>
    /// <value>The height of the sight.</value>
    private Distance sightHeight;

    /// <summary>
    /// The sold or transferred data
    /// </summary>
    private string soldOrTransferredData;

    /// <summary>
    /// The sold or transferred to address
    /// </summary>
    private string soldOrTransferredToAddress;

    /// <summary>
    /// The sold or transferred to name
    /// </summary>
    private string soldOrTransferredToName;

    /// <summary>
    /// The type
    /// </summary>
    private string type;

    /// <summary>
    /// The version
    /// </summary>
    private int version;

    /// <summary>
    /// Initializes a new instance of the <see cref="Firearm"/> class.
    /// </summary>
    public Firearm()
    {
      // These defaults apply only to objects built in code. DataContractSerializer creates
      // instances without running this constructor, so a record read back without BarrelLength or
      // SightHeight leaves them at their type default, not 14 and 1.6 inches.
      BarrelLength = new Distance(DistanceUnit.Inches, 14);
      SightHeight = new Distance(DistanceUnit.Inches, 1.6);
      // Only Bullets gets an empty list here. PhotoPaths stays null on a new instance, so code
      // that adds photos has to assign a list first.
      Bullets = new List<Bullet>();
      // New objects are stamped with CurrentVersion. A deserialized object keeps the stored number
      // instead, which is 0 when the data has no Version element. CurrentVersion is a const, so
      // other assemblies compile its value into their own code and must be rebuilt to pick up a
      // new number.
      Version = CurrentVersion;
    }

    /// <summary>
    /// Gets or sets the length of the barrel.
    /// </summary>
    /// <value>The length of the barrel.</value>
    [DataMember]
    public Distance BarrelLength
    {
      get
      {
        return barrelLength;
      }

      set
      {
        barrelLength = value;
      }
    }

    /// <summary>
    /// Gets or sets the barrel twist.
    /// </summary>
    /// <value>The barrel twist.</value>
    [DataMember]
    public double BarrelTwist
    {
      get
      {
        return barrelTwist;
      }

      set
      {
        barrelTwist = value;
      }
    }

    /// <summary>
    /// Gets or sets the bullets.
    /// </summary>
    /// <value>The bullets.</value>
    [DataMember]
    public List<Bullet> Bullets
    {
      get
      {
        // Returns the stored list itself, not a copy, so adding or removing through this getter
        // changes the firearm and what gets serialized.
        return bullets;
      }

      set
      {
        // Keeps the caller's list reference as given. Null is accepted, and later reads of Bullets
        // then return null.
        bullets = value;
      }
    }

    /// <summary>
    /// Gets or sets the caliber or gauge.
    /// </summary>
    /// <value>The caliber or gauge.</value>
    [DataMember]
    public string CaliberOrGauge
    {
      get
      {
        return caliberOrGauge;
      }

      set
      {
        caliberOrGauge = value;
      }
    }

    /// <summary>
    /// Gets or sets the cost.
    /// </summary>
    /// <value>The cost.</value>
    [DataMember]
    public double Cost
    {
      get
      {
        return cost;
      }

      set
      {
        cost = value;
      }
    }

    /// <summary>
    /// Gets or sets the date acquired.
    /// </summary>
    /// <value>The date acquired.</value>
    [DataMember]
    public string DateAcquired
    {
      get
      {
        return dateAcquired;
      }

      set
      {
        dateAcquired = value;
      }
    }

    /// <summary>
    /// Gets or sets the manufacturer.
    /// </summary>
    /// <value>The manufacturer.</value>
    [DataMember]
    public string Manufacturer
    {
      get
      {
        return manufacturer;
      }

      set
      {
        manufacturer = value;
      }
    }

    /// <summary>
    /// Gets or sets the model.
    /// </summary>
    /// <value>The model.</value>
    [DataMember]
    public string Model
    {
      get
      {
        return model;
      }

      set
      {
        model = value;
      }
    }

    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    /// <value>The name.</value>
    [DataMember]
    public string Name
    {
      get
      {
        return name;
      }

      set
      {
        name = value;
      }
    }

    /// <summary>
    /// Gets or sets the notes.
    /// </summary>
    /// <value>The notes.</value>
    [DataMember]
    public string Notes
    {
      get
      {
        return notes;
      }

      set
      {
        notes = value;
      }
    }

    /// <summary>
    /// Gets or sets the photo paths.
    /// </summary>
    /// <value>The photo paths.</value>
    [DataMember]
    public List<string> PhotoPaths
    {
      get
      {
        // Null on a new instance until a list is assigned, so check before enumerating.
        return photoPaths;
      }

      set
      {
        photoPaths = value;
      }
    }

    /// <summary>
    /// Gets or sets the purchase location.
    /// </summary>
    /// <value>The purchase location.</value>
    [DataMember]
    public string PurchaseLocation
    {
      get
      {
        return purchaseLocation;
      }

      set
      {
        purchaseLocation = value;
      }
    }

    /// <summary>
    /// Gets or sets the serial number.
    /// </summary>
    /// <value>The serial number.</value>
    [DataMember]
    public string SerialNumber
    {
      get
      {
        return serialNumber;
      }

      set
      {
        serialNumber = value;
      }
    }

    /// <summary>
    /// Gets or sets the height of the sight.
    /// </summary>
    /// <value>The height of the sight.</value>
    [DataMember]
    public Distance SightHeight
    {
      get
      {
        return sightHeight;
      }

      set
      {
        sightHeight = value;
      }
    }

    /// <summary>
    /// Gets or sets the sold or transferred data.
    /// </summary>
    /// <value>The sold or transferred data.</value>
    [DataMember]
    public string SoldOrTransferredData
    {
      get
      {
        return soldOrTransferredData;
      }

      set
      {
        soldOrTransferredData = value;
      }
    }

    /// <summary>
    /// Gets or sets the sold or transferred to address.
    /// </summary>
    /// <value>The sold or transferred to address.</value>
    [DataMember]
    public string SoldOrTransferredToAddress
    {
      get
      {
        return soldOrTransferredToAddress;
      }

      set
      {
        soldOrTransferredToAddress = value;
      }
    }

    /// <summary>
    /// Gets or sets the name of the sold or transferred to.
    /// </summary>
    /// <value>The name of the sold or transferred to.</value>
    [DataMember]
    public string SoldOrTransferredToName
    {
      get
      {
        return soldOrTransferredToName;
      }

      set
      {
        soldOrTransferredToName = value;
      }
    }

    /// <summary>
    /// Gets or sets the type.
    /// </summary>
    /// <value>The type.</value>
    [DataMember]
    public string Type
    {
      get
      {
        return type;
      }

      set
      {
        type = value;
      }
    }

    /// <summary>
    /// Gets or sets the version.
    /// </summary>
    /// <value>The version.</value>
    [DataMember]
    public int Version
    {
      get
      {
        return version;
      }

      set
      {
        // Any value is kept as given, including one higher than CurrentVersion from newer data;
        // nothing here compares the two.
        version = value;
      }
    }

    /// <summary>
    /// Returns a <see cref="System.String" /> that represents this instance.
    /// </summary>
    /// <returns>A <see cref="System.String" /> that represents this instance.</returns>
    public override string ToString()
    {
      // The constructor never sets Name, so a new instance returns null here until a name is
      // assigned.
      return Name;
    }
  }
}
