using System;
using System.Drawing;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the action hints' settings (SolriNex.ActionHint): the preferences of
	/// the Hinting\Action Hints options page, the font, opacity and display time beside the rest.
	/// </summary>
	public sealed class ActionHintServices : FeatureHintServices
	{
		int _Opacity;
		int _DisplayTime;
		Font _Font;

		internal ActionHintServices() : base("Action Hints", "ActionHints")
		{
		}

		protected internal override string Name
		{
			get { return "ActionHint"; }
		}

		protected override void LoadPreferences(DecoupledStorage storage)
		{
			_Font = new Font(storage.ReadString(STR_Preferences, "FontName", "Impact"), storage.ReadInt32(STR_Preferences, "FontSize", 14));
			_Opacity = storage.ReadInt32(STR_Preferences, "Opacity", 100);
			_DisplayTime = storage.ReadInt32(STR_Preferences, "DisplayTime", 2000);
		}

		protected override void SavePreferences(DecoupledStorage storage)
		{
			storage.WriteString(STR_Preferences, "FontName", _Font.Name);
			storage.WriteInt32(STR_Preferences, "FontSize", (int)Math.Round(_Font.Size));
			storage.WriteInt32(STR_Preferences, "DisplayTime", _DisplayTime);
			storage.WriteInt32(STR_Preferences, "Opacity", _Opacity);
		}

		/// <summary>
		/// The action hints' window (Arrow) shows by these preferences.
		/// </summary>
		protected override void ApplyPreferences()
		{
			DevExpress.SolriNex.Helpers.Arrow.DefaultOpacity = _Opacity;
			DevExpress.SolriNex.Helpers.Arrow.FadeIn = FadeIn;
			DevExpress.SolriNex.Helpers.Arrow.FadeOut = FadeOut;
			DevExpress.SolriNex.Helpers.Arrow.StayUpTime = _DisplayTime;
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
			set { EnsureLoaded(); _Opacity = value; ApplyPreferences(); }
		}

		/// <summary>
		/// How long a hint stays, in milliseconds.
		/// </summary>
		public int DisplayTime
		{
			get { EnsureLoaded(); return _DisplayTime; }
			set { EnsureLoaded(); _DisplayTime = value; ApplyPreferences(); }
		}
	}
}
