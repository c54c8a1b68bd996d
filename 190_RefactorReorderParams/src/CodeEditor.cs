/*
 * Edits one document through CodeRange text buffers, each taken from a span of the document and
 * written back to it, while keeping that span's linked identifiers. A CodeEditor finds the
 * document from a path, and from a project if one is given, and owns the list of CodeRange objects
 * it creates. Each range keeps its first text and range, and can keep its references, so it can be
 * reset. When text goes back into the document, the links in the target span are broken, the
 * document text is replaced and the links are rebuilt from the new start. The editor maps each old
 * linked-identifier list to a new one.
 */
using System;
using System.Collections;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_ReorderParams {
  public class CodeRangeComparer : IComparer {
    /// <summary>
    /// Orders CodeRange objects by the start of SaveTextRange: starts at (3,0) and (5,2) give -1.
    /// Two nulls, or one null and one range, give 0, as does any non-CodeRange argument.
    /// </summary>
    public int Compare(object x,object y)  {
      CodeRange range1 = x as CodeRange;
      CodeRange range2 = y as CodeRange;
      if (range1 == null && range2 == null)
        return 0;
      if (range1 != null && range2 != null) {
        if (range1.SaveTextRange.Start < range2.SaveTextRange.Start)
          return -1 ;
        if (range1.SaveTextRange.Start == range2.SaveTextRange.Start)
          return 0;
        if (range1.SaveTextRange.Start > range2.SaveTextRange.Start)
          return 1;  
      }
      return 0;
    } 
  }
  public class CodeEditor {  
    /// <summary>
    /// The CodeRange objects in the order they were added; ChangeInCode and the other loops visit
    /// them in this order.
    /// </summary>
    private ArrayList _CodeRanges;
    private string    _ActiveLanguage;
    private string _Path;
    private ProjectElement _Project;
    /// <summary>
    /// Maps each old ILinkedIdentifierList, as the key, to the new list that RestoreLink made for
    /// it, as the value.
    /// </summary>
    private Hashtable _LinkLists = new Hashtable();
    public CodeEditor(string activeLanguage,ProjectElement project,string filePath) {
      _ActiveLanguage = activeLanguage;
      _Project        = project;
      _Path           = filePath;
      _CodeRanges     = new ArrayList();
    }
    
    private void ClearLinkInformation() {
      _LinkLists.Clear();
    }
    /// <summary>
    /// Puts the range of each identifier still in oldList into newList. oldList is emptied in the
    /// finally block even if an Add throws, so the old list never keeps links that were moved.
    /// </summary>
    private void MoveLinks(ILinkedIdentifierList oldList,ILinkedIdentifierList newList) {
      if (oldList == null || newList == null)
        return;
      try {
        foreach (object obj in oldList) {
          ILinkedIdentifier identifier = obj as ILinkedIdentifier;
          if (identifier != null) {
            newList.Add(identifier.Range);
          }
        }
      }
      finally {
        oldList.Clear();
      }
    }
    /// <summary>
    /// For each old-to-new pair recorded by RestoreLink, moves the links still left in the old list
    /// into the new one, so links outside the edited ranges join the same new list.
    /// </summary>
    private void RestoreFreeLinks() {
      if (_LinkLists == null || _LinkLists.Count == 0)
        return;
      IDictionaryEnumerator linkEnum = _LinkLists.GetEnumerator();
      while(linkEnum.MoveNext()) {
        DictionaryEntry entry = (DictionaryEntry)linkEnum.Current;
        ILinkedIdentifierList oldList  = entry.Key as ILinkedIdentifierList;
        ILinkedIdentifierList newList  = entry.Value as ILinkedIdentifierList;
        if (oldList != null && newList != null)
          MoveLinks(oldList,newList);
      }
    }
    public void SaveReferences() {
      for(int i=0; i<_CodeRanges.Count; i++) {
        CodeRange range = (CodeRange)_CodeRanges[i];
        range.SaveReferences();
      }
    }
    public void RestoreState() {
      for (int i=0; i<_CodeRanges.Count; i++) {
        CodeRange range = (CodeRange)_CodeRanges[i];
        range.RestoreState();
      }
    }
    /// <summary>
    /// The parameterless overload uses ChangeLinks mode.
    /// </summary>
    public void RestoreInitialLinks() {
      RestoreInitialLinks(LinkRestoreMode.ChangeLinks);
    }
    /// <summary>
    /// Clears the old-to-new map first, so each call builds new lists. Each range then relinks the
    /// text at its SaveTextRange. In ChangeLinks mode, links left in the old lists are moved last,
    /// once the map has been filled.
    /// </summary>
    public void RestoreInitialLinks(LinkRestoreMode linkRestoreMode)   {
      ClearLinkInformation();
      for(int i=0; i<_CodeRanges.Count; i++) {
        CodeRange range = (CodeRange)_CodeRanges[i];
        if (linkRestoreMode == LinkRestoreMode.ChangeLinks)
          range.ChangeLinksInDocument(range.SaveTextRange);
        else if (linkRestoreMode == LinkRestoreMode.RefreshLinks)
          range.RefreshLinksInDocument(range.SaveTextRange);        
      }
      if (linkRestoreMode == LinkRestoreMode.ChangeLinks)
        RestoreFreeLinks();
    }
    /// <summary>
    /// Returns null when oldList is null or has not been mapped by RestoreLink during this pass.
    /// </summary>
    public ILinkedIdentifierList GetNewLinkList(ILinkedIdentifierList oldList)  {
      if (oldList == null || _LinkLists == null)
        return null;
      if (!_LinkLists.ContainsKey(oldList))
        return null;
      return _LinkLists[oldList] as ILinkedIdentifierList;
    }
    /// <summary>
    /// The first link seen for an old list creates a new storage list with RemoveEmptyLists and
    /// records the pair. Later links of that list reuse it. The link's range is stored relative to
    /// the range start, and RestoreToDocument maps it back from fromPoint.
    /// </summary>
    public void RestoreLink(LinkReference link,SourcePoint fromPoint) {
      if (link == null || link.List == null || link.Range == SourceRange.Empty)
        return;
      ILinkedIdentifierList oldList = link.List;
      ILinkedIdentifierList newList;
      if (!_LinkLists.ContainsKey(oldList)) {
        newList = SolriNex.LinkedIdentifiers.ActiveStorage.NewList();
        newList.Options = LinkedIdentifierListOptions.RemoveEmptyLists;
        _LinkLists.Add(oldList,newList);
      }
      ILinkedIdentifierList list = _LinkLists[oldList] as ILinkedIdentifierList;
      if (list == null)
        return;
      SourceRange range = link.Range.RestoreToDocument(fromPoint);
      list.Add(range);
    }
    /// <summary>
    /// Binds every saved range to the code before any write, so saved ranges of later ranges follow
    /// the edits made by earlier ones. The bindings are removed in finally even if a write throws.
    /// Each range is written over its SaveTextRange, since true is passed as isFinalPaste.
    /// </summary>
    public void ChangeInCode(bool isFinalChange,LinkRestoreMode linkRestoreMode) {
      MakeCodeRangeBindings();
      try {
        for(int i=0; i<_CodeRanges.Count; i++) {
          CodeRange range = (CodeRange)_CodeRanges[i];
          range.ChangeInCode(true,linkRestoreMode);
        }
        if (linkRestoreMode == LinkRestoreMode.ChangeLinks)
          RestoreFreeLinks();
      }
      finally {
        RemoveCodeRangeBindings();
      }
    }
    public void MakeCodeRangeBindings () {
      for (int i=0; i<_CodeRanges.Count; i++) {
        CodeRange range = (CodeRange)_CodeRanges[i];
        range.BindToCode();
      }
    }
    public void RemoveCodeRangeBindings () {
      for (int i=0; i<_CodeRanges.Count; i++) {
        CodeRange range = (CodeRange)_CodeRanges[i];
        range.RemoveBinding();
      }
    }
    /// <summary>
    /// Clears every range's references, then drops the list itself. The link map is cleared in
    /// finally even if a range throws.
    /// </summary>
    public void ClearFields() {
      try {
        for (int i=0; i<_CodeRanges.Count; i++) {
          CodeRange range = (CodeRange)_CodeRanges[i];
          range.ClearFields();
        }
        _CodeRanges.Clear();
        _CodeRanges = null;
      }
      finally {
        ClearLinkInformation();
      }
    }
    /// <summary>
    /// Null is ignored; the same range can be added more than once.
    /// </summary>
    public void AddCodeRange(CodeRange codeRange) {
      if (codeRange == null)
        return;
      _CodeRanges.Add(codeRange);
    }
    public CodeRange CreateCodeRange(SourceRange textRange) {
      return CreateCodeRange(textRange,true);
    }
    /// <summary>
    /// Returns null for an empty range. Otherwise it reads the current text of that span and
    /// registers the new range with this editor.
    /// </summary>
    public CodeRange CreateCodeRange(SourceRange textRange,bool useLinkDefinition) {
      if (textRange == SourceRange.Empty)
        return null;
      string text = RefactorUtils.GetText(TextDocument,FileNode,textRange);
      CodeRange codeRange = new CodeRange(this,text,textRange,useLinkDefinition);
      AddCodeRange(codeRange);
      return codeRange;
    }
    /// <summary>
    /// Compares by reference, not by value; returns -1 when the range is absent.
    /// </summary>
    public int FindCodeRange(CodeRange codeRange) {
      for(int i=0;i<_CodeRanges.Count;i++) {
        if (codeRange == _CodeRanges[i])
          return i;
      }
      return -1;
    }
    public string ActiveLanguage {
      get { return _ActiveLanguage; }
    }
    public SourceFile FileNode {
      // With no project, the path is looked up among the open documents. With a project, the
      // project's disk file for the path is used. An empty path gives null.
      get {
        if (SolriNex.StrUtil.IsNullOrEmpty(_Path))
          return null;
        if (_Project == null) {
          TextDocument document = SolriNex.Documents.Get(_Path) as TextDocument;
          if (document == null)
            return null;
          return document.FileNode;
        }
        return _Project.FindDiskFile(_Path);
      }
    } 
    public TextDocument TextDocument {
      get {
        SourceFile file = FileNode;
        if (file == null)
          return null;
        return file.Document as TextDocument;
      }
    }
    public TextView TextView {
      get {
        TextDocument document = TextDocument;
        if (document == null)
          return null;
        return document.FirstView;
      }
    }
    public ArrayList CodeRanges {
      get { return _CodeRanges; }
      set {
        if (_CodeRanges == value)
          return;
        _CodeRanges = value;
      }
    }
    public Hashtable LinkLists {
      get { return _LinkLists; }
    }
  }
  /// <summary>
  /// A text buffer holding a copy of one document span. _SaveText and _SaveTextRange keep the span
  /// as first read. _PasteRange, with its two edit points, tracks where the buffer's text goes back
  /// into the document.
  /// </summary>
  public class CodeRange : SmartTextBuffer {
    private CodeEditor  _CodeEditor;
    private SourceRange _PasteRange;
    private EditPoint   _PasteStartPoint;
    private EditPoint   _PasteEndPoint;
    private bool        _NeedToFormat;
    private string      _SaveText;
    private SourceRange _SaveTextRange;
    /// <summary>
    /// _SaveReferencesAddreses holds the reference objects themselves; _SaveReferences holds their
    /// clones in the same order. RestoreReferences pairs the two lists by index.
    /// </summary>
    private ArrayList   _SaveReferences;
    private ArrayList   _SaveReferencesAddreses;
    private CodeDiffVisualizer _CodeDiffVisualizer;
    
    public CodeRange(CodeEditor parent,string text,SourceRange textRange):
                            this(parent,text,textRange,true) {
    }     
    public CodeRange(CodeEditor parent,string text,SourceRange textRange,
      bool useLinksDefinition):base(text) {
      
      _CodeEditor     = parent;
      // Both ranges are built as new SourceRange values from the coordinates, so changing the
      // paste range leaves the saved range untouched.
      _SaveTextRange  = new SourceRange(textRange.Start.Line,
                                        textRange.Start.Offset,
                                        textRange.End.Line,
                                        textRange.End.Offset);
      _PasteRange     = new SourceRange(textRange.Start.Line,
                                        textRange.Start.Offset,
                                        textRange.End.Line,  
                                        textRange.End.Offset);

      // Text already holds the constructor's text, set by the base constructor.
      _SaveText       = Text;
      _CodeDiffVisualizer = new CodeDiffVisualizer();
      _NeedToFormat   = false;
      // Links are captured before the paste points are made. The links are read from the document
      // over _SaveTextRange.
      if (useLinksDefinition) 
        DefineLinks();  
      CreatePastePoints(_PasteRange);
    }
    /// <summary>
    /// Drops any old points first, so an empty range or a missing document leaves both points null.
    /// The start point gets FixedPoint off and the end point gets it on, and both use storing.
    /// </summary>
    private void CreatePastePoints(SourceRange range) {
      _PasteStartPoint = null;
      _PasteEndPoint = null;

      if (range.IsEmpty)
        return;
      TextDocument document = _CodeEditor.TextDocument;
      if (document == null)
        return;

      _PasteStartPoint = SolriNex.EditPoints.New(document,range.Start);
      _PasteEndPoint = SolriNex.EditPoints.New(document,range.End);

      _PasteStartPoint.SetOption(EditPointOptions.FixedPoint,false);
      _PasteEndPoint.  SetOption(EditPointOptions.FixedPoint,true);

      _PasteStartPoint.UseStoring = true;
      _PasteEndPoint.UseStoring   = true;
    }
    /// <summary>
    /// Assumes both paste points exist; callers check for null first.
    /// </summary>
    private bool PasteRangeIsEqualToPastePoints() {
      return (_PasteRange.Start.Line == _PasteStartPoint.Line &&
              _PasteRange.Start.Offset == _PasteStartPoint.Offset &&
              _PasteRange.End.Line == _PasteEndPoint.Line &&
              _PasteRange.End.Offset == _PasteEndPoint.Offset);
    }
    private bool PasteRangeIsValid() {
      if (_PasteRange == SourceRange.Empty ||
          _PasteStartPoint == null ||
          _PasteEndPoint == null)
        return false;
      return PasteRangeIsEqualToPastePoints();
    }
    
    /// <summary>
    /// Rebuilds _PasteRange from the edit points; with no points it becomes Empty.
    /// </summary>
    private void RefreshPasteRange() {
      if (_PasteStartPoint == null || _PasteEndPoint == null) {
        _PasteRange = SourceRange.Empty;
        return;
      }
      _PasteRange = new SourceRange(_PasteStartPoint.ToSourcePoint(),
                                    _PasteEndPoint.ToSourcePoint());
    }
    /// <summary>
    /// Brings the edit points in line with _PasteRange. If a point is missing, both are rebuilt; if
    /// the two already agree, nothing happens. If the range is Empty, the points are dropped;
    /// otherwise both points are moved.
    /// </summary>
    private void RefreshPastePoints() {
      if (_PasteStartPoint == null || _PasteEndPoint == null) {
        CreatePastePoints(_PasteRange);
        return;
      }
      if (PasteRangeIsEqualToPastePoints())
        return;
      if (_PasteRange == SourceRange.Empty) {
        _PasteStartPoint = null;
        _PasteEndPoint = null;
        return;
      }
      _PasteStartPoint.Move(_PasteRange.Start);
      _PasteEndPoint.Move(_PasteRange.End);
    }

    private void DefineLinks() {
      TextDocument document = _CodeEditor.TextDocument;
      if (document == null)
        return;
      ILinkedIdentifier[] list = SolriNex.LinkedIdentifiers.Find(document,_SaveTextRange);
      foreach(ILinkedIdentifier identifier in list) {
        if (!identifier.IsNavField) {
          SourceRange linkRange = identifier.Range.ExtractFromDocument(_SaveTextRange.Start);
          CreateLink(linkRange.Start,linkRange.End,identifier.List);
        }
      }
    }
    private void RemoveLinksFromDocument(SourceRange range) {
      if (range == SourceRange.Empty)
        return;
      TextDocument document = _CodeEditor.TextDocument;
      if (document == null)
        return;
      SolriNex.LinkedIdentifiers.BreakAllLinksInRange(document,range);
    }
    /// <summary>
    /// For each LinkReference in the buffer, ChangeLinks adds the link to the new list mapped for
    /// its old list. RefreshLinks adds it back to its own original list, and None adds nothing.
    /// </summary>
    private void RestoreLinksToDocument(SourcePoint fromPoint,LinkRestoreMode linkRestoreMode) {
      if (fromPoint.IsEmpty)
        return;
      for (int i=0;i<TextReferences.Count;i++) {
        LinkReference link = TextReferences[i] as LinkReference;
        if (link != null) {
          SourceRange range = link.Range.RestoreToDocument(fromPoint);
          if (linkRestoreMode == LinkRestoreMode.ChangeLinks)
            _CodeEditor.RestoreLink(link,fromPoint);
          else if (linkRestoreMode == LinkRestoreMode.RefreshLinks)
            link.List.Add(range); 
        }
      }
    }
    private void ClearLinks(ArrayList references) {
      for (int i=0;i<references.Count;i++) {
        if (references[i] is LinkReference) {
          LinkReference link = references[i] as LinkReference;
          link.ClearFields();
        }
      }
    }
    private void ClearReferences(ArrayList references){
      if (references == null)
        return;
      ClearLinks(references);
      references.Clear();
    }
    private void FormatPasteRange() {
      FormatPasteRange(PasteRange);
    }
    /// <summary>
    /// Formats only when NeedToFormat is set, a document exists and the range is not empty.
    /// </summary>
    private void FormatPasteRange(SourceRange pasteRange) {
      TextDocument document = _CodeEditor.TextDocument;
      if (document == null)
        return;
      if (!_NeedToFormat)
        return;
      if (pasteRange.IsEmpty)
        return;
      document.Format(pasteRange);
    }
    
    public void BindToCode() {
      TextDocument document = _CodeEditor.TextDocument;
      if (document == null)
        return;
      if (!_SaveTextRange.IsBoundToCode)
        _SaveTextRange.BindToCode(document);
    }
    public void RemoveBinding() {
      if (_SaveTextRange.IsBoundToCode)
        _SaveTextRange.RemoveBinding();      
    }
    public void ChangeInCode() {
      ChangeInCode(false,LinkRestoreMode.None);
    }
    public void ChangeInCode(LinkRestoreMode linkRestoreMode) {
      ChangeInCode(false,linkRestoreMode);
    }
    /// <summary>
    /// A final paste writes over the saved range; any other write goes over the paste range. Links
    /// in the target are broken before SetText replaces the text. If SetText throws, newRange stays
    /// Empty, so the finally block formats nothing.
    /// </summary>
    public void ChangeInCode(bool isFinalPaste,LinkRestoreMode linkRestoreMode) {
      TextDocument document = _CodeEditor.TextDocument;
      if (document == null)
        return;
      SourceRange currentRange = isFinalPaste ? _SaveTextRange : PasteRange;
      if (currentRange.IsEmpty)
        return;
      RemoveLinksFromDocument(currentRange);
      SourceRange newRange = SourceRange.Empty;
      try {  
        newRange = document.SetText(currentRange,
                                    this.Text);
        RestoreLinksToDocument(newRange.Start,linkRestoreMode);
      }
      finally {
        FormatPasteRange(newRange);
      }
    }

    public void RefreshLinksInDocument(SourceRange range) {
      if (range == SourceRange.Empty)
        return;
      RemoveLinksFromDocument(range);
      RestoreLinksToDocument(range.Start,LinkRestoreMode.RefreshLinks); 
    }
    public void ChangeLinksInDocument(SourceRange range) {
      if (range == SourceRange.Empty)
        return;
      RemoveLinksFromDocument(range);
      RestoreLinksToDocument(range.Start,LinkRestoreMode.ChangeLinks);      
    }
    /// <summary>
    /// Shows the difference between the current paste range in the document's first view and the
    /// text first read, skipping the given lines.
    /// </summary>
    public void DisplayCodeChanges(int[] forbiddedLines) {
      _CodeDiffVisualizer.Show(_CodeEditor.TextView,PasteRange,_SaveText,forbiddedLines);
    }
    public void ClearCodeChanges() {
      _CodeDiffVisualizer.Hide(true);
    }
    public void ClearFields() {
      ClearReferences(this.TextReferences);
      ClearReferences(_SaveReferences);
      ClearReferences(_SaveReferencesAddreses);
    }  

    /// <summary>
    /// Out-of-range line numbers are ignored. A line is cleared only if it is non-empty but all
    /// whitespace; a line with no characters, or any other text, is left as it is.
    /// </summary>
    public void RemoveEmptyLine(int line) {
      int lineCount = SolriNex.StrUtil.CountLines(Text);
      if (line < 0 || line > lineCount - 1)
        return;
      string lineText = SolriNex.StrUtil.GetLineText(Text,line);
      if (lineText != null && lineText != string.Empty) {
        lineText = lineText.Trim();
        if (lineText != string.Empty)
          return;
        int start = SolriNex.StrUtil.GetLineStartIndex(Text,line);
        int end = SolriNex.StrUtil.GetLineEndIndex(Text,line);
        SetText(start,end,string.Empty);
      }        
    }
    public void FixRangeBorders() {
      if (_PasteEndPoint != null)
        _PasteEndPoint.SetOption(EditPointOptions.FixedPoint,false);
    }
    public void UnFixRangeBorders()  {
      if (_PasteEndPoint != null)
        _PasteEndPoint.SetOption(EditPointOptions.FixedPoint,true);
    }
    /// <summary>
    /// Stores the reference objects as they are, along with clones of their current state.
    /// </summary>
    public void SaveReferences() {
      _SaveReferencesAddreses = new ArrayList();
      for(int i=0;i<TextReferences.Count;i++)
        _SaveReferencesAddreses.Add(TextReferences[i]);
      _SaveReferences = CloneReferences(TextReferences);
    }
    /// <summary>
    /// Clears the current references, then copies each clone's properties back into the object it
    /// came from and adds that object back. This keeps every reference object under its own
    /// identity.
    /// </summary>
    public void RestoreReferences() {
      ClearReferences(this.TextReferences);
      if (_SaveReferencesAddreses == null || _SaveReferences == null)
        return;
      for(int i=0;i<_SaveReferencesAddreses.Count;i++) {
        TextReference reference = (TextReference)_SaveReferencesAddreses[i];
        reference.CopyProperties((TextReference)_SaveReferences[i]);
        TextReferences.Add(reference);
      }
    }
    /// <summary>
    /// Puts back the first text with the inherited _HandleTextChanges flag off, then sets the flag
    /// to its old value.
    /// </summary>
    private void RestoreText() {
      bool OldHandleTextChanges = _HandleTextChanges;
      _HandleTextChanges = false;
      this.Text          = _SaveText;
      _HandleTextChanges = OldHandleTextChanges;
    }
    public void RestoreState() {
      RestoreText();
      RestoreReferences();
    }

    /// <summary>
    /// Uses the guessed terminator only when the text ends with it; otherwise the result is "\r\n".
    /// A text ending in "\n" with "\n" guessed gives "\n", but "a\nb" gives "\r\n".
    /// </summary>
    public string GetTextTerminatorString() {
      LineTerminator lineTerminator = SolriNex.StrUtil.GuessLineTerminator(this.Text);
      string result = SolriNex.StrUtil.GetLineTerminatorText(lineTerminator);
      if (result == null || result.Length == 0 || !this.Text.EndsWith(result))
        result = "\r\n";
      return result;
    }

    /// <summary>
    /// The terminator characters come first, then a space and a tab; "\r\n" gives the four
    /// characters CR, LF, space, tab.
    /// </summary>
    public char[] GetWhiteSpaceChars() {
      string textTerminatorString = GetTextTerminatorString();
      char[] result = new char[textTerminatorString.Length + 2];
      for (int i=0; i<textTerminatorString.Length; i++)
        result[i] = textTerminatorString[i];
      result[textTerminatorString.Length] = ' ';
      result[textTerminatorString.Length+1] = '\t';
      return result;
    }

    /// <summary>
    /// The end index passed to SetText is inclusive: for a text starting with three spaces, wsCount
    /// is 3 and indices 0 to 2 are cleared.
    /// </summary>
    public void TrimLeadingWhiteSpaces() {
      int wsCount = SolriNex.StrUtil.GetLeadingWhiteSpaceCharCount(this.Text);
      if (wsCount == 0)
        return;
      this.SetText(0,wsCount-1,string.Empty);
    }
    public void TrimEndWhiteSpaces() {
      char[] wsChars = GetWhiteSpaceChars();
      string strTemp = this.Text.TrimEnd(wsChars);
      int delta = this.Text.Length - strTemp.Length;
      // The removed span starts at the first trailing whitespace character, so delta
      // characters are cleared; with "ab  " and delta 2, indices 2 to 3 go.
      if (delta > 0)
        this.SetText(this.Text.Length - delta,this.Text.Length - 1,string.Empty);
    }

    public CodeEditor CodeEditor {
      get { return _CodeEditor; }
    }
    public string SaveText {
      get { return _SaveText; }
    }
    public SourceRange SaveTextRange {
      get { return _SaveTextRange; }
    }
    /// <summary>
    /// The edit points win over the stored range: if they no longer match, the range is read from
    /// them. Setting the range moves the points, or rebuilds them if they are missing.
    /// </summary>
    public SourceRange PasteRange {
      get {
        if (!PasteRangeIsValid())
          RefreshPasteRange();
        return _PasteRange;
      }
      set {
        if (_PasteRange == value)
          return;
        _PasteRange = value;
        RefreshPastePoints();
      }
    }

    public bool NeedToFormat {
      get { return _NeedToFormat; }
      set { _NeedToFormat = value; }
    }
  }
}
