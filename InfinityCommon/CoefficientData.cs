/*
 * Serializable pair of a boundary and a coefficient, exposed as DataContract members. Instances
 * sort by boundary first and then by coefficient, and Equals compares the same two fields.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace InfinityCommon {
  [DataContract]
  public class CoefficientData : IComparable<CoefficientData>, IEquatable<CoefficientData> {
    #region Fields

    double _boundary;
    double _coefficient;

    #endregion

    #region Public properties

    [DataMember]
    public double Boundary {
      get {return _boundary;}
      set {_boundary = value;}
    }

    [DataMember]
    public double Coefficient {
      get {return _coefficient;}
      set {_coefficient = value;}
    }
    #endregion

    #region Public methods

    public int CompareTo(CoefficientData other) {
      if (other == null)
        return -1;

      // Both comparisons are computed up front, but the coefficient result only decides when the
      // boundaries tie.
      int boundaryComparison = Boundary.CompareTo (other.Boundary);
      int coefficientComparison = Coefficient.CompareTo (other.Coefficient);

      if (boundaryComparison != 0)
        return boundaryComparison;

      return coefficientComparison;
    }

    public bool Equals(CoefficientData other) {
      if (other == null)
        return false;

      // Because double.Epsilon is the smallest positive double, these tests pass only when the
      // difference is exactly zero.
      if (Math.Abs (Boundary - other.Boundary) >= double.Epsilon)
        return false;

      return Math.Abs (Coefficient - other.Coefficient) < double.Epsilon;
    }

    #endregion
  }
}
