using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the big hints (SolriNex.BigHint).
	/// </summary>
	public sealed class BigHintServices : Service
	{
		const string STR_Category = "Hinting";
		const string STR_PageName = "Big Hints";
		const string STR_Preferences = "Preferences";

		bool _Loaded;
		bool _Enabled;
		bool _FadeIn;
		bool _FadeOut;
		readonly FeatureHintManager _HintManager = new FeatureHintManager("BigHints");

		internal BigHintServices() : base()
		{
		}

		void EnsureLoaded()
		{
			if (!_Loaded)
				InitializeHintManager();
		}

		/// <summary>
		/// Reads the preferences of the Hinting\Big Hints options page and the hints (HintManager)
		/// again from the settings.
		/// </summary>
		public void InitializeHintManager()
		{
			_HintManager.Load();
			using (DecoupledStorage storage = new DecoupledStorage(STR_Category, STR_PageName))
			{
				_Enabled = storage.ReadBoolean(STR_Preferences, "Enabled", true);
				_FadeIn = storage.ReadBoolean(STR_Preferences, "FadeIn", true);
				_FadeOut = storage.ReadBoolean(STR_Preferences, "FadeOut", true);
			}
			_Loaded = true;
		}

		/// <summary>
		/// Writes the preferences and the hints (HintManager) to the settings.
		/// </summary>
		public void SaveHintManagerSettings()
		{
			EnsureLoaded();
			_HintManager.Save();
			using (DecoupledStorage storage = new DecoupledStorage(STR_Category, STR_PageName))
			{
				storage.WriteBoolean(STR_Preferences, "Enabled", _Enabled);
				storage.WriteBoolean(STR_Preferences, "FadeIn", _FadeIn);
				storage.WriteBoolean(STR_Preferences, "FadeOut", _FadeOut);
			}
		}

		/// <summary>
		/// The big hints by feature, with what the user set for each.
		/// </summary>
		public FeatureHintManager HintManager
		{
			get { return _HintManager; }
		}

		public bool Enabled
		{
			get { EnsureLoaded(); return _Enabled; }
			set { EnsureLoaded(); _Enabled = value; }
		}

		public bool FadeIn
		{
			get { EnsureLoaded(); return _FadeIn; }
			set { EnsureLoaded(); _FadeIn = value; }
		}

		public bool FadeOut
		{
			get { EnsureLoaded(); return _FadeOut; }
			set { EnsureLoaded(); _FadeOut = value; }
		}

		protected internal override string Name
		{
			get { return "BigHint"; }
		}

		/// <summary>
		/// True when the hint may still be shown: it has text, was not dismissed and is under its
		/// display limit.
		/// </summary>
		public bool HintIsEnabled(DevExpress.SolriNex.PlugInCore.BigHint hint)
		{
			return hint != null && hint.CanDisplay();
		}

		/// <summary>
		/// Shows a hint with the title and text at the caret of the active view; null when there is
		/// no view.
		/// </summary>
		public MessageHintBase ShowAtCaret(string title, string text)
		{
			DevExpress.SolriNex.PlugInCore.BigHint hint = new DevExpress.SolriNex.PlugInCore.BigHint();
			hint.Title = title;
			hint.Text = text;
			return hint.ShowAt(SolriNex.Caret.Line, SolriNex.Caret.Offset);
		}
	}
}
