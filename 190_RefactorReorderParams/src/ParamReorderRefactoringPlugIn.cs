/*
 * Hosts two refactoring providers for reordering method parameters. The first runs an in-editor
 * session, and the second hands the work to the Visual Studio C# reorder command. Availability for
 * both comes from the caret position, the method's parameters and whether the solution has been
 * parsed. A session begins in rpReorderParam_Execute, which resets per-run fields and saves undo,
 * caret, screen and word-wrap state; selector events then move parameters one undo unit at a time,
 * optionally through an animation. On commit the captured new signature feeds the call-site
 * representor, while cancel, failure or closing the document rewinds to the saved state and clears
 * the session.
 */
using System;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Core.Replacement;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.StructuralParser.CodeAnalysis;
using DevExpress.SolriNex.Diagnostics.General;
using DevExpress.SolriNex.Extensions;
using DevExpress.SolriNex.Win32;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Core.UI;
using DevExpress.Refactor.MethodCallReplacement;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Interop.OLE.Helpers;
using Refactor_ReorderAttributes;

namespace Refactor_ReorderParams
{
	/// <summary>
	/// SolriNex plug-in that drives an interactive parameter reorder: a selector moves the active
	/// parameter, every move is its own undo unit, and on commit the edits are rolled back and
	/// reapplied as one compound action before call sites are updated.
	/// </summary>
	public class ParamReorderRefactoringPlugIn : StandardPlugIn
	{
        /// <summary>
        /// Set by the SolutionParsed event and cleared after the solution closes; GetAvailability
        /// reads it through NeedsParsedSolution to hold the refactoring back until a parse has
        /// finished.
        /// </summary>
        bool _SolutionIsParsed;

        /// <summary>
        /// The live session: non-null only between ActivateRefactoring and StopRefactoring, which
        /// clears its fields and nulls it. Most selector, paint and hint handlers read it.
        /// </summary>
        ParamReorderRefactoring _Refactoring;
        /// <summary>
        /// Built by InitializeMethodCallReplacer after a successful commit, otherwise left null;
        /// chrReplaceCalls_PrepareForStart reads it.
        /// </summary>
        MethodCallReorderingReplacer _MethodCallReplacer;
        /// <summary>
        /// Replaced with a new instance by InitializeVariables for every run; holds the undo
        /// position, caret, screen state and word-wrap setting that commit and cancel rewind to.
        /// </summary>
        Persistence _Persistence;
        /// <summary>
        /// Created on first use by the ReorderAnimation property.
        /// </summary>
        AttributeReorderAnimation _ReorderAnimation;
        /// <summary>
        /// Created at session start and set back to null when the hint raises Closed, after which
        /// ShowCodeRangeHint does nothing.
        /// </summary>
        CodeRangeChangedHint _CodeRangeChangedHint;

        /// <summary>
        /// Snapshot of the new signature, copied out of _Refactoring before StopRefactoring
        /// discards it, so the call-site replacer can still be initialized afterwards.
        /// </summary>
        string _NewMethodName;
        string _InitialReturnParamName;
        int _NewReturnParamNumber;
        ArrayList _NewParamsOrder;
        ILinkedIdentifierList _NewNameLinkList;

        /// <summary>
        /// Read by LoadOptions, with the defaults true, true and false when nothing is stored.
        /// </summary>
        bool _UseAnimation;
        bool _UseCodeHint;
        bool _LeaveChanges;

        private DevExpress.SolriNex.PlugInCore.BigHint ReorderHint;
        private DevExpress.SolriNex.PlugInCore.BigHint CodeRangeHint;
        /// <summary>
        /// Shows the active parameter and raises the move, focus-change, commit and cancel events
        /// that drive the session.
        /// </summary>
        private DevExpress.SolriNex.PlugInCore.ReorderSelector roSelector;
        private DevExpress.SolriNex.PlugInCore.ActionHint actParamReorder;
        /// <summary>
        /// Provider for the in-editor session; its Activate and Deactivate calls bracket each run,
        /// and background painting happens only while it is the active refactoring.
        /// </summary>
        private DevExpress.Refactor.Core.RefactoringProvider rpReorderParam;
        private System.ComponentModel.IContainer components;
        private DevExpress.SolriNex.Core.ShortcutsHint keyHntReordering;
        private DevExpress.SolriNex.Core.BigFeedback bfbParamReorderCancelled;
        private DevExpress.SolriNex.Extensions.TestProvider tpTests;
        /// <summary>
        /// Second provider that delegates to the Visual Studio command instead of running a session
        /// here.
        /// </summary>
        private DevExpress.Refactor.Core.RefactoringProvider rpVSReorderParam;
        /// <summary>
        /// Started after a commit; its PrepareForStart handler supplies the call-site edits.
        /// </summary>
        private DevExpress.Refactor.Core.InteractiveChangeRepresentor chrReplaceCalls;

        public ParamReorderRefactoringPlugIn()
        {
            // InitializeComponent has to run first because LoadUserInterfaceText writes into the
            // providers and the shortcuts hint that it creates.
            InitializeComponent();
            LoadUserInterfaceText();
        }

		#region InitializePlugIn
		public override void InitializePlugIn()
		{
			base.InitializePlugIn();

            // Paired with the removal in FinalizePlugIn; a new delegate to the same method is
            // enough to unsubscribe.
            EventNexus.SolutionParsed += new EventHandler(ehSolutionParsed);
            // Options are read here once and again whenever the options page for this refactoring
            // changes.
            LoadOptions();
        }
        #endregion

		#region FinalizePlugIn
		public override void FinalizePlugIn()
		{
            EventNexus.SolutionParsed -= new EventHandler(ehSolutionParsed);
            base.FinalizePlugIn();
		}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ParamReorderRefactoringPlugIn));
            DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow1 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
            DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow2 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
            DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow3 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
            DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow4 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
            DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow5 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
            DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow6 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
            this.actParamReorder = new DevExpress.SolriNex.PlugInCore.ActionHint(this.components);
            this.rpReorderParam = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            this.roSelector = new DevExpress.SolriNex.PlugInCore.ReorderSelector(this.components);
            this.ReorderHint = new DevExpress.SolriNex.PlugInCore.BigHint(this.components);
            this.CodeRangeHint = new DevExpress.SolriNex.PlugInCore.BigHint(this.components);
            this.keyHntReordering = new DevExpress.SolriNex.Core.ShortcutsHint(this.components);
            this.bfbParamReorderCancelled = new DevExpress.SolriNex.Core.BigFeedback(this.components);
            this.tpTests = new DevExpress.SolriNex.Extensions.TestProvider(this.components);
            this.chrReplaceCalls = new DevExpress.Refactor.Core.InteractiveChangeRepresentor();
            this.rpVSReorderParam = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.actParamReorder)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpReorderParam)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.roSelector)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ReorderHint)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.CodeRangeHint)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tpTests)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chrReplaceCalls)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpVSReorderParam)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // actParamReorder
            // 
            this.actParamReorder.Color = System.Drawing.Color.DarkGray;
            this.actParamReorder.Feature = null;
            this.actParamReorder.OptionsPath = null;
            this.actParamReorder.ResetDisplayCountOnStartup = false;
            this.actParamReorder.Text = null;
            // 
            // rpReorderParam
            // 
            this.rpReorderParam.ActionHintText = "";
            this.rpReorderParam.AutoActivate = true;
            this.rpReorderParam.AutoUndo = false;
            this.rpReorderParam.Description = "$Reorders parameters in the current method, and then updates calling code to refl" +
                "ect the new order.";
            this.rpReorderParam.Image = ((System.Drawing.Bitmap)(resources.GetObject("rpReorderParam.Image")));
            this.rpReorderParam.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
            this.rpReorderParam.NeedsSelection = false;
            this.rpReorderParam.ProviderName = "Reorder Parameters";
            this.rpReorderParam.Register = true;
            this.rpReorderParam.SupportsAsyncMode = false;
            this.rpReorderParam.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpReorderParam_LanguageSupported);
            this.rpReorderParam.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpReorderParam_Execute);
            this.rpReorderParam.Cancelled += new DevExpress.Refactor.Core.RefactoringCancelledEventHandler(this.rpReorderParam_Cancel);
            this.rpReorderParam.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpReorderParam_CheckAvailability);
            // 
            // roSelector
            // 
            this.roSelector.IsModalMode = false;
            this.roSelector.SelectedRange = DevExpress.SolriNex.StructuralParser.SourceRange.Empty;
            this.roSelector.SelectorArrowType = DevExpress.SolriNex.PlugInCore.SelectorArrowType.ArrowsRight;
            this.roSelector.SelectorPosition = DevExpress.SolriNex.PlugInCore.SelectorPosition.CenterAtPoint;
            this.roSelector.ShowArrows = true;
            this.roSelector.BeforeMove += new DevExpress.SolriNex.PlugInCore.SelectorMovedEventHandler(this.roSelector_BeforeMove);
            this.roSelector.SelectorChanged += new DevExpress.SolriNex.PlugInCore.SelectorMovedEventHandler(this.roSelector_SelectorChanged);
            this.roSelector.SelectorMoved += new DevExpress.SolriNex.PlugInCore.SelectorMovedEventHandler(this.roSelector_SelectorMoved);
            this.roSelector.Canceled += new System.EventHandler(this.roSelector_Canceled);
            this.roSelector.Commited += new System.EventHandler(this.roSelector_Commited);
            this.roSelector.AfterMove += new System.EventHandler(this.roSelector_AfterMove);
            // 
            // ReorderHint
            // 
            this.ReorderHint.Color = System.Drawing.Color.DarkGray;
            this.ReorderHint.Feature = null;
            this.ReorderHint.IsSingleton = false;
            this.ReorderHint.OptionsPath = null;
            this.ReorderHint.ResetDisplayCountOnStartup = false;
            this.ReorderHint.Text = null;
            this.ReorderHint.Title = null;
            this.ReorderHint.UserGuidePage = null;
            // 
            // CodeRangeHint
            // 
            this.CodeRangeHint.Color = System.Drawing.Color.DarkGray;
            this.CodeRangeHint.Feature = null;
            this.CodeRangeHint.IsSingleton = false;
            this.CodeRangeHint.OptionsPath = null;
            this.CodeRangeHint.ResetDisplayCountOnStartup = false;
            this.CodeRangeHint.Text = null;
            this.CodeRangeHint.Title = null;
            this.CodeRangeHint.UserGuidePage = null;
            // 
            // keyHntReordering
            // 
            this.keyHntReordering.AnimationSpeed = DevExpress.SolriNex.Core.AnimationSpeed.Normal;
            this.keyHntReordering.Behavior = "Behavior";
            this.keyHntReordering.FeatureDetail = null;
            this.keyHntReordering.Key = "Key";
            shortcutsHintRow1.ActionName = "Refactor Target Move Left";
            shortcutsHintRow1.Behavior = "$Move the parameter <b>left</b>.";
            shortcutsHintRow1.Icon = DevExpress.SolriNex.Core.BehaviorIcon.Default;
            shortcutsHintRow1.RowName = "";
            shortcutsHintRow1.RowStyle = DevExpress.SolriNex.Core.RowStyle.Normal;
            shortcutsHintRow2.ActionName = "Refactor Target Move Right";
            shortcutsHintRow2.Behavior = "$Move the parameter <b>right</b>.";
            shortcutsHintRow2.Icon = DevExpress.SolriNex.Core.BehaviorIcon.Default;
            shortcutsHintRow2.RowName = "";
            shortcutsHintRow2.RowStyle = DevExpress.SolriNex.Core.RowStyle.Alternate;
            shortcutsHintRow3.ActionName = "Refactor Focus Next";
            shortcutsHintRow3.Behavior = "$Select the <b>next</b> parameter.";
            shortcutsHintRow3.Icon = DevExpress.SolriNex.Core.BehaviorIcon.Default;
            shortcutsHintRow3.RowName = "";
            shortcutsHintRow3.RowStyle = DevExpress.SolriNex.Core.RowStyle.Normal;
            shortcutsHintRow4.ActionName = "Refactor Focus Previous";
            shortcutsHintRow4.Behavior = "$Select the <b>previous</b> parameter.";
            shortcutsHintRow4.Icon = DevExpress.SolriNex.Core.BehaviorIcon.Default;
            shortcutsHintRow4.RowName = "";
            shortcutsHintRow4.RowStyle = DevExpress.SolriNex.Core.RowStyle.Alternate;
            shortcutsHintRow5.ActionName = "Refactor Accept";
            shortcutsHintRow5.Behavior = "$<b>Commit</b> changes.";
            shortcutsHintRow5.Icon = DevExpress.SolriNex.Core.BehaviorIcon.Commit;
            shortcutsHintRow5.RowName = "";
            shortcutsHintRow5.RowStyle = DevExpress.SolriNex.Core.RowStyle.Normal;
            shortcutsHintRow6.ActionName = "Refactor Cancel";
            shortcutsHintRow6.Behavior = "$<b>Cancel</b> changes.";
            shortcutsHintRow6.Icon = DevExpress.SolriNex.Core.BehaviorIcon.Cancel;
            shortcutsHintRow6.RowName = "";
            shortcutsHintRow6.RowStyle = DevExpress.SolriNex.Core.RowStyle.Emphasized;
            this.keyHntReordering.Shortcuts.Add(shortcutsHintRow1);
            this.keyHntReordering.Shortcuts.Add(shortcutsHintRow2);
            this.keyHntReordering.Shortcuts.Add(shortcutsHintRow3);
            this.keyHntReordering.Shortcuts.Add(shortcutsHintRow4);
            this.keyHntReordering.Shortcuts.Add(shortcutsHintRow5);
            this.keyHntReordering.Shortcuts.Add(shortcutsHintRow6);
            this.keyHntReordering.Title = "$Reorder Parameters";
            this.keyHntReordering.UserGuidePage = null;
            // 
            // bfbParamReorderCancelled
            // 
            this.bfbParamReorderCancelled.Text = "$Reorder\r\nParameters\r\nCanceled";
            // 
            // tpTests
            // 
            this.tpTests.Description = "";
            this.tpTests.ProviderName = "InternalParamReorderTests";
            this.tpTests.Register = true;
            this.tpTests.Target = this;
            // 
            // chrReplaceCalls
            // 
            this.chrReplaceCalls.IsPaused = false;
            this.chrReplaceCalls.LeaveMarkers = false;
            this.chrReplaceCalls.PrepareForStart += new DevExpress.SolriNex.PlugInCore.ChangeRepresentorPrepareEventHandler(this.chrReplaceCalls_PrepareForStart);
            // 
            // rpVSReorderParam
            // 
            this.rpVSReorderParam.ActionHintText = "";
            this.rpVSReorderParam.AutoActivate = true;
            this.rpVSReorderParam.AutoUndo = false;
            this.rpVSReorderParam.Description = "Reorders parameters in the current method, and then updates calling code to refl" +
                "ect the new order. This C# refactoring is part of Visual Studio.";
            this.rpVSReorderParam.DisplayName = "Reorder Parameters";
            this.rpVSReorderParam.Image = ((System.Drawing.Bitmap)(resources.GetObject("rpVSReorderParam.Image")));
            this.rpVSReorderParam.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
            this.rpVSReorderParam.NeedsSelection = false;
            this.rpVSReorderParam.ProviderName = "Reorder Parameters (VS)";
            this.rpVSReorderParam.Register = true;
            this.rpVSReorderParam.SupportsAsyncMode = false;
            this.rpVSReorderParam.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpVSReorderParam_LanguageSupported);
            this.rpVSReorderParam.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpVSReorderParam_Apply);
            this.rpVSReorderParam.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpVSReorderParam_CheckAvailability);
            // 
            // ParamReorderRefactoringPlugIn
            // 
            this.EditorPaintBackground += new DevExpress.SolriNex.Core.EditorPaintEventHandler(this.ParamReorderRefactoringPlugIn_EditorPaintBackground);
            this.OptionsChanged += new DevExpress.SolriNex.Core.OptionsChangedEventHandler(this.ParamReorderRefactoringPlugIn_OptionsChanged);
            this.DocumentClosing += new DevExpress.SolriNex.Core.DocumentEventHandler(this.ParamReorderRefactoringPlugIn_DocumentClosing);
            this.AfterClosingSolution += new DevExpress.SolriNex.Core.DefaultHandler(this.ParamReorderRefactoringPlugIn_AfterClosingSolution);
            ((System.ComponentModel.ISupportInitialize)(this.actParamReorder)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpReorderParam)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.roSelector)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ReorderHint)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.CodeRangeHint)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tpTests)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chrReplaceCalls)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpVSReorderParam)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion // Component Designer generated code

        #region reorder params map
        /// <summary>
        /// Resets per-run state before each session, so nothing from an earlier commit or cancel
        /// leaks into the new one.
        /// </summary>
        void InitializeVariables()
        {
            _Persistence = new Persistence();
            _NewMethodName = String.Empty;
            _InitialReturnParamName = String.Empty;
            // Only a reset value; GetNewMethodSignature overwrites it before the replacer reads
            // it.
            _NewReturnParamNumber = -2;
            _NewParamsOrder = null;
            _NewNameLinkList = null;
            // Modal mode stays on for the session; StopSelector switches it off again.
            roSelector.IsModalMode = true;
        }

        void LoadOptions()
        {
            // The storage is disposed when the block ends.
            using (DecoupledStorage storage = OptParamReorder.Storage)
            {
                _UseAnimation = storage.ReadBoolean("Flags", "UseAnimation", true);
                _UseCodeHint = storage.ReadBoolean("Flags", "UseCodeHint", true);
                _LeaveChanges = storage.ReadBoolean("Flags", "LeaveChanges", false);
            }
        }
        #endregion

        #region workingFuncs

        /// <summary>
        /// Readies the editor before a session is built from the caret: word wrapping is turned off
        /// and, for Basic, the method is formatted, then the source is reparsed so the session sees
        /// current text.
        /// </summary>
        void PrepareForStart()
        {           
            Method activeMethod = RefactorUtils.GetActiveMethod();
            if (activeMethod == null) return;

            // Word wrapping...
            _Persistence.SaveWordWrapping();
            // The current setting is saved first so StopRefactoring can put it back through
            // RestoreWordWrapping.
            ForbidWordWrapping();
   
            //Force refactoring the target, in case the code will not be parsed
            TextDocument doc = SolriNex.Documents.ActiveTextDocument;
            TextView view = SolriNex.Documents.ActiveTextView;
            SourcePoint caretPosition = view.Caret.SourcePoint;      
            // The caret is bound to the code before formatting so it follows the text; the finally
            // moves it back and removes the binding even if Format throws.
            if (SolriNex.Language.IsBasic)
            {
                caretPosition.BindToCode(doc);
                try
                {
                    doc.Format(activeMethod.Range);
                }
                finally
                {
                    view.Caret.MoveTo(caretPosition);
                    caretPosition.RemoveAllBindings();
                }
            }

            // Reparses only when the text changed, which includes any formatting just applied.
            SolriNex.Source.ParseIfTextChanged();
        }

        void ForbidWordWrapping()
        {
            // The command flips the state, so it runs only when wrap is on; running it while wrap
            // is off would turn wrapping on.
            if (SolriNex.VSSettings.TextEditor.ActiveLanguage.WordWrap)
                SolriNex.Command.Execute("Edit.ToggleWordWrap");
        }

        void PrepareLinkedUndo()
        {
            // Opens a parent undo unit named "FirstUnit" and commits it at once with nothing
            // inside; when OpenParentUnit returns null nothing is committed.
            ParentUndoUnit undoUnit = SolriNex.UndoStack.OpenParentUnit("FirstUnit");
            if (undoUnit != null)
                 SolriNex.UndoStack.CommitParentUnit(undoUnit);
        }
 
        /// <summary>
        /// Runs after a commit to leave the caret inside the method's parameter list.
        /// </summary>
        void PlaceCaretAtBraces()
        {
            //When the tool window "Thread" is active, braces may disappear.
            //For this reason we should forcibly reparse the file.
            SolriNex.Source.ParseIfTextChanged();
            Method activeMethod = RefactorUtils.GetActiveMethod();
            if (activeMethod == null) return;
            // The preferred spot is OffsetPoint(0, 1) from the start of the parentheses range; if
            // that is empty the first parameter's start is used, then the method's start.
            SourcePoint value = activeMethod.ParensRange.Start;
            if (!value.IsEmpty)
                value = value.OffsetPoint(0, 1);
            
            if (value.IsEmpty && activeMethod.ParameterCount> 0)
                value = activeMethod.Parameters[0].Range.Start;
            if (value.IsEmpty)
                value = activeMethod.Range.Start;
            TextView view = SolriNex.TextViews.Active;
            if (view == null) return;
            view.Caret.MoveTo(value);
        }
        
        void ActivateRefProvider()
        {
            rpReorderParam.Activate();
        }

        void DeactivateRefProvider()
        {
            rpReorderParam.Deactivate();
        }

        #endregion

        #region Availability
        /// <summary>
        /// Four gates apply in order: the solution must be parsed when the method needs it, the
        /// caret must sit on the method name, its return type or a parameter, the declaration must
        /// pass the prototype checks, and the implementation must have parameters that can move.
        /// </summary>
        protected RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea)
        {
            Method activeMethod = RefactorUtils.GetActiveMethod();
            if (!_SolutionIsParsed && NeedsParsedSolution(activeMethod)) // Strange! For the generated code ToglleWordWrap sets _SolutionIsParsed = false
                return RefactoringAvailability.None;

            // Caret...
            bool caretIsAvailable = GetCaretAvailability(activeMethod);
            if (!caretIsAvailable)
                return RefactoringAvailability.None;

            // Method...
            Method method = RefactorUtils.GetMethodPrototype(activeMethod);
            // When no separate prototype exists, the first implementation is used for both checks.
            Method methodImpl = RefactorUtils.GetFirstMethodImplementation(activeMethod);

            if (method == null)
                method = methodImpl;
            bool methodPrototypeIsAvailable = GetMethodPrototypeAvailability(method);
            bool methodImplIsAvailable = GetMethodImplementationAvailability(methodImpl);

            if (!methodPrototypeIsAvailable || !methodImplIsAvailable)
                return RefactoringAvailability.None;

            return RefactoringAvailability.Available;            
        }

        /// <summary>
        /// Example: a private method in a normal project returns false and is available before
        /// parsing, while a public one, a partial one with a name qualifier, or a
        /// MethodImplReference returns true and waits for the parse.
        /// </summary>
        bool NeedsParsedSolution(Method method)
        {
            if (method == null) return false;
            if (method.Project == null || method.Project.IsMiscProject) return false;
            if (method.ElementType == LanguageElementType.MethodImplReference) return true;//This method has siblings
            if (method.NameQualifier != null) return true; // Partial method
            if (method.Visibility == MemberVisibility.Private) return false;
            return true;
        }

        /// <summary>
        /// True means the refactoring should be hidden because at most one required parameter could
        /// move. A void method without yields returns false at once, and a partial method with one
        /// or zero parameters returns true.
        /// </summary>
        bool HasSingleCanNotBeMovedParameter(Method method, bool containsYields)
        {
            if (method == null) return true;
            if (method.MethodType == MethodTypeEnum.Void && !containsYields) return false;
            if (method.IsPartial && method.ParameterCount <= 1) return true;
            int canNotBeMovedParamsCount = 0;
            Param canNotBeMovedParam = null;
            //Exclude the first dummy parameter for extension methods
            int index = 0;
            if (method.HasCharacteristics(MethodCharacteristics.Extension))
                ++index; 

            // Parameter arrays, optional parameters and entries that are not Param are not
            // counted; as soon as a second required one is found the method is known to be
            // reorderable.
            for (int i = index; i < method.ParameterCount; ++i)
            {
                Param param = (method.Parameters[i] as Param);//excluding a return value parameter
                if (param == null) continue;
                if (RefactorUtils.IsParamArray(param)) continue;
                if (param.IsOptional) continue;
                ++canNotBeMovedParamsCount;
                canNotBeMovedParam = param;
                if (canNotBeMovedParamsCount > 1) return false;
            }
            // No required parameter at all leaves nothing to reorder.
            if (canNotBeMovedParam == null || canNotBeMovedParamsCount == 0)
                return true;

            // With exactly one required parameter, methods with yields, functions and constructors
            // are hidden. Example: int F(int a, params int[] rest) counts only a and is a
            // function, so this returns true.
            if (containsYields || method.MethodType == MethodTypeEnum.Function ||
                                method.MethodType == MethodTypeEnum.Constructor)
                return true;
            // A void method with one required parameter stays available only when
            // ParamererCanBeReturn reports true for that parameter.
            return !AssignmentAnalysis.ParamererCanBeReturn(canNotBeMovedParam);
        }

        /// <summary>
        /// Rejects null, any method with the characteristics in the numeric flag value passed to
        /// HasCharacteristics, and any method carrying a DllImport attribute.
        /// </summary>
        bool GetMethodPrototypeAvailability(Method method)
        {
            if (method == null || 
                method.HasCharacteristics((MethodCharacteristics)36349))
                return false;

                      
            if (method.HasDllImportAttribute) return false; 
                   

            return true;
        }

        /// <summary>
        /// Implementation checks: null and methods with a single movable parameter are rejected, as
        /// are JavaScript methods with at most one parameter. So is a method with at most one
        /// parameter, no ref or out parameters, and either a non-void type or yields.
        /// </summary>
        bool GetMethodImplementationAvailability(Method method)
        {
            if (method == null) return false;

            bool containsYields = RefactorUtils.ContainsYields(method);
            if(HasSingleCanNotBeMovedParameter(method, containsYields)) return false;
            if (method.ParameterCount <= 1 && SolriNex.Language.IsJavaScript) return false;

            // No parameters
            if (method.Parameters.Count <= 1) 
                if (!RefactorUtils.HasRefOutParameters(method))
                    if (method.MethodType != MethodTypeEnum.Void || containsYields)
                            return false;           

            return true;
        }

        /// <summary>
        /// Returns true if any macro range in the document's file contains the caret; a missing
        /// document, file or macro list counts as no macro.
        /// </summary>
        bool CaretIsInsideMacro(TextDocument document, SourcePoint caret)
        {
            if (document == null) return false;
            SourceFile file = document.FileNode;
            if (file == null) return false;
            MacroInfoCollection macros = file.MacroRanges;
            if (macros == null || macros.Count == 0) return false;

            foreach (MacroInfo macro in macros.Values)
            {
                if (macro.MacroFullRange.Contains(caret))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Walks the BaseType chain from the given reference and collects every range along it. It
        /// returns null rather than an empty list for a null type.
        /// </summary>
        ArrayList GetTypeReferenceRanges(TypeReferenceExpression type) 
        {
            if (type == null) return null;

            ArrayList returnArrayList = new ArrayList();
            TypeReferenceExpression currentType = type;
            while (currentType != null)
            {
                returnArrayList.Add(currentType.Range);
                currentType = currentType.BaseType;
            }
            return returnArrayList;
        }

        /// <summary>
        /// Gathers the name range and the type range when they are not empty, plus every range in
        /// the type reference chain; a null parameter gives an empty list.
        /// </summary>
        ArrayList GetParamAvailabilityRanges(Param param)
        {
            //The parameter name and type are available       
            ArrayList returnArrayList = new ArrayList();
            if (param == null) return returnArrayList;

            SourceRange paramNameRange = param.NameRange;
            if (!paramNameRange.IsEmpty)
                returnArrayList.Add(param.NameRange);
            if (!param.TypeRange.IsEmpty)
                returnArrayList.Add(param.TypeRange);

            ArrayList typeRefRanges = GetTypeReferenceRanges(param.MemberTypeReference);
            if (typeRefRanges != null)
                returnArrayList.AddRange(typeRefRanges);
            return returnArrayList;
        }

        /// <summary>
        /// Each entry is unboxed as a SourceRange; an empty caret or an empty or null list gives
        /// false.
        /// </summary>
        bool CaretInAvailabilityRanges(SourcePoint caret, ArrayList ranges)
        {
            if (caret.IsEmpty || ranges == null || ranges.Count == 0) return false;
            for (int i = 0; i < ranges.Count; ++i)
            {
                SourceRange nameRange = (SourceRange)ranges[i];
                if (nameRange.Contains(caret))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// True when the caret is inside the range and at least one neighbouring character is not
        /// whitespace. Example: in "int |x" the right character is x, so true; with spaces on both
        /// sides both trimmed strings are empty, so false.
        /// </summary>
        bool CaretOnKeyword(TextView view, SourceRange range)
        {
            if (view == null || range.IsEmpty) return false;
            SourcePoint caret = view.Caret.SourcePoint;
            if (caret.IsEmpty || !range.Contains(caret))
                return false;

            string charBeforeCaret = new String(view.Caret.LeftChar, 1);
            string charAfterCaret = new String(view.Caret.RightChar, 1);
            charBeforeCaret = charBeforeCaret.Trim();
            charAfterCaret = charAfterCaret.Trim();
            return !SolriNex.StrUtil.IsNullOrEmpty(charBeforeCaret)
                || !SolriNex.StrUtil.IsNullOrEmpty(charAfterCaret);
        }

        /// <summary>
        /// Any enclosing LambdaExpression counts, however far up the parent chain it is.
        /// </summary>
        bool InAnonymousMethodExpression(LanguageElement e)
        {
            if (e == null) return false;
            LanguageElement lambdaExpression = e.GetParent(LanguageElementType.LambdaExpression);
            return lambdaExpression != null;
        }

        /// <summary>
        /// The caret qualifies on a parameter, the method name, or the return type chain; a caret
        /// inside a macro never qualifies.
        /// </summary>
        bool GetCaretAvailability(Method method)
        {
            TextView view = SolriNex.Documents.ActiveTextView;
            TextDocument doc = SolriNex.Documents.ActiveTextDocument;
            if (view == null || doc == null || method == null) return false;

            SourceRange selectionRange = view.Selection.LogicalRange;
            SourcePoint caret = view.Caret.SourcePoint;

            // In macros?
            if (CaretIsInsideMacro(doc, caret)) return false;

            // Parameter?
            Param param = RefactorUtils.GetActiveParam();
            if (param != null)
            {
                // Implicitly typed lambda parameters qualify only when their parent is a Method.
                if (param is LambdaImplicitlyTypedParam && !(param.Parent is Method)) return false;
                if(InAnonymousMethodExpression(param)) return false; // [A228]
                // Either the whole parameter is selected exactly, or the selection is empty and
                // the caret touches a non-whitespace character inside the parameter.
                return (selectionRange == param.Range) || (selectionRange.IsPoint && CaretOnKeyword(view, param.Range));
            }

            // We need this check as caret might be located inside a macro
            if (!selectionRange.IsPoint)
                return false;

            // The method name or type are available
            if (method.NameRange.Contains(selectionRange)) return true;
            // Outside a parameter and the name, only the method's return type reference chain is
            // accepted.
            ArrayList typeRefRanges = GetTypeReferenceRanges(method.MemberTypeReference);
            if (typeRefRanges == null) return false;
            return CaretInAvailabilityRanges(caret, typeRefRanges);           
        }

        #endregion

        #region show/close hints

        void ActivateParamReorderHint()
        {
            // Shown through the component but hidden by CloseParamReorderHint through the global
            // hints service.
            keyHntReordering.Show();
        }

        void CloseParamReorderHint()
        {
            SolriNex.Hints.HideShortcutsHint();
        }

        #region CodeRangeHint
        /// <summary>
        /// A fresh hint per session, because the Closed handler nulls the field.
        /// </summary>
        void CreateCodeRangeHint()
        {
            _CodeRangeChangedHint = new CodeRangeChangedHint();
            _CodeRangeChangedHint.Closed += new EventHandler(CodeRangeChangedHint_Closed);
        }

        /// <summary>
        /// Shows the hint only when a session exists, its code differs from the initial code, the
        /// hint is still open, the option is on and the session gives a non-empty point.
        /// </summary>
        void ShowCodeRangeHint()
        {
            if (_Refactoring == null || _Refactoring.CodeIsEqualToInitial || _CodeRangeChangedHint == null || !_UseCodeHint) return;
            Point pt = _Refactoring.GetCodeRangeHintPoint();
            if (pt == Point.Empty) return;
            int delta = 5;
            TextView activeView = _Refactoring.TextView;
            Rectangle screen = activeView.ScreenBounds;

            // The point from the session is client-relative and is converted to screen coordinates
            // before it is clamped to the view's screen bounds.
            pt = (Point)NativeMethods.ClientToScreen(activeView.Handle, (POINT)pt);
            _CodeRangeChangedHint.SetOptimalSize();
            // Example: bottom 1000, Y 950, height 100 gives 1000 < 1050, so Y shifts by 1000 -
            // 1055 = -55 to 895, leaving a 5-pixel margin; the right edge is handled the same way.
            if (screen.Bottom < pt.Y + _CodeRangeChangedHint.Height)
                pt.Offset(0, screen.Bottom - (pt.Y + _CodeRangeChangedHint.Height + delta));
            if (screen.Right < pt.X + _CodeRangeChangedHint.Width)
                pt.Offset(screen.Right - (pt.X + _CodeRangeChangedHint.Width + delta), 0);
            _CodeRangeChangedHint.Location = pt;
            // Sticking ties the hint to the view; HideCodeRangeHint and the Closed handler undo
            // it.
            CodeRangeHint.StickToTextView(_CodeRangeChangedHint, activeView, pt);
            _CodeRangeChangedHint.Show();
        }
        
        void HideCodeRangeHint()
        {
            if (_CodeRangeChangedHint != null)
            {
                _CodeRangeChangedHint.Hide();
                CodeRangeHint.UnstickFromTextView();
            }
        }
        #endregion CodeRangeHint

        void CloseAllHints()
        {
            CloseParamReorderHint();
            HideCodeRangeHint();
        }
        #endregion

        #region selector actions

        #region animation
        /// <summary>
        /// The AnimationStarted handler is attached once, at creation, so it is never doubled.
        /// </summary>
        AttributeReorderAnimation ReorderAnimation
        {
            get
            {
                if (_ReorderAnimation == null)
                {
                    _ReorderAnimation = new AttributeReorderAnimation(roSelector);
                    _ReorderAnimation.AnimationStarted += new AnimationEventHandler(_ReoderAnimation_AnimationStarted);
                }
                return _ReorderAnimation;
            }
        }

        /// <summary>
        /// With finishExpectedResult set, the one-step move that the stopped animation was showing
        /// is applied, so committed code matches what was on screen; the returned range and
        /// position are not used.
        /// </summary>
        void StopAnimation(bool finishExpectedResult)
        {
            if (ReorderAnimation == null || !ReorderAnimation.IsActive) return;

            ReorderAnimation.Stop();
            if (finishExpectedResult && roSelector != null)
            {
                SourceRange range;
                SelectorPosition position;
                MoveParameter(ReorderAnimation.Direction, 1, out range, out position);
            }
        }
        #endregion
        //// <summary>Returns the range and position of the active moveable parameter</summary> 
        void GetSelectorParameters(out SourceRange range, out SelectorPosition position)
        {
            range = _Refactoring.ActiveParameterRange;
            position = _Refactoring.ActiveParameterPosition;
        }

        /// <summary>
        /// Any selector exception is logged and ends the session with the code rewound.
        /// </summary>
        void MoveSelector(MoveDirection direction, int stepCount)
        {
            try
            {
                roSelector.RefactorTargetMove(direction, stepCount);
            }
            catch (Exception e)
            {
                Log.SendException("Param Reordering", e);
                StopRefactoring();
            }
        }

        /// <summary>
        /// Called from BeforeMove when animation is off or already running. Without animation it
        /// moves one step. With an animation in flight it stops it, and a request in the same
        /// direction moves two steps, the animated one plus the new one. An opposite request leaves
        /// the parameter where it was, the same net result as one step each way.
        /// </summary>
        void ForceSelectorMotion(MoveDirection direction)
        {
            if (!_UseAnimation)
            {
                MoveSelector(direction, 1);
                return;
            }

            if (ReorderAnimation.IsActive)
            {
                ReorderAnimation.Stop();
                if (direction == ReorderAnimation.Direction)
                    MoveSelector(direction, 2);
            }
        }

        void StopSelector()
        {
            // Modal mode is cleared first, and Stop runs only on an active selector, so this can
            // also run when the selector never started.
            roSelector.IsModalMode = false;
            if (roSelector.IsActive)
                roSelector.Stop();
        }

        #endregion

        #region change method code and update method calls

        #region new params order
        void GetNewMethodSignature()
        {
            if (_Refactoring == null) return;
            // The out arguments write straight into the snapshot fields that
            // chrReplaceCalls_PrepareForStart later reads.
            _Refactoring.GetNewMethodSignature(out _NewMethodName, out _NewReturnParamNumber, out _NewParamsOrder);
            _InitialReturnParamName = _Refactoring.GetInitialReturnParamName();
        }

        void GetNewMethodNameLinkList()
        {
            if (_Refactoring == null) return;
            _NewNameLinkList = _Refactoring.NewNameLinkList;
        }
        #endregion

        #region method call replacer
        /// <summary>
        /// Builds the call-site replacer from the initial method; every early return leaves
        /// _MethodCallReplacer null, and then the representor finds no changes.
        /// </summary>
        void InitializeMethodCallReplacer()
        {

            _MethodCallReplacer = null;
            if (_Refactoring == null || !_Refactoring.NeedChangeMethodCalls) return;
            SolriNex.Source.ParseIfTextChanged();

            GetNewMethodSignature();
            GetNewMethodNameLinkList();
            //hack around R8/R9 SDK change (without support for findUsages in the stale code)
            Method initialMethod = _Refactoring.InitialMethod;
            
          
                    //The method call changing never will start if the found class coincides with active  method
                    // We use only method prototype for the GetMethodCallReorderingReplacer
                    Method activeMethod = RefactorUtils.GetActiveMethod();
            // The prototype, when there is one, is preferred as the anchor for the injected
            // element.
            Method methodPrototype = RefactorUtils.GetMethodPrototype(activeMethod);
                    if (methodPrototype != null)
                        activeMethod = methodPrototype;
                    if (initialMethod == null || initialMethod.FileNode == null || activeMethod == null) return;
                    //For C#
                    string tmpClassName = initialMethod.FileNode.Name;
                    SourcePoint insertPos = activeMethod.NameRange.Start;
                    if (SolriNex.StrUtil.IsNullOrEmpty(tmpClassName) || insertPos.IsEmpty) return;

                    // The injected element exists only while the replacer is looked up; the
                    // finally removes it by the same name even if the lookup throws.
                    SolriNex.Refactoring.InjectFakeElement(tmpClassName, insertPos, initialMethod);
                    try
                    {
                        _MethodCallReplacer = MethodCallSearchHelper.GetMethodCallReorderingReplacer(initialMethod);
                    }
                    finally
                    {
                        SolriNex.Refactoring.ClearFromFakeElement(tmpClassName);
                    }
               
        }

        //The refactoring reorders the parameters since the method code changing will start
        //A call repesentor will be activated on the next step by the current active view
        public void StartMethodCallChanging()
        {
            // Starting the representor raises PrepareForStart, which pulls the edits from the
            // replacer.
            chrReplaceCalls.Start();
        }
        #endregion

        #region refactoring steps
        void ActivateRefactoring()
        {
            // Word wrapping has to be off and the source reparsed before the session is built,
            // because the undo position is saved right after.
            PrepareForStart();
            _Refactoring = ParamReorderRefactoring.FromCaret();

            // Without a session from the caret the provider and selector are never activated.
            if (_Refactoring == null) return;
            // This is why we disable wordwrapping at the beginning of the refactoring...  We must ensure that the
            // undo saved where we can get to it..  Disabling wordwrap after we store the undo will fail the refactoring...
            _Persistence.SaveUndoPos();
            _Persistence.SaveCaretPos();
            _Persistence.SaveScreenState();
            ActivateRefProvider();
            
            try
            {
                CreateCodeRangeHint();
                _Refactoring.MakeActiveParameterVisible();
                // The parameter is scrolled into view first so the selector starts on a visible
                // range.
                roSelector.Start(SolriNex.TextViews.Active, _Refactoring.ActiveParameterRange,
                                 _Refactoring.ActiveParameterPosition);
                // Any earlier shortcuts hint is closed before this session's hint is shown.
                CloseParamReorderHint();
                ActivateParamReorderHint();
            }
            catch (Exception e)
            {
                Log.SendException("ParamReordering : ActivateRefactoring", e);
                StopRefactoring();
            }

        }

        /// <summary>
        /// Each move is its own parent undo unit, committed in the finally even after a failure, so
        /// GoToUndoPos can later rewind every move. On failure the session is stopped and the
        /// outputs stay Empty and CenterAtPoint.
        /// </summary>
        void MoveParameter(MoveDirection direction, int posCount, out SourceRange newRange, out SelectorPosition newSelectorPosition)
        {
            newRange = SourceRange.Empty;
            newSelectorPosition = SelectorPosition.CenterAtPoint;
            if (_Refactoring == null) return;
            // Paired with DecreaseLevel in the finally.
            Log.IncreaseLevel("Param Reorder Refactoring");
            ParentUndoUnit undoUnit = SolriNex.UndoStack.OpenParentUnit("Param Reordering");
            
            try
            {
                try
                {
                    HideCodeRangeHint();
                    _Refactoring.MoveActiveParameter(direction, posCount);
                    _Refactoring.ChangeActiveMethodCode();
                    GetSelectorParameters(out newRange, out newSelectorPosition);
                }
                catch (Exception e)
                {
                    StopRefactoring();
                    Log.SendException("Param Reorder refactoring has failed!", e);
                }
            }
            finally
            {
                if (undoUnit != null)
                    SolriNex.UndoStack.CommitParentUnit(undoUnit);
                Log.DecreaseLevel();
            }
        }
        
        /// <summary>
        /// Commit sequence: rewind the interactive moves, reapply the final order in one compound
        /// action, capture the signature for call sites, end the session keeping the code, then
        /// start the call-site representor.
        /// </summary>
        void ApplyRefactoring()
        {
            CloseAllHints();
            // Rewinds every per-move undo unit so ApplyChanges starts from the original text.
            _Persistence.GoToUndoPos();
            _Persistence.RestoreCaretPos();

            ICompoundAction compoundAction = SolriNex.TextBuffers.NewMultiFileCompoundAction("Apply Reorder Parameters refactoring");
            bool applied = false;
            try
            {
                try
                {
                    _Refactoring.ApplyChanges(_LeaveChanges);
                    applied = true;
                }
                catch (Exception e)
                {
                    Log.SendException("Param Reorder refactoring has failed!", e);
                }
            }
            finally
            {
                // Closed in the finally so the action ends even when ApplyChanges throws.
                compoundAction.Close();
                // Has to run before StopRefactoring, which nulls _Refactoring that the replacer
                // setup reads.
                if (applied)
                    InitializeMethodCallReplacer();
                else
                    _MethodCallReplacer = null;
                // false keeps the applied code and puts the caret back in the parameter list
                // instead of rewinding.
                StopRefactoring(false);
                // Started only after the session is torn down and only when the changes were
                // applied.
                if (applied)
                    StartMethodCallChanging();
            }
        }

        #region stopRefactoring
        void StopRefactoring()
        {
            StopRefactoring(true);
        }

        /// <summary>
        /// Teardown shared by cancel, failure, document close and commit; restoreCode chooses
        /// between rewinding to the saved undo position and keeping the edits.
        /// </summary>
        void StopRefactoring(bool restoreCode)
        {
            try
            {
                try
                {
                    CloseAllHints();
                    StopSelector();
                }
                catch
                {
                    // Logged, so a failure while closing hints or the selector still lets the
                    // finally finish teardown.
                    Log.SendError("ParamReordering - trying to close not active MethodCallSelector");
                }
            }
            finally
            {
                DeactivateRefProvider();
                // _Persistence is null when no session has run yet.
                if (restoreCode && _Persistence != null)
                {
                    _Persistence.GoToUndoPos();
                    _Persistence.RestoreCaretPos();
                }
                if (_Refactoring != null)
                {
                    _Refactoring.RedrawEmptyReturnType();
                    _Refactoring.RestoreInitialMethodExpansion();
                    // Method links are restored only when the code is rewound; after a commit they
                    // stay as applied.
                    if (restoreCode)
                        _Refactoring.RestoreInitialMethodLinks();
                    _Refactoring.ClearFields();
                    _Refactoring = null;
                }

                if (_Persistence != null)
                    _Persistence.RestoreWordWrapping();
                // Only a kept commit moves the caret into the parameter list; a rewind leaves it
                // at the restored caret position.
                if (!restoreCode)
                    PlaceCaretAtBraces();
            }
        }
        #endregion
        #endregion

        #endregion

        #region EventHandlers

        #region ParamReorderingRefactoring
        private void rpReorderParam_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            // Handled stays false unless the product manager allows the provider for the language
            // and the ID is one of the four listed.
            ea.Handled = false;
            if (!ProductManager.IsLanguageSupported(rpReorderParam.ProviderName, ea.LanguageID)) return;
            if (ea.LanguageID == "CSharp" || ea.LanguageID == "Basic" || ea.LanguageID == "C/C++"
                || ea.LanguageID == "JavaScript")
            {
                ea.Handled = true;
                return;
            }
        }

        private void rpReorderParam_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            ea.Availability = GetAvailability(ea);
        }

        /// <summary>
        /// Records the feature use, resets per-run state and starts a session; selector events
        /// drive everything after that.
        /// </summary>
        private void rpReorderParam_Execute(object sender, ApplyRefactoringEventArgs ea)
        {
            // User Statistics gathering
            EventNexus.OnFeatureInvoked("Refactoring", "Reorder Parameters");

            InitializeVariables();

            ActivateRefactoring();
        }

        private void rpReorderParam_Cancel(object sender, RefactoringCancelledEventArgs e)
        {
            // Cancelling through the provider rewinds all moves.
            StopRefactoring();
        }
        #endregion

        #region roSelector - ParamsReordering
        private void roSelector_BeforeMove(object sender, SelectorMovedEventArgs ea)
        {
            // With animation off, or already running, the move goes through ForceSelectorMotion;
            // otherwise a new animation starts. If Animate throws, it falls back to a plain
            // one-step move.
            if (!_UseAnimation || ReorderAnimation.IsActive)
            {
                ForceSelectorMotion(ea.Direction);
                return;
            }
            try
            {
                ReorderAnimation.Animate(ea.Direction);
            }
            catch (Exception e)
            {
                Log.SendException("Param Reorder animation", e);
                MoveSelector(ea.Direction, 1);
            }
        }

        private void roSelector_Canceled(object sender, EventArgs e)
        {
            StopRefactoring();
        }

        private void roSelector_Commited(object sender, EventArgs e)
        {
            // A running animation is finished first so its move is part of the committed code.
            StopAnimation(true);
            ApplyRefactoring();
        }

        /// <summary>
        /// Moves the focus to another parameter without editing code; the finally reports the
        /// session's range and position back to the selector even if scrolling throws.
        /// </summary>
        private void roSelector_SelectorChanged(object sender, SelectorMovedEventArgs ea)
        {
            try
            {
                _Refactoring.ChangeActiveMoveableParameter(ea.Direction);
                TextView activeView = SolriNex.TextViews.Active;
                if (activeView != null)
                    activeView.EnsureSpanIsVisible(_Refactoring.ActiveParameterRange);      
            }
            finally
            {
                ea.NewRange = _Refactoring.ActiveParameterRange;
                ea.SelectorPosition = _Refactoring.ActiveParameterPosition;
            }
        }

        private void roSelector_SelectorMoved(object sender, SelectorMovedEventArgs ea)
        {
            // Preloaded values are overwritten by MoveParameter, which sets both outputs in every
            // case.
            SourceRange newRange = _Refactoring.ActiveParameterRange;
            SelectorPosition newSelectorPosition = _Refactoring.ActiveParameterPosition;

            // Reformatting is blocked during the edit and restored in the finally, even on
            // failure.
            Persistence.ForbidReformatting();
            try
            {
                MoveParameter(ea.Direction, ea.PositionsCount, out newRange, out newSelectorPosition);
                ea.NewRange = newRange;
                ea.SelectorPosition = newSelectorPosition;
            }
            finally
            {
                Persistence.RestoreReformatting();
            }
        }

        /// <summary>
        /// After each move, scrolls the active parameter into view and shows the changed-code hint
        /// if its conditions hold.
        /// </summary>
        private void roSelector_AfterMove(object sender, EventArgs e)
        {
            //Show "visible" params or return
            TextView activeView = SolriNex.Documents.ActiveTextView;
            if (activeView != null)
                activeView.EnsureSpanIsVisible(_Refactoring.ActiveParameterRange);
            ShowCodeRangeHint();
        }
        
        private void _ReoderAnimation_AnimationStarted(object sender, AnimationEventArgs ea)
        {
            AnimationDescription srcDescription;
            AnimationDescription destDescription;
            AnimationDescription srcCommaDescription;
            AnimationDescription destCommaDescription;
            // The session describes the source and destination text and their commas for the given
            // direction, and the animation draws them in the session's view.
            _Refactoring.GetReplacementDescriptions(ea.MoveDirection, out srcDescription, out destDescription,
                                                    out srcCommaDescription, out destCommaDescription);
            ea.TextView = _Refactoring.TextView;
            ea.SrcDescription = srcDescription;
            ea.DestDescription = destDescription;
            ea.SrcCommaDescription = srcCommaDescription;
            ea.DestCommaDescription = destCommaDescription;
        }
        #endregion

        #region CodeRangeHint event handlers
        void CodeRangeChangedHint_Closed(object sender, EventArgs e)
        {
            // Unsticks and drops the hint, so the rest of this session shows none; the next
            // session creates a new one.
            CodeRangeHint.UnstickFromTextView();
            _CodeRangeChangedHint = null;
        }
        #endregion

        #region CheckClosing
        private void ParamReorderRefactoringPlugIn_DocumentClosing(DocumentEventArgs ea)
        {
            if (_Refactoring == null) return;
            TextDocument doc = _Refactoring.Document;
            // Only closing the document of the live session ends it, with the code rewound.
            if (doc == ea.Document)
                StopRefactoring();    
        }
        #endregion

        #region EditorPaintBackground
        private void ParamReorderRefactoringPlugIn_EditorPaintBackground(EditorPaintEventArgs ea)
        {
            // Paints only while this provider is the active refactoring and a session exists.
            if ((SolriNex.Refactoring.Active != rpReorderParam) || _Refactoring == null) return;
            _Refactoring.PaintEmptyObjectType(ea);
        }
        #endregion

        #region OnReplaceCall
        void chrReplaceCalls_PrepareForStart(object sender, out IDocChangeElementCollection docChanges)
        {
            // A null collection means no call sites to change.
            docChanges = null;
            if (_MethodCallReplacer == null) return;
            _MethodCallReplacer.SetNameLinkList(_NewNameLinkList);
            _MethodCallReplacer.SetReturnParamName(_InitialReturnParamName);
            // The name link list and return parameter name go in before Initialize, which receives
            // the new name, return parameter number and order.
            _MethodCallReplacer.Initialize(_NewMethodName, _NewReturnParamNumber, _NewParamsOrder);
            docChanges = _MethodCallReplacer.ValidDocChangeElements;
        }
        #endregion

        private void ParamReorderRefactoringPlugIn_OptionsChanged(OptionsChangedEventArgs ea)
        {
            if (ea.OptionsPages.Contains(typeof(OptParamReorder)))
            {
                // Options are reloaded, and during a session the view is invalidated so painting
                // reflects the new flags.
                LoadOptions();
                if (_Refactoring == null) return;
                TextView doc = SolriNex.Documents.ActiveTextView; ;
                if (doc != null) doc.Invalidate();
            }
        }

        private void ehSolutionParsed(object sender, EventArgs e)
        {
            _SolutionIsParsed = true;
        }

        private void ParamReorderRefactoringPlugIn_AfterClosingSolution()
        {
            _SolutionIsParsed = false;
        }
        #endregion
        #region additional VS Refactoring
        /// <summary>
        /// Extra gate for the Visual Studio provider. Example: an extension method F(this T x, int
        /// a) has 2 parameters and fails the first check, while F(this T x, int a, int b) passes;
        /// any other method needs at least two parameters.
        /// </summary>
        bool CheckAdditionalVSRefactoringAvailability(CheckContentAvailabilityEventArgs ea)
        {
            Method method = RefactorUtils.GetActiveMethod();
            if (method == null) return false;
            int paramsCount = method.ParameterCount;
            //both extension methods (with <this>) and instance methods contains implicit parameters
           // -this/receiver for both and -value for properties
            if (method.IsExtensionMethod() && paramsCount < 3)
                return false;

            //If the method or property contains only one (or even zero) available parameter, the fixed VS refactoring will be available.
            //As result the refactoring for this element has been fired up for the reason "the brocken VS refactoring".
            if (paramsCount < 2) return false;

            return true;
        }

        private void rpVSReorderParam_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            VSRefactorReorderParameters vsRefRP = new VSRefactorReorderParameters();
            if (!vsRefRP.IsAvailable()) return; //VS reorder refactoring is avalable ONLY for VS (not VB)
            // Available is set only when the Visual Studio command exists, the shared gates pass
            // and the extra gate passes; otherwise it keeps its incoming value.
            if (GetAvailability(ea) == RefactoringAvailability.Available && CheckAdditionalVSRefactoringAvailability(ea))
                    ea.Available = true;
        }

        private void rpVSReorderParam_Apply(object sender, ApplyContentEventArgs ea)
        {
            // Runs the Visual Studio command directly and uses no session state.
            VSRefactorReorderParameters vsRefRP = new VSRefactorReorderParameters();
            vsRefRP.Execute();
        }

        private void rpVSReorderParam_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            // Availability rests entirely on the product manager's answer for this provider's
            // name.
            ea.Handled = ProductManager.IsLanguageSupported(rpVSReorderParam.ProviderName, ea.LanguageID);
        }

        /// <summary>
        /// Replaces designer text with the shared UI strings; behavior descriptions are matched by
        /// the action names set in InitializeComponent, and the hint title becomes the provider
        /// name.
        /// </summary>
        public void LoadUserInterfaceText()
        {
            rpReorderParam.Description = DevExpress.Refactor.Core.UI.ReorderParameters.Description;
            rpReorderParam.DisplayName = DevExpress.Refactor.Core.UI.ReorderParameters.Name;

            rpVSReorderParam.Image = SolriNex.Resources.VisualStudioIcon;
            rpVSReorderParam.Description = DevExpress.Refactor.Core.UI.ReorderParameters.Description + " " + DevExpress.Refactor.Core.UI.VisualStudioCSRefactoring.Description;

            keyHntReordering.ChangeBehaviorDescription("Refactor Target Move Left", DevExpress.Refactor.Core.UI.ReorderParameters.MoveParameterLeft);
            keyHntReordering.ChangeBehaviorDescription("Refactor Target Move Right", DevExpress.Refactor.Core.UI.ReorderParameters.MoveParameterRight);
            keyHntReordering.ChangeBehaviorDescription("Refactor Focus Next", DevExpress.Refactor.Core.SharedText.SelectNextParameter);
            keyHntReordering.ChangeBehaviorDescription("Refactor Focus Previous", DevExpress.Refactor.Core.SharedText.SelectPreviousParameter);
            keyHntReordering.ChangeBehaviorDescription("Refactor Accept", DevExpress.Refactor.Core.SharedText.CommitChanges);
            keyHntReordering.ChangeBehaviorDescription("Refactor Cancel", DevExpress.Refactor.Core.SharedText.CancelChanges);
            keyHntReordering.Key = DevExpress.Refactor.Core.UI.ShortCutHint.Key;
            keyHntReordering.Behavior = DevExpress.Refactor.Core.UI.ShortCutHint.Behavior;
            keyHntReordering.UndefinedText = DevExpress.Refactor.Core.UI.ShortCutHint.UndefinedText;
            keyHntReordering.OrText = DevExpress.Refactor.Core.UI.ShortCutHint.OrText;
            keyHntReordering.Title = rpReorderParam.ProviderName;
        }
        #endregion
    }
}
