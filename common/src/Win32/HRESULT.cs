using System;
using System.Runtime.InteropServices;

namespace DevExpress.SolriNex.Win32
{
  /// <summary>
  /// A COM result code. The constants are plain ints, so they compare with and return as the int
  /// results of the IDE's interfaces; a cast to HRESULT gives the checks on one value.
  /// </summary>
  public struct HRESULT
  {
    public const int S_OK = 0;
    public const int E_NOTIMPL = unchecked((int)0x80004001);
    public const int E_FAIL = unchecked((int)0x80004005);
    public const int E_UNEXPECTED = unchecked((int)0x8000FFFF);
    public const int OLECMDERR_E_CANCELED = unchecked((int)0x80040103);

    readonly int _Value;

    public HRESULT(int value)
    {
      _Value = value;
    }

    public static explicit operator HRESULT(int value)
    {
      return new HRESULT(value);
    }
    public static explicit operator int(HRESULT value)
    {
      return value._Value;
    }

    public static bool Succeeded(int hr)
    {
      return hr >= 0;
    }
    public static bool Failed(int hr)
    {
      return hr < 0;
    }
    /// <summary>
    /// Throws the exception the code stands for when it is a failure.
    /// </summary>
    public static void ThrowOnError(int hr)
    {
      if (Failed(hr))
        Marshal.ThrowExceptionForHR(hr);
    }
    public void ThrowOnError()
    {
      ThrowOnError(_Value);
    }

    public bool IsOK { get { return _Value == S_OK; } }
    public bool IsError { get { return Failed(_Value); } }

    public override string ToString()
    {
      return String.Format("0x{0:x8}", _Value);
    }
  }
}
