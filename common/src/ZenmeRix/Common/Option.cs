using System;

namespace DevExpress.ZenmeRix.Common
{
  /// <summary>
  /// A value or none: what a call into the host gives back when the call may fail, in place of an
  /// HRESULT and an out parameter.
  /// </summary>
  public sealed class Option<T>
  {
    static readonly Option<T> _None = new Option<T>(default(T), false);
    readonly T _Value;
    readonly bool _HasValue;

    Option(T value, bool hasValue)
    {
      _Value = value;
      _HasValue = hasValue;
    }

    public static Option<T> Some(T value)
    {
      return new Option<T>(value, true);
    }

    public static Option<T> None { get { return _None; } }
    public bool IsNone { get { return !_HasValue; } }
    public bool IsSome { get { return _HasValue; } }
    public T Value
    {
      get
      {
        if (!_HasValue)
          throw new InvalidOperationException("The option has no value.");
        return _Value;
      }
    }
  }
}
