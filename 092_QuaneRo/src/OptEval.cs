/*
 * An options page shows three startup-screen check boxes and a purchase button, and moves the box
 * values to and from a storage area. The host raises PreparePage to load the values from the
 * Startup section, CommitChanges to save them, and RestoreDefaults to tick all three boxes. These
 * handlers are wired inside InitializeComponent, which is why the constructor must call it.
 * Whether two of the boxes are visible comes from a separate ShownOnce section, which this page
 * reads but never writes. The static Storage property gives other code the same storage, keyed by
 * category and page name, without needing an instance of the page.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using DevExpress.SolriNex.Core;
using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace QuaneRo
{
	public enum EvaluationWindow
	{
		Welcome,
		ThankYou,
		Oops,
		Update
	}

	public class OptEval : OptionsPage
	{
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkShowEvaluationWelcomeOnStartup;
		private System.ComponentModel.Container components = null;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkShowEvaluationThankYouOnStartup;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkShowOopsScreenOnStartup;
		private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnGetSolriNex;

		// Page options
		internal static string STR_Preferences = "Preferences";
		/// <summary>
		/// Section and key names passed to ReadBoolean and WriteBoolean; a read and a write must
		/// use the same pair to reach the same value.
		/// </summary>
		internal static string STR_Startup = "Startup";
		internal static string STR_ShownOnce = "ShownOnce";
		internal static string STR_ShowWelcome = "ShowWelcome";
		internal static string STR_ShowThankYou = "ShowThankYou";
		internal static string STR_ShowOopsScreen = "ShowOopsScreen";

		public OptEval()
		{
			InitializeComponent();
		}
		
		static public string GetCategory()
		{
			return "Core";
		}
		static public string GetPageName()
		{
			return "Evaluation";
		}
		/// <summary>
		/// Uses the same category and page-name pair as the overrides below, so static callers see
		/// what CommitChanges saved.
		/// </summary>
		static public DecoupledStorage Storage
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
		protected override void Initialize()
		{
			base.Initialize();
		}
		private void InitializeComponent()
		{
			this.chkShowEvaluationWelcomeOnStartup = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkShowEvaluationThankYouOnStartup = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkShowOopsScreenOnStartup = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.btnGetSolriNex = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			this.chkShowEvaluationWelcomeOnStartup.Checked = true;
			this.chkShowEvaluationWelcomeOnStartup.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkShowEvaluationWelcomeOnStartup.Location = new System.Drawing.Point(6, 1);
			this.chkShowEvaluationWelcomeOnStartup.Name = "chkShowEvaluationWelcomeOnStartup";
			this.chkShowEvaluationWelcomeOnStartup.Size = new System.Drawing.Size(369, 24);
			this.chkShowEvaluationWelcomeOnStartup.TabIndex = 0;
			this.chkShowEvaluationWelcomeOnStartup.Text = "Show evaluation welcome screen on startup.";
			this.chkShowEvaluationThankYouOnStartup.Checked = true;
			this.chkShowEvaluationThankYouOnStartup.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkShowEvaluationThankYouOnStartup.Location = new System.Drawing.Point(6, 28);
			this.chkShowEvaluationThankYouOnStartup.Name = "chkShowEvaluationThankYouOnStartup";
			this.chkShowEvaluationThankYouOnStartup.Size = new System.Drawing.Size(415, 24);
			this.chkShowEvaluationThankYouOnStartup.TabIndex = 1;
			this.chkShowEvaluationThankYouOnStartup.Text = "Show \"Evaluation Plug-ins Expired\" message on startup.";
			this.chkShowEvaluationThankYouOnStartup.Visible = false;
			this.chkShowOopsScreenOnStartup.Checked = true;
			this.chkShowOopsScreenOnStartup.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkShowOopsScreenOnStartup.Location = new System.Drawing.Point(6, 55);
			this.chkShowOopsScreenOnStartup.Name = "chkShowOopsScreenOnStartup";
			this.chkShowOopsScreenOnStartup.Size = new System.Drawing.Size(415, 24);
			this.chkShowOopsScreenOnStartup.TabIndex = 2;
			this.chkShowOopsScreenOnStartup.Text = "Warn when system time falls before evaluation plug-ins start time.";
			this.chkShowOopsScreenOnStartup.Visible = false;
			this.btnGetSolriNex.Location = new System.Drawing.Point(6, 84);
			this.btnGetSolriNex.Name = "btnGetSolriNex";
			this.btnGetSolriNex.Size = new System.Drawing.Size(116, 23);
			this.btnGetSolriNex.TabIndex = 3;
			this.btnGetSolriNex.Text = "Buy Now!";
			this.btnGetSolriNex.Click += new System.EventHandler(this.btnGetSolriNex_Click);
			this.Controls.Add(this.btnGetSolriNex);
			this.Controls.Add(this.chkShowOopsScreenOnStartup);
			this.Controls.Add(this.chkShowEvaluationThankYouOnStartup);
			this.Controls.Add(this.chkShowEvaluationWelcomeOnStartup);
			this.Name = "OptEval";
			this.Title = "Evaluation PlugIns";
			this.RestoreDefaults += new DevExpress.SolriNex.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptEval_RestoreDefaults);
			this.PreparePage += new DevExpress.SolriNex.Core.OptionsPage.PreparePageEventHandler(this.OptEval_PreparePage);
			this.CommitChanges += new DevExpress.SolriNex.Core.OptionsPage.CommitChangesEventHandler(this.OptEval_CommitChanges);
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);
		}
		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				if( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		private void OptEval_PreparePage(object sender, DevExpress.SolriNex.Core.OptionsPageStorageEventArgs ea)
		{
			// Keys not yet stored fall back to true, matching the designer defaults and
			// RestoreDefaults.
			chkShowEvaluationWelcomeOnStartup.Checked = ea.Storage.ReadBoolean(STR_Startup, STR_ShowWelcome, true);
			chkShowEvaluationThankYouOnStartup.Checked = ea.Storage.ReadBoolean(STR_Startup, STR_ShowThankYou, true);
			chkShowOopsScreenOnStartup.Checked = ea.Storage.ReadBoolean(STR_Startup, STR_ShowOopsScreen, true);
			// Visibility uses the same key names under ShownOnce; a hidden box still has its
			// Checked value loaded and written back.
			chkShowEvaluationThankYouOnStartup.Visible = ea.Storage.ReadBoolean(STR_ShownOnce, STR_ShowThankYou, true);
			chkShowOopsScreenOnStartup.Visible = ea.Storage.ReadBoolean(STR_ShownOnce, STR_ShowOopsScreen, true);
		}
		private void OptEval_CommitChanges(object sender, DevExpress.SolriNex.Core.OptionsPageStorageEventArgs ea)
		{
			// Only the Startup section is written, so the ShownOnce flags stay as they were.
			ea.Storage.WriteBoolean(STR_Startup, STR_ShowWelcome, chkShowEvaluationWelcomeOnStartup.Checked);
			ea.Storage.WriteBoolean(STR_Startup, STR_ShowThankYou, chkShowEvaluationThankYouOnStartup.Checked);
			ea.Storage.WriteBoolean(STR_Startup, STR_ShowOopsScreen, chkShowOopsScreenOnStartup.Checked);
		}
		private void OptEval_RestoreDefaults(object sender, DevExpress.SolriNex.Core.OptionsPageEventArgs ea)
		{
			// Changes only the boxes; storage is updated when CommitChanges later runs.
			chkShowEvaluationWelcomeOnStartup.Checked = true;
			chkShowEvaluationThankYouOnStartup.Checked = true;
			chkShowOopsScreenOnStartup.Checked = true;
		}

		private void btnGetSolriNex_Click(object sender, System.EventArgs e)
		{
			// The message box is owned by the IDE window and tells the user the order page opens
			// after the Options dialog closes.
			SolriNex.ShowURL(EvalWelcomePlugIn.EvalURL);
			MessageBox.Show(SolriNex.IDE, "The order page will be available after you close the Options dialog.", "ZenmeRix");
		}

	}
}
