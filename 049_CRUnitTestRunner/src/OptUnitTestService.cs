/*
 * Edits a UnitTestServiceOptions object through five check boxes and stores it in decoupled
 * storage keyed by the "Unit Testing" category and "Test Runner" page name. The host raises
 * PreparePage, CommitChanges and RestoreDefaults. PreparePage reloads the options and copies them
 * into the boxes. CommitChanges copies the boxes back and saves. RestoreDefaults resets the object
 * and refreshes the boxes. The options object is created lazily by the Options property, which
 * loads it from storage on first access.
 */
namespace CR_UnitTestRunner
{
    using System; 
    using DevExpress.SolriNex.Core;
    using System.ComponentModel;
    using System.Windows.Forms;

    /// <summary>
    /// An options page that allows setup of the Unit Test Service.
    /// </summary>
    [UserLevel(UserLevel.NewUser)]
    public class OptUnitTestService : DevExpress.SolriNex.Core.OptionsPage
    {
        /// <summary>
        /// Called to perform and initialization in derived controls.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Gets the options page category.
        /// </summary>
        /// <returns>The category string.</returns>
        public static string GetCategory()
        {
            // Used as the storage key and by the Category override and FullPath, so changing it
            // moves where settings are read and saved.
            return "Unit Testing";
        }

        /// <summary>
        /// Gets the options page name.
        /// </summary>
        /// <returns>The page name string.</returns>
        public static string GetPageName()
        {
            // Used as the second part of the storage key, by PageName and by FullPath.
            return "Test Runner";
        }

        #region Support Methods
        private void SetControls(UnitTestServiceOptions options)
        {
            // A null object leaves every box as it was.
            if (options == null) return;

            bool enabled = options.Enabled;
            cbEnable.Checked = enabled;
            cbShowIcons.Checked = options.EnableTiles;
            cbUseOutput.Checked = options.UseOutputWindow;
            cbShowVSProgress.Checked = options.ShowVSProgressBar;
		    cbClearAllBeforeRun.Checked = options.ClearAllBeforeRun;
            // Runs after the boxes are set so that option visibility matches the enable state even
            // when setting cbEnable at the start raised no CheckedChanged.
            SetEnabled(enabled);
        }

        private void SetOptions(UnitTestServiceOptions options)
        {
            if (options == null) return;

            // Values are copied even from hidden boxes, so disabling the service keeps the other
            // settings.
            bool enabled = cbEnable.Checked;
            options.Enabled = enabled;
            options.ShowVSProgressBar = cbShowVSProgress.Checked;
            options.UseOutputWindow = cbUseOutput.Checked;
            options.EnableTiles = cbShowIcons.Checked;
            options.ClearAllBeforeRun = cbClearAllBeforeRun.Checked;
        }

        private void SetEnabled(bool enabled)
        {
            foreach (Control control in Controls)
            {
                // Hides rather than disables, and keeps every Label shown, so the "Service
                // options:" heading stays visible when the service is off.
                if (control != cbEnable && !(control is Label)) control.Visible = enabled;
            }
        }

        private void LoadOptions()
        {
            // The Options getter assigns _Options before calling this, so this check passes during
            // lazy creation.
            if (_Options == null) return;

            // Each use of Storage gets storage from the host and disposes it here after the load.
            using (DecoupledStorage storage = Storage)
            {
                _Options.Load(storage);
            }
        }

        private void SaveOptions()
        {
            using (DecoupledStorage storage = Storage)
            {
                // Goes through the Options property, so saving before any load first creates and
                // loads the object.
                Options.Save(storage);
            }
        }
        #endregion

        #region Vars
        private UnitTestServiceOptions _Options;
        #endregion

        #region Properties
        private UnitTestServiceOptions Options
        {
            get
            {
                if (_Options == null)
                {
                    _Options = new UnitTestServiceOptions();
                    // Must follow the assignment above, or LoadOptions would return at its null
                    // check.
                    LoadOptions();
                }
                return _Options;
            }
        }
        #endregion

        #region Event Handlers
        private void OptUnitTestService_PreparePage(object sender, DevExpress.SolriNex.Core.OptionsPageStorageEventArgs ea)
        {
            // On the first prepare _Options is still null, so this does nothing and the Options
            // getter below does the load. Later prepares reread storage and drop unsaved in-memory
            // edits.
            LoadOptions();
            SetControls(Options);
        }

        private void OptUnitTestService_CommitChanges(object sender, DevExpress.SolriNex.Core.CommitChangesEventArgs ea)
        {
            // Boxes must be copied into the object before saving, or the old values would be
            // written.
            SetOptions(Options);
            SaveOptions();
        }

        private void OptUnitTestService_RestoreDefaults(object sender, DevExpress.SolriNex.Core.OptionsPageEventArgs ea)
        {
            // Resets only the in-memory object; nothing reaches storage until CommitChanges.
            Options.Default();
            SetControls(Options);
        }

        private void cbEnable_CheckedChanged(object sender, EventArgs e)
        {
            SetEnabled(cbEnable.Checked);
        }
        #endregion




        /// <summary>
        /// Creates a new instance of the <see cref="OptUnitTestService"/> class.
        /// </summary>
        public OptUnitTestService()
        {
            InitializeComponent();
        }
        #region Component Designer generated code
        /// <summary>
        /// Releases the resources used by the options page.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if( components != null )
                    components.Dispose();
            }
            base.Dispose( disposing );
        }

        private IContainer components;
        private CheckBox cbEnable;
        private CheckBox cbShowIcons;
        private CheckBox cbUseOutput;
        private Label label1;
        private CheckBox cbShowVSProgress;
		private CheckBox cbClearAllBeforeRun;

        /// <summary>
        /// Besides building the boxes, this adds them to Controls, which SetEnabled walks, and
        /// hooks the three host events to the handlers above.
        /// </summary>
        private void InitializeComponent()
        {
            cbEnable = new System.Windows.Forms.CheckBox();
            cbShowIcons = new System.Windows.Forms.CheckBox();
            cbUseOutput = new System.Windows.Forms.CheckBox();
            label1 = new System.Windows.Forms.Label();
            cbShowVSProgress = new System.Windows.Forms.CheckBox();
            cbClearAllBeforeRun = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            SuspendLayout();
            // 
            // cbEnable
            // 
            cbEnable.AutoSize = true;
            cbEnable.Location = new System.Drawing.Point(3, 3);
            cbEnable.Name = "cbEnable";
            cbEnable.Size = new System.Drawing.Size(149, 17);
            cbEnable.TabIndex = 0;
            cbEnable.Text = "Enable Unit Tests Service";
            cbEnable.UseVisualStyleBackColor = true;
            cbEnable.CheckedChanged += new System.EventHandler(cbEnable_CheckedChanged);
            // 
            // cbShowIcons
            // 
            cbShowIcons.AutoSize = true;
            cbShowIcons.Location = new System.Drawing.Point(11, 116);
            cbShowIcons.Name = "cbShowIcons";
            cbShowIcons.Size = new System.Drawing.Size(180, 17);
            cbShowIcons.TabIndex = 1;
            cbShowIcons.Text = "Show test run icons in the editor.";
            cbShowIcons.UseVisualStyleBackColor = true;
            // 
            // cbUseOutput
            // 
            cbUseOutput.AutoSize = true;
            cbUseOutput.Location = new System.Drawing.Point(11, 47);
            cbUseOutput.Name = "cbUseOutput";
            cbUseOutput.Size = new System.Drawing.Size(196, 17);
            cbUseOutput.TabIndex = 2;
            cbUseOutput.Text = "Send test results to Output Window.";
            cbUseOutput.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            label1.Location = new System.Drawing.Point(3, 31);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(99, 13);
            label1.TabIndex = 3;
            label1.Text = "Service options:";
            // 
            // cbShowVSProgress
            // 
            cbShowVSProgress.AutoSize = true;
            cbShowVSProgress.Location = new System.Drawing.Point(11, 70);
            cbShowVSProgress.Name = "cbShowVSProgress";
            cbShowVSProgress.Size = new System.Drawing.Size(286, 17);
            cbShowVSProgress.TabIndex = 4;
            cbShowVSProgress.Text = "Summarize test run results on Visual Studio\'s status bar.";
            cbShowVSProgress.UseVisualStyleBackColor = true;
            // 
            // cbClearAllBeforeRun
            // 
            cbClearAllBeforeRun.AutoSize = true;
            cbClearAllBeforeRun.Location = new System.Drawing.Point(11, 93);
            cbClearAllBeforeRun.Name = "cbClearAllBeforeRun";
            cbClearAllBeforeRun.Size = new System.Drawing.Size(295, 17);
            cbClearAllBeforeRun.TabIndex = 5;
            cbClearAllBeforeRun.Text = "Clear all other test results when running an individual test.";
            cbClearAllBeforeRun.UseVisualStyleBackColor = true;
            // 
            // OptUnitTestService
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            Controls.Add(cbClearAllBeforeRun);
            Controls.Add(cbShowVSProgress);
            Controls.Add(label1);
            Controls.Add(cbUseOutput);
            Controls.Add(cbShowIcons);
            Controls.Add(cbEnable);
            Name = "OptUnitTestService";
            Size = new System.Drawing.Size(436, 266);
            PreparePage += new DevExpress.SolriNex.Core.OptionsPage.PreparePageEventHandler(OptUnitTestService_PreparePage);
            RestoreDefaults += new DevExpress.SolriNex.Core.OptionsPage.RestoreDefaultsEventHandler(OptUnitTestService_RestoreDefaults);
            CommitChanges += new DevExpress.SolriNex.Core.OptionsPage.CommitChangesEventHandler(OptUnitTestService_CommitChanges);
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            ResumeLayout(false);
            PerformLayout();

        }
        #endregion
        #region Helpers

        /// <summary>
        /// Gets the options <see cref="DecoupledStorage"/> for this options page.
        /// </summary>
        /// <returns>The <see cref="DecoupledStorage"/> object.</returns>
        public static DecoupledStorage Storage
        {
            get { return DevExpress.SolriNex.Core.SolriNex.Options.GetStorage(GetCategory(), GetPageName()); }
        }

        /// <summary>
        /// Gets the options page's category.
        /// </summary>
        /// <returns>The category string.</returns>
        public override string Category
        {
            get { return GetCategory(); }
        }

        /// <summary>
        /// Gets the options page's page name.
        /// </summary>
        /// <returns>The page name string.</returns>
        public override string PageName
        {
            get { return GetPageName(); }
        }

        /// <summary>
        /// Gets the options page's fully qualified name.
        /// </summary>
        /// <returns>The full string.</returns>
        public static string FullPath
        {
            // Joins the two names with a single backslash, giving "Unit Testing\Test Runner".
            get { return GetCategory() + "\\" + GetPageName(); }
        }

        /// <summary>
        /// Invokes this options page.
        /// </summary>
        public static void Show()
        {
            // Opens the host options dialog at this page by passing FullPath to the "Options"
            // command.
            DevExpress.SolriNex.Core.SolriNex.Command.Execute("Options", FullPath);
        }


        #endregion
    }
}
