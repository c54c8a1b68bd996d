/*
 * Adds a paste command that asks the configured extensions for rewritten forms of the clipboard
 * text, pastes the first one, and lets the user cycle through the others. The availability check
 * stores the suggestions in _Suggestions and the paste command uses them, so the check must run
 * before execute; if it has not, the command falls back to Edit.Paste. While a session is active
 * (_SuggestionIndex of 0 or more), the rotate commands replace _InsertedRange with another choice.
 * Any caret move or key press that the plug-in did not cause ends the session.
 */
namespace DX_SmartPasteEngine
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using System.ComponentModel;
	using DevExpress.SolriNex.Core;
	using Action = DevExpress.SolriNex.Core.Action;
	using DevExpress.SolriNex.Extensions;
	using DevExpress.SolriNex.StructuralParser;
	using DevExpress.SolriNex.PlugInCore;

	public class DX_SmartPasteEnginePlugIn : StandardPlugIn
	{
		// ZenmeRix-generated code...
		#region InitializeComponent
		private ContextProvider ctxSmartPasteActive;
		/// <summary>
		/// Steps back to the previous choice and wraps to the plain clipboard text.
		/// </summary>
		private Action cmdSmartPasteRotateDown;
		/// <summary>
		/// Steps forward to the next choice and wraps past the plain clipboard text back to the
		/// first suggestion.
		/// </summary>
		private Action cmdSmartPasteRotateUp;
		/// <summary>
		/// The paste command; its CheckAvailability handler fills _Suggestions before Execute runs.
		/// </summary>
		private Action cmdSmartPaste;
		private ActionHint actHntSmartPaste;

		private IContainer components = null;

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DX_SmartPasteEnginePlugIn));
			this.ctxSmartPasteActive = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
			this.cmdSmartPasteRotateDown = new DevExpress.SolriNex.Core.Action(this.components);
			this.cmdSmartPasteRotateUp = new DevExpress.SolriNex.Core.Action(this.components);
			this.cmdSmartPaste = new DevExpress.SolriNex.Core.Action(this.components);
			this.actHntSmartPaste = new DevExpress.SolriNex.PlugInCore.ActionHint(this.components);
			((System.ComponentModel.ISupportInitialize)(this.ctxSmartPasteActive)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cmdSmartPasteRotateDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cmdSmartPasteRotateUp)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cmdSmartPaste)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actHntSmartPaste)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// ctxSmartPasteActive
			// 
			this.ctxSmartPasteActive.Description = "Smart paste has an active selection";
			this.ctxSmartPasteActive.ProviderName = "System\\SmartPaste Active";
			this.ctxSmartPasteActive.Register = false;
			this.ctxSmartPasteActive.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxSmartPasteActive_ContextSatisfied);
			// 
			// cmdSmartPasteRotateDown
			// 
			this.cmdSmartPasteRotateDown.ActionName = "SmartPasteRotateDown";
			this.cmdSmartPasteRotateDown.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
			this.cmdSmartPasteRotateDown.Image = ((System.Drawing.Bitmap)(resources.GetObject("cmdSmartPasteRotateDown.Image")));
			this.cmdSmartPasteRotateDown.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
			this.cmdSmartPasteRotateDown.RegisterInCR = false;
			this.cmdSmartPasteRotateDown.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.cmdSmartPasteRotateDown_Execute);
			// 
			// cmdSmartPasteRotateUp
			// 
			this.cmdSmartPasteRotateUp.ActionName = "SmartPasteRotateUp";
			this.cmdSmartPasteRotateUp.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
			this.cmdSmartPasteRotateUp.Image = ((System.Drawing.Bitmap)(resources.GetObject("cmdSmartPasteRotateUp.Image")));
			this.cmdSmartPasteRotateUp.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
			this.cmdSmartPasteRotateUp.RegisterInCR = false;
			this.cmdSmartPasteRotateUp.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.cmdSmartPasteRotateUp_Execute);
			// 
			// cmdSmartPaste
			// 
			this.cmdSmartPaste.ActionName = "SmartPaste";
			this.cmdSmartPaste.ButtonText = "Smart Paste";
			this.cmdSmartPaste.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
			this.cmdSmartPaste.Description = resources.GetString("cmdSmartPaste.Description");
			this.cmdSmartPaste.Image = ((System.Drawing.Bitmap)(resources.GetObject("cmdSmartPaste.Image")));
			this.cmdSmartPaste.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
			this.cmdSmartPaste.UseFeatureUI = false;
			this.cmdSmartPaste.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.cmdSmartPaste_Execute);
			this.cmdSmartPaste.CheckAvailability += new DevExpress.SolriNex.Core.CheckActionAvailabilityEventHandler(this.cmdSmartPaste_CheckAvailability);
			// 
			// actHntSmartPaste
			// 
			this.actHntSmartPaste.Color = System.Drawing.Color.DarkOrange;
			this.actHntSmartPaste.Distance = 100;
			this.actHntSmartPaste.Feature = "Intelligent Paste";
			this.actHntSmartPaste.OptionsPath = @"Editor\Clipboard\Intelligent Paste";
			this.actHntSmartPaste.ResetDisplayCountOnStartup = false;
			this.actHntSmartPaste.Text = "Intelligent Paste";
			// 
			// DX_SmartPasteEnginePlugIn
			// 
			this.OptionsChanged += new OptionsChangedEventHandler(DX_SmartPasteEnginePlugIn_OptionsChanged);
			this.KeyPressed += new DevExpress.SolriNex.Core.KeyPressedEventHandler(DX_SmartPasteEnginePlugIn_KeyPressed);
			this.CaretMoved += new DevExpress.SolriNex.Core.CaretMovedEventHandler(DX_SmartPasteEnginePlugIn_CaretMoved);
			((System.ComponentModel.ISupportInitialize)(this.ctxSmartPasteActive)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cmdSmartPasteRotateDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cmdSmartPasteRotateUp)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cmdSmartPaste)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actHntSmartPaste)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#endregion

		#region Variables
		/// <summary>
		/// Loaded lazily by Settings and reloaded when the options page commits.
		/// </summary>
		SmartPasteSetupSettings _Settings;
		/// <summary>
		/// A value of -1 means no active session. Values 0 to Length-1 pick a suggestion, and
		/// Length stands for the unmodified clipboard text.
		/// </summary>
		int _SuggestionIndex = -1;
		/// <summary>
		/// Suggestions built during the availability check and used by paste and rotate until the
		/// session is cancelled.
		/// </summary>
		SmartPasteSuggestion[] _Suggestions;
		/// <summary>
		/// Set while the plug-in edits the buffer itself, so the CaretMoved handler does not treat
		/// its own edits as the user moving away.
		/// </summary>
		bool _AffectingTextInternally = false;
		/// <summary>
		/// The text the last paste or rotation inserted; the next rotation selects it and replaces it.
		/// </summary>
		SourceRange _InsertedRange;
        
		/// <summary>
		/// Builds the settings on first access from the same storage that the options page writes.
		/// </summary>
		SmartPasteSetupSettings Settings
		{
			get
			{
				if (_Settings == null)
				{
					_Settings = new SmartPasteSetupSettings();
					using (DecoupledStorage storage = OptSmartPasteSetup.Storage)
					{
						_Settings.Load(storage);
					}
				}
				return _Settings;
			}
		}
		#endregion

		#region Constructor
		public DX_SmartPasteEnginePlugIn()
		{
			//
			// Required for Windows.Forms Class Composition Designer support
			//
			InitializeComponent();
		}
		#endregion

		/// <summary>
		/// Reads the clipboard on every availability query, so the suggestions always match its
		/// current contents. An empty result clears _Suggestions and reports unavailable. Otherwise
		/// the first suggestion's hint and option page decide whether the feature may run.
		/// </summary>
		bool IsAvailable()
		{
			string ClipboardText = SolriNex.Clipboard.GetText();
			string[] Lines = SolriNex.StrUtil.SplitLines(ClipboardText, true);
			_Suggestions = GetSuggestions(ClipboardText, Lines);
			if ((_Suggestions == null) || (_Suggestions.Length == 0))
			{
				if (_Suggestions != null)
					_Suggestions = null;
				return false;
			}
			SmartPasteFeature Feature = new SmartPasteFeature(_Suggestions[0].Hint, cmdSmartPaste.Description, _Suggestions[0].OptionPage);
			return SolriNex.Feature.CanExecuteFeature(Feature);
		}

		private void cmdSmartPaste_Execute(ExecuteEventArgs e)
		{
			if ((_Suggestions == null) || (_Suggestions.Length == 0))
			{
				ExecuteNormalPaste();
				return;
			}

			// Keeps the caret moves caused by the paste from cancelling the session that
			// DoSmartPaste starts.
			_AffectingTextInternally = true;
			try
			{
				string ClipboardText = SolriNex.Clipboard.GetText();
				DoSmartPaste(ClipboardText);
			}
			finally
			{
				_AffectingTextInternally = false;
			}
		}

		private void cmdSmartPaste_CheckAvailability(CheckActionAvailabilityEventArgs ea)
		{
			ea.Available = IsAvailable();
		}

		private void cmdSmartPasteRotateDown_Execute(ExecuteEventArgs e)
		{
			if ((_SuggestionIndex == -1) || (_Suggestions == null))
				return;

			DevExpress.SolriNex.Core.TextView Source = SolriNex.TextViews.Active;
			if (Source == null)	
				return;
			// With 2 suggestions at index 0, this gives -1, which wraps to 2 and restores the
			// clipboard text. From 2 it gives 1, the second suggestion.
			_SuggestionIndex--;
			_AffectingTextInternally = true;
			try
			{
				// Selects the previous insertion so InsertText deletes it before inserting the new
				// choice.
				Source.Selection.Set(_InsertedRange);
				if (_SuggestionIndex < 0)
				{
					_SuggestionIndex = _Suggestions.Length;
					_InsertedRange = InsertText(Source, SolriNex.Clipboard.GetText(), false, false);
					return;
				}
				_InsertedRange = InsertText(Source, _Suggestions[_SuggestionIndex].Suggestion, false, false);
			}
			finally
			{
				_AffectingTextInternally = false;
			}
		}

		private void cmdSmartPasteRotateUp_Execute(ExecuteEventArgs e)
		{
			if ((_SuggestionIndex == -1) || (_Suggestions == null))
				return;

			DevExpress.SolriNex.Core.TextView Source = SolriNex.TextViews.Active;
			if (Source == null)
				return;
			// With 2 suggestions, the index runs 0, then 1 (suggestion), then 2 (clipboard text),
			// then 3, which is above Length and wraps to 0.
			_SuggestionIndex++;
			_AffectingTextInternally = true;
			try
			{
				Source.Selection.Set(_InsertedRange);
				if (_SuggestionIndex < _Suggestions.Length)
				{
					_InsertedRange = InsertText(Source, _Suggestions[_SuggestionIndex].Suggestion, false, false);
					return;
				}
				if (_SuggestionIndex > _Suggestions.Length)
				{
					_SuggestionIndex = 0;
					_InsertedRange = InsertText(Source, _Suggestions[_SuggestionIndex].Suggestion, false, false);
					return;
				}
				_InsertedRange = InsertText(Source, SolriNex.Clipboard.GetText(), false, false);
			}
			finally
			{
				_AffectingTextInternally = false;
			}
		}

		private void DX_SmartPasteEnginePlugIn_CaretMoved(CaretMovedEventArgs ea)
		{
			if (_AffectingTextInternally)
				return;
			if (_SuggestionIndex >= 0)
				CancelSmartPaste();
		}

		private void DX_SmartPasteEnginePlugIn_KeyPressed(KeyPressedEventArgs e)
		{
			// Only fresh, unhandled keys typed in the focused editor end a session. The key is
			// then passed on to the IDE, so the typing still takes effect.
			if (!e.AlreadyHandled() && !e.KeyDownIsRepeated && SolriNex.Editor.HasFocus)
			{
				if (_SuggestionIndex >= 0)
				{
					CancelSmartPaste();
					SolriNex.Key.SendShortcutToIDE = true;
				}
			}
		}

		private void DX_SmartPasteEnginePlugIn_OptionsChanged(OptionsChangedEventArgs e)
		{
			// Reload settings
			if (!e.OptionsPages.Contains(typeof(OptSmartPasteSetup)))
				return;
			using (DecoupledStorage storage = OptSmartPasteSetup.Storage)
			{
				Settings.Load(storage);
			}
		}

		private void ctxSmartPasteActive_ContextSatisfied(ContextSatisfiedEventArgs ea)
		{
			// Lets shortcuts bound to this context, such as the rotate commands, fire only while a
			// session is active.
			ea.Satisfied = _SuggestionIndex >= 0;
		}

		void CancelSmartPaste()
		{
			_SuggestionIndex = -1;
			_Suggestions = null;
		}

		void DoSmartPaste(string clipboardText)
		{
			DevExpress.SolriNex.Core.TextView textView = SolriNex.TextViews.Active;
			if (textView == null)
				return;
			_SuggestionIndex = 0;

			try
			{
				// The plain paste is committed as its own undo unit and left selected. The
				// suggestion then replaces that selection inside a second unit, so the two edits
				// are recorded separately.
				SolriNex.Source.BeginUpdate();
				InsertClipboardText(textView, clipboardText);
				DevExpress.SolriNex.Interop.OLE.Helpers.ParentUndoUnit ParentUnit = SolriNex.UndoStack.OpenParentUnit("Smart Paste");
				try
				{
					_InsertedRange = InsertText(textView, _Suggestions[0].Suggestion, false, SolriNex.CodeStyle.FormatSmartPaste);
				}
				finally
				{
					if (ParentUnit != null)
						SolriNex.UndoStack.CommitParentUnit(ParentUnit);
				}
				
				// Points the hint at the caret with the first suggestion's text.
				actHntSmartPaste.Text = _Suggestions[0].Hint;
				actHntSmartPaste.PointToCaret();
			}
			finally
			{
				SolriNex.Source.EndUpdate(true);
			}

			EventNexus.OnFeatureInvoked("Code Creation", "Smart Paste");
		}

		private void ExecuteNormalPaste()
		{
			// Marks no session, so the rotate commands and the context provider stay inactive
			// after a plain paste.
			_SuggestionIndex = -1;
			SolriNex.Command.Execute("Edit.Paste");
		}

		private SmartPasteSuggestion[] GetSuggestions(string clipboardText, string[] lines)
		{
			// Cleared here so that a return of null without suggestions does not leave an older
			// list behind.
			_Suggestions = null;
			if (lines == null)
				lines = new string[0];
			if (Settings == null || Settings.Extensions == null)
				return null;
			if (Settings.Extensions.Length == 0)
				return null;
			SmartPasteExtensionCollection Extensions = new SmartPasteExtensionCollection();
			foreach (ExtensionSettings extensionSetting in Settings.Extensions)
			{
				if (extensionSetting == null)
					continue;
				// Skips extensions whose line limit is below the clipboard's line count. For
				// example, a limit of 3 excludes a 5-line paste.
				if (extensionSetting.MaxLineThreshold < lines.Length)
					continue;
				Extensions.Add(extensionSetting.Extension);
			}
			// Extensions are queried in priority order.
			Extensions.SortByPriority();			
			return Extensions.GetSuggestions(clipboardText);
		}

		private void InsertClipboardText(DevExpress.SolriNex.Core.TextView textView, string clipboardText)
		{
			DevExpress.SolriNex.Interop.OLE.Helpers.ParentUndoUnit ParentUndoUnit = SolriNex.UndoStack.OpenParentUnit("Clipboard Paste");
			try
			{
				this.InsertText(textView, clipboardText, true, false);
			}
			finally
			{
				SolriNex.UndoStack.CommitParentUnit(ParentUndoUnit);
			}
		}

		/// <summary>
		/// Replaces the current selection with the text, formatting it if asked, and returns the
		/// range inserted. The rotate commands need that range to find what to replace next.
		/// selectAfter leaves the text selected for a following replacement.
		/// </summary>
		private SourceRange InsertText(DevExpress.SolriNex.Core.TextView textView, string text, bool selectAfter, bool format)
		{
			textView.Selection.Delete();

			SourceRange inserted = SolriNex.TextExpansions.Insert(text, format);
			if (selectAfter)
			{
				textView.Selection.Set(inserted);
			}
			return inserted;
		}
	}
}
