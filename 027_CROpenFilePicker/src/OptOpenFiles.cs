/*
 * Options page that loads the open-files tool window settings from decoupled storage into check
 * boxes, radio buttons and a track bar, writes them back on commit, and resets them on restore
 * defaults. InitializeComponent builds the controls and wires the PreparePage, CommitChanges and
 * RestoreDefaults handlers. Each of these handlers works on the same section and key pairs. After
 * setting the controls, prepare and restore both re-sync the toolbar button group's enabled state
 * and the time label.
 */
using System;

using DevExpress.SolriNex.Core;

using System.Windows.Forms;
namespace CR_OpenFilePicker
{
	/// <summary>
	/// OpenFiles plug-in options page(revised).
	/// </summary>
	[UserLevel(UserLevel.NewUser)]
	public class OptOpenFiles : OptionsPage
	{
		// BEGIN Component Designer-managed code ---------------------------------
		private System.Windows.Forms.GroupBox grpArrangeBy;
		private System.Windows.Forms.RadioButton rbnArrangeByFile;
		private System.Windows.Forms.RadioButton rbnArrangeByProject;
		private System.Windows.Forms.RadioButton rbnArrangeByPath;
		private System.Windows.Forms.GroupBox grpShow;
		private System.Windows.Forms.CheckBox chkShowToolbar;
		private System.Windows.Forms.GroupBox grpVisibleToolbarButtons;
		private System.Windows.Forms.CheckBox chkShowLastHelpPageButton;
		private System.Windows.Forms.CheckBox chkShowStartPageButton;
		private System.Windows.Forms.CheckBox chkShowObjectBrowserButton;
		private System.Windows.Forms.CheckBox chkShowWebBrowserButton;
		/// <summary>
		/// Holds the hot bar delay in seconds, from 0 up to Maximum 900, which is 15 minutes.
		/// Setting Value outside that range throws ArgumentOutOfRangeException, so a stored
		/// HotBarAdvance must fall within 0..900.
		/// </summary>
		private System.Windows.Forms.TrackBar tkbrTimePassedSinceLastModify;
		private System.Windows.Forms.GroupBox grpHotBar;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label lblHotBarSeconds;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label lblFadeAway;
		private System.Windows.Forms.CheckBox chkShowStatusBar;
		// END Component Designer-managed code -----------------------------------

		/// <summary>
		/// Returns the class name of the options category.
		/// </summary>
		/// <returns>A class name.</returns>
		public static string GetCategory()
		{
			// Together with the page name, this string selects the storage location in the Storage
			// property. Renaming it points the page at a different set of stored settings.
			return "Tool Windows";
		}
		/// <summary>
		/// Returns the name of the options page.
		/// </summary>
		/// <returns>A page name.</returns>
		public static string GetPageName()
		{
			return "Open Files";
		}
		/// <summary>
		/// Gets the same storage the page handlers receive, so the settings can be read without an
		/// instance of the page.
		/// </summary>
		public static DecoupledStorage Storage
		{
			get
			{
				return SolriNex.Options.GetStorage(GetCategory(), GetPageName());
			}
		}
		/// <summary>
		/// Returns the class name of the assigned options category.
		/// </summary>
		public override string Category
		{
			get
			{
				return GetCategory();
			}
		}
		/// <summary>
		/// Returns the name of this options page.
		/// </summary>
		public override string PageName
		{
			get
			{
				return GetPageName();
			}
		}
		public OptOpenFiles()
		{
			InitializeComponent();
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(OptOpenFiles));
			this.grpArrangeBy = new System.Windows.Forms.GroupBox();
			this.rbnArrangeByPath = new System.Windows.Forms.RadioButton();
			this.rbnArrangeByProject = new System.Windows.Forms.RadioButton();
			this.rbnArrangeByFile = new System.Windows.Forms.RadioButton();
			this.grpShow = new System.Windows.Forms.GroupBox();
			this.chkShowStatusBar = new System.Windows.Forms.CheckBox();
			this.chkShowToolbar = new System.Windows.Forms.CheckBox();
			this.grpVisibleToolbarButtons = new System.Windows.Forms.GroupBox();
			this.chkShowObjectBrowserButton = new System.Windows.Forms.CheckBox();
			this.chkShowWebBrowserButton = new System.Windows.Forms.CheckBox();
			this.chkShowLastHelpPageButton = new System.Windows.Forms.CheckBox();
			this.chkShowStartPageButton = new System.Windows.Forms.CheckBox();
			this.grpHotBar = new System.Windows.Forms.GroupBox();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.lblHotBarSeconds = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.tkbrTimePassedSinceLastModify = new System.Windows.Forms.TrackBar();
			this.lblFadeAway = new System.Windows.Forms.Label();
			this.grpArrangeBy.SuspendLayout();
			this.grpShow.SuspendLayout();
			this.grpVisibleToolbarButtons.SuspendLayout();
			this.grpHotBar.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.tkbrTimePassedSinceLastModify)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// grpArrangeBy
			// 
			this.grpArrangeBy.Controls.Add(this.rbnArrangeByPath);
			this.grpArrangeBy.Controls.Add(this.rbnArrangeByProject);
			this.grpArrangeBy.Controls.Add(this.rbnArrangeByFile);
			this.grpArrangeBy.Location = new System.Drawing.Point(4, 207);
			this.grpArrangeBy.Name = "grpArrangeBy";
			this.grpArrangeBy.Size = new System.Drawing.Size(184, 97);
			this.grpArrangeBy.TabIndex = 2;
			this.grpArrangeBy.TabStop = false;
			this.grpArrangeBy.Text = "Arrange Files By";
			// 
			// rbnArrangeByPath
			// 
			this.rbnArrangeByPath.Location = new System.Drawing.Point(10, 65);
			this.rbnArrangeByPath.Name = "rbnArrangeByPath";
			this.rbnArrangeByPath.Size = new System.Drawing.Size(117, 24);
			this.rbnArrangeByPath.TabIndex = 2;
			this.rbnArrangeByPath.Text = "Path";
			// 
			// rbnArrangeByProject
			// 
			this.rbnArrangeByProject.Location = new System.Drawing.Point(10, 41);
			this.rbnArrangeByProject.Name = "rbnArrangeByProject";
			this.rbnArrangeByProject.Size = new System.Drawing.Size(117, 24);
			this.rbnArrangeByProject.TabIndex = 1;
			this.rbnArrangeByProject.Text = "Project";
			// 
			// rbnArrangeByFile
			// 
			this.rbnArrangeByFile.Location = new System.Drawing.Point(10, 17);
			this.rbnArrangeByFile.Name = "rbnArrangeByFile";
			this.rbnArrangeByFile.Size = new System.Drawing.Size(117, 24);
			this.rbnArrangeByFile.TabIndex = 0;
			this.rbnArrangeByFile.Text = "File name";
			// 
			// grpShow
			// 
			this.grpShow.Controls.Add(this.chkShowStatusBar);
			this.grpShow.Controls.Add(this.chkShowToolbar);
			this.grpShow.Location = new System.Drawing.Point(4, 3);
			this.grpShow.Name = "grpShow";
			this.grpShow.Size = new System.Drawing.Size(184, 72);
			this.grpShow.TabIndex = 0;
			this.grpShow.TabStop = false;
			this.grpShow.Text = "Show";
			// 
			// chkShowStatusBar
			// 
			this.chkShowStatusBar.Location = new System.Drawing.Point(10, 40);
			this.chkShowStatusBar.Name = "chkShowStatusBar";
			this.chkShowStatusBar.Size = new System.Drawing.Size(158, 24);
			this.chkShowStatusBar.TabIndex = 1;
			this.chkShowStatusBar.Text = "Status bar";
			// 
			// chkShowToolbar
			// 
			this.chkShowToolbar.Location = new System.Drawing.Point(9, 15);
			this.chkShowToolbar.Name = "chkShowToolbar";
			this.chkShowToolbar.Size = new System.Drawing.Size(159, 24);
			this.chkShowToolbar.TabIndex = 0;
			this.chkShowToolbar.Text = "Toolbar";
			this.chkShowToolbar.CheckedChanged += new System.EventHandler(this.chkShowToolbar_CheckedChanged);
			// 
			// grpVisibleToolbarButtons
			// 
			this.grpVisibleToolbarButtons.Controls.Add(this.chkShowObjectBrowserButton);
			this.grpVisibleToolbarButtons.Controls.Add(this.chkShowWebBrowserButton);
			this.grpVisibleToolbarButtons.Controls.Add(this.chkShowLastHelpPageButton);
			this.grpVisibleToolbarButtons.Controls.Add(this.chkShowStartPageButton);
			this.grpVisibleToolbarButtons.Location = new System.Drawing.Point(4, 81);
			this.grpVisibleToolbarButtons.Name = "grpVisibleToolbarButtons";
			this.grpVisibleToolbarButtons.Size = new System.Drawing.Size(184, 120);
			this.grpVisibleToolbarButtons.TabIndex = 1;
			this.grpVisibleToolbarButtons.TabStop = false;
			this.grpVisibleToolbarButtons.Text = "Visible Toolbar Buttons";
			// 
			// chkShowObjectBrowserButton
			// 
			this.chkShowObjectBrowserButton.Location = new System.Drawing.Point(10, 88);
			this.chkShowObjectBrowserButton.Name = "chkShowObjectBrowserButton";
			this.chkShowObjectBrowserButton.Size = new System.Drawing.Size(136, 24);
			this.chkShowObjectBrowserButton.TabIndex = 3;
			this.chkShowObjectBrowserButton.Text = "Object Browser";
			// 
			// chkShowWebBrowserButton
			// 
			this.chkShowWebBrowserButton.Location = new System.Drawing.Point(10, 64);
			this.chkShowWebBrowserButton.Name = "chkShowWebBrowserButton";
			this.chkShowWebBrowserButton.Size = new System.Drawing.Size(136, 24);
			this.chkShowWebBrowserButton.TabIndex = 2;
			this.chkShowWebBrowserButton.Text = "Web browser";
			// 
			// chkShowLastHelpPageButton
			// 
			this.chkShowLastHelpPageButton.Location = new System.Drawing.Point(10, 40);
			this.chkShowLastHelpPageButton.Name = "chkShowLastHelpPageButton";
			this.chkShowLastHelpPageButton.Size = new System.Drawing.Size(136, 24);
			this.chkShowLastHelpPageButton.TabIndex = 1;
			this.chkShowLastHelpPageButton.Text = "Last help page";
			// 
			// chkShowStartPageButton
			// 
			this.chkShowStartPageButton.Location = new System.Drawing.Point(10, 16);
			this.chkShowStartPageButton.Name = "chkShowStartPageButton";
			this.chkShowStartPageButton.Size = new System.Drawing.Size(136, 24);
			this.chkShowStartPageButton.TabIndex = 0;
			this.chkShowStartPageButton.Text = "Start page";
			// 
			// grpHotBar
			// 
			this.grpHotBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.grpHotBar.Controls.Add(this.pictureBox1);
			this.grpHotBar.Controls.Add(this.lblHotBarSeconds);
			this.grpHotBar.Controls.Add(this.label4);
			this.grpHotBar.Controls.Add(this.tkbrTimePassedSinceLastModify);
			this.grpHotBar.Controls.Add(this.lblFadeAway);
			this.grpHotBar.Location = new System.Drawing.Point(200, 3);
			this.grpHotBar.Name = "grpHotBar";
			this.grpHotBar.Size = new System.Drawing.Size(320, 141);
			this.grpHotBar.TabIndex = 3;
			this.grpHotBar.TabStop = false;
			this.grpHotBar.Text = "Hot Bar";
			// 
			// pictureBox1
			// 
			this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(13, 21);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(19, 19);
			this.pictureBox1.TabIndex = 5;
			this.pictureBox1.TabStop = false;
			// 
			// lblHotBarSeconds
			// 
			this.lblHotBarSeconds.AutoSize = true;
			this.lblHotBarSeconds.Location = new System.Drawing.Point(200, 25);
			this.lblHotBarSeconds.Name = "lblHotBarSeconds";
			this.lblHotBarSeconds.Size = new System.Drawing.Size(12, 18);
			this.lblHotBarSeconds.TabIndex = 4;
			this.lblHotBarSeconds.Text = "0";
			// 
			// label4
			// 
			this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(218, 96);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(96, 18);
			this.label4.TabIndex = 3;
			this.label4.Text = "0 to 15 minutes";
			this.label4.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// tkbrTimePassedSinceLastModify
			// 
			this.tkbrTimePassedSinceLastModify.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.tkbrTimePassedSinceLastModify.Location = new System.Drawing.Point(16, 48);
			this.tkbrTimePassedSinceLastModify.Maximum = 900;
			this.tkbrTimePassedSinceLastModify.Name = "tkbrTimePassedSinceLastModify";
			this.tkbrTimePassedSinceLastModify.Size = new System.Drawing.Size(296, 69);
			this.tkbrTimePassedSinceLastModify.SmallChange = 100;
			this.tkbrTimePassedSinceLastModify.TabIndex = 1;
			this.tkbrTimePassedSinceLastModify.TickFrequency = 60;
			this.tkbrTimePassedSinceLastModify.Scroll += new System.EventHandler(this.tkbrTimePassedSinceLastModify_Scroll);
			// 
			// lblFadeAway
			// 
			this.lblFadeAway.AutoSize = true;
			this.lblFadeAway.Location = new System.Drawing.Point(36, 24);
			this.lblFadeAway.Name = "lblFadeAway";
			this.lblFadeAway.Size = new System.Drawing.Size(161, 18);
			this.lblFadeAway.TabIndex = 0;
			this.lblFadeAway.Text = "Fade away after modify in:";
			// 
			// OptOpenFiles
			// 
			this.Controls.Add(this.grpHotBar);
			this.Controls.Add(this.grpVisibleToolbarButtons);
			this.Controls.Add(this.grpShow);
			this.Controls.Add(this.grpArrangeBy);
			this.Name = "OptOpenFiles";
			this.RestoreDefaults += new DevExpress.SolriNex.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptOpenFiles_RestoreDefaults);
			this.PreparePage += new DevExpress.SolriNex.Core.OptionsPage.PreparePageEventHandler(this.OptOpenFiles_PreparePage);
			this.CommitChanges += new DevExpress.SolriNex.Core.OptionsPage.CommitChangesEventHandler(this.OptOpenFiles_CommitChanges);
			this.grpArrangeBy.ResumeLayout(false);
			this.grpShow.ResumeLayout(false);
			this.grpVisibleToolbarButtons.ResumeLayout(false);
			this.grpHotBar.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.tkbrTimePassedSinceLastModify)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		#region SolriNex Options storage support
		/// <summary>
		/// Initializes the controls in this option page using decoupled storage.
		/// </summary>
		/// <param name="sender">Always the Actions Manager.  This param is 
		/// part of a standard Component Designer event signature and can
		/// be safely ignored.</param>
		/// <param name="e">Container for our decoupled storage.</param>
		private void OptOpenFiles_PreparePage(object sender, DevExpress.SolriNex.Core.OptionsPageStorageEventArgs e)
		{
			// Show 
			chkShowToolbar.Checked = e.Storage.ReadBoolean("Show", "Toolbar", true);
			// The fallback values passed here match the ones RestoreDefaults assigns, and the two
			// must be kept in step.
			chkShowStatusBar.Checked = e.Storage.ReadBoolean("Show", "StatusBar", true);
			// Arrange files by
			rbnArrangeByPath.Checked = e.Storage.ReadBoolean("ArrangeBy", "Path", false);
			rbnArrangeByProject.Checked = e.Storage.ReadBoolean("ArrangeBy", "Project", false);
			// The radio buttons share one group box, so setting one to true clears the others.
			// File is set last and wins if stored data marks more than one; for example, Path=true
			// and File=true leaves File checked.
			rbnArrangeByFile.Checked = e.Storage.ReadBoolean("ArrangeBy", "File", true);		
			// Visible toolbar buttons
			chkShowStartPageButton.Checked = e.Storage.ReadBoolean("VisibleToolbarButtons", "StartPage", true);
			chkShowLastHelpPageButton.Checked = e.Storage.ReadBoolean("VisibleToolbarButtons", "LastHelpPage", true);
			chkShowWebBrowserButton.Checked = e.Storage.ReadBoolean("VisibleToolbarButtons", "WebBrowser", false);
			chkShowObjectBrowserButton.Checked = e.Storage.ReadBoolean("VisibleToolbarButtons", "ObjectBrowser", false);
			// Track bar
			tkbrTimePassedSinceLastModify.Value = e.Storage.ReadInt32("Stats", "HotBarAdvance", 300);
			// Enable toolbar button's group box
			EnableShowToolbarButtonsGroupBox();
			// Assigning Checked raises CheckedChanged only if the value changes, and assigning
			// Value in code does not raise Scroll. Both refreshes are therefore called explicitly.
			UpdateTimeLabels();
		}
		/// <summary>
		/// Stores the state of this option page's controls for later retrieval.
		/// </summary>
		/// <param name="sender">Always the Actions Manager.  This param is 
		/// part of a standard Component Designer event signature and can
		/// be safely ignored.</param>
		/// <param name="e">Container for our decoupled storage.</param>
		private void OptOpenFiles_CommitChanges(object sender, DevExpress.SolriNex.Core.OptionsPageStorageEventArgs e)
		{
			// Show 
			e.Storage.WriteBoolean("Show", "Toolbar", chkShowToolbar.Checked);
			e.Storage.WriteBoolean("Show", "StatusBar", chkShowStatusBar.Checked);
			// Arrange files by
			e.Storage.WriteBoolean("ArrangeBy", "Path", rbnArrangeByPath.Checked);
			// All three ArrangeBy flags are written, so exactly one of them is true on the next
			// read.
			e.Storage.WriteBoolean("ArrangeBy", "Project", rbnArrangeByProject.Checked);
			e.Storage.WriteBoolean("ArrangeBy", "File", rbnArrangeByFile.Checked);
			// Visible toolbar buttons
			e.Storage.WriteBoolean("VisibleToolbarButtons", "LastHelpPage", chkShowLastHelpPageButton.Checked);
			// The button flags are saved even while their group is disabled, so they survive
			// turning the toolbar off and on again.
			e.Storage.WriteBoolean("VisibleToolbarButtons", "ObjectBrowser", chkShowObjectBrowserButton.Checked);
			e.Storage.WriteBoolean("VisibleToolbarButtons", "StartPage", chkShowStartPageButton.Checked);
			e.Storage.WriteBoolean("VisibleToolbarButtons", "WebBrowser", chkShowWebBrowserButton.Checked);
			// Track bar
			e.Storage.WriteInt32("Stats", "HotBarAdvance", tkbrTimePassedSinceLastModify.Value);
		}
		#endregion

		#region Events Handlers
		/// <summary>
		/// Toggles the availability of the form controls.
		/// </summary>
		private void chkShowToolbar_CheckedChanged(object sender, System.EventArgs e)
		{
			// This also runs when PreparePage or RestoreDefaults change the toolbar check box.
			EnableShowToolbarButtonsGroupBox();
		}
		#endregion

		#region Private methods
		private void EnableShowToolbarButtonsGroupBox()
		{
			// Disabling the group box disables its check boxes but keeps their Checked state,
			// which is still committed.
			grpVisibleToolbarButtons.Enabled = chkShowToolbar.Checked;
		}
		#endregion

		/// <summary>
		/// Restore options page defaults.
		/// </summary>
		private void OptOpenFiles_RestoreDefaults(object sender, DevExpress.SolriNex.Core.OptionsPageEventArgs e)
		{
			// Restore all CheckBox and RadioButton controls to their default values.
			chkShowToolbar.Checked = true;
			chkShowStatusBar.Checked = true;

			rbnArrangeByPath.Checked = false;
			rbnArrangeByProject.Checked = false;			
			rbnArrangeByFile.Checked = true;

			chkShowStartPageButton.Checked = true;
			chkShowLastHelpPageButton.Checked = true;
			chkShowWebBrowserButton.Checked = false;
			chkShowObjectBrowserButton.Checked = false;

			// 300 seconds is 5 minutes.
			tkbrTimePassedSinceLastModify.Value = 300;
			// Enable toolbar button's group box
			EnableShowToolbarButtonsGroupBox();
			UpdateTimeLabels();
		}

		private void UpdateTimeLabels()
		{
			// Splits the seconds using integer division and remainder. For example, 300 gives "5
			// min., 0 sec." and 125 gives "2 min., 5 sec.".
			lblHotBarSeconds.Text = String.Format("{0} min., {1} sec.", tkbrTimePassedSinceLastModify.Value / 60, tkbrTimePassedSinceLastModify.Value % 60);
		}
		/// <summary>
		/// Scroll is raised only when the user moves the slider. Arrow keys step by SmallChange,
		/// which is 100 seconds.
		/// </summary>
		private void tkbrTimePassedSinceLastModify_Scroll(object sender, System.EventArgs e)
		{
			UpdateTimeLabels();
		}
	}
}
