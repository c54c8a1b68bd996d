namespace DevExpress.ZenmeRix.Localization.UI
{
  /// <summary>
  /// The captions of a shortcut hint's table.
  /// </summary>
  public static class ShortCutHint
  {
    public static string Behavior { get { return "Behavior"; } }
    public static string Key { get { return "Key"; } }
    public static string OrText { get { return "or"; } }
    public static string UndefinedText { get { return "(undefined)"; } }
  }
}
