using System;

namespace DevExpress.ZenmeRix.Win32
{
  /// <summary>
  /// COM result codes as ints, and the checks on them.
  /// </summary>
  public static class HResult
  {
    public const int S_OK = 0;
    public const int E_NOTIMPL = unchecked((int)0x80004001);
    public const int E_FAIL = unchecked((int)0x80004005);
    public const int E_UNEXPECTED = unchecked((int)0x8000FFFF);
    public const int E_INVALIDARG = unchecked((int)0x80070057);

    public static bool Succeeded(this int hr)
    {
      return hr >= 0;
    }
    public static bool Failed(this int hr)
    {
      return hr < 0;
    }
    /// <summary>
    /// The constant's name for a known code, else the code in hex.
    /// </summary>
    public static string GetDisplayName(int hr)
    {
      switch (hr)
      {
        case S_OK: return "S_OK";
        case E_NOTIMPL: return "E_NOTIMPL";
        case E_FAIL: return "E_FAIL";
        case E_UNEXPECTED: return "E_UNEXPECTED";
        case E_INVALIDARG: return "E_INVALIDARG";
      }
      return String.Format("0x{0:x8}", hr);
    }
  }
}
