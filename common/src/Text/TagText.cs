namespace DevExpress.SolriNex.Text
{
  /// <summary>
  /// A piece of text found between tags: where it starts, where it ends (the index after its last
  /// character) and the text itself.
  /// </summary>
  public class TagText
  {
    readonly int _StartIndex;
    readonly int _EndIndex;
    readonly string _Text;

    public TagText(int startIndex, int endIndex, string text)
    {
      _StartIndex = startIndex;
      _EndIndex = endIndex;
      _Text = text;
    }

    public int StartIndex { get { return _StartIndex; } }
    public int EndIndex { get { return _EndIndex; } }
    public string Text { get { return _Text; } }
  }
}
