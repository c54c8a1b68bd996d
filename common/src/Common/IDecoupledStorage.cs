namespace DevExpress.SolriNex.Common
{
  /// <summary>
  /// Settings kept apart from the code that reads them: values by section and key.
  /// </summary>
  public interface IDecoupledStorage
  {
    bool ReadBoolean(string section, string key, bool defaultValue);
    void WriteBoolean(string section, string key, bool value);
    string ReadString(string section, string key);
    void WriteString(string section, string key, string value);
  }
}
