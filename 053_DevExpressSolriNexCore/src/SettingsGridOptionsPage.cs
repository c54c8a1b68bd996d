using System;
using System.Windows.Forms;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// An options page in its plainest form: a property grid over a settings object. PreparePage
	/// shows the settings loaded from the page's storage, CommitChanges saves the shown settings
	/// to it, and RestoreDefaults only shows the defaults.
	/// </summary>
	public abstract class SettingsGridOptionsPage<T> : OptionsPage where T : class
	{
		PropertyGrid grid;
		Func<DecoupledStorage, T> load;
		Action<T, DecoupledStorage> save;
		Func<T> defaults;

		protected SettingsGridOptionsPage(Func<DecoupledStorage, T> load, Action<T, DecoupledStorage> save, Func<T> defaults)
		{
			this.load = load;
			this.save = save;
			this.defaults = defaults;
			grid = new PropertyGrid();
			grid.Dock = DockStyle.Fill;
			grid.ToolbarVisible = false;
			Controls.Add(grid);
			PreparePage += SettingsGridOptionsPage_PreparePage;
			CommitChanges += SettingsGridOptionsPage_CommitChanges;
			RestoreDefaults += SettingsGridOptionsPage_RestoreDefaults;
		}

		void SettingsGridOptionsPage_PreparePage(object sender, OptionsPageStorageEventArgs ea)
		{
			grid.SelectedObject = load(ea.Storage);
		}

		void SettingsGridOptionsPage_CommitChanges(object sender, CommitChangesEventArgs ea)
		{
			T settings = grid.SelectedObject as T;
			if (settings != null)
				save(settings, ea.Storage);
		}

		void SettingsGridOptionsPage_RestoreDefaults(object sender, OptionsPageEventArgs ea)
		{
			grid.SelectedObject = defaults();
		}
	}
}
