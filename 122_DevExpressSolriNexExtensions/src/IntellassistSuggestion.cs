namespace DevExpress.SolriNex.Extensions {
  /// <summary>
  /// One suggestion that Intellassist offers: its text, a hint and image for the hint window,
  /// data for the extension that offered it (its Owner, the extension asked for suggestions when
  /// it was made), and how often the same text was offered again.
  /// </summary>
  public class IntellassistSuggestion {
    private string _Text;
    private string _Hint;
    private int _ImageIndex;
    private int _RepeatCount;
    private object _CustomData;
    private IntellassistExtension _Owner;

    public IntellassistSuggestion(string text)
      : this(text, string.Empty, -1) {
    }

    public IntellassistSuggestion(string text, string hint, int imageIndex)
      : this(text, hint, imageIndex, IntellassistExtension.ActiveExtension) {
    }

    public IntellassistSuggestion(string text, string hint, int imageIndex, IntellassistExtension owner) {
      _Text = text == null ? string.Empty : text;
      _Hint = hint;
      _ImageIndex = imageIndex;
      _Owner = owner;
    }

    public string Text {
      get { return _Text; }
    }
    public string Hint {
      get { return _Hint; }
      set { _Hint = value; }
    }
    public int ImageIndex {
      get { return _ImageIndex; }
      set { _ImageIndex = value; }
    }
    public int RepeatCount {
      get { return _RepeatCount; }
      set { _RepeatCount = value; }
    }
    public object CustomData {
      get { return _CustomData; }
      set { _CustomData = value; }
    }
    public IntellassistExtension Owner {
      get { return _Owner; }
    }
  }
}
