using System.Windows.Forms;
using DevExpress.SolriNex.Core;

namespace CR_Regions
{
	/// <summary>
	/// Options page under Editor\Painting, in its plainest form: a property grid over the region
	/// painting options. PreparePage shows the stored options, CommitChanges saves them, and
	/// RestoreDefaults only shows the defaults.
	/// </summary>
	public class OptRegionPainting : OptionsPage
	{
		PropertyGrid grid;

		public OptRegionPainting()
		{
			grid = new PropertyGrid();
			grid.Dock = DockStyle.Fill;
			grid.ToolbarVisible = false;
			Controls.Add(grid);
			PreparePage += OptRegionPainting_PreparePage;
			CommitChanges += OptRegionPainting_CommitChanges;
			RestoreDefaults += OptRegionPainting_RestoreDefaults;
		}

		public static string GetCategory()
		{
			return @"Editor\Painting";
		}

		public static string GetPageName()
		{
			return "Region Painting";
		}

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

		void OptRegionPainting_PreparePage(object sender, OptionsPageStorageEventArgs ea)
		{
			grid.SelectedObject = RegionOptions.Load(ea.Storage);
		}

		void OptRegionPainting_CommitChanges(object sender, CommitChangesEventArgs ea)
		{
			RegionOptions options = grid.SelectedObject as RegionOptions;
			if (options != null)
				options.SaveTo(ea.Storage);
		}

		void OptRegionPainting_RestoreDefaults(object sender, OptionsPageEventArgs ea)
		{
			grid.SelectedObject = RegionOptions.Default;
		}
	}
}
