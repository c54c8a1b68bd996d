/*
 * Holds an immutable pair with value equality, so two values together can serve as one dictionary
 * or set key. Tuple.New infers the type arguments, so callers need not spell them out.
 */
using System.Collections.Generic;

namespace DevExpress.ZenmeRix.Common
{
  /// <summary>
  /// Two values as one, equal to another pair when both values are equal (so it can be a key).
  /// </summary>
  public sealed class Tuple<T1, T2>
  {
    readonly T1 _Value1;
    readonly T2 _Value2;

    public Tuple(T1 value1, T2 value2)
    {
      _Value1 = value1;
      _Value2 = value2;
    }

    public void GetValues(out T1 value1, out T2 value2)
    {
      value1 = _Value1;
      value2 = _Value2;
    }

    public override bool Equals(object obj)
    {
      Tuple<T1, T2> other = obj as Tuple<T1, T2>;
      // Null halves are allowed, and the default comparers treat two nulls as equal. An object
      // that is not a Tuple<T1, T2> never matches.
      return other != null && EqualityComparer<T1>.Default.Equals(_Value1, other._Value1) && EqualityComparer<T2>.Default.Equals(_Value2, other._Value2);
    }

    public override int GetHashCode()
    {
      // The hash is order-sensitive. Halves hashing to 1 and 2 give 1*31+2 = 33, while the swapped
      // pair gives 2*31+1 = 63. A null half hashes as 0.
      return EqualityComparer<T1>.Default.GetHashCode(_Value1) * 31 + EqualityComparer<T2>.Default.GetHashCode(_Value2);
    }

    public T1 Value1 { get { return _Value1; } }
    public T2 Value2 { get { return _Value2; } }
  }

  public static class Tuple
  {
    public static Tuple<T1, T2> New<T1, T2>(T1 value1, T2 value2)
    {
      return new Tuple<T1, T2>(value1, value2);
    }
  }
}
