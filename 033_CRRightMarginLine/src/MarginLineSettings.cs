/*
 * Keeps how the right margin line is drawn in the "Settings" section of a storage, using literal
 * key names. The constructor calls ResetToDefaults, so every new instance starts from the
 * defaults. Load takes its fallbacks from a fresh default instance rather than from the current
 * fields, so keys missing from storage always come back as defaults. Save writes all six values.
 * LoadFrom combines constructing an instance with Load.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using DevExpress.SolriNex.Core;

namespace CR_RightMarginLine
{
	/// <summary>
	/// How the right margin line is drawn: whether it shows, after which column, and its width,
	/// colour, opacity (the alpha, 5 to 255) and dash style, kept in the storage of the options page.
	/// </summary>
	public class MarginLineSettings
	{
		const string STR_Section = "Settings";
		bool _Enabled;
		int _MarginColumn;
		int _LineWidth;
		Color _LineColor;
		int _Opacity;
		DashStyle _DashStyle;

		/// <summary>
		/// Every instance starts from the defaults, which Load relies on when it builds its
		/// fallback instance.
		/// </summary>
		public MarginLineSettings()
		{
			ResetToDefaults();
		}

		public static MarginLineSettings LoadFrom(DecoupledStorage storage)
		{
			MarginLineSettings settings = new MarginLineSettings();
			settings.Load(storage);
			return settings;
		}

		/// <summary>
		/// Can also be called later to throw away loaded or edited values: column 80, width 1,
		/// gray, opacity 64, solid.
		/// </summary>
		public void ResetToDefaults()
		{
			_Enabled = true;
			_MarginColumn = 80;
			_LineWidth = 1;
			_LineColor = Color.Gray;
			_Opacity = 64;
			_DashStyle = DashStyle.Solid;
		}

		public void Load(DecoupledStorage storage)
		{
			// Because the fallbacks come from a new instance, a MarginColumn set to 120 and then
			// loaded from a storage without that key becomes 80, not 120.
			MarginLineSettings defaults = new MarginLineSettings();
			_Enabled = storage.ReadBoolean(STR_Section, "Enabled", defaults.Enabled);
			// Load and Save write these key strings separately, so a key changed in one must be
			// changed in the other.
			_MarginColumn = storage.ReadInt32(STR_Section, "MarginColumn", defaults.MarginColumn);
			_LineWidth = storage.ReadInt32(STR_Section, "LineWidth", defaults.LineWidth);
			_LineColor = storage.ReadColor(STR_Section, "LineColor", defaults.LineColor);
			_Opacity = storage.ReadInt32(STR_Section, "Opacity", defaults.Opacity);
			_DashStyle = storage.ReadEnum<DashStyle>(STR_Section, "DashStyle", defaults.DashStyle);
		}

		/// <summary>
		/// All six values are written each time, whether or not they differ from the defaults.
		/// </summary>
		public void Save(DecoupledStorage storage)
		{
			storage.WriteBoolean(STR_Section, "Enabled", _Enabled);
			storage.WriteInt32(STR_Section, "MarginColumn", _MarginColumn);
			storage.WriteInt32(STR_Section, "LineWidth", _LineWidth);
			storage.WriteColor(STR_Section, "LineColor", _LineColor);
			storage.WriteInt32(STR_Section, "Opacity", _Opacity);
			storage.WriteEnum(STR_Section, "DashStyle", _DashStyle);
		}

		public bool Enabled
		{
			get { return _Enabled; }
			set { _Enabled = value; }
		}
		public int MarginColumn
		{
			get { return _MarginColumn; }
			set { _MarginColumn = value; }
		}
		public int LineWidth
		{
			get { return _LineWidth; }
			set { _LineWidth = value; }
		}
		public Color LineColor
		{
			get { return _LineColor; }
			set { _LineColor = value; }
		}
		public int Opacity
		{
			get { return _Opacity; }
			set { _Opacity = value; }
		}
		public DashStyle DashStyle
		{
			get { return _DashStyle; }
			set { _DashStyle = value; }
		}
	}
}
