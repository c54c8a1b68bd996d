using System.Windows.Forms;
using DevExpress.SolriNex.Core;

namespace CR_SmartConstructor
{
	/// <summary>
	/// Options page under Editor\Code Style, in its plainest form: a property grid over the smart
	/// constructor options. PreparePage shows the stored options, CommitChanges saves them, and
	/// RestoreDefaults only shows the defaults.
	/// </summary>
	public class OptSmartConstructor : OptionsPage
	{
		PropertyGrid grid;

		public OptSmartConstructor()
		{
			grid = new PropertyGrid();
			grid.Dock = DockStyle.Fill;
			grid.ToolbarVisible = false;
			Controls.Add(grid);
			PreparePage += OptSmartConstructor_PreparePage;
			CommitChanges += OptSmartConstructor_CommitChanges;
			RestoreDefaults += OptSmartConstructor_RestoreDefaults;
		}

		public static string GetCategory()
		{
			return @"Editor\Code Style";
		}

		public static string GetPageName()
		{
			return "Smart Constructor";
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
		public static SmartConstructorOptions LoadOptions()
		{
			using (DecoupledStorage storage = Storage)
				return SmartConstructorOptions.Load(storage);
		}

		void OptSmartConstructor_PreparePage(object sender, OptionsPageStorageEventArgs ea)
		{
			grid.SelectedObject = SmartConstructorOptions.Load(ea.Storage);
		}

		void OptSmartConstructor_CommitChanges(object sender, CommitChangesEventArgs ea)
		{
			SmartConstructorOptions options = grid.SelectedObject as SmartConstructorOptions;
			if (options != null)
				options.Save(ea.Storage);
		}

		void OptSmartConstructor_RestoreDefaults(object sender, OptionsPageEventArgs ea)
		{
			grid.SelectedObject = SmartConstructorOptions.Default;
		}
	}
}
