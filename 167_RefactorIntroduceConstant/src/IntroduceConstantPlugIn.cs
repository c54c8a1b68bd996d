/*
 * Replaces the literal under the caret, a number, a string or a unary form such as -5, with a
 * named constant and inserts that constant's declaration. Two refactoring providers share the same
 * path: GetAvailability decides whether the action is offered, PreparePreview draws the preview,
 * and ApplyRefactoring resets the per-run fields, reads the C++ location from the chosen submenu
 * and calls StartRefactoring. StartRefactoring either opens the target picker, whose
 * TargetSelected event re-enters it, or calls DoRefactoring. Inside one undo unit, DoRefactoring
 * collects the matching literals as document-bound ranges in _ReplaceRanges, chooses a position
 * and a unique name, replaces the literals and inserts the declaration, adding each new identifier
 * to _Links. Any remaining occurrences can then be stepped through with the modal text-change
 * dialog, whose events move _RangeIndex, and StopRefactoring unbinds the ranges and resets the
 * shared fields.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Interop;
using DevExpress.SolriNex.Interop.OLE.Helpers;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Core.Replacement;
using Node = DevExpress.SolriNex.StructuralParser.LanguageElement;
using DevExpress.SolriNex.StructuralParser;

using DevExpress.ZenmeRix.Constants;
using DevExpress.Refactor;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Diagnostics;
using DevExpress.ZenmeRix.Controls.XtraTreeList;

namespace Refactor_IntroduceConstant {
	public partial class IntroduceConstantPlugIn : StandardPlugIn {
		#region Variables

		/// <summary>
		/// ConvertConstantName appends this to a suggested name that ends in "_" and is shorter
		/// than six characters, so "MAX_" becomes "MAX_Constant".
		/// </summary>
		private const string STR_DefaultConstantName	= "Constant";

		/// <summary>
		/// GetAvailability refuses literals inside a method with this name.
		/// </summary>
		private const string STR_InitializeComponent	= "InitializeComponent";
		/// <summary>
		/// Submenu captions that GetAvailability offers to the Local provider in C++;
		/// InitializeLocation and PreparePreview compare the chosen item's Name against them to set
		/// _ConstantLocation.
		/// </summary>
		private const string STR_SubMenuClass			= "Class";
		private const string STR_SubMenuGlobal			= "Global"; 
		private const string STR_SubMenuMacro			= "Preprocessor Macro";

		/// <summary>
		/// Index into _ReplaceRanges while the replace dialog steps; -1 stands for the active
		/// element's range, and ReplaceExpressionsWithDialog resets it to 0.
		/// </summary>
		private int _RangeIndex				= 0;
		/// <summary>
		/// Incremented once per range committed through ReplaceCurrentRange and reset to 0 by
		/// InitializeFields.
		/// </summary>
		private int _ReplacesCount			= 0;

		/// <summary>
		/// Set by GetLastConstantEndPoint when the type already has leading constants and cleared
		/// by GetPositionForType when it has none; ReformatDeclarationForType reads it to decide
		/// whether a line break must come first.
		/// </summary>
		private bool _ClassHasConsts		= false;
		/// <summary>
		/// Set when automatic replacement is on but the literal holds only digits and minus signs;
		/// DoRefactoring's finally block then opens the dialog instead of stopping.
		/// </summary>
		private bool _ShouldStartReplaceDialog	= false;
		/// <summary>
		/// True once the picker has reported a target, so the next StartRefactoring call skips
		/// opening the picker again.
		/// </summary>
		private bool _LocationSelected		= false;

		/// <summary>
		/// Name that the dialog handlers write into each confirmed range.
		/// </summary>
		private string _ConstantName = string.Empty;
		/// <summary>
		/// Leading text of the region line, prefixed to the declaration by
		/// ReformatDeclarationForRegion.
		/// </summary>
		private string _StartStringOfRegion = string.Empty;
		/// <summary>
		/// Document text of the literal, captured in SaveActiveElement;
		/// IsPossibleToReplaceAutomatic() reads it to choose between automatic replacement and the
		/// dialog.
		/// </summary>
		private string _ActiveElementText = string.Empty;

		/// <summary>
		/// Ranges of every matching literal in the replace scope, the active one included, each
		/// bound to the document; it is filled in ReplaceConstants and read by the position,
		/// replace and dialog code.
		/// </summary>
		private ArrayList _ReplaceRanges = null;

		/// <summary>
		/// Range that most recently received the constant name, or the range the dialog is showing.
		/// </summary>
		private SourceRange _LastConstantRange		= SourceRange.Empty;
		/// <summary>
		/// Clone of the literal's range, bound to the document so that it follows edits; it is used
		/// to restore the selection at the end.
		/// </summary>
		private SourceRange _ActiveElementRange		= SourceRange.Empty;
		/// <summary>
		/// Range of the name that replaced the active literal.
		/// </summary>
		private SourceRange _FirstReplacedElementRange = SourceRange.Empty;

		/// <summary>
		/// Cleared before each availability check and set in SaveActiveElement; RemoveRangeBindings
		/// releases its range binding.
		/// </summary>
		private LanguageElement _ActiveElement = null;
		/// <summary>
		/// Linked-identifier list created for each run in StartRefactoring; every inserted name and
		/// the declaration's name are added to it, so they are edited together afterward.
		/// </summary>
		private ILinkedIdentifierList _Links = null;

		/// <summary>
		/// Target reported by the picker; it is read by GetPositionForPicker and
		/// ReformatDeclarationForPicker.
		/// </summary>
		private TargetPickerLocation _PickerLocation;
		/// <summary>
		/// Where a C++ constant goes; it stays None for other languages and for the Usial provider,
		/// and then GetDeclarationPosition falls back to the options.
		/// </summary>
		private CPPConstantLocation _ConstantLocation;
		/// <summary>
		/// Language identifier from the apply arguments, passed to GenerateElement so the
		/// declaration text matches the document.
		/// </summary>
		private string _LanguageID;

		#endregion

		#region PlugIn Designer Generated Code :)
		/// <summary>
		/// Components that InitializeComponent creates and wires; both providers send their
		/// Cancelled event to rpIntroduceConstant_Cancel.
		/// </summary>
		private DevExpress.Refactor.Core.RefactoringProvider rpIntroduceConstant;
		private DevExpress.SolriNex.PlugInCore.ActionHint ahIntroduceConstant;
		private System.ComponentModel.IContainer components;
		private DevExpress.SolriNex.PlugInCore.TargetPicker tPicker;
		private DevExpress.Refactor.Core.InteractiveTextChange tcsIntroduceConstant;
		private DevExpress.SolriNex.Core.ShortcutsHint keyHntIntroduceConstant;
		private DevExpress.Refactor.Core.RefactoringProvider rpIntroduceConstantLocal;

		#region Constructor, Destructor and Initialization
		/// <summary>
		/// InitializeComponent must run before LoadUserInterfaceText, which writes into the
		/// components that it creates.
		/// </summary>
		public IntroduceConstantPlugIn() {
			// Required for Windows.Forms Class Composition Designer support
			InitializeComponent();
			InitializeFields();
			LoadUserInterfaceText();
		}

		/// <summary>
		/// Replaces the default captions with shared UI strings; each ChangeBehaviorDescription
		/// call finds its shortcut row by the ActionName assigned in InitializeComponent, so those
		/// names must stay in step.
		/// </summary>
		public void LoadUserInterfaceText() {
			rpIntroduceConstant.Description = DevExpress.Refactor.Core.UI.IntroduceConstant.Description;
			rpIntroduceConstant.DisplayName = DevExpress.Refactor.Core.UI.IntroduceConstant.Name;
			rpIntroduceConstant.ActionHintText = DevExpress.Refactor.Core.UI.IntroduceConstant.Name;
			ahIntroduceConstant.Feature = DevExpress.Refactor.Core.SharedText.Refactoring;
			ahIntroduceConstant.Text = DevExpress.Refactor.Core.UI.IntroduceConstant.Name;
			keyHntIntroduceConstant.ChangeBehaviorDescription("Refactor Target Move Up",DevExpress.Refactor.Core.SharedText.MoveTargetPickerUp);
			keyHntIntroduceConstant.ChangeBehaviorDescription("Refactor Target Move Down",DevExpress.Refactor.Core.SharedText.MoveTargetPickerDown);
			keyHntIntroduceConstant.ChangeBehaviorDescription("Refactor Accept",DevExpress.Refactor.Core.UI.IntroduceConstant.IntroduceConstantAtTargetLocation);
			keyHntIntroduceConstant.ChangeBehaviorDescription("Refactor Cancel",DevExpress.Refactor.Core.SharedText.CancelThisRefactoring);
			keyHntIntroduceConstant.Key = DevExpress.Refactor.Core.UI.ShortCutHint.Key;
			keyHntIntroduceConstant.Behavior = DevExpress.Refactor.Core.UI.ShortCutHint.Behavior;
			keyHntIntroduceConstant.UndefinedText = DevExpress.Refactor.Core.UI.ShortCutHint.UndefinedText;
			keyHntIntroduceConstant.OrText = DevExpress.Refactor.Core.UI.ShortCutHint.OrText;
			keyHntIntroduceConstant.Title = DevExpress.Refactor.Core.UI.IntroduceConstant.TargetingTitle;
			tcsIntroduceConstant.Title = DevExpress.Refactor.Core.SharedText.ReplaceExpressions;
			rpIntroduceConstantLocal.Description = DevExpress.Refactor.Core.UI.IntroduceConstantLocal.Description;
			rpIntroduceConstantLocal.DisplayName = DevExpress.Refactor.Core.UI.IntroduceConstantLocal.Name;
			rpIntroduceConstantLocal.ActionHintText = DevExpress.Refactor.Core.UI.IntroduceConstantLocal.ActionHintText;
		}

		public override void InitializePlugIn() {
			base.InitializePlugIn();
		}
		public override void FinalizePlugIn() {
			base.FinalizePlugIn();
		}
		/// <summary>
		/// Creates the components inside BeginInit/EndInit and subscribes every handler; AutoUndo
		/// is off on both providers, and DoRefactoring opens its own parent undo unit instead.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow1 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
			DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow2 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
			DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow3 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
			DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow4 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
			this.rpIntroduceConstant = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			this.ahIntroduceConstant = new DevExpress.SolriNex.PlugInCore.ActionHint(this.components);
			this.tPicker = new DevExpress.SolriNex.PlugInCore.TargetPicker(this.components);
			this.keyHntIntroduceConstant = new DevExpress.SolriNex.Core.ShortcutsHint(this.components);
			this.tcsIntroduceConstant = new DevExpress.Refactor.Core.InteractiveTextChange(this.components);
			this.rpIntroduceConstantLocal = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpIntroduceConstant)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ahIntroduceConstant)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.tPicker)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.tcsIntroduceConstant)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rpIntroduceConstantLocal)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.rpIntroduceConstant.ActionHintText = "";
			this.rpIntroduceConstant.AutoActivate = true;
			this.rpIntroduceConstant.AutoUndo = false;
			this.rpIntroduceConstant.Description = "$Declares a new constant initialized to the value of the string or number under t" +
				"he caret.";
			this.rpIntroduceConstant.ProviderName = "Introduce Constant";
			this.rpIntroduceConstant.Register = true;
			this.rpIntroduceConstant.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpIntroduceConstant_CheckAvailability);
			this.rpIntroduceConstant.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpIntroduceConstant_PreparePreview);
			this.rpIntroduceConstant.Cancelled += new DevExpress.Refactor.Core.RefactoringCancelledEventHandler(this.rpIntroduceConstant_Cancel);
			this.rpIntroduceConstant.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpIntroduceConstant_Execute);
			this.ahIntroduceConstant.Color = System.Drawing.Color.Red;
			this.ahIntroduceConstant.Feature = null;
			this.ahIntroduceConstant.OptionsPath = null;
			this.ahIntroduceConstant.ResetDisplayCountOnStartup = false;
			this.ahIntroduceConstant.Text = "$Introduce Constant";
			this.tPicker.BigHint = null;
			this.tPicker.IsModalMode = false;
			this.tPicker.ShortcutsHint = this.keyHntIntroduceConstant;
			this.tPicker.TargetSelected += new DevExpress.SolriNex.PlugInCore.TargetSelectedEventHandler(this.tPicker_TargetSelected);
			this.tPicker.Canceled += new System.EventHandler(this.tPicker_Canceled);
			this.keyHntIntroduceConstant.AnimationSpeed = DevExpress.SolriNex.Core.AnimationSpeed.Normal;
			this.keyHntIntroduceConstant.Behavior = "Behavior";
			this.keyHntIntroduceConstant.FeatureDetail = null;
			this.keyHntIntroduceConstant.Key = "Key";
			shortcutsHintRow1.ActionName = "Refactor Target Move Up";
			shortcutsHintRow1.Behavior = "$Move the target picker <b>up</b>.";
			shortcutsHintRow1.Icon = DevExpress.SolriNex.Core.BehaviorIcon.None;
			shortcutsHintRow1.RowName = "";
			shortcutsHintRow1.RowStyle = DevExpress.SolriNex.Core.RowStyle.Normal;
			shortcutsHintRow2.ActionName = "Refactor Target Move Down";
			shortcutsHintRow2.Behavior = "$Move the target picker <b>down</b>.";
			shortcutsHintRow2.Icon = DevExpress.SolriNex.Core.BehaviorIcon.None;
			shortcutsHintRow2.RowName = "";
			shortcutsHintRow2.RowStyle = DevExpress.SolriNex.Core.RowStyle.Alternating;
			shortcutsHintRow3.ActionName = "Refactor Accept";
			shortcutsHintRow3.Behavior = "$<b>Introduce the constant</b> at the target location.";
			shortcutsHintRow3.Icon = DevExpress.SolriNex.Core.BehaviorIcon.Accept;
			shortcutsHintRow3.RowName = "";
			shortcutsHintRow3.RowStyle = DevExpress.SolriNex.Core.RowStyle.Normal;
			shortcutsHintRow4.ActionName = "Refactor Cancel";
			shortcutsHintRow4.Behavior = "$<b>Cancel</b> this refactoring.";
			shortcutsHintRow4.Icon = DevExpress.SolriNex.Core.BehaviorIcon.Cancel;
			shortcutsHintRow4.RowName = "";
			shortcutsHintRow4.RowStyle = DevExpress.SolriNex.Core.RowStyle.Warning;
			this.keyHntIntroduceConstant.Shortcuts.Add(shortcutsHintRow1);
			this.keyHntIntroduceConstant.Shortcuts.Add(shortcutsHintRow2);
			this.keyHntIntroduceConstant.Shortcuts.Add(shortcutsHintRow3);
			this.keyHntIntroduceConstant.Shortcuts.Add(shortcutsHintRow4);
			this.keyHntIntroduceConstant.Title = "$Introduce Constant -- Targeting";
			this.keyHntIntroduceConstant.UserGuidePage = null;
			this.tcsIntroduceConstant.InSuspendState = false;
			this.tcsIntroduceConstant.IsModalMode = true;
			this.tcsIntroduceConstant.MoveCaret = true;
			this.tcsIntroduceConstant.ShowHint = false;
			this.tcsIntroduceConstant.Title = "";
			this.tcsIntroduceConstant.ShowNextCall += new DevExpress.SolriNex.PlugInCore.TextChangeSelectorMovedEventHandler(this.tcsIntroduceConstant_ShowNextCall);
			this.tcsIntroduceConstant.Commited += new DevExpress.SolriNex.PlugInCore.TextChangeSelectorMovedEventHandler(this.tcsIntroduceConstant_Commited);
			this.tcsIntroduceConstant.Stopped += new System.EventHandler(this.tcsIntroduceConstant_Stopped);
			this.tcsIntroduceConstant.Canceled += new System.EventHandler(this.tcsIntroduceConstant_Canceled);
			this.tcsIntroduceConstant.ShowPreviousCall += new DevExpress.SolriNex.PlugInCore.TextChangeSelectorMovedEventHandler(this.tcsIntroduceConstant_ShowPreviousCall);
			this.tcsIntroduceConstant.AllCommited += new System.EventHandler(this.tcsIntroduceConstant_AllCommited);
			this.rpIntroduceConstantLocal.ActionHintText = "Introduce Constant (local)";
			this.rpIntroduceConstantLocal.AutoActivate = true;
			this.rpIntroduceConstantLocal.AutoUndo = false;
			this.rpIntroduceConstantLocal.Description = "Declares a new constant initialized to the value of the string or number under t" +
				"he caret.";
			this.rpIntroduceConstantLocal.ProviderName = "Introduce Constant (local)";
			this.rpIntroduceConstantLocal.Register = true;
			this.rpIntroduceConstantLocal.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpIntroduceConstantLocal_CheckAvailability);
			this.rpIntroduceConstantLocal.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpIntroduceConstantLocal_PreparePreview);
			this.rpIntroduceConstantLocal.Cancelled += new DevExpress.Refactor.Core.RefactoringCancelledEventHandler(this.rpIntroduceConstant_Cancel);
			this.rpIntroduceConstantLocal.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpIntroduceConstantLocal_Apply);
			this.OptionsChanged += new DevExpress.SolriNex.Core.OptionsChangedEventHandler(this.IntroduceConstantPlugIn_OptionsChanged);
			((System.ComponentModel.ISupportInitialize)(this.rpIntroduceConstant)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ahIntroduceConstant)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.tPicker)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.tcsIntroduceConstant)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rpIntroduceConstantLocal)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}	
		#endregion
		#endregion
		#region Refactoring

		#region General
        /// <summary>
        /// Returns the active element when it is itself a Method, otherwise its nearest enclosing
        /// method, and null when nothing is active.
        /// </summary>
        private Method GetActiveMethod()
        {
            LanguageElement active = SolriNex.Source.CodeActive;

            if (active == null)
            {
                return null;
            }

            if (active is Method)
            {
                return active as Method;
            }

            return active.GetParentMethod();
        }

        /// <summary>
        /// Returns the active element when it is a type element, otherwise its nearest enclosing
        /// class, interface, struct or module; the result is null for code outside any type.
        /// </summary>
        private LanguageElement GetActiveClassInterfaceStructOrModule()
        {
            LanguageElement active = SolriNex.Source.CodeActive;

            if (active == null)
            {
                return null;
            }

            if (active is ITypeElement)
            {
                return active;
            }

            return active.GetParentClassInterfaceStructOrModule();
        }

        /// <summary>
        /// Walks every macro in the file and returns the first one whose name range contains the
        /// point; it returns null for a missing file, an empty point or a file without macros.
        /// </summary>
        private MacroInfo GetMacroInfo(SourceFile fileNode, SourcePoint point)
        {
            if (fileNode == null || point.IsEmpty == true)
            {
                return null;
            }

            MacroInfoCollection macroInfos = fileNode.MacroRanges;

            if (macroInfos == null || macroInfos.Count == 0)
            {
                return null;
            }

            foreach (MacroInfo macroInfo in macroInfos.Values)
            {
                SourceRange range = macroInfo.MacroNameRange;
                if (range.Contains(point) == true)
                {
                    return macroInfo;
                }
            }

            return null;
        }

        /// <summary>
        /// True only when the caret lies on a macro name in the document's file.
        /// </summary>
        private bool InsideMacro(TextDocument document, SourcePoint caret)
        {
            if (document == null)
            {
                return false;
            }

            SourceFile fileNode = document.FileNode;

            MacroInfo info = GetMacroInfo(fileNode, caret);

            return info != null;
        }

        /// <summary>
        /// Runs ordered checks, each of which can end with Unavailable; in C++ for the Local
        /// provider it also adds the location submenu items before reporting Available.
        /// </summary>
        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea, IntroduceConstantType icType)
        {
            // A literal written inside a macro name cannot be replaced in place.
            if (InsideMacro(ea.TextDocument, ea.Caret) == true)
            {
                return RefactoringAvailability.Unavailable;
            }

            LanguageElement active = ea.CodeActive;

            if (active == null)
            {
                return RefactoringAvailability.Unavailable;
            }

            // Accepts a primitive literal or a unary operator expression such as "-1", but not a
            // logical inversion such as "!flag".
            if (!(active is PrimitiveExpression))
            {
                UnaryOperatorExpression unary = active as UnaryOperatorExpression;

                if (unary == null || (unary is LogicalInversion))
                {
                    return RefactoringAvailability.Unavailable;
                }
            }

            Param parentParam;

            // The Usial provider declares the constant inside a member, so the literal needs an
            // enclosing method, property or event.
            if (icType == IntroduceConstantType.Usial)
            {
                if (active.GetParentMethodOrPropertyOrEvent() == null)
                {
                    return RefactoringAvailability.Unavailable;
                }
                // Do not detect optional params
                parentParam = active.GetParent(LanguageElementType.Parameter) as Param;
                if (parentParam != null && parentParam.IsOptional)
                {
                    return RefactoringAvailability.Unavailable;
                }
                // Do not refactor constructor base call params
                if (active.GetParent(LanguageElementType.Constructor) != null)
                {
                    return RefactoringAvailability.Unavailable;
                }
            }
            // Outside C++ and HTML/XML the literal must sit inside a type, because the declaration
            // scopes used later are type-based.
            if (!SolriNex.Language.IsCPlusPlus && !SolriNex.Language.IsHTML_XML)
            {
                LanguageElement parent = active.GetParentClassInterfaceStructOrModule();
                if (parent == null)
                {
                    return RefactoringAvailability.Unavailable;
                }
            }

            if (!SolriNex.Language.SupportsConstantDeclarations)
            {
                return RefactoringAvailability.Unavailable;
            }

            bool forCppNative = false;

            // For the Usial provider in C++, a nullptr literal is refused when the active project
            // has no native compile options.
            if (SolriNex.Language.IsCPlusPlus && active is PrimitiveExpression && icType == IntroduceConstantType.Usial)
            {
                forCppNative = true;
                ProjectElement project = SolriNex.Source.ActiveProject;
                if (project != null && project.HasNativeCompileOptions == false)
                {
                    PrimitiveExpression primitive = (PrimitiveExpression)active;
                    if (primitive.PrimitiveType == PrimitiveType.NullPtr)
                    {
                        return RefactoringAvailability.Unavailable;
                    }
                }
            }

            Method parentMethod = active.GetParentMethod();

            // Literals inside InitializeComponent are not offered.
            if (parentMethod != null && parentMethod.Name == STR_InitializeComponent)
            {
                return RefactoringAvailability.Unavailable;
            }

            string expression = ea.TextDocument.GetText(active.Range);

            // A literal whose text is exactly two quote characters, the empty string, is not
            // offered.
            if (expression == "\"\"")
            {
                return RefactoringAvailability.Unavailable;
            }

            if (ConstantsHelper.IsValidSelection(new RefactoringContext(ea)) == false)
            {
                return RefactoringAvailability.Unavailable;
            }

            if (ConstantsHelper.IsValidParentElement(active) == false)
            {
                return RefactoringAvailability.Unavailable;
            }

            if (ConstantsHelper.IsValidExpression(active) == false)
            {
                return RefactoringAvailability.Unavailable;
            }

            // forCppNative can only be true for Usial, so in this branch it is always false:
            // Global and Macro are always added, and Class is added when the literal sits in a
            // type.
            if (SolriNex.Language.IsCPlusPlus && icType != IntroduceConstantType.Usial)
            {
                LanguageElement parent = active.GetParentClassInterfaceStructOrModule();

                if (parent != null && forCppNative == false)
                {
                    ea.AddSubMenuItem(STR_SubMenuClass);
                }
                if (forCppNative == false)
                {
                    ea.AddSubMenuItem(STR_SubMenuGlobal);
                }
                ea.AddSubMenuItem(STR_SubMenuMacro);
            }

            return RefactoringAvailability.Available;
        }

        /// <summary>
        /// Returns the enclosing method or property when PositionMethod is set; otherwise it
        /// returns the enclosing type, or the file when there is no type.
        /// </summary>
        private LanguageElement GetActiveScope(LanguageElement element)
		{
			LanguageElement scope = null;
			if (element == null)
				return scope;

			if (Options.PositionMethod == true)
			{
				scope = element.GetParentMethodOrProperty();
			}
			else
			{
				scope = element.GetParentClassInterfaceStructOrModule();
				if (scope == null)
					return element.FileNode;
			}

			return scope;
		}
        
        /// <summary>
        /// Adds the range of every local reference to the declaration, found within the active
        /// type, to _Links; _Links must already exist.
        /// </summary>
        private void LinkAllReferencesIfExist(LanguageElement declaration)
		{
			LanguageElement classScope = GetActiveClassInterfaceStructOrModule();
			if (classScope == null || declaration == null)
				return;
			
			ArrayList references = SolriNex.Refactoring.FindAllLocalReferences(classScope,declaration);
			if (references == null || references.Count == 0)
				return;

			for(int i=0;i<references.Count;i++)
			{
				LanguageElement element = references[i] as LanguageElement;
				if (element == null)
					continue;
		
				SourceRange range = element.Range;
				_Links.Add(range, true);			
			}

			return;
		}

		/// <summary>
		/// Compares only the direct children of the scope, so a Const inside a nested block or type
		/// is not found; an empty name gives false.
		/// </summary>
		private bool CheckConstElementsInScope(LanguageElement scope, string name)
		{
			if (scope == null || name == string.Empty)
				return false;

			for(int i=0; i<scope.NodeCount; i++)
			{
				Const name_const = scope.Nodes[i] as Const;
				if (name_const == null)
					continue;
		
				if (name_const.Name == name)
					return true;
			}
			return false;
		}

		private bool CheckConstElements(LanguageElement scope, string name)
		{
			if (scope == null || name == string.Empty)
				return false;
			
			if (CheckConstElementsInScope(scope,name))
				return true;

			return false;
		}

		/// <summary>
		/// Uses GetDeclarationScope, so the name is looked up in the same scope where the
		/// declaration would be placed.
		/// </summary>
		private bool CheckForDeclarationExistence(LanguageElement active, string name, IntroduceConstantType icType)
		{
			if (active == null || name == string.Empty)
				return false;
			
			LanguageElement scope = GetDeclarationScope(active,icType);
			if (scope == null)
				return false;
			
			if (CheckConstElements(scope,name))
				return true;
			
			return false;
		}

		/// <summary>
		/// Wraps the name in TextCommands.Link so that InsertDeclaration can find a linked
		/// identifier in the inserted text, and takes the literal's own text as the initial value.
		/// </summary>
		private Const GetConstDeclaration(LanguageElement active, string name, string type, string initValue, IntroduceConstantType icType)
		{
			if (active == null || name == string.Empty || type == string.Empty || initValue == string.Empty)
				return null;
			
			Const Declaration = new Const(type,TextCommands.Link(name),new SnippetExpression(initValue));
			// Type-level visibility applies only to class-level placement, meaning neither
			// PositionMethod nor the Usial provider, and only inside a type; C++ class constants
			// are also made static.
			if (Options.PositionMethod == false &&   icType != IntroduceConstantType.Usial)
			{
				LanguageElement classElement = GetActiveClassInterfaceStructOrModule();
				if (classElement != null)
				{
                    Declaration.Visibility = SolriNex.CodeStyle.ScopeConstant;

					if (SolriNex.Language.IsCPlusPlus)
						Declaration.IsStatic = true;
				}
			}
			return Declaration;
        }
        
        private SourceRange GetFirstExpressionRange(ArrayList ranges, LanguageElement active)
		{
			SourceRange firstRange = SourceRange.Empty;
			if (active == null)
				return firstRange;

			if (Options.ReplaceOnce == true)
				return active.Range;

			if (ranges == null || ranges.Count == 0)
				firstRange = active.Range;
			else
			{
				firstRange = (SourceRange)ranges[0];
				SourcePoint activeStart = active.Range.Start;
				if (activeStart.Line < firstRange.Start.Line)
					firstRange = active.Range;
			}
			return firstRange;
		}
        
        /// <summary>
        /// When the type already has constants, the position is the end of the last one, so a line
        /// break is put first and the trailing terminator is removed; otherwise the text is
        /// returned unchanged.
        /// </summary>
        private string ReformatDeclarationForType(string result)
		{
			string reformatted = string.Empty;
			LanguageElement classElement = GetActiveClassInterfaceStructOrModule();
			
			if (SolriNex.StrUtil.IsNullOrEmpty(result) || classElement == null)
				return result;

			reformatted = result;
			if (_ClassHasConsts == true)
				reformatted = SolriNex.StrUtil.RemoveLastLineTerminator("\r\n"+reformatted);

			return reformatted;
		}

		private string ReformatDeclarationForAbove(ArrayList ranges, LanguageElement active, string result)
		{
			if (result == null || result.Length == 0)
				return result;
			
			SourceRange firstRange = GetFirstExpressionRange(ranges, active);
			LanguageElement method = GetMethodOfFirstRange(firstRange);

			return result;
		}


		/// <summary>
		/// Applies only after a picker target was chosen; indent is empty, so with a bottom element
		/// the text stays as generated, and otherwise it gets a leading line break with its
		/// trailing terminator removed.
		/// </summary>
		private string ReformatDeclarationForPicker(string result)
		{
			if (_PickerLocation == null)
				return result;

			LanguageElement activeElement = _PickerLocation.ActiveElement;
			LanguageElement bottomElement = _PickerLocation.BottomElement;
			
			string reformatted = result;
			if (result == string.Empty || _LocationSelected == false || activeElement == null)
				return reformatted;

			SourcePoint position = _PickerLocation.SourcePoint;

			string indent = string.Empty;
			
			if (bottomElement != null)
				reformatted = indent+reformatted+indent;
			else
				reformatted = "\r\n" + indent + SolriNex.StrUtil.RemoveLastLineTerminator(reformatted);

			return reformatted;
		}

		/// <summary>
		/// _StartStringOfRegion was captured by GetPositionForRegion or GetStartStringOfRegion, so
		/// the declaration takes the region's leading text.
		/// </summary>
		private string ReformatDeclarationForRegion(string result)
		{
			if (result == string.Empty)
				return string.Empty;
			return _StartStringOfRegion + result;
		}

		private string ReformatDeclarationForMethod(string result)
		{
			Method method = GetActiveMethod();

			if (result == string.Empty || method == null)
				return result;
			return result;
		}

		/// <summary>
		/// Builds a #define whose name is wrapped in a link; type must be non-empty but is not
		/// emitted, and initValue may be empty but not null.
		/// </summary>
		private LanguageElement GetMacroDeclaration(LanguageElement active, string name, string type, string initValue)
		{
			if (active == null || SolriNex.StrUtil.IsNullOrEmpty(name) || SolriNex.StrUtil.IsNullOrEmpty(type) || initValue == null)
				return null;
			
			DefineDirective Directive = new DefineDirective();
			Directive.Name = TextCommands.Link(name);
			Directive.Expression = initValue;

			return Directive;
		}

		/// <summary>
		/// Builds either a #define (Macro location) or a Const, renders it in _LanguageID, and then
		/// lets the first enabled position option pick the formatter, in the same priority as
		/// GetDeclarationPosition: Class, Above, Picker, Region, Method.
		/// </summary>
		private string GetConstantDeclaration(ArrayList ranges, LanguageElement active, string name, string type, string initValue, IntroduceConstantType icType)
		{
			string result = string.Empty;
			
			if (active == null || name == string.Empty || type == string.Empty || initValue == string.Empty)
				return result;
			
			LanguageElement Declaration = null;
			if (_ConstantLocation == CPPConstantLocation.Macro)
				Declaration = GetMacroDeclaration(active,name,type,initValue);			
			else	
				Declaration = GetConstDeclaration(active,name,type,initValue,icType);
			result = SolriNex.Language.GenerateElement(Declaration, _LanguageID);

			if (icType == IntroduceConstantType.Usial)
				return ReformatDeclarationForMethod(result);

			if (Options.PositionClass == true)
			{
				result = ReformatDeclarationForType(result);
			}
			else if (Options.PositionAbove == true)
			{
				result = ReformatDeclarationForAbove(ranges,active,result);
			}
			else if (Options.PositionPicker == true)
			{
				result = ReformatDeclarationForPicker(result);
			}
			else if (Options.PositionRegion == true)
			{
				result = ReformatDeclarationForRegion(result);
			}
			else if (Options.PositionMethod == true)
			{
				result = ReformatDeclarationForMethod(result);
			}
			return result;
		}

		/// <summary>
		/// Matches direct-child Const nodes on both name and value text, reading the value from the
		/// active document; for example, an existing Const named X with value "abc" matches only
		/// name X and initValue "abc".
		/// </summary>
		private bool FindDeclarationWithSameExpressionInScope(LanguageElement scope, string name, string initValue)
		{
			if (scope == null || name == string.Empty || initValue == string.Empty)
				return false;

			for(int i=0;i<scope.NodeCount;i++)
			{
				Const Declaration = scope.Nodes[i] as Const;
				if (Declaration == null )
					continue;
			
				if (Declaration.Name != name)
					continue;

				string initDeclaration = SolriNex.Documents.ActiveTextDocument.GetText(Declaration.Value.Range);
				if (initDeclaration != initValue)
					continue;

				return true;
			}
			return false;
		}

		private bool FindDeclarationWithSameExpression(LanguageElement active, string name, string initValue, IntroduceConstantType icType)
		{
			if (active == null || name == string.Empty || initValue == string.Empty)
				return false;
			LanguageElement scope = GetDeclarationScope(active,icType);
			if (scope == null)
				return false;

			return FindDeclarationWithSameExpressionInScope(scope,name,initValue);
		}

		private bool DirectiveExists(LanguageElementCollection directives, string name)
		{
			if (directives == null || SolriNex.StrUtil.IsNullOrEmpty(name))
				return false;

			foreach (DefineDirective def in directives)
			{
				if (def.Name == name)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Appends the loop counter to the name it already has, so collisions grow it cumulatively:
		/// "MAX" becomes "MAX1", then "MAX12", then "MAX123". It stops at the first free name or
		/// after 99 attempts, and for ASP files it searches the code part.
		/// </summary>
		private string GetUniqueMacroName(string name)
		{            
			if (SolriNex.StrUtil.IsNullOrEmpty(name))
				return string.Empty;
			
			LanguageElement fileNode = SolriNex.Source.ActiveSourceFile;
			if (fileNode == null)
				return name;

			if (((IAspSourceFile)fileNode).Code != null)
				fileNode = ((IAspSourceFile)fileNode).Code;

			LanguageElementCollection directives = SolriNex.Refactoring.FindAllDefineDirectives(fileNode);
			if (directives == null || directives.Count < 1)
				return name;

			for (int i=1;i<100;i++)
			{
				if (DirectiveExists(directives, name) == false)
					break;

				name = name+i.ToString();
			}
			return name;
		}
        
        /// <summary>
        /// Macros get file-level uniqueness. A string constant whose name and value already exist
        /// is reused as is, and PutDeclarationIfNeeded then links to it instead of inserting.
        /// Otherwise the name is made unique in the method (PositionMethod or Usial), the type, or
        /// the file.
        /// </summary>
        private string GetUniqueConstantName(LanguageElement active, string name, string type, string initValue, IntroduceConstantType icType)
		{
			if (_ConstantLocation == CPPConstantLocation.Macro)
				return GetUniqueMacroName(name);
			if (type.ToLower() == "string" && FindDeclarationWithSameExpression(active, name, initValue, icType) == true)
				return name;
			
			LanguageElement parent = active.GetParentClassInterfaceStructOrModule();
			if (Options.PositionMethod == true || icType == IntroduceConstantType.Usial)
				parent = active.GetMethod();

			if (parent == null)
				parent = active.FileNode;
			
			return NameCollision.GetUniqueNameInsideScope(parent, name);
		}

		/// <summary>
		/// Writes the unique name to constantName and returns the declaration text; with an empty
		/// input it returns empty and leaves constantName unchanged.
		/// </summary>
		private string GetUniqueDeclaration(ArrayList ranges, LanguageElement active, string name, string type, string initValue, ref string constantName, IntroduceConstantType icType)
		{
			if (active == null || name == string.Empty || type == string.Empty || initValue == string.Empty)
				return string.Empty;
			
			constantName = GetUniqueConstantName(active,name,type,initValue, icType);
			
			return GetConstantDeclaration(ranges, active,constantName,type, initValue, icType);
		}

		/// <summary>
		/// An enclosing HTML script tag takes precedence; next comes the method or property for
		/// PositionMethod or Usial, and otherwise the type around the caret, not around active.
		/// </summary>
		private LanguageElement GetDeclarationScope(LanguageElement active, IntroduceConstantType icType)
		{
			if (active == null)
				return null;

			LanguageElement inScriptTag = active.GetParent(LanguageElementType.HtmlScript) as HtmlScriptDefinition;
			if (inScriptTag != null)
				return inScriptTag;

			if (Options.PositionMethod == true || icType == IntroduceConstantType.Usial)
				return active.GetParentMethodOrProperty();
			return GetActiveClassInterfaceStructOrModule();
		}

		/// <summary>
		/// Clears any linked list already attached to the declaration's name, adds the name to
		/// _Links, and then adds every reference to it.
		/// </summary>
		private void LinkElementName(LanguageElement declaration)
		{
			if (declaration == null || _Links == null)
				return;

			TextDocument document = SolriNex.Documents.ActiveTextDocument;
			if (document == null)
				return;
			
			SourceRange nameRange = GetDeclarationNameRange(declaration);
			if (nameRange == SourceRange.Empty)
				return;
			
			ClearExistingLinkedIdentifierList(nameRange, document);
			
			_Links.Add(nameRange, true);
			
			CreateNewLinkedIdentifierList(declaration);
		}

		/// <summary>
		/// The range of the name the new constant (or #define) declares.
		/// </summary>
		private SourceRange GetDeclarationNameRange(LanguageElement declaration)
		{
			return declaration.NameRange;
		}

		/// <summary>
		/// Links every direct-child Const that has the name.
		/// </summary>
		private void FindAndLinkDeclarationNameOther(LanguageElement scope, string name)
		{
			if (scope == null || name == string.Empty)
				return;
			
			for(int i=0; i<scope.NodeCount; i++)
			{
				Const Declaration = scope.Nodes[i] as Const;
				if (Declaration == null )
					continue;
			
				if (Declaration.Name != name)
					continue;

				LinkElementName(Declaration);
			}
		}

		/// <summary>
		/// Only the list of the first linked identifier found on the name range is cleared.
		/// </summary>
		private void ClearExistingLinkedIdentifierList(SourceRange nameRange, TextDocument document)
		{
			if (nameRange == SourceRange.Empty || document == null)
				return;

			ILinkedIdentifier[] lid = SolriNex.LinkedIdentifiers.Find(document, nameRange);
			if (lid.Length < 1)
			{
				return;
			}
			ILinkedIdentifierList list = lid[0].List;
			if (list != null)
			{
				list.Clear();
			}
		}

		private void FillLinkedIdentifierList(LanguageElementCollection references)
		{
			if (references == null || _Links == null)
				return;

			for(int i=0;i<references.Count;i++)
			{
				LanguageElement element = references[i];
				if (element == null)
					continue;
		
				SourceRange range = element.Range;
				_Links.Add(range, true);			
			}

			// Links must be rebuilt, since the first 
			// identifier must be declared first.  Since we're adding the 
			// references to the discovered first, we must rebuild the list
			// to ensure the declaration is the first identifier.
			_Links.Invalidate();
		}

		/// <summary>
		/// Finds references within the type enclosing the declaration and adds them to _Links.
		/// </summary>
		private void CreateNewLinkedIdentifierList(LanguageElement declaration)
		{
			if (declaration == null)
				return;
			
			LanguageElement scope = declaration.GetParentClassInterfaceStructOrModule();
			ReferenceSearcher searcher = new ReferenceSearcher();
			LanguageElementCollection references = searcher.FindReferences(scope, declaration);
			
			FillLinkedIdentifierList(references);
		}

		private void FindAndLinkDeclarationName(LanguageElement active, string constantName, IntroduceConstantType icType)
		{
			if (active == null || constantName == string.Empty)
				return;
			
			LanguageElement scope = GetDeclarationScope(active, icType);
			if (scope == null)
				return;
			FindAndLinkDeclarationNameOther(scope,constantName);
		}

		/// <summary>
		/// When no Const with this name exists in the target scope, the declaration is inserted,
		/// and an empty position falls back to the type-level position and formatting. Otherwise
		/// the name was reused from an existing constant, so that constant is linked. Only Const
		/// nodes are checked, so a #define is always inserted.
		/// </summary>
		private void PutDeclarationIfNeeded(LanguageElement active, SourcePoint position, string declaration, string constantName, IntroduceConstantType icType)
		{			
			if (active == null)
				return;
			if (CheckForDeclarationExistence(active,constantName, icType) == false)
			{
				if (position == SourcePoint.Empty)
				{
					position = GetPositionForType(active);
					declaration = ReformatDeclarationForType(declaration);
				}
				InsertDeclaration(position, declaration);
				return;
			}
			FindAndLinkDeclarationName(active,constantName, icType);
		}

		/// <summary>
		/// Takes the following line's text from column 1 up to the point's offset; Basic clears it.
		/// </summary>
		private void GetStartStringOfRegion(SourcePoint regionPoint)
		{
			if (regionPoint == SourcePoint.Empty)
				return;

			_StartStringOfRegion = SolriNex.Documents.ActiveTextDocument.GetText(regionPoint.Line + 1, 1, regionPoint.Line + 1, regionPoint.Offset);
			if (SolriNex.Language.Active == "Basic")
				_StartStringOfRegion = string.Empty;
		}

		/// <summary>
		/// For a delimited block, returns column 1 of the line after the opening delimiter;
		/// otherwise it returns the element's start.
		/// </summary>
		private SourcePoint GetCodeBlockStart(LanguageElement scope)
		{
			if (scope == null)
				return SourcePoint.Empty;

			SourcePoint startBlock = scope.Range.Start;
			if (scope is DelimiterCapableBlock)
			{
				SourcePoint start = ((DelimiterCapableBlock)scope).BlockStart.Start;
				startBlock = new SourcePoint(start.Line + 1, 1);
			}
			return startBlock;
		}

		private SourcePoint ConvertAncestorType(LanguageElement scope, SourcePoint regionPoint)
		{
			if (scope == null)
				return regionPoint;

			TypeDeclaration typeDeclaration = scope as TypeDeclaration;
			if (typeDeclaration == null)
				return regionPoint;

			TypeReferenceExpression lastType = typeDeclaration.PrimaryAncestorType;
			TypeReferenceExpressionCollection types = typeDeclaration.SecondaryAncestorTypes;
			if (types.Count > 0)
				lastType = types[types.Count - 1];

			if (lastType == null )
				return regionPoint;

			SourcePoint end = lastType.Range.End;
			if (end.Line < regionPoint.Line)
				return regionPoint;

			SourcePoint typeEndPoint = lastType.Range.End;
			return new SourcePoint(typeEndPoint.Line + 1, 1);
		}

		/// <summary>
		/// Inserts the region at the type's code block start, or after the last implemented type
		/// when there is one, records the region's indent, and returns the line below the insertion
		/// point, which lands between header and footer.
		/// </summary>
		private SourcePoint InsertNewRegion(string regionDeclaration, bool isImplements)
		{
			LanguageElement classScope = GetActiveClassInterfaceStructOrModule();
			
			if (regionDeclaration == null || classScope == null)
				return SourcePoint.Empty;

			SourcePoint startBlock = GetCodeBlockStart(classScope);
			int line = startBlock.Line + (isImplements ? 1 : 0);

			startBlock = new SourcePoint(line, startBlock.Offset);

			if (isImplements)
			{
				TypeDeclaration typeDeclaration = classScope as TypeDeclaration;
				if (typeDeclaration != null)
				{
					TypeReferenceExpression lastType = typeDeclaration.SecondaryAncestorTypes[typeDeclaration.SecondaryAncestorTypes.Count - 1];
					SourcePoint lastTypeEndPoint = lastType.Range.End;
					startBlock = new SourcePoint(lastTypeEndPoint.Line + 1, 1);
				}
			}

			startBlock = ConvertAncestorType(classScope, startBlock);

			SolriNex.Documents.ActiveTextDocument.InsertText(startBlock, regionDeclaration);

			GetStartStringOfRegion(startBlock);

			return new SourcePoint(startBlock.Line + 1, startBlock.Offset);
		}

		/// <summary>
		/// Region names shorter than two characters are refused; the text is the header and footer
		/// each followed by a CRLF.
		/// </summary>
		private SourcePoint CreateNewRegion(string regionName)
		{
			LanguageElement classScope = GetActiveClassInterfaceStructOrModule();

			if (regionName == null || regionName.Length < 2 || classScope == null)
				return SourcePoint.Empty;
			
			string RegionHeader = SolriNex.Language.GetRegionHeader(regionName);
			string RegionFooter = SolriNex.Language.GetRegionFooter();

			string regionDeclaration  = null;
			bool   isImplements = false;

			TypeDeclaration typeDeclaration = classScope as TypeDeclaration;
			if (typeDeclaration != null)
			{
				isImplements = typeDeclaration.SecondaryAncestorTypes.Count > 0;
			}
	
			string indent = string.Empty;
			
			if (SolriNex.Language.Active == "Basic")
				regionDeclaration = RegionHeader + "\r\n" + RegionFooter + "\r\n";
			else
				regionDeclaration = indent + RegionHeader + "\r\n" + indent + RegionFooter + "\r\n";

            return InsertNewRegion(regionDeclaration, isImplements);
        }

		/// <summary>
		/// Examines only direct members of the active type, returning the first Method, Property or
		/// Struct whose range contains the given range.
		/// </summary>
		private LanguageElement GetMethodOfFirstRange(SourceRange firstRange)
		{
			LanguageElement classScope = GetActiveClassInterfaceStructOrModule();
			
			if (firstRange == SourceRange.Empty || classScope == null)
				return null;

			for (int i=0;i<classScope.NodeCount;i++)
			{
				LanguageElement methodElement = classScope.Nodes[i] as LanguageElement;

				if ((methodElement is Method == true || 
					 methodElement is Property == true || 
					 methodElement is Struct == true)==false)
					continue;
				
				if (methodElement.Range.Contains(firstRange) == true)
				{
					return methodElement;
				}
			}

			return null;
		}

		/// <summary>
		/// Returns the last secondary ancestor type of a type declaration, or null.
		/// </summary>
		private LanguageElement GetPreviousConstantElement(LanguageElement scope)
		{
			if (scope == null)
				return null;

			TypeDeclaration typeElement = scope as TypeDeclaration;
			if (typeElement == null)
				return null;

			TypeReferenceExpressionCollection types = typeElement.SecondaryAncestorTypes;
			if (types == null || types.Count == 0)
				return null;

			TypeReferenceExpression last = types[types.Count-1];
			if (last == null)
				return null;
			return last;
		}
		
		/// <summary>
		/// Marks that the type has constants. It then moves past non-XML comments that start on the
		/// line where the constant ends, so the insertion point falls after a trailing comment such
		/// as "const int A = 1; // note".
		/// </summary>
		private SourcePoint GetLastConstantEndPoint(LanguageElement element)
		{
			if (element == null)
				return SourcePoint.Empty;

			_ClassHasConsts = true;

			int line = element.EndLine;
			
			while(element.NextSibling is Comment && 
				(element.NextSibling is XmlDocComment) == false && 
				element.NextSibling.StartLine == line)
			{
				element = element.NextSibling;
				if (element == null)
					return SourcePoint.Empty;
			}
			return element.Range.End;
		}

		/// <summary>
		/// Skips leading comments and then walks the run of Const nodes at the top of the type,
		/// returning the end of the last one at the first non-Const. For example, nodes comment, A,
		/// B, method give the end of B. The result is empty when the first non-comment node is not
		/// a Const, or when the loop ends without meeting a non-Const.
		/// </summary>
		private SourcePoint GetLastConstPositionForType(LanguageElement activeClass)
		{
			if (activeClass == null)
				return SourcePoint.Empty;
			
			LanguageElement previousConst = null;
			int count = activeClass.NodeCount;
			for(int i=0;i<count;i++)
			{
				if (activeClass.Nodes[i] is Comment && previousConst == null)
					continue;

				Const element = activeClass.Nodes[i] as Const;

				if (element == null)
				{
					if (previousConst != null)						
						return GetLastConstantEndPoint(previousConst);
					return SourcePoint.Empty;
				}

				previousConst = element;
			}
			return SourcePoint.Empty;
		}

		/// <summary>
		/// Returns the parent's start when any detail node contains the literal or a replace range,
		/// or a child's start when a child contains one. Failing both, a member parent gives its
		/// code block start. _ReplaceRanges must already be set.
		/// </summary>
		private SourcePoint GetFirstUsageInParent(LanguageElement parent, LanguageElement active)
		{
			if(parent == null || active == null)
				return SourcePoint.Empty;

			for (int j=0;j<parent.DetailNodeCount;j++)
			{
				LanguageElement DetailNode = (LanguageElement)parent.DetailNodes[j];
				SourceRange range = DetailNode.Range;
				if (range.Contains(active.Range))
					return parent.Range.Start;

				for (int i=0; i<_ReplaceRanges.Count; i++)
				{
					SourceRange replaceRange = (SourceRange)_ReplaceRanges[i];
					if (range.Contains(replaceRange))
						return parent.Range.Start;
				}
			}
			for (int j=0;j<parent.NodeCount;j++)
			{
				LanguageElement element = (LanguageElement)parent.Nodes[j];
				SourceRange range = element.Range;

				if (range.Contains(active.Range))
					return element.Range.Start;

				for (int i=0; i<_ReplaceRanges.Count; i++)
				{
					SourceRange replaceRange = (SourceRange)_ReplaceRanges[i];
					if (range.Contains(replaceRange))
						return element.Range.Start;
				}
			}
			if (parent is Member)
			{
				return GetPositionForMethod(active);
			}
			return parent.Range.Start;
		}

		/// <summary>
		/// Finds where a local constant must go so that it precedes every use. A case label moves
		/// it before the whole switch, and a query moves it to the statement of the outermost
		/// query. The statement then widens to the common parent of all replace ranges and steps
		/// back over elements that complete a previous one.
		/// </summary>
		private SourcePoint GetFirstUsagePoint(LanguageElement element)
		{
			if (element == null)
				return SourcePoint.Empty;
			
			LanguageElement statementOrVariable = element.GetParentStatementOrVariable();
			if (statementOrVariable == null)
				return SourcePoint.Empty;

			Case caseElem;
			if (statementOrVariable is Case)
			{
				caseElem = (Case)statementOrVariable;
				if (caseElem.Expression == element)
				{
					Switch switchElem = caseElem.GetParent(LanguageElementType.Switch) as Switch;
					if (switchElem != null)
						return switchElem.Range.Start;
				}
			}
			QueryExpression query = statementOrVariable.GetParent(LanguageElementType.QueryExpression) as QueryExpression;
			if (query != null)
			{
				while (query != null)
				{
					statementOrVariable = query.GetParentStatementOrVariable();
					query = query.GetParent(LanguageElementType.QueryExpression) as QueryExpression;
				}
			}
			if (statementOrVariable.IsDetailNode)
				statementOrVariable = statementOrVariable.Parent;
			
			int count = _ReplaceRanges.Count;
			for(int i=0; i<count; i++)
			{
				SourceRange replaceRange = (SourceRange)_ReplaceRanges[i];
				LanguageElement element2 = SolriNex.Source.GetNodeAt(replaceRange.Start);
				statementOrVariable = SolriNex.Source.GetCommonParent(statementOrVariable,element2);
			}
			
			while(statementOrVariable.CompletesPrevious == true)
				statementOrVariable = statementOrVariable.PreviousCodeSibling;
			
			LanguageElement parent = statementOrVariable.Parent;
			// A block without delimiters cannot hold a declaration, so the position moves to the
			// start of that block's statement.
			if (parent is DelimiterCapableBlock && ((DelimiterCapableBlock)parent).HasDelimitedBlock == false)
			{
				while(parent.CompletesPrevious == true)
					parent = parent.PreviousCodeSibling;

				return parent.Range.Start;
			}
			return GetFirstUsageInParent(statementOrVariable,element);
		}

		/// <summary>
		/// Outside a type the position is before the active method (column 1 for a static
		/// constructor), the variable declaration, the statement, or the literal. Inside a type it
		/// is after the leading constants, else the type's code block start, falling back to the
		/// method start when the result is empty or 1:1.
		/// </summary>
		private SourcePoint GetPositionForType(LanguageElement active)
		{
			SourcePoint position = SourcePoint.Empty;
			LanguageElement activeClass = GetActiveClassInterfaceStructOrModule();
			
			if (activeClass == null)
			{
				LanguageElement activeMethod = GetActiveMethod();
				if (activeMethod != null)
				{
					if (((Method)activeMethod).MethodType == MethodTypeEnum.ConstructorStatic)
					{
						SourcePoint methodStart = activeMethod.Range.Start;
						return new SourcePoint(methodStart.Line, 1);
					}
					return activeMethod.Range.Start;
				}
				LanguageElement parent = active.Parent;
				if (parent is Variable)
				{
					return ((Variable)parent).FirstVariable.Range.Start;
				}
				LanguageElement statementOrVariable = active.GetParentStatementOrVariable();
				if (statementOrVariable != null)
					return statementOrVariable.Range.Start;
				return active.Range.Start;
			}

			position = GetLastConstPositionForType(activeClass);

			if (position == SourcePoint.Empty)
			{
				_ClassHasConsts = false;
                SolriNex.Language.GetCodeBlockStart(activeClass, ref position);
			}
			if (position.IsEmpty || (position.Line == 1 && position.Offset == 1))
			{
				LanguageElement activeMethod = GetActiveMethod();
				if (activeMethod != null)
				{
					if (((Method)activeMethod).MethodType == MethodTypeEnum.ConstructorStatic)
					{
						SourcePoint methodStart = activeMethod.Range.Start;
						return new SourcePoint(methodStart.Line, 1);
					}
					return activeMethod.Range.Start;
				}
			}
			
			return position;
		}

		/// <summary>
		/// Start of the type member that holds the earliest occurrence, or empty when that
		/// occurrence is not inside a direct member of the type.
		/// </summary>
		private SourcePoint GetPositionForAbove(ArrayList ranges, LanguageElement active)
		{
			SourcePoint position = SourcePoint.Empty;
			if (active == null)
				return position;			
			
			SourceRange firstRange = GetFirstExpressionRange(ranges, active);
			LanguageElement method = GetMethodOfFirstRange(firstRange);
			if (method != null)
			{
				position = method.Range.Start;
			}
			return position;
		}

		/// <summary>
		/// Picks whichever of the active literal and the expressions starts earliest, then asks
		/// DeclarationHelper for an insertion point.
		/// </summary>
		private SourcePoint GetPositionForASPEmbedding(LanguageElement active, LanguageElementCollection expressions)
		{
			LanguageElement element = active;
			for(int index=0; index<expressions.Count; index++)
			{
				if (expressions[index].Range.Start < element.Range.Start)
					element = expressions[index];
			}
			return DeclarationHelper.GetBestInsertionPoint(element, expressions);
		}

		private SourcePoint GetPositionForPicker(LanguageElement active)
		{
			if (_LocationSelected == false || _PickerLocation == null)
				return SourcePoint.Empty;

			return _PickerLocation.SourcePoint;
		}

		/// <summary>
		/// Looks in the literal's type for a region named by the options; the declaration goes on
		/// that region's last line, at a column equal to the length of its start string (1 when
		/// empty). Without such a region, one is created.
		/// </summary>
		private SourcePoint GetPositionForRegion(LanguageElement active)
		{
			if (active == null)
				return SourcePoint.Empty;
			SourceFile fileNode = SolriNex.Source.ActiveSourceFile;
			if (fileNode == null)
				return SourcePoint.Empty;

			LanguageElement scope = active.GetParentClassInterfaceStructOrModule();
			if (scope == null)
				return SourcePoint.Empty;
			
			string regionName = Options.PosRegionName;
			foreach (Node element in fileNode.Regions)
			{
				RegionDirective region = element as RegionDirective;
				if (region == null)
					continue;
				if (region.Name != regionName)
					continue;
				if (scope.Range.Contains(region.Range))
				{
					_StartStringOfRegion = region.GetStartString();
					int indent = _StartStringOfRegion.Length != 0 ? _StartStringOfRegion.Length : 1;
					SourcePoint end = region.Range.End;
					return new SourcePoint(end.Line, indent);
				}
			}
			return CreateNewRegion(regionName);
		}

		/// <summary>
		/// Code block start of the active method; empty when the literal is not inside a method.
		/// </summary>
		private SourcePoint GetPositionForMethod(LanguageElement active)
		{
			if (active == null || active.InsideMethod == false )
				return SourcePoint.Empty;
			Method method = GetActiveMethod();
			if (method == null)
				return SourcePoint.Empty;

			SourcePoint startBlock = SourcePoint.Empty;
            SolriNex.Language.GetCodeBlockStart(method, ref startBlock);
			return startBlock;
		}

		/// <summary>
		/// Start of the first top-level node in the file that is a CodeElement, or empty.
		/// </summary>
		private SourcePoint GetGlobalConstantLocation(LanguageElement active)
		{
			if (active == null)
				return SourcePoint.Empty;

			SourceFile fileNode = active.FileNode;
			if (fileNode == null)
				return SourcePoint.Empty;

			for (int i=0;i<fileNode.NodeCount;i++)
			{
				LanguageElement node = fileNode.Nodes[i] as LanguageElement;

				if (node is CodeElement)
					return node.Range.Start;
			}

			return SourcePoint.Empty;
		}

		/// <summary>
		/// Class placement uses the type logic; both Global and Macro go to the file-level
		/// position.
		/// </summary>
		private SourcePoint GetCPPConstantLocation(LanguageElement active)
		{
			if (active == null)
				return SourcePoint.Empty;

			switch (_ConstantLocation)
			{
				case CPPConstantLocation.Class:
					return GetPositionForType(active);
				case CPPConstantLocation.Global:
				case CPPConstantLocation.Macro:
					return GetGlobalConstantLocation(active);
				default:
					return GetPositionForType(active);
			}
		}

		/// <summary>
		/// C++ locations decide first, then nested methods (unless the picker is used), then the
		/// Usial provider's first-usage point, then the first enabled option in the order Class,
		/// Above, Picker, Region, Method.
		/// </summary>
		private SourcePoint GetDeclarationPosition(ArrayList ranges, LanguageElement active, LanguageElementCollection expressions, IntroduceConstantType icType)
		{
			if (ranges == null || active == null)
				return SourcePoint.Empty;

			if (_ConstantLocation != CPPConstantLocation.None)
			{
				return GetCPPConstantLocation(active);
			}

			NestedMethod nested = active.GetParent(LanguageElementType.NestedMethod) as NestedMethod;

			if (nested != null && Options.PositionPicker == false)
			{
				return GetPositionForASPEmbedding(active,expressions);
			}
			
			if (icType == IntroduceConstantType.Usial)
			{
				return GetFirstUsagePoint(active);
			}

			if (Options.PositionClass == true)
			{
				return GetPositionForType(active);
			}
			else if (Options.PositionAbove == true)
			{
				return GetPositionForAbove(ranges,active);
			}
			else if (Options.PositionPicker == true)
			{
				return GetPositionForPicker(active);
			}
			else if (Options.PositionRegion == true)
			{
				return GetPositionForRegion(active);
			}
			else if (Options.PositionMethod == true)
			{
				return GetPositionForMethod(active);
			}
			
			return SourcePoint.Empty;
		}

		private string ConvertConstantName(string name)
		{
			if (name == null || name == string.Empty)
				return string.Empty;
			if (name.EndsWith("_") == true && name.Length < 6)
				return String.Format("{0}{1}",name, STR_DefaultConstantName);
			return name;
		}

		/// <summary>
		/// SetText returns the range of the inserted name, which is recorded as both first and last
		/// replaced and added to _Links.
		/// </summary>
		private void ReplaceActiveExpression(SourceRange range, string constantName)
		{
			if (range == SourceRange.Empty || _Links == null || constantName == string.Empty)
				return;

			SourceRange newRange = SolriNex.Documents.ActiveTextDocument.SetText(range, constantName);
			_FirstReplacedElementRange = newRange;
			_LastConstantRange = newRange;
			_Links.Add(newRange, true);
		}

		private void ReplaceActiveExpression(LanguageElement declaration, string constantName)
		{
			if (declaration == null || constantName == string.Empty)
				return;

			ReplaceActiveExpression(declaration.Range,constantName);
		}

		private bool IsPossibleToReplaceAutomatic()
		{
			if (_ActiveElementText == string.Empty)
				return false;

			return IsPossibleToReplaceAutomatic(_ActiveElementText);
		}

		/// <summary>
		/// True as soon as any character is neither a digit nor '-'. So "-42" gives false and goes
		/// to the dialog, while "3.14" (because of '.') or a quoted string gives true.
		/// </summary>
		private bool IsPossibleToReplaceAutomatic(string activeElementText)
		{
			if (activeElementText == string.Empty)
				return false;

			for (int index=0; index<activeElementText.Length; index++)
			{
				if (char.IsDigit(activeElementText,index) == false && activeElementText[index] != '-')
					return true;
			}

			return false;
		}

		/// <summary>
		/// Writes the name into every range in order and links each result; the ranges were bound
		/// to the document by GetRangesToReplace.
		/// </summary>
		private void ReplaceExpressionsAutomatic(ArrayList ranges, string ValueToSet)
		{
			if (ranges == null || ranges.Count == 0 || ValueToSet == string.Empty)
				return;

			for(int index=0; index < ranges.Count; index++)
			{
				SourceRange range = (SourceRange)ranges[index];
				SourceRange newRange = SolriNex.Documents.ActiveTextDocument.SetText(range, ValueToSet);
		
				_LastConstantRange = newRange;
				_Links.Add(newRange, true);
			}
		}

		/// <summary>
		/// _ReplaceRanges must be non-empty, since it indexes element 0; both callers in
		/// DoRefactoring ensure that. The dialog starts on the first range and only when a text
		/// view is active.
		/// </summary>
		private void ReplaceExpressionsWithDialog(string constantName)
		{
			if (constantName == string.Empty)
				return;

			_RangeIndex = 0;
			_ConstantName = constantName;
			_LastConstantRange = _ActiveElementRange;
			SourceRange range = (SourceRange)_ReplaceRanges[_RangeIndex];
			
				TextView view = SolriNex.TextViews.Active;
				if (view != null)
					tcsIntroduceConstant.Start(view,_ReplaceRanges.Count,range,_ConstantName);
		}

		/// <summary>
		/// Acts only under ReplaceAutomatic; digit-only text is left for the dialog by setting
		/// _ShouldStartReplaceDialog.
		/// </summary>
		private void ReplaceRangesWithConst(ArrayList ranges, string constantName)
		{
			if (constantName == string.Empty)
				return;
			
			if (Options.ReplaceAutomatic == true)
			{
				if (IsPossibleToReplaceAutomatic() == true)
					ReplaceExpressionsAutomatic(ranges,constantName);
				else
					_ShouldStartReplaceDialog = _ReplaceRanges.Count > 0;
			}
		}

		/// <summary>
		/// An HTML script tag or a nested method limits replacement first. The method or accessor
		/// is used for the Usial provider, or for PositionMethod with a replace mode; otherwise the
		/// type is used.
		/// </summary>
		private LanguageElement GetReplaceScope(LanguageElement active, IntroduceConstantType icType)
		{
			LanguageElement parent = null;
			if (active == null)
				return parent;
			
			if (active.GetParent(LanguageElementType.HtmlScript) is HtmlScriptDefinition)
				return active.GetParent(LanguageElementType.HtmlScript);
			
			if (active.GetParent(LanguageElementType.NestedMethod) is NestedMethod)
				return active.GetParent(LanguageElementType.NestedMethod);

			if ((Options.PositionMethod == true && (Options.ReplaceAutomatic == true || Options.ReplaceWithDialog == true)) || icType == IntroduceConstantType.Usial)
				parent = active.GetParentMethodOrAccessor();
			else
				parent = active.GetParentClassInterfaceStructOrModule();

			return parent;
		}

		/// <summary>
		/// The literals in the scope that read as the value (the active one among them), in source
		/// order, where a constant can take their place.
		/// </summary>
		private LanguageElementCollection GetExpressionsList(LanguageElement scope, LanguageElement active, string value)
		{
			LanguageElementCollection result = new LanguageElementCollection();
			if (scope == null || active == null)
				return result;
			// Candidates may be lifted to a unary parent by GetExpressionName, so with active 5 a
			// "5" inside "-5" becomes a unary node, fails the ElementType test and stays
			// untouched; duplicates are skipped.
			foreach (LanguageElement element in new ElementEnumerable(scope, active.ElementType, true))
			{
				LanguageElement candidate = element;
				if (GetExpressionName(ref candidate) == value && candidate.ElementType == active.ElementType && ConstantsHelper.IsValidParentElement(candidate) && !result.Contains(candidate))
					result.Add(candidate);
			}
			return result;
		}

		private LanguageElementCollection GetExpressionsToReplace(LanguageElement active, string valueToChange, IntroduceConstantType icType)
		{
			LanguageElement replaceScope = GetReplaceScope(active,icType);
			return GetExpressionsList(replaceScope,active,valueToChange);
		}

		/// <summary>
		/// Each match's range is cloned and bound to the document so it tracks later edits;
		/// expressions stays null when active is null or the value is empty.
		/// </summary>
		private ArrayList GetRangesToReplace(LanguageElement active, string valueToChange, out LanguageElementCollection expressions, IntroduceConstantType icType)
		{
			expressions = null;
			ArrayList ranges = new ArrayList();

			if (active == null || valueToChange == string.Empty)
				return ranges;
			
			TextDocument document = SolriNex.Documents.ActiveTextDocument;

			expressions = GetExpressionsToReplace(active,valueToChange, icType);
			if (expressions == null || expressions.Count == 0)
				return ranges;
		
			if (document == null)
				return ranges;

			for(int i=0;i<expressions.Count;i++)
			{
				LanguageElement element = expressions[i];
				if (element == null)						
					continue;
				
				SourceRange range = element.Range.Clone();
				range.BindToCode(document);
				ranges.Add(range);
			}
			return ranges;
		}

		/// <summary>
		/// Releases the bindings made by GetRangesToReplace and the active element's range binding.
		/// </summary>
		private void RemoveRangeBindings(ArrayList ranges)
		{
			if (ranges == null || ranges.Count == 0)
				return;
			
			for(int index=0; index<ranges.Count; index++)
			{
				SourceRange range = (SourceRange)ranges[index];
				if (range.IsBoundToCode == true)
					range.RemoveBinding();
			}

			if (_ActiveElement != null)
				_ActiveElement.Range.RemoveBinding();
		}

		/// <summary>
		/// Returns the literal's text form. If its parent is a unary operator, active is replaced
		/// through ref by that parent and the name includes the operator, so 5 inside "-5" yields
		/// "-5" and callers continue with the unary node.
		/// </summary>
		private string GetExpressionName(ref LanguageElement active)
		{
			string name = string.Empty;
			if (active == null)
				return name;

			name = active.Name;

			UnaryOperatorExpression unaryOperator;
			if (active is UnaryOperatorExpression)
			{
				unaryOperator = (UnaryOperatorExpression)active;
				name = unaryOperator.OperatorText.Trim() + unaryOperator.Expression;
			}

			LanguageElement parent = active.Parent;
			if (parent != null && parent is UnaryOperatorExpression)
			{
				active = parent;
				UnaryOperatorExpression unaryOperator2 = (UnaryOperatorExpression)parent;
				name = unaryOperator2.OperatorText.Trim() + unaryOperator2.Expression;
			}

			return name;
		}

		/// <summary>
		/// Inserts the text as an expansion and moves the first linked identifier found in the
		/// inserted range out of its own list into _Links, so the declaration's name joins the
		/// replaced usages.
		/// </summary>
		private void InsertDeclaration(SourcePoint position, string declaration)
		{
			if (position == SourcePoint.Empty || declaration == null || declaration.Length == 0)
				return;
			
			string toInsert = declaration;

			TextDocument document = SolriNex.Documents.ActiveTextDocument;
			SourceRange inserted = SolriNex.TextExpansions.Insert(document, position, toInsert, false, true);

			ILinkedIdentifier[] lid = SolriNex.LinkedIdentifiers.Find(document,inserted);

			if (lid != null && lid.Length > 0)
			{
				SourceRange range = lid[0].Range;
				lid[0].List.Remove(lid[0]);
				_Links.Add(range, true);
			}
		}
		
		/// <summary>
		/// Usial always uses None. C++ defaults to Class, and a chosen submenu item can switch to
		/// Class, Global or Macro.
		/// </summary>
		private void InitializeLocation(ApplyRefactoringEventArgs ea, IntroduceConstantType icType)
		{
			_ConstantLocation = CPPConstantLocation.None;

			if (icType == IntroduceConstantType.Usial)
				return;

			if (SolriNex.Language.IsCPlusPlus)
				_ConstantLocation = CPPConstantLocation.Class;

			SubMenuItem subMenu = ea.SelectedSubMenuItem;
			if (subMenu == null)
				return;

			if (subMenu.Name == STR_SubMenuClass)
			{
				_ConstantLocation = CPPConstantLocation.Class;
				return;
			}
			else if (subMenu.Name == STR_SubMenuGlobal)
			{
				_ConstantLocation = CPPConstantLocation.Global;
				return;
			}
			else if (subMenu.Name == STR_SubMenuMacro)
			{
				_ConstantLocation = CPPConstantLocation.Macro;
				return;
			}
		}

		/// <summary>
		/// Binds a clone of the literal's range to the document before any edit and records its
		/// text.
		/// </summary>
		private void SaveActiveElement(LanguageElement active)
		{
			TextDocument document = SolriNex.Documents.ActiveTextDocument;
			if (active == null || document == null)
				return;
			
			_ActiveElement = active;
			_ActiveElementRange = _ActiveElement.Range.Clone();
			_ActiveElementRange.BindToCode(document);
			_ActiveElementText = SolriNex.Documents.ActiveTextDocument.GetText(_ActiveElementRange);
		}

		private void DoReplace(string constantName)
		{
			if (constantName == string.Empty)
				return;
			
			// With ReplaceOnce only the active literal, already replaced, is changed.
			if (Options.ReplaceOnce == false)
			{
				if (_ReplaceRanges.Count > 0)
				{
					ReplaceRangesWithConst(_ReplaceRanges,constantName);
				}
			}
		}

		/// <summary>
		/// _ReplaceRanges must be collected first, because GetFirstUsagePoint reads it. The
		/// position is computed before any edit, then the active literal and the remaining matches
		/// are replaced, and the declaration is inserted last.
		/// </summary>
		private string ReplaceConstants(LanguageElement active, string expressionName, string name, string constantType, IntroduceConstantType icType)
		{
			if (active == null || expressionName == string.Empty || name == string.Empty || constantType == string.Empty)
				return string.Empty;

			LanguageElementCollection expressions;
			_ReplaceRanges = GetRangesToReplace(active,expressionName,out expressions, icType);
			
			string constantName = string.Empty;
			SourcePoint position = GetDeclarationPosition(_ReplaceRanges,active,expressions, icType);
            string declaration = GetUniqueDeclaration(_ReplaceRanges, active, name, constantType, expressionName, ref constantName, icType);

			ReplaceActiveExpression(_ActiveElementRange,constantName);
			DoReplace(constantName);
			PutDeclarationIfNeeded(active,position,declaration,constantName, icType);
			
			return constantName; 
		}

		/// <summary>
		/// Selects the range from its end back to its start.
		/// </summary>
		private void ShowActionHint(SourceRange range)
		{
			if (range == SourceRange.Empty)
				return;

            SolriNex.Selection.SelectRange(range.End, range.Start);
		}

		/// <summary>
		/// When the dialog will take over (ReplaceWithDialog, or it is already active) and ranges
		/// remain, the selection and link refresh are left to the dialog handlers.
		/// </summary>
		private void FinishReplace(string constantName)
		{
			if (Options.ReplaceWithDialog == true || tcsIntroduceConstant.IsActive == true)
			{
				if (_ReplaceRanges.Count > 0)
					return;
			}
			ShowActionHint(_ActiveElementRange);

			if (_Links != null)
				_Links.Invalidate();
		}

		/// <summary>
		/// Runs the edits in one parent undo unit named after rpIntroduceConstant for both
		/// providers. Exceptions are logged, not rethrown. The dialog, when started, begins only
		/// after the unit is committed; otherwise the run is stopped.
		/// </summary>
		private void DoRefactoring(LanguageElement active, string expressionName, string constantName, string constantType, IntroduceConstantType icType)
		{
			if (active == null)
				return;

			if (expressionName == null || constantName == null || constantType == null)
				return;
			
			ParentUndoUnit parent = SolriNex.UndoStack.OpenParentUnit(rpIntroduceConstant.DisplayName, true);
			try
			{
				constantName = ReplaceConstants(active, expressionName, constantName, constantType, icType);
				FinishReplace(constantName);
			}
			catch (Exception e)
			{
				Log.SendException(string.Format("{0} has failed", rpIntroduceConstant.DisplayName), e);
			}
			finally
			{
				SolriNex.UndoStack.CommitParentUnit(parent);
				if ((Options.ReplaceWithDialog == true || tcsIntroduceConstant.IsActive == true) && _ReplaceRanges.Count > 0)
					ReplaceExpressionsWithDialog(constantName);
				else if(_ShouldStartReplaceDialog == true)
					ReplaceExpressionsWithDialog(constantName);
				else
					StopRefactoring();
			}
		}

		/// <summary>
		/// The picker's scope is the enclosing method or property, falling back to the enclosing
		/// statement or variable.
		/// </summary>
		private void StartPicker(LanguageElement active)
		{
			TextView view = SolriNex.Documents.ActiveTextView;

			if (active == null || view == null)
				return;

			LanguageElement scope = active.GetParentMethodOrProperty();
			if (scope == null)
				scope = active.GetParentStatementOrVariable();
			tPicker.Start(view, scope);
		}

		/// <summary>
		/// With PositionPicker, and only for Local non-C++-located runs, the picker opens first and
		/// tPicker_TargetSelected re-enters here with _LocationSelected set. Otherwise the name and
		/// type are derived, possibly from the unary parent, a new _Links list is created, and the
		/// literal is saved before editing.
		/// </summary>
		private void StartRefactoring(IntroduceConstantType icType)
		{			
			LanguageElement active = SolriNex.Source.CodeActive;
			if (active == null)
				return;
			if (Options.PositionPicker == true && _LocationSelected == false && _ConstantLocation == CPPConstantLocation.None && icType != IntroduceConstantType.Usial)
			{
				StartPicker(active);
				return;
			}

			ExpressionServices exprService = new ExpressionServices();
			
			string name = GetExpressionName(ref active);
			string type = exprService.GetPrimitiveExpressionType(active);
			string constantName = exprService.GetSuggestedConstantName(active,name, type);
			constantName = ConvertConstantName(constantName);
			
			_Links = SolriNex.LinkedIdentifiers.ActiveStorage.NewList();
			SaveActiveElement(active);
			DoRefactoring(active, name, constantName, type, icType);
		}

		private void StopRefactoring()
		{
			RefactoringProviderBase activeProvider = SolriNex.Refactoring.Active;

			// Teardown happens only when one of this plug-in's providers is the active refactoring.
			// It unbinds ranges, closes the picker and dialog, and resets the per-run fields.
			if (activeProvider == rpIntroduceConstant || activeProvider == rpIntroduceConstantLocal)
			{				
				RemoveRangeBindings(_ReplaceRanges);
				
				if (_Links != null)
					_Links.Invalidate();
				
				if (tPicker.IsActive)
					tPicker.Stop();

				if (tcsIntroduceConstant.IsActive)
					tcsIntroduceConstant.Stop();

				// InitializeFields leaves _ConstantLocation, _ReplaceRanges and _RangeIndex alone;
				// the next run sets them again.
				InitializeFields();
			}
		}
        
        /// <summary>
        /// Fields are reset before InitializeLocation so that nothing from an earlier picker run
        /// survives; any exception is logged and triggers teardown.
        /// </summary>
        private void ApplyRefactoring(ApplyRefactoringEventArgs ea, IntroduceConstantType icType)
        {
            try
            {
                _LanguageID = ea.ActiveLanguage;
				InitializeFields();
                InitializeLocation(ea, icType);
                StartRefactoring(icType);
            }
            catch (Exception e)
            {
                Log.SendException(e);
                StopRefactoring();
            }
        }

		public void InitializeFields()
		{
			_ReplacesCount			= 0;
			_PickerLocation			= null;
			_ClassHasConsts			= false;
			_LocationSelected		= false;
			_ShouldStartReplaceDialog = false;
			_ActiveElementText		= string.Empty;
			_StartStringOfRegion	= string.Empty;
			_LastConstantRange		= SourceRange.Empty;
		}

		#endregion
		#region Iterators
		/// <summary>
		/// Increments first; for example, with three ranges, index 1 gives ranges[2] and index 2
		/// gives Empty.
		/// </summary>
		private SourceRange GetNextRange()
		{
			_RangeIndex++;
			if (_RangeIndex == -1)
				return _ActiveElementRange;
			if (_RangeIndex < _ReplaceRanges.Count)
				return (SourceRange)_ReplaceRanges[_RangeIndex];
			return SourceRange.Empty;
		}

		/// <summary>
		/// Decrements first; index 0 gives the active element's range (index -1), and index -1
		/// gives Empty.
		/// </summary>
		private SourceRange GetPrevRange()
		{
			_RangeIndex--;
			if (_RangeIndex == -1)
				return _ActiveElementRange;
			if (_RangeIndex >= 0 && _RangeIndex < _ReplaceRanges.Count)
				return (SourceRange)_ReplaceRanges[_RangeIndex];
			return SourceRange.Empty;
		}
		#endregion
		#region Replace
		/// <summary>
		/// Replaces one range, counts it, records it as last and links it.
		/// </summary>
		private void ReplaceCurrentRange(SourceRange range, string constantName)
		{
			if (range == SourceRange.Empty || constantName == null || constantName.Length == 0)
				return;

			SourceRange newRange = SolriNex.Documents.ActiveTextDocument.SetText(range, constantName);
			_ReplacesCount++;
			_LastConstantRange = newRange;
			
			_Links.Add(newRange, true);
		}
		#endregion
		#region Utils
		private SourceRange GetCurrentRange()
		{
			if (_RangeIndex == -1)
				return _ActiveElementRange;
			if (_RangeIndex >= 0 && _RangeIndex < _ReplaceRanges.Count)
				return (SourceRange)_ReplaceRanges[_RangeIndex];
			return SourceRange.Empty;
		}

		#endregion
		#region Options
		/// <summary>
		/// Loaded lazily by the Options property and reloaded when the options page changes.
		/// </summary>
		private IntroduceConstantOptions _Options = null;
				
		private void LoadOptions()
		{
			_Options = OptIntroduceConstant.LoadOptions();
		}

		public IntroduceConstantOptions Options
		{
			get
			{
				if (_Options == null)
					LoadOptions();
				return _Options;
			}
		}

		#endregion
		#region Events
		/// <summary>
		/// Clears the saved element before checking, using the Usial rules.
		/// </summary>
		private void rpIntroduceConstant_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
		{
			_ActiveElement = null;
			ea.Availability = GetAvailability(ea, IntroduceConstantType.Usial);
		}

		private void rpIntroduceConstant_Execute(object sender, ApplyRefactoringEventArgs ea)
		{
			ApplyRefactoring(ea, IntroduceConstantType.Usial);
		}
		
		private void rpIntroduceConstant_Cancel(object sender, RefactoringCancelledEventArgs e)
		{
			StopRefactoring();
		}
		
		/// <summary>
		/// Runs the Local refactoring with the chosen target; on failure the picker state is
		/// cleared so the next run opens the picker again.
		/// </summary>
		private void tPicker_TargetSelected(object sender,TargetSelectedEventArgs ea)
		{
			try
			{
				_LocationSelected = true;
				_PickerLocation = ea.Location;
				StartRefactoring(IntroduceConstantType.Local);
			}
			catch
			{
				_LocationSelected = false;
				_PickerLocation = null;
				Log.SendError("Introduce Constant : can not start refactoring");
			}

		}
		
		private void tPicker_Canceled(object sender,System.EventArgs ea)
		{
			_PickerLocation = null;
			_LocationSelected = false;
		}
		
		/// <summary>
		/// Writes the name into every collected range at once, restores the selection and tears
		/// down.
		/// </summary>
		private void OnAllCommited()
		{
			ReplaceExpressionsAutomatic(_ReplaceRanges,_ConstantName);
			ShowActionHint(_ActiveElementRange);
			StopRefactoring();
		}

		/// <summary>
		/// Replaces the range being shown; after the last index the run finishes, otherwise the
		/// next range and the name are handed back to the dialog.
		/// </summary>
		private void tcsIntroduceConstant_Commited(object sender, TextChangeArgs ea)
		{			
			SourceRange currentRange = GetCurrentRange();
			ReplaceCurrentRange(currentRange, _ConstantName);
			
			if (_RangeIndex == _ReplaceRanges.Count-1)
			{
				ShowActionHint(_ActiveElementRange);
				StopRefactoring();
				return;
			}
			ea.Range = GetNextRange();
			ea.NewText = _ConstantName;
		}
		
		/// <summary>
		/// Skips the current range without replacing it and stops when no range remains.
		/// </summary>
		private void tcsIntroduceConstant_ShowNextCall(object sender, TextChangeArgs ea)
		{
			SourceRange range = GetNextRange();

			if (range == SourceRange.Empty)
			{
				StopRefactoring();
				return;
			}
			
			_LastConstantRange = range;
			ea.Range = range;
			ea.NewText = _ConstantName;
		}

		/// <summary>
		/// Moves back one range, where index -1 shows the active element's range; stepping past
		/// that stops the run.
		/// </summary>
		private void tcsIntroduceConstant_ShowPreviousCall(object sender, TextChangeArgs ea)
		{
			SourceRange range = GetPrevRange();

			if (range == SourceRange.Empty)
			{
				StopRefactoring();
			}
			
			_LastConstantRange = range;
			ea.Range = range;
			ea.NewText = _ConstantName;
		}
		
		private void tcsIntroduceConstant_Canceled(object sender,System.EventArgs ea)
		{
			ShowActionHint(_ActiveElementRange);
			StopRefactoring();
		}

		private void tcsIntroduceConstant_AllCommited(object sender,System.EventArgs ea)
		{
 			OnAllCommited();
		}

		private void tcsIntroduceConstant_Stopped(object sender, System.EventArgs e)
		{
			ShowActionHint(_ActiveElementRange);
			StopRefactoring();
		}
		
		/// <summary>
		/// Reloads the options only when their own page changed.
		/// </summary>
		private void IntroduceConstantPlugIn_OptionsChanged(DevExpress.SolriNex.Core.OptionsChangedEventArgs ea)
		{
			if (ea.OptionsPages.Contains(typeof(OptIntroduceConstant)))
				LoadOptions();
		}

		#endregion
		#region Preview
        /// <summary>
        /// With ReplaceOnce, or digit-only text without the dialog option, only the active literal
        /// is previewed; otherwise every match is collected and the active range is appended.
        /// </summary>
        private ArrayList GetPreviewRanges(LanguageElement active, IntroduceConstantType icType)
        {
            ArrayList ranges = new ArrayList();
            if (active == null)
                return ranges;
            
            SourceRange activeRange = active.Range.Clone();
            string activeText = SolriNex.Documents.ActiveTextDocument.GetText(activeRange);

            if (Options.ReplaceOnce == true || (IsPossibleToReplaceAutomatic(activeText) == false && Options.ReplaceWithDialog == false))
            {
                ranges.Add(active.Range);
                return ranges;
            }

            string name = GetExpressionName(ref active);
            LanguageElementCollection expressions;
            ranges = GetRangesToReplace(active, name, out expressions, icType);
            if (ranges != null)
            {
                ranges.Add(active.Range);
            }
            return ranges;
        }
		
		/// <summary>
		/// Derives the name exactly as StartRefactoring does, including uniqueness, so the preview
		/// shows the name that would be used; expressionName serves as the initial value.
		/// </summary>
		private void CreateCodePreviewWindow(PrepareContentPreviewEventArgs ea, IntroduceConstantType icType)
		{			
			LanguageElement active = ea.CodeActive;
			if (active == null)
				return;

			ExpressionServices exprService = new ExpressionServices();
			string expressionName = GetExpressionName(ref active);
			string type = exprService.GetPrimitiveExpressionType(active);
			string constantName = exprService.GetSuggestedConstantName(active, expressionName, type);
			constantName = ConvertConstantName(constantName);
			constantName = GetUniqueConstantName(active,constantName,type,expressionName, icType);

			ea.AddCodePreview(active.Range.Top,constantName);
		}
	
		/// <summary>
		/// _ConstantLocation must be set before CreateCodePreviewWindow, because
		/// GetUniqueConstantName reads it to choose macro naming.
		/// </summary>
		private void PreparePreview(PrepareContentPreviewEventArgs ea, IntroduceConstantType icType)
		{
			ArrayList replaceRanges = GetPreviewRanges(ea.CodeActive, icType);
			if (replaceRanges == null || replaceRanges.Count == 0)
				return;

			SubMenuItem selectedSubMenuItem = ea.SelectedSubMenuItem;
			if (selectedSubMenuItem != null && selectedSubMenuItem.Name == STR_SubMenuMacro)
				_ConstantLocation = CPPConstantLocation.Macro;
			else
				_ConstantLocation = CPPConstantLocation.None;

			CreateCodePreviewWindow(ea, icType);
			
			for(int i=0;i< replaceRanges.Count; i++)
			{
				SourceRange range = (SourceRange)replaceRanges[i];

				ea.AddInsertSymbol(range.Top);
				ea.AddStrikethrough(range);
			}
		}

		private void rpIntroduceConstant_PreparePreview(object sender, DevExpress.SolriNex.Core.PrepareContentPreviewEventArgs ea)
		{
			PreparePreview(ea, IntroduceConstantType.Usial);
		}

		private void rpIntroduceConstantLocal_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
		{
			ea.Availability = GetAvailability(ea, IntroduceConstantType.Local);
		}

		private void rpIntroduceConstantLocal_Apply(object sender, ApplyRefactoringEventArgs ea)
		{
			ApplyRefactoring(ea, IntroduceConstantType.Local);
		}

		private void rpIntroduceConstantLocal_PreparePreview(object sender, DevExpress.SolriNex.Core.PrepareContentPreviewEventArgs ea)
		{
			PreparePreview(ea, IntroduceConstantType.Local);
		}
		#endregion
		#endregion
	}
}
