/*
 * Registers the plug-in as the hinting engine and keeps one HintSettings object filled from two
 * option pages' storage. InitializePlugIn registers first, then loads the shortcut-hint and
 * billboard groups. OptionsChanged reloads only the group whose page changed. Settings returns
 * that same object, so holders of it see reloaded values.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.UserControls;

namespace TelraTia
{
	public class HintSettingsPlugIn : StandardPlugIn, IHintingEngine
	{
		/// <summary>
		/// One instance for the plug-in's lifetime; the loaders overwrite its fields in place. Each
		/// current value is passed as the read default, so a missing key keeps the existing value,
		/// which starts as the HintSettings default.
		/// </summary>
		private HintSettings _Settings = new HintSettings();

		public HintSettingsPlugIn()
		{
			//
			// Required for Windows.Forms Class Composition Designer support
			//
			InitializeComponent();
		}

		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
			// Registration comes before both loads, and FinalizePlugIn undoes it in reverse order.
			SolriNex.Interfaces.RegisterHintingEngine(this);
			LoadShortcutHintsSettings();
			LoadBillboardSettings();
		}

		public override void FinalizePlugIn()
		{
			// Unregisters before the base teardown, mirroring InitializePlugIn.
			SolriNex.Interfaces.UnregisterHintingEngine();
			base.FinalizePlugIn();
		}

		private void InitializeComponent()
		{
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// HintSettingsPlugIn
			// 
			this.OptionsChanged+=new OptionsChangedEventHandler(HintSettingsPlugIn_OptionsChanged);
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}

		public void LoadBillboardSettings()
		{
			// The using block disposes the storage once every billboard value has been read.
			using(DecoupledStorage storage = OptBillboardHinting.Storage)
			{
				_Settings.FeedbackFillColor = storage.ReadColor(REG.Settings, REG.Fill, _Settings.FeedbackFillColor);
				_Settings.FeedbackBorderColor = storage.ReadColor(REG.Settings, REG.Border, _Settings.FeedbackBorderColor);
				_Settings.FeedbackDisplayTime = storage.ReadInt32(REG.Settings, REG.Duration, _Settings.FeedbackDisplayTime);
				_Settings.FeedbackMaxWidth = storage.ReadInt32(REG.Settings, REG.MaxWidth, _Settings.FeedbackMaxWidth);
				_Settings.FeedbackMaxHeight = storage.ReadInt32(REG.Settings, REG.MaxHeight, _Settings.FeedbackMaxHeight);
				// The current opacity is cast to int to act as the Int32 default, and the read
				// value is assigned back.
				_Settings.FeedbackOpacity = storage.ReadInt32(REG.Settings, REG.Opacity, (int)_Settings.FeedbackOpacity);
				_Settings.FeedbackRotationAngle = storage.ReadInt32(REG.Settings, REG.Angle, _Settings.FeedbackRotationAngle);
				_Settings.FeedbackFontName = storage.ReadString(REG.Settings, REG.FontName, _Settings.FeedbackFontName);
				// Bold and italic are stored as two separate booleans, so the current style is
				// split into both flags to act as read defaults.
				bool currentBold = (_Settings.FeedbackFontStyle & FontStyle.Bold) == FontStyle.Bold;
				bool currentItalic = (_Settings.FeedbackFontStyle & FontStyle.Italic) == FontStyle.Italic;
				bool newBold = storage.ReadBoolean(REG.Settings, REG.Bold, currentBold);
				bool newItalic = storage.ReadBoolean(REG.Settings, REG.Italic, currentItalic);
				FontStyle newStyle;
				// The style is rebuilt from the two flags alone, so flags such as Underline are
				// dropped. For example, Bold true and Italic false gives FontStyle.Bold.
				if (newBold)
					newStyle = (newItalic) ? FontStyle.Bold | FontStyle.Italic : FontStyle.Bold;
				else if (newItalic)
					newStyle = FontStyle.Italic;
				else
					newStyle = FontStyle.Regular;
				_Settings.FeedbackFontStyle = newStyle;
				// The REG.Enabled key is also read by LoadShortcutHintsSettings, but from the
				// other page's storage.
				_Settings.BigFeedbackEnabled = storage.ReadBoolean(REG.Settings, REG.Enabled, _Settings.BigFeedbackEnabled);
			}
		}

		public void LoadShortcutHintsSettings()
		{
			using(DecoupledStorage storage = OptShortcutHints.Storage)
			{
				_Settings.ShortcutsHintsEnabled = storage.ReadBoolean(REG.Settings, REG.Enabled, _Settings.ShortcutsHintsEnabled);
			}
		}

		private void HintSettingsPlugIn_OptionsChanged(OptionsChangedEventArgs ea)
		{
			// The two checks are independent, so a change touching both pages reloads both groups.
			if (ea.OptionsPages.Contains(typeof(OptBillboardHinting)))
				LoadBillboardSettings();
			if (ea.OptionsPages.Contains(typeof(OptShortcutHints)))
				LoadShortcutHintsSettings();
		}

		public HintSettings Settings
		{
			get { return _Settings; }
		}
	}

}
