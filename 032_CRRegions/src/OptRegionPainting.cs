/*
 * Sets up a property-grid options page over RegionOptions by handing the base page how to load,
 * save and reset the options; this class only gives the page its category, name and storage.
 */
using DevExpress.SolriNex.Core;

namespace CR_Regions
{
	/// <summary>
	/// Options page under Editor\Painting: a property grid over the RegionOptions (SettingsGridOptionsPage).
	/// </summary>
	public class OptRegionPainting : SettingsGridOptionsPage<RegionOptions>
	{
		/// <summary>
		/// The lambda adapts the instance method SaveTo to the (options, storage) shape the base
		/// expects, and Default gives a new instance on each reset.
		/// </summary>
		public OptRegionPainting()
			: base(RegionOptions.Load, (options, storage) => options.SaveTo(storage), () => RegionOptions.Default)
		{
		}

		public static string GetCategory()
		{
			return @"Editor\Painting";
		}

		public static string GetPageName()
		{
			return "Region Painting";
		}

		/// <summary>
		/// It is looked up by the page's own category and name, so the plug-in reading it sees what
		/// the page saved.
		/// </summary>
		public static DecoupledStorage Storage
		{
			get { return SolriNex.Options.GetStorage(GetCategory(), GetPageName()); }
		}

		public override string Category
		{
			get { return GetCategory(); }
		}

		public override string PageName
		{
			get { return GetPageName(); }
		}
	}
}
