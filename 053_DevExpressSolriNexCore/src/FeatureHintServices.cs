using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for one kind of hints shown by feature (SolriNex.BigHint,
	/// SolriNex.ActionHint): its hints (HintManager) and the preferences of its Hinting options
	/// page, read when first asked for.
	/// </summary>
	public abstract class FeatureHintServices : Service
	{
		const string STR_Category = "Hinting";
		protected const string STR_Preferences = "Preferences";

		readonly string _PageName;
		readonly FeatureHintManager _HintManager;
		bool _Loaded;
		bool _Enabled;
		bool _FadeIn;
		bool _FadeOut;

		internal FeatureHintServices(string pageName, string hintsName) : base()
		{
			_PageName = pageName;
			_HintManager = new FeatureHintManager(hintsName);
		}

		protected void EnsureLoaded()
		{
			if (!_Loaded)
				InitializeHintManager();
		}

		/// <summary>
		/// The preferences of the page beside Enabled, FadeIn and FadeOut.
		/// </summary>
		protected virtual void LoadPreferences(DecoupledStorage storage)
		{
		}
		protected virtual void SavePreferences(DecoupledStorage storage)
		{
		}
		/// <summary>
		/// Puts the preferences to use where the hints show; called once they are read and when a
		/// fade changes.
		/// </summary>
		protected virtual void ApplyPreferences()
		{
		}

		/// <summary>
		/// Reads the preferences of the options page and the hints (HintManager) again from the
		/// settings.
		/// </summary>
		public void InitializeHintManager()
		{
			_HintManager.Load();
			using (DecoupledStorage storage = new DecoupledStorage(STR_Category, _PageName))
			{
				LoadPreferences(storage);
				_Enabled = storage.ReadBoolean(STR_Preferences, "Enabled", true);
				_FadeIn = storage.ReadBoolean(STR_Preferences, "FadeIn", true);
				_FadeOut = storage.ReadBoolean(STR_Preferences, "FadeOut", true);
			}
			_Loaded = true;
			ApplyPreferences();
		}

		/// <summary>
		/// Writes the preferences and the hints (HintManager) to the settings.
		/// </summary>
		public void SaveHintManagerSettings()
		{
			EnsureLoaded();
			_HintManager.Save();
			using (DecoupledStorage storage = new DecoupledStorage(STR_Category, _PageName))
			{
				SavePreferences(storage);
				storage.WriteBoolean(STR_Preferences, "Enabled", _Enabled);
				storage.WriteBoolean(STR_Preferences, "FadeIn", _FadeIn);
				storage.WriteBoolean(STR_Preferences, "FadeOut", _FadeOut);
			}
		}

		/// <summary>
		/// The hints by feature, with what the user set for each.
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
			set { EnsureLoaded(); _FadeIn = value; ApplyPreferences(); }
		}

		public bool FadeOut
		{
			get { EnsureLoaded(); return _FadeOut; }
			set { EnsureLoaded(); _FadeOut = value; ApplyPreferences(); }
		}
	}
}
