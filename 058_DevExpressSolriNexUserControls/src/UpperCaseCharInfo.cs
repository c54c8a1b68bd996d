/*
 * Extracts, once per string, its uppercase letters and digits together with their positions.
 * Example: "GetHtml2Value" yields "GH2V" and [0, 3, 7, 8]. A null or empty string gives an empty
 * string and null positions; a string with no such characters gives an empty string and an empty
 * array.
 */
using System.Collections;

namespace DevExpress.SolriNex.UserControls {
  public class UpperCaseCharInfo {
    private string _Letters;
    private int[] _Indexes;

    public UpperCaseCharInfo(string s) {
      _Letters = GetUpperCaseLetters(s, out _Indexes);
    } 

    private string GetUpperCaseLetters(string text, out int[] indexes) {
      string returnValue = string.Empty;
      indexes = null;
      if (string.IsNullOrEmpty(text)) {
        return returnValue;
      }
      ArrayList chList = new ArrayList();
      for (int i = 0; i < text.Length; i++) {
        char ch = text[i];
        if (char.IsDigit(ch) || (char.IsLetter(ch) && char.IsUpper(ch))) {
          returnValue += ch;
          chList.Add(i);
        }
      } 
      indexes = (int[])chList.ToArray(typeof(int));
      return returnValue;
    }

    public string Letters {
      get { return _Letters; }
    }

    public int[] Indexes {
      get { return _Indexes; }
    }
  }  
}
