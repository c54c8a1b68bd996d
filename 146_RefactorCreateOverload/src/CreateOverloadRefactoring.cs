/*
 * Drives a create-overload edit in the active document. It takes the chosen method, records the
 * view and document active at that moment, and wraps the method in a MethodDescription that every
 * instance member works through. SetExpansion clears the target range and builds expansion text
 * indented to the target line. It inserts that text with its link tags restored as document links
 * and formats it, all in one undo unit, then reparses. GetMethodFromRange then finds the parsed
 * method at the pasted range, so RefreshParamRanges can rebind the description's parameter ranges
 * to the new text.
 */
using System;
using DevExpress.Refactor.Core;
using System.Collections;
using DevExpress.Refactor.Diagnostics;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Interop.OLE.Helpers;

namespace Refactor_CreateOverload
{
  public class CreateOverloadRefactoring
  {
    private string _LanguageID;
    private MethodDescription _MethodDescription;
    /// <summary>
    /// Captured once at construction, so RedrawParameters paints only in the view where the
    /// refactoring started, even if another view later becomes active.
    /// </summary>
    private TextView _ActiveTextView;
    private TextDocument _ActiveDocument;
    //***************************************************************************
    public CreateOverloadRefactoring(Method method,string languageID)
    {
      if(method == null)
        throw new ArgumentNullException("method");

      _LanguageID = languageID;
      _ActiveTextView = SolriNex.TextViews.Active;
      _ActiveDocument = SolriNex.Documents.ActiveTextDocument;
      // Assigned from a constructor call, so instance members that reach it without a null check
      // rely on this line.
      _MethodDescription = new MethodDescription(method,_LanguageID);
    }
    //***************************************************************************
    public TextView ActiveTextView
    {
      get
      {
        return _ActiveTextView;
      }
    }
    //***************************************************************************
    public TextDocument ActiveDocument
    {
      get
      {
        return _ActiveDocument;
      }
    }
    //***************************************************************************
    private static bool IsMethodInRange(Method method,SourceRange range)
    {
      // Reports overlap, not containment of the range. With the method at positions 10 to 20, a
      // range of 5 to 15 or 15 to 25 returns true, and so does 5 to 25. A range of 12 to 18, lying
      // wholly inside the method, falls through every test and returns false.
      if(method == null || range == SourceRange.Empty)
        return(false);

      if(range.Contains(method.Range))
        return(true);

      if(range.Start < method.Range.Start)
      {
        SourceRange methodRange = method.Range;
        if(methodRange.Contains(range.End) && range.End > method.Range.Start)
          return(true);
      }

      if(method.Range.Contains(range.Start) && range.Start < method.Range.End && range.End > method.Range.End)
        return(true);	

      return(false);
    }
    //***************************************************************************
    static private string GetTotalExpansion(SourcePoint point,MethodDescription description,bool useAllDeclaraions)
    {
      TextDocument document = SolriNex.Documents.ActiveTextDocument;
      string expansionText = description.GetExpansion(useAllDeclaraions);
      if(expansionText != null)
        expansionText = expansionText.Trim();
      string startLine = document.GetLine(point.Line);
      // The marker in the expansion text is replaced by the target line's leading whitespace, so
      // the inserted text starts at that line's indentation.
      string indent = SolriNex.StrUtil.GetLeadingWhiteSpace(startLine);
      expansionText = expansionText.Replace("<<:Method Start Marker:>>",indent);
      bool startLineTerminatorNeeded = SolriNex.StrUtil.IsStartLineTerminatorNeeded(document,point);
      bool endLineTerminatorNeeded = SolriNex.StrUtil.IsEndLineTerminatorNeeded(document,point);

      if(startLineTerminatorNeeded)
        expansionText = "\r\n" + expansionText;

      if(endLineTerminatorNeeded)
      {
        expansionText += "\r\n";
        // After the trailing line break, spaces are added so the text following the point keeps
        // its tab column. Column 9 gives PadRight(8), which is eight spaces.
        int indentToColumn = document.OffsetToTabColumn(point.Line,point.Offset);
        // PadRight never shortens, so " ".PadRight(0) would still return one space. This check
        // makes column 1 add no padding.
        if(indentToColumn > 1)
        {
          string blanks = " ".PadRight(indentToColumn - 1);
          expansionText += blanks;
        }
      }

      return(expansionText);
    }
    //***************************************************************************
    static private SourceRange PasteExpansion(SourcePoint point,string expansion)
    {
      TextDocument document = SolriNex.Documents.ActiveTextDocument;
      if(document == null || point.IsEmpty || expansion == null || expansion == string.Empty)
        return(SourceRange.Empty);
      // Link tags are stripped from the text through the ref parameter before insertion, so they
      // never appear as literal text. Their positions are saved relative to the point and are
      // turned back into links only after the text exists in the document.
      ArrayList expansionLinks = ExpansionUtils.RemoveLinkTags(ref expansion);
      Hashtable hashTable = ExpansionUtils.SaveTagsAsLinks(expansion,expansionLinks,point);
      SourceRange pastedRange = document.InsertText(point,expansion);
      ExpansionUtils.RestoreLinksToDocument(hashTable);
      return(pastedRange);		
    }
    //***************************************************************************
    static private Union GetActiveUnion()
    {
      LanguageElement activeElement = SolriNex.Source.Active;

      if (activeElement is Union)
        return activeElement as Union;

      return activeElement.GetParent(LanguageElementType.Union) as Union;
    }
    //***************************************************************************
    static private LanguageElement GetMethodScope()
    {
      // Searches from the narrowest container outward: class, interface, struct or module, then
      // union, namespace, language entry point, and finally the whole file node.
      // GetMethodFromRange searches only the direct children of whatever this returns.
      LanguageElement activeElement = SolriNex.Source.ActiveClassInterfaceStructOrModule;
      if(activeElement != null)
        return(activeElement);

      activeElement = GetActiveUnion();
      if(activeElement != null)
        return(activeElement);

      activeElement = SolriNex.Source.ActiveNamespace;
      if(activeElement != null)
        return(activeElement);

      LanguageElement element = SolriNex.Source.Active;
      if(element != null)
        activeElement = element.GetParent(LanguageElementType.LanguageEntryPoint);
      if(activeElement != null)
        return activeElement;

      return(SolriNex.Source.ActiveFileNode);
    }
    //***************************************************************************
    static public SourceRange SetExpansion(MethodDescription description,bool useAllDeclaraions,SourcePoint point)
    {
      // A zero-length range at the point makes the other overload skip its removal step, so this
      // call is a pure insertion.
      SourceRange pasteRange = new SourceRange(point,point);
      return(SetExpansion(description,useAllDeclaraions,pasteRange));
    }
    //***************************************************************************
    static public SourceRange SetExpansion(MethodDescription description,bool useAllDeclaraions,SourceRange pasteRange)
    {
      TextDocument document = SolriNex.Documents.ActiveTextDocument;
      if(document == null || description == null || pasteRange.IsEmpty)
        return(SourceRange.Empty);

      SourceRange pastedRange = SourceRange.Empty;
      // Opening one parent unit means that removing the old text, pasting and formatting are
      // undone by the user as a single step.
      ParentUndoUnit undoUnit = SolriNex.UndoStack.OpenParentUnit("CreateOverload refactoring");
      try
      {
        //Remove body
        if(pasteRange.End > pasteRange.Start)
          document.SetText(pasteRange,String.Empty);

        string expansion = GetTotalExpansion(pasteRange.Start,description,useAllDeclaraions);
        pastedRange = PasteExpansion(pasteRange.Start,expansion);
        if(!pastedRange.IsEmpty)
        {
          // The range is bound to the document while it is formatted and the binding is removed
          // afterward, so the range returned is the one bound during formatting.
          pastedRange.BindToCode(document);
          document.Format(pastedRange,false,true);
          pastedRange.RemoveBinding();
        }
      }
      catch(Exception ex)
      {
        // Errors are logged and swallowed. The caller gets Empty, or the pasted range if the
        // failure came after the paste.
        Log.SendMsg("CreateOverload : Error " + ex.Message);
      }
      finally
      {
        // Runs even after an error, so the undo unit is always committed when opened. The reparse
        // lets GetMethodFromRange, which walks parsed nodes, see the new text.
        if(undoUnit != null)
          SolriNex.UndoStack.CommitParentUnit(undoUnit);
        SolriNex.Source.ParseIfTextChanged();
      }

      return(pastedRange);
    }
    //***************************************************************************
    public SourceRange SetExpansion(bool useAllDeclaraions,SourcePoint point)
    {
      return(SetExpansion(_MethodDescription,useAllDeclaraions,point));
    }
    //***************************************************************************
    public SourceRange SetExpansion(bool useAllDeclaraions)
    {
      if(_MethodDescription == null)
        return(SourceRange.Empty);

      // Passes the description's own range, so the method's existing text is removed and replaced
      // by the expansion.
      return(SetExpansion(_MethodDescription,useAllDeclaraions,_MethodDescription.Range));
    }
    //***************************************************************************
    static public void FormatActiveInterface()
    {
      if(SolriNex.Source == null || SolriNex.Source.ActiveInterface == null || SolriNex.Documents.ActiveTextDocument == null)
        return;

      Interface activeInterface = SolriNex.Source.ActiveInterface;
      SolriNex.Documents.ActiveTextDocument.Format(activeInterface.Range);
    }
    //***************************************************************************
    static public Method GetMethodFromRange(SourceRange range)
    {
      // The default moves the caret to the found method. RefreshParamRanges relies on this
      // overload and so moves the caret too.
      return GetMethodFromRange(range,true);
    }
    //***************************************************************************
    static public Method GetMethodFromRange(SourceRange range,bool moveCaretToMethod)
    {
      if(range == SourceRange.Empty)
        return(null);

      LanguageElement activeElement = GetMethodScope();
      if(activeElement == null)
      {
        Log.SendError("CreateOverload : can not get scope to find");
        return(null);
      }

      // Only direct children of the scope are checked. A method wrapped in a TemplateModifier is
      // found through its child, and the first overlapping method in node order is returned.
      for(int i = 0; i<activeElement.NodeCount;i++)
      {
        Method method = activeElement.Nodes[i] as Method;
        TemplateModifier templateModifier = activeElement.Nodes[i] as TemplateModifier;
        if(templateModifier != null)
          method = templateModifier.FindChildByElementType(LanguageElementType.Method) as Method;

        if(method != null && IsMethodInRange(method,range))
        {
          if(moveCaretToMethod)
            SolriNex.Caret.MoveTo(method.Range.Start);
          return(method);
        }
      }

      return(null);
    }
    //***************************************************************************
    public bool RefreshParamRanges(SourceRange newMethodRange)
    {
      // Meant for the range returned by SetExpansion. The method parsed there replaces the one the
      // parameter ranges were recorded against.
      Method newMethod = GetMethodFromRange(newMethodRange);
      if(newMethod == null)
      {
        Log.SendError("CreateOverload : can not find method in range " + newMethodRange.ToString());
        return(false);
      }

      _MethodDescription.RefreshParamRanges(newMethod);
      return(true);
    }
    //***************************************************************************
    public void ChangeActiveParameter(MoveDirection direction)
    {
      _MethodDescription.ChangeActiveParam(direction);
    }
    //***************************************************************************
    public void SetActiveParameter(int paramNumber)
    {
      // Negative numbers are ignored here. Any upper bound is left to
      // MethodDescription.SetActiveParam.
      if(paramNumber < 0)
        return;

      _MethodDescription.SetActiveParam(paramNumber);
    }
    //***************************************************************************
    public void InvertActiveParamSelection()
    {
      if(_MethodDescription == null || _MethodDescription.ActiveParameter == null)
        return;

      _MethodDescription.ActiveParameter.InvertSelection();
    }
    //***************************************************************************
    public void RedrawParameters(EditorPaintEventArgs ea)
    {
      // Paint events from other views are ignored, so parameter highlighting is drawn only in the
      // view captured at construction.
      if(ea.TextView == _ActiveTextView)
        _MethodDescription.RedrawParameters(ea);
    }
    //***************************************************************************
    public void FreeDatas()
    {
      // Cancels the description's parameter session, for example when the refactoring is
      // abandoned.
      if(_MethodDescription != null)
        _MethodDescription.Cancel();
    }
    //***************************************************************************
    public MethodPrototype GetMethodPrototype()
    {
      if(_MethodDescription == null)
        return(null);

      // Returns null only when no description exists. Otherwise the prototype comes from the
      // current parameter state.
      return(_MethodDescription.GetMethodPrototype());
    }
    //***************************************************************************
    public ParamDeclaration ActiveParameter
    {
      get
      {
        return(_MethodDescription.ActiveParameter);
      }
    }
    //***************************************************************************
    public SourceRange ActiveParameterRange
    {
      get
      {
        // Empty is returned when there is no description, so callers can test this property
        // without catching null.
        if(_MethodDescription == null)
          return(SourceRange.Empty);

        return(_MethodDescription.ActiveParameterRange);
      }
    }
    //***************************************************************************
  }
  //***************************************************************************
}
