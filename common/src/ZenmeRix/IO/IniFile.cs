using System;
using System.Collections.Generic;
using System.IO;

namespace DevExpress.ZenmeRix.IO
{
  /// <summary>
  /// An INI file read whole when it is opened: "[Section]" lines open a section, "name=value" lines
  /// give its values, lines starting with ';' are comments. Names compare ignoring case.
  /// </summary>
  public class IniFile
  {
    readonly string _FileName;
    readonly List<string> _Sections = new List<string>();
    readonly Dictionary<string, Dictionary<string, string>> _Values = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
    readonly Dictionary<string, List<string>> _Names = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);

    public IniFile(string fileName)
    {
      _FileName = fileName;
      string section = null;
      foreach (string rawLine in File.ReadAllLines(fileName))
      {
        string line = rawLine.Trim();
        if (line.Length == 0 || line[0] == ';')
          continue;
        if (line[0] == '[' && line[line.Length - 1] == ']')
        {
          section = line.Substring(1, line.Length - 2).Trim();
          if (!_Values.ContainsKey(section))
          {
            _Sections.Add(section);
            _Values.Add(section, new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase));
            _Names.Add(section, new List<string>());
          }
          continue;
        }
        int equals = line.IndexOf('=');
        if (section == null || equals < 0)
          continue;
        string name = line.Substring(0, equals).Trim();
        if (!_Values[section].ContainsKey(name))
          _Names[section].Add(name);
        _Values[section][name] = line.Substring(equals + 1).Trim();
      }
    }

    public string FileName { get { return _FileName; } }

    public string[] GetSections()
    {
      return _Sections.ToArray();
    }

    /// <summary>
    /// The names of the values in the section.
    /// </summary>
    public string[] GetValues(string section)
    {
      List<string> names;
      if (!_Names.TryGetValue(section, out names))
        return new string[0];
      return names.ToArray();
    }

    /// <summary>
    /// The value; empty when the section or the name is not in the file.
    /// </summary>
    public string GetValue(string section, string name)
    {
      Dictionary<string, string> values;
      string value;
      if (_Values.TryGetValue(section, out values) && values.TryGetValue(name, out value))
        return value;
      return String.Empty;
    }
  }
}
