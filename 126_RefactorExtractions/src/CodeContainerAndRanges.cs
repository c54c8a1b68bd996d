/*
 * Wraps document text regions as named ranges and keeps them in an ordered, searchable list. A
 * CodeInsertionPoint pairs a source point with a language element and reaches that element's
 * parent and enclosing parenting statement. A CodeRange gets its position and text from a text
 * reference created in a buffer, so Range, Start, End, the line and offset values and Text are all
 * read through that reference. CodeRangeCollection stores CodeRange objects; CodeRangeComparer
 * orders them by start point, and SourceRangeComparer does the same for bare SourceRange values.
 * GetLink and ToLink rewrite a range's text so that its name and the first word of its qualifier
 * become linked fields.
 */
using System;
using System.Collections.Generic;

using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Core;
using DevExpress.ZenmeRix.Constants;
using System.Collections;
using DevExpress.Refactor.Core;

namespace Refactor_Extractions {
  public class CodeInsertionPoint {
    SourcePoint _Point;
    LanguageElement _Element;
    /// <summary>
    /// Uses the element's range start as the insertion point.
    /// </summary>
    public CodeInsertionPoint(LanguageElement element)
      : this(element.Range.Start, element) {
    }
    public CodeInsertionPoint(SourcePoint point, LanguageElement element) {
      this._Point = point;
      this._Element = element;
    }
    public SourcePoint Point {
      get { return _Point; }
    }
    public LanguageElement Element {
      get { return _Element; }
    }
    public ParentingStatement ParentParentingStatement {
      get { return this.Element.GetParentParentingStatement(); }
    }
    public LanguageElement Parent {
      get { return Element.Parent; }
    }
 }

   /// <summary>
   /// CodeRange object represent source diapason in the document
   /// and contents the reference to this diapason
   /// </summary>
  public class CodeRange {
    /// <summary>
    /// Stays empty after both constructors until a caller sets Name.
    /// </summary>
    protected string _Name;
    protected string _QualifierName;
    protected SmartTextBuffer _Buffer;
    protected TextReference _Reference;
    protected SourceRange _OriginalRange;
    /// <summary>
    /// Characters stripped from both ends of the name before FormatedName formats it.
    /// </summary>
    char[] CHR_TrimName = new char[] { '_', '@' };
    public CodeRange() {
      this._Buffer = null;
      this._Reference = null;
      this._Name = string.Empty;
      this._QualifierName = string.Empty;
    }
    /// <summary>
    /// Chains to the default constructor first, so the name starts empty and the buffer and
    /// reference are then set from the arguments.
    /// </summary>
    public CodeRange(SmartTextBuffer buffer, SourceRange range)
      : this() {
      this._Buffer = buffer;
      this._Reference = buffer.CreateReference(range);
      this._QualifierName = string.Empty;
    }
    public bool Contains(SourceRange r) {
      return this.Range.Contains(r);
    }
    /// <summary>
    /// With no qualifier the result is just the linked name. Otherwise the prefix runs from the
    /// qualifier's start to the end of its first run of letters, every occurrence of that prefix in
    /// the qualifier is replaced by its linked form, and the name is appended. For qualifier
    /// "this.Foo." the prefix is "this" and the result is the linked "this", then ".Foo.", then
    /// Name. A qualifier with no letters becomes its own prefix.
    /// </summary>
    public virtual string GetLink() {
      if(string.IsNullOrEmpty(_QualifierName))
        return TextCommands.MultiLink(Name);
      int firstText = 0, lastText = 0;
      for(; firstText < _QualifierName.Length && !char.IsLetter(_QualifierName[firstText]); firstText++)
        ;
      lastText = firstText;
      for(; lastText < _QualifierName.Length && char.IsLetter(_QualifierName[lastText]); lastText++)
        ;
      string result = _QualifierName.Substring(0, lastText);
      result = _QualifierName.Replace(result, TextCommands.MultiLink(result));
      result = result + Name;
      return result;
    }
    public bool IsBefore(CodeRange r) {
      return IsBefore(r.Range);
    }
    /// <summary>
    /// The test is inclusive, so a range ending exactly where r starts counts as before it.
    /// </summary>
    public bool IsBefore(SourceRange r) {
      return this.End <= r.Start;
    }
    public bool IsAfter(CodeRange r) {
      return IsAfter(r.Range);
    }
    /// <summary>
    /// Inclusive as well: a range starting exactly at r's end counts as after it.
    /// </summary>
    public bool IsAfter(SourceRange r) {
      return this.Start >= r.End;
    }
    /// <summary>
    /// Overwrites the referenced text in the buffer with the linked form from GetLink.
    /// </summary>
    public virtual void ToLink() {
      Reference.Text = GetLink();
    }
    public string Name {
      get { return _Name; }
      set {
        if(_Name == value)
          return;
        _Name = value;
      }
    }
    /// <summary>
    /// Returns an empty string for an empty name. Otherwise leading and trailing '_' and '@' are
    /// trimmed (for example "_count" becomes "count"), and the result is then formatted as a
    /// parameter name and made unique.
    /// </summary>
    public string FormatedName {
      get {
        if(string.IsNullOrEmpty(_Name))
          return string.Empty;
        string shortName = ExtractMethodRefactoring.FormatParamName(_Name.Trim(CHR_TrimName));
        return ExtractMethodRefactoring.MakeUniqueName(shortName);
      }
    }
    public string QualifierName {
      get { return _QualifierName; }
      set {
        if(_QualifierName == value)
          return;
        _QualifierName = value;
      }
    }
    public SmartTextBuffer Buffer {
      get { return _Buffer; }
    }
    public TextReference Reference {
      get { return _Reference; }
      set { this._Reference = value; }
    }
    /// <summary>
    /// Falls back to SourceRange.Empty when no reference exists, so Start, End and the line and
    /// offset properties still return values for an unbound range.
    /// </summary>
    public SourceRange Range {
      get {
        if(Reference == null)
          return SourceRange.Empty;
        return Reference.Range;
      }
    }
    public SourceRange OriginalRange {
      get { return _OriginalRange; }
      set { _OriginalRange = value; }
    }
    /// <summary>
    /// Reading returns an empty string when no buffer is set.
    /// </summary>
    public string Text {
      get {
        if(Buffer != null)
          return Buffer.GetText(Range);
        return string.Empty;
      }
      set {
        Buffer.SetText(Reference, value);
      }
    }
    /// <summary>
    /// Reads -1 when there is no reference, and a set is ignored in that case.
    /// </summary>
    public int StartTextPos {
      get { return this._Reference != null ? this._Reference.StartPos : -1; }
      set {
        if(this._Reference != null)
          this._Reference.StartPos = value;
      }
    }
    public int EndTextPos {
      get { return this._Reference != null ? this._Reference.EndPos : -1; }
      set {
        if(this._Reference != null)
          this._Reference.EndPos = value;
      }
    }
    public SourcePoint Start {
      get { return Range.Start; }
    }
    public SourcePoint End {
      get { return Range.End; }
    }
    public int StartLine {
      get {
        SourcePoint point = Range.Start;
        return point.Line;
      }
    }
    public int EndLine {
      get {
        SourcePoint point = Range.End;
        return point.Line;
      }
    }
    public int StartOffset {
      get {
        SourcePoint point = Range.Start;
        return point.Offset;
      }
    }
    public int EndOffset {
      get {
        SourcePoint point = Range.End;
        return point.Offset;
      }
    }
  }

  public class CodeRangeComparer : IComparer
    {
    #region IComparer Members

    /// <summary>
    /// Orders by Range.Start. Two nulls, or a pair where only one argument is a CodeRange, compare
    /// as equal.
    /// </summary>
    public int Compare(object x, object y)
    {
      CodeRange xRef = x as CodeRange;
      CodeRange yRef = y as CodeRange;
      if(xRef == null && yRef == null)
        return 0;
      if(xRef != null && yRef != null)
      {
        if(xRef.Range.Start < yRef.Range.Start) return(-1);
        if(xRef.Range.Start == yRef.Range.Start) return(0);
        if(xRef.Range.Start > yRef.Range.Start) return(+1);
      }
      return 0;
    }

    #endregion
  }
  public class SourceRangeComparer : IComparer {
    /// <summary>
    /// Values are unboxed to SourceRange. If either is SourceRange.Empty, the pair compares as
    /// equal.
    /// </summary>
    public int Compare(object x, object y) {
      if(x == null && y == null)
        return 0;
      SourceRange xRef = (SourceRange)x;
      SourceRange yRef = (SourceRange)y;
      if(xRef != SourceRange.Empty && yRef != SourceRange.Empty) {
        if(xRef.Start < yRef.Start)
          return (-1);
        if(xRef.Start == yRef.Start)
          return (0);
        if(xRef.Start > yRef.Start)
          return (+1);
      }
      return 0;
    }
  }
  /// <summary>
  /// CodeRangeCollection represent the collection of CodeRange objects
  /// </summary>
  public class CodeRangeCollection : CollectionBase
  {
        /// <summary>
        /// Shared comparer instance for callers that sort by start position.
        /// </summary>
        public static CodeRangeComparer SortByPosition = new CodeRangeComparer();
    public CodeRangeCollection()
      : base() {
    }
        public int Add(CodeRange aCodeRange)
        {
      return this.List.Add(aCodeRange);
        }
        /// <summary>
        /// Returns the index of the last item added, or -1 when the source collection is empty.
        /// </summary>
        public int AddRange(CodeRangeCollection collection)
        {
            int result = -1;
      for (int i = 0; i < collection.Count; i++)
                result = this.Add(collection[i]);
            return result;
        }
        /// <summary>
        /// Matches by reference, not by range or name, as do Find(CodeRange) and Contains.
        /// </summary>
        public int IndexOf(CodeRange aCodeRange)
        {
      for(int i = 0; i < this.List.Count; i++)
                if (this[i] == aCodeRange)
          return i;
      return -1;
        }
        public void Insert(int index, CodeRange codeRange)
        {
      this.List.Insert(index, codeRange);
        }
        public void Remove(CodeRange codeRange)
        {
      this.List.Remove(codeRange);
        }
        // indexer (preferred)
        public CodeRange this[int index]
        {
            get
            {
        return (CodeRange)this.InnerList[index];
            }
        }
        public CodeRange Find(CodeRange codeRange)
        {
      foreach(CodeRange item in this)
      {
                if (item == codeRange)
          return item;
            }
      return null;
        }
        /// <summary>
        /// Compares each item's current Range to the given range and returns the first match.
        /// </summary>
        public CodeRange Find(SourceRange range) {
          foreach(CodeRange item in this) {
            if(item.Range == range)
              return item;
          }
          return null;
        }
    /// <summary>
    /// Returns a new collection with every item whose Name equals name; the collection is empty
    /// when nothing matches.
    /// </summary>
    public CodeRangeCollection FindRange(string name)
    {
      CodeRangeCollection collection = new CodeRangeCollection();
      foreach(CodeRange item in this)
      {
        if(item.Name == name)
        {
          collection.Add(item);
        }
      }
      return collection;
    }
    public CodeRange FindFirst(string name)
    {
      foreach(CodeRange item in this)
      {
        if(item.Name == name)
        {
          return item;
        }
      }
      return null;
    }
    /// <summary>
    /// Searches from the end, so the match returned is the one with the highest index.
    /// </summary>
    public CodeRange FindLast(string name)
    {
      for(int index = this.Count - 1; index >= 0; index--)
      {
        CodeRange range = this[index];
        if(range.Name == name)
        {
          return range;
        }
      }
      return null;
    }
    /// <summary>
    /// Sorts the inner list in place with the given comparer, for example SortByPosition.
    /// </summary>
    public void Sort(IComparer comparer)
    {
      InnerList.Sort(comparer);
    }
    public bool Contains(CodeRange codeRange)
    {
      return null != this.Find(codeRange);
    }
    /// <summary>
    /// Clears the target first, then adds the same CodeRange objects in order, so both collections
    /// refer to shared items.
    /// </summary>
    public void CopyTo(CodeRangeCollection collection)
    {
      collection.Clear();
      for(int i = 0; i < this.Count; i++)
      {
        collection.Add(this[i]);
      }
    }
  }
}
