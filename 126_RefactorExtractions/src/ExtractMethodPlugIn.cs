/*
 * Adds three extract refactorings to the editor: Extract Method, Extract Function, and a variant
 * that hands the work to Visual Studio's own C# Extract Method. It also offers a smart-paste
 * suggestion. On an availability check, the code reads the selection, finds the enclosing target
 * element and caches the extraction analysis in _EmInfo. On preview, it shows the calling-side
 * code and paints arrows by hooking editor paint and mouse events. On apply, it starts a block
 * target picker, or inserts straight into ASP script. When a target is chosen, the static Refactor
 * replaces the selection inside one compound undo action. _Target, _SelectionRange, _EmInfo and
 * _Options are shared across these steps, and CleanUp clears the first and third once a run ends
 * or the picker is cancelled.
 */
using System;
using System.Drawing;
using EnvDTE;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Extensions;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.SolriNex.UserControls;
using System.Runtime.InteropServices;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Interop.OLE;
using DevExpress.SolriNex.Interop.OLE.Helpers;
using DevExpress.SolriNex.Common;
using DevExpress.Refactor.Core.UI;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.Refactor.Diagnostics;
using TextPoint = EnvDTE.TextPoint;
using TextDocument = DevExpress.SolriNex.Core.TextDocument;
using Expression = DevExpress.SolriNex.StructuralParser.Expression;
using EditPoint = EnvDTE.EditPoint;

namespace Refactor_Extractions {
    partial class ExtractMethodPlugIn : StandardPlugIn {
        /// <summary>
        /// Context name that smart paste requires to be satisfied before it offers an extraction
        /// suggestion.
        /// </summary>
        const string STR_OnEmptyLine = "Editor\\Line\\OnEmptyLine";
        /// <summary>
        /// Name of a method that CheckExtractionAvailability refuses to extract from.
        /// </summary>
        const string STR_InitializeComponent = "InitializeComponent";
        /// <summary>
        /// Holds the three const-related flags of an extracted method, so that Function extraction
        /// can clear them while it builds the expansion and then restore them exactly.
        /// </summary>
        class MethodModififiers {
            public bool IsConst;
            public bool IsConstVolatile;
            public bool IsMemberFunctionConst;
        }

        /// <summary>
        /// Container that owns every component created in InitializeComponent.
        /// </summary>
        System.ComponentModel.IContainer components;
        private DevExpress.SolriNex.PlugInCore.BlockTargetPicker tpPicker;
        private DevExpress.SolriNex.Core.ShortcutsHint keyHntExtractMethod;
        private DevExpress.SolriNex.Core.BigFeedback fdBkExtractMethodCancelled;
        /// <summary>
        /// Arrows computed by PreparePreview and drawn by the foreground paint handler; HidePreview
        /// clears the collection and sets this to null.
        /// </summary>
        private ExtractMethodArrowCollection _ExtractMethodArrows;
        /// <summary>
        /// Set while the paint handler is subscribed, so PreparePreview adds it at most once and
        /// HidePreview removes it only if it was added.
        /// </summary>
        private bool _HandlingForegroundPaintEvent;
        /// <summary>
        /// Same guard for the mouse-move and set-cursor handlers, which are always added and
        /// removed as a pair.
        /// </summary>
        private bool _HandlingMouseEvents;
        private DevExpress.Refactor.Core.RefactoringProvider rpExtractMethod;
        private DevExpress.SolriNex.Extensions.SmartPasteExtension spExtractMethod;
        /// <summary>
        /// Element found by InitializeTarget: the nearest method, property accessor, delegate or
        /// anonymous method around the caret whose range is not covered by the selection.
        /// </summary>
        private LanguageElement _Target;
        /// <summary>
        /// Logical selection range captured during the availability check; preview, apply and
        /// picker cancel all use it later.
        /// </summary>
        private SourceRange _SelectionRange;
        /// <summary>
        /// Armed by a copy made inside a method or accessor and cleared by the next smart-paste
        /// request, whatever that request decides.
        /// </summary>
        private bool _IsWaitingForSmartPaste;
        private ExtractMethodOptions _Options;
        /// <summary>
        /// Cached extraction analysis; CheckExtractionAvailability drops it when the target or
        /// selection range no longer matches what it was built for.
        /// </summary>
        private ExtractMethodInfo _EmInfo;
        private CodePreviewWindow _CodePreviewWindow;
        private DevExpress.Refactor.Core.RefactoringProvider rpExtractFunction;
        private DevExpress.Refactor.Core.RefactoringProvider rpVSExtractMethod;
        /// <summary>
        /// Scroll position of the view taken before the target picker starts; TargetSelected
        /// restores it before editing.
        /// </summary>
        private ViewPosition _ViewPosition;

        /// <summary>
        /// Selects between extraction inside a type (Method) and extraction as a free function
        /// (Function); the target picker carries it as its state object.
        /// </summary>
        public enum ExtractionType {
            Method,
            Function
        }

        public ExtractMethodPlugIn() {
            InitializeComponent();
            // Tell the TargetPicker to select the entire body of a code block.
            tpPicker.Options.UseFullBlock = true;
            tpPicker.ShowHint = true;
            // Must run after InitializeComponent, because it overwrites text on components created
            // there.
            LoadUserInterfaceText();
        }

        /// <summary>
        /// Replaces the designer's literal texts with resource strings. Each action name passed to
        /// ChangeBehaviorDescription must equal the ActionName of a hint row added in
        /// InitializeComponent, or that row keeps its designer text.
        /// </summary>
        public void LoadUserInterfaceText() {
            rpExtractMethod.Description = DevExpress.Refactor.Core.UI.ExtractMethod.Description;
            rpExtractMethod.DisplayName = DevExpress.Refactor.Core.UI.ExtractMethod.Name;
            rpExtractFunction.Description = DevExpress.Refactor.Core.UI.ExtractFunction.Description;
            rpExtractFunction.DisplayName = DevExpress.Refactor.Core.UI.ExtractFunction.Name;
            rpVSExtractMethod.Image = SolriNex.Resources.VisualStudioIcon;
            // The VS provider reuses the Extract Method description and appends the Visual Studio
            // refactoring note after a space.
            rpVSExtractMethod.Description = DevExpress.Refactor.Core.UI.ExtractMethod.Description + " " + VisualStudioCSRefactoring.Description;
            keyHntExtractMethod.ChangeBehaviorDescription("Refactor Target Move Up", SharedText.MoveTargetPickerUp);
            keyHntExtractMethod.ChangeBehaviorDescription("Refactor Target Move Down", SharedText.MoveTargetPickerDown);
            keyHntExtractMethod.ChangeBehaviorDescription("Refactor Accept", DevExpress.Refactor.Core.UI.ExtractMethod.DeclareAtTarget);
            keyHntExtractMethod.ChangeBehaviorDescription("Refactor Cancel", SharedText.CancelThisRefactoring);
            keyHntExtractMethod.Key = ShortCutHint.Key;
            keyHntExtractMethod.Behavior = ShortCutHint.Behavior;
            keyHntExtractMethod.UndefinedText = ShortCutHint.UndefinedText;
            keyHntExtractMethod.OrText = ShortCutHint.OrText;
            keyHntExtractMethod.Title = DevExpress.Refactor.Core.UI.ExtractMethod.TargetingTitle;
            spExtractMethod.ExtensionName = DevExpress.Refactor.Core.UI.ExtractMethod.SmartPasteEntry;
        }

        #region Plug-In Events
        public override void InitializePlugIn() {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Wires each provider's events to this class. The VS provider shares
        /// rpExtractMethod_HidePreview, and no Cancelled handler is attached to it here. The target
        /// picker is modal, and its hint rows are named after the actions used in
        /// LoadUserInterfaceText.
        /// </summary>
        private void InitializeComponent() {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExtractMethodPlugIn));
            DevExpress.SolriNex.Core.InsertionPoint insertionPoint = new DevExpress.SolriNex.Core.InsertionPoint();
            DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow = new DevExpress.SolriNex.Core.ShortcutsHintRow();
            DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow2 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
            DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow3 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
            DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow4 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
            this.rpExtractMethod = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            this.spExtractMethod = new DevExpress.SolriNex.Extensions.SmartPasteExtension(this.components);
            this.tpPicker = new DevExpress.SolriNex.PlugInCore.BlockTargetPicker(this.components);
            this.keyHntExtractMethod = new DevExpress.SolriNex.Core.ShortcutsHint(this.components);
            this.fdBkExtractMethodCancelled = new DevExpress.SolriNex.Core.BigFeedback(this.components);
            this.rpExtractFunction = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            this.rpVSExtractMethod = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpExtractMethod)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spExtractMethod)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tpPicker)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpExtractFunction)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpVSExtractMethod)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpExtractMethod
            // 
            this.rpExtractMethod.ActionHintText = "";
            this.rpExtractMethod.AutoActivate = true;
            this.rpExtractMethod.AutoUndo = false;
            this.rpExtractMethod.Description = "$Creates a new method from the selected code block. The selection is replaced wit" +
    "h appropriate calling code to invoke the newly-declared method.";
            this.rpExtractMethod.Image = ((System.Drawing.Bitmap)(resources.GetObject("rpExtractMethod.Image")));
            this.rpExtractMethod.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
            this.rpExtractMethod.NeedsSelection = false;
            this.rpExtractMethod.ProviderName = "Extract Method";
            this.rpExtractMethod.Register = true;
            this.rpExtractMethod.SupportsAsyncMode = false;
            this.rpExtractMethod.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpExtractMethod_LanguageSupported);
            this.rpExtractMethod.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpExtractMethod_Execute);
            this.rpExtractMethod.Cancelled += new DevExpress.Refactor.Core.RefactoringCancelledEventHandler(this.rpExtractMethod_Cancel);
            this.rpExtractMethod.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpExtractMethod_HidePreview);
            this.rpExtractMethod.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpExtractMethod_CheckAvailability);
            this.rpExtractMethod.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpExtractMethod_PreparePreview);
            // 
            // spExtractMethod
            // 
            this.spExtractMethod.Description = "";
            this.spExtractMethod.ExtensionName = "$Extract Method Refactoring";
            this.spExtractMethod.Register = true;
            this.spExtractMethod.GetSmartPasteSuggestions += new DevExpress.SolriNex.Extensions.GetSmartPasteSuggestionsHandler(this.spExtractMethod_GetSmartPasteSuggestions);
            // 
            // tpPicker
            // 
            this.tpPicker.AcceptOnAlphaChar = true;
            this.tpPicker.BigHint = null;
            this.tpPicker.Code = null;
            this.tpPicker.ConstraintRange = DevExpress.SolriNex.StructuralParser.SourceRange.Empty;
            insertionPoint.ArrowFillColor = System.Drawing.Color.Red;
            insertionPoint.ArrowFillOpacity = ((byte)(30));
            insertionPoint.ArrowLineColor = System.Drawing.Color.Red;
            insertionPoint.LineColor = System.Drawing.Color.Red;
            insertionPoint.LineOpacity = ((byte)(200));
            this.tpPicker.InsertionPoint = insertionPoint;
            this.tpPicker.IsModalMode = true;
            this.tpPicker.IterationMode = DevExpress.SolriNex.PlugInCore.IterationMode.None;
            this.tpPicker.ShortcutsHint = this.keyHntExtractMethod;
            this.tpPicker.ShowHint = true;
            this.tpPicker.Canceled += new System.EventHandler(this.tpPicker_Canceled);
            this.tpPicker.TargetSelected += new DevExpress.SolriNex.PlugInCore.TargetSelectedEventHandler(this.tpPicker_TargetSelected);
            // 
            // keyHntExtractMethod
            // 
            this.keyHntExtractMethod.AnimationSpeed = DevExpress.SolriNex.Core.AnimationSpeed.Fast;
            this.keyHntExtractMethod.Behavior = "Behavior";
            this.keyHntExtractMethod.FeatureDetail = null;
            this.keyHntExtractMethod.Key = "Key";
            shortcutsHintRow.ActionName = "Refactor Target Move Up";
            shortcutsHintRow.Behavior = "$Move the target picker <b>up</b>.";
            shortcutsHintRow.Icon = DevExpress.SolriNex.Core.BehaviorIcon.None;
            shortcutsHintRow.RowName = "";
            shortcutsHintRow.RowStyle = DevExpress.SolriNex.Core.RowStyle.Normal;
            shortcutsHintRow2.ActionName = "Refactor Target Move Down";
            shortcutsHintRow2.Behavior = "$Move the target picker <b>down</b>.";
            shortcutsHintRow2.Icon = DevExpress.SolriNex.Core.BehaviorIcon.None;
            shortcutsHintRow2.RowName = "";
            shortcutsHintRow2.RowStyle = DevExpress.SolriNex.Core.RowStyle.Or;
            shortcutsHintRow3.ActionName = "Refactor Accept";
            shortcutsHintRow3.Behavior = "$<b>Declare the new method</b> at the target location.";
            shortcutsHintRow3.Icon = DevExpress.SolriNex.Core.BehaviorIcon.Enter;
            shortcutsHintRow3.RowName = "";
            shortcutsHintRow3.RowStyle = DevExpress.SolriNex.Core.RowStyle.Normal;
            shortcutsHintRow4.ActionName = "Refactor Cancel";
            shortcutsHintRow4.Behavior = "$<b>Cancel</b> this refactoring.";
            shortcutsHintRow4.Icon = DevExpress.SolriNex.Core.BehaviorIcon.Esc;
            shortcutsHintRow4.RowName = "";
            shortcutsHintRow4.RowStyle = DevExpress.SolriNex.Core.RowStyle.Description;
            this.keyHntExtractMethod.Shortcuts.Add(shortcutsHintRow);
            this.keyHntExtractMethod.Shortcuts.Add(shortcutsHintRow2);
            this.keyHntExtractMethod.Shortcuts.Add(shortcutsHintRow3);
            this.keyHntExtractMethod.Shortcuts.Add(shortcutsHintRow4);
            this.keyHntExtractMethod.Title = "$Extract Method -- Targeting";
            this.keyHntExtractMethod.UserGuidePage = null;
            // 
            // fdBkExtractMethodCancelled
            // 
            this.fdBkExtractMethodCancelled.Text = "$Extract Method\r\nCanceled";
            // 
            // rpExtractFunction
            // 
            this.rpExtractFunction.ActionHintText = "";
            this.rpExtractFunction.AutoActivate = true;
            this.rpExtractFunction.AutoUndo = false;
            this.rpExtractFunction.Description = "$Creates a new function within the enclosing namespace (or outside) from the sele" +
    "cted code block. The selection is replaced with appropriate calling code to invo" +
    "ke the newly-declared function.";
            this.rpExtractFunction.Image = ((System.Drawing.Bitmap)(resources.GetObject("rpExtractFunction.Image")));
            this.rpExtractFunction.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
            this.rpExtractFunction.NeedsSelection = false;
            this.rpExtractFunction.ProviderName = "Extract Function";
            this.rpExtractFunction.Register = true;
            this.rpExtractFunction.SupportsAsyncMode = false;
            this.rpExtractFunction.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpExtractFunction_LanguageSupported);
            this.rpExtractFunction.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpExtractFunction_Apply);
            this.rpExtractFunction.Cancelled += new DevExpress.Refactor.Core.RefactoringCancelledEventHandler(this.rpExtractFunction_Cancelled);
            this.rpExtractFunction.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpExtractFunction_HidePreview);
            this.rpExtractFunction.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpExtractFunction_CheckAvailability);
            this.rpExtractFunction.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpExtractFunction_PreparePreview);
            // 
            // rpVSExtractMethod
            // 
            this.rpVSExtractMethod.ActionHintText = "";
            this.rpVSExtractMethod.AutoActivate = true;
            this.rpVSExtractMethod.AutoUndo = false;
            this.rpVSExtractMethod.Description = "Creates a new method from the selected code block. The selection is replaced with" +
    " appropriate calling code to invoke the newly-declared method. This C# refactori" +
    "ng is part of Visual Studio.";
            this.rpVSExtractMethod.DisplayName = "Extract Method";
            this.rpVSExtractMethod.Image = ((System.Drawing.Bitmap)(resources.GetObject("rpVSExtractMethod.Image")));
            this.rpVSExtractMethod.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
            this.rpVSExtractMethod.NeedsSelection = false;
            this.rpVSExtractMethod.ProviderName = "Extract Method (VS)";
            this.rpVSExtractMethod.Register = true;
            this.rpVSExtractMethod.SupportsAsyncMode = false;
            this.rpVSExtractMethod.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpVSExtractMethod_LanguageSupported);
            this.rpVSExtractMethod.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpVSExtractMethod_Apply);
            this.rpVSExtractMethod.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpExtractMethod_HidePreview);
            this.rpVSExtractMethod.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpVSExtractMethod_CheckAvailability);
            this.rpVSExtractMethod.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpVSExtractMethod_PreparePreview);
            // 
            // ExtractMethodPlugIn
            // 
            this.ClipboardChanged += new DevExpress.SolriNex.Core.ClipboardChangedEventHandler(this.ExtractMethodRefactoringPlugIn_ClipboardChanged);
            this.OptionsChanged += new DevExpress.SolriNex.Core.OptionsChangedEventHandler(this.ExtractMethodRefactoringPlugIn_OptionsChanged);
            ((System.ComponentModel.ISupportInitialize)(this.rpExtractMethod)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spExtractMethod)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tpPicker)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpExtractFunction)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpVSExtractMethod)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion

        #region Parser Properties
        /// <summary>
        /// Loads options on first read. Later reads return the cached object until LoadOptions
        /// replaces it.
        /// </summary>
        private ExtractMethodOptions Options {
            get {
                if (_Options == null)
                    LoadOptions();
                return _Options;
            }
        }

        private bool IsWaitingForSmartPaste {
            get { return _IsWaitingForSmartPaste; }
        }
        #endregion

        /// <summary>
        /// Starts at the element under the caret and climbs parents. A node is skipped if the
        /// selection covers its whole range, or if it is not a Method, PropertyAccessor,
        /// DelegateDefinition or AnonymousMethodExpression. For example, with a statement selected
        /// inside method Foo, the climb passes the statement and its block and stops at Foo. If the
        /// selection covers an entire anonymous method, the climb continues past it to the
        /// enclosing method. Returns false when the climb runs off the tree.
        /// </summary>
        private bool InitializeTarget(SourceRange selection) {
            LanguageElement target = SolriNex.Source.CodeActive;
            while (true) {
                if (target == null)
                    return false;
                bool containsSelection = selection.Contains(target.Range) ||
                                        ((!(target is Method)) &&
                                         (!(target is PropertyAccessor)) &&
                                         (!(target is DelegateDefinition)) &&
                                         (!(target is AnonymousMethodExpression)));
                if (containsSelection)
                    target = target.Parent;
                else
                    break;
            }
            if (target == null)
                return false;
            _Target = target;
            return true;
        }

        /// <summary>
        /// Always reads fresh options; several callers call this before use so that changed
        /// settings take effect.
        /// </summary>
        private void LoadOptions() {
            _Options = OptExtractMethod.LoadOptions();
        }

        /// <summary>
        /// Clears only the per-run state; _SelectionRange and _Options are kept for the next check.
        /// </summary>
        private void CleanUp() {
            _Target = null;
            _EmInfo = null;
        }

        /// <summary>
        /// Reselects the range captured during the availability check; picker cancellation uses it
        /// to put the user's selection back.
        /// </summary>
        private void RestoreSelection() {
            TextView textView = SolriNex.TextViews.Active;
            textView.Selection.Set(_SelectionRange, true);
        }

        /// <summary>
        /// Converts ExtractMethodRefactoring.IsAvailable into Available or None; nothing in between
        /// is ever returned.
        /// </summary>
        private RefactoringAvailability GetAvailabilityForSelection(LanguageElement target, SourceRange range, string selectionText) {
            if (ExtractMethodRefactoring.IsAvailable(target, range, selectionText))
                return RefactoringAvailability.Available;

            return RefactoringAvailability.None;
        }

        /// <summary>
        /// Same conversion, with a root region and compiler directives passed through to the
        /// availability test.
        /// </summary>
        private RefactoringAvailability GetAvailabilityForSelection(LanguageElement target, SourceRange range, string selectionText, RegionDirective rootRegion, CompilerDirective rootDirectives) {
            if (ExtractMethodRefactoring.IsAvailable(target, range, selectionText, rootRegion, rootDirectives))
                return RefactoringAvailability.Available;

            return RefactoringAvailability.None;
        }

        /// <summary>
        /// Cancels the picker only while it is active. The constraint range and iteration mode are
        /// reset first so the next session starts unconstrained. Any exception is logged and not
        /// rethrown.
        /// </summary>
        private void StopRefactoring() {
            try {
                if (tpPicker != null) {
                    if (tpPicker.IsActive) {
                        tpPicker.ConstraintRange = DevExpress.SolriNex.StructuralParser.SourceRange.Empty;
                        tpPicker.IterationMode = DevExpress.SolriNex.PlugInCore.IterationMode.None;
                        tpPicker.Cancel();
                    }
                }
            }
            catch (Exception ex) {
                Log.SendException(ex);
            }
        }

        /// <summary>
        /// Does nothing unless both a target and analysis exist. Otherwise it logs the target and
        /// its range, then edits the active document using the logical form of the stored
        /// selection.
        /// </summary>
        private void Refactor(TargetPickerLocation location, ExtractionType type) {
            if (_Target == null || _EmInfo == null)
                return;
            Log.SendMsg("Target:{0}", _Target.Name);
            Log.SendMsg("Target Range:[{0},{1},{2},{3}]", _Target.StartLine, _Target.StartOffset, _Target.EndLine, _Target.EndOffset);
            TextDocument document = SolriNex.Documents.ActiveTextDocument;
            SourceRange selectionRange = _SelectionRange.LogicalRange;
            Refactor(document, selectionRange, _EmInfo, location, type);
        }

        /// <summary>
        /// Runs the edit inside a multi-file compound action so that it undoes as one step. The
        /// finally closes the action and clears per-run state even if Refactor throws; such an
        /// exception is logged, not propagated. Log.Enter and Log.Exit stay paired through the
        /// outer finally.
        /// </summary>
        private void ApplyRefactoring(TargetPickerLocation location, ExtractionType type) {
            Log.Enter("Extract Method Refactoring");
            try {
                try {
                    ICompoundAction action = SolriNex.TextBuffers.NewMultiFileCompoundAction(ExtractMethod.Name, true);
                    try {
                        Refactor(location, type);
                    }
                    finally {
                        action.Close();
                        CleanUp();
                    }
                }
                catch (Exception ex) {
                    Log.SendException("Extract Method refactoring has failed!", ex);
                }
            } finally {
                Log.Exit();
            }
        }

        /// <summary>
        /// Activates the provider and resolves the target again from the event's selection. It then
        /// picks where the new code may go and starts the target picker. ASP code outside a script
        /// block skips the picker and is inserted directly. If anything throws, the exception is
        /// logged and the provider is deactivated.
        /// </summary>
        private void ExecuteRefactoring(RefactoringProvider provider, ApplyRefactoringEventArgs ea, ExtractionType type) {
            try {
                provider.Activate();
                if (InitializeTarget(ea.SelectionRange)) {
                    LoadOptions();
                    string callingSideString = _EmInfo.CallingSideBuilder.ToString();
                    LanguageElement insertionTarget = _Target;
                    // Code extracted from an accessor is placed relative to its property, and code
                    // from an anonymous method relative to the method that contains it.
                    if (insertionTarget is Accessor)
                        insertionTarget = insertionTarget.Parent;
                    else if (insertionTarget is AnonymousMethodExpression)
                        insertionTarget = insertionTarget.GetParentMethod();
                    // For a function, climb to the outermost type. For example, from a method of
                    // Inner nested in Outer, the loop visits Inner and then Outer, and stops when
                    // Outer has no parent type.
                    if (type == ExtractionType.Function) {
                        LanguageElement typeDeclaration = insertionTarget.GetParentTypeDeclaration();
                        while (typeDeclaration != null) {
                            insertionTarget = typeDeclaration;
                            typeDeclaration = insertionTarget.GetParentTypeDeclaration();
                        }
                    }

                    // In an ASP file outside any HtmlScript block, code is inserted without
                    // letting the user pick a location.
                    if (NeedToAddScript(_Target)) {
                        InsertAspScriptCode(type);
                        return;
                    }
                    
                    var option = SourceUtils.GetInsertCodeOption(Options.InsertCode);
                    InsertCode insertCode = option;
                        

                    // Limits where the picker may drop a function, based on the outermost type and
                    // the selection.
                    if (type == ExtractionType.Function)
                        SourceUtils.SetConstraintRange(this.tpPicker, insertionTarget, _SelectionRange);
                    _ViewPosition = ea.TextView.GetPosition();

                    // The extraction type is passed as picker state and comes back as ea.State in
                    // tpPicker_TargetSelected.
                    tpPicker.Start(ea.TextView, insertionTarget, insertCode, type);
                   
                }
            }
            catch (Exception ex) {
                Log.SendException(ex);
                provider.Deactivate();
            }
            finally {
                // Clears the constraint whatever happened, so it does not carry over to a later
                // picker session.
                tpPicker.ConstraintRange = SourceRange.Empty;
            }
        }

        /// <summary>
        /// True only for a node in an ASP file that has no HtmlScript ancestor; a null node or file
        /// gives false.
        /// </summary>
        private bool NeedToAddScript(LanguageElement node) {
            if (node == null || node.FileNode == null)
                return false;

            SourceFile sourceFile = node.FileNode;
            return ((sourceFile != null) && (sourceFile.IsAspFile && node.GetParent(LanguageElementType.HtmlScript) == null));
        }
        
        /// <summary>
        /// Places the extraction at a location built with default picker options around the active
        /// element, which is lifted out of an HtmlElement to its parent. It stores that insertion
        /// point and calls Refactor in script mode. This is wrapped in a compound action, and state
        /// is cleared in finally as ApplyRefactoring does.
        /// </summary>
        private void InsertAspScriptCode(ExtractionType type) {
            Log.Enter("Extract Method Refactoring");
            try {
                ICompoundAction action = SolriNex.TextBuffers.NewMultiFileCompoundAction(ExtractMethod.Name, true);
                try {
                    TextDocument document = SolriNex.Documents.ActiveTextDocument;
                    LanguageElement target = SolriNex.Source.Active;
                    if (target is HtmlElement)
                        target = target.Parent;

                    TargetPickerOptions topts = new TargetPickerOptions();
                    TargetPickerLocation loc = new TargetPickerLocation(target, topts);
                    EditPoint endOfNode = loc.DropTargetEditPoint(document);
                    SolriNex.Refactoring.StoreInsertionPoint(endOfNode);
                    Refactor(document, _SelectionRange, _EmInfo, loc, type, true);
                }
                finally {
                    action.Close();
                    CleanUp();
                }
            }
            catch (Exception ex) {
                Log.SendException("Extract Method refactoring has failed!", ex);
            }
            finally {
                Log.Exit();
            }
        }

        /// <summary>
        /// Paints a box behind a source range and then draws the range's text over it again,
        /// because the fill covers the text drawn by the editor.
        /// </summary>
        private void HighlightRange(EditorPaintEventArgs ea, SourceRange range, Color textColor, Color backColor, Color outlineColor) {
            string s = ea.TextDocument.GetText(range);
            SourcePoint point = range.Start;
            Rectangle rect = ea.TextView.GetRectangleFromRange(range);

            Brush brush = new SolidBrush(backColor);
            ea.Graphics.FillRectangle(brush, rect);
            brush.Dispose();

            Pen outlinePen = new Pen(outlineColor);
            // Shrinking by one pixel keeps the outline's right and bottom edges inside the filled
            // area, since DrawRectangle draws one pixel beyond the width and height.
            rect.Width -= 1;
            rect.Height -= 1;
            ea.Graphics.DrawRectangle(outlinePen, rect);
            outlinePen.Dispose();

            ea.TextView.OverlayText(s, point.Line, point.Offset, textColor);
        }

        private ParamPreviewInfoCollection CreateParamPreviewInfoCollection(ExtractMethodInfo info) {
            return ExtractionPreview.CreateParamPreviewInfoCollection(info);
        }

        private void CreateCodePreviewWindow(PrepareRefactoringPreviewEventArgs ea, string callingSideCode) {
            _CodePreviewWindow = ExtractionPreview.CreateCodePreviewWindow(ea, callingSideCode, _SelectionRange);
        }

        private ExtractMethodArrowCollection GetPreviewArrows(PrepareRefactoringPreviewEventArgs ea, ExtractMethodInfo info) {
            return ExtractionPreview.GetPreviewArrows(ea, info);
        }

        /// <summary>
        /// Builds the analysis if the availability check did not, for example when the target was
        /// too large to analyse there. The calling-side window appears only when showMethodCall is
        /// true; the VS provider passes false. Editor handlers are hooked only if at least one
        /// arrow exists, and each is hooked at most once.
        /// </summary>
        private void PreparePreview(PrepareRefactoringPreviewEventArgs ea, bool showMethodCall) {
            if (_EmInfo == null) {
                ExtractMethodRefactoring emRefactoring = new ExtractMethodRefactoring(_Options, _Target, _SelectionRange, false);
                _EmInfo = emRefactoring.BuildExtractMethodInfo();
            }
            if (showMethodCall) {
                string callingSideString = _EmInfo.GetCallingSideString();
                CreateCodePreviewWindow(ea, callingSideString);
            }

            _ExtractMethodArrows = new ExtractMethodArrowCollection();
            _ExtractMethodArrows = GetPreviewArrows(ea, _EmInfo);
            if (_ExtractMethodArrows.Count > 0) {
                // Invalidating asks the editor to repaint where the new arrows lie, so the paint
                // handler draws them.
                _ExtractMethodArrows.Invalidate();
                if (!_HandlingForegroundPaintEvent) {
                    _HandlingForegroundPaintEvent = true;
                    this.EditorPaintForeground += new DevExpress.SolriNex.Core.EditorPaintEventHandler(ExtractMethodPlugIn_EditorPaintForeground);
                }
                if (!_HandlingMouseEvents) {
                    _HandlingMouseEvents = true;
                    this.EditorMouseMove += new DevExpress.SolriNex.Core.EditorMouseEventHandler(ExtractMethodPlugIn_EditorMouseMove);
                    this.EditorSetCursor += new EditorSetCursorEventHandler(ExtractMethodPlugIn_EditorSetCursor);
                }
            }
        }

        /// <summary>
        /// Undoes everything PreparePreview set up. Removing a handler through a new delegate works
        /// because delegates compare equal when they share target and method.
        /// </summary>
        private void HidePreview() {
            if (_CodePreviewWindow != null) {
                _CodePreviewWindow.HidePreview();
                _CodePreviewWindow = null;
            }
            if (_HandlingMouseEvents) {
                _HandlingMouseEvents = false;
                this.EditorMouseMove -= new EditorMouseEventHandler(ExtractMethodPlugIn_EditorMouseMove);
                this.EditorSetCursor -= new EditorSetCursorEventHandler(ExtractMethodPlugIn_EditorSetCursor);
            }
            if (_HandlingForegroundPaintEvent) {
                _HandlingForegroundPaintEvent = false;
                this.EditorPaintForeground -= new DevExpress.SolriNex.Core.EditorPaintEventHandler(ExtractMethodPlugIn_EditorPaintForeground);
            }
            if (_ExtractMethodArrows != null) {
                // Invalidating before Clear makes the editor repaint the area where arrows were
                // drawn, so they disappear from view.
                _ExtractMethodArrows.Invalidate();
                _ExtractMethodArrows.Clear();
                _ExtractMethodArrows = null;
            }
        }

        /// <summary>
        /// Returns false when no analysis exists; otherwise it checks the parameters of the
        /// extracted method.
        /// </summary>
        private bool HasPinPtrPointers(ExtractMethodInfo info) {
            if (info == null)
                return false;
            return ParametersHelper.HasPinPtrPointers((MemberWithParameters)(info.ExtractedMethod));
        }

        /// <summary>
        /// True only when the selection partly overlaps an ASP code nugget around the element. A
        /// selection lying wholly inside the first matching nugget returns false immediately. A
        /// selection that starts inside a nugget and ends outside it returns true.
        /// </summary>
        private bool IntersectsWithAspNuggets(LanguageElement element, SourceRange range) {
            if (!(element is AspCodeEmbedding))
                return false;
            LanguageElement parent = element.Parent;
            if (parent == null)
                return false;
            LanguageElement[] elementsAffected = SourceModelUtils.GetNodesAffectedByRange(parent, range);
            int count = elementsAffected.Length;
            for (int i = 0; i < count; i++) {
                if (elementsAffected[i] is AspCodeEmbedding) {
                    AspCodeEmbedding aspNugget = (AspCodeEmbedding)elementsAffected[i];
                    if (aspNugget.Contains(range))
                        return false;
                    if (aspNugget.Contains(range.Start) || aspNugget.Contains(range.End))
                        return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Method extraction needs the parent to sit inside a type declaration, to carry a name
        /// qualifier, or to lie in an ASP file. Function extraction accepts any non-null parent.
        /// </summary>
        private bool CheckParentForExtractionType(LanguageElement parent, ExtractionType type) {
            if (parent == null)
                return false;

            switch (type) {
                case ExtractionType.Method:
                    LanguageElement typeDecl = parent.GetParentTypeDeclaration();
                    if (typeDecl != null)
                        return true;
                    Method parentMethod = parent as Method;
                    if (parentMethod != null && (parentMethod.NameQualifier != null))
                        return true;
                    SourceFile sourceFile = parent.FileNode;
                    if (sourceFile != null && sourceFile.IsAspFile)
                        return true;
                    return false;
                case ExtractionType.Function:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Runs ordered checks and returns None at the first failure. Along the way it sets
        /// _SelectionRange, _Target and _Options and may rebuild _EmInfo, so a successful check
        /// leaves state ready for preview and apply.
        /// </summary>
        private RefactoringAvailability CheckExtractionAvailability(CheckAvailabilityEventArgs e, ExtractionType type) {
            RefactoringAvailability result = RefactoringAvailability.None;
            LanguageElement target = e.CodeActive;
            if (target == null)
                return result;
            LanguageElement parentMethod = target.GetParentMethodOrAccessor();
            TextView textView = e.TextView;
            TextViewSelection selection = textView.Selection;
            // Check conditions
            if ((parentMethod == null) || (textView == null) || (!selection.Exists))
                return result;
            if ((parentMethod is Method) && (parentMethod.Name == STR_InitializeComponent)) // Don't extract from component designer generated code
                return result;

            if (!CheckParentForExtractionType(parentMethod, type))
                return result;

            // Stored before the target check, so it is updated even when availability then fails.
            _SelectionRange = selection.LogicalRange;
            // Check selection
            string selectionText = selection.Text;
            if (!InitializeTarget(e.SelectionRange))
                return result;
            LoadOptions();
            ExtractMethodOptions options = this.Options;
            LanguageElement target1 = _Target;
            SourceRange range = _SelectionRange;

            // A selection that cuts across an ASP nugget boundary cannot be extracted.
            if (IntersectsWithAspNuggets(e.Element, _SelectionRange))
                return RefactoringAvailability.None;
            // Availability is judged against the enclosing method or accessor, not _Target.
            RefactoringAvailability selectionResult = GetAvailabilityForSelection(parentMethod, _SelectionRange, selectionText);
            if (selectionResult == RefactoringAvailability.None)
                return RefactoringAvailability.None;

            // A free function has no access to the containing type, so selections that reference
            // type members, this or base are rejected.
            if (type == ExtractionType.Function) {
                if (!CheckTypeMemberReferences(parentMethod as AccessSpecifiedElement, _SelectionRange))
                    return RefactoringAvailability.None;
                if (!CheckThisBaseReferences(parentMethod as AccessSpecifiedElement, _SelectionRange))
                    return RefactoringAvailability.None;
            }
            // Drops the cached analysis when it was built for a different target or selection.
            if (_EmInfo != null)
                if ((_EmInfo.Target != _Target) || (_EmInfo.SelectionRange != _SelectionRange))
                    _EmInfo = null;
            // Targets of 1000 lines or more are not analysed here. The check still returns
            // Available, and PreparePreview builds the analysis later.
            if (_EmInfo == null)
                if (_Target.Range.LineCount < 1000) {
                    ExtractMethodRefactoring extractMethodRefactoring = new ExtractMethodRefactoring(options, target1, range, false);
                    _EmInfo = extractMethodRefactoring.BuildExtractMethodInfo();
                }

            // Without an analysis, the pin_ptr and anonymous-type checks are skipped.
            if (_EmInfo != null) {
                if (HasPinPtrPointers(_EmInfo))
                    return RefactoringAvailability.None;

                if (SolriNex.Source.ContainsAnonymousType(_EmInfo.ExtractedMethod))
                    return RefactoringAvailability.None;
            }
            return RefactoringAvailability.Available;
        }

        /// <summary>
        /// Returns false if any reference to a member of the containing type falls inside the
        /// range. A missing scope, type or member list gives true. For a method declared outside
        /// any type, the type comes from its resolved prototype.
        /// </summary>
        private bool CheckTypeMemberReferences(AccessSpecifiedElement scope, SourceRange range) {
            if (scope == null)
                return true;
            
            ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
            ITypeElement type = scope.GetParentTypeDeclaration() as ITypeElement;
            if (type == null && scope is IMethodElement) {
                IMethodPrototypeElement prototype = resolver.FindPrototype((IMethodElement)scope);
                if (prototype == null)
                    return true;
                type = prototype.ParentType;
            }

            if (type == null)
                return true;

            IMemberElementCollection containingTypeMembers = type.Members;
            if (containingTypeMembers == null || containingTypeMembers.Count == 0)
                return true;

            ReferenceSearcher searcher = new ReferenceSearcher(resolver);
            foreach (IMemberElement member in containingTypeMembers) {
                IElementCollection references = searcher.FindLiteReferences(scope, member);
                if (references != null && references.Count > 0) {
                    foreach (IElement elem in references) {
                        // Only the first name range of each reference is tested against the
                        // selection.
                        SourceRange referenceRange = (SourceRange)elem.NameRanges[0];
                        if (range.Contains(referenceRange))
                            return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Method extraction accepts four language IDs; Function extraction accepts only C/C++ and
        /// JavaScript; any other type gives false.
        /// </summary>
        private bool CheckLanguageID(string languageID, ExtractionType type) {
            switch (type) {
                case ExtractionType.Method :
                    return ((languageID == "CSharp") || (languageID == "Basic") || (languageID == "C/C++") || (languageID == "JavaScript"));
                case ExtractionType.Function :
                    return (languageID == "C/C++" || languageID == "JavaScript");
                default:
                    return false;
            }
        }

        /// <summary>
        /// Converts the caret position into a new edit point on the active document and records it
        /// as the place where the suggested code will go.
        /// </summary>
        private void StoreSmartPasteInsertionPoint() {
            EditPoint insertionEditPoint = SolriNex.Caret.Active;
            SourcePoint insertionSourcePoint = new SourcePoint(insertionEditPoint.Line, insertionEditPoint.LineCharOffset);
            EditPoint insertionPoint = SolriNex.Documents.ActiveTextDocument.CreateEditPoint(insertionSourcePoint);
            SolriNex.Refactoring.StoreInsertionPoint(insertionPoint);
        }

        private static void AddPrototype(Method target, string methodPrototype) {
            SolriNex.Source.AddPrototype(target, methodPrototype);
        }

        /// <summary>
        /// Opens a parent undo unit and commits it at once; if opening returns null, nothing is
        /// committed.
        /// </summary>
        private static void PrepareLinkedUndo() {
            ParentUndoUnit unit = SolriNex.UndoStack.OpenParentUnit("FirstUnit");
            if (unit != null)
                SolriNex.UndoStack.CommitParentUnit(unit);
        }

        /// <summary>
        /// Records the three const flags and then clears them on the method itself; the caller must
        /// pass the result to RestoreModifiers.
        /// </summary>
        private static MethodModififiers ClearModifiers(Method method) {
            MethodModififiers modifiers = new MethodModififiers();
            modifiers.IsConst = method.IsConst;
            modifiers.IsConstVolatile = method.IsConstVolatile;
            modifiers.IsMemberFunctionConst = method.IsMemberFunctionConst;

            method.IsConst = false;
            method.IsConstVolatile = false;
            method.IsMemberFunctionConst = false;

            return modifiers;
        }

        private static void RestoreModifiers(Method method, MethodModififiers modifiers) {
            method.IsConst = modifiers.IsConst;
            method.IsConstVolatile = modifiers.IsConstVolatile;
            method.IsMemberFunctionConst = modifiers.IsMemberFunctionConst;
        }

        /// <summary>
        /// Non-script form of the edit.
        /// </summary>
        public static void Refactor(TextDocument document, SourceRange range, ExtractMethodInfo emInfo, TargetPickerLocation location, ExtractionType type) {
            Refactor(document, range, emInfo, location, type, false);
        }

        /// <summary>
        /// Builds the expansion and prototype text before touching the document. It then binds the
        /// selection to the code, deletes it and inserts the expansion, inside a source update and
        /// a linked-identifier group. For Function extraction, the const flags and name qualifier
        /// are removed from the extracted method first, so the generated text omits them. The
        /// finally restores both, so emInfo ends unchanged even if the edit fails.
        /// </summary>
        public static void Refactor(TextDocument document, SourceRange range, ExtractMethodInfo emInfo, TargetPickerLocation location, ExtractionType type, bool isScript) {
            SourceRange cleanRange = range.LogicalRange;
            MethodModififiers modifiers = null;
            Expression qualifier = emInfo.ExtractedMethod.NameQualifier;
            if (type == ExtractionType.Function) {
                modifiers = ClearModifiers(emInfo.ExtractedMethod);
                emInfo.ExtractedMethod.NameQualifier = null;
            }

            string expansionText = EmExpansionBuilder.BuildExpansion(location, cleanRange, emInfo, isScript);
            string prototypeCode = EmExpansionBuilder.BuildPrototype(emInfo);
            TextView textView = document.ActiveView;
            // Binding lets the range follow document edits until RemoveAllBindings releases it in
            // finally.
            cleanRange.BindToCode(document);
            SolriNex.Source.BeginUpdate();
            IMultiLidContainerGroup lidGroup = SolriNex.LinkedIdentifiers.OpenMultiLidContainerGroup();
            try {
                PrepareLinkedUndo();
                // A prototype is added only for Method extraction from a target with a name
                // qualifier.
                if (emInfo.Target is AccessSpecifiedElement) {
                    AccessSpecifiedElement accessSpecifiedTarget = (AccessSpecifiedElement)emInfo.Target;
                    if ((accessSpecifiedTarget.NameQualifier != null) && (type == ExtractionType.Method))
                        AddPrototype(emInfo.Target as Method, prototypeCode);
                }
                textView.Selection.Set(cleanRange);
                document.DeleteText(cleanRange);
                SolriNex.TextExpansions.Insert(expansionText);
            }
            finally {
                if (modifiers != null)
                    RestoreModifiers(emInfo.ExtractedMethod, modifiers);
                emInfo.ExtractedMethod.NameQualifier = qualifier;
                cleanRange.RemoveAllBindings();
                SolriNex.Source.EndUpdate();
                lidGroup.Close();
                SolriNex.LinkedIdentifiers.Invalidate(document);
            }
        }

        /// <summary>
        /// Each provider handler forwards to the shared logic with its own extraction type.
        /// </summary>
        private void rpExtractMethod_CheckAvailability(object sender, CheckAvailabilityEventArgs e) {
            e.Availability = CheckExtractionAvailability(e, ExtractionType.Method);
        }

        private void rpExtractMethod_LanguageSupported(LanguageSupportedEventArgs ea) {
            // Both the local language list and the product's language registration must accept the
            // language.
            ea.Handled = CheckLanguageID(ea.LanguageID, ExtractionType.Method) && ProductManager.IsLanguageSupported(this.rpExtractMethod.ProviderName, ea.LanguageID);
        }

        private void rpExtractMethod_Execute(object sender, ApplyRefactoringEventArgs ea) {
            ExecuteRefactoring(rpExtractMethod, ea, ExtractionType.Method);
        }
        private void rpExtractMethod_Cancel(object sender, RefactoringCancelledEventArgs e) {
            StopRefactoring();
        }
        private void rpExtractMethod_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea) {
            PreparePreview(ea, true);
        }

        private void rpExtractMethod_HidePreview(object sender, HideRefactoringPreviewEventArgs ea) {
            HidePreview();
        }

        private void rpExtractFunction_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
            ea.Availability = CheckExtractionAvailability(ea, ExtractionType.Function);
        }

        private void rpExtractFunction_LanguageSupported(LanguageSupportedEventArgs ea) {
            // Only the local language list decides for Extract Function.
            ea.Handled = CheckLanguageID(ea.LanguageID, ExtractionType.Function);
        }

        private void rpExtractFunction_Apply(object sender, ApplyRefactoringEventArgs ea) {
            ExecuteRefactoring(rpExtractFunction, ea, ExtractionType.Function);
        }
        private void rpExtractFunction_Cancelled(object sender, RefactoringCancelledEventArgs ea) {
            StopRefactoring();
        }
        private void rpExtractFunction_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea) {
            PreparePreview(ea, true);
        }

        private void rpExtractFunction_HidePreview(object sender, HideRefactoringPreviewEventArgs ea) {
            HidePreview();
        }

        /// <summary>
        /// Restores the view scroll, applies the edit at the chosen location, and then deactivates
        /// the provider that matches the picker's state, even if the edit failed.
        /// </summary>
        private void tpPicker_TargetSelected(object sender, TargetSelectedEventArgs ea) {
            ExtractionType type = (ExtractionType)ea.State;
            try {
                if (_ViewPosition != null)
                    _ViewPosition.Restore();
                ApplyRefactoring(ea.Location, type);
            }
            finally {
                if (type == ExtractionType.Method)
                    rpExtractMethod.Deactivate();
                else
                    rpExtractFunction.Deactivate();
            }
        }

        /// <summary>
        /// Puts the selection back and clears state. It then deactivates whichever of the two
        /// providers is active, and leaves any other provider alone.
        /// </summary>
        private void tpPicker_Canceled(object sender, EventArgs e) {
            try {
                RestoreSelection();
                CleanUp();
            }
            finally {
                if (SolriNex.Refactoring.Active == rpExtractMethod)
                    rpExtractMethod.Deactivate();
                else if (SolriNex.Refactoring.Active == rpExtractFunction)
                    this.rpExtractFunction.Deactivate();
            }
        }

        /// <summary>
        /// Offers the suggestion only when the option is enabled, a copy armed the flag, the editor
        /// has focus and the caret sits on an empty line. The finally disarms the flag, so each
        /// copy yields at most one attempt.
        /// </summary>
        private void spExtractMethod_GetSmartPasteSuggestions(object aSender, GetSmartPasteSuggestionsEventArgs ea) {
            if (!Options.SmartPasteIsEnabled)
                return;
            try {
                if (!IsWaitingForSmartPaste || SolriNex.Clipboard.LastEntry == null)
                    return;
                if (!SolriNex.Editor.HasFocus)
                    return;
                if (SolriNex.Context.Satisfied(STR_OnEmptyLine) != ContextResult.Yes)
                    return;
                _IsWaitingForSmartPaste = false;
                LoadOptions();
                string smartPasteSuggestion = ExtractMethodRefactoring.GetSmartPasteSuggestion(Options);
                // An empty suggestion means nothing is offered and no insertion point is stored.
                if (smartPasteSuggestion != string.Empty) {
                    StoreSmartPasteInsertionPoint();
                    ea.AddSuggestion(smartPasteSuggestion, true, ExtractMethod.SmartPasteHint, SolriNex.Options.GetFullName(typeof(OptExtractMethod)));
                }
            }
            catch (Exception ex) {
                Log.SendException("Exception has been raised when creating Extract Method smart paste.", ex);
            }
            finally {
                _IsWaitingForSmartPaste = false;
            }
        }

        /// <summary>
        /// Only copies made inside the IDE, with the caret in a method or accessor, arm smart
        /// paste; cuts and outside copies are ignored.
        /// </summary>
        private void ExtractMethodRefactoringPlugIn_ClipboardChanged(ClipboardChangedEventArgs ea) {
            ClipboardEntry clipboardEntry = ea.Details;
            if (clipboardEntry == null)
                return;
            if ((clipboardEntry.FromIDE) && (clipboardEntry.Operation == ClipboardOperation.Copy)) {
                LanguageElement target = SolriNex.Source.CodeActive;
                if (target == null)
                    return;
                target = target.GetParentMethodOrAccessor();
                if (target != null)
                    _IsWaitingForSmartPaste = true;
            }
        }

        private void ExtractMethodRefactoringPlugIn_OptionsChanged(OptionsChangedEventArgs ea) {
            LoadOptions();
        }

        /// <summary>
        /// Draws underlines, shadows and arrows for all entries. It then walks the arrows in
        /// reverse, and for each highlighted one boxes both its start and end ranges in colours
        /// blended from the arrow's colour toward white, then paints that arrow again on top.
        /// </summary>
        private void ExtractMethodPlugIn_EditorPaintForeground(EditorPaintEventArgs ea) {
            if (_ExtractMethodArrows == null || _ExtractMethodArrows.Count <= 0)
                return;
            ea.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            _ExtractMethodArrows.PaintUnderlines(ea.Graphics);
            _ExtractMethodArrows.PaintShadows(ea.Graphics);
            _ExtractMethodArrows.PaintArrows(ea.Graphics);
            Color contrastColor = Color.Black;
            for (int i = _ExtractMethodArrows.Count - 1; i >= 0; i--) {
                ExtractMethodArrow arrow = _ExtractMethodArrows[i];
                RangeArrow visual = arrow.RangeArrow;
                if (visual.Highlight) {
                    Color arrowPartsCenter = SolriNex.Color.Blend(visual.Color, Color.White, 22);
                    Color arrowPartsInterior = SolriNex.Color.Blend(visual.Color, Color.White, 80);
                    HighlightRange(ea, visual.StartRange, contrastColor, arrowPartsCenter, arrowPartsInterior);
                    HighlightRange(ea, visual.EndRange, contrastColor, arrowPartsCenter, arrowPartsInterior);
                    visual.Paint(ea.Graphics);
                }
            }
        }

        private void ExtractMethodPlugIn_EditorMouseMove(EditorMouseEventArgs ea) {
            if (_ExtractMethodArrows == null || _ExtractMethodArrows.Count <= 0)
                return;
            Point p = new Point(ea.X, ea.Y);
        }
        /// <summary>
        /// Cursor choice over arrows is delegated to the preview helper, which receives the current
        /// arrows and may receive null.
        /// </summary>
        private void ExtractMethodPlugIn_EditorSetCursor(EditorSetCursorEventArgs ea) {
            ExtractionPreview.SetCursor(ea, _ExtractMethodArrows);
        }
        /// <summary>
        /// When Visual Studio's refactoring is unavailable, Availability is left as it arrived.
        /// Otherwise the Extract Method checks decide.
        /// </summary>
        private void rpVSExtractMethod_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
            VSRefactorExtractMethod vsRefactoring = new VSRefactorExtractMethod();
            if (!vsRefactoring.IsAvailable())
                return;
            ea.Availability = CheckExtractionAvailability(ea, ExtractionType.Method);
        }
        /// <summary>
        /// Execution is handed entirely to Visual Studio; no target picker or local analysis is
        /// used.
        /// </summary>
        private void rpVSExtractMethod_Apply(object sender, ApplyContentEventArgs ea) {
            VSRefactorExtractMethod vsRefactoring = new VSRefactorExtractMethod();
            vsRefactoring.Execute();
        }
        private void rpVSExtractMethod_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
            PreparePreview(ea, false);
        }

        /// <summary>
        /// Only the product's language registration decides for the VS provider.
        /// </summary>
        private void rpVSExtractMethod_LanguageSupported(LanguageSupportedEventArgs ea) {
            ea.Handled = ProductManager.IsLanguageSupported(this.rpVSExtractMethod.ProviderName, ea.LanguageID);
        }
    }
}
