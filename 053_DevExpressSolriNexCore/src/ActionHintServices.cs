using System;
using System.Drawing;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the action hints' settings (SolriNex.ActionHint): the preferences of
	/// the Hinting\Action Hints options page, read when first asked for.
	/// </summary>
	public sealed class ActionHintServices : Service
	{
		const string STR_Category = "Hinting";
		const string STR_PageName = "Action Hints";
		const string STR_Preferences = "Preferences";

		bool _Loaded;
		bool _Enabled;
		bool _FadeIn;
		bool _FadeOut;
		int _Opacity;
		int _DisplayTime;
		Font _Font;
		readonly FeatureHintManager _HintManager = new FeatureHintManager("ActionHints");

		internal ActionHintServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "ActionHint"; }
		}

		void EnsureLoaded()
		{
			if (!_Loaded)
				InitializeHintManager();
		}

		/// <summary>
		/// Reads the preferences and the hints (HintManager) again from the settings.
		/// </summary>
		public void InitializeHintManager()
		{
			_HintManager.Load();
			using (DecoupledStorage storage = new DecoupledStorage(STR_Category, STR_PageName))
			{
				_Font = new Font(storage.ReadString(STR_Preferences, "FontName", "Impact"), storage.ReadInt32(STR_Preferences, "FontSize", 14));
				_Opacity = storage.ReadInt32(STR_Preferences, "Opacity", 100);
				_Enabled = storage.ReadBoolean(STR_Preferences, "Enabled", true);
				_FadeIn = storage.ReadBoolean(STR_Preferences, "FadeIn", true);
				_FadeOut = storage.ReadBoolean(STR_Preferences, "FadeOut", true);
				_DisplayTime = storage.ReadInt32(STR_Preferences, "DisplayTime", 2000);
			}
			_Loaded = true;
			ApplyToArrow();
		}

		/// <summary>
		/// The action hints' window (Arrow) shows by these preferences.
		/// </summary>
		void ApplyToArrow()
		{
			DevExpress.SolriNex.Helpers.Arrow.DefaultOpacity = _Opacity;
			DevExpress.SolriNex.Helpers.Arrow.FadeIn = _FadeIn;
			DevExpress.SolriNex.Helpers.Arrow.FadeOut = _FadeOut;
			DevExpress.SolriNex.Helpers.Arrow.StayUpTime = _DisplayTime;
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
				storage.WriteString(STR_Preferences, "FontName", _Font.Name);
				storage.WriteInt32(STR_Preferences, "FontSize", (int)Math.Round(_Font.Size));
				storage.WriteInt32(STR_Preferences, "DisplayTime", _DisplayTime);
				storage.WriteInt32(STR_Preferences, "Opacity", _Opacity);
				storage.WriteBoolean(STR_Preferences, "Enabled", _Enabled);
				storage.WriteBoolean(STR_Preferences, "FadeIn", _FadeIn);
				storage.WriteBoolean(STR_Preferences, "FadeOut", _FadeOut);
			}
		}

		/// <summary>
		/// The action hints by feature, with what the user set for each.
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

		public Font Font
		{
			get { EnsureLoaded(); return _Font; }
			set { EnsureLoaded(); _Font = value; }
		}

		/// <summary>
		/// The hint window's opacity in percent.
		/// </summary>
		public int Opacity
		{
			get { EnsureLoaded(); return _Opacity; }
			set { EnsureLoaded(); _Opacity = value; ApplyToArrow(); }
		}

		/// <summary>
		/// How long a hint stays, in milliseconds.
		/// </summary>
		public int DisplayTime
		{
			get { EnsureLoaded(); return _DisplayTime; }
			set { EnsureLoaded(); _DisplayTime = value; ApplyToArrow(); }
		}

		public bool FadeIn
		{
			get { EnsureLoaded(); return _FadeIn; }
			set { EnsureLoaded(); _FadeIn = value; ApplyToArrow(); }
		}

		public bool FadeOut
		{
			get { EnsureLoaded(); return _FadeOut; }
			set { EnsureLoaded(); _FadeOut = value; ApplyToArrow(); }
		}
	}
}
