/*
 * Collapses simple Visual Basic properties into editor hidden regions and paints a one-line
 * "Property Name() As Type" tile over each collapsed field. A property counts as simple when a
 * field comes right before it, in the same region and with the same type, and its getter only
 * returns that field while its setter only assigns the value parameter to it. Whole documents are
 * collapsed when they open, when the HideAllProperties action runs, and on a source-only parse
 * after a text change; partial parses collapse the simple properties among the reparsed children.
 * Caret, key and member-activation handlers share _LastMember, _PropertyCollapsedManually and
 * _CheckedThisPoint to expand the property under the caret after an idle pause and to collapse the
 * one the caret has just left. Tile mouse handlers show a code preview form while hovering and
 * expand the region or move the caret on click.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Diagnostics;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Win32;
using Microsoft.VisualStudio.TextManager.Interop;
using UserInterface = DevExpress.SolriNex.Diagnostics.UserInterface;

namespace Refactor_VBPropertyCollapse{
	/// <summary>
	/// All handlers on this instance share the fields in the variables region, so each event only
	/// updates that state and calls the helpers below instead of holding its own copies.
	/// </summary>
	public class VBPropertyCollapsePlugIn:StandardPlugIn {
    /// <summary>
    /// Set to true by TextChanged and set back to false once AfterParse has processed the document;
    /// entries are removed on DocumentClosing, and a document with no entry reads as clean through
    /// FileIsDirty.
    /// </summary>
    Dictionary<TextDocument, bool> _FileIsDirty = new Dictionary<TextDocument, bool>();
		//ZenmeRix-generated code...
		#region InitializePlugIn
		public override void InitializePlugIn() {
			base.InitializePlugIn();
      // OutliningDisabled reads this command later: when it is available, outlining is treated as
      // off, and the field lookups and caret moves shift to match.
      _StartAutomaticOutliningCommand = SolriNex.Command.Get("Edit.StartAutomaticOutlining");
      // Loaded up front; the Options property reloads it if it is still null, and OptionsChanged
      // replaces it when the plug-in's own options page changes.
      _Options = OptVBPropertyCollapse.LoadOptions();
		}
		#endregion
		#region FinalizePlugIn
		public override void FinalizePlugIn() {
      // Clearing the command makes OutliningDisabled return false after the plug-in is finalized.
      _StartAutomaticOutliningCommand = null; 
			base.FinalizePlugIn();
		}
		#endregion

    #region InitializeComponent
    private System.ComponentModel.IContainer components;
    private DevExpress.SolriNex.Core.Action actHideAllProperties;
    /// <summary>
    /// InitializeComponent builds the action and subscribes every editor, document and tile event
    /// before the host calls InitializePlugIn.
    /// </summary>
    public VBPropertyCollapsePlugIn() {
      InitializeComponent();
    }
    protected override void Dispose(bool disposing) {
      if (disposing && components != null)
        components.Dispose();
      base.Dispose(disposing);
    }
    /// <summary>
    /// The action and the plug-in are set up between BeginInit and EndInit so their property values
    /// are applied as one batch; each event handler wired here depends on the shared fields and on
    /// IsEnabled being checked inside the handler itself.
    /// </summary>
    private void InitializeComponent() {
      components = new System.ComponentModel.Container();
      actHideAllProperties = new DevExpress.SolriNex.Core.Action(components);
      ((ISupportInitialize)actHideAllProperties).BeginInit();
      ((ISupportInitialize)this).BeginInit();
      actHideAllProperties.ActionName = "HideAllProperties";
      actHideAllProperties.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
      actHideAllProperties.Image = null;
      actHideAllProperties.ImageBackColor = Color.FromArgb(0, 254, 0);
      actHideAllProperties.Execute += new CommandExecuteEventHandler(actHideAllProperties_Execute);
      EditorCharacterTyping += new EditorCharacterTypingEventHandler(CollapseVBProperties_EditorCharacterTyping);
      TileMouseEnter += new TileEventHandler(CollapseVBProperties_TileMouseEnter);
      TileMouseDown += new TileMouseEventHandler(CollapseVBProperties_TileMouseDown);
      OptionsChanged += new OptionsChangedEventHandler(VBPropertyCollapsePlugIn_OptionsChanged);
      DocumentClosing += new DocumentEventHandler(CollapseVBProperties_DocumentClosing);
      DocumentOpened += new DocumentEventHandler(CollapseVBProperties_DocumentOpened);
      TileSetCursor += new TileSetCursorEventHandler(CollapseVBProperties_TileSetCursor);
      EditorMouseMove += new EditorMouseEventHandler(CollapseVBProperties_EditorMouseMove);
      VisualStudioDeactivated += new DefaultHandler(CollapseVBProperties_VisualStudioDeactivated);
      EditorValidateLanguageElementClipRegion += new EditorValidateLanguageElementClipRegionEventHandler(CollapseVBProperties_EditorValidateLanguageElementClipRegion);
      EditorMappingChanged += new EditorMappingChangedEventHandler(CollapseVBProperties_EditorMappingChanged);
      EditorValidateClipRegion += new EditorValidateClipRegionEventHandler(CollapseVBProperties_EditorValidateClipRegion);
      EditorIdle += new EditorIdleEventHandler(CollapseVBProperties_EditorIdle);
      DocumentActivated += new DocumentEventHandler(CollapseVBProperties_DocumentActivated);
      EditorMouseHover += new EditorEventHandler(CollapseVBProperties_EditorMouseHover);
      KeyPressed += new KeyPressedEventHandler(CollapseVBProperties_KeyPressed);
      AfterParse += new AfterParseEventHandler(CollapseVBProperties_AfterParse);
      CaretMoved += new CaretMovedEventHandler(CollapseVBProperties_CaretMoved);
      DocumentDeactivated += new DocumentEventHandler(CollapseVBProperties_DocumentDeactivated);
      TextViewDeactivated += new TextViewHandler(CollapseVBProperties_TextViewDeactivated);
      EditorScrolled += new EditorScrolledEventHandler(CollapseVBProperties_EditorScrolled);
      EditorMouseUp += new EditorMouseEventHandler(CollapseVBProperties_EditorMouseUp);
      EditorPaintLanguageElement += new EditorPaintLanguageElementEventHandler(CollapseVBProperties_EditorPaintLanguageElement);
      TileMouseLeave += new TileEventHandler(CollapseVBProperties_TileMouseLeave);
      TextChanged += new TextChangedEventHandler(CollapseVBProperties_TextChanged);
      LanguageElementActivated += new LanguageElementActivatedEventHandler(CollapseVBProperties_LanguageElementActivated);
      EditorMouseLeave += new EditorEventHandler(CollapseVBProperties_EditorMouseLeave);
      ((ISupportInitialize)actHideAllProperties).EndInit();
      ((ISupportInitialize)this).EndInit();
    }
    #endregion

    /// <summary>
    /// Loads lazily so callers never get null unless LoadOptions itself returns null, which is why
    /// IsEnabled still checks for it.
    /// </summary>
    private VBPropertyCollapseOptions Options {
      get { 
        if (_Options == null)
        {
          _Options = OptVBPropertyCollapse.LoadOptions();
        }
        return _Options;
      }
    }
    /// <summary>
    /// Uses the active language, so it fits handlers that act on the active view; the overload
    /// below takes a document's own language for events that may concern an inactive document.
    /// </summary>
    bool IsEnabled(){
      if (Options == null || !Options.Enable){
        return false;
      }
      if (!SolriNex.Language.IsBasic){
        return false;
      }
      return true;
    }
    /// <summary>
    /// Same test as IsEnabled(), but against a given language name, so an event on a background
    /// document is judged by that document's language.
    /// </summary>
    bool IsEnabled(string language)
    {
      if (Options == null || !Options.Enable)
      {
        return false;
      }
      if (!SolriNex.Language.IsBasicLanguage(language))
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// Adds a tooltip-hiding marker over the backing field's range; ShowFieldToopTips removes the
    /// same marker, and the two are called as a region is collapsed or expanded.
    /// </summary>
    void HideFieldToopTips(Property property){
      Variable variable = GetVariableFromProperty(property);
      if (variable == null){
        return;
      }
      TextDocument document = variable.Document as TextDocument;
      if (document == null){
        return;
      }
      VsMarker.AddToolTipHidingMarker(document, variable.Range);
    }
    /// <summary>
    /// Mirror of HideFieldToopTips: removes the marker for the same field range and does nothing
    /// when the property has no preceding field or its document is not a text document.
    /// </summary>
    void ShowFieldToopTips(Property property){
      Variable variable = GetVariableFromProperty(property);
      if (variable == null){
        return;
      }
      TextDocument document = variable.Document as TextDocument;
      if (document == null){
        return;
      }
      VsMarker.RemoveToolTipHidingMarker(document, variable.Range);
    }
    bool CaretIsOutsideOfSimpleProperty(Property property){
      if (property == null){
        return true;
      }
      TextView textView = SolriNex.TextViews.Active;
      Variable Variable = property.PreviousCodeSibling as Variable;
      if (textView == null || Variable == null){
        return true;
      }
      SourcePoint activePoint = textView.Caret.SourcePoint;
      SourceRange propertyAndVariableRange = new SourceRange(Variable.Range.Start,property.Range.End);
      // An empty combined range also counts as outside, so collapsing is not blocked by a
      // degenerate span.
      return propertyAndVariableRange.IsEmpty || !propertyAndVariableRange.Contains(activePoint);
    }
    /// <summary>
    /// Leaves the property alone while the caret is inside it. An existing region is only collapsed
    /// when UseAutoCollapse is on, while a missing region is created over the field and property
    /// with its initial collapsed state taken from that option. The finally block resets the flag
    /// even on the early return for a non-text document.
    /// </summary>
    void CollapseProperty(Property property){
      if (!CaretIsOutsideOfSimpleProperty(property)){
        return;  
      }
      _CollapsingProgrammatically = true;
			try{
        IVsHiddenRegion region = GetHiddenRegion(property);
        if (region != null){
          if (Options.UseAutoCollapse){
            region.SetState(0, 1);
          }
        }
        else{
          // Covers the field and the property together so the tile painted on the field line
          // stands for both.
          SourceRange range = GetVariableAndPropertyRange(property);
          TextDocument document = property.Document as TextDocument;
          if(document == null)
            return;
          HiddenRegion.Create(document, range,Options.UseAutoCollapse);
        }
        HideFieldToopTips(property);
			}finally{
			  _CollapsingProgrammatically = false;
			}
    }
    private void actHideAllProperties_Execute(ExecuteEventArgs ea){
      if (!IsEnabled())
        return;
      // Runs the same whole-document pass used on open, limited to the active text document.
      CollapseVBPropertiesInDocument(SolriNex.Documents.ActiveTextDocument); 
    }
    /// <summary>
    /// Walks every non-empty hidden region in the document and keeps it only if a simple property
    /// lies wholly inside it among the nodes under element; any other region is invalidated so
    /// edits that break the field/getter/setter pattern stop hiding the code.
    /// </summary>
    void RemoveInvalidRegions(LanguageElement element, TextDocument document){
      if (element == null || document == null)
      {
        return;
      }
      foreach (IVsHiddenRegion region in HiddenRegion.GetRegions(document)){
        TextSpan textSpan = Span.Get(region);
        if (!Span.IsEmpty(textSpan)){
          SourceRange regionRange = Span.ToRange(textSpan);
          bool invalidateRegion = true;
          Property property = null;
          // The callback stops at the first simple property wholly inside the region; a non-simple
          // property resets the captured property so it cannot mark the region valid.
          SolriNex.Source.IterateNodesInRange(element,regionRange, ea => {
            LanguageElement le = ea.LanguageElement;
            if (le.ElementType == LanguageElementType.Property && ea.LanguageElement.ContainedIn(regionRange)) {
              property = ea.LanguageElement as Property;
              if (IsSimpleProperty(property)){
                invalidateRegion = false;
                ea.StopIteration = true;
              }
              else
                property = null;
            }
          },null);
          if (invalidateRegion){
            region.Invalidate(1u);
            ShowFieldToopTips(property);          
          }
        }
      }
    }
    /// <summary>
    /// Only documents whose Language string is exactly "Basic" are processed. Stale regions are
    /// removed first, then every simple property in every type gets a region unless it intersects
    /// the current selection, so the code being edited stays open.
    /// </summary>
    void CollapseVBPropertiesInDocument(TextDocument textDocument) {
      if (textDocument == null)
      {
        return;
      }
      if (textDocument.Language != "Basic")
        return;
      SourceFile sourceFile = textDocument.FileNode;
      if (sourceFile == null)
      {
        return;
      }
      RemoveInvalidRegions(sourceFile,textDocument);
      TextView textView = textDocument.ActiveView;
      // With no active view the range is empty, and every simple property is collapsed.
      SourceRange activeRange = textView != null ? textView.Selection.LogicalRange : SourceRange.Empty;
      bool outline = Options.UseAutoCollapse;
      _CollapsingProgrammatically = true;
      try{
        foreach (LanguageElement languageElement in sourceFile.AllTypes){
          TypeDeclaration typeDeclaration = languageElement as TypeDeclaration;
          if (typeDeclaration != null){
            foreach (Property property in typeDeclaration.AllProperties){
              if (IsSimpleProperty(property)){
                SourceRange rangeAroundProperty = GetVariableAndPropertyRange(property);
                if (activeRange.IsEmpty || !rangeAroundProperty.Intersects(activeRange)){
                  // A region is only created when none matches the range, so repeated passes do
                  // not stack regions; the field tooltips are hidden either way.
                  if (HiddenRegion.Find(textDocument, rangeAroundProperty) == null){
                    HiddenRegion.Create(textDocument, rangeAroundProperty, outline);
                  }
                  HideFieldToopTips(property);
                }//if(activeRange.IsEmpty || !rangeAroundProperty.Intersects(activeRange))
              }//if(IsSimpleProperty(property))
            }//foreach(Property property in typeDeclaration.AllProperties)
          }//if(typeDeclaration != null)
        }//foreach(LanguageElement languageElement in sourceFile.AllTypes)
      }
			finally{
			  _CollapsingProgrammatically = false;
			}
    }
    /// <summary>
    /// Only acts when UseAutoCollapse is on and a region already exists over the field and
    /// property; no region is created here.
    /// </summary>
    void ExpandProperty(Property property) {
      if (!Options.UseAutoCollapse)
        return;
      IVsHiddenRegion region = GetHiddenRegion(property);
      if (region != null){
        HiddenRegion.Expand(region);
        ShowFieldToopTips(property);
      }
    }
    void AddRegionsInRange(TextDocument textDocument, SourceRange sourceRange){
    }
    void DeleteRegionsInRange(TextDocument textDocument, SourceRange sourceRange) {
    }
    /// <summary>
    /// OnEdge tells EditorIdle not to mark the caret position as checked, so it tries again on a
    /// later idle tick.
    /// </summary>
    enum ExpandActivePropertyResult {
      ProcessedNormally,
      OnEdge
    }
    /// <summary>
    /// Up to this many idle milliseconds, a caret that has left the field and property span is
    /// treated as sitting on its edge, and the property is not expanded yet.
    /// </summary>
    const int INT_CaretOnEdgeOfPropertyIdleTime = 1100;
    /// <summary>
    /// EditorIdle ignores idle periods shorter than this, so typing or brief pauses do not expand
    /// anything.
    /// </summary>
    const int INT_CaretInsidePropertyIdleTime = 310;
    /// <summary>
    /// Expands the simple property of the member recorded in _LastMember only if the caret is still
    /// in that member, and skips the property marked as collapsed manually. For example, after 500
    /// ms of idle with the caret outside the span it returns OnEdge. After 1200 ms, or when called
    /// with 0 from CheckActiveElement, the edge test is skipped and a hidden property is expanded.
    /// </summary>
    ExpandActivePropertyResult ExpandActiveProperty(int editorIdleTime) {
      if (!Options.UseAutoCollapse)
        return ExpandActivePropertyResult.ProcessedNormally;
      LanguageElement activeElement = SolriNex.Source.ActiveMember;
      if(activeElement != _LastMember || activeElement == null)
        return ExpandActivePropertyResult.ProcessedNormally;
      Property property = GetSimpleProperty(_LastMember);
      if (property == null || property == _PropertyCollapsedManually)
        return ExpandActivePropertyResult.ProcessedNormally;
      TextView textView = SolriNex.TextViews.Active;
      if (textView == null)
        return ExpandActivePropertyResult.ProcessedNormally;
      // A visible property start means the region is already open, so nothing needs expanding.
      if (!textView.LineOffsetIsVisible(property.Range.Start)){
        if (editorIdleTime > 0 && editorIdleTime < INT_CaretOnEdgeOfPropertyIdleTime){
          if (!GetVariableAndPropertyRange(property).Surrounds(SolriNex.Caret.SourcePoint))
            return ExpandActivePropertyResult.OnEdge;
        }
        ExpandProperty(property);
      }
      return ExpandActivePropertyResult.ProcessedNormally;
    }
    /// <summary>
    /// Node-iteration callback: when the caret lies inside a collapsed simple property, that
    /// property is recorded as collapsed manually so idle expansion skips it. The caret moves to
    /// column 1 of the field line unless the span already starts there, and iteration stops at the
    /// first match.
    /// </summary>
    void FindCollapsedPropertyContainingCaret(NodeIterationEventArgs ea){
      if (ea.LanguageElement.ElementType != LanguageElementType.Property)
        return;
      Property property = ea.LanguageElement as Property;
      if (!IsSimpleProperty(property))
        return;
      SourceRange rangeAroundProperty = GetVariableAndPropertyRange(property);
      TextDocument textDocument = property.Document as TextDocument;
      TextView textView = textDocument.ActiveView;
      if (IsCollapsed(textView, property) && rangeAroundProperty.Contains(textView.Caret.SourcePoint)){
        _PropertyCollapsedManually = property;
        if(rangeAroundProperty.Start.Offset > 1)
          textView.Caret.MoveTo(rangeAroundProperty.Start.Line, 1);
        ea.StopIteration = true;
      }
    }
    /// <summary>
    /// Holds at most one preview form; HideCodePreview closes it and clears the field, and ShowHint
    /// closes any old one before making a new one.
    /// </summary>
    FrmCodePreview _FrmCodePreview;
    void HideCodePreview() {
      if (_FrmCodePreview == null)
        return;
      _FrmCodePreview.Close();
      _FrmCodePreview = null;
    }
    /// <summary>
    /// Failures while building or showing the preview are logged and not rethrown, so a broken
    /// preview never ends the editor event that triggered it.
    /// </summary>
    void ShowHint(TextView textView, SourceRange sourceRange) {
      HideCodePreview();
      if (textView == null)
        return;
      try {
        _FrmCodePreview = new FrmCodePreview();
        _FrmCodePreview.ShowCodeHint(textView, sourceRange); 
      }
      catch (Exception ex){
        UserInterface.Log.SendException("Error showing the collapsed properties code hint.", ex);
      }
    }
    
    bool FileIsDirty(TextDocument textDocument) {
      bool value = false;
      // A document with no entry counts as clean.
      if (_FileIsDirty.TryGetValue(textDocument,out value))
        return value;
      return false;
    }
    /// <summary>
    /// Decides whether languageElement is the field line of a collapsed simple property and returns
    /// what the tile needs. The field must be a Variable whose parent is a Class, a hidden region
    /// must start on its line, and the next code sibling must be a property ending on the region's
    /// end line. Every out value is set before the first return, so callers can read them even on
    /// false.
    /// </summary>
    bool PrepForCollapsedPropertyPaint(TextDocument textDocument, TextView textView, LanguageElement languageElement,out IVsHiddenRegion existingRegion,
        out Property property,out LanguageElement field,out string visibility, out string memberType) {
      visibility = string.Empty;
      memberType = string.Empty;
      existingRegion = null;
      property = null;
      field = null;
      string language = textDocument.Language;
      if(!SolriNex.Language.IsBasicLanguage(language))
        return false;
      field = languageElement;
      if (field.ElementType != LanguageElementType.Variable || !(field.Parent is Class)) {
        return false;
      }
      int lineOffset = 0;
      if(OutliningDisabled || ElementSpansSeveralLines(field))
        lineOffset = -1;
      existingRegion = HiddenRegion.Find(textDocument, field.StartLine+lineOffset);
      if (existingRegion == null) {
        return false;
      }
      LanguageElement sibling = field.NextCodeSibling;
      if (sibling == null || !(sibling is Property)) {
        return false;
      }
      property = sibling as Property;
      // A region that does not end exactly on the property's last line belongs to something else,
      // so no tile is drawn.
      if (property.EndLine != HiddenRegion.GetEndLine(existingRegion)) {
        return false;
      }
      visibility = GetVisibilityText(language, property.Visibility);
      memberType = property.MemberType;
      return IsCollapsed(textView, property);
    }
    #region variables
    /// <summary>
    /// Set once idle processing has handled the current caret position and cleared by caret moves,
    /// activation changes, text edits and view changes, so EditorIdle does the work once per
    /// position.
    /// </summary>
    bool _CheckedThisPoint;
    /// <summary>
    /// Set when a member becomes active while a mouse button is down, so the check waits for
    /// EditorMouseUp instead of running mid-click or mid-drag.
    /// </summary>
    bool _CheckActiveElementOnMouseUp;
    /// <summary>
    /// Static, so every instance shares it; raised only for the duration of a collapse pass.
    /// </summary>
    static bool _CollapsingProgrammatically;
    /// <summary>
    /// The member the caret was in at the last check; CheckActiveElement compares against it to
    /// detect leaving a property, and TextChanged clears it.
    /// </summary>
    LanguageElement _LastMember;
    EnvDTE.Command _StartAutomaticOutliningCommand;
    VBPropertyCollapseOptions _Options;
    /// <summary>
    /// The document last prepared for painting; cleared when that document closes.
    /// </summary>
    TextDocument _LastTextDocumentPainted;
    /// <summary>
    /// A property the user is keeping collapsed; stored in the document's storage on deactivation,
    /// restored on activation and cleared by any caret move.
    /// </summary>
    Property _PropertyCollapsedManually;
    #endregion
    

    void CheckActiveElement(){
      CheckActiveElement(false);
    }
    /// <summary>
    /// With Enter pressed and the caret right at the end of the last simple property, that property
    /// is collapsed at once. Otherwise the active element replaces the member when the member does
    /// not contain it, and nothing happens if the member is unchanged. Leaving a simple property
    /// collapses it, unless the caret is now on its field or on the property itself. If the caret
    /// is in a code snippet field of a variable or property, expansion runs immediately with idle
    /// time 0.
    /// </summary>
    void CheckActiveElement(bool returnWasPressed){
      LanguageElement activeMember = SolriNex.Source.ActiveMember;
      LanguageElement activeElement = SolriNex.Source.Active;
      TextView textView = SolriNex.TextViews.Active;
      SourcePoint caretPoint = textView.Caret.SourcePoint;
      Property simpleProperty = null;
      if (returnWasPressed){
        simpleProperty = GetSimpleProperty(_LastMember);
        // Clearing _LastMember makes the next check treat any member as a change.
        if (simpleProperty != null && simpleProperty.Range.End == caretPoint){
          _LastMember = null;
          CollapseProperty(simpleProperty);
          return;
        }
      }
      if (activeMember != null && !activeMember.Contains(activeElement))
        activeMember = activeElement;
      else if (activeMember == _LastMember)
        return;
      if (simpleProperty == null)
        simpleProperty = GetSimpleProperty(_LastMember);
      if (simpleProperty != null){
        Variable variable = simpleProperty.PreviousCodeSibling as Variable;
        if (activeMember != variable && activeMember != simpleProperty)  {
          CollapseProperty(simpleProperty);
        }
      }
      _LastMember = activeMember;
      if (SnippetActiveInVariable(activeMember))
        ExpandActiveProperty(0);
    }
    /// <summary>
    /// Measures the same token sequence EditorPaintLanguageElement draws: optional visibility and a
    /// space, "Property" and a space, the name, "()" and a space, "As" and a space, then the type,
    /// plus 6 pixels of padding. Both methods must change together or the tile and the clipping
    /// rectangle will not match the painted text.
    /// </summary>
    float GetTileWidth(Graphics graphics, Font editorFont, string visibilityText, string memberType, string name) {
      float spaceWidth = Draw.GetTokenWidth(graphics, editorFont, " ");
      float width = 0;
      if (visibilityText != null && visibilityText != string.Empty){
        width += Draw.GetTokenWidth(graphics, editorFont, visibilityText) + spaceWidth;
      }
      width += Draw.GetTokenWidth(graphics, editorFont, "Property") + spaceWidth;
      width += Draw.GetTokenWidth(graphics, editorFont, name);
      width += Draw.GetTokenWidth(graphics, editorFont, "()") + spaceWidth;
      width += Draw.GetTokenWidth(graphics, editorFont, "As") + spaceWidth;
      width += Draw.GetTokenWidth(graphics, editorFont, memberType);
      width += 6;
      return width;
    }
    /// <summary>
    /// Searches the range for a property wholly inside it whose preceding field has the same type
    /// and which passes the getter and setter tests. The region check of IsSimpleProperty is not
    /// applied here. Both outputs stay null unless a match stopped the iteration.
    /// </summary>
    void GetSimpleVariableAndProperty(TextDocument textDocument, SourceRange range, out Variable variable, out Property property){
      property = null;
      variable = null;
      if(textDocument == null || range.IsEmpty)
        return;
      Property tempProp = null;
      Variable tempVar = null;
      SolriNex.Source.IterateNodesInRange(textDocument.FileNode, range, ea => {
          LanguageElement le = ea.LanguageElement;
          if (le.ElementType == LanguageElementType.Property && ea.LanguageElement.ContainedIn(range)) {
            tempProp = ea.LanguageElement as Property;
            if (tempProp != null){
              tempVar = tempProp.PreviousCodeSibling as Variable;
              if (tempVar != null){
                string memberType = tempVar.MemberType;
                string variableName = tempVar.Name;
                if (tempProp.MemberType == memberType && GetterOnlyReturnsVariable(tempProp, variableName) &&
                    SetterOnlySetsVariable(tempProp, variableName)){
                  ea.StopIteration = true;
                }
              }
            }
          }//if(ea.LanguageElement.ElementType == LanguageElementType.Property && ea.LanguageElement.ContainedIn(range)){
          // Every node that is not a match clears the temporaries, so a partial match left from an
          // earlier node cannot leak into the result.
          if (ea.StopIteration)
            return;
          tempProp = null;
          tempVar = null;
      }, null);
      property = tempProp;
      variable = tempVar;
    }
    void PrepareToPaint(TextDocument textDocument){
      // Recorded so DocumentClosing can drop the reference when this document goes away.
      _LastTextDocumentPainted = textDocument;
      //We need to recalc a lot of colors. In case the color scheme is changed, we need to ensure
      //that we correctly preview the code.  This also ensures that we don't accidentally color the display
      //incorrectly should the text editor crash when the CodePreview window is closed.
      VsSetting.PrepareToPaint();
    }
    static SourceRange GetViewRange(TextView textView){
      if (textView == null)
        return SourceRange.Empty;
      int top = textView.TopLine;
      int bottom = textView.BottomLine;
      return new SourceRange(top, 1, bottom, textView.LengthOfLine(bottom)+1);
    }
    /// <summary>
    /// Takes either the property or its field; for a field, the next code sibling is tested, so the
    /// caret on either part resolves to the same property.
    /// </summary>
    static Property GetSimpleProperty(LanguageElement testMember){
      Property property = testMember as Property;
      if (property == null){
        Variable variable = testMember as Variable;
        if (variable != null)
          property = variable.NextCodeSibling as Property;
      }
      if (IsSimpleProperty(property))
        return property;
      return null;

    }
    static Variable GetVariableFromProperty(Property property){
      if (property == null)
        return null;
      return property.PreviousCodeSibling as Variable;
    }
    /// <summary>
    /// Empty when no field comes right before the property; otherwise the span from the field start
    /// to the property end.
    /// </summary>
    static SourceRange GetVariableAndPropertyRange(Property property){
      Variable variable = GetVariableFromProperty(property);
      return variable == null ? SourceRange.Empty : new SourceRange(variable.Range.Start, property.Range.End);
    }
    /// <summary>
    /// A null field counts as single-line.
    /// </summary>
    static bool ElementSpansSeveralLines(LanguageElement field){
      return field != null ? field.Range.LineCount > 1 : false;
    }
    static IVsHiddenRegion GetHiddenRegion(Property property){
      SourceRange range = GetVariableAndPropertyRange(property);
      // The lookup uses the combined field-and-property range, matching the range regions are
      // created with.
      return HiddenRegion.Find(property.Document as TextDocument, range);
    }
    static CollapsedPropertyData GetCollapsedPropertyData(Tile tile){
      return tile.Object as CollapsedPropertyData;
    }
    /// <summary>
    /// The getter must hold exactly one statement, a Return with one detail that is a plain
    /// reference named like the field. For a field named _name, "Return _name" passes, but a call
    /// such as "Return _name.Trim()" fails the type check on the detail.
    /// </summary>
    static bool GetterOnlyReturnsVariable(Property property, string variableName){
      Get propertyGetter = property.Getter;
      if(propertyGetter == null)
        return false;
      if(propertyGetter.NodeCount != 1)
        return false;
      if(!(propertyGetter.FirstNode is Return))
        return false;
      Return returnStatement = (Return)propertyGetter.FirstNode;
      if(returnStatement.DetailNodeCount != 1)
        return false;
      if(!(returnStatement.FirstDetail is ElementReferenceExpression))
        return false;
      ElementReferenceExpression expression = (ElementReferenceExpression)returnStatement.FirstDetail;
      return expression.Name == variableName;
    }
    static string GetVisibilityText(MemberVisibility visibility){
      return GetVisibilityText(SolriNex.Language.Active, visibility);
    }
    /// <summary>
    /// Returns null when the language has no text for the visibility, and the painter then skips
    /// the visibility word.
    /// </summary>
    static string GetVisibilityText(string activeLanguage, MemberVisibility visibility){
      string visibilityText;
      if(!SolriNex.Language.GetVisibility(visibility, activeLanguage, out visibilityText))
        visibilityText = null;
      return visibilityText;
    }
    /// <summary>
    /// Exact, case-sensitive Visual Basic type names; a match makes the type draw in keyword color
    /// on the tile, and any other type draws as plain text.
    /// </summary>
    static bool IsBasicPrimitive(string type){       
      return type == "String" ||
             type == "Integer" ||
             type == "Byte" ||
             type == "Short" ||
             type == "Long" ||
             type == "Single" ||
             type == "Double" ||
             type == "Decimal" ||
             type == "Boolean" ||
             type == "Date" ||
             type == "Char";
    }
    /// <summary>
    /// Uses visibility of the property's first position in the view, not the region's own state, so
    /// a property scrolled out of view also counts as collapsed.
    /// </summary>
    static bool IsCollapsed(TextView textView, Property property){
      return !textView.LineOffsetIsVisible(property.Range.Start);
    }
    /// <summary>
    /// Requires a field right before the property with the same MemberType, a getter that only
    /// returns the field, a setter that only assigns the parameter to it, and the same ParentRegion
    /// for both, so a region boundary between them prevents collapsing.
    /// </summary>
    static bool IsSimpleProperty(Property property){
      if (property == null)
        return false;
      LanguageElement variable = property.PreviousCodeSibling;
      Variable localVar = variable as Variable;
      if(localVar == null)
        return false;
      string memberType = localVar.MemberType;
      string variableName = localVar.Name;
      if (property.MemberType != memberType)
        return false;
      if (GetterOnlyReturnsVariable(property, variableName)){
        if(SetterOnlySetsVariable(property, variableName)){
          if (localVar.ParentRegion != property.ParentRegion)
            return false;
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// The setter must declare exactly one parameter and hold exactly one statement: an assignment
    /// of that parameter, by name, to a plain reference to the field. For a field _name and
    /// parameter value, "_name = value" passes, while "value = _name" fails the name checks.
    /// </summary>
    static bool SetterOnlySetsVariable(Property property, string variableName){
      Set propertySetter = property.Setter;
      if(propertySetter == null)
        return false;
      if(propertySetter.DetailNodeCount != 1)
        return false;
      if(!(propertySetter.FirstDetail is Param))
        return false;
      Param setterParameter = (Param)propertySetter.FirstDetail;
      string setterParamName = setterParameter.Name;
      if(propertySetter.NodeCount != 1)
        return false;
      if(!(propertySetter.FirstNode is Assignment))
        return false;
      Assignment setterAssignment = (Assignment)propertySetter.FirstNode;
      if(!(setterAssignment.LeftSide is ElementReferenceExpression))
        return false;
      
      if(!(setterAssignment.Expression is ElementReferenceExpression))
        return false;
      ElementReferenceExpression expression = (ElementReferenceExpression)setterAssignment.Expression;
      if(expression.Name != setterParamName)
        return false;
      ElementReferenceExpression LeftSide = (ElementReferenceExpression)setterAssignment.LeftSide;
      return LeftSide.Name == variableName;
    }
    /// <summary>
    /// True only while the caret is in a code snippet field and the member is a variable or a
    /// property.
    /// </summary>
    static bool SnippetActiveInVariable(LanguageElement member){
      if (member != null){
        if (member.ElementType == LanguageElementType.Variable || member.ElementType == LanguageElementType.Propertybase)
          return SolriNex.Caret.InCodeSnippetField();
      }
      return false;
    }
    /// <summary>
    /// Availability of the start-outlining command is read as outlining being off, which shifts the
    /// region lookup up one line and changes how tile clicks place the caret.
    /// </summary>
    bool OutliningDisabled{
      get{
        return _StartAutomaticOutliningCommand != null && _StartAutomaticOutliningCommand.IsAvailable;
      }
    }
    #region EditorValidateLanguageElementClipRegion
    private void CollapseVBProperties_EditorValidateLanguageElementClipRegion(EditorValidateLanguageElementClipRegionEventArgs ea){
      //Called when the editor window is painted.  Use to reduce clipping when large or overlapping dc plug-in tiles are drawn.
      EditorValidateClipRegionEventArgs eovcr = ea.ValidateClipRegionArgs;
      if(eovcr == null || eovcr.TextDocument == null)
        return;
      TextDocument textDocument = eovcr.TextDocument;
      if(!IsEnabled(textDocument.Language))
        return;
      LanguageElement languageElement;
      string visibility,memberType;
      IVsHiddenRegion existingRegion;
      Property property;
      // The same check as the paint handler, so only the lines that will receive a tile have their
      // rectangles validated.
      if(!PrepForCollapsedPropertyPaint(eovcr.TextDocument, eovcr.TextView,ea.LanguageElement,out existingRegion,out property,out languageElement,out visibility,out memberType))
        return;
      Font font = SolriNex.VSSettings.Font;
      Graphics graphics = ea.ValidateClipRegionArgs.TextView.Graphics;
      float width = GetTileWidth(graphics, font, visibility, memberType, property.Name);
      Point startFieldPoint;
      if (eovcr.TextView.GetPoint(languageElement.Range.Start, out startFieldPoint)) {
        // Shifted 3 pixels left to match the tile rectangle built in EditorPaintLanguageElement.
        startFieldPoint.Offset(-3, 0);
        Rectangle rectTile = new Rectangle(startFieldPoint, new Size((int)Math.Round(width), ea.ValidateClipRegionArgs.LineHeight));
        eovcr.ValidateRectangle(rectTile);
        // Also validates a one-pixel strip right below the line, where the painter hides the
        // horizontal outlining line.
        eovcr.ValidateRectangle(new Rectangle(0, startFieldPoint.Y + ea.ValidateClipRegionArgs.LineHeight, ea.ValidateClipRegionArgs.TextView.Width, 1));
      }
    }
    #endregion

    /// <summary>
    /// On a source-only parse, the whole document is collapsed again only if a text change marked
    /// it dirty. For other parses whose parent is a region, the file or a type, stale regions are
    /// removed and every simple property from the node before the change onward gets collapsed.
    /// </summary>
    private void CollapseVBProperties_AfterParse(AfterParseEventArgs ea) {
      if (ea.TextDocument == null)
        return;
      if (!IsEnabled(ea.TextDocument.Language))
        return;
      if(ea.ParseType == ParseType.SourceOnly){
        if (FileIsDirty(ea.TextDocument)){
          CollapseVBPropertiesInDocument(ea.TextDocument);
          _FileIsDirty[ea.TextDocument] = false;
        }
        return;
      }
      if (ea.Parent == null)
        return;
      switch (ea.Parent.ElementType){
        case LanguageElementType.Region:
        case LanguageElementType.SourceFile:
        case LanguageElementType.TypeDeclaration:
          // Stale regions are only removed when the document has a hidden-text session.
          IVsHiddenTextSession hiddenTextSession = HiddenText.GetSession(ea.TextDocument);
          if (hiddenTextSession != null)
            RemoveInvalidRegions(ea.Parent,ea.TextDocument);
          // Starting at the node before the change, or at the first child, limits the walk to
          // siblings that may have been reparsed.
          LanguageElement previousCodeSibling = ea.NodeBefore ?? ea.Parent.FirstChild;
          for(LanguageElement child = previousCodeSibling; child != null;child = child.NextCodeSibling){
            Property property = child as Property;
            if (child.ElementType == LanguageElementType.Property && IsSimpleProperty(property) && Options.UseAutoCollapse){
              CollapseProperty(property);
            }
          }
          _FileIsDirty[ea.TextDocument] = false;
          break;
      }
    }
    /// <summary>
    /// Any caret move ends the manual-collapse exemption, closes the preview and lets the next idle
    /// tick examine the new position.
    /// </summary>
    private void CollapseVBProperties_CaretMoved(CaretMovedEventArgs ea){
      if(!IsEnabled())
        return;
      _PropertyCollapsedManually = null;
      HideCodePreview();
      _CheckedThisPoint = false;
    }

    private void CollapseVBProperties_DocumentActivated(DocumentEventArgs ea) {
      TextDocument activatedDocument = ea.Document as TextDocument;
      if (activatedDocument == null || !IsEnabled(activatedDocument.Language))
        return;
      _CheckedThisPoint = false;
      // Restores the manual-collapse state stored for this document when it was deactivated, so
      // each document keeps its own.
      _PropertyCollapsedManually = ea.Document.Storage.GetObject("PropertyCollapsedManually") as Property;
    }
    private void CollapseVBProperties_DocumentClosing(DocumentEventArgs ea){
      TextDocument closingDocument = ea.Document as TextDocument;
      if(closingDocument == null || !IsEnabled(closingDocument.Language))
        return;
      // Drops the dirty entry and the paint reference so the closed document is not held in
      // memory.
      _FileIsDirty.Remove(closingDocument);
      if (_LastTextDocumentPainted == closingDocument)
        _LastTextDocumentPainted = null;
    }
    private void CollapseVBProperties_DocumentDeactivated(DocumentEventArgs ea){
      TextDocument deactivatedDocument = ea.Document as TextDocument;
      if (deactivatedDocument == null || !IsEnabled(deactivatedDocument.Language))
        return;
      HideCodePreview();
      // Stores the state in the document itself before clearing the shared field for the next
      // document.
      ea.Document.Storage.AttachObject("PropertyCollapsedManually", _PropertyCollapsedManually);
      _PropertyCollapsedManually = null;
      _CheckedThisPoint = false;
    }
    private void CollapseVBProperties_DocumentOpened(DocumentEventArgs ea) {
      TextDocument openedDocument = ea.Document as TextDocument;
      if (openedDocument == null || !IsEnabled(openedDocument.Language))
        return; 
      // Collapses every simple property as soon as a Basic document opens.
      CollapseVBPropertiesInDocument(openedDocument);
    }
    /// <summary>
    /// Runs once per caret position after at least 310 ms of idle, only when the
    /// ExpandActivePropertiesOnIdle setting is on and no mouse button is held. An OnEdge result
    /// leaves the position unchecked so a later, longer idle can expand it.
    /// </summary>
    private void CollapseVBProperties_EditorIdle(EditorIdleEventArgs ea) {
      if(!IsEnabled())
        return;
      if(_CheckedThisPoint)
        return;
      if(!Settings.ExpandActivePropertiesOnIdle)
        return;
      if(ea.MillisecondsIdle < INT_CaretInsidePropertyIdleTime )
        return;
      if(Control.MouseButtons != MouseButtons.None)
        return;
      if (ExpandActiveProperty(ea.MillisecondsIdle) == ExpandActivePropertyResult.ProcessedNormally)
        _CheckedThisPoint = true;
    }
    private void CollapseVBProperties_EditorMouseHover(EditorEventArgs ea) {
      if(!IsEnabled())
        return;
      // Converts the screen cursor position to view coordinates because the hover event carries no
      // point.
      Point pt = (Point)NativeMethods.ScreenToClient(ea.TextView.Handle, (POINT)Cursor.Position);
      Tile tile = ea.TextView.GetTileAt(pt.X, pt.Y);
      if (tile == null)
        return;
      if(!TileIsOurs(tile))
        return;
      // Cancels the editor's hover handling while the mouse is over one of this plug-in's tiles.
      ea.TextView.CancelMouseHover = true;
    }
    private void CollapseVBProperties_EditorMouseMove(EditorMouseEventArgs ea) {
      if(!IsEnabled())
        return;
      Tile tile = ea.TextView.GetTileAt(ea.X,ea.Y);
      if(tile == null)
        return;
      if(!TileIsOurs(tile))
        return;
      // While a selection is being dragged with the left button, its moving end snaps to column 1
      // of the field line so the selection takes the collapsed lines as a whole.
      if(Control.MouseButtons == MouseButtons.Left){
        TextViewSelection selection = ea.TextView.Selection;
        if (selection.Exists){
          CollapsedPropertyData data = GetCollapsedPropertyData(tile);
          if(data != null){
            LanguageElement field = data.Field;
            if(field != null)
              selection.Set(selection.AnchorLine, selection.AnchorOffset, field.Range.Start.Line, 1);
          }
        }
      }
      ea.Cancel = true; //Suppress drag behavior because it'll conflict with Tile behavior.
    }
    /// <summary>
    /// Typing on a line inside a collapsed region expands the simple property inside it, so the
    /// typed text does not go into hidden code.
    /// </summary>
    private void CollapseVBProperties_EditorCharacterTyping(EditorCharacterTypingEventArgs ea){
      TextView textView = ea.TextView;
      if (textView == null)
        return;
      TextDocument textDocument = textView.TextDocument;
      if (textDocument == null)
        return;
      if(!IsEnabled(textDocument.Language))
        return;
      IVsHiddenRegion region = HiddenRegion.Find(textDocument,textView.Caret.Line);
      if (region == null || !HiddenRegion.IsCollapsed(region))
        return;
      TextSpan textSpan = Span.Get(region);
      if (Span.IsEmpty(textSpan))
        return;
      
      SourceRange affectedArea = SourceRange.Empty;
      affectedArea.Set(new SourcePoint(textSpan.iStartLine + 1, 1),new SourcePoint(textSpan.iEndLine + 1,textSpan.iEndIndex + 1));
      Variable variable;
      Property property;
      GetSimpleVariableAndProperty(textDocument, affectedArea, out variable, out property);
      if (property == null)
        return;
      ExpandProperty(property);
    }
    private void CollapseVBProperties_KeyPressed(KeyPressedEventArgs ea){
      if (!IsEnabled())
        return;
      if (!SolriNex.Editor.HasFocus)
        return;
      // Only Enter is passed on, so CheckActiveElement can collapse a property the caret has just
      // left at its end.
      if (ea.IsEnter)
        CheckActiveElement(true);
    }
    /// <summary>
    /// Paints the one-line tile over a collapsed field. The tile is registered for hit testing
    /// before the clip test, so clicks and hovers work even on clipped lines. The background,
    /// selection line, tokens and outline are then drawn from the field start point.
    /// </summary>
    private void CollapseVBProperties_EditorPaintLanguageElement(EditorPaintLanguageElementEventArgs ea) {
      if(!IsEnabled())
        return;
      LanguageElement languageElement;
      string visibility,memberType;
      Property property;
      IVsHiddenRegion existingRegion;
      if(!PrepForCollapsedPropertyPaint(ea.PaintArgs.TextDocument, ea.PaintArgs.TextView,ea.LanguageElement,out existingRegion,out property,out languageElement,out visibility,out memberType))
        return;
      Point ptStartField,ptEndField;
      EditorPaintEventArgs ppea = ea.PaintArgs;
      ptStartField = ppea.GetPoint(languageElement.Range.Start);
      // For a field on several lines, the end point is the end of its first line, where the
      // collapsed text ends.
      if(languageElement.StartLine == languageElement.EndLine)
        ptEndField = ppea.GetPoint(languageElement.Range.End);
      else{
        string singleLine = ppea.TextDocument.GetLine(languageElement.StartLine);
        ptEndField = ppea.GetPoint(languageElement.StartLine,singleLine.Length);
      }
      float width = GetTileWidth(ppea.Graphics,ppea.Font,visibility,memberType,property.Name);
      // The tile runs from 3 pixels left of the field start to 3 pixels past the measured text
      // width, one line high.
      RectangleF rectTile = RectangleF.FromLTRB(ptStartField.X - 3,ptStartField.Y,ptStartField.X + width + 3,ptStartField.Y + ea.PaintArgs.LineHeight);
      ea.PaintArgs.TextView.AddTile(NewTile(Rectangle.Round(rectTile), new CollapsedPropertyData(existingRegion,languageElement,property)));
      if(ea.PaintArgs.IsClipped(ea.LanguageElement.Range))
        return;
      TextViewSelection selection = ea.PaintArgs.TextView.Selection;
      bool selectionExists = selection.Exists;
      bool elementSelected = selectionExists && selection.Contains(languageElement.Range.Start);
      Brush background;
      if(elementSelected)
        background = ppea.SelectedTextBackgroundBrush;
      else
        background = ppea.BackgroundBrush;
      //Hide the space at the end of the syntax region so that the editor won't paint a string on the end.
      int offsetDown = 1;
      // Covers the ellipsis the editor draws after collapsed text: the fill starts 4 pixels left
      // of the field's end point and is 6 pixels wider than the measured "...".
      ppea.Graphics.FillRectangle(background,ptEndField.X - 1 - 3,ptStartField.Y - offsetDown,6 + ppea.Graphics.MeasureString("...",ppea.Font).Width,ppea.LineHeight + offsetDown);
      
      //Hide a space at the start of the simple property syntax region so that the editor won't paint a string on the end.
      Property previousProperty = GetSimpleProperty(languageElement.PreviousCodeSibling);
      // When the line above is also a collapsed simple property, a 2-pixel strip at the top edge
      // is filled with that property's background so adjacent tiles join without a stray edge.
      if (previousProperty != null && 
          previousProperty.EndLine == languageElement.StartLine - 1 &&
          IsCollapsed(ea.PaintArgs.TextView,previousProperty)){
        bool previousPropertyIsSelected = selectionExists && selection.Contains(previousProperty.Range.Start);
        Brush thisBackground;
        if(previousPropertyIsSelected)
          thisBackground = ppea.SelectedTextBackgroundBrush;
        else
          thisBackground = ppea.BackgroundBrush;

        ppea.Graphics.FillRectangle(thisBackground,ptEndField.X - 1 - 3,ptStartField.Y - 1,6 + ppea.Graphics.MeasureString("...",ppea.Font).Width,2);
      }
      Draw.HideHorizontalLine(ea.PaintArgs.TextView, ppea.Graphics, ppea.BackgroundColor, ppea.LineHeight, ptStartField.Y, elementSelected);
      
      
      // A selected tile also gets a line in the selection color from the left margin to the field
      // start along the line's bottom.
      if (elementSelected) {
        using (Pen pen = new Pen(ppea.SelectedTextBackgroundColor)) {
          int lineBottom = ptStartField.Y + ppea.LineHeight;
          Point lineStart = new Point(0, lineBottom);
          Point lineEnd = new Point(ptStartField.X, lineBottom);
          ppea.Graphics.DrawLine(pen, lineStart, lineEnd);
        }
      }
      // Text begins 3 pixels right of the field start, 6 pixels inside the tile's left edge, and
      // each Draw call advances nextOffset by the width it draws.
      float nextOffset = ptStartField.X + 3;
      float offsetY = ptStartField.Y;
      // Shrinking by one pixel on each side keeps the tile's border pixels out of the fill, so the
      // outline drawn last stays visible.
      rectTile.Inflate(-1,-1);
      ppea.Graphics.FillRectangle(background,rectTile);
      if (visibility != null){
        Draw.Keyword(ppea, visibility, offsetY, elementSelected, ref nextOffset);
        Draw.Space(ppea, offsetY, elementSelected, ref nextOffset);
      }
      Draw.Keyword(ppea, "Property", offsetY, elementSelected, ref nextOffset);
      Draw.Space(ppea, offsetY, elementSelected, ref nextOffset);
      Draw.PlainText(ppea, property.Name, offsetY, elementSelected, ref nextOffset);
      Draw.PlainText(ppea, "()",offsetY, elementSelected, ref nextOffset);
      Draw.Space(ppea, offsetY, elementSelected, ref nextOffset);
      Draw.Keyword(ppea, "As", offsetY, elementSelected, ref nextOffset);
      Draw.Space(ppea, offsetY, elementSelected, ref nextOffset);
      Draw.Token(ppea, IsBasicPrimitive(memberType) ? VsSetting.Keyword : VsSetting.PlainText, memberType, offsetY, elementSelected, ref nextOffset);
      //In case the ellipsis string is painted some distance away from the actual field and property definitions, we need to make sure we've painted all of
      //the background to the right of our painted text as well.
      if(ptEndField.X > nextOffset){
        ppea.Graphics.FillRectangle(background,nextOffset - 3 + 1,ptStartField.Y,4,ppea.LineHeight);
      }

      ppea.Graphics.FillRectangle(background,nextOffset - 3 + 1,ptStartField.Y,4,ppea.LineHeight);
      ppea.Graphics.FillRectangle(background,ptStartField.X - 3+ 1,ptStartField.Y,3,ppea.LineHeight);
      // The outline is drawn last so none of the fills above cover it.
      Draw.Outline(ppea,ptStartField,nextOffset,ptEndField.Y,3);
    }

    private void CollapseVBProperties_EditorScrolled(EditorScrolledEventArgs ea) {
      if(!IsEnabled())
        return;
      // Scrolling moves the text under the preview, so the preview is closed.
      HideCodePreview();
    }
    private void CollapseVBProperties_LanguageElementActivated(LanguageElementActivatedEventArgs ea) {
      if(!IsEnabled())
        return;
      _CheckedThisPoint = false;
      // A mouse button still down means a click or drag is under way, so the check is put off
      // until EditorMouseUp.
      if(Control.MouseButtons != 0)
        _CheckActiveElementOnMouseUp = true;
      else
        CheckActiveElement();
    }
    private void CollapseVBProperties_TextChanged(TextChangedEventArgs ea) {
      if(!IsEnabled())
        return;
      _LastMember = null;
      _CheckedThisPoint = false;
      // Marks the document so the next source-only parse runs a full collapse pass.
      _FileIsDirty[ea.TextDocument] = true;
      if(ea.ChangeType == TextChangeType.Deletion || ea.ChangeType == TextChangeType.DeletionAndInsertion)
        DeleteRegionsInRange(ea.TextDocument, ea.Deletion);
      if(ea.ChangeType == TextChangeType.Insertion || ea.ChangeType == TextChangeType.DeletionAndInsertion)
        AddRegionsInRange(ea.TextDocument, ea.Insertion);
    }
    private void CollapseVBProperties_TextViewDeactivated(DevExpress.SolriNex.Core.TextViewEventArgs ea) {
      if(!IsEnabled())
        return;
      if (_FrmCodePreview == null)
        return;
      // Posts WM_CLOSE so the form closes when its message queue handles it, instead of being
      // closed directly as in HideCodePreview.
      NativeMethods.PostMessage(_FrmCodePreview.Handle, WindowMessage.WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
      _FrmCodePreview = null;
      _CheckedThisPoint = false;
    }
    /// <summary>
    /// Clicking a tile opens the region and places the caret. When outlining is off or the field
    /// spans several lines, the region is expanded and the caret goes to the first non-blank
    /// character of its first line. Otherwise the caret goes to the region's start. The click is
    /// cancelled so the editor does not also handle it.
    /// </summary>
    private void CollapseVBProperties_TileMouseDown(object sender,TileMouseEventArgs ea) {
      HideCodePreview();
      CollapsedPropertyData data = GetCollapsedPropertyData(ea.Tile);
      if (data == null)
        return;
      IVsHiddenRegion region = data.Region;
      if (region != null) {
        SourcePoint caretToMove = SourcePoint.Empty;
        TextSpan textSpan = Span.Get(region);
        LanguageElement field = data.Field;
        if(OutliningDisabled || ElementSpansSeveralLines(field)){
          HiddenRegion.Expand(region);
          string line = ea.MouseArgs.TextView.TextDocument.GetLine(textSpan.iStartLine + 1);
          // A line "    Private _x As Integer" has 4 leading blanks, so the caret lands in column
          // 5.
          int wsChars = SolriNex.StrUtil.GetLeadingWhiteSpaceCharCount(line);
          caretToMove = new SourcePoint(textSpan.iStartLine + 1, wsChars + 1);
          ea.MouseArgs.TextView.Selection.Set(caretToMove,caretToMove);
        }
        else{
          caretToMove = new SourcePoint(textSpan.iStartLine + 1, textSpan.iStartIndex + 1);
          ea.MouseArgs.TextView.Selection.Set(caretToMove,caretToMove);
        }
        ShowFieldToopTips(data.Property);
      }
      ea.MouseArgs.Cancel = true;
    }
    private void CollapseVBProperties_TileMouseEnter(object sender,TileEventArgs ea) {
      // No preview while the IDE is not the active application.
      if(!SolriNex.IDE.IsActive)
        return;
      CollapsedPropertyData data = GetCollapsedPropertyData(ea.Tile);
      if (data == null)
        return;
      IVsHiddenRegion region = data.Region;
      if(region == null)
        return;
      SourceRange sourceRange = SourceRange.Empty;
      TextSpan textSpan = Span.Get(region);
      if (Span.IsEmpty(textSpan))
        return;
      // The preview covers whole lines, from column 1 of the region's first line to the end of its
      // last line, with the 0-based span converted to 1-based positions.
      sourceRange.Set(textSpan.iStartLine + 1, 1, textSpan.iEndLine + 1, textSpan.iEndIndex + 1);
      TextView textView = ea.Tile.TextView;
      if (textView == null)
        return;
      ShowHint(textView, sourceRange);
    }
    private void CollapseVBProperties_TileMouseLeave(object sender,TileEventArgs ea) {
      HideCodePreview();
    }

    private void CollapseVBProperties_TileSetCursor(object sender,TileSetCursorEventArgs ea) {
      // Shows a hand cursor over tiles and cancels the editor's own cursor choice.
      System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Hand;
      ea.SetCursorArgs.Cancel = true;
    }
    private void CollapseVBProperties_VisualStudioDeactivated() {
      if(!IsEnabled())
        return;
      HideCodePreview();
      _CheckedThisPoint = false;
    }
    private void CollapseVBProperties_EditorValidateClipRegion(EditorValidateClipRegionEventArgs ea) {
      //Called when the editor window is painted.  Use to reduce clipping when large or overlapping dc plug-in tiles are drawn.
      if(!IsEnabled())
        return;
      PrepareToPaint(ea.TextDocument);
    }
    private void CollapseVBProperties_EditorMouseUp(DevExpress.SolriNex.Core.EditorMouseEventArgs ea) {
      if(!IsEnabled())
        return;
      if(_CheckActiveElementOnMouseUp){
        CheckActiveElement();
        _CheckActiveElementOnMouseUp = false;
      }
    }
    private void CollapseVBProperties_EditorMouseLeave(EditorEventArgs ea) {
      if(!IsEnabled())
        return;
      HideCodePreview();
    }
    private void CollapseVBProperties_EditorMappingChanged(EditorMappingChangedEventArgs ea) {
      if(!IsEnabled())
        return;
      // Changes made while linked identifiers are being edited are ignored, so the preview and the
      // idle check stay as they are.
      if(SolriNex.LinkedIdentifiers.Changing)
        return;
      _CheckedThisPoint = false;
      HideCodePreview();
    }
    private void VBPropertyCollapsePlugIn_OptionsChanged(OptionsChangedEventArgs ea){
      // Only reloads when this plug-in's options page is among the pages that changed.
      if(!ea.OptionsPages.Contains(typeof(OptVBPropertyCollapse) ))
        return;
      _Options = OptVBPropertyCollapse.LoadOptions();
    }
	}
}
