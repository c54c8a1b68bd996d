/*
 * Describes one named way of wrapping the selection: Top and Bottom lines, Left and Right strings
 * with their columns, and a Style choosing which of these apply, plus selection, caret, indent and
 * menu settings. Each setting is read from and written to one storage section under a fixed key.
 * Embed applies the whole object to the active document's selection. Setters report changes
 * through OnChanged, which reaches listeners only while the embedding belongs to an
 * EmbeddingCollection; SetCollection is how the collection attaches and detaches it.
 */
using System;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
  public class Embedding : ICloneable
  {
    public const int AfterLongestLine = -2;
    public const int UseIndentFromFirstLine = -2;

    /// <summary>
    /// Storage keys. The key text, not the constant name, is what is stored; for example,
    /// CaretPosition is saved under "CursorPosition". Renaming a key makes sections saved earlier
    /// read back as defaults.
    /// </summary>
    private const string STR_AdjustSelection = "AdjustSelection";
    private const string STR_CaretPosition = "CursorPosition";
    private const string STR_Name = "Name";
    private const string STR_Type = "Type";
    private const string STR_Bottom = "Bottom";
    private const string STR_IndentSelection = "IndentSelection";
    private const string STR_Top = "Top";
    private const string STR_BeginGroup = "BeginGroup";
    private const string STR_Caption = "Caption";
    private const string STR_VisibleOnMenu = "VisibleOnMenu";
    private const string STR_Left = "Left";
    private const string STR_Right = "Right";
    private const string STR_RightColumn = "RightColumn";
    private const string STR_LeftColumn = "LeftColumn";
    private const string STR_ModifyEmptyLines = "ModifyEmptyLines";
    private const string STR_Style = "Style";
    private const string STR_FormatStyle = "FormatStyle";

    /// <summary>
    /// Owning collection, set by EmbeddingCollection on insert and cleared on removal. It is null
    /// for a free-standing embedding or a clone.
    /// </summary>
    private EmbeddingCollection _Collection;
    private FormatStyle _FormatStyle;
    private PostEmbeddingSelectionAdjustment _AdjustSelection;
    private PostEmbeddingCaretPosition _CaretPosition;
    private string _Left;
    private string _Right;
    private int _LeftColumn;
    private int _RightColumn;
    private EmbeddingStyle _Style;

    private bool _ModifyEmptyLines;
    private string[] _Bottom;

    /// <summary>
    /// These are defaults for new instances only. LoadFromStorage replaces them with its own
    /// defaults, so a loaded section without IndentSelection yields false.
    /// </summary>
    private string _Name = "";
    private bool _IndentSelection = true;

    private string[] _Top;

    private bool _BeginGroup;
    private string _Caption;
    private bool _VisibleOnMenu = true;

    public Embedding()
    {
    }

    /// <summary>
    /// Caption starts equal to the name, which lets the Name setter keep the two in step later.
    /// </summary>
    public Embedding(string aName)
    {
      _Name = aName;
      _Caption = _Name;
    }

    /// <summary>
    /// Without a collection, a change is not reported anywhere.
    /// </summary>
    protected void OnChanged()
    {
      if (_Collection != null)
        _Collection.OnEmbeddingChanged(this);
    }

    protected internal void SetCollection(EmbeddingCollection collection)
    {
      _Collection = collection;
    }

    /// <summary>
    /// Missing keys fall back to the defaults passed here. Name is read before Caption because a
    /// missing Caption defaults to the name just loaded. Fields are assigned directly, so loading
    /// raises no change notification.
    /// </summary>
    public virtual void LoadFromStorage(DecoupledStorage storage, string section)
    {
      _Left = storage.ReadString(section, STR_Left, "");
      _Right = storage.ReadString(section, STR_Right, "");
      _LeftColumn = storage.ReadInt32(section, STR_LeftColumn, 0);
      _RightColumn = storage.ReadInt32(section, STR_RightColumn, 0);
      _FormatStyle = (FormatStyle)storage.ReadEnum(section, STR_FormatStyle, typeof(FormatStyle), DevExpress.SolriNex.Core.FormatStyle.Default);
      _ModifyEmptyLines = storage.ReadBoolean(section, STR_ModifyEmptyLines, false);
      _Style = (EmbeddingStyle)storage.ReadEnum(section, STR_Style, typeof(EmbeddingStyle), EmbeddingStyle.TopBottom);
      _Bottom = storage.ReadStrings(section, STR_Bottom, new string[0]);
      // AdjustSelection and CaretPosition are stored as plain integers and cast back, so
      // reordering those enums changes what saved values mean.
      _AdjustSelection = (PostEmbeddingSelectionAdjustment)storage.ReadInt32(section, STR_AdjustSelection, 0);
      _CaretPosition = (PostEmbeddingCaretPosition)storage.ReadInt32(section, STR_CaretPosition, 0);
      _IndentSelection = storage.ReadBoolean(section, STR_IndentSelection, false);
      _Name = storage.ReadString(section, STR_Name, "");
      _Top = storage.ReadStrings(section, STR_Top, new string[0]);
      _BeginGroup = storage.ReadBoolean(section, STR_BeginGroup, false);
      _Caption = storage.ReadString(section, STR_Caption, _Name);
      _VisibleOnMenu = storage.ReadBoolean(section, STR_VisibleOnMenu, true);
    }

    /// <summary>
    /// Writes the same keys LoadFromStorage reads. The collection back-reference is not saved.
    /// </summary>
    public virtual void SaveToStorage(DecoupledStorage storage, string section)
    {
      storage.WriteString(section, STR_Left, _Left);
      storage.WriteString(section, STR_Right, _Right);
      storage.WriteStrings(section, STR_Bottom, _Bottom);
      storage.WriteInt32(section, STR_LeftColumn, _LeftColumn);
      storage.WriteInt32(section, STR_RightColumn, _RightColumn);
      storage.WriteEnum(section, STR_FormatStyle, _FormatStyle);
      storage.WriteBoolean(section, STR_ModifyEmptyLines, _ModifyEmptyLines);
      storage.WriteEnum(section, STR_Style, _Style);
      storage.WriteInt32(section, STR_AdjustSelection, (int)_AdjustSelection);
      storage.WriteInt32(section, STR_CaretPosition, (int)_CaretPosition);
      storage.WriteBoolean(section, STR_IndentSelection, _IndentSelection);
      storage.WriteString(section, STR_Name, _Name);
      storage.WriteStrings(section, STR_Top, _Top);
      storage.WriteBoolean(section, STR_BeginGroup, _BeginGroup);
      storage.WriteString(section, STR_Caption, _Caption);
      storage.WriteBoolean(section, STR_VisibleOnMenu, _VisibleOnMenu);
    }

    /// <summary>
    /// Does nothing without an active text document. Otherwise the document performs the embedding
    /// using this object's settings.
    /// </summary>
    public void Embed()
    {
      TextDocument textDocument = SolriNex.Documents.ActiveTextDocument;
      if (textDocument == null)
        return;
      textDocument.EmbedSelection(this);
    }

    /// <summary>
    /// Lists show the caption. It is null for an instance made with the parameterless constructor
    /// that was never loaded.
    /// </summary>
    public override string ToString()
    {
      return _Caption;
    }

    public EmbeddingCollection Collection
    {
      get { return _Collection; }
    }

    public PostEmbeddingSelectionAdjustment AdjustSelection
    {
      get { return _AdjustSelection; }
      set
      {
        if (_AdjustSelection != value)
        {
          _AdjustSelection = value;
          OnChanged();
        }
      }
    }

    public bool BeginGroup
    {
      get { return _BeginGroup; }
      set
      {
        if (_BeginGroup != value)
        {
          _BeginGroup = value;
          OnChanged();
        }
      }
    }

    /// <summary>
    /// Array properties compare by reference. Assigning a new array with the same contents still
    /// notifies, while editing elements in place does not.
    /// </summary>
    public string[] Bottom
    {
      get { return _Bottom; }
      set
      {
        if (_Bottom != value)
        {
          _Bottom = value;
          OnChanged();
        }
      }
    }

    public string Caption
    {
      get { return _Caption; }
      set
      {
        if (_Caption != value)
        {
          _Caption = value;
          OnChanged();
        }
      }
    }

    public PostEmbeddingCaretPosition CaretPosition
    {
      get { return _CaretPosition; }
      set
      {
        if (_CaretPosition != value)
        {
          _CaretPosition = value;
          OnChanged();
        }
      }
    }

    public EmbeddingStyle Style
    {
      get { return _Style; }
      set
      {
        if (_Style == value)
          return;
        _Style = value;
        OnChanged();
      }
    }

    public FormatStyle FormatStyle
    {
      get { return _FormatStyle; }
      set
      {
        if (_FormatStyle == value)
          return;
        _FormatStyle = value;
        OnChanged();
      }
    }

    /// <summary>
    /// The Has... properties derive capabilities from Style. Surround has left/right and
    /// top/bottom; LeftRightWithStartEnd has left/right and start/end. LeftRight, TopBottom and
    /// StartEnd each have only their own pair.
    /// </summary>
    public bool HasLeftRightSupport
    {
      get { return (Style == EmbeddingStyle.LeftRight) || (Style == EmbeddingStyle.LeftRightWithStartEnd) || (Style == EmbeddingStyle.Surround); }
    }

    public bool HasStartEndSupport
    {
      get { return (Style == EmbeddingStyle.LeftRightWithStartEnd) || (Style == EmbeddingStyle.StartEnd); }
    }

    public bool HasTopBottomOrStartEndSupport
    {
      get { return (Style == EmbeddingStyle.Surround) || (Style == EmbeddingStyle.TopBottom) || (Style == EmbeddingStyle.LeftRightWithStartEnd) || (Style == EmbeddingStyle.StartEnd); }
    }

    public bool HasTopBottomSupport
    {
      get { return (Style == EmbeddingStyle.Surround) || (Style == EmbeddingStyle.TopBottom); }
    }

    public bool IndentSelection
    {
      get { return _IndentSelection; }
      set
      {
        if (_IndentSelection == value)
          return;
        _IndentSelection = value;
        OnChanged();
      }
    }

    public string Left
    {
      get { return _Left; }
      set
      {
        if (_Left == value)
          return;
        _Left = value;
        OnChanged();
      }
    }

    public int LeftColumn
    {
      get { return _LeftColumn; }
      set
      {
        if (_LeftColumn == value)
          return;
        _LeftColumn = value;
        OnChanged();
      }
    }

    public bool ModifyEmptyLines
    {
      get { return _ModifyEmptyLines; }
      set
      {
        if (_ModifyEmptyLines == value)
          return;
        _ModifyEmptyLines = value;
        OnChanged();
      }
    }

    /// <summary>
    /// When the caption still equals the old name, it follows the rename. For example, Name and
    /// Caption both "Region" renamed to "Block" leaves both "Block". A customised caption is kept,
    /// and in the follow case listeners see two notifications.
    /// </summary>
    public string Name
    {
      get { return _Name; }
      set
      {
        if (_Name != value)
        {
          string oldName = _Name;
          _Name = value;
          OnChanged();
          if (_Caption == oldName)
          {
            _Caption = _Name;
            OnChanged();
          }
        }
      }
    }

    public string Right
    {
      get { return _Right; }
      set
      {
        if (_Right == value)
          return;
        _Right = value;
        OnChanged();
      }
    }

    public int RightColumn
    {
      get { return _RightColumn; }
      set
      {
        if (_RightColumn == value)
          return;
        _RightColumn = value;
        OnChanged();
      }
    }

    public string[] Top
    {
      get { return _Top; }
      set
      {
        if (_Top != value)
        {
          _Top = value;
          OnChanged();
        }
      }
    }

    /// <summary>
    /// Unlike the other setters, there is no equality check, so every assignment notifies.
    /// </summary>
    public bool VisibleOnMenu
    {
      get { return _VisibleOnMenu; }
      set
      {
        _VisibleOnMenu = value;
        OnChanged();
      }
    }

    /// <summary>
    /// Builds an embedding from one section. The result has no collection until it is added to one.
    /// </summary>
    public static Embedding FromStorage(DecoupledStorage aStorage, string aSection)
    {
      Embedding embedding = new Embedding();
      embedding.LoadFromStorage(aStorage, aSection);
      return embedding;
    }

    /// <summary>
    /// Copies every setting; only Name may differ, because it is made unique within this
    /// embedding's collection. Since this embedding is itself in that collection, "Region" becomes
    /// at least "Region1". The clone is not added to any collection.
    /// </summary>
    public Embedding Clone()
    {
      Embedding result = new Embedding();

      result._AdjustSelection = _AdjustSelection;
      result._BeginGroup = _BeginGroup;

      result._Left = _Left;
      result._Right = _Right;
      result._LeftColumn = _LeftColumn;
      result._RightColumn = _RightColumn;

      result._ModifyEmptyLines = _ModifyEmptyLines;
      result._Style = _Style;
      result._FormatStyle = _FormatStyle;
      result._Bottom = SolriNex.StrUtil.DuplicateArray(_Bottom);

      result._Caption = _Caption;
      result._CaretPosition = _CaretPosition;
      result._IndentSelection = _IndentSelection;
      result._VisibleOnMenu = _VisibleOnMenu;

      String newName = _Name;
      if (_Collection != null)
        newName = _Collection.GetUniqueName(newName);
      result._Name = newName;
      result._Top = SolriNex.StrUtil.DuplicateArray(_Top);

      return result;
    }

    object ICloneable.Clone()
    {
      return this.Clone();
    }
  }
}
