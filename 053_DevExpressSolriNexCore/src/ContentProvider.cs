using System;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.Refactor.Core;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Diagnostics.Core;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// <para>A class that extends the SolriNex.Refactoring framework with Smart Tag functionality.</para>
	/// </summary>
	public abstract class ContentProvider : RefactoringProviderBase, ISmartTagItem, IComparable
	{
		private const string STR_Beta = " (beta)";

		#region Internal Enums
		private enum TriggerResult
		{
			Success = 0,
			Failure = 1
		}
		#endregion

		public ContentProvider()
		{
			InitUIStrings();
		}

		#region Internal Variables

		private static TimeSpan _ContentTimeTolerance = TimeSpan.FromSeconds(0.1);

		private bool _NeedsSelection;

		private string _CodeIssueMessage;

		private bool _AutoUndo;

		private PickerBase _Picker;

		private bool _CheckingAvailability;

		private bool _UseOldUIProperties;

		private bool _Executing;
		private bool _Asynchronous;

		private ICompoundAction _UndoUnit;

		private string _ActionHintText = string.Empty;

		private bool _AutoActivate = true;

		private ArrayList _SubMenuItems = new ArrayList();

		private SubMenuItem _SelectedSubMenuItem;

		private UIStrings _UIStrings;

		private string _OriginalHintText;

		private TransparentBitmap _Image = new TransparentBitmap();

		private bool _EarlyExperience;
		private List<string> _SolvedIssues;
		private SmartTagProviderBase _SmartTagProvider;
		private SmartTagContext _CustomContext;

		private List<PreviewItem> _PreviewItems;
		private List<ICodePreviewWindow> _PreviewWindows;
		private bool _HandlingEditorForegroundPaint;
		private RefactoringAvailability? _CheckedAvailability;

		#endregion

		#region SupressSelection Helpers
		private bool IsCustomContext(SmartTagContext context)
		{
			return (context != null) && (context != SolriNex.SmartTags.Context);
		}
		/// <summary>
		/// Selection detection is suppressed only for a caller-supplied context, and only when this
		/// provider does not need a selection. RestoreSelectionIfNeeded applies the same test so
		/// that the two calls stay paired.
		/// </summary>
		private void SupressSelectionIfNeeded(SmartTagContext context)
		{
			if (!IsCustomContext(context) || _NeedsSelection)
				return;

			context.SupressSelectionDetecting = true;
		}

		private void RestoreSelectionIfNeeded(SmartTagContext context)
		{
			if (!IsCustomContext(context) || _NeedsSelection)
				return;

			context.SupressSelectionDetecting = false;
		}
		#endregion

		#region Construction Helpers
		private void InitUIStrings()
		{
			// The initial captions come from DisplayName and Description. GetAvailabilityCore
			// replaces them after each successful check.
			_UIStrings = new UIStrings(DisplayName, DisplayName, Description);
		}
		
		/// <summary>
		/// Every sub menu item that implements ISmartTagItem gets the same smart tag provider as
		/// this item. A null list is ignored.
		/// </summary>
		private void SetSmartTagProvider(ArrayList subMenuItems)
		{
			if (subMenuItems == null)
				return;
			
			int nCount = subMenuItems.Count;
			for(int i = 0; i < nCount; i++)
			{
				ISmartTagItem item = subMenuItems[i] as ISmartTagItem;

				if(item != null)
					item.Provider = _SmartTagProvider;
			}
		}
		#endregion

		#region Event triggers

		#region Trigger CheckAvailability Event
		/// <summary>Occurs when the availability of this provider in the current context is being tested. Handle this event to indicate what conditions this provider is available or recommended under.</summary>
		[Category("Content"), Description("Occurs when the availability of this provider in the current context is being tested. Handle this event to indicate what conditions this provider is available or recommended under.")]
		public event CheckAvailabilityEventHandler CheckAvailability;

		private TriggerResult OnCheckAvailability(CheckContentAvailabilityEventArgs ea)
		{
			// With no handler attached, the result is Success. The default availability on the
			// args is then used unchanged.
			if (this.CheckAvailability == null)
				return TriggerResult.Success;

			// Handler exceptions are logged and turned into Failure, so one faulty add-in does not
			// break the smart tag menu.
			try { this.CheckAvailability(this, ea); return TriggerResult.Success; }
			catch (Exception ex) { LogEventTriggerException("CheckAvailability", ex); return TriggerResult.Failure; }
		}
		#endregion

		#region Trigger LanguageSupported Event
		/// <summary>Handle this optional event if you want to restrict your provider to one or more programming languages. If you do not handle this event, your provider will be available in all programming languages.</summary>
		[Category("Content"), Description("Handle this optional event if you want to restrict your provider to one or more programming languages. If you do not handle this event, your provider will be available in all programming languages.")]
		public event LanguageSupportedEventHandler LanguageSupported;
		#endregion

		#region Trigger VisualStudioSupported Event
		/// <summary>Handle this optional event if you want to restrict your provider to one or more Visual Studio versions. If you do not handle this event, your provider will be available in any Visual Studio version.</summary>
		[Category("Content"), Description("Handle this optional event if you want to restrict your provider to one or more Visual Studio versions. If you do not handle this event, your provider will be available in any Visual Studio version.")]
		public event VisualStudioSupportedEventHandler VisualStudioSupported;
		#endregion

		#region Trigger SetUp Event
		/// <summary>Occurs immediately before the Apply event is fired. Handle this optional event to perform any necessary setup before the provider is applied.</summary>
		[Category("Content"), Description("Occurs immediately before the Apply event is fired. Handle this optional event to perform any necessary setup before the provider is applied.")]
		public event SetUpRefactoringEventHandler SetUp;

		private TriggerResult OnSetUp(SetUpContentEventArgs ea)
		{
			if (this.SetUp == null)
				return TriggerResult.Success;

			try { this.SetUp(this, ea); return TriggerResult.Success; }
			catch (Exception ex) { LogEventTriggerException("SetUp", ex); return TriggerResult.Failure; }
		}
		#endregion

		#region Trigger TearDown Event
		/// <summary>Occurs immediately after the Apply event is fired. Handle this optional event to perform any necessary clean up after the provider is applied.</summary>
		[Description("Occurs immediately after the Apply event is fired. Handle this optional event to perform any necessary clean up after the provider is applied."), Category("Content")]
		public event TearDownRefactoringEventHandler TearDown;

		private TriggerResult OnTearDown(TearDownContentEventArgs ea)
		{
			if (this.TearDown == null)
				return TriggerResult.Success;

			try { this.TearDown(this, ea); return TriggerResult.Success; }
			catch (Exception ex) { LogEventTriggerException("TearDown", ex); return TriggerResult.Failure; }
		}
		#endregion

		#region Trigger Apply Event
		/// <summary>Occurs when the provider needs to be applied. Handle this event to apply this provider to the currently existing code in the active TextDocument. NOTE: This event will never fire if the provider is not available so code that checks for provider availability is not necessary in a handler for this event.</summary>
		[Description("Occurs when the provider needs to be applied. Handle this event to apply this provider to the currently existing code in the active TextDocument. NOTE: This event will never fire if the provider is not available so code that checks for provider availability is not necessary in a handler for this event."), Category("Content")]
		public event ApplyRefactoringEventHandler Apply;

		private TriggerResult OnApply(ApplyContentEventArgs ea)
		{
			if (this.Apply == null)
				return TriggerResult.Success;

			try
			{
				// The usage query is recorded only when an Apply handler exists, and it is
				// recorded before the handler runs, so it counts even if the handler throws.
				SolriNex.Feature.IncreaseQuery(this);
				this.Apply(this, ea);
				return TriggerResult.Success;
			}
			catch (Exception ex) { LogEventTriggerException("Apply", ex); return TriggerResult.Failure; }
		}
		#endregion

		#region Trigger Cancelled Event
		/// <summary>Occurs when this provider should be canceled. Implement code that will cancel this provider inside a handler for this event.</summary>
		[Description("Occurs when this provider should be canceled. Implement code that will cancel this provider inside a handler for this event."), Category("Content")]
		public event RefactoringCancelledEventHandler Cancelled;

		private TriggerResult OnCancelled(ContentCancelledEventArgs ea)
		{
			if (this.Cancelled == null)
				return TriggerResult.Success;

			try { this.Cancelled(this, ea); return TriggerResult.Success; }
			catch (Exception ex) { LogEventTriggerException("Cancelled", ex); return TriggerResult.Failure; }
		}
		#endregion

		#region Trigger Preview Events
		/// <summary>Occurs when the user highlights this provider inside the Refactor menu. Handle this optional event to display any additional visual information that can preview the impact of this provider. If you handle this event, you should clean up your preview in a HidePreview event handler.</summary>
		[Description("Occurs when the user highlights this provider inside the Refactor menu. Handle this optional event to display any additional visual information that can preview the impact of this provider. If you handle this event, you should clean up your preview in a HidePreview event handler."), Category("Previews")]
		public event PrepareRefactoringPreviewEventHandler PreparePreview;

		private TriggerResult OnPreparePreview(PrepareContentPreviewEventArgs ea)
		{
			if (this.PreparePreview == null)
				return TriggerResult.Success;

			try
			{
				this.PreparePreview(this, ea);
				// Hint values from PreparePreview override the current UI strings only when they
				// are non-empty. Empty values keep the captions set during the availability check.
				if(!SolriNex.StrUtil.IsNullOrEmpty(ea.HintCaption))
					UIStrings.SetHintCaption(ea.HintCaption);
				if(!SolriNex.StrUtil.IsNullOrEmpty(ea.HintText))
					UIStrings.SetHintText(ea.HintText);
				
				return TriggerResult.Success;
			}
			catch (Exception ex) { LogEventTriggerException("PreparePreview", ex); return TriggerResult.Failure; }
		}
		#endregion

		#region Trigger HidePreview Event
		/// <summary>Occurs when a menu item inside the Refactor menu is no longer highlighted. This can happen when the user selects a different provider, when the user executes the selected provider, or when the Refactor menu closes. If you display visual information in the ShowPreview event, you should also handle this event to clean up the preview.</summary>
		[Category("Previews"), Description("Occurs when a menu item inside the Refactor menu is no longer highlighted. This can happen when the user selects a different provider, when the user executes the selected provider, or when the Refactor menu closes. If you display visual information in the ShowPreview event, you should also handle this event to clean up the preview.")]
		public event HideRefactoringPreviewEventHandler HidePreview;

		private TriggerResult OnHidePreview(HideContentPreviewEventArgs ea)
		{
			if (this.HidePreview == null)
				return TriggerResult.Success;

			try { this.HidePreview(this, ea); return TriggerResult.Success; }
			catch (Exception ex) { LogEventTriggerException("HidePreview", ex); return TriggerResult.Failure; }
		}
		#endregion

		#region Trigger GetAvailabilityContextString Event
		/// <summary>Occurs before the smart tag manager determines command order based on historic usage. If your provider has distinct states that you would like separate entries for, handle this event and assign a unique string to  the Context property of the event args that represents the distinct state. For example, the Inline Temp provider handles this event and sets the Context property to "1" when only one instance of the temporary variable exists.</summary>
		[Category("Content"), Description("Occurs before the smart tag manager determines command order based on historic usage. If your provider has distinct states that you would like separate entries for, handle this event and assign a unique string to  the Context property of the event args that represents the distinct state. For example, the Inline Temp provider handles this event and sets the Context property to \"1\" when only one instance of the temporary variable exists.")]
		public new event GetAvailabilityContextStringEventHandler GetAvailabilityContextString;

		private TriggerResult OnGetAvailabilityContextString(GetContentAvailabilityContextStringEventArgs ea)
		{
			if (this.GetAvailabilityContextString == null)
				return TriggerResult.Success;

			try { this.GetAvailabilityContextString(this, ea); return TriggerResult.Success; }
			catch (Exception ex) { LogEventTriggerException("GetAvailabilityContextString", ex); return TriggerResult.Failure; }
		}
		#endregion
		#endregion

		#region Helpers
		/// <summary>
		/// When AutoActivate is false, activation is left to the provider itself.
		/// </summary>
		private void InternalActivate()
		{
			if (_AutoActivate)
				Activate();
		}

		private void InternalDeactivate()
		{
			if (_AutoActivate)
				Deactivate();
		}

		private void InternalExecute()
		{
			IProfilingTask task = SolriNex.Profiling.NeedProfileContentProviders ? SolriNex.Profiling.Task("Executing: " + DisplayName) : null;
			// BeginUpdate comes before OpenUndoUnit, and the finally block closes them in reverse
			// order, so the undo unit is always nested inside the source update.
			SolriNex.Source.BeginUpdate();
			OpenUndoUnit();
			try
			{
				// A failed SetUp returns early, but the finally block still runs: the selection is
				// restored, the undo unit is committed (not discarded), and EndUpdate balances
				// BeginUpdate.
				if (OnSetUp(new SetUpContentEventArgs()) == TriggerResult.Failure)
					return;

				SupressSelectionIfNeeded(_CustomContext);
				// The result of Apply is ignored. TearDown runs even when an Apply handler threw,
				// so clean-up handlers must not assume Apply finished.
				OnApply(new ApplyContentEventArgs(_SelectedSubMenuItem, _CustomContext));

				if (OnTearDown(new TearDownContentEventArgs()) == TriggerResult.Failure)
					return;
			}
			finally
			{
				RestoreSelectionIfNeeded(_CustomContext);
				// The custom context is consumed by one execution. It is cleared here and again in
				// EndExecute, so a later Execute without one falls back to the global context.
				_CustomContext = null;
				CommitUndoUnit();
				SolriNex.Source.EndUpdate();
				if (task != null)
					SolriNex.Profiling.EndTask(task);
			}
		}

		private void BeginExecute()
		{
			_Executing = true;

			Log.Enter("Executing \"{0}\"", ProviderName);
			
			InternalActivate();

			// With a picker, execution becomes asynchronous. Execute returns after BeginExecute,
			// and the real work runs only from Picker_Accepted. Picker_Cancelled just ends the
			// execution.
			_Asynchronous = _Picker != null;
			if (_Asynchronous)
			{
				_Picker.Accepted += new EventHandler(Picker_Accepted);
				_Picker.Cancelled += new EventHandler(Picker_Cancelled);
			}
		}

		private void EndExecute()
		{
			_CustomContext = null;

			if (_Asynchronous)
			{				
				// These unsubscribe calls must match the picker that was subscribed in
				// BeginExecute. For that reason the Picker setter refuses changes during an
				// asynchronous execution.
				_Picker.Accepted -= new EventHandler(Picker_Accepted);
				_Picker.Cancelled -= new EventHandler(Picker_Cancelled);
			}

			InternalDeactivate();

			Log.Exit();

			// _Executing is reset last, so the AutoActivate, AutoUndo and Picker setters stay
			// locked until deactivation and logging are done.
			_Executing = false;
		}

		private void OpenUndoUnit()
		{
			if (!_AutoUndo)
				return;

			if (_UndoUnit != null)
			{
				Log.SendErrorWithStackTrace("Attempted to open an undo unit while the previous undo unit was not closed.");
				return;
			}

			// With no active text buffer, no undo unit is opened. CommitUndoUnit then finds none
			// and logs an error instead of failing.
			ITextBuffer buffer = SolriNex.TextBuffers.Active;
			if (buffer == null)
				return;

			// All edits made by Apply collect into one compound action named after the provider,
			// so a single undo reverts the whole action.
			_UndoUnit = buffer.NewCompoundAction(DisplayName, true);
		}

		private void CommitUndoUnit()
		{
			if (!_AutoUndo)
				return;

			if (_UndoUnit == null)
			{
				Log.SendErrorWithStackTrace("Attempted to commit an undo unit that was not opened.");
				return;
			}

			_UndoUnit.Close();
			_UndoUnit = null;
		}

		private void DiscardUndoUnit()
		{
			if (!_AutoUndo)
				return;

			if (_UndoUnit == null)
			{
				Log.SendErrorWithStackTrace("Attempted to discard an undo unit that was not opened.");
				return;
			}

			_UndoUnit.Abort();
			_UndoUnit = null;
		}

		private void LogEventTriggerException(string eventName, Exception ex)
		{
			Log.SendException(string.Format("Exception raised while invoking \"{0}\" event for \"{1}\"", eventName, ProviderName), ex);
		}

		/// <summary>
		/// The picker event handlers run the same steps as the synchronous path: execute, then end.
		/// </summary>
		private void Picker_Accepted(object sender, EventArgs e)
		{
			InternalExecute();
			EndExecute();
		}

		private void Picker_Cancelled(object sender, EventArgs e)
		{
			EndExecute();
		}
		#endregion

		#region Public Methods
		/// <summary>Gets the context that should be displayed next to this command in the Smart Tag manager.</summary>
		public string GetContextString()
		{
			GetContentAvailabilityContextStringEventArgs args = new GetContentAvailabilityContextStringEventArgs();
			TriggerResult result = OnGetAvailabilityContextString(args);
			if (result == TriggerResult.Failure)
				return string.Empty;

			// Both a failed handler and a null Context give an empty string, so callers never
			// receive null.
			string s = args.Context;
			if (s == null)
				return string.Empty;

			return s;
		}

		/// <summary>Provides visual feedback to the user that reveals what the results of applying this provider will be.</summary>
		/// <param name="menuRect">The bounds of the Refactor menu.</param>
		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false), Obsolete("Use ShowContentPreview")]
		public override void ShowRefactoringPreview(Rectangle menuRect)
		{
			ShowRefactoringPreview(menuRect, null);
		}

		public virtual void ShowContentPreview(Rectangle menuRect)
		{
			ShowRefactoringPreview(menuRect, null);
		}

		public virtual void ShowContentPreview(Rectangle menuRect, SmartTagContext context)
		{
			ShowRefactoringPreview(menuRect, context);
		}

		/// <summary>Provides visual feedback to the user that reveals what the results of applying this provider will be.</summary>
		/// <param name="menuRect">The bounds of the Refactor menu.</param>
		/// <param name="previewRectangles">Should be set to a list of rectangles that represent preview regions rendered by this provider.</param>
		/// <param name="hintLegend">Should be set to a HintSurface class that provides additional information about the preview.</param>
		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false), Obsolete("Use ShowContentPreview")]
		public override void ShowRefactoringPreview(Rectangle menuRect, out Rectangle[] previewRectangles, out HintSurface hintLegend)
		{
			ShowRefactoringPreview(menuRect, out previewRectangles, out hintLegend, null);
		}

		public virtual void ShowContentPreview(Rectangle menuRect, out Rectangle[] previewRectangles, out HintSurface hintLegend)
		{
			ShowContentPreview(menuRect, out previewRectangles, out hintLegend, null);
		}

		public virtual void ShowContentPreview(Rectangle menuRect, out Rectangle[] previewRectangles, out HintSurface hintLegend, SmartTagContext context)
		{
			ShowRefactoringPreview(menuRect, out previewRectangles, out hintLegend, context);
		}

		private void ShowRefactoringPreview(Rectangle menuRect, SmartTagContext context)
		{
			Rectangle[] previewRectangles;
			HintSurface hintLegend;

			ShowRefactoringPreview(menuRect, out previewRectangles, out hintLegend, context);
		}

		private void ShowRefactoringPreview(Rectangle menuRect, out Rectangle[] previewRectangles, out HintSurface hintLegend, SmartTagContext context)
		{
			PrepareContentPreviewEventArgs args = new PrepareContentPreviewEventArgs(menuRect, _SelectedSubMenuItem, context);
			
			try
			{
				OnPreparePreview(args);
			}
			finally
			{
				previewRectangles = args.PreviewRectangles;
				hintLegend = args.HintLegend;
				InitializePreview(args);
			}

			// The paint handler is attached at most once per preview. The flag keeps repeated Show
			// calls from adding duplicate subscriptions, and HideRefactoringPreview removes it
			// again.
			if(!_HandlingEditorForegroundPaint && (_PreviewItems.Count > 0))
			{
				_HandlingEditorForegroundPaint = true;
				EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);				
			}
			InvalidatePreviews(args);
		}

		/// <summary>Removes any visual artifacts that were added during the ShowPreview event.</summary>
		/// <param name="menuRect">The bounds of the Refactor menu.</param>
		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false), Obsolete("Use HideContentPreview")]
		public override void HideRefactoringPreview(Rectangle menuRect)
		{
			HideRefactoringPreview(menuRect, null);
		}

		public virtual void HideContentPreview(Rectangle menuRect)
		{
			HideRefactoringPreview(menuRect, null);
		}

		public virtual void HideContentPreview(Rectangle menuRect, SmartTagContext context)
		{
			HideRefactoringPreview(menuRect, context);
		}

		internal void HideRefactoringPreview(Rectangle menuRect, SmartTagContext context)
		{
			// Preview windows are hidden once and then dropped. A second Hide call skips this
			// block.
			if(_PreviewWindows != null)
			{
				foreach(ICodePreviewWindow previewWindow in _PreviewWindows)
				{
					if(previewWindow != null)
						previewWindow.HidePreview();
				}
				_PreviewWindows = null;
			}
			
			if(_HandlingEditorForegroundPaint)
			{
				_HandlingEditorForegroundPaint = false;
				EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);				
			}

			HideContentPreviewEventArgs args = new HideContentPreviewEventArgs(menuRect, context);
			OnHidePreview(args);
			// _PreviewItems is not cleared, so this invalidation repaints the old preview ranges.
			// The paint handler is already detached, so the strikes and markers disappear.
			InvalidatePreviews(args);
		}

		private void InitializePreview(PrepareContentPreviewEventArgs lArgs)
		{
			// Fresh lists replace the previous preview's items, so previews from different menu
			// items never accumulate.
			_PreviewItems = new List<PreviewItem>();
			_PreviewWindows = new List<ICodePreviewWindow>();

			_PreviewItems.AddRange(lArgs.PreviewItems);
			_PreviewWindows.AddRange(lArgs.PreviewWindows);
		}

		private void InvalidatePreviews(RefactoringPreviewEventArgs ArgsPreview)
		{
			if(_PreviewItems == null || _PreviewItems.Count == 0)
				return;

			// Each invalidated rectangle grows by two space widths on each side horizontally and
			// one line height on each side vertically. For example, with SpaceWidth 7 and
			// LineHeight 16, a 100x16 range becomes 128x48.
			TextView oView = ArgsPreview.TextView;
			int nExpandWidth = oView.SpaceWidth * 2;
			int nExpandHeight = oView.LineHeight;

			foreach(PreviewItem oPreview in _PreviewItems)
			{
				SourceRange range = oPreview.Range;
				Rectangle oRect = oView.GetRectangleFromRange(range);
				oRect.Inflate(nExpandWidth, nExpandHeight);
				oView.Invalidate(oRect);
			}
		}
		private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea)
		{
			if(_PreviewItems == null || _PreviewItems.Count == 0)
				return;
			foreach(PreviewItem oPreview in _PreviewItems)
			{
				DrawPreviewItems nDraw = oPreview.DrawItem;
				// Everything draws both the strike-through and the insert symbol for the same
				// item.
				if(nDraw == DrawPreviewItems.StrikeThrough || nDraw == DrawPreviewItems.Everything)
				{
					// Each painter is disposed right after use, because this runs on every editor
					// foreground paint.
					using (StrikeThrough oStrike = new StrikeThrough())
					{
						oStrike.TextView = ea.TextView;
						oStrike.FillColor = oPreview.Color;
						oStrike.Range = oPreview.Range;
						oStrike.Paint(ea.TextView.Graphics);
					}
				}
				if(nDraw == DrawPreviewItems.InsertSymbol || nDraw == DrawPreviewItems.Everything)
				{
					using (InsertSymbol oInsert = new InsertSymbol())
					{
						oInsert.TextView = ea.TextView;
						oInsert.FillColor = oPreview.Color;
						oInsert.Point = oPreview.Point;
						oInsert.Paint(ea.TextView.Graphics);
					}
				}
			}
		}
		#endregion // Public Methods

		#region Internal Implementation

		private RefactoringAvailability GetAvailabilityCore(SmartTagContext context)
		{
			// The cheap checks run in this order (Visual Studio version, then language, then the
			// override), and all of them run before the handler is raised.
			if (!this.IsVisualStudioSupported())
				return RefactoringAvailability.NotAvailable;

			if (!this.IsLanguageSupported(SolriNex.Language.Active))
				return RefactoringAvailability.NotAvailable;

			// A provider with no CheckAvailability handler is never available, even when its
			// language and version checks pass.
			if (CheckAvailability == null)
				return RefactoringAvailability.NotAvailable;

			if (!this.GetAdditionalAvailability())
				return RefactoringAvailability.NotAvailable;

			// This is reset before the handler runs. If the handler sets DisplayName or
			// Description during the check, SetDisplayName or SetDescription turn it back on, and
			// the captions then come from those properties instead of the event args.
			_UseOldUIProperties = false;

			CheckContentAvailabilityEventArgs args = new CheckContentAvailabilityEventArgs(DisplayName, DisplayName, Description, context);

			IProfilingTask task = SolriNex.Profiling.NeedProfileContentProviders ? SolriNex.Profiling.Task("Availability Check: " + DisplayName) : null;

			_CheckingAvailability = true;
			try
			{
				SupressSelectionIfNeeded(context);
				// A handler exception makes the provider unavailable for this check. The sub menu
				// items and UI strings from the previous successful check are kept.
				if(OnCheckAvailability(args) == TriggerResult.Failure)
				{
					SetLastAvailability(RefactoringAvailability.NotAvailable);
					return RefactoringAvailability.NotAvailable;
				}

				SetLastAvailability(args.Availability);
				
			}
			finally
			{
				_CheckingAvailability = false;
				RestoreSelectionIfNeeded(context);
				if (task != null)
					SolriNex.Profiling.EndTask(task);
			}

			SubMenuItem[] subMenuItems = args.GetSubMenuItems();
			foreach (SubMenuItem item in subMenuItems)
			{
				if (item.Provider == null)
					item.SetProvider(this);
			}

			// The list is rebuilt on every successful check. An empty result removes all sub menu
			// items, so HasSubMenuItems becomes false.
			_SubMenuItems.Clear();
			_SubMenuItems.AddRange(subMenuItems);
			SetSmartTagProvider(_SubMenuItems);
			
			// For example, a menu caption "Inline Temp" becomes "Inline Temp (beta)" when
			// EarlyExperience is set. The hint text never gets the suffix.
			string strBeta = (_EarlyExperience) ? STR_Beta : string.Empty;
			if (_UseOldUIProperties)
			{
				_UIStrings.SetMenuCaption(DisplayName + strBeta);
				_UIStrings.SetHintCaption(DisplayName + strBeta);
				_UIStrings.SetHintText(Description);
			}
			else
			{
				_UIStrings.SetMenuCaption(args.MenuCaption + strBeta);
				_UIStrings.SetHintCaption(args.HintCaption + strBeta);
				_UIStrings.SetHintText(args.HintText);
			}

			// This is the baseline hint. SetSelectedSubMenuItem restores it when the chosen item
			// has no hint of its own.
			_OriginalHintText = _UIStrings.HintText;

			return args.Availability;
		}

		internal void ClearCheckedAvailability()
		{
			_CheckedAvailability = null;
		}

		#endregion // Internal Implementation

		#region Public Overrides

		/// <summary>Used internally by the framework to find content providers.</summary>
		protected override void SetDescription(string value)
		{
			if(_CheckingAvailability)
			{
				Log.SendWarning("\"{0}\" should not change its Description property in order to change the Refactor hint text. Instead, it should use CheckAvailabilityEventArgs.HintText.", ProviderName);
				_UseOldUIProperties = true;
			}

			base.SetDescription(value);
		}

		/// <summary>Used internally by the framework to find content providers.</summary>
		protected override void SetDisplayName(string value)
		{
			if(_CheckingAvailability)
			{
				Log.SendWarning("\"{0}\" should not change its DisplayName property in order to change the Refactor menu text and hint caption. Instead, it should use CheckAvailabilityEventArgs.MenuCaption and CheckAvailabilityEventArgs.HintCaption.", ProviderName);
				_UseOldUIProperties = true;
			}

			base.SetDisplayName(value);
		}

		/// <summary>Used internally by the framework to find content providers.</summary>
		protected internal override string ExtensionCategory
		{
			get { return "Content"; }
		}

		/// <summary>Use this method to implement availability based on something other than language or CheckAvailability event. If you cannot implement the desired logic in the CheckAvailability event, then you can override this method instead. Your overriden GetAdditionalAvailability method will be called after the IsLanguageSupported method has tested valid, but before the CheckAvailability event fires.</summary>
		protected virtual bool GetAdditionalAvailability()
		{
			return true;
		}
		#endregion // Public Overrides

		#region RefactoringProviderBase Overrides
		/// <summary>Gets the availability of this provider in the current context. If there is any code context that is required for this provider to execute, then this code context should be tested and an appropriate RefactoringAvailability value should be returned. NOTE: This method is called quite often and should perform as fast as possible.</summary>
		public override RefactoringAvailability GetAvailability()
		{
			return GetAvailability(SolriNex.SmartTags.Context);
		}

		/// <summary>Gets the availability of this provider in the current context. If there is any code context that is required for this provider to execute, then this code context should be tested and an appropriate RefactoringAvailability value should be returned. NOTE: This method is called quite often and should perform as fast as possible.</summary>
		public RefactoringAvailability GetAvailability(SmartTagContext context)
		{
			// While content is updating, the first computed availability is cached and reused for
			// every later call. ClearCheckedAvailability resets the cache once the update is over.
			// The cache ignores the context argument.
			if (SolriNex.Content.IsUpdating && _CheckedAvailability.HasValue)
				return _CheckedAvailability.Value;

			RefactoringAvailability availability = GetAvailabilityCore(context);

			if (SolriNex.Content.IsUpdating)
			{
				_CheckedAvailability = availability;
				// The provider registers itself so the update code knows whose cached value to
				// clear.
				SolriNex.Content.AddCheckedProvider(this);
			}

			return availability;
		}

		/// <summary>Executes this provider without a precise context.</summary>
		public void Execute(SmartTagContext context)
		{
			// Re-entrant calls are rejected. Only one execution, including one waiting on a
			// picker, may be active per provider.
			if (_Executing)
			{
				Log.SendErrorWithStackTrace("Attempted to execute \"{0}\" while it is already executing.", ProviderName);
				return;
			}

			// Availability is checked again here, so the Apply handler can rely on the provider
			// being available.
			if (GetAvailability(context) == RefactoringAvailability.NotAvailable)
			{
				Log.SendWarningWithStackTrace("Attempted to execute \"{0}\" but it is not available.", ProviderName);
				return;
			}

			// Only a context other than the global smart tag context is stored. The global one is
			// read again each time it is needed.
			if (IsCustomContext(context))
				_CustomContext = context;

			BeginExecute();

			if (!_Asynchronous)
			{
				InternalExecute();
				EndExecute();
			}
		}

		/// <summary>Executes this provider.</summary>
		public override void Execute()
		{
			Execute(SolriNex.SmartTags.Context);
		}

		/// <summary>Cancels this provider if it is executing while waiting for user input from a picker. You should not implement any cancellation code inside this method, implement it in a Cancelled event handler instead.</summary>
		public override void Cancel()
		{
			if (!_Executing)
			{
				Log.SendErrorWithStackTrace("Attempted to cancel \"{0}\" but it isn't executing.", ProviderName);
				return;
			}

			// If the picker is still open, cancelling it raises Picker_Cancelled, which calls
			// EndExecute. Otherwise execution is ended directly. Cancelled fires in both cases,
			// after execution has ended.
			if (_Asynchronous && _Picker.IsActive)
				_Picker.Cancel();
			else
				EndExecute();

			OnCancelled(new ContentCancelledEventArgs());
		}

		/// <summary>Tests if this provider is capable of processing the specified language.</summary>
		/// <param name="languageID">A string that uniquely identifies the programming language, such as "C#" or "VB".</param>
		public override bool IsLanguageSupported(string languageID)
		{
			LanguageSupportedEventArgs args = this.GetLanguageSupportedArgs(languageID);
			// Handled defaults to true, so a provider without a LanguageSupported handler supports
			// every language. A handler has to clear Handled to refuse one.
			args.Handled = true;

			LanguageSupportedEventHandler handler = this.LanguageSupported;
			if (handler != null)
				handler(args);

			return args.Handled;
		}
		

		private bool IsVisualStudioSupported()
		{
			VisualStudioSupportedEventHandler supportedEvent = this.VisualStudioSupported;
			if (supportedEvent == null)
				return true;

			VisualStudioVersion visualStudioVersion = SolriNex.VSSettings.VisualStudioVersion;
			VisualStudioSupportedEventArgs args = new VisualStudioSupportedEventArgs(visualStudioVersion);
			// The same rule applies here: the version is supported unless a handler clears
			// Handled.
			args.Handled = true;
			supportedEvent(args);
			return args.Handled;
		}
		
		/// <summary>Gets a list of sub menu items that indicate different possible outcomes of applying this provider.</summary>
		public SubMenuItem[] GetSubMenuItems()
		{
			return (SubMenuItem[])_SubMenuItems.ToArray(typeof(SubMenuItem));
		}

		/// <summary>Gets a submenu item with the specified name, if one exists.</summary>
		public SubMenuItem GetSubMenuItem(string name)
		{
			foreach (SubMenuItem item in _SubMenuItems)
				if (item.Name == name)
					return item;

			return null;
		}

		/// <summary>Used to determine if this provider resolves a particular code issue.</summary>
		/// <param name="issueName">A string that indicates the name of the code issue that a provider can potentially solve.</param>
		public bool CanSolveIssue(string issueName)
		{
			// A null or empty issue name never matches. Both comparisons use string.Compare, which
			// is case-sensitive and culture-aware.
			if (string.IsNullOrEmpty(issueName))
				return false;
			if (!string.IsNullOrEmpty(CodeIssueMessage) && string.Compare(CodeIssueMessage, issueName) == 0)
				return true;
			foreach (string solvedIssue in SolvedIssues)
				if (string.Compare(solvedIssue, issueName) == 0)
					return true;
			return false;
		}

		/// <summary>Indicates if this item has sub menu items.</summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool HasSubMenuItems
		{
			get { return (_SubMenuItems.Count > 0); }
		}

		/// <summary>Sets the currently chosen sub menu item.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SetSelectedSubMenuItem(SubMenuItem selectedSubMenuItem)
		{
			_SelectedSubMenuItem = selectedSubMenuItem;

			// The hint falls back to the baseline from the last availability check when there is
			// no item or the item's hint is empty.
			if (selectedSubMenuItem != null)
			{
				string hintText = selectedSubMenuItem.HintText;
				if (!SolriNex.StrUtil.IsNullOrEmpty(hintText))
				{
					UIStrings.SetHintText(hintText);
					return;
				}
			}

			UIStrings.SetHintText(_OriginalHintText);
		}

		/// <summary>Retrieves the seleted sub menu item.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public SubMenuItem GetSelectedSubMenuItem()
		{
			return _SelectedSubMenuItem;
		}

		/// <summary>Gets or sets the text that will be displayed in an ActionHint after this provider is applied.</summary>
		[Category("Feedback"), Description("Gets or sets the text that will be displayed in an ActionHint after this provider is applied.")]
		public string ActionHintText
		{
			get { return _ActionHintText; }
			set
			{
				// A null value is stored as an empty string, so the getter never returns null.
				if (value == null) value = string.Empty;
				if (_ActionHintText == value)
					return;
				_ActionHintText = value;
			}
		}

		/// <summary>If true, this provider will be automatically activated while it is executing and deactivated afterwards. If false, the provider needs to call the Activate and Deactivate methods of this ContentProvider at the appropriate times.</summary>
		[Category("Content"), Description("If true, this provider will be automatically activated while it is executing and deactivated afterwards. If false, the provider needs to call the Activate and Deactivate methods of this ContentProvider at the appropriate times.")]
		public bool AutoActivate
		{
			get { return _AutoActivate; }
			set
			{
				// Changes are refused while executing, because EndExecute reads this flag to
				// decide whether to call Deactivate.
				if (_Executing)
				{
					Log.SendErrorWithStackTrace("Cannot change AutoActivate property while provider is executing.");
					return;
				}
				_AutoActivate = value;
			}
		}

		/// <summary>If true, an undo unit will automatically be created to collect all text changes made by this provider during the Apply event. If false, the provider is responsible to handle the undo stack itself.</summary>
		[Category("Content"), Description("If true, an undo unit will automatically be created to collect all text changes made by this provider during the Apply event. If false, the provider is responsible to handle the undo stack itself.")]
		public bool AutoUndo
		{
			get { return _AutoUndo; }
			set
			{
				// Changes are refused while executing, because CommitUndoUnit must see the same
				// setting that OpenUndoUnit saw.
				if (_Executing)
				{
					Log.SendErrorWithStackTrace("Cannot change AutoUndo property while provider is executing.");
					return;
				}
				_AutoUndo = value;
			}
		}

		[Category("Content"), Description("Assign to a ZenmeRix picker component to get user input before applying this provider."), Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Obsolete("Reserved for future use.")]
		public PickerBase Picker
		{
			get { return _Picker; }
			set
			{
				// Only an asynchronous execution locks the picker. A synchronous run never
				// subscribed to it.
				if(_Executing && _Asynchronous)
				{
					Log.SendErrorWithStackTrace("Cannot change Picker property while provider is executing.");
					return;
				}
				_Picker = value;
			}
		}

		/// <summary>Indicates whether this provider is in it's early stages, and should be flagged as experimental.</summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool EarlyExperience
		{
			get{ return _EarlyExperience; }
			set{ _EarlyExperience = value; }
		}

		/// <summary>Sets the Code Issue provider name that this content provider is able to fix.</summary>
		[Description("Sets the Code Issue provider name that this content provider is able to fix."), Category("Misc")]
		public string CodeIssueMessage
		{
			get { return _CodeIssueMessage; }
			set { _CodeIssueMessage = value; }
		}

		/// <summary>Indicates the list of code issues that this content provider is able to fix.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public List<string> SolvedIssues
		{
			get
			{
				// The list is created on first access, so callers always get a non-null list to
				// add to.
				if (_SolvedIssues == null)
					_SolvedIssues = new List<string>();
				return _SolvedIssues;
			}
		}

		/// <summary>Used internally by the framework.</summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public UIStrings UIStrings
		{
			get { return _UIStrings; }
		}

		/// <summary>Provides a reference to the smart tag provider that this item is assigned to.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public SmartTagProviderBase SmartTagProvider
		{
			get { return _SmartTagProvider; }
			set { _SmartTagProvider = value; }
		}
		
		/// <summary>Set NeedsSelection to true if this content provider requires a selection to determine availability. This is used by the Code Issue architecture to select the range of the issue before a check is made (through the CheckAvailability event) to see if this content provider can provide a fix to the issue in question.</summary>
		[Category("Misc"), Description("Set NeedsSelection to true if this content provider requires a selection to determine availability. This is used by the Code Issue architecture to select the range of the issue before a check is made (through the CheckAvailability event) to see if this content provider can provide a fix to the issue in question.")]
		public bool NeedsSelection
		{
			get { return _NeedsSelection; }
			set { _NeedsSelection = value; }
		}
		#endregion

		#region ISmartTagItem Members
		/// <summary>Used internally by the framework to achieve data binding.</summary>
		int IComparable.CompareTo(object obj)
		{
			// The other provider's name is compared against this one's, so the sign is the reverse
			// of this.ProviderName compared with obj. Any other type throws ArgumentException.
			if (obj is RefactoringProviderBase)
				return string.Compare(((RefactoringProviderBase)obj).ProviderName, this.ProviderName);

			throw new ArgumentException(string.Format("IComparable.CompareTo in ContentProvider.cs -- obj must be of type, \"{0}\"", typeof(RefactoringProviderBase).FullName), "obj");
		}

		/// <summary>Sets the bitmap image for this this smart tag item. Images are optional, but can be useful for displaying in the context menu.</summary>
		[Category("Feedback"), Description("Sets the bitmap image for this this smart tag item. Images are optional, but can be useful for displaying in the context menu.")]
		public Bitmap Image
		{
			get { return _Image.Bitmap; }
			set { _Image.Bitmap = value; }
		}

		/// <summary>Used internally by the framework.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public Color ImageBackColor
		{
			get { return _Image.TransparentColor; }
			set { _Image.TransparentColor = value; }
		}

		/// <summary>Used internally by the framework.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public TransparentBitmap TransparentBitmap
		{
			get {return _Image;}
		}

		ISmartTagItem[] ISmartTagItem.GetSubMenuItems()
		{
			return GetSubMenuItems();
		}

		ISmartTagItem ISmartTagItem.GetSubMenuItem(string name)
		{
			return GetSubMenuItem(name);
		}

		string ISmartTagItem.Name
		{
			get { return Name; }
		}

		string ISmartTagItem.Caption
		{
			get { return UIStrings.MenuCaption; }
		}

		string ISmartTagItem.HintCaption
		{
			get { return UIStrings.HintCaption; }
		}

		string ISmartTagItem.HintText
		{
			get { return UIStrings.HintText; }
		}

		bool ISmartTagItem.HasSubMenuItems
		{
			get { return HasSubMenuItems; }
		}

		SmartTagItemType ISmartTagItem.ItemType
		{
			get { return SmartTagItemType.Default; }
		}

		SmartTagProviderBase ISmartTagItem.Provider
		{
			get
			{
				return _SmartTagProvider;
			}
			set
			{
				_SmartTagProvider = value;
			}
		}

		void ISmartTagItem.SelectMenuItem(ISmartTagItem item)
		{
			// Selecting anything other than a SubMenuItem clears the selection and restores the
			// baseline hint.
			if (item is SubMenuItem)
				SetSelectedSubMenuItem((SubMenuItem)item);
			else
				SetSelectedSubMenuItem(null);
		}

		void ISmartTagItem.Execute()
		{
			Execute();
		}

		string ISmartTagItem.GetContextString()
		{
			return GetContextString();
		}

		void ISmartTagItem.ShowPreview(Rectangle rectangle)
		{
			ShowContentPreview(rectangle);
		}

		void ISmartTagItem.ShowPreview(Rectangle rectangle, out Rectangle[] rectangles, out HintSurface legend)
		{
			ShowContentPreview(rectangle, out rectangles, out legend);
		}

		void ISmartTagItem.HidePreview(Rectangle rectangle)
		{
			HideContentPreview(rectangle);
		}

		#endregion
	}
}
