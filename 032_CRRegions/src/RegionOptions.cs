/*
 * Keeps the region painting settings (one on/off flag and five colours) in the "General" section
 * of a storage. The field initializers are the defaults: Default is just a new instance, and Load
 * starts from one. Load passes each current value as the fallback, so a null storage or a missing
 * key keeps the default. SaveTo writes all six values and does nothing on a null storage. Both
 * methods use the same key constants, so a key changed in one place changes it for both.
 */
using System.Drawing;
using DevExpress.SolriNex.Core;

namespace CR_Regions
{
	/// <summary>
	/// The region painting settings that the options page shows and the plug-in reads: whether
	/// region directives are painted, and the colors of collapsed and expanded regions that are
	/// not selected (selected ones take the editor's selection colors).
	/// </summary>
	public class RegionOptions
	{
		/// <summary>
		/// Renaming any of these keys means values saved under the old name are no longer found and
		/// the default is used instead.
		/// </summary>
		const string STR_Section = "General";
		const string STR_Enabled = "Enabled";
		const string STR_CollapsedFillColor = "CollapsedFillColor";
		const string STR_CollapsedLineColor = "CollapsedLineColor";
		const string STR_CollapsedTextColor = "CollapsedTextColor";
		const string STR_ExpandedLineColor = "ExpandedLineColor";
		const string STR_ExpandedTextColor = "ExpandedTextColor";

		/// <summary>
		/// These initial values are what a missing key or a null storage falls back to.
		/// </summary>
		bool _Enabled = true;
		Color _CollapsedFillColor = Color.WhiteSmoke;
		Color _CollapsedLineColor = Color.Gray;
		Color _CollapsedTextColor = Color.Gray;
		Color _ExpandedLineColor = Color.Silver;
		Color _ExpandedTextColor = Color.Gray;

		public static RegionOptions Load(DecoupledStorage storage)
		{
			// A new instance, so changing the result never affects an object another caller holds.
			RegionOptions result = Default;
			if (storage == null)
				return result;
			result.Enabled = storage.ReadBoolean(STR_Section, STR_Enabled, result.Enabled);
			result.CollapsedFillColor = storage.ReadColor(STR_Section, STR_CollapsedFillColor, result.CollapsedFillColor);
			result.CollapsedLineColor = storage.ReadColor(STR_Section, STR_CollapsedLineColor, result.CollapsedLineColor);
			result.CollapsedTextColor = storage.ReadColor(STR_Section, STR_CollapsedTextColor, result.CollapsedTextColor);
			result.ExpandedLineColor = storage.ReadColor(STR_Section, STR_ExpandedLineColor, result.ExpandedLineColor);
			result.ExpandedTextColor = storage.ReadColor(STR_Section, STR_ExpandedTextColor, result.ExpandedTextColor);
			return result;
		}

		/// <summary>
		/// Every value is written on each save, even when it still equals its default.
		/// </summary>
		public void SaveTo(DecoupledStorage storage)
		{
			if (storage == null)
				return;
			storage.WriteBoolean(STR_Section, STR_Enabled, Enabled);
			storage.WriteColor(STR_Section, STR_CollapsedFillColor, CollapsedFillColor);
			storage.WriteColor(STR_Section, STR_CollapsedLineColor, CollapsedLineColor);
			storage.WriteColor(STR_Section, STR_CollapsedTextColor, CollapsedTextColor);
			storage.WriteColor(STR_Section, STR_ExpandedLineColor, ExpandedLineColor);
			storage.WriteColor(STR_Section, STR_ExpandedTextColor, ExpandedTextColor);
		}

		/// <summary>
		/// A new object on every read, so no shared mutable default exists.
		/// </summary>
		public static RegionOptions Default
		{
			get { return new RegionOptions(); }
		}

		public bool Enabled
		{
			get { return _Enabled; }
			set { _Enabled = value; }
		}
		/// <summary>
		/// Among these settings only collapsed regions have a fill colour; expanded regions have
		/// only a line colour and a text colour.
		/// </summary>
		public Color CollapsedFillColor
		{
			get { return _CollapsedFillColor; }
			set { _CollapsedFillColor = value; }
		}
		public Color CollapsedLineColor
		{
			get { return _CollapsedLineColor; }
			set { _CollapsedLineColor = value; }
		}
		public Color CollapsedTextColor
		{
			get { return _CollapsedTextColor; }
			set { _CollapsedTextColor = value; }
		}
		public Color ExpandedLineColor
		{
			get { return _ExpandedLineColor; }
			set { _ExpandedLineColor = value; }
		}
		public Color ExpandedTextColor
		{
			get { return _ExpandedTextColor; }
			set { _ExpandedTextColor = value; }
		}
	}
}
