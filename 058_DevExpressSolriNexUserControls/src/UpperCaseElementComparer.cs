/*
 * Orders IUpperCaseLettersElement objects by how well they match the typed uppercase letters,
 * placing better matches after weaker ones. Elements with a match rank above elements without;
 * among matched ones, an exact letters match ranks higher, then a name starting with the first
 * typed letter. Remaining ties use names compared with the arguments swapped, so names fall in
 * descending order; objects that do not implement the interface compare equal to everything.
 */
using System;
using System.Collections;

namespace DevExpress.SolriNex.UserControls {
  public class UpperCaseElementComparer : IComparer {
    private string _UpperCaseLetters;
    public UpperCaseElementComparer(string upperCaseLetters) {
      _UpperCaseLetters = upperCaseLetters;
    }

    #region IComparer Members
    public int Compare(object x, object y) {
      IUpperCaseLettersElement elem1 = x as IUpperCaseLettersElement;
      IUpperCaseLettersElement elem2 = y as IUpperCaseLettersElement;
      if (elem1 == null || elem2 == null)
        return 0;
      // Arguments are swapped, so for otherwise equal elements a larger name compares as smaller.
      int res = String.Compare(elem2.Name, elem1.Name);
      if (elem1.HasUpperCaseMatch && !elem2.HasUpperCaseMatch)
        return 1;
      if (!elem1.HasUpperCaseMatch && elem2.HasUpperCaseMatch)
        return -1;

      if (
          (elem1.HasUpperCaseMatch && elem2.HasUpperCaseMatch)) {
        // Exact equality between the typed letters and the element's letters.
        bool fullMatch1 = String.Compare(_UpperCaseLetters, elem1.UpperCaseLetters) == 0;
        bool fullMatch2 = String.Compare(_UpperCaseLetters, elem2.UpperCaseLetters) == 0;
        if (fullMatch1 && fullMatch2)
          return res;
        if (fullMatch1 && !fullMatch2)
          return 1;
        if (!fullMatch1 && fullMatch2)
          return -1;
        if (!string.IsNullOrEmpty(_UpperCaseLetters) && 
            !string.IsNullOrEmpty(elem1.Name) && !string.IsNullOrEmpty(elem2.Name)) { 
          // The first-letter test is a case-sensitive character comparison.
          bool startLetter1 = !string.IsNullOrEmpty(elem1.Name) && _UpperCaseLetters[0] == elem1.Name[0];
          bool startLetter2 = !string.IsNullOrEmpty(elem2.Name) && _UpperCaseLetters[0] == elem2.Name[0];
          if (startLetter1 == startLetter2)
            return res;
          if (startLetter1 && !startLetter2)
            return 1;
          return -1;
        }
        return res;
      }

      return res;
    }
    #endregion
  }
}
