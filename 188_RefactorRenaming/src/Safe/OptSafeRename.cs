using System.Windows.Forms;
using DevExpress.SolriNex.Core;

namespace Refactor_Renaming.Safe
{
	/// <summary>
	/// Options page under Editor\Refactoring, in its plainest form: a property grid over the
	/// safe rename options. PreparePage shows the stored options, CommitChanges saves them,
	/// and RestoreDefaults only shows the defaults.
	/// </summary>
	public class OptSafeRename : OptionsPage
	{
		PropertyGrid grid;

		public OptSafeRename()
		{
			grid = new PropertyGrid();
			grid.Dock = DockStyle.Fill;
			grid.ToolbarVisible = false;
			Controls.Add(grid);
			PreparePage += OptSafeRename_PreparePage;
			CommitChanges += OptSafeRename_CommitChanges;
			RestoreDefaults += OptSafeRename_RestoreDefaults;
		}

		public static string GetCategory()
		{
			return @"Editor\Refactoring";
		}

		public static string GetPageName()
		{
			return "Safe Rename";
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

		/// <summary>
		/// The storage is disposed once the options are read.
		/// </summary>
		public static SafeRenameOptions LoadOptions()
		{
			using (DecoupledStorage storage = Storage)
				return SafeRenameOptions.LoadFrom(storage);
		}

		void OptSafeRename_PreparePage(object sender, OptionsPageStorageEventArgs ea)
		{
			grid.SelectedObject = SafeRenameOptions.LoadFrom(ea.Storage);
		}

		void OptSafeRename_CommitChanges(object sender, CommitChangesEventArgs ea)
		{
			SafeRenameOptions options = grid.SelectedObject as SafeRenameOptions;
			if (options != null)
				options.Save(ea.Storage);
		}

		void OptSafeRename_RestoreDefaults(object sender, OptionsPageEventArgs ea)
		{
			grid.SelectedObject = SafeRenameOptions.Default;
		}
	}
}
