/*
 * Options page with one check box, shown under the IDE category as VS Helpers. The options
 * framework raises PreparePage to load the box from storage, CommitChanges to write it back and
 * RestoreDefaults to clear it. The static Storage gives other code the same store without a page
 * instance.
 */
using System.Windows.Forms;
using DevExpress.SolriNex.Core;

namespace CR_VSHelpers
{
	/// <summary>
	/// Options page under IDE: whether a project added to the solution
	/// becomes its startup project, stored where VSHelpersPlugIn.LoadSettings reads it.
	/// </summary>
	public class OptVSHelpers : OptionsPage
	{
		/// <summary>
		/// Section and key of the one stored flag; readers of Storage must use the same pair.
		/// </summary>
		const string STR_General = "General";
		const string STR_SetNewProjectsAsStartup = "SetNewProjectsAsStartup";

		CheckBox chkSetNewProjectsAsStartup;

		public OptVSHelpers()
		{
			chkSetNewProjectsAsStartup = new CheckBox();
			chkSetNewProjectsAsStartup.Text = "Set new projects as the startup project";
			chkSetNewProjectsAsStartup.AutoSize = true;
			chkSetNewProjectsAsStartup.Location = new System.Drawing.Point(8, 8);
			Controls.Add(chkSetNewProjectsAsStartup);
			PreparePage += OptVSHelpers_PreparePage;
			CommitChanges += OptVSHelpers_CommitChanges;
			RestoreDefaults += OptVSHelpers_RestoreDefaults;
		}

		public static string GetCategory()
		{
			return "IDE";
		}

		public static string GetPageName()
		{
			return "VS Helpers";
		}

		public static DecoupledStorage Storage
		{
			// Built from the same category and page name as the page itself, so it reaches the
			// store that the page writes.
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

		void OptVSHelpers_PreparePage(object sender, OptionsPageStorageEventArgs ea)
		{
			chkSetNewProjectsAsStartup.Checked = ea.Storage.ReadBoolean(STR_General, STR_SetNewProjectsAsStartup);
		}

		void OptVSHelpers_CommitChanges(object sender, CommitChangesEventArgs ea)
		{
			ea.Storage.WriteBoolean(STR_General, STR_SetNewProjectsAsStartup, chkSetNewProjectsAsStartup.Checked);
		}

		void OptVSHelpers_RestoreDefaults(object sender, OptionsPageEventArgs ea)
		{
			// The default is off; the flag reaches storage only when CommitChanges runs.
			chkSetNewProjectsAsStartup.Checked = false;
		}
	}
}
