/*
 * Hosts a smart tag engine in the IDE: it creates and registers the engine, loads and saves smart
 * tag history, subscribes to editor, document, debugger and build events, and exposes actions for
 * the refactor popup, the target picker and the code menu. When the editor has been idle past a
 * delay and _CanCheckAvailability is set, ShowSmartTag wakes a background thread that tests each
 * provider's availability. That thread posts each available provider back through
 * SynchronizationManager, and the first one in a pass shows the smart tag. Many UI events set
 * _IsAborted to stop a pass, and the worker resets it when the pass ends. InitializePlugIn must
 * run before the handlers that use _Engine without a null check.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Extensions;
using DevExpress.SolriNex.Diagnostics.General;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Win32;
using DevExpress.SolriNex.Win32.Interfaces;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.ZenmeRix.Localization;
using Log = DevExpress.SolriNex.Diagnostics.General.Log;
using Action = DevExpress.SolriNex.Core.Action;
using DevExpress.ZenmeRix.Threading;

namespace JalmeVo {
	/// <summary>
	/// All handlers and actions route through the single SmartTagEngine created in
	/// InitializePlugIn; most helpers check _Engine for null because editor events can arrive
	/// before it exists.
	/// </summary>
	public class SmartTagEnginePlugIn : StandardPlugIn {
		/// <summary>
		/// Extra milliseconds added to the idle wait when the caret is in a NamespaceReference, or
		/// in an expression whose nearest non-expression ancestor is one; see
		/// GetAdditionalDelayTime.
		/// </summary>
		private const int INT_DefaultNamespaceReferenceSmartTagDelay = 2000;
		/// <summary>
		/// Name of the optional action parameter naming the provider to run; when it is empty,
		/// Refactor chooses by how many providers are available.
		/// </summary>
		private const string STR_Provider = "Provider";
		/// <summary>
		/// The only ProviderName that GetSmartTagProviders keeps when filtering for
		/// ProvidersType.Code.
		/// </summary>
		private const string STR_Code = "Code!";

		private System.ComponentModel.IContainer components = null;

		private SmartTagEngine _Engine;
		private VSHintManager _HintManager;
		/// <summary>
		/// Set on mouse down with the right button and consumed by the next mouse up, which
		/// rebuilds the context menu.
		/// </summary>
		private bool _RightMouseButton;
		/// <summary>
		/// View captured by CatchActiveView on idle; it is null when the active view was disposing
		/// or disposed, or when its document is closing.
		/// </summary>
		private TextView _ActiveView;
		private bool _Debugging;
		/// <summary>
		/// Gates ehEditorIdle: caret, selection, document, Visual Studio activation and build-done
		/// events set it; it is cleared when a pass finishes without abort, when the smart tag UI
		/// is shown, or when a template expansion or build starts.
		/// </summary>
		private bool _CanCheckAvailability;
		/// <summary>
		/// Passed as showPopupAlways by Refactor(string) and by the code menu action.
		/// </summary>
		private bool _ShowPopupAlways = false;
		/// <summary>
		/// Set by actRefactor_Execute so that the next key press does not close the engine
		/// notification; egKeyPressed clears it.
		/// </summary>
		private bool _RefactorActionExecuted;
		private ActionHint actHint;
		private Action actRefactor;
		private Action actRefactorAccept;
		private Action actRefactorTargetMoveDown;
		private Action actRefactorTargetMoveLeft;
		private Action actRefactorCancel;
		private Action actRefactorFocusNext;
		private Action actRefactorFocusPrevious;
		private Action actRefactorTargetMoveUp;
		private Action actRefactorTargetMoveRight;
		private Action actRefactorTargetCheck;
		private Action actRefactorTargetAcceptAll;
		private ContextProvider ctxRefactorInstalled;
		private Action actRefactorTargetMovePageUp;
		private Action actRefactorTargetMovePageDown;
		private Action actRefactorTargetMoveHome;
		private Action actRefactorTargetMoveEnd;
		private Action actRefactorShowPopup;
		private Action actCodeMenuUp;
		private Action actCodeMenuDown;
		private Action actCodeMenuRight;
		private Action actCodeMenuLeft;
		private Action actCodeMenuCancel;
		private Action actCodeMenuAccept;
		private Action actCodeMenuShowPopup;
		private ContextProvider ctxPickerIsActive;
		/// <summary>
		/// Worker created when none exists and then reused; it loops forever, waiting on _Run
		/// between passes.
		/// </summary>
		private Thread smartTagThread;
		/// <summary>
		/// Manual-reset event that requests one availability pass. The worker resets it right after
		/// waking, so several Set calls before it wakes merge into one pass.
		/// </summary>
		private ManualResetEvent _Run = new ManualResetEvent(false);
		/// <summary>
		/// Guards the lazy creation of _SmartTagProviders.
		/// </summary>
		private object _LockObject = new object();
		/// <summary>
		/// Cancel flag, read by the worker between providers and by async providers through a
		/// callback. Many UI events set it, and the worker clears it at the end of every pass.
		/// </summary>
		private bool _IsAborted;
		/// <summary>
		/// Providers found available in the current pass; HandleAvailableProvider fills it on the
		/// UI thread, and ShowSmartTag clears it before each pass.
		/// </summary>
		private List<SmartTagProviderBase> _SmartTagProviders;
		/// <summary>
		/// True while the worker is inside a pass; ShowSmartTag uses it to abort the pass instead
		/// of queuing a second one.
		/// </summary>
		private bool _CheckingAvailability;
		#region Constructor
		public SmartTagEnginePlugIn() {
			InitializeComponent();
		}
		#endregion
		#region PlugIn Entry & Exit Points
		/// <summary>
		/// The engine is created and registered before any event subscription, so egKeyPressed and
		/// ehZenmeRixUnloading, which use _Engine unchecked, find it set. History is read from
		/// usage storage that is disposed right after loading.
		/// </summary>
		public override void InitializePlugIn() {
			base.InitializePlugIn();
			_Engine = new SmartTagEngine(this);
			SolriNex.Interfaces.RegisterSmartTagEngine(_Engine);
			using (DecoupledStorage storage = UsageStorageProvider.Storage) {
				SmartTagHistory.Instance.LoadHistory(storage);
			}
			EventNexus.MenuShown += new AccessibleEventHandler(ehMenuShown);
			EventNexus.MenuHidden += new AccessibleEventHandler(ehMenuHidden);
			EventNexus.DebuggerEnterRunMode += new DebuggerEnterRunModeHandler(ehDebuggerEnterRunMode);
			EventNexus.DebuggerEnterDesignMode += new DebuggerEnterDesignModeHandler(ehDebuggerEnterDesignMode);
			EventNexus.KeyUp += new KeyUpEventHandler(ehKeyUp);
			EventNexus.DocumentActivated += new DocumentEventHandler(ehDocumentActivated);
			EventNexus.VisualStudioActivated += new DefaultHandler(ehVisualStudioActivated);
			EventNexus.KeyPressed += new KeyPressedEventHandler(egKeyPressed);
			EventNexus.ZenmeRixUnloading += new ZenmeRixUnloadingEventHandler(ehZenmeRixUnloading);
			EventNexus.SolutionBuildStarting += new SolutionBuildStartingEventHandler(ehSolutionBuildStarting);
			EventNexus.SolutionBuildDone += new SolutionBuildDoneEventHandler(ehSolutionBuildDone);
			EventNexus.BeforeTemplateExpand += new BeforeTemplateExpandEventHandler(ehBeforeTemplateExpand);
			EventNexus.AfterTemplateExpand += new AfterTemplateExpandEventHandler(ehAfterTemplateExpand);
		}
		/// <summary>
		/// Stops the worker first so that it cannot post results after the handlers are gone; Join
		/// waits at most 100 ms. Removing handlers with new delegate instances works because
		/// delegate removal matches by target and method.
		/// </summary>
		public override void FinalizePlugIn() {
			if (SmartTagThreadIsAlive()) {
				smartTagThread.Abort();
				smartTagThread.Join(100);
				// Set after the abort so that any pass still running stops at its next check of
				// the flag.
				_IsAborted = true;
				smartTagThread = null;
			}
			EventNexus.MenuShown -= new AccessibleEventHandler(ehMenuShown);
			EventNexus.MenuHidden -= new AccessibleEventHandler(ehMenuHidden);
			EventNexus.DebuggerEnterRunMode -= new DebuggerEnterRunModeHandler(ehDebuggerEnterRunMode);
			EventNexus.DebuggerEnterDesignMode -= new DebuggerEnterDesignModeHandler(ehDebuggerEnterDesignMode);
			EventNexus.KeyUp -= new KeyUpEventHandler(ehKeyUp);
			EventNexus.DocumentActivated -= new DocumentEventHandler(ehDocumentActivated);
			EventNexus.VisualStudioActivated -= new DefaultHandler(ehVisualStudioActivated);
			EventNexus.KeyPressed -= new KeyPressedEventHandler(egKeyPressed);
			EventNexus.ZenmeRixUnloading -= new ZenmeRixUnloadingEventHandler(ehZenmeRixUnloading);
			EventNexus.SolutionBuildStarting -= new SolutionBuildStartingEventHandler(ehSolutionBuildStarting);
			EventNexus.SolutionBuildDone -= new SolutionBuildDoneEventHandler(ehSolutionBuildDone);
			EventNexus.BeforeTemplateExpand -= new BeforeTemplateExpandEventHandler(ehBeforeTemplateExpand);
			EventNexus.AfterTemplateExpand -= new AfterTemplateExpandEventHandler(ehAfterTemplateExpand);
			// History is saved before Clear, so the saved copy holds everything gathered during
			// the session.
			using (DecoupledStorage storage = UsageStorageProvider.Storage) {
				SmartTagHistory.Instance.SaveHistory(storage);
			}
			SmartTagHistory.Instance.Clear();
			SmartTagServices.Engine = null;

			base.FinalizePlugIn();
		}
		#endregion
		#region IDisposable Members
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion
		#region InitializeComponent
		/// <summary>
		/// Designer-style setup: creates every action and context provider inside the components
		/// container, sets names, parameters and handlers between BeginInit and EndInit, and
		/// subscribes the plug-in's own editor events.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SmartTagEnginePlugIn));
			DevExpress.SolriNex.Core.Parameter parameter1 = new DevExpress.SolriNex.Core.Parameter(new DevExpress.SolriNex.Core.StringParameterType());
			DevExpress.SolriNex.Core.Parameter parameter2 = new DevExpress.SolriNex.Core.Parameter(new DevExpress.SolriNex.Core.IntegerParameterType());
			DevExpress.SolriNex.Core.Parameter parameter3 = new DevExpress.SolriNex.Core.Parameter(new DevExpress.SolriNex.Core.IntegerParameterType());
			this.actRefactor = new DevExpress.SolriNex.Core.Action(this.components);
			this.actRefactorShowPopup = new DevExpress.SolriNex.Core.Action(this.components);
			this.actHint = new DevExpress.SolriNex.PlugInCore.ActionHint(this.components);
			this.actRefactorAccept = new DevExpress.SolriNex.Core.Action(this.components);
			this.actRefactorTargetMoveDown = new DevExpress.SolriNex.Core.Action(this.components);
			this.actRefactorTargetMoveLeft = new DevExpress.SolriNex.Core.Action(this.components);
			this.actRefactorCancel = new DevExpress.SolriNex.Core.Action(this.components);
			this.actRefactorFocusNext = new DevExpress.SolriNex.Core.Action(this.components);
			this.actRefactorFocusPrevious = new DevExpress.SolriNex.Core.Action(this.components);
			this.actRefactorTargetMoveUp = new DevExpress.SolriNex.Core.Action(this.components);
			this.actRefactorTargetMoveRight = new DevExpress.SolriNex.Core.Action(this.components);
			this.actRefactorTargetCheck = new DevExpress.SolriNex.Core.Action(this.components);
			this.actRefactorTargetAcceptAll = new DevExpress.SolriNex.Core.Action(this.components);
			this.ctxRefactorInstalled = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
			this.actRefactorTargetMovePageUp = new DevExpress.SolriNex.Core.Action(this.components);
			this.actRefactorTargetMovePageDown = new DevExpress.SolriNex.Core.Action(this.components);
			this.actRefactorTargetMoveHome = new DevExpress.SolriNex.Core.Action(this.components);
			this.actRefactorTargetMoveEnd = new DevExpress.SolriNex.Core.Action(this.components);
			this.ctxPickerIsActive = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
			this.actCodeMenuUp = new DevExpress.SolriNex.Core.Action(this.components);
			this.actCodeMenuDown = new DevExpress.SolriNex.Core.Action(this.components);
			this.actCodeMenuRight = new DevExpress.SolriNex.Core.Action(this.components);
			this.actCodeMenuLeft = new DevExpress.SolriNex.Core.Action(this.components);
			this.actCodeMenuCancel = new DevExpress.SolriNex.Core.Action(this.components);
			this.actCodeMenuAccept = new DevExpress.SolriNex.Core.Action(this.components);
			this.actCodeMenuShowPopup = new DevExpress.SolriNex.Core.Action(this.components);
			((System.ComponentModel.ISupportInitialize)(this.actRefactor)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactorShowPopup)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actHint)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactorAccept)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactorTargetMoveDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactorTargetMoveLeft)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactorCancel)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactorFocusNext)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactorFocusPrevious)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactorTargetMoveUp)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactorTargetMoveRight)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactorTargetCheck)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactorTargetAcceptAll)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ctxRefactorInstalled)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactorTargetMovePageUp)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactorTargetMovePageDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactorTargetMoveHome)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactorTargetMoveEnd)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ctxPickerIsActive)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actCodeMenuUp)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actCodeMenuDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actCodeMenuRight)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actCodeMenuLeft)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actCodeMenuCancel)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actCodeMenuAccept)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actCodeMenuShowPopup)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// actRefactor
			// 
			this.actRefactor.ActionName = "SmartTagExecute";
			this.actRefactor.ButtonText = "SmartTagExecute";
			this.actRefactor.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.MenuNone;
			this.actRefactor.Description = "Executes smart tag providers";
			this.actRefactor.GroupName = "Smart Tag Execute";
			this.actRefactor.Image = ((System.Drawing.Bitmap)(resources.GetObject("actRefactor.Image")));
			this.actRefactor.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
			// 
			// Parameter: Provider
			// 
			parameter1.DefaultValue = "";
			parameter1.Description = "The refactoring name to apply.";
			parameter1.Name = STR_Provider;
			parameter1.Optional = true;
			this.actRefactor.Parameters.Add(parameter1);
			this.actRefactor.RegisterInVS = true;
			this.actRefactor.UseFeatureUI = false;
			this.actRefactor.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actRefactor_Execute);
			this.actRefactor.CheckAvailability += new CheckActionAvailabilityEventHandler(this.actRefactorShowPopup_CheckAvailability);
			// 
			// actRefactorShowPopup
			// 
			this.actRefactorShowPopup.ActionName = "SmartTagShowPopup";
			this.actRefactorShowPopup.ButtonText = "Show Available Smart Tag Providers";
			this.actRefactorShowPopup.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.MenuNone;
			this.actRefactorShowPopup.Description = "Displays a context-sensitive menu of available smart tag providers.";
			this.actRefactorShowPopup.Image = ((System.Drawing.Bitmap)(resources.GetObject("actRefactorShowPopup.Image")));
			this.actRefactorShowPopup.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
			this.actRefactorShowPopup.UseFeatureUI = false;
			this.actRefactorShowPopup.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actRefactorShowPopup_Execute);
			this.actRefactorShowPopup.CheckAvailability += new CheckActionAvailabilityEventHandler(this.actRefactorShowPopup_CheckAvailability);
			// 
			// actHint
			// 
			this.actHint.Color = System.Drawing.Color.Red;
			this.actHint.Feature = "Refactoring";
			this.actHint.OptionsPath = null;
			this.actHint.ResetDisplayCountOnStartup = false;
			this.actHint.Text = null;
			// 
			// actRefactorAccept
			// 
			this.actRefactorAccept.ActionName = "Target Picker Accept";
			this.actRefactorAccept.ButtonText = "Target Picker Accept";
			this.actRefactorAccept.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.MenuNone;
			this.actRefactorAccept.Description = "Accepts Target Picker";
			this.actRefactorAccept.GroupName = "Target Picker Actions";
			this.actRefactorAccept.Image = ((System.Drawing.Bitmap)(resources.GetObject("actRefactorAccept.Image")));
			this.actRefactorAccept.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
			this.actRefactorAccept.UseFeatureUI = false;
			this.actRefactorAccept.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actRefactorAccept_Execute);
			// 
			// actRefactorTargetMoveDown
			// 
			this.actRefactorTargetMoveDown.ActionName = "Target Picker Move Down";
			this.actRefactorTargetMoveDown.ButtonText = "Target Picker Move Down";
			this.actRefactorTargetMoveDown.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.MenuNone;
			this.actRefactorTargetMoveDown.Description = "Moves Target Picker down";
			this.actRefactorTargetMoveDown.GroupName = "Target Picker Actions";
			this.actRefactorTargetMoveDown.Image = ((System.Drawing.Bitmap)(resources.GetObject("actRefactorTargetMoveDown.Image")));
			this.actRefactorTargetMoveDown.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
			// 
			// Parameter: StepSize
			// 
			parameter2.DefaultValue = 1;
			parameter2.Description = "The distance to move the target picker.";
			parameter2.Name = "StepSize";
			parameter2.Optional = true;
			this.actRefactorTargetMoveDown.Parameters.Add(parameter2);
			this.actRefactorTargetMoveDown.UseFeatureUI = false;
			this.actRefactorTargetMoveDown.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actRefactorTargetMoveDown_Execute);
			// 
			// actRefactorTargetMoveLeft
			// 
			this.actRefactorTargetMoveLeft.ActionName = "Target Picker Move Left";
			this.actRefactorTargetMoveLeft.ButtonText = "Target Picker Move Left";
			this.actRefactorTargetMoveLeft.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.MenuNone;
			this.actRefactorTargetMoveLeft.Description = "Moves Target Picker left";
			this.actRefactorTargetMoveLeft.GroupName = "Target Picker Actions";
			this.actRefactorTargetMoveLeft.Image = ((System.Drawing.Bitmap)(resources.GetObject("actRefactorTargetMoveLeft.Image")));
			this.actRefactorTargetMoveLeft.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
			this.actRefactorTargetMoveLeft.UseFeatureUI = false;
			this.actRefactorTargetMoveLeft.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actRefactorTargetMoveLeft_Execute);
			// 
			// actRefactorCancel
			// 
			this.actRefactorCancel.ActionName = "Target Picker Cancel";
			this.actRefactorCancel.ButtonText = "Target Picker Cancel";
			this.actRefactorCancel.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.MenuNone;
			this.actRefactorCancel.Description = "Cancels the Target Picker.";
			this.actRefactorCancel.GroupName = "Target Picker Actions";
			this.actRefactorCancel.Image = ((System.Drawing.Bitmap)(resources.GetObject("actRefactorCancel.Image")));
			this.actRefactorCancel.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
			this.actRefactorCancel.UseFeatureUI = false;
			this.actRefactorCancel.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actRefactorCancel_Execute);
			// 
			// actRefactorFocusNext
			// 
			this.actRefactorFocusNext.ActionName = "Target Picker Focus Next";
			this.actRefactorFocusNext.ButtonText = "Target Picker Focus Next";
			this.actRefactorFocusNext.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.MenuNone;
			this.actRefactorFocusNext.Description = "Focuses next element";
			this.actRefactorFocusNext.GroupName = "Target Picker Actions";
			this.actRefactorFocusNext.Image = ((System.Drawing.Bitmap)(resources.GetObject("actRefactorFocusNext.Image")));
			this.actRefactorFocusNext.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
			this.actRefactorFocusNext.UseFeatureUI = false;
			this.actRefactorFocusNext.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actRefactorFocusNext_Execute);
			// 
			// actRefactorFocusPrevious
			// 
			this.actRefactorFocusPrevious.ActionName = "Target Picker Focus Previous";
			this.actRefactorFocusPrevious.ButtonText = "Target Picker Focus Previous";
			this.actRefactorFocusPrevious.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.MenuNone;
			this.actRefactorFocusPrevious.Description = "Focuses previous element";
			this.actRefactorFocusPrevious.GroupName = "Target Picker Actions";
			this.actRefactorFocusPrevious.Image = ((System.Drawing.Bitmap)(resources.GetObject("actRefactorFocusPrevious.Image")));
			this.actRefactorFocusPrevious.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
			this.actRefactorFocusPrevious.UseFeatureUI = false;
			this.actRefactorFocusPrevious.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actRefactorFocusPrevious_Execute);
			// 
			// actRefactorTargetMoveUp
			// 
			this.actRefactorTargetMoveUp.ActionName = "Target Picker Move Up";
			this.actRefactorTargetMoveUp.ButtonText = "Target Picker Move Up";
			this.actRefactorTargetMoveUp.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.MenuNone;
			this.actRefactorTargetMoveUp.Description = "Moves Target Picker up";
			this.actRefactorTargetMoveUp.GroupName = "Target Picker Actions";
			this.actRefactorTargetMoveUp.Image = ((System.Drawing.Bitmap)(resources.GetObject("actRefactorTargetMoveUp.Image")));
			this.actRefactorTargetMoveUp.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
			// 
			// Parameter: StepSize
			// 
			parameter3.DefaultValue = 1;
			parameter3.Description = "The distance to move the target picker.";
			parameter3.Name = "StepSize";
			parameter3.Optional = true;
			this.actRefactorTargetMoveUp.Parameters.Add(parameter3);
			this.actRefactorTargetMoveUp.UseFeatureUI = false;
			this.actRefactorTargetMoveUp.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actRefactorTargetMoveUp_Execute);
			// 
			// actRefactorTargetMoveRight
			// 
			this.actRefactorTargetMoveRight.ActionName = "Target Picker Move Right";
			this.actRefactorTargetMoveRight.ButtonText = "Target Picker Move Right";
			this.actRefactorTargetMoveRight.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.MenuNone;
			this.actRefactorTargetMoveRight.Description = "Moves Target Picker right";
			this.actRefactorTargetMoveRight.GroupName = "Target Picker Actions";
			this.actRefactorTargetMoveRight.Image = ((System.Drawing.Bitmap)(resources.GetObject("actRefactorTargetMoveRight.Image")));
			this.actRefactorTargetMoveRight.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
			this.actRefactorTargetMoveRight.UseFeatureUI = false;
			this.actRefactorTargetMoveRight.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actRefactorTargetMoveRight_Execute);
			// 
			// actRefactorTargetCheck
			// 
			this.actRefactorTargetCheck.ActionName = "Target Picker Check";
			this.actRefactorTargetCheck.ButtonText = "Target Picker Check";
			this.actRefactorTargetCheck.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.MenuNone;
			this.actRefactorTargetCheck.Description = "Checks the target";
			this.actRefactorTargetCheck.GroupName = "Target Picker Actions";
			this.actRefactorTargetCheck.Image = ((System.Drawing.Bitmap)(resources.GetObject("actRefactorTargetCheck.Image")));
			this.actRefactorTargetCheck.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
			this.actRefactorTargetCheck.UseFeatureUI = false;
			this.actRefactorTargetCheck.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actRefactorTargetCheck_Execute);
			// 
			// actRefactorTargetAcceptAll
			// 
			this.actRefactorTargetAcceptAll.ActionName = "Target Picker Accept All";
			this.actRefactorTargetAcceptAll.ButtonText = "Target Picker Accept All";
			this.actRefactorTargetAcceptAll.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.MenuNone;
			this.actRefactorTargetAcceptAll.Description = "Replaces all remaining targets with recommended changes.";
			this.actRefactorTargetAcceptAll.GroupName = "Target Picker Actions";
			this.actRefactorTargetAcceptAll.Image = ((System.Drawing.Bitmap)(resources.GetObject("actRefactorTargetAcceptAll.Image")));
			this.actRefactorTargetAcceptAll.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
			this.actRefactorTargetAcceptAll.UseFeatureUI = false;
			this.actRefactorTargetAcceptAll.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actRefactorTargetAcceptAll_Execute);
			// 
			// ctxRefactorInstalled
			// 
			this.ctxRefactorInstalled.Description = "";
			this.ctxRefactorInstalled.ProviderName = "System\\RefactorInstalled";
			this.ctxRefactorInstalled.Register = true;
			this.ctxRefactorInstalled.ContextSatisfied += new ContextSatisfiedEventHandler(this.ctxRefactorInstalled_ContextSatisfied);
			// 
			// actRefactorTargetMovePageUp
			// 
			this.actRefactorTargetMovePageUp.ActionName = "Target Picker Move Page Up";
			this.actRefactorTargetMovePageUp.ButtonText = "Target Picker Move Page Up";
			this.actRefactorTargetMovePageUp.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.MenuNone;
			this.actRefactorTargetMovePageUp.Description = "Moves Target Picker on Page Up";
			this.actRefactorTargetMovePageUp.GroupName = "Target Picker Actions";
			this.actRefactorTargetMovePageUp.Image = ((System.Drawing.Bitmap)(resources.GetObject("actRefactorTargetMovePageUp.Image")));
			this.actRefactorTargetMovePageUp.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
			this.actRefactorTargetMovePageUp.UseFeatureUI = false;
			this.actRefactorTargetMovePageUp.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actRefactorTargetMovePageUp_Execute);
			// 
			// actRefactorTargetMovePageDown
			// 
			this.actRefactorTargetMovePageDown.ActionName = "Target Picker Move Page Down";
			this.actRefactorTargetMovePageDown.ButtonText = "Target Picker Move Page Down";
			this.actRefactorTargetMovePageDown.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.MenuNone;
			this.actRefactorTargetMovePageDown.Description = "Moves Target Picker on Page Down";
			this.actRefactorTargetMovePageDown.GroupName = "Target Picker Actions";
			this.actRefactorTargetMovePageDown.Image = ((System.Drawing.Bitmap)(resources.GetObject("actRefactorTargetMovePageDown.Image")));
			this.actRefactorTargetMovePageDown.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
			this.actRefactorTargetMovePageDown.UseFeatureUI = false;
			this.actRefactorTargetMovePageDown.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actRefactorTargetMovePageDown_Execute);
			// 
			// actRefactorTargetMoveHome
			// 
			this.actRefactorTargetMoveHome.ActionName = "Target Picker Move Home";
			this.actRefactorTargetMoveHome.ButtonText = "Target Picker Move Home";
			this.actRefactorTargetMoveHome.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.MenuNone;
			this.actRefactorTargetMoveHome.Description = "Moves Target Picker to the Top Position";
			this.actRefactorTargetMoveHome.GroupName = "Target Picker Actions";
			this.actRefactorTargetMoveHome.Image = ((System.Drawing.Bitmap)(resources.GetObject("actRefactorTargetMoveHome.Image")));
			this.actRefactorTargetMoveHome.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
			this.actRefactorTargetMoveHome.UseFeatureUI = false;
			this.actRefactorTargetMoveHome.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actRefactorTargetMoveHome_Execute);
			// 
			// actRefactorTargetMoveEnd
			// 
			this.actRefactorTargetMoveEnd.ActionName = "Target Picker Move End";
			this.actRefactorTargetMoveEnd.ButtonText = "Target Picker Move End";
			this.actRefactorTargetMoveEnd.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.MenuNone;
			this.actRefactorTargetMoveEnd.Description = "Moves Target Picker to the Bottom Position";
			this.actRefactorTargetMoveEnd.GroupName = "Target Picker Actions";
			this.actRefactorTargetMoveEnd.Image = ((System.Drawing.Bitmap)(resources.GetObject("actRefactorTargetMoveEnd.Image")));
			this.actRefactorTargetMoveEnd.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
			this.actRefactorTargetMoveEnd.UseFeatureUI = false;
			this.actRefactorTargetMoveEnd.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actRefactorTargetMoveEnd_Execute);
			// 
			// ctxPickerIsActive
			// 
			this.ctxPickerIsActive.Description = "Satisfied when Refactor UI is active.";
			this.ctxPickerIsActive.DisplayName = "System\\Refactor UI Is Active";
			this.ctxPickerIsActive.ProviderName = "System\\Picker Is Active";
			this.ctxPickerIsActive.Register = true;
			this.ctxPickerIsActive.ContextSatisfied += new ContextSatisfiedEventHandler(this.ctxPickerIsActive_ContextSatisfied);
			// 
			// actCodeMenuUp
			// 
			this.actCodeMenuUp.ActionName = "CodeMenuUp";
			this.actCodeMenuUp.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.MenuNone;
			this.actCodeMenuUp.Description = "Highlights the previous SolriNex/Refactor/Navigate menu item. This is similar to" +
    " pressing the Up arrow key.";
			this.actCodeMenuUp.GroupName = "Refactor/Code Menu Actions";
			this.actCodeMenuUp.Image = ((System.Drawing.Bitmap)(resources.GetObject("actCodeMenuUp.Image")));
			this.actCodeMenuUp.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
			this.actCodeMenuUp.UseFeatureUI = false;
			this.actCodeMenuUp.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actCodeMenuUp_Execute);
			// 
			// actCodeMenuDown
			// 
			this.actCodeMenuDown.ActionName = "CodeMenuDown";
			this.actCodeMenuDown.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.MenuNone;
			this.actCodeMenuDown.Description = "Highlights the next SolriNex/Refactor/Navigate menu item. This is similar to pre" +
    "ssing the Down arrow key.";
			this.actCodeMenuDown.GroupName = "Refactor/Code Menu Actions";
			this.actCodeMenuDown.Image = ((System.Drawing.Bitmap)(resources.GetObject("actCodeMenuDown.Image")));
			this.actCodeMenuDown.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
			this.actCodeMenuDown.UseFeatureUI = false;
			this.actCodeMenuDown.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actCodeMenuDown_Execute);
			// 
			// actCodeMenuRight
			// 
			this.actCodeMenuRight.ActionName = "CodeMenuRight";
			this.actCodeMenuRight.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.MenuNone;
			this.actCodeMenuRight.Description = "Highlights the first SolriNex/Refactor/Navigate sub menu item. This is similar " +
    "to pressing the Right arrow key.";
			this.actCodeMenuRight.GroupName = "Refactor/Code Menu Actions";
			this.actCodeMenuRight.Image = ((System.Drawing.Bitmap)(resources.GetObject("actCodeMenuRight.Image")));
			this.actCodeMenuRight.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
			this.actCodeMenuRight.UseFeatureUI = false;
			this.actCodeMenuRight.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actCodeMenuRight_Execute);
			// 
			// actCodeMenuLeft
			// 
			this.actCodeMenuLeft.ActionName = "CodeMenuLeft";
			this.actCodeMenuLeft.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.MenuNone;
			this.actCodeMenuLeft.Description = "Highlights the parent SolriNex/Refactor/Navigate menu item if a sub menu item i" +
    "s highlighted. This is similar to pressing the Left arrow key.";
			this.actCodeMenuLeft.GroupName = "Refactor/Code Menu Actions";
			this.actCodeMenuLeft.Image = ((System.Drawing.Bitmap)(resources.GetObject("actCodeMenuLeft.Image")));
			this.actCodeMenuLeft.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
			this.actCodeMenuLeft.UseFeatureUI = false;
			this.actCodeMenuLeft.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actCodeMenuLeft_Execute);
			// 
			// actCodeMenuCancel
			// 
			this.actCodeMenuCancel.ActionName = "CodeMenuCancel";
			this.actCodeMenuCancel.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.MenuNone;
			this.actCodeMenuCancel.Description = "Drops the SolriNex/Refactor/Navigate menu. This is similar to pressing the Esca" +
    "pe key when the menu is up.";
			this.actCodeMenuCancel.GroupName = "Refactor/Code Menu Actions";
			this.actCodeMenuCancel.Image = ((System.Drawing.Bitmap)(resources.GetObject("actCodeMenuCancel.Image")));
			this.actCodeMenuCancel.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
			this.actCodeMenuCancel.UseFeatureUI = false;
			this.actCodeMenuCancel.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actCodeMenuCancel_Execute);
			// 
			// actCodeMenuAccept
			// 
			this.actCodeMenuAccept.ActionName = "CodeMenuAccept";
			this.actCodeMenuAccept.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.MenuNone;
			this.actCodeMenuAccept.Description = "Accepts the highlighted item in the SolriNex/Refactor/Navigate menu. This is sim" +
    "ilar to pressing the Enter key when the menu is up.";
			this.actCodeMenuAccept.GroupName = "Refactor/Code Menu Actions";
			this.actCodeMenuAccept.Image = ((System.Drawing.Bitmap)(resources.GetObject("actCodeMenuAccept.Image")));
			this.actCodeMenuAccept.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
			this.actCodeMenuAccept.UseFeatureUI = false;
			this.actCodeMenuAccept.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actCodeMenuAccept_Execute);
			// 
			// actCodeMenuShowPopup
			// 
			this.actCodeMenuShowPopup.ActionName = "CodeMenuShowPopup";
			this.actCodeMenuShowPopup.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.MenuNone;
			this.actCodeMenuShowPopup.Description = "Displays a context-sensitive menu of available code-only providers.";
			this.actCodeMenuShowPopup.GroupName = "Refactor/Code Menu Actions";
			this.actCodeMenuShowPopup.Image = ((System.Drawing.Bitmap)(resources.GetObject("actCodeMenuShowPopup.Image")));
			this.actCodeMenuShowPopup.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
			this.actCodeMenuShowPopup.UseFeatureUI = false;
			this.actCodeMenuShowPopup.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actCodeMenuShowPopup_Execute);
			// 
			// SmartTagEnginePlugIn
			// 
			this.EditorMouseDown += new EditorMouseEventHandler(this.ehEditorMouseDown);
            this.TipWindowActivated += new DevExpress.SolriNex.Core.DefaultHandler(this.SmartTagEnginePlugIn_TipWindowActivated);
			this.BeginShutdown += new DefaultHandler(this.ehBeginShutDown);
			this.OptionsChanged += new OptionsChangedEventHandler(this.ehOptionsChanged);
			this.DocumentClosing += new DocumentEventHandler(this.ehDocumentClosing);
			this.DocumentLanguageChanged += new DocumentLanguageChangedHandler(this.ehDocumentLanguageChanged);
			this.EditorIdle += new EditorIdleEventHandler(this.ehEditorIdle);
			this.CaretMoved += new CaretMovedEventHandler(this.ehCaretMoved);
			this.DocumentDeactivated += new DocumentEventHandler(this.ehDocumentDeactivated);
			this.TextViewDeactivated += new TextViewHandler(this.ehTextViewDeactivated);
			this.EditorMouseUp += new EditorMouseEventHandler(this.ehEditorMouseUp);
			this.SelectionChanged += new SelectionChangedEventHandler(this.ehSelectionChanged);
			this.TextChanged += new TextChangedEventHandler(this.ehTextChanged);
			((System.ComponentModel.ISupportInitialize)(this.actRefactor)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactorShowPopup)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actHint)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactorAccept)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactorTargetMoveDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactorTargetMoveLeft)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactorCancel)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactorFocusNext)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactorFocusPrevious)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactorTargetMoveUp)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactorTargetMoveRight)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactorTargetCheck)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactorTargetAcceptAll)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ctxRefactorInstalled)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactorTargetMovePageUp)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactorTargetMovePageDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactorTargetMoveHome)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactorTargetMoveEnd)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ctxPickerIsActive)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actCodeMenuUp)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actCodeMenuDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actCodeMenuRight)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actCodeMenuLeft)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actCodeMenuCancel)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actCodeMenuAccept)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actCodeMenuShowPopup)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion
		/// <summary>
		/// Tells the manager that nothing is focused before dropping the reference; returns at once
		/// when there is no manager.
		/// </summary>
		private void DisposeHintManager() {
			if(_HintManager == null)
				return;
			_HintManager.ItemFocused(null);
			_HintManager = null;
		}
		/// <summary>
		/// Exceptions from the engine are logged and swallowed, because this runs from many event
		/// handlers that must not throw.
		/// </summary>
		private void HideSmartTag() {
			try {
				if(_Engine != null)
					_Engine.HideSmartTag();
			}
			catch(Exception ex) {
				Log.SendException("Exception has occured when trying to hide smart tag", ex);
			}
		}
		/// <summary>
		/// Draws on currently available providers, keeping only those marked ShowInContextMenu.
		/// </summary>
		private SmartTagProviderBase[] GetContextMenuProviders() {
			List<SmartTagProviderBase> providers = new List<SmartTagProviderBase>();
			foreach(SmartTagProviderBase provider in SolriNex.SmartTags.AvailableProviders)
				if(provider.ShowInContextMenu)
					providers.Add(provider);
			return providers.ToArray();
		}
		/// <summary>
		/// Unlike GetContextMenuProviders, this draws on every registered provider and filters by
		/// Enabled and ShowInContextMenu rather than by current availability.
		/// </summary>
		private SmartTagProviderBase[] GetAllContextMenuProviders() {
			List<SmartTagProviderBase> providers = new List<SmartTagProviderBase>();
			foreach(SmartTagProviderBase provider in SolriNex.SmartTags.Providers)
				if(provider.Enabled && provider.ShowInContextMenu)
					providers.Add(provider);
			return providers.ToArray();
		}
		/// <summary>
		/// Sets _IsAborted first so that a running availability pass stops; the menu is added only
		/// when AddToVsContextMenu is on.
		/// </summary>
		private void AddContextMenu() {
			_IsAborted = true;
			if(_Engine != null && Options.AddToVsContextMenu)
				_Engine.AddContextMenu(GetAllContextMenuProviders());
		}
		private void RemoveContextMenu() {
			if(_Engine != null)
				_Engine.RemoveContextMenu();
		}
		/// <summary>
		/// A menu counts as this plug-in's own if its name is exactly "ZenmeRix" or the engine
		/// recognises it as its context menu.
		/// </summary>
		private bool IsZenmeRixMenu(string name) {
			if(name == "ZenmeRix" || (_Engine != null && _Engine.IsContextMenu(name)))
				return true;
			return false;
		}
		/// <summary>
		/// Engine options are refreshed before the smart tag manager is updated.
		/// </summary>
		private void LoadOptions() {
			UpdateOptions();
			UpdateSmartTagManager();
		}
		private void UpdateSmartTagManager() {
			if(_Engine != null)
				_Engine.UpdateSmartTagManager();
		}
		private void UpdateOptions() {
			if(_Engine != null)
				_Engine.UpdateOptions();
		}
		/// <summary>
		/// Resets the view first, so a disposing or disposed view leaves null; IsValidTextView then
		/// fails and no smart tag is shown.
		/// </summary>
		private void CatchActiveView() {
			_ActiveView = null;
			TextView activeView = SolriNex.TextViews.Active;
			if(activeView != null && !activeView.IsDisposing && !activeView.IsDisposed)
				_ActiveView = activeView;
		}
		/// <summary>
		/// Does nothing while a tag is already visible; when the current state blocks showing, it
		/// hides any tag left over instead.
		/// </summary>
		private void InitiateSmartTag() {
			if(_Engine != null && _Engine.IsSmartTagVisible)
				return;
			if(!CanShowSmartTag) {
				HideSmartTag();
				return;
			}
			ShowSmartTag();
		}
		/// <summary>
		/// A null document, or any parse state other than Parsed or ParsedTransientDocument, counts
		/// as not ready.
		/// </summary>
		private bool CheckDocumentParseState(TextDocument document) {
			return document != null && (document.ParseState == DocumentParseState.Parsed ||
				document.ParseState == DocumentParseState.ParsedTransientDocument);
		}
		#region SmartTag Threaded
		/// <summary>
		/// Created on first access under _LockObject.
		/// </summary>
		private List<SmartTagProviderBase> SmartTagProviders {
			get {
				lock (_LockObject) {
					if (_SmartTagProviders == null)
						_SmartTagProviders = new List<SmartTagProviderBase>();
					return _SmartTagProviders;
				}
			}
		}
		private bool SmartTagThreadIsAlive() {
			return smartTagThread != null && smartTagThread.IsAlive;
		}
		/// <summary>
		/// Requires a parsed active document. If a pass is running, it only flags an abort; that
		/// pass then ends without clearing _CanCheckAvailability, so a later idle event starts a
		/// fresh pass.
		/// </summary>
		private void ShowSmartTag() {
			try {
				TextDocument document = SolriNex.Documents.ActiveTextDocument;
				if (!CheckDocumentParseState(document))
					return;
				if (_CheckingAvailability && SmartTagThreadIsAlive()) {
					_IsAborted = true;
					return;
				}
				// The context is refreshed and the old results cleared before the worker is woken,
				// so the new pass checks the current context.
				SolriNex.SmartTags.UpdateContext();
				SmartTagProviders.Clear();
				GetSmartTagProvidersAsync();
			}
			catch (Exception ex) {
				Log.SendException("Exception has occured when trying to show smart tag", ex);
			}
		}
		/// <summary>
		/// Creates the thread only when none exists, at lowest priority and as a background thread
		/// so it does not keep the process alive; each call signals _Run to request a pass.
		/// </summary>
		void GetSmartTagProvidersAsync() {
			if (smartTagThread == null) {
				smartTagThread = new Thread(new ThreadStart(GetSmartTagProvidersAsyncThread));
				smartTagThread.Name = "ZenmeRix SmartTag Thread";
				smartTagThread.Priority = ThreadPriority.Lowest;
				smartTagThread.IsBackground = true;
				smartTagThread.Start();
			}
			_Run.Set();
		}
		private delegate bool SyncAvailabilityCheck(SmartTagProviderBase provider);
		/// <summary>
		/// Runs IsAvailable and treats any exception as not available; it is called on the UI
		/// thread through SynchronizationManager.Invoke.
		/// </summary>
		private bool CheckProviderInvoke(SmartTagProviderBase provider) {
			try {
				return provider.IsAvailable();
			}
			catch {
				return false;
			}
		}
		/// <summary>
		/// Providers hidden from the popup menu count as unavailable. Async-capable providers run
		/// on the worker with a callback that reports _IsAborted, so they can stop early; the
		/// others are marshalled synchronously and their boxed result is unboxed.
		/// </summary>
		private bool ProviderIsAvailable(SmartTagProviderBase provider) {
			if (!provider.ShowInPopupMenu)
				return false;
			if(provider.SupportsAsyncMode) {
				return provider.IsAvailableAsync(new AsyncAvailabilityEventArgs(
					delegate() {
						return _IsAborted;
					}
				));
			}
			else {
				SyncAvailabilityCheck check = new SyncAvailabilityCheck(CheckProviderInvoke);
				return (bool)SynchronizationManager.Invoke((Delegate)check, provider);
			}
		}
		/// <summary>
		/// Each pass waits for _Run, resets it and tests providers in order, posting each available
		/// one to the UI thread. A ThreadAbortException ends the thread; any other exception is
		/// logged and the loop goes on. The finally also runs on continue, so the flags are reset
		/// whenever the providers array is null.
		/// </summary>
		void GetSmartTagProvidersAsyncThread() {
			while (true) {
				_Run.WaitOne();
				_Run.Reset();
				_CheckingAvailability = true;
				try {
					SmartTagProviderBase[] providers = SolriNex.SmartTags.Providers;
					if (providers == null)
						continue;
					foreach (SmartTagProviderBase provider in providers) {
						if (_IsAborted)
							break;
						try {
							// _IsAborted is read again after the check, which may be slow, so that
							// a result from a cancelled pass is not posted.
							if (ProviderIsAvailable(provider) && !_IsAborted)
								OnProviderAvailableAsync(provider);
						}
						catch (Exception ex) {
							// Returning here exits the thread method; the outer finally still runs
							// first.
							if(ex is ThreadAbortException)
								return;
							Log.SendExceptionSync(ex);
						}
					}
				}
				catch (Exception ex) {
					if(ex is ThreadAbortException)
						break;
					Log.SendExceptionSync(ex);
				}
				finally {
					// Only a pass that was not aborted clears _CanCheckAvailability, so an aborted
					// pass is retried on the next idle period. _IsAborted is cleared last, so the
					// next pass starts without a pending cancel.
					if (!_IsAborted)
						_CanCheckAvailability = false;
					_CheckingAvailability = false;
					_IsAborted = false;
				}
			}
		}
		private delegate void ProviderAvailableAsyncHandler(SmartTagProviderBase provider);
		/// <summary>
		/// BeginInvoke posts without waiting, so the worker goes on to the next provider while the
		/// UI thread handles this one.
		/// </summary>
		void OnProviderAvailableAsync(SmartTagProviderBase provider) {
			if (provider == null)
				return;
			ProviderAvailableAsyncHandler handler = new ProviderAvailableAsyncHandler(HandleAvailableProvider);
			SynchronizationManager.BeginInvoke(handler, provider);
		}
		/// <summary>
		/// Runs on the UI thread. Only the first provider of a pass shows the UI; later ones are
		/// just added. For example, if A and then B are available, A's arrival shows the tag and B
		/// only joins the list.
		/// </summary>
		void HandleAvailableProvider(SmartTagProviderBase provider) {
			if (provider == null)
				return;
			bool firstAvailableProvider = SmartTagProviders.Count == 0;
			SmartTagProviders.Add(provider);
			if (firstAvailableProvider)
				ShowSmartTagUI();
		}
		/// <summary>
		/// Passes GetSmartTagProviders to the engine as a callback instead of a fixed list.
		/// _CanCheckAvailability is cleared in finally, so it is cleared even when showing fails.
		/// </summary>
		private void ShowSmartTagUI() {
			try {
				GetSmartTagProvidersHandler handler = new GetSmartTagProvidersHandler(GetSmartTagProviders);
				_Engine.ShowSmartTag(handler);
			}
			catch (Exception ex) {
				Log.SendException("Exception has occured when trying to show smart tag", ex);
			}
			finally {
				_CanCheckAvailability = false;
			}
		}
		#endregion
		/// <summary>
		/// Requires ActiveTextDocument and its ActiveView to be non-null, since neither is checked
		/// here.
		/// </summary>
		private void SyncSelectionEvents() {
			TextDocument document = SolriNex.Documents.ActiveTextDocument;
			// Sync the selection events
			TextViewSelection selection = document.ActiveView.Selection;
			selection.Set(selection.Range);
		}
		private enum ProvidersType { All, Refactoring, Code, Navigate }
		/// <summary>
		/// Aborts any running smart tag pass, then brackets the lookup with the Before and After
		/// availability events; the finally makes the After event fire even if the lookup throws.
		/// All and any unlisted value use SolriNex.Content.
		/// </summary>
		private RefactoringProviderBase[] GetAvailableProviders(ProvidersType providersType) {
			_IsAborted = true;
			RefactoringProviderBase[] providers = null;
			EventNexus.OnBeforeCheckRefactoringAvailability();
			try {
				switch (providersType) {
					case ProvidersType.Code:
						providers = SolriNex.CodeMod.GetAvailableCodeProviders();
						break;
					case ProvidersType.Refactoring:
						providers = SolriNex.Refactoring.AvailableRefactorings;
						break;
					case ProvidersType.Navigate:
						providers = SolriNex.Navigation.AvailableProviders;
						break;
					case ProvidersType.All:
					default:
						providers = SolriNex.Content.AvailableProviders;
						break;
				}
			}
			finally {
				EventNexus.OnAfterCheckRefactoringAvailability();
			}
			return providers;
		}
		private RefactoringProviderBase[] GetAvailableProviders() {
			return GetAvailableProviders(ProvidersType.All);
		}
		/// <summary>
		/// Keeps available providers shown in the popup menu; for Code only the provider named
		/// STR_Code passes, and every other type keeps them all.
		/// </summary>
		private SmartTagProviderBase[] GetSmartTagProviders(ProvidersType providersType) {
			List<SmartTagProviderBase> providers = new List<SmartTagProviderBase>();
			foreach(SmartTagProviderBase provider in SolriNex.SmartTags.AvailableProviders)
				if(provider.ShowInPopupMenu) {
					bool canShow = false;
					switch(providersType) {
						case ProvidersType.Code:
							if(provider.ProviderName == STR_Code)
								canShow = true;
							break;
						default:
							canShow = true;
							break;
					}
					if(canShow)
						providers.Add(provider);
				}
			return providers.ToArray();
		}
		private SmartTagProviderBase[] GetSmartTagProviders() {
			return GetSmartTagProviders(ProvidersType.All);
		}
		/// <summary>
		/// Shows nothing when the engine returns Point.Empty. Otherwise the point is shifted down
		/// by one line height of the active view, and any open popup is hidden before the new one
		/// is shown.
		/// </summary>
		private void ShowRefactorPopup(ProvidersType providersType) {
			Point p = _Engine.GetPopupMenuPoint();
			if(p == Point.Empty)
				return;
			if(SolriNex.TextViews.Active != null)
				p.Offset(0, SolriNex.TextViews.Active.LineHeight);
			SmartTagProviderBase[] providers = GetSmartTagProviders(providersType);
			SolriNex.SmartTags.HidePopupMenu();
			SolriNex.SmartTags.ShowPopupMenu(p, providers);
		}
		private void ShowRefactorPopup() {
			ShowRefactorPopup(ProvidersType.All);
		}
		private void HideRefactorPopup() {
			SolriNex.SmartTags.HidePopupMenu();
		}
		private void Refactor(string name) {
			Refactor(name, _ShowPopupAlways);
		}
		private void Refactor(string name, bool showPopupAlways) {
			Refactor(name, showPopupAlways, ProvidersType.All);
		}
		/// <summary>
		/// Selection sync, tag hiding, reparse and context update run before the provider query, so
		/// availability reflects the current text. With a name, the match is executed with no popup
		/// or hint. With no name: zero providers gives the popup if smart tag providers qualify, or
		/// else a notification; more than one, or showPopupAlways, gives the popup. A single
		/// provider runs directly only when it has no submenu items and its behavior is AlwaysRun.
		/// EndUpdate is in finally.
		/// </summary>
		private void Refactor(string name, bool showPopupAlways, ProvidersType providersType) {
			SolriNex.Content.BeginUpdate();
			try {
				SyncSelectionEvents();
				HideSmartTag();
				SolriNex.Source.ParseIfTextChanged();
				SolriNex.SmartTags.UpdateContext();
				RefactoringProviderBase[] providers = GetAvailableProviders(providersType);
				if(name == null || name.Length == 0) {
					if(providers.Length == 0) {
						SmartTagProviderBase[] smartTagProviders = GetSmartTagProviders(providersType);
						if (smartTagProviders != null && smartTagProviders.Length > 0)
							ShowRefactorPopup(providersType);
						else
							_Engine.ShowNoProvidersNotification();
					}
					else if (providers.Length > 1 || showPopupAlways)
						ShowRefactorPopup(providersType);
					else {
						// The lone provider must be a ContentProvider, since the as-cast result is
						// used without a null check.
						ContentProvider resultsProvider = providers[0] as ContentProvider;
						if (resultsProvider.HasSubMenuItems)
							ShowRefactorPopup(providersType);
						else {
							ExclusiveAvailabilityBehavior providerBehavior = resultsProvider.GetExclusiveAvailabilityBehavior();
							if (providerBehavior == ExclusiveAvailabilityBehavior.AlwaysRun)
								ExecuteRefactoring(resultsProvider, true);
							else
								ShowRefactorPopup(providersType);
						}
					}
				}
				else {
					RefactoringProviderBase provider = FindRefactoringByName(providers, name);
					if (provider != null)
						ExecuteRefactoring(provider as ContentProvider);
				}
			}
			finally {
				SolriNex.Content.EndUpdate();
			}
		}
		/// <summary>
		/// Linear search that returns the first exact ProviderName match; a null array, or a null
		/// or empty name, gives null.
		/// </summary>
		private RefactoringProviderBase FindRefactoringByName(RefactoringProviderBase[] refactorings, string name) {
			if(refactorings == null || name == null || name.Length == 0)
				return null;
			for(int i = 0; i < refactorings.Length; i++)
				if(refactorings[i].ProviderName == name)
					return refactorings[i];
			return null;
		}
		private void ExecuteRefactoring(ContentProvider provider) {
			ExecuteRefactoring(provider, false);
		}
		/// <summary>
		/// Provider exceptions are logged, and the hint or usage step still runs afterwards; the
		/// hint path may itself log usage instead of showing a hint.
		/// </summary>
		private void ExecuteRefactoring(ContentProvider provider, bool showActionHint) {
			if (provider != null) {
				try {
					provider.Execute();
				}
				catch (Exception ex) {
					Log.SendException(ex);
				}
			}
			if (showActionHint)
				ShowRefactoringActionHint(provider);
			else
				LogUsage(provider);
		}
		/// <summary>
		/// Falls back from ActionHintText to DisplayName to ProviderName; for example, an empty
		/// ActionHintText with DisplayName "Rename" yields "Rename".
		/// </summary>
		public string GetHintText(ContentProvider provider) {
			string hintText = provider.ActionHintText;
			if (hintText == null || hintText.Length == 0)
				hintText = provider.DisplayName;
			if (hintText == null || hintText.Length == 0)
				hintText = provider.ProviderName;
			return hintText;
		}
		/// <summary>
		/// Red is used when there is no linked smart tag provider or it has no item colors;
		/// otherwise the menu's selected background color is used.
		/// </summary>
		public Color GetHintColor(ContentProvider provider) {
			SmartTagProviderBase smartTagProvider = provider.SmartTagProvider;
			if (smartTagProvider == null)
				return Color.Red;
			SmartTagPopupMenuColors itemColors = smartTagProvider.GetItemColors();
			if (itemColors == null)
				return Color.Red;
			return itemColors.SelectedBackgroundColor;
		}
		/// <summary>
		/// When hints are suppressed, the suppression is used up for this one execution and only
		/// usage is logged. Providers whose names end in " (VS)" get neither a hint nor a usage
		/// log.
		/// </summary>
		private void ShowRefactoringActionHint(ContentProvider provider) {
			if(SolriNex.Refactoring.SuppressActionHints) {
				SolriNex.Refactoring.SuppressActionHints = false;
				LogUsage(provider);
				return;
			}
			string providerName = provider.ProviderName;
			if (!string.IsNullOrEmpty(providerName) && providerName.EndsWith(" (VS)"))
				return;
			actHint.Text = GetHintText(provider);
			actHint.Color = GetHintColor(provider);
			actHint.PointToCaret();
		}
		/// <summary>
		/// Reports the feature with the same text and color that a hint would show, using actHint's
		/// Feature and OptionsPath.
		/// </summary>
		public void LogUsage(ContentProvider provider) {
			EventNexus.OnFeatureInvoked(new FeatureInvokedEventArgs(actHint.Feature, GetHintText(provider), GetHintColor(provider), actHint.OptionsPath));
		}
		#region Checks
		private bool IsIntellActive {
			get { return IsIntellassistActive || IsIntellisenseActive; }
		}
		private bool IsIntellassistActive {
			get { return SolriNex.Intellassist.Active; }
		}
		private bool IsIntellisenseActive {
			get { return SolriNex.Windows.IsIntellisenseActive; }
		}
		/// <summary>
		/// 1500 ms is used when Options is null.
		/// </summary>
		private int SmartTagWaitTime {
			get {
				if (Options == null)
					return 1500;
				return Options.SmartTagWaitTime;
			}
		}
		private bool SmartTagsEnabled {
			get { return Options.EnableSmartTags; }
		}
		private bool SmartTagsEnabledWhileDebugging {
			get { return Options.EnableSmartTagsWhileDebugging; }
		}
		/// <summary>
		/// Any one of these blocks the tag: an invalid view, an unfocused editor, linked
		/// identifiers, an active refactoring, IntelliSense or Intellassist, a template expansion,
		/// a snippet field, a held mouse button, an open IDE menu or the engine's own popup.
		/// </summary>
		private bool CanShowSmartTag {
			get {
				if (!IsValidTextView)
					return false;
				if(!EditorIsActive || IsInLinkedIdentifier || RefactoringIsActive)
					return false;
				if(IsIntellActive)
					return false;
				if(SolriNex.TextExpansions.IsExpanding)
					return false;
				if(SolriNex.Caret.InCodeSnippetField())
					return false;
				if(Control.MouseButtons != MouseButtons.None)
					return false;
				if(SolriNex.IDE.IsMenuActive)
					return false;
				if(_Engine != null && _Engine.IsPopupMenuActive)
					return false;
				return true;
			}
		}
		private bool IsInLinkedIdentifier {
			get { return SolriNex.LinkedIdentifiers.Active; }
		}
		private bool EditorIsActive {
			get { return SolriNex.Editor.HasFocus; }
		}
		private bool IsValidTextView {
			get {
				if (ActiveView == null || ActiveView.IsDisposed || ActiveView.IsDisposing)
					return false;
				return true;
			}
		}
		#endregion
		private TextView ActiveView {
			get { return _ActiveView; }
		}
		/// <summary>
		/// Falls back to SmartTagOptions.Default until the engine exists.
		/// </summary>
		private SmartTagOptions Options {
			get {
				if (_Engine != null)
					return _Engine.Options;
				return SmartTagOptions.Default;
			}
		}
		#region Event Handlers
		void ehAfterTemplateExpand(AfterTemplateExpandEventArgs ea) {
			_CanCheckAvailability = true;
		}
		/// <summary>
		/// Blocks checks and aborts any pass during a template expansion; ehAfterTemplateExpand
		/// enables checks again.
		/// </summary>
		void ehBeforeTemplateExpand(BeforeTemplateExpandEventArgs ea) {
			_CanCheckAvailability = false;
			_IsAborted = true;
			HideSmartTag();
		}
		/// <summary>
		/// Only ZenmeRix menus, or menus the engine recognises by name, get a hint manager. The focus
		/// handler is subscribed here and removed in ehMenuHidden. A previous manager is dropped
		/// first.
		/// </summary>
		private void ehMenuShown(IAccessible @object) {
			string objectName;
			int result = @object.accName(null, out objectName);
			if (!HRESULT.Succeeded(result))
				return;
			if (!IsZenmeRixMenu(objectName))
				return;
			DisposeHintManager();
			_HintManager = new VSHintManager(@object);
			EventNexus.MenuItemFocused += new AccessibleChildEventHandler(ehMenuItemFocused);
		}
		/// <summary>
		/// Mirrors ehMenuShown: unsubscribes the focus handler and drops the manager; menus of
		/// other owners, or a failed name lookup, are ignored.
		/// </summary>
		private void ehMenuHidden(IAccessible @object) {
			string objectName;
			int result = @object.accName(null, out objectName);
			if (!HRESULT.Succeeded(result))
				return;
			if (!IsZenmeRixMenu(objectName))
				return;
			EventNexus.MenuItemFocused -= new AccessibleChildEventHandler(ehMenuItemFocused);
			DisposeHintManager();
		}
		private void ehMenuItemFocused(IAccessible parent, IAccessible child) {
			if(_HintManager == null)
				return;
			_HintManager.ItemFocused(child);
		}
		/// <summary>
		/// Hides the tag when there is no active view or a selection exists, and records whether
		/// the click was a right-click for ehEditorMouseUp.
		/// </summary>
		private void ehEditorMouseDown(EditorMouseEventArgs ea) {
			TextView textView = SolriNex.TextViews.Active;
			if(textView == null || textView.Selection.Exists)
				HideSmartTag();
			_RightMouseButton = ea.Button == MouseButtons.Right;
		}
		/// <summary>
		/// After a right-click the context menu is rebuilt: it is removed, then added again unless
		/// a refactoring is active.
		/// </summary>
		private void ehEditorMouseUp(EditorMouseEventArgs ea) {
			if(!_RightMouseButton)
				return;
			_RightMouseButton = false;
			RemoveContextMenu();
			if(!RefactoringIsActive)
				AddContextMenu();
		}
		/// <summary>
		/// Any caret move hides the tag and the popup and allows a new availability check at the
		/// next idle period.
		/// </summary>
		private void ehCaretMoved(CaretMovedEventArgs ea) {
			_CanCheckAvailability = true;
			HideSmartTag();
			HideRefactorPopup();
		}
		private void ehDocumentLanguageChanged(DocumentLanguageChangedEventArgs ea) {
			UpdateSmartTagManager();
		}
		private void ehBeginShutDown() {
			HideSmartTag();
		}
		private void ehOptionsChanged(OptionsChangedEventArgs ea) {
			LoadOptions();
		}
		private void ehSelectionChanged(SelectionChangedEventArgs ea) {
			_CanCheckAvailability = true;
			HideSmartTag();
		}
		private void ehTextChanged(TextChangedEventArgs ea) {
			HideSmartTag();
		}
		private void ehTextViewDeactivated(TextViewEventArgs ea) {
			HideSmartTag();
		}
        /// <summary>
        /// Hides the tag when a tip window opens while IntelliSense or Intellassist is active.
        /// </summary>
        void SmartTagEnginePlugIn_TipWindowActivated() {
            if (IsIntellActive)
                HideSmartTag();
        }
        /// <summary>
        /// Checks run in order: smart tags enabled, the debugging rule, a parser present, a pending
        /// check. Then the idle time must exceed the delay strictly; for example, a 1500 ms wait
        /// inside a namespace reference gives 3500 ms, so an idle of 3600 ms shows the tag and 3500
        /// ms does not.
        /// </summary>
        private void ehEditorIdle(EditorIdleEventArgs ea) {
			if (!SmartTagsEnabled)
				return;
			if (_Debugging && !SmartTagsEnabledWhileDebugging)
				return;
			if (SolriNex.Language.ActiveParser == null)
				return;
			if (!_CanCheckAvailability)
				return;
			int delayTime = GetSmartTagDelayTime();
			if(ea.MillisecondsIdle > delayTime) {
				CatchActiveView();
				InitiateSmartTag();
			}
		}
		private int GetSmartTagDelayTime() {
			return SmartTagWaitTime + GetAdditionalDelayTime();
		}
		/// <summary>
		/// Climbs through Expression parents to the first non-expression ancestor; when that, or
		/// the active element itself, is a NamespaceReference, 2000 ms is added, and otherwise 0.
		/// </summary>
		private int GetAdditionalDelayTime() {
			LanguageElement element = SolriNex.Source.Active;
			if (element == null)
				return 0;
			NamespaceReference namespaceRef = element as NamespaceReference;
			if (namespaceRef == null) {
				while (element != null && element is Expression)
					element = element.Parent;
				namespaceRef = element as NamespaceReference;
			}
			if (namespaceRef == null)
				return 0;
			return INT_DefaultNamespaceReferenceSmartTagDelay;
		}
		/// <summary>
		/// Aborts any pass and forgets the captured view when it belongs to the closing document,
		/// so later checks see no valid view.
		/// </summary>
		private void ehDocumentClosing(DocumentEventArgs ea) {
			_IsAborted = true;
			if (!IsValidTextView)
				return;
			if (ActiveView.TextDocument == ea.Document)
				_ActiveView = null;
		}
		private void ehDocumentDeactivated(DocumentEventArgs ea) {
			_IsAborted = true;
		}
		private void ehDebuggerEnterRunMode(DebuggerEnterModeEventArgs ea) {
			_Debugging = true;
		}
		private void ehDebuggerEnterDesignMode(DebuggerEnterModeEventArgs ea) {
			_Debugging = false;
		}
		/// <summary>
		/// Reacts only to the Apps key or to F10 with Shift held, the keyboard routes to a context
		/// menu, and rebuilds the context menu the same way as a right-click.
		/// </summary>
		private void ehKeyUp(KeyUpEventArgs ea) {
			if(ea.KeyCode != (int)System.Windows.Forms.Keys.Apps && (ea.KeyCode != (int)System.Windows.Forms.Keys.F10 || !ea.ShiftKeyDown))
				return;
			RemoveContextMenu();
			if(!RefactoringIsActive)
				AddContextMenu();
		}
		private void ehDocumentActivated(DocumentEventArgs ea) {
			_CanCheckAvailability = true;
		}
		private void ehVisualStudioActivated() {
			_CanCheckAvailability = true;
		}
		/// <summary>
		/// The first key press after actRefactor_Execute only clears the flag; any other key press
		/// closes the engine notification.
		/// </summary>
		private void egKeyPressed(KeyPressedEventArgs ea) {
			if(_RefactorActionExecuted)
				_RefactorActionExecuted = false;
			else
				_Engine.CloseNotification();
		}
		/// <summary>
		/// Disables checks and aborts any pass while a build runs; ehSolutionBuildDone enables them
		/// again.
		/// </summary>
		private void ehSolutionBuildStarting(SolutionBuildStartingEventArgs ea) {
			_CanCheckAvailability = false;
			_IsAborted = true;
			HideSmartTag();
		}
		private void ehSolutionBuildDone(SolutionBuildDoneEventArgs ea) {
			_CanCheckAvailability = true;
		}
		private void ehZenmeRixUnloading(ZenmeRixUnloadingEventArgs ea) {
			_Engine.RemoveContextMenu();
		}
		#endregion
		private bool CanRefactor() {
			if(RefactoringIsActive)
				return false;
			if(IsIntellActive)
				return false;
			return true;
		}
		/// <summary>
		/// The option is inverted into showPopupAlways: when ExecuteWhenSingleRefactoring is off,
		/// even a single provider shows the popup.
		/// </summary>
		private void actRefactor_Execute(ExecuteEventArgs ea) {
			if(!CanRefactor())
				return;
			_RefactorActionExecuted = true;
			string refactorName = ea.Action.Parameters.GetString(STR_Provider);
			Refactor(refactorName, !Options.ExecuteWhenSingleRefactoring);
		}
		/// <summary>
		/// An empty name together with showPopupAlways set always leads to the popup or the
		/// no-providers notification and never runs a provider directly.
		/// </summary>
		private void ShowRefactorMenu() {
			Refactor(string.Empty, true);
		}
		private void actRefactorShowPopup_Execute(ExecuteEventArgs ea) {
			ShowRefactorMenu();
		}
		private bool RefactoringIsActive {
			get { return SolriNex.Refactoring.IsActive; }
		}
		/// <summary>
		/// Also requires a non-null PopupMenu, so the code menu actions can call it without further
		/// checks.
		/// </summary>
		private bool PopupMenuIsActive {
			get { return _Engine != null && _Engine.IsPopupMenuActive && _Engine.PopupMenu != null; }
		}
		private SmartTagPopupMenu PopupMenu {
			get { return _Engine.PopupMenu; }
		}
		public bool CanCheckAvailability {
			get { return _CanCheckAvailability; }
			set { _CanCheckAvailability = value; }
		}

		private void actRefactorAccept_Execute(ExecuteEventArgs ea) {
			if(SolriNex.Refactoring.PickerIsActive)
				SolriNex.Refactoring.ActivePicker.Accept();
		}
		private void actRefactorCancel_Execute(ExecuteEventArgs ea) {
			if(SolriNex.Refactoring.PickerIsActive)
				SolriNex.Refactoring.ActivePicker.Cancel();
		}
		private void actRefactorTargetAcceptAll_Execute(ExecuteEventArgs ea) {
			if(SolriNex.Refactoring.PickerIsActive)
				SolriNex.Refactoring.ActivePicker.AcceptAll();
		}
		/// <summary>
		/// StepSize defaults to 1. Zero or less does nothing, 1 uses the single-step overload, and
		/// larger values pass the count; for example, 3 calls MoveDown(3).
		/// </summary>
		private void actRefactorTargetMoveDown_Execute(ExecuteEventArgs ea) {
			if(SolriNex.Refactoring.PickerIsActive) {
				int offset = ea.Action.Parameters["StepSize"].ValueAsInt;
				if (offset <= 0)
					return;
				if(offset > 1)
					SolriNex.Refactoring.ActivePicker.MoveDown(offset);
				else
					SolriNex.Refactoring.ActivePicker.MoveDown();
			}
		}
		/// <summary>
		/// Same StepSize rule as MoveDown.
		/// </summary>
		private void actRefactorTargetMoveUp_Execute(ExecuteEventArgs ea) {
			if(SolriNex.Refactoring.PickerIsActive) {
				int offset = ea.Action.Parameters["StepSize"].ValueAsInt;
				if (offset <= 0)
					return;
				if(offset > 1)
					SolriNex.Refactoring.ActivePicker.MoveUp(offset);
				else
					SolriNex.Refactoring.ActivePicker.MoveUp();
			}
		}
		private void actRefactorTargetMovePageUp_Execute(ExecuteEventArgs ea) {
			if(SolriNex.Refactoring.PickerIsActive) {
				SolriNex.Refactoring.ActivePicker.MovePageUp();
			}
		}
		private void actRefactorTargetMovePageDown_Execute(ExecuteEventArgs ea) {
			if(SolriNex.Refactoring.PickerIsActive) {
				SolriNex.Refactoring.ActivePicker.MovePageDown();
			}
		}
		private void actRefactorTargetMoveHome_Execute(ExecuteEventArgs ea) {
			if(SolriNex.Refactoring.PickerIsActive) {
				SolriNex.Refactoring.ActivePicker.MoveHome();
			}
		}
		private void actRefactorTargetMoveEnd_Execute(ExecuteEventArgs ea) {
			if(SolriNex.Refactoring.PickerIsActive) {
				SolriNex.Refactoring.ActivePicker.MoveEnd();
			}
		}
		private void actRefactorTargetMoveLeft_Execute(ExecuteEventArgs ea) {
			if(SolriNex.Refactoring.PickerIsActive)
				SolriNex.Refactoring.ActivePicker.MoveLeft();
		}
		private void actRefactorTargetMoveRight_Execute(ExecuteEventArgs ea) {
			if(SolriNex.Refactoring.PickerIsActive)
				SolriNex.Refactoring.ActivePicker.MoveRight();
		}
		private void actRefactorTargetCheck_Execute(ExecuteEventArgs ea) {
			if(SolriNex.Refactoring.PickerIsActive)
				SolriNex.Refactoring.ActivePicker.Check();
		}
		private void actRefactorFocusNext_Execute(ExecuteEventArgs ea) {
			if(SolriNex.Refactoring.PickerIsActive)
				SolriNex.Refactoring.ActivePicker.FocusNext();
		}
		private void actRefactorFocusPrevious_Execute(ExecuteEventArgs ea) {
			if(SolriNex.Refactoring.PickerIsActive)
				SolriNex.Refactoring.ActivePicker.FocusPrevious();
		}
		/// <summary>
		/// Satisfied when any of the four Refactor product variants is loaded.
		/// </summary>
		private void ctxRefactorInstalled_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = ProductManager.IsProductLoaded(ProductIds.Refactor) ||
				ProductManager.IsProductLoaded(ProductIds.RefactorForAsp) ||
				ProductManager.IsProductLoaded(ProductIds.RefactorForCPP) ||
				ProductManager.IsProductLoaded(ProductIds.RefactorForVB);
		}
		/// <summary>
		/// Shared by actRefactor and actRefactorShowPopup; both are available only for languages
		/// the loaded products support.
		/// </summary>
		private void actRefactorShowPopup_CheckAvailability(CheckActionAvailabilityEventArgs ea) {
			ea.Available = ProductManager.SupportsLanguage(SolriNex.Language.Active);
		}
		private void ctxPickerIsActive_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = SolriNex.Refactoring.PickerIsActive;
		}
		private void actCodeMenuUp_Execute(ExecuteEventArgs ea) {
			if(PopupMenuIsActive)
				PopupMenu.MoveLinkUp();
		}
		private void actCodeMenuDown_Execute(ExecuteEventArgs ea) {
			if(PopupMenuIsActive)
				PopupMenu.MoveLinkDown();
		}
		/// <summary>
		/// Left closes the open submenu and returns to its parent item.
		/// </summary>
		private void actCodeMenuLeft_Execute(ExecuteEventArgs ea) {
			if(PopupMenuIsActive)
				PopupMenu.LinkCloseMenu();
		}
		private void actCodeMenuRight_Execute(ExecuteEventArgs ea) {
			if(PopupMenuIsActive)
				PopupMenu.LinkOpenMenu();
		}
		private void actCodeMenuCancel_Execute(ExecuteEventArgs ea) {
			if(PopupMenuIsActive)
				PopupMenu.CancelLink();
		}
		private void actCodeMenuAccept_Execute(ExecuteEventArgs ea) {
			if(PopupMenuIsActive)
				PopupMenu.AcceptLink();
		}
		/// <summary>
		/// Limits Refactor to code providers; since _ShowPopupAlways is false, a single AlwaysRun
		/// code provider without submenu items runs directly.
		/// </summary>
		private void actCodeMenuShowPopup_Execute(ExecuteEventArgs ea) {
			Refactor(string.Empty, _ShowPopupAlways, ProvidersType.Code);
		}
	}
}
