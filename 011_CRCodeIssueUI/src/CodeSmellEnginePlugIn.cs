/*
 * Attaches issue-display subclassers to Visual Studio edit panes and keeps them in step with IDE
 * events, options and user actions. It registers itself as the code smell engine and subscribes to
 * editor, document and options events. The one shared state is a map from each text view window
 * handle to the subclasser wrapped around that view's parent pane. Document-open, pane-create and
 * load events add entries, and unload, disable and filter changes remove them. Editor changes look
 * a view up in the map and tell its subclasser which issue layers to redraw, and actions toggle
 * checking, navigate issues and suppress the active file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.TextMarkers;
using System.Windows.Forms;
using DevExpress.SolriNex.Win32;
using TextPoint = EnvDTE.TextPoint;

namespace CR_CodeIssueUI
{
  public partial class CodeSmellEnginePlugIn : StandardPlugIn, ICodeSmellEngine
  {
    /// <summary>
    /// Keyed by the text view's own handle, although each subclasser wraps that window's parent
    /// pane; one entry per view, and adding again for the same key first removes the old
    /// subclasser.
    /// </summary>
    private readonly Dictionary<HWND, EditPaneSubclass> _EditPaneSubclasses =
        new Dictionary<HWND, EditPaneSubclass>();

    /// <summary>
    /// Loaded on first read and cached in a static field, so every instance shares it; ResetOptions
    /// clears the cache so the next read loads the saved values again.
    /// </summary>
    internal static CodeIssueOptions Options
    {
      get
      {
        if (_Options == null)
        {
          _Options = OptCodeIssues.LoadOptions();
        }
        return _Options;
      }
    }
    private static CodeIssueOptions _Options;
    public CodeSmellEnginePlugIn()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Every handler attached here is detached in FinalizePlugIn; a new subscription must be added
    /// to both lists, or the handler keeps firing after the plugin is finalized.
    /// </summary>
    public override void InitializePlugIn()
    {
      base.InitializePlugIn();
      DevExpress.SolriNex.Core.SolriNex.Interfaces.RegisterCodeSmellEngine(this);

      EventNexus.DocumentOpened += EventNexus_DocumentOpened;
      EventNexus.VsTextEditPaneCreate += EventNexus_VsTextEditPaneCreate;
      EventNexus.VsTextEditPaneDestroy += EventNexus_VsTextEditPaneDestroy;
      EventNexus.EditorMappingChanged += EventNexus_EditorMappingChanged;
      EventNexus.ZenmeRixLoaded += EventNexus_ZenmeRixLoaded;
      EventNexus.ZenmeRixUnloading += EventNexus_ZenmeRixUnloading;
      EventNexus.OptionsChanged += ehOptionsChanged;
      EventNexus.VisualStudioDeactivated += EventNexus_VisualStudioDeactivated;
      EventNexus.SolutionConfigurationChanged += EventNexus_SolutionConfigurationChanged;
      EventNexus.LineChanged += EventNexus_LineChanged;

      FileZoomWindow.HintHidden += FileZoomWindow_HintHidden;
    }

    /// <summary>
    /// Unregisters the engine before detaching handlers and calls the base class last, the reverse
    /// of InitializePlugIn.
    /// </summary>
    public override void FinalizePlugIn()
    {
      DevExpress.SolriNex.Core.SolriNex.Interfaces.UnregisterCodeSmellEngine();

      EventNexus.DocumentOpened -= EventNexus_DocumentOpened;
      EventNexus.VsTextEditPaneCreate -= EventNexus_VsTextEditPaneCreate;
      EventNexus.VsTextEditPaneDestroy -= EventNexus_VsTextEditPaneDestroy;
      EventNexus.EditorMappingChanged -= EventNexus_EditorMappingChanged;
      EventNexus.ZenmeRixLoaded -= EventNexus_ZenmeRixLoaded;
      EventNexus.ZenmeRixUnloading -= EventNexus_ZenmeRixUnloading;
      EventNexus.OptionsChanged -= ehOptionsChanged;
      EventNexus.VisualStudioDeactivated -= EventNexus_VisualStudioDeactivated;
      EventNexus.SolutionConfigurationChanged -= EventNexus_SolutionConfigurationChanged;
      EventNexus.LineChanged -= EventNexus_LineChanged;

      FileZoomWindow.HintHidden -= FileZoomWindow_HintHidden;
      base.FinalizePlugIn();
    }

    /// <summary>
    /// A null document yields false; otherwise the document must pass the configured check filter
    /// in Options.
    /// </summary>
    private bool CanAddVsEditPaneSubclasser(TextDocument document)
    {
      if (document == null)
        return false;
      // document must match configured filter
      return CodeIssueWorker.CanCheck(Options, document);
    }

    /// <summary>
    /// Each view of the document gets its own subclasser, so a document open in two views ends up
    /// with two map entries.
    /// </summary>
    private void AddVsEditPaneSubclasser(TextDocument document)
    {
      // Add subclasser if the document filter matches
      if (!CanAddVsEditPaneSubclasser(document))
        return;
      var textviews = document.GetTextViews();
      if (textviews == null || textviews.Length == 0)
        return;
      foreach (var view in textviews)
      {
        AddVsEditPaneSubclasser(view);
      }
    }

    /// <summary>
    /// Views whose handle is not a valid text view are skipped; the subclasser is built on the
    /// parent window of the text view.
    /// </summary>
    private void AddVsEditPaneSubclasser(TextView view)
    {
      if (view == null)
        return;
      // "textview" window handle within the "edit pane"
      var textviewHandle = (HWND)view.Handle;
      if (!SolriNex.TextViews.IsValid(textviewHandle))
      {
        return;
      }
      // "vseditpane" window handle
      var vseditpane = textviewHandle.ParentHandle;
      AddVsEditPaneSubclasser(textviewHandle, vseditpane);
    }

    /// <summary>
    /// Returns the new subclasser, or null only when the map is null; any subclasser already stored
    /// for the view is removed from its window before the replacement is added, so repeated calls
    /// do not stack.
    /// </summary>
    private EditPaneSubclass AddVsEditPaneSubclasser(HWND textViewHandle, HWND vsEditPane)
    {
      if (_EditPaneSubclasses == null)
        return null;

      // Remove any existing subclasser for "textview" window
      EditPaneSubclass subclasser;
      if (_EditPaneSubclasses.TryGetValue(textViewHandle, out subclasser))
      {
        _EditPaneSubclasses.Remove(textViewHandle);
        if (subclasser != null)
          subclasser.Remove();
      }
      // Create "vseditpane" subclasser
      bool badge = Options.ShowProjectBar && Options.SolutionWide;
      subclasser = new EditPaneSubclass(vsEditPane, badge);
      // Add subclasser for "vseditpane" window
      subclasser.Add();

      // Store "vseditpane" subclasser
      _EditPaneSubclasses[textViewHandle] = subclasser;
      // Force child window resize
      subclasser.ResizeChildWindows();
      // ResizeChildWindows runs after Add so the pane layout takes the added subclassed area into
      // account.
      return subclasser;
    }

    /// <summary>
    /// Called on load and after an options change; because each add replaces an existing entry,
    /// running it again refreshes rather than duplicates subclassers.
    /// </summary>
    private void AddVsEditPaneSubclasserToAllDocuments()
    {
      if (SolriNex.Documents.Count == 0)
        return;
      ReadOnlyDocumentCollection textDocuments = SolriNex.Documents.AllTextDocuments;
      if (textDocuments == null || textDocuments.Count == 0)
        return;
      foreach (TextDocument doc in textDocuments)
      {
        this.AddVsEditPaneSubclasser(doc);
      }
    }

    /// <summary>
    /// Removes subclassers only from documents that now fail the filter; documents that still pass
    /// keep theirs and are refreshed by the add pass that follows.
    /// </summary>
    private void RemoveVsEditPaneSubclasserFromDisabledDocuments()
    {
      if (SolriNex.Documents.Count == 0)
        return;
      ReadOnlyDocumentCollection textDocuments = SolriNex.Documents.AllTextDocuments;
      if (textDocuments == null || textDocuments.Count == 0)
        return;
      foreach (TextDocument doc in textDocuments)
      {
        this.RemoveVsEditPaneSubclasserIfNeeded(doc);
      }
    }

    private void RemoveVsEditPaneSubclasserIfNeeded(TextDocument document)
    {
      // Remove subclasser if the document filter doesn't match
      if (CanAddVsEditPaneSubclasser(document))
        return;

      var textviews = document.GetTextViews();
      if (textviews == null || textviews.Length == 0)
        return;
      foreach (var view in textviews)
      {
        this.RemoveVsEditPaneSubclasserFromView(view);
      }
    }

    /// <summary>
    /// Used on unload and when checking is disabled; each listed view is repainted and its
    /// document's issue cache and markers invalidated.
    /// </summary>
    private void RemoveVsEditPaneSubclasserFromAllViews()
    {
      var textpanes = SolriNex.TextViews;
      if (textpanes == null)
        return;

      if (textpanes.Count == 0)
        return;
      foreach (TextView textpane in textpanes)
      {
        this.RemoveVsEditPaneSubclasserFromView(textpane);
      }
      // Clears every entry afterwards, including any whose view is no longer listed in
      // SolriNex.TextViews.
      _EditPaneSubclasses.Clear();
    }

    /// <summary>
    /// The repaint and issue cache and marker invalidation run even when the view had no subclasser
    /// in the map.
    /// </summary>
    private void RemoveVsEditPaneSubclasserFromView(TextView view)
    {
      if (view == null)
        return;
      HWND WindowHandle = view.Handle;

      EditPaneSubclass subclasser;
      if (_EditPaneSubclasses.TryGetValue(WindowHandle, out subclasser))
      {
        _EditPaneSubclasses.Remove(WindowHandle);
        if (subclasser != null)
          subclasser.Remove();
      }

      view.Repaint();

      SolriNex.Issues.InvalidateCache(view.TextDocument);
      SolriNex.Issues.InvalidateCodeIssueMarkers(view.TextDocument);
    }

    #region ICodeSmellEngine Members

    /// <summary>
    /// This and the other Invalidate helpers look up the subclasser by view handle; views without
    /// one are silently ignored.
    /// </summary>
    private void InvalidateViewIssues(TextView textView)
    {
      EditPaneSubclass es;
      if (_EditPaneSubclasses.TryGetValue(textView.Handle, out es))
        es.InvalidateViewIssues();
    }

    private void InvalidateDocumentIssues(TextView textView)
    {
      EditPaneSubclass es;
      if (_EditPaneSubclasses.TryGetValue(textView.Handle, out es))
        es.InvalidateDocumentIssues();
    }

    private void InvalidateDocumentIssuesBuffer(TextView textView)
    {
      EditPaneSubclass es;
      if (_EditPaneSubclasses.TryGetValue(textView.Handle, out es))
        es.InvalidateDocumentIssuesBuffer();
    }

    /// <summary>
    /// The solution-level helpers return early on a null view.
    /// </summary>
    private void InvalidateSolutionIssues(TextView textView)
    {
      if (textView == null)
        return;
      EditPaneSubclass es;
      if (_EditPaneSubclasses.TryGetValue(textView.Handle, out es))
        es.InvalidateSolutionIssues();
    }

    private void InvalidateSolutionIssuesBuffer(TextView textView)
    {
      if (textView == null)
        return;
      EditPaneSubclass es;
      if (_EditPaneSubclasses.TryGetValue(textView.Handle, out es))
        es.InvalidateSolutionIssuesBuffer();
    }

    private void ResetOptions()
    {
      _Options = null;
    }

    /// <summary>
    /// With no parameters or an empty "filter" value the predicate matches all issues; a value such
    /// as "Warnings and Errors" is parsed by CodeIssuePredicates.FromFilterString.
    /// </summary>
    private Predicate<CodeIssue> GetNavigationPredicate(ExecuteEventArgs ea)
    {
      ParameterCollection parameters = ea.Action.Parameters;
      if (parameters == null || parameters.Count == 0)
        return CodeIssuePredicates.AllIssues;

      string filter = ea.Action.Parameters.GetString("filter");
      if (String.IsNullOrEmpty(filter))
        return CodeIssuePredicates.AllIssues;

      return CodeIssuePredicates.FromFilterString(filter);
    }

    /// <summary>
    /// Returns null when there is no active source file, which makes the suppression action do
    /// nothing.
    /// </summary>
    private ScopeLocation GetActiveFileScopeLocation()
    {
      SourceFile activeSourceFile = SolriNex.Source.ActiveSourceFile;
      if (activeSourceFile == null)
        return null;

      return ScopeLocation.GetFileLocation(activeSourceFile);
    }

    /// <summary>
    /// Each buffer is invalidated before the matching issue layer, in order: view, document buffer,
    /// document, solution buffer, solution; does nothing when no text view is active.
    /// </summary>
    public void InvalidateUI()
    {
      // NOTE: This is public API used by a 3rd party plugin

      TextView textView = SolriNex.Documents.ActiveTextView;
      if (textView == null)
        return;

      InvalidateViewIssues(textView);
      InvalidateDocumentIssuesBuffer(textView);
      InvalidateDocumentIssues(textView);
      InvalidateSolutionIssuesBuffer(textView);
      InvalidateSolutionIssues(textView);
    }

    public void RefreshActiveDocumentIssues()
    {
      // NOTE: This is public API used by a 3rd party plugin
      ErrorHighlightingPlugIn.RefreshActiveDocumentIssues();
    }

    #endregion

    #region ICodeSmellEngine Members
    public ITextMarker CreateTextMarker(TextMarkerType markerType, TextDocument document, SourceRange range)
    {
      return TextMarkerFactory.CreateTextMarker(markerType, document, range);
    }
    /// <summary>
    /// A null provider or element returns false without consulting the suppression engine.
    /// </summary>
    public bool IsSuppressed(CodeIssueProvider provider, IElement element)
    {
      if (provider == null || element == null)
        return false;
      return IssueSuppressionPlugIn.Suppression.IsSuppressed(provider, element);
    }
    public bool IsSuppressed(CodeIssueProvider provider, ISuppressionScope scope)
    {
      if (provider == null || scope == null)
        return false;
      return IssueSuppressionPlugIn.Suppression.IsSuppressed(provider, scope);
    }
    public ISuppressionScope GetSuppressionScope(IElement element)
    {
      if (element == null)
        return null;
      return IssueSuppressionPlugIn.Suppression.GetSuppressionScope(element);
    }
    #endregion

    /// <summary>
    /// A mapping change redraws the view and document layers of the affected view only.
    /// </summary>
    private void EventNexus_EditorMappingChanged(EditorMappingChangedEventArgs ea)
    {
      if (!Options.Enabled)
        return;
      InvalidateViewIssues(ea.TextView);
      InvalidateDocumentIssues(ea.TextView);
    }

    /// <summary>
    /// Not gated by Options.Enabled; every open pane gets its solution layers invalidated, and
    /// panes without a subclasser are skipped by the lookup.
    /// </summary>
    private void EventNexus_SolutionConfigurationChanged(SolutionConfigurationChangedEventArgs ea)
    {
      TextViewServices textPanes = SolriNex.TextViews;
      if (textPanes == null || textPanes.Count == 0)
        return;
      foreach (TextView pane in textPanes)
      {
        InvalidateSolutionIssuesBuffer(pane);
        InvalidateSolutionIssues(pane);
      }
    }

    private void EventNexus_DocumentOpened(DocumentEventArgs ea)
    {
      if (!Options.Enabled)
        return;
      var doc = ea.Document as TextDocument;
      AddVsEditPaneSubclasser(doc);
    }

    /// <summary>
    /// The handle must map to a text view whose document passes the filter before its parent pane
    /// is subclassed.
    /// </summary>
    private void EventNexus_VsTextEditPaneCreate(HWND handle)
    {
      if (!Options.Enabled)
        return;
      // "handle" is the parent window of the VSTextEditPane document window (the window is really a "codeview" window).
      //  child window "DPA.VSTextEditPaneView.(codeview)" contains the text display

      if (!SolriNex.TextViews.IsValid(handle))
        return;

      var view = SolriNex.TextViews.FromHandle(handle);
      if (view == null)
        return;

      var document = view.TextDocument;
      if (document == null)
        return;

      if (!CanAddVsEditPaneSubclasser(document))
        return;

      AddVsEditPaneSubclasser(handle, handle.ParentHandle);
    }

    /// <summary>
    /// Only drops the map entry for the destroyed view's handle.
    /// </summary>
    private void EventNexus_VsTextEditPaneDestroy(HWND handle)
    {
      if (!Options.Enabled)
        return;
      _EditPaneSubclasses.Remove(handle);
    }

    /// <summary>
    /// Scrolling of the horizontal bar, or with no bar given, is ignored; vertical scrolling
    /// redraws the view and document layers.
    /// </summary>
    private void CodeSmellEnginePlugIn_EditorScrolled(EditorScrolledEventArgs ea)
    {
      if (!Options.Enabled)
        return;
      // Only scroll vertically regenerates issue display areas
      if (ea.Bar == ScrollBars.Horizontal || ea.Bar == ScrollBars.None)
        return;
      InvalidateViewIssues(ea.TextView);
      InvalidateDocumentIssues(ea.TextView);
    }

    private void CodeSmellEnginePlugIn_AfterParse(AfterParseEventArgs ea)
    {
    }

    private void EventNexus_ZenmeRixLoaded(ZenmeRixLoadedEventArgs ea)
    {
      if (!Options.Enabled)
        return;
      AddVsEditPaneSubclasserToAllDocuments();
    }

    private void EventNexus_ZenmeRixUnloading(ZenmeRixUnloadingEventArgs ea)
    {
      if (!Options.Enabled)
        return;
      RemoveVsEditPaneSubclasserFromAllViews();
    }

    /// <summary>
    /// Reacts only when the OptCodeIssues page changed; ResetOptions must run before Options is
    /// read so the newly saved values are used.
    /// </summary>
    private void ehOptionsChanged(OptionsChangedEventArgs ea)
    {
      if (!ea.OptionsPages.Contains(typeof(OptCodeIssues)))
        return;

      // changed OptCodeIssues

      ResetOptions();

      // When enabled, subclassers are first removed from documents failing the filter, then added
      // or replaced on all matching ones; when disabled, every subclasser is removed.
      if (Options.Enabled)
      {
        this.RemoveVsEditPaneSubclasserFromDisabledDocuments();
        this.AddVsEditPaneSubclasserToAllDocuments();
      }
      else
        this.RemoveVsEditPaneSubclasserFromAllViews();

    }

    /// <summary>
    /// Hides the file hint and the zoom window when Visual Studio loses focus.
    /// </summary>
    private void EventNexus_VisualStudioDeactivated()
    {
      FileHint.HideHint();
      FileZoomWindow.HideWindow(true);
    }
    #region Event Handler Registration

    private void CodeSmellEnginePlugIn_TextChanged(TextChangedEventArgs ea)
    {
    }

    /// <summary>
    /// Any line change triggers a full InvalidateUI of the active view, provided an active text
    /// document exists.
    /// </summary>
    private void EventNexus_LineChanged(TextPoint startPoint, TextPoint endPoint, LineChangedHints hint)
    {
      TextDocument doc = DevExpress.SolriNex.Core.SolriNex.Documents.ActiveTextDocument;
      if (doc == null)
        return;

      InvalidateUI();
    }

    /// <summary>
    /// Closing the zoom window hint redraws the solution-level layers of the active view.
    /// </summary>
    void FileZoomWindow_HintHidden(object sender, EventArgs e)
    {
      TextView textView = SolriNex.Documents.ActiveTextView;
      if (textView == null)
        return;

      InvalidateSolutionIssuesBuffer(textView);
      InvalidateSolutionIssues(textView);
    }

    #endregion
  }

  public partial class CodeSmellEnginePlugIn
  {
    #region CodeIssue Code Fix Hint
    public bool CodeFixHintIsActive
    {
      get { return CodeFixHintManager.HintIsVisible; }
    }
    public bool ZoomWindowHintIsActive
    {
      get { return DocumentBarZoomWindow.IsActive; }
    }
    /// <summary>
    /// After the flipped value is saved, Reload raises OptionsChanged for OptCodeIssues, which runs
    /// ehOptionsChanged to add or remove subclassers.
    /// </summary>
    private void actCodeIssueToggle_Execute(ExecuteEventArgs ea)
    {
      Options.Enabled = !Options.Enabled;
      OptCodeIssues.SaveOptions(Options);
      SolriNex.Options.Reload(typeof(OptCodeIssues));
    }
    private void actCodeIssueShowFixes_Execute(ExecuteEventArgs ea)
    {
      if (!Options.Enabled)
        return;

      CodeFixShowPlugin.ShowCodeFixHintAtCaret();
    }

    #endregion
    #region Navigation
    /// <summary>
    /// The search uses the optional filter parameter; when nothing matches, the caret does not
    /// move.
    /// </summary>
    private void actPreviousIssue_Execute(ExecuteEventArgs ea)
    {
      Predicate<CodeIssue> predicate = GetNavigationPredicate(ea);

      var navigation = new CodeIssueNavigation();
      CodeIssue match = navigation.GetPreviousIssue(predicate);
      if (match == null)
        return;

      CodeIssueNavigation.NavigateToIssue(match);
    }

    private void actNextIssue_Execute(ExecuteEventArgs ea)
    {
      Predicate<CodeIssue> predicate = GetNavigationPredicate(ea);

      var navigation = new CodeIssueNavigation();
      CodeIssue match = navigation.GetNextIssue(predicate);
      if (match == null)
        return;

      CodeIssueNavigation.NavigateToIssue(match);
    }
    #endregion

    #region Suppression
    /// <summary>
    /// Suppresses issues for the whole active file scope and then refreshes the active document;
    /// returns silently when no suppression engine or active source file exists.
    /// </summary>
    private void actCodeIssueDisableForActiveFile_Execute(ExecuteEventArgs ea)
    {
      IProviderSuppressionEngine engine = IssueSuppressionPlugIn.Suppression;
      if (engine == null)
        return;

      var scope = GetActiveFileScopeLocation();
      if (scope == null)
        return;

      engine.Suppress(scope);
      SolriNex.Issues.RefreshActiveDocumentIssues();
    }
    #endregion

  }

  public partial class CodeSmellEnginePlugIn
  {
    /// <summary>
    /// Created in InitializeComponent and owned by the components container, which Dispose
    /// releases.
    /// </summary>
    private DevExpress.SolriNex.Core.Action actCodeIssueShowFixes;
    private DevExpress.SolriNex.Core.Action actCodeIssueToggle;
    private DevExpress.SolriNex.Core.Action actCodeIssueDisableForActiveFile;
    private DevExpress.SolriNex.Core.Action actNextIssue;
    private DevExpress.SolriNex.Core.Action actPreviousIssue;

    private System.ComponentModel.IContainer components;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (this.components != null))
      {
        this.components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CodeSmellEnginePlugIn));
      DevExpress.SolriNex.Core.Parameter parameter1 = new DevExpress.SolriNex.Core.Parameter(new DevExpress.SolriNex.Core.StringParameterType());
      DevExpress.SolriNex.Core.Parameter parameter2 = new DevExpress.SolriNex.Core.Parameter(new DevExpress.SolriNex.Core.StringParameterType());
      this.actCodeIssueShowFixes = new DevExpress.SolriNex.Core.Action(this.components);
      this.actCodeIssueToggle = new DevExpress.SolriNex.Core.Action(this.components);
      this.actCodeIssueDisableForActiveFile = new DevExpress.SolriNex.Core.Action(this.components);
      this.actNextIssue = new DevExpress.SolriNex.Core.Action(this.components);
      this.actPreviousIssue = new DevExpress.SolriNex.Core.Action(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.actCodeIssueShowFixes)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.actCodeIssueToggle)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.actCodeIssueDisableForActiveFile)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.actNextIssue)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.actPreviousIssue)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      // 
      // actCodeIssueShowFixes
      // 
      this.actCodeIssueShowFixes.ActionName = "CodeIssueShowFixes";
      this.actCodeIssueShowFixes.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
      this.actCodeIssueShowFixes.Description = "Shows fixes for the active code issue.";
      this.actCodeIssueShowFixes.Image = ((System.Drawing.Bitmap)(resources.GetObject("actCodeIssueShowFixes.Image")));
      this.actCodeIssueShowFixes.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
      this.actCodeIssueShowFixes.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actCodeIssueShowFixes_Execute);
      // 
      // actCodeIssueToggle
      // 
      this.actCodeIssueToggle.ActionName = "CodeIssueToggle";
      this.actCodeIssueToggle.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
      this.actCodeIssueToggle.Description = "Toggles code issues.";
      this.actCodeIssueToggle.Image = ((System.Drawing.Bitmap)(resources.GetObject("actCodeIssueToggle.Image")));
      this.actCodeIssueToggle.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
      this.actCodeIssueToggle.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actCodeIssueToggle_Execute);
      // 
      // actCodeIssueDisableForActiveFile
      // 
      this.actCodeIssueDisableForActiveFile.ActionName = "CodeIssueDisableForActiveFile";
      this.actCodeIssueDisableForActiveFile.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
      this.actCodeIssueDisableForActiveFile.Description = "Disable code issues for active file.";
      this.actCodeIssueDisableForActiveFile.Image = ((System.Drawing.Bitmap)(resources.GetObject("actCodeIssueDisableForActiveFile.Image")));
      this.actCodeIssueDisableForActiveFile.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
      this.actCodeIssueDisableForActiveFile.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actCodeIssueDisableForActiveFile_Execute);
      // 
      // actNextIssue
      // 
      this.actNextIssue.ActionName = "NextIssue";
      this.actNextIssue.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
      this.actNextIssue.Description = "Navigate to next issue.";
      this.actNextIssue.Image = ((System.Drawing.Bitmap)(resources.GetObject("actNextIssue.Image")));
      this.actNextIssue.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
      parameter1.DefaultValue = "";
      parameter1.Description = "Filter string, it can contain the following values combined with \"and\": Hints, DeadCode, Warnings, Errors, AllIssues.";
      parameter1.Name = "filter";
      parameter1.Optional = true;
      this.actNextIssue.Parameters.Add(parameter1);
      this.actNextIssue.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actNextIssue_Execute);
      // 
      // actPreviousIssue
      // 
      this.actPreviousIssue.ActionName = "PreviousIssue";
      this.actPreviousIssue.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
      this.actPreviousIssue.Description = "Navigate to previous issue.";
      this.actPreviousIssue.Image = ((System.Drawing.Bitmap)(resources.GetObject("actPreviousIssue.Image")));
      this.actPreviousIssue.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
      parameter2.DefaultValue = "";
      parameter2.Description = "Filter string, it can contain the following values combined with \"and\": Hints, DeadCode, Warnings, Errors, AllIssues.";
      parameter2.Name = "filter";
      parameter2.Optional = true;
      this.actPreviousIssue.Parameters.Add(parameter2);
      this.actPreviousIssue.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actPreviousIssue_Execute);
      // 
      // CodeSmellEnginePlugIn
      // 
      this.AfterParse += new DevExpress.SolriNex.Core.AfterParseEventHandler(this.CodeSmellEnginePlugIn_AfterParse);
      this.EditorScrolled += new DevExpress.SolriNex.Core.EditorScrolledEventHandler(this.CodeSmellEnginePlugIn_EditorScrolled);
      this.TextChanged += new DevExpress.SolriNex.Core.TextChangedEventHandler(this.CodeSmellEnginePlugIn_TextChanged);
      ((System.ComponentModel.ISupportInitialize)(this.actCodeIssueShowFixes)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.actCodeIssueToggle)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.actCodeIssueDisableForActiveFile)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.actNextIssue)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.actPreviousIssue)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

    }
  }
}
