using System;
using System.Collections.Specialized;

namespace DevExpress.SolriNex.Text
{
  /// <summary>
  /// String helpers that need nothing of the core.
  /// </summary>
  public static class StringUtils
  {
    /// <summary>
    /// The marks around a type name in generated code, so that the name can be found again once
    /// the code is laid out; the core's string services take them out. They differ from the text
    /// command marks, since the code they are taken out of holds text commands («MultiLink(x)»).
    /// </summary>
    public const string STR_TypeTagStart = "\u27E6";
    public const string STR_TypeTagEnd = "\u27E7";

    public static bool IsNullOrEmpty(string value)
    {
      return value == null || value.Length == 0;
    }

    public static string AddTypeTagsToText(string text)
    {
      return STR_TypeTagStart + text + STR_TypeTagEnd;
    }

    public static StringCollection CloneStringCollection(StringCollection source)
    {
      if (source == null)
        return null;
      StringCollection result = new StringCollection();
      foreach (string item in source)
        result.Add(item);
      return result;
    }

    /// <summary>
    /// The parts of a path whose levels are separated by backslashes.
    /// </summary>
    public static string[] SplitPath(string path)
    {
      return path.Split('\\');
    }

    public static int GetLeadingWhiteSpaceCharCount(string line)
    {
      int count = 0;
      while (count < line.Length && Char.IsWhiteSpace(line[count]))
        count++;
      return count;
    }

    /// <summary>
    /// The letters and digits the text starts with; empty when it starts with another character.
    /// </summary>
    public static string ExtractStartingWord(string text)
    {
      int length = 0;
      while (length < text.Length && Char.IsLetterOrDigit(text[length]))
        length++;
      return text.Substring(0, length);
    }

    /// <summary>
    /// The text with length characters from start in upper case.
    /// </summary>
    public static string SubstringToUpper(string text, int start, int length)
    {
      if (IsNullOrEmpty(text))
        return text;
      length = Math.Min(length, text.Length - start);
      return text.Substring(0, start) + text.Substring(start, length).ToUpper() + text.Substring(start + length);
    }
  }
}
