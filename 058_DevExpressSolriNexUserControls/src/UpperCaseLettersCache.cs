/*
 * Memoizes uppercase-letter extraction by name so each distinct name is scanned only once. The
 * returned position array is the same instance on every call for that name, so callers must not
 * modify it. Null or empty names give an empty string and null positions and are not stored.
 */
using System.Collections;

namespace DevExpress.SolriNex.UserControls {
  public class UpperCaseLettersCache {
    private Hashtable _Names;
    public UpperCaseLettersCache() {
      _Names = new Hashtable();
    }
    public string GetUpperCaseLetters(string name, out int[] upperCaseCharIndexes) {
      upperCaseCharIndexes = null;
      if (string.IsNullOrEmpty(name))
        return string.Empty;
      UpperCaseCharInfo info = _Names[name] as UpperCaseCharInfo;
      if (info == null) {
        info = new UpperCaseCharInfo(name);
        _Names.Add(name, info);
      }
      upperCaseCharIndexes = info.Indexes;
      return info.Letters;
    }
  }
}
