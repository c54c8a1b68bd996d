/*
 * Makes the plug-in the host's refactoring engine and turns its actions, smart tag and help
 * content into calls on SolriNex services. InitializePlugIn registers the engine, hooks the key
 * pre-filter and debugger events, and loads options; FinalizePlugIn undoes that registration and
 * those hooks. Each designer-built action forwards to a named command through
 * SolriNex.Command.Execute. The smart tag provider asks SolriNex.Refactoring for availability and
 * items. Undo, redo and shutdown cancel any active refactoring.
 */
#region using

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Diagnostics;
using DevExpress.SolriNex.Extensions;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Win32;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Diagnostics;
using Action = DevExpress.SolriNex.Core.Action;

#endregion using

namespace Refactor_Engine {
	/// <summary>
	/// The IRefactoringEngine members pass smart-tag hiding and visibility straight to
	/// SolriNex.SmartTags.
	/// </summary>
	public class RefactoringEnginePlugIn : StandardPlugIn, IRefactoringEngine {
		
		#region visual element defs
		
		// required designer variable
		private IContainer components = null;
		/// <summary>
		/// Each action below is built and wired in InitializeComponent; its Execute handler only
		/// issues a command string and holds no state of its own.
		/// </summary>
		private Action actRefactorFocusNext;
		private Action actRefactorFocusPrevious;
		private Action actRefactorAccept;
		private Action actRefactorTargetCheck;
		private Action actRefactorTargetMoveDown;
		private Action actRefactorTargetMoveLeft;
		private Action actRefactorTargetMoveUp;
		private Action actRefactorTargetMoveRight;
		private Action actRefactorCancel;
		/// <summary>
		/// Its ContextSatisfied handler sets Satisfied to false in every case.
		/// </summary>
		private ContextProvider ctxInCodeEditBox;
		private Action actRefactorTargetAcceptAll;
		/// <summary>
		/// docRefactorings answers "RefactoringsList" and docRefactoring answers "RefactoringDoc";
		/// each request builds its text with a new RefactoringDoc.
		/// </summary>
		private TutorialContentProvider docRefactorings;
		private TutorialContentProvider docRefactoring;
		private SmartTagProvider stpRefactorings;
		private Action actRefactor;
		private Action actRefactorShowPopup;
		#endregion

		/// <summary>
		/// Only the designer components are built here; engine registration and event hookup wait
		/// for InitializePlugIn.
		/// </summary>
		public RefactoringEnginePlugIn() {
			InitializeComponent();
		}

		#region Overrides of StandardPlugIn

		public override void InitializePlugIn() {
			base.InitializePlugIn();
			// base.InitializePlugIn runs before the engine is registered and the handlers are
			// attached.
			SolriNex.Interfaces.RegisterRefactoringEngine(this);

			EventNexus.PreFilterKeyPressedEvent += ehPreFilterKeyPressedEvent;
			EventNexus.DebuggerEnterRunMode += EventNexus_DebuggerEnterRunMode;
			EventNexus.DebuggerEnterDesignMode += EventNexus_DebuggerEnterDesignMode;
			// Early-experience options load here and again on OptionsChanged; the target picker
			// and reorder selector options load only at this point.
			LoadOptions();
			OptSelectors.LoadTargetPickerOptions();
			OptSelectors.LoadReorderSelectorOptions();
		}

		public override void FinalizePlugIn() {
			base.FinalizePlugIn();
			// Removes the three handlers added in InitializePlugIn so they are no longer called
			// after finalize, then unregisters the engine.
			EventNexus.PreFilterKeyPressedEvent -= ehPreFilterKeyPressedEvent;
			EventNexus.DebuggerEnterRunMode -= EventNexus_DebuggerEnterRunMode;
			EventNexus.DebuggerEnterDesignMode -= EventNexus_DebuggerEnterDesignMode;
			SolriNex.Interfaces.UnregisterRefactoringEngine();
		}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			components = new Container();
			System.ComponentModel.ComponentResourceManager resources =
				new System.ComponentModel.ComponentResourceManager(typeof(RefactoringEnginePlugIn));
			DevExpress.SolriNex.Core.Parameter actRefactorTargetMoveDown_StepSize =
				new DevExpress.SolriNex.Core.Parameter((ParameterType)
				                                       (new IntegerParameterType()));
			DevExpress.SolriNex.Core.Parameter actRefactorTargetMoveUp_StepSize =
				new DevExpress.SolriNex.Core.Parameter((ParameterType) (new IntegerParameterType()));
			DevExpress.SolriNex.Core.Parameter actRefactor_Refactoring =
				new DevExpress.SolriNex.Core.Parameter((ParameterType) (new StringParameterType()));
			actRefactorAccept = new Action(components);
			actRefactorTargetMoveDown = new Action(components);
			actRefactorTargetMoveLeft = new Action(components);
			actRefactorCancel = new Action(components);
			actRefactorFocusNext = new Action(components);
			actRefactorFocusPrevious = new Action(components);
			actRefactorTargetMoveUp = new Action(components);
			actRefactorTargetMoveRight = new Action(components);
			actRefactorTargetCheck = new Action(components);
			ctxInCodeEditBox = new ContextProvider(components);
			actRefactorTargetAcceptAll = new Action(components);
			docRefactorings = new TutorialContentProvider();
			docRefactoring = new TutorialContentProvider();
			stpRefactorings = new SmartTagProvider(components);
			actRefactor = new Action(components);
			actRefactorShowPopup = new Action(components);
			((ISupportInitialize) (actRefactorAccept)).BeginInit();
			((ISupportInitialize) (actRefactorTargetMoveDown)).BeginInit();
			((ISupportInitialize) (actRefactorTargetMoveLeft)).BeginInit();
			((ISupportInitialize) (actRefactorCancel)).BeginInit();
			((ISupportInitialize) (actRefactorFocusNext)).BeginInit();
			((ISupportInitialize) (actRefactorFocusPrevious)).BeginInit();
			((ISupportInitialize) (actRefactorTargetMoveUp)).BeginInit();
			((ISupportInitialize) (actRefactorTargetMoveRight)).BeginInit();
			((ISupportInitialize) (actRefactorTargetCheck)).BeginInit();
			((ISupportInitialize) (ctxInCodeEditBox)).BeginInit();
			((ISupportInitialize) (actRefactorTargetAcceptAll)).BeginInit();
			((ISupportInitialize) (docRefactorings)).BeginInit();
			((ISupportInitialize) (docRefactoring)).BeginInit();
			((ISupportInitialize) (stpRefactorings)).BeginInit();
			((ISupportInitialize) (actRefactor)).BeginInit();
			((ISupportInitialize) (actRefactorShowPopup)).BeginInit();
			((ISupportInitialize) (this)).BeginInit();
			//
			// actRefactorAccept
			//
			actRefactorAccept.ActionName = "Refactor Accept";
			actRefactorAccept.ButtonText = "Refactor Accept";
			actRefactorAccept.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
			actRefactorAccept.Description = "Accepts refactoring";
			actRefactorAccept.GroupName = "Target Picker Actions";
			actRefactorAccept.Image = ((Bitmap) (resources.GetObject("actRefactorAccept.Image")));
			actRefactorAccept.ImageBackColor = Color.FromArgb(((Byte) (0)), ((Byte) (0)), ((Byte) (0)), ((Byte) (0)));
			actRefactorAccept.UseFeatureUI = false;
			actRefactorAccept.Execute += actRefactorAccept_Execute;
			//
			// actRefactorTargetMoveDown
			//
			actRefactorTargetMoveDown.ActionName = "Refactor Target Move Down";
			actRefactorTargetMoveDown.ButtonText = "Refactor Target Move Down";
			actRefactorTargetMoveDown.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
			actRefactorTargetMoveDown.Description = "Moves refactor target down";
			actRefactorTargetMoveDown.GroupName = "Target Picker Actions";
			actRefactorTargetMoveDown.Image = ((Bitmap) (resources.GetObject("actRefactorTargetMoveDown.Image")));
			actRefactorTargetMoveDown.ImageBackColor =
				Color.FromArgb(((Byte) (0)), ((Byte) (0)), ((Byte) (0)), ((Byte) (0)));
			actRefactorTargetMoveDown_StepSize.DefaultValue = (Int32) (1);
			actRefactorTargetMoveDown_StepSize.Description = "The distance to move the target picker.";
			actRefactorTargetMoveDown_StepSize.Name = "StepSize";
			actRefactorTargetMoveDown_StepSize.Optional = true;
			actRefactorTargetMoveDown.Parameters.Add(actRefactorTargetMoveDown_StepSize);
			actRefactorTargetMoveDown.UseFeatureUI = false;
			actRefactorTargetMoveDown.Execute += actRefactorTargetMoveDown_Execute;
			//
			// actRefactorTargetMoveLeft
			//
			actRefactorTargetMoveLeft.ActionName = "Refactor Target Move Left";
			actRefactorTargetMoveLeft.ButtonText = "Refactor Target Move Left";
			actRefactorTargetMoveLeft.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
			actRefactorTargetMoveLeft.Description = "Moves refactor target left";
			actRefactorTargetMoveLeft.GroupName = "Target Picker Actions";
			actRefactorTargetMoveLeft.Image = ((Bitmap) (resources.GetObject("actRefactorTargetMoveLeft.Image")));
			actRefactorTargetMoveLeft.ImageBackColor =
				Color.FromArgb(((Byte) (0)), ((Byte) (0)), ((Byte) (0)), ((Byte) (0)));
			actRefactorTargetMoveLeft.UseFeatureUI = false;
			actRefactorTargetMoveLeft.Execute += actRefactorTargetMoveLeft_Execute;
			//
			// actRefactorCancel
			//
			actRefactorCancel.ActionName = "Refactor Cancel";
			actRefactorCancel.ButtonText = "Refactor Cancel";
			actRefactorCancel.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
			actRefactorCancel.Description = "Cancels the Refactor target.";
			actRefactorCancel.GroupName = "Target Picker Actions";
			actRefactorCancel.Image = ((Bitmap) (resources.GetObject("actRefactorCancel.Image")));
			actRefactorCancel.ImageBackColor = Color.FromArgb(((Byte) (0)), ((Byte) (0)), ((Byte) (0)), ((Byte) (0)));
			actRefactorCancel.UseFeatureUI = false;
			actRefactorCancel.Execute += actRefactorCancel_Execute;
			//
			// actRefactorFocusNext
			//
			actRefactorFocusNext.ActionName = "Refactor Focus Next";
			actRefactorFocusNext.ButtonText = "Refactor Focus Next";
			actRefactorFocusNext.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
			actRefactorFocusNext.Description = "Focuses next element";
			actRefactorFocusNext.GroupName = "Target Picker Actions";
			actRefactorFocusNext.Image = ((Bitmap) (resources.GetObject("actRefactorFocusNext.Image")));
			actRefactorFocusNext.ImageBackColor = Color.FromArgb(((Byte) (0)), ((Byte) (0)), ((Byte) (0)), ((Byte) (0)));
			actRefactorFocusNext.UseFeatureUI = false;
			actRefactorFocusNext.Execute += actRefactorFocusNext_Execute;
			//
			// actRefactorFocusPrevious
			//
			actRefactorFocusPrevious.ActionName = "Refactor Focus Previous";
			actRefactorFocusPrevious.ButtonText = "Refactor Focus Previous";
			actRefactorFocusPrevious.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
			actRefactorFocusPrevious.Description = "Focuses previous element";
			actRefactorFocusPrevious.GroupName = "Target Picker Actions";
			actRefactorFocusPrevious.Image = ((Bitmap) (resources.GetObject("actRefactorFocusPrevious.Image")));
			actRefactorFocusPrevious.ImageBackColor =
				Color.FromArgb(((Byte) (0)), ((Byte) (0)), ((Byte) (0)), ((Byte) (0)));
			actRefactorFocusPrevious.UseFeatureUI = false;
			actRefactorFocusPrevious.Execute += actRefactorFocusPrevious_Execute;
			//
			// actRefactorTargetMoveUp
			//
			actRefactorTargetMoveUp.ActionName = "Refactor Target Move Up";
			actRefactorTargetMoveUp.ButtonText = "Refactor Target Move Up";
			actRefactorTargetMoveUp.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
			actRefactorTargetMoveUp.Description = "Moves refactor target up";
			actRefactorTargetMoveUp.GroupName = "Target Picker Actions";
			actRefactorTargetMoveUp.Image = ((Bitmap) (resources.GetObject("actRefactorTargetMoveUp.Image")));
			actRefactorTargetMoveUp.ImageBackColor = Color.FromArgb(((Byte) (0)), ((Byte) (0)), ((Byte) (0)), ((Byte) (0)));
			actRefactorTargetMoveUp_StepSize.DefaultValue = (Int32) (1);
			actRefactorTargetMoveUp_StepSize.Description = "The distance to move the target picker.";
			actRefactorTargetMoveUp_StepSize.Name = "StepSize";
			actRefactorTargetMoveUp_StepSize.Optional = true;
			actRefactorTargetMoveUp.Parameters.Add(actRefactorTargetMoveUp_StepSize);
			actRefactorTargetMoveUp.UseFeatureUI = false;
			actRefactorTargetMoveUp.Execute += actRefactorTargetMoveUp_Execute;
			//
			// actRefactorTargetMoveRight
			//
			actRefactorTargetMoveRight.ActionName = "Refactor Target Move Right";
			actRefactorTargetMoveRight.ButtonText = "Refactor Target Move Right";
			actRefactorTargetMoveRight.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
			actRefactorTargetMoveRight.Description = "Moves refator target right";
			actRefactorTargetMoveRight.GroupName = "Target Picker Actions";
			actRefactorTargetMoveRight.Image = ((Bitmap) (resources.GetObject("actRefactorTargetMoveRight.Image")));
			actRefactorTargetMoveRight.ImageBackColor =
				Color.FromArgb(((Byte) (0)), ((Byte) (0)), ((Byte) (0)), ((Byte) (0)));
			actRefactorTargetMoveRight.UseFeatureUI = false;
			actRefactorTargetMoveRight.Execute += actRefactorTargetMoveRight_Execute;
			//
			// actRefactorTargetCheck
			//
			actRefactorTargetCheck.ActionName = "Refactor Target Check";
			actRefactorTargetCheck.ButtonText = "Refactor Target Check";
			actRefactorTargetCheck.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
			actRefactorTargetCheck.Description = "Checkes the Refactor Target";
			actRefactorTargetCheck.GroupName = "Target Picker Actions";
			actRefactorTargetCheck.Image = ((Bitmap) (resources.GetObject("actRefactorTargetCheck.Image")));
			actRefactorTargetCheck.ImageBackColor =
				Color.FromArgb(((Byte) (0)), ((Byte) (0)), ((Byte) (0)), ((Byte) (0)));
			actRefactorTargetCheck.UseFeatureUI = false;
			actRefactorTargetCheck.Execute += actRefactorTargetCheck_Execute;
			//
			// ctxInCodeEditBox
			//
			ctxInCodeEditBox.Description = "Satisfied a SourceEditBox is active.";
			ctxInCodeEditBox.ProviderName = "System\\In Code EditBox";
			ctxInCodeEditBox.Register = true;
			ctxInCodeEditBox.ContextSatisfied += ctxSourceEditBoxIsActive_ContextSatisfied;
			//
			// actRefactorTargetAcceptAll
			//
			actRefactorTargetAcceptAll.ActionName = "Refactor Target Accept All";
			actRefactorTargetAcceptAll.ButtonText = "Refactor Target Accept All";
			actRefactorTargetAcceptAll.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
			actRefactorTargetAcceptAll.Description = "Replaces all remaining targets with recommended changes.";
			actRefactorTargetAcceptAll.GroupName = "Target Picker Actions";
			actRefactorTargetAcceptAll.Image = ((Bitmap) (resources.GetObject("actRefactorTargetAcceptAll.Image")));
			actRefactorTargetAcceptAll.ImageBackColor =
				Color.FromArgb(((Byte) (0)), ((Byte) (254)), ((Byte) (0)));
			actRefactorTargetAcceptAll.UseFeatureUI = false;
			actRefactorTargetAcceptAll.Execute += actRefactorTargetAcceptAll_Execute;
			//
			// docRefactorings
			//
			docRefactorings.ContentName = "RefactoringsList";
			docRefactorings.Description = "";
			docRefactorings.Register = true;
			docRefactorings.GetContent +=
				docRefactorings_GetContent;
			//
			// docRefactoring
			//
			docRefactoring.ContentName = "RefactoringDoc";
			docRefactoring.Description = "";
			docRefactoring.Register = true;
			docRefactoring.GetContent += docRefactoring_GetContent;
			//
			// stpRefactorings
			//
			stpRefactorings.Description = "Refactor!";
			stpRefactorings.Image = ((Bitmap) (resources.GetObject("stpRefactorings.Image")));
			stpRefactorings.ImageBackColor = Color.FromArgb(((Byte) (0)), ((Byte) (254)), ((Byte) (0)));
			stpRefactorings.MenuOrder = 0;
			stpRefactorings.ProviderName = "Refactor!";
			stpRefactorings.Register = true;
			stpRefactorings.ShowInContextMenu = true;
			stpRefactorings.ShowInPopupMenu = true;
			stpRefactorings.LanguageSupported += stpRefactorings_LanguageSupported;
			stpRefactorings.GetSmartTagItemColors +=
				stpRefactorings_GetSmartTagItemColors;
			stpRefactorings.CheckSmartTagAvailability +=
				stpRefactorings_CheckSmartTagAvailability;
			stpRefactorings.GetSmartTagItems += stpRefactorings_GetSmartTagItems;
			stpRefactorings.ItemExecute +=
				stpRefactorings_ItemExecute;
			stpRefactorings.CheckSmartTagAvailabilityAsync +=
				stpRefactorings_CheckSmartTagAvailabilityAsync;
			//
			// actRefactor
			//
			actRefactor.ActionName = "Refactor";
			actRefactor.ButtonText = "Refactor";
			actRefactor.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
			actRefactor.Description = "Executes refactorings";
			actRefactor.GroupName = "Smart Tag Execute";
			actRefactor.Image = ((Bitmap) (resources.GetObject("actRefactor.Image")));
			actRefactor.ImageBackColor = Color.FromArgb(((Byte) (0)), ((Byte) (0)), ((Byte) (0)), ((Byte) (0)));
			actRefactor_Refactoring.DefaultValue = "";
			actRefactor_Refactoring.Description = "The refactoring name to apply.";
			actRefactor_Refactoring.Name = "Refactoring";
			actRefactor_Refactoring.Optional = true;
			actRefactor.Parameters.Add(actRefactor_Refactoring);
			actRefactor.RegisterInVS = true;
			actRefactor.UseFeatureUI = false;
			actRefactor.Execute += actRefactor_Execute;
			//
			// actRefactorShowPopup
			//
			actRefactorShowPopup.ActionName = "RefactorShowPopup";
			actRefactorShowPopup.ButtonText = "Show Available Refactorings";
			actRefactorShowPopup.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
			actRefactorShowPopup.Description = "Displays a context-sensitive menu of available refactorings.";
			actRefactorShowPopup.Image = ((Bitmap) (resources.GetObject("actRefactorShowPopup.Image")));
			actRefactorShowPopup.ImageBackColor =
				Color.FromArgb(((Byte) (0)), ((Byte) (0)), ((Byte) (0)), ((Byte) (0)));
			actRefactorShowPopup.UseFeatureUI = false;
			actRefactorShowPopup.Execute += actRefactorShowPopup_Execute;
			//
			// RefactoringEnginePlugIn
			//
			EditorMouseDown += RefactoringEnginePlugIn_EditorMouseDown;
			TipWindowActivated += RefactoringEnginePlugIn_TipWindowActivated;
			BeginShutdown += RefactoringEnginePlugIn_BeginShutdown;
			OptionsChanged += RefactoringEnginePlugIn_OptionsChanged;
			DocumentClosing += RefactoringEnginePlugIn_DocumentClosing;
			DocumentLanguageChanged += RefactoringEnginePlugIn_DocumentLanguageChanged;
			UndoExecuting += RefactoringEnginePlugIn_UndoExecuting;
			EditorIdle += RefactoringEnginePlugIn_EditorIdle;
			DocumentActivated += RefactoringEnginePlugIn_DocumentActivated;
			KeyPressed += RefactoringEnginePlugIn_KeyPressed;
			CaretMoved += RefactoringEnginePlugIn_CaretMoved;
			VisualStudioActivated += RefactoringEnginePlugIn_VisualStudioActivated;
			RedoExecuting += RefactoringEnginePlugIn_RedoExecuting;
			TextViewDeactivated += RefactoringEnginePlugIn_TextViewDeactivated;
			EditorMouseUp += RefactoringEnginePlugIn_EditorMouseUp;
			SelectionChanged += RefactoringEnginePlugIn_SelectionChanged;
			TextChanged += RefactoringEnginePlugIn_TextChanged;
			((ISupportInitialize) (actRefactorAccept)).EndInit();
			((ISupportInitialize) (actRefactorTargetMoveDown)).EndInit();
			((ISupportInitialize) (actRefactorTargetMoveLeft)).EndInit();
			((ISupportInitialize) (actRefactorCancel)).EndInit();
			((ISupportInitialize) (actRefactorFocusNext)).EndInit();
			((ISupportInitialize) (actRefactorFocusPrevious)).EndInit();
			((ISupportInitialize) (actRefactorTargetMoveUp)).EndInit();
			((ISupportInitialize) (actRefactorTargetMoveRight)).EndInit();
			((ISupportInitialize) (actRefactorTargetCheck)).EndInit();
			((ISupportInitialize) (ctxInCodeEditBox)).EndInit();
			((ISupportInitialize) (actRefactorTargetAcceptAll)).EndInit();
			((ISupportInitialize) (docRefactorings)).EndInit();
			((ISupportInitialize) (docRefactoring)).EndInit();
			((ISupportInitialize) (stpRefactorings)).EndInit();
			((ISupportInitialize) (actRefactor)).EndInit();
			((ISupportInitialize) (actRefactorShowPopup)).EndInit();
			((ISupportInitialize) (this)).EndInit();
		}

		#endregion

		private bool IsAlphaChar(KeyPressedEventArgs e) {
			if(e == null)
				return false;
			int keyCode = e.KeyCode;
			// MapVirtualKey with map type 2 gives the unshifted character for a virtual-key code,
			// or 0 when there is none. For example, key code 0x41 gives 'A' and returns true, 0x31
			// gives '1' and returns false, and a function key gives 0 and returns false.
			char value = (char)NativeMethods.MapVirtualKey((uint)keyCode, 2);
			return value != '\0' && Char.IsLetter(value);
		}

		private void ExecuteRefactoring(ContentProvider provider) {
			ExecuteRefactoring(provider, false);
		}
		/// <summary>
		/// A null provider does nothing, and an exception from Execute is logged through
		/// Log.SendException instead of reaching the caller.
		/// </summary>
		private void ExecuteRefactoring(ContentProvider provider, bool showActionHint) {
			if(provider != null)
				try {
					provider.Execute();
				}
				catch(Exception ex) {
					Log.SendException(ex);
				}
		}
		private void StopRefactoringIfActive() {
			// Cancels the refactoring in SolriNex.Refactoring.Active if there is one. The undo,
			// redo and shutdown handlers share this.
			RefactoringProviderBase base1 = SolriNex.Refactoring.Active;
			if(base1 != null)
				base1.Cancel();
		}
		private void LoadOptions() {
			EarlyExperienceOptions.Load(OptEarlyExperience.Storage);
		}

		private void actRefactor_Execute(ExecuteEventArgs ea) {
			// The optional "Refactoring" parameter goes to the SmartTagExecute command unchanged.
			string refactoring = ea.Action.Parameters.GetString("Refactoring");
			SolriNex.Command.Execute("SmartTagExecute", refactoring);
		}

		private void actRefactorTargetMoveLeft_Execute(ExecuteEventArgs ea) {
			SolriNex.Command.Execute("Target Picker Move Left");
		}

		private void actRefactorTargetMoveRight_Execute(ExecuteEventArgs ea) {
			SolriNex.Command.Execute("Target Picker Move Right");
		}

		private void actRefactorTargetMoveUp_Execute(ExecuteEventArgs ea) {
			// StepSize is read as a string, with a default of 1 from its Parameter definition, and
			// passed on as is. The left and right moves take no step parameter.
			string stepSize = ea.Action.Parameters.GetString("StepSize");
			SolriNex.Command.Execute("Target Picker Move Up", stepSize);
		}

		private void actRefactorTargetMoveDown_Execute(ExecuteEventArgs ea) {
			string stepSize = ea.Action.Parameters.GetString("StepSize");
			SolriNex.Command.Execute("Target Picker Move Down", stepSize);
		}

		/// <summary>
		/// Focus, accept, cancel, check and accept-all send the matching "Target Picker" command
		/// with no arguments.
		/// </summary>
		private void actRefactorFocusNext_Execute(ExecuteEventArgs ea) {
			SolriNex.Command.Execute("Target Picker Focus Next");
		}

		private void actRefactorFocusPrevious_Execute(ExecuteEventArgs ea) {
			SolriNex.Command.Execute("Target Picker Focus Previous");
		}

		private void actRefactorAccept_Execute(ExecuteEventArgs ea) {
			SolriNex.Command.Execute("Target Picker Accept");
		}

		private void actRefactorCancel_Execute(ExecuteEventArgs ea) {
			SolriNex.Command.Execute("Target Picker Cancel");
		}

		private void actRefactorTargetCheck_Execute(ExecuteEventArgs ea) {
			SolriNex.Command.Execute("Target Picker Check");
		}

		private void actRefactorTargetAcceptAll_Execute(ExecuteEventArgs ea) {
			SolriNex.Command.Execute("Target Picker Accept All");
		}

		private void ctxSourceEditBoxIsActive_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = false;
		}


		#region designer wrapped event handlers

		/// <summary>
		/// This and the other empty handlers in this region are subscribed in InitializeComponent
		/// but do nothing.
		/// </summary>
		private void RefactoringEnginePlugIn_CaretMoved(CaretMovedEventArgs ea) {
		}

		private void RefactoringEnginePlugIn_DocumentClosing(DocumentEventArgs e) {
		}

		private void RefactoringEnginePlugIn_DocumentLanguageChanged(DocumentLanguageChangedEventArgs ea) {
		}

		/// <summary>
		/// Only the early-experience options are reloaded when options change.
		/// </summary>
		private void RefactoringEnginePlugIn_OptionsChanged(OptionsChangedEventArgs ea) {
			LoadOptions();
		}

		/// <summary>
		/// Undo and redo both cancel an active refactoring through StopRefactoringIfActive.
		/// </summary>
		private void RefactoringEnginePlugIn_UndoExecuting(UndoExecutingEventArgs e) {
			StopRefactoringIfActive();
		}

		private void RefactoringEnginePlugIn_RedoExecuting(RedoExecutingEventArgs e) {
			StopRefactoringIfActive();
		}

		private void RefactoringEnginePlugIn_TipWindowActivated() {
		}

		private void RefactoringEnginePlugIn_BeginShutdown() {
			StopRefactoringIfActive();
		}

		private void RefactoringEnginePlugIn_TextViewDeactivated(TextViewEventArgs ea) {

		}

		private void RefactoringEnginePlugIn_EditorIdle(EditorIdleEventArgs ea) {
		}

		private void RefactoringEnginePlugIn_TextChanged(TextChangedEventArgs ea) {
		}

		private void RefactoringEnginePlugIn_EditorMouseDown(EditorMouseEventArgs ea) {
		}

		private void RefactoringEnginePlugIn_EditorMouseUp(EditorMouseEventArgs ea) {
		}

		private void RefactoringEnginePlugIn_SelectionChanged(SelectionChangedEventArgs ea) {
		}

		void IRefactoringEngine.HideSmartTag() {
			SolriNex.SmartTags.HideSmartTag();
		}

		bool IRefactoringEngine.IsSmartTagActive {
			get { return SolriNex.SmartTags.IsSmartTagVisible; }
		}

		private void actRefactorShowPopup_Execute(ExecuteEventArgs ea) {
			SolriNex.Command.Execute("SmartTagShowPopup");
		}

		private void RefactoringEnginePlugIn_KeyPressed(KeyPressedEventArgs ea) {
		}

		#endregion designer wrapped event handlers
		/// <summary>
		/// Runs before ZenmeRix handles the key. When a target picker is open and set to accept on a
		/// letter, typing a letter accepts the current target instead of waiting for an explicit
		/// accept.
		/// </summary>
		void ehPreFilterKeyPressedEvent(KeyPressedEventArgs ea) {
			// Each guard returns without touching ea, so the key passes on normally. It is
			// consumed only when a TargetPicker is active, has AcceptOnAlphaChar set, and the key
			// maps to a letter.
			if(ea == null)
				return;
			if(!SolriNex.Refactoring.PickerIsActive)
				return;
			var activePicker = SolriNex.Refactoring.ActivePicker;
			if(!(activePicker is TargetPicker))
				return;
			var targetPicker = (TargetPicker) activePicker;
			if(!targetPicker.AcceptOnAlphaChar)
				return;
			if(!IsAlphaChar(ea))
				return;
			// Clearing SendToZenmeRix keeps the keystroke from being handled again by ZenmeRix once
			// the picker has consumed it.
			ea.SendToZenmeRix = false;
			// Accept runs on the active picker only after SendToZenmeRix has been cleared.
			activePicker.Accept();
		}

		private void EventNexus_DebuggerEnterRunMode(DebuggerEnterModeEventArgs ea) {
		}

		private void EventNexus_DebuggerEnterDesignMode(DebuggerEnterModeEventArgs ea) {
		}

		private void RefactoringEnginePlugIn_DocumentActivated(DocumentEventArgs ea) {
		}

		private void RefactoringEnginePlugIn_VisualStudioActivated() {
		}

		private void ehSmartTagAccepted(object sender, EventArgs e) {
		}

		private void docRefactorings_GetContent(object aSender, TutorialContentEventArgs ea) {
			// Nothing is cached; every content request regenerates the list.
			var rd = new RefactoringDoc();
			ea.Result = rd.GenerateRefactoringsList();
		}

		private void docRefactoring_GetContent(object aSender, TutorialContentEventArgs ea) {
			StringInxDictionary dict = ea.Params;
			// The "command" entry of the request parameters chooses which refactoring's document
			// is generated.
			var command = dict["command"];
			var rd = new RefactoringDoc();
			ea.Result = rd.GenerateRefactoringDoc(command);
		}

		void stpRefactorings_LanguageSupported(LanguageSupportedEventArgs ea) {
			// Handled is set only for a supported language; otherwise ea is left as it was
			// received.
			if(RefactorLanguageFilter.IsActiveLanguageSupported())
				ea.Handled = true;
		}

		bool stpRefactorings_CheckSmartTagAvailability(object sender, EventArgs ea) {
			// Both the sync and async availability checks pass straight through to
			// SolriNex.Refactoring.
			return SolriNex.Refactoring.CanShowSmartTag;
		}

		bool stpRefactorings_CheckSmartTagAvailabilityAsync(object sender,
		                                                    AsyncAvailabilityEventArgs
		                                                    	ea) {
			return SolriNex.Refactoring.CanShowSmartTagAsync(ea);
		}

		void stpRefactorings_GetSmartTagItemColors(object sender,
		                                           GetSmartTagItemColorsEventArgs
		                                           	ea) {
			// Every request gets a fresh RefactorPopupMenuColors instance.
			ea.PopupMenuColors = new RefactorPopupMenuColors();
		}

		void stpRefactorings_GetSmartTagItems(object sender, GetSmartTagItemsEventArgs ea) {
			// A null list adds no items. Only providers that are ContentProvider instances are
			// offered; other providers are skipped.
			RefactoringProviderBase[] refactorings = SolriNex.Refactoring.AvailableRefactorings;
			if(refactorings == null)
				return;
			foreach(RefactoringProviderBase provider in refactorings)
				if(provider is ContentProvider) {
					// The explicit cast requires ContentProvider to implement ISmartTagItem. Each
					// item's Provider is set to stpRefactorings before it is added.
					var contentProviderItem = (ISmartTagItem) provider;
					contentProviderItem.Provider = stpRefactorings;
					ea.Add(contentProviderItem);
				}
		}

		void stpRefactorings_ItemExecute(object sender, EventArgs e) {
		}

		internal class ContentProvidersSorter : IComparer {
			#region IComparer Members

			/// <summary>
			/// Orders by Category. ("Refactoring","CodeMod") gives -1 and ("CodeMod","Refactoring")
			/// gives 1. Equal categories, nulls, non-ContentProvider values and
			/// ("Other","Refactoring") all give 0, because none of the later tests match them.
			/// </summary>
			public int Compare(object x, object y) {
				ContentProvider fv = x as ContentProvider,
				                sv = y as ContentProvider;
				if(fv == null && sv == null)
					return 0;
				if(fv == null)
					return 0;
				if(sv == null)
					return 0;
				if(fv == sv)
					return 0;
				if(fv.Category == sv.Category)
					return 0;
				if(fv.Category == "Refactoring" && sv.Category != "Refactoring")
					return -1;
				if(fv.Category == "CodeMod" && sv.Category != "CodeMod")
					return 1;
				return 0;
			}

			#endregion
		}
	}
}
