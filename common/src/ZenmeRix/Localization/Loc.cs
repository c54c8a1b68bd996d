using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace DevExpress.ZenmeRix.Localization
{
  /// <summary>
  /// The user interface's strings by number. A translation for the current UI culture is read
  /// from "Localization\&lt;culture name&gt;.xml" beside this assembly (String elements with an Id
  /// attribute); a number it does not hold, or any number when there is no such file, gives the
  /// text the caller passes (the neutral English one).
  /// </summary>
  public static class Loc
  {
    static Dictionary<int, string> _Strings;

    static Dictionary<int, string> Load()
    {
      Dictionary<int, string> strings = new Dictionary<int, string>();
      string folder = Path.Combine(Path.GetDirectoryName(typeof(Loc).Assembly.Location), "Localization");
      string file = Path.Combine(folder, CultureInfo.CurrentUICulture.Name + ".xml");
      if (!File.Exists(file))
        return strings;
      XmlDocument document = new XmlDocument();
      document.Load(file);
      foreach (XmlElement element in document.GetElementsByTagName("String"))
      {
        int id;
        if (Int32.TryParse(element.GetAttribute("Id"), out id))
          strings[id] = element.InnerText;
      }
      return strings;
    }

    public static string GetString(int id, string defaultText)
    {
      if (_Strings == null)
        _Strings = Load();
      string text;
      if (_Strings.TryGetValue(id, out text))
        return text;
      return defaultText;
    }
  }
}
