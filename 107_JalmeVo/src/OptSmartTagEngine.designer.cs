namespace JalmeVo {
    public class OptSmartTagEngine : DevExpress.SolriNex.Core.OptionsPage {
        #region Consts

        const int INT_DefaultSmartTagWaitTime = 250;
        const int INT_MaxSmartTagWaitTime = 10000;
        const int INT_MinSmartTagWaitTime = 70;

        #endregion

        #region Fields

        System.ComponentModel.Container components = null;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkEnableSmartTags;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkEnableSmartTagsWhileDebugging;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkThreeDots;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkVs2005SmartTags;
        private System.Windows.Forms.Label lblVs2005SmartTags;
        private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit edSmartTagWaitTime;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private JalmeVo.SmartTagAppearanceSettings asIconSettings;
        private System.Windows.Forms.Label label2;
        private JalmeVo.SmartTagAppearanceSettings asRecRefactoringIconSettings;
        private System.Windows.Forms.GroupBox groupBox1;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkShowMenuWhenSingle;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkExecuteWhenSingle;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkShowMsg;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label1;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkAddToContextMenu;
        private System.Windows.Forms.GroupBox groupBox2;

        #endregion

        #region Constructor(s)

        public OptSmartTagEngine() {
            InitializeComponent();
        }

        #endregion

        #region Methods

        #region Designer Block

        private void InitializeComponent() {
            this.chkEnableSmartTagsWhileDebugging = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkThreeDots = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkVs2005SmartTags = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.lblVs2005SmartTags = new System.Windows.Forms.Label();
            this.edSmartTagWaitTime = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
            this.label4 = new System.Windows.Forms.Label();
            this.chkEnableSmartTags = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.label3 = new System.Windows.Forms.Label();
            this.asIconSettings = new JalmeVo.SmartTagAppearanceSettings();
            this.label2 = new System.Windows.Forms.Label();
            this.asRecRefactoringIconSettings = new JalmeVo.SmartTagAppearanceSettings();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.chkShowMenuWhenSingle = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkExecuteWhenSingle = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkShowMsg = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.chkAddToContextMenu = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnableSmartTagsWhileDebugging.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkThreeDots.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkVs2005SmartTags.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edSmartTagWaitTime.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnableSmartTags.Properties)).BeginInit();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkShowMenuWhenSingle.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkExecuteWhenSingle.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkShowMsg.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkAddToContextMenu.Properties)).BeginInit();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // chkEnableSmartTagsWhileDebugging
            // 
            this.chkEnableSmartTagsWhileDebugging.Location = new System.Drawing.Point(4, 42);
            this.chkEnableSmartTagsWhileDebugging.Name = "chkEnableSmartTagsWhileDebugging";
            this.chkEnableSmartTagsWhileDebugging.Properties.Caption = "Enable ZenmeRix smart tags while debugging";
            this.chkEnableSmartTagsWhileDebugging.Size = new System.Drawing.Size(516, 18);
            this.chkEnableSmartTagsWhileDebugging.TabIndex = 1;
            // 
            // chkThreeDots
            // 
            this.chkThreeDots.Location = new System.Drawing.Point(30, 158);
            this.chkThreeDots.Name = "chkThreeDots";
            this.chkThreeDots.Properties.Caption = "Use ZenmeRix smart tags (the three dots)";
            this.chkThreeDots.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(-1));
            this.chkThreeDots.Properties.RadioGroupIndex = 1;
            this.chkThreeDots.Size = new System.Drawing.Size(476, 18);
            this.chkThreeDots.TabIndex = 7;
            this.chkThreeDots.TabStop = false;
            // 
            // chkVs2005SmartTags
            // 
            this.chkVs2005SmartTags.EditValue = true;
            this.chkVs2005SmartTags.Location = new System.Drawing.Point(30, 135);
            this.chkVs2005SmartTags.Name = "chkVs2005SmartTags";
            this.chkVs2005SmartTags.Properties.Caption = "Use Visual Studio smart tags";
            this.chkVs2005SmartTags.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(-1));
            this.chkVs2005SmartTags.Properties.RadioGroupIndex = 1;
            this.chkVs2005SmartTags.Size = new System.Drawing.Size(476, 18);
            this.chkVs2005SmartTags.TabIndex = 6;
            this.chkVs2005SmartTags.CheckedChanged += new System.EventHandler(this.chkThreeDots_CheckedChanged);
            // 
            // lblVs2005SmartTags
            // 
            this.lblVs2005SmartTags.AutoSize = true;
            this.lblVs2005SmartTags.Location = new System.Drawing.Point(6, 116);
            this.lblVs2005SmartTags.Name = "lblVs2005SmartTags";
            this.lblVs2005SmartTags.Size = new System.Drawing.Size(167, 13);
            this.lblVs2005SmartTags.TabIndex = 5;
            this.lblVs2005SmartTags.Text = "In Visual Studio 2005 and greater:";
            this.lblVs2005SmartTags.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // edSmartTagWaitTime
            // 
            this.edSmartTagWaitTime.EditValue = "1500";
            this.edSmartTagWaitTime.Location = new System.Drawing.Point(197, 88);
            this.edSmartTagWaitTime.Name = "edSmartTagWaitTime";
            this.edSmartTagWaitTime.Size = new System.Drawing.Size(44, 20);
            this.edSmartTagWaitTime.TabIndex = 3;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(246, 91);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(20, 13);
            this.label4.TabIndex = 4;
            this.label4.Text = "ms";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // chkEnableSmartTags
            // 
            this.chkEnableSmartTags.Location = new System.Drawing.Point(4, 20);
            this.chkEnableSmartTags.Name = "chkEnableSmartTags";
            this.chkEnableSmartTags.Properties.Caption = "Enable ZenmeRix smart tags";
            this.chkEnableSmartTags.Size = new System.Drawing.Size(262, 18);
            this.chkEnableSmartTags.TabIndex = 0;
            this.chkEnableSmartTags.CheckedChanged += new System.EventHandler(this.chkEnableSmartTags_CheckedChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(3, 92);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(170, 13);
            this.label3.TabIndex = 2;
            this.label3.Text = "Show smart tags after VS idle time:";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // asIconSettings
            // 
            this.asIconSettings.BorderColor = System.Drawing.Color.Red;
            this.asIconSettings.CircleColor = System.Drawing.Color.LightCoral;
            this.asIconSettings.CircleOpacity = 0;
            this.asIconSettings.Location = new System.Drawing.Point(6, 29);
            this.asIconSettings.Name = "asIconSettings";
            this.asIconSettings.Size = new System.Drawing.Size(236, 148);
            this.asIconSettings.TabIndex = 8;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label2.Location = new System.Drawing.Point(259, 13);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(157, 13);
            this.label2.TabIndex = 10;
            this.label2.Text = "Recommended operations:";
            // 
            // asRecRefactoringIconSettings
            // 
            this.asRecRefactoringIconSettings.BorderColor = System.Drawing.Color.Red;
            this.asRecRefactoringIconSettings.CircleColor = System.Drawing.Color.LightCoral;
            this.asRecRefactoringIconSettings.CircleOpacity = 0;
            this.asRecRefactoringIconSettings.Location = new System.Drawing.Point(262, 29);
            this.asRecRefactoringIconSettings.Name = "asRecRefactoringIconSettings";
            this.asRecRefactoringIconSettings.Size = new System.Drawing.Size(236, 148);
            this.asRecRefactoringIconSettings.TabIndex = 11;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.chkShowMenuWhenSingle);
            this.groupBox1.Controls.Add(this.chkExecuteWhenSingle);
            this.groupBox1.Controls.Add(this.chkShowMsg);
            this.groupBox1.Controls.Add(this.label7);
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.groupBox1.Location = new System.Drawing.Point(0, 182);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(530, 115);
            this.groupBox1.TabIndex = 12;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "When the smart tag key is pressed";
            // 
            // chkShowMenuWhenSingle
            // 
            this.chkShowMenuWhenSingle.Location = new System.Drawing.Point(30, 91);
            this.chkShowMenuWhenSingle.Name = "chkShowMenuWhenSingle";
            this.chkShowMenuWhenSingle.Properties.Caption = "Show the available provider on a menu";
            this.chkShowMenuWhenSingle.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(-1));
            this.chkShowMenuWhenSingle.Properties.RadioGroupIndex = 2;
            this.chkShowMenuWhenSingle.Size = new System.Drawing.Size(406, 18);
            this.chkShowMenuWhenSingle.TabIndex = 4;
            this.chkShowMenuWhenSingle.TabStop = false;
            // 
            // chkExecuteWhenSingle
            // 
            this.chkExecuteWhenSingle.EditValue = true;
            this.chkExecuteWhenSingle.Location = new System.Drawing.Point(30, 68);
            this.chkExecuteWhenSingle.Name = "chkExecuteWhenSingle";
            this.chkExecuteWhenSingle.Properties.Caption = "Execute the provider immediately";
            this.chkExecuteWhenSingle.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(-1));
            this.chkExecuteWhenSingle.Properties.RadioGroupIndex = 2;
            this.chkExecuteWhenSingle.Size = new System.Drawing.Size(457, 18);
            this.chkExecuteWhenSingle.TabIndex = 3;
            // 
            // chkShowMsg
            // 
            this.chkShowMsg.Location = new System.Drawing.Point(207, 24);
            this.chkShowMsg.Name = "chkShowMsg";
            this.chkShowMsg.Properties.Caption = "Show notification";
            this.chkShowMsg.Size = new System.Drawing.Size(138, 18);
            this.chkShowMsg.TabIndex = 1;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(12, 26);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(173, 13);
            this.label7.TabIndex = 0;
            this.label7.Text = "If there are no operations available:";
            this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(12, 49);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(161, 13);
            this.label6.TabIndex = 2;
            this.label6.Text = "If only one operation is available:";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 3);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(425, 13);
            this.label1.TabIndex = 13;
            this.label1.Text = "Smart tags indicate the availability of a refactoring or code change operation at" +
                " the caret.";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // chkAddToContextMenu
            // 
            this.chkAddToContextMenu.Location = new System.Drawing.Point(4, 64);
            this.chkAddToContextMenu.Name = "chkAddToContextMenu";
            this.chkAddToContextMenu.Properties.Caption = "Add smart tag items to VS context menu";
            this.chkAddToContextMenu.Size = new System.Drawing.Size(256, 18);
            this.chkAddToContextMenu.TabIndex = 14;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.asIconSettings);
            this.groupBox2.Controls.Add(this.asRecRefactoringIconSettings);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.groupBox2.Location = new System.Drawing.Point(0, 297);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(530, 183);
            this.groupBox2.TabIndex = 15;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Appearence";
            // 
            // OptSmartTagEngine
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.chkAddToContextMenu);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.chkEnableSmartTagsWhileDebugging);
            this.Controls.Add(this.chkThreeDots);
            this.Controls.Add(this.chkVs2005SmartTags);
            this.Controls.Add(this.lblVs2005SmartTags);
            this.Controls.Add(this.edSmartTagWaitTime);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.chkEnableSmartTags);
            this.Controls.Add(this.label3);
            this.Name = "OptSmartTagEngine";
            this.Title = "Smart Tags Setup";
            this.PreparePage += new DevExpress.SolriNex.Core.OptionsPage.PreparePageEventHandler(this.OptSmartTagEngine_PreparePage);
            this.RestoreDefaults += new DevExpress.SolriNex.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptSmartTagEngine_RestoreDefaults);
            this.CommitChanges += new DevExpress.SolriNex.Core.OptionsPage.CommitChangesEventHandler(this.OptSmartTagEngine_CommitChanges);
            ((System.ComponentModel.ISupportInitialize)(this.chkEnableSmartTagsWhileDebugging.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkThreeDots.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkVs2005SmartTags.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edSmartTagWaitTime.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnableSmartTags.Properties)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkShowMenuWhenSingle.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkExecuteWhenSingle.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkShowMsg.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkAddToContextMenu.Properties)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #region .dll Block

		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

        #region Helpers

        int GetSmartTagWaitTime() {
            int result = INT_DefaultSmartTagWaitTime;

            if (edSmartTagWaitTime.Text == null || edSmartTagWaitTime.Text.Length == 0)
                return result;

            try {
                result = int.Parse(edSmartTagWaitTime.Text);
                if (result < INT_MinSmartTagWaitTime) {
                    result = INT_MinSmartTagWaitTime;
                }
                else if (result > INT_MaxSmartTagWaitTime) {
                    result = INT_MaxSmartTagWaitTime;
                }
            }
            catch {
                result = INT_DefaultSmartTagWaitTime;
            }
            return result;
        }

        void CheckSmartTagContolsDisabling() {
            bool enable = chkEnableSmartTags.Checked && chkThreeDots.Checked;
            asIconSettings.Enabled = enable;
            asRecRefactoringIconSettings.Enabled = enable;
        }

        #endregion

        #region Transfer

        bool _InnerChange = false;
        void TransferToControls(SmartTagOptions options) {
            if (options == null)
                return;

            asIconSettings.BorderColor = options.BorderColor;
            asIconSettings.CircleColor = options.CircleColor;
            asIconSettings.CircleOpacity = options.CircleOpacity;

            asRecRefactoringIconSettings.BorderColor = options.RecommendedBorderColor;
            asRecRefactoringIconSettings.CircleColor = options.RecommendedCircleColor;
            asRecRefactoringIconSettings.CircleOpacity = options.RecommendedCircleOpacity;

            _InnerChange = true;
            try {
                chkShowMsg.Checked = options.ShowNotification;

                chkEnableSmartTags.Checked = options.EnableSmartTags;
                chkEnableSmartTagsWhileDebugging.Checked = options.EnableSmartTagsWhileDebugging;
                edSmartTagWaitTime.Text = options.SmartTagWaitTime.ToString();
                chkVs2005SmartTags.Checked = options.UseVs2005SmartTags;
                chkThreeDots.Checked = !options.UseVs2005SmartTags;
                chkExecuteWhenSingle.Checked = options.ExecuteWhenSingleRefactoring;
                chkShowMenuWhenSingle.Checked = !options.ExecuteWhenSingleRefactoring;
                chkAddToContextMenu.Checked = options.AddToVsContextMenu;

                CheckSmartTagContolsDisabling();
            } finally {
                _InnerChange = false;
            }
        }

        SmartTagOptions GetFromControls() {
            SmartTagOptions options = new SmartTagOptions();

            options.ShowNotification = chkShowMsg.Checked;

            options.EnableSmartTags = chkEnableSmartTags.Checked;
            options.EnableSmartTagsWhileDebugging = chkEnableSmartTagsWhileDebugging.Checked;
            options.SmartTagWaitTime = GetSmartTagWaitTime();

            options.BorderColor = asIconSettings.BorderColor;
            options.CircleColor = asIconSettings.CircleColor;
            options.CircleOpacity = asIconSettings.CircleOpacity;

            options.RecommendedBorderColor = asRecRefactoringIconSettings.BorderColor;
            options.RecommendedCircleColor = asRecRefactoringIconSettings.CircleColor;
            options.RecommendedCircleOpacity = asRecRefactoringIconSettings.CircleOpacity;

            options.UseVs2005SmartTags = chkVs2005SmartTags.Checked;
            options.ExecuteWhenSingleRefactoring = chkExecuteWhenSingle.Checked;
            options.EnableSmartTagsWhileDebugging = chkEnableSmartTagsWhileDebugging.Checked;
            options.AddToVsContextMenu = chkAddToContextMenu.Checked;

            return options;
        }

        #endregion

        #region Options Utils

        static SmartTagOptions LoadOptions(DevExpress.SolriNex.Core.DecoupledStorage storage) {
            SmartTagOptions result = new SmartTagOptions();
            using (DevExpress.SolriNex.Core.DecoupledStorage _storage = storage) {
                result.Load(_storage);
            }
            return result;
        }
		public static DevExpress.SolriNex.Core.DecoupledStorage Storage {
			get { return DevExpress.SolriNex.Core.SolriNex.Options.GetStorage(GetCategory(), GetPageName()); }
		}
        public static SmartTagOptions LoadOptions() {
            return LoadOptions(Storage);
        }
        public static void SaveOptions(SmartTagOptions options) {
            if (options == null)
                return;
            using (DevExpress.SolriNex.Core.DecoupledStorage _storage = Storage) {
                options.Save(_storage);
            }
        }

        #endregion

        #region Events Handlers

        private void OptSmartTagEngine_PreparePage(object sender, DevExpress.SolriNex.Core.OptionsPageStorageEventArgs ea) {
            SmartTagOptions options = new SmartTagOptions();
            options.Load(ea.Storage);
            TransferToControls(options);
        }

        private void OptSmartTagEngine_CommitChanges(object sender, DevExpress.SolriNex.Core.OptionsPageStorageEventArgs ea) {
            ea.Storage.Clear();
            SmartTagOptions options = GetFromControls();
            options.Save(ea.Storage);
        }

        private void OptSmartTagEngine_RestoreDefaults(object sender, DevExpress.SolriNex.Core.OptionsPageEventArgs ea) {
            TransferToControls(SmartTagOptions.Default);
        }

        private void chkEnableSmartTags_CheckedChanged(object sender, System.EventArgs e) {
            if (_InnerChange)
                return;
            CheckSmartTagContolsDisabling();
        }

        private void chkThreeDots_CheckedChanged(object sender, System.EventArgs e) {
            if (_InnerChange)
                return;
            CheckSmartTagContolsDisabling();
        }

        #endregion

        #endregion

        public override string Category { get { return GetCategory(); } }
        public override string PageName { get { return GetPageName(); } }
        public static string GetCategory() { return "Editor"; }
        public static string GetPageName() { return "Smart Tags"; }

        protected override void Initialize() {
            base.Initialize();
        }

        #endregion
    }
}
