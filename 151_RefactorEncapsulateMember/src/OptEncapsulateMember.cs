using System.Windows.Forms;
using DevExpress.SolriNex.Core;

namespace Refactor_EncapsulateMember
{
	/// <summary>
	/// Options page under Editor\Refactoring, in its plainest form: a property grid over the
	/// encapsulate member options. PreparePage shows the stored options, CommitChanges saves them,
	/// and RestoreDefaults only shows the defaults.
	/// </summary>
	public class OptEncapsulateMember : OptionsPage
	{
		PropertyGrid grid;

		public OptEncapsulateMember()
		{
			grid = new PropertyGrid();
			grid.Dock = DockStyle.Fill;
			grid.ToolbarVisible = false;
			Controls.Add(grid);
			PreparePage += OptEncapsulateMember_PreparePage;
			CommitChanges += OptEncapsulateMember_CommitChanges;
			RestoreDefaults += OptEncapsulateMember_RestoreDefaults;
		}

		public static string GetCategory()
		{
			return @"Editor\Refactoring";
		}

		public static string GetPageName()
		{
			return "Encapsulate Member";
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

		void OptEncapsulateMember_PreparePage(object sender, OptionsPageStorageEventArgs ea)
		{
			grid.SelectedObject = EncapsulateMemberOptions.LoadFrom(ea.Storage);
		}

		void OptEncapsulateMember_CommitChanges(object sender, CommitChangesEventArgs ea)
		{
			EncapsulateMemberOptions options = grid.SelectedObject as EncapsulateMemberOptions;
			if (options != null)
				options.Save(ea.Storage);
		}

		void OptEncapsulateMember_RestoreDefaults(object sender, OptionsPageEventArgs ea)
		{
			grid.SelectedObject = EncapsulateMemberOptions.Default;
		}
	}
}
