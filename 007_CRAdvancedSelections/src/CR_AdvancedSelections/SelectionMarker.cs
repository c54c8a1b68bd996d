using DevExpress.SolriNex.Core;
using EditPoint = EnvDTE.EditPoint;

namespace CR_AdvancedSelections
{
  #region SelectionMarker
  /// <summary>
  /// SelectionMarker allows user to save and restore current selection 
  /// in active document
  /// </summary>
  public class SelectionMarker
  {
    #region Fields
    private EditPoint _Anchor;
    private EditPoint _Cursor;
    #endregion


    #region Constructor
    /// <summary>
    /// Mark current active selection
    /// </summary>
    public SelectionMarker()
    {
      // With no active selection both points stay null, and Restore then does nothing.
      TextSelection Selection = SolriNex.Selection.Active;
      if(Selection == null)
        return;

      // Create copies of selection points since we do not own them anyway 
      // and they may be disposed by SolriNex 
      _Anchor = Selection.AnchorPoint.CreateEditPoint(); 
      _Cursor = Selection.ActivePoint.CreateEditPoint(); 
    }
    #endregion

    
    #region Methods
    /// <summary>
    /// Restore previously marked selection
    /// </summary>
    public void Restore()
    {
      // A marker made without an active selection has null points, so there is nothing to restore.
      if(_Anchor == null) 
        return ;
      if(_Cursor == null) 
        return ;

      TextDocument Document = SolriNex.Documents.ActiveTextDocument; 
      if(Document == null) 
        return;

      DevExpress.SolriNex.StructuralParser.ITextView View = Document.ActiveView;
      if(View == null)
        return ; 

      // The selection is rebuilt in whatever document is active now, using only line and column,
      // so restoring after switching documents marks the same positions in a different file.
      View.SetSelection(_Anchor.Line, _Anchor.LineCharOffset, _Cursor.Line, _Cursor.LineCharOffset); 
    }
    #endregion


    #region Properties
    public EditPoint Anchor
    {
      get { return _Anchor; }
      set { _Anchor = value; }
    }

    public EditPoint Cursor
    {
      get { return _Cursor; }
      set { _Cursor = value; }
    }
    #endregion
  }
  #endregion // SelectionMarker
}
