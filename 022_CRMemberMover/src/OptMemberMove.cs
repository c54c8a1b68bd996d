/*
 * Builds an options page for three member-move preferences: where moved members land inside a
 * region, whether only top-level regions appear in the targeting menu, and a list of favorite
 * region names. All three are stored under the "Preferences" section of a storage picked by
 * category and page name. PreparePage copies stored values into the controls, CommitChanges writes
 * the controls back, and the static LoadSettings reads the same keys into a Settings object. The
 * three methods share the key constants and the Top/false defaults, so a change to a key or
 * default must be made in all of them. Region names are trimmed, and empty or whitespace-only
 * names are dropped on every read and write.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Forms;

using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace CR_MemberMover
{
	/// <summary>
	/// Options page shown at FullPath; its handlers are hooked up in InitializeComponent.
	/// </summary>
	public class OptMemberMove : DevExpress.SolriNex.Core.OptionsPage
	{
        private System.Windows.Forms.Label label1;
        private DevExpress.ZenmeRix.Controls.XtraEditors.MemoEdit txtFavoriteRegions;
        private System.Windows.Forms.Label label2;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbnNewMembersAtTop;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbnAlphabetically;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbnNewMembersAtBottom;
        private System.Windows.Forms.Label label3;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkShowTopLevel;
        private System.ComponentModel.Container components;
        public OptMemberMove()
		{
			InitializeComponent();
		}

        /// <summary>
        /// Section and key names shared by CommitChanges, PreparePage and LoadSettings; renaming
        /// one orphans values already saved under the old name.
        /// </summary>
        internal const string STR_Preferences = "Preferences";
        internal const string STR_NewMemberTargetPosition = "NewMemberTargetPosition";
        internal const string STR_FavoriteRegions = "FavoriteRegions";
        internal const string STR_ShowTopLevelRegionsOnly = "ShowTopLevelRegionsOnly";


		protected override void Initialize()
		{
			base.Initialize();
		}

        public static string GetCategory()
        {
            return @"Editor\Organization";
        }

        public static string GetPageName()
        {
            return "Member Move";
        }

        /// <summary>
        /// LoadSettings disposes the result through using, so callers take ownership of what this
        /// returns.
        /// </summary>
        public static DevExpress.SolriNex.Core.DecoupledStorage Storage
        {
            get
            {
                return SolriNex.Options.GetStorage(GetCategory(), GetPageName());
            }
        }

        /// <summary>
        /// Opens the options dialog at this page by passing FullPath to the "Options" command.
        /// </summary>
        public static void Show()
        {
            SolriNex.Command.Execute("Options", FullPath);
        }

        public static string FullPath
        {
            get
            {
                // Joins category and page name, giving "Editor\Organization\Member Move".
                return OptMemberMove.GetCategory() + @"\" + OptMemberMove.GetPageName();
            }
        }

        public override string Category
        {
            get
            {
                return OptMemberMove.GetCategory();
            }
        }

        public override string PageName
        {
            get
            {
                return OptMemberMove.GetPageName();
            }
        }

        /// <summary>
        /// Setting RadioGroupIndex to 0 on all three position check edits makes them one exclusive
        /// group. The PreparePage and CommitChanges handlers are attached at the end of this
        /// method.
        /// </summary>
        private void InitializeComponent()
        {
            this.txtFavoriteRegions = new DevExpress.ZenmeRix.Controls.XtraEditors.MemoEdit();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.rbnNewMembersAtTop = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.rbnAlphabetically = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.rbnNewMembersAtBottom = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.label3 = new System.Windows.Forms.Label();
            this.chkShowTopLevel = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.txtFavoriteRegions.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbnNewMembersAtTop.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbnAlphabetically.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbnNewMembersAtBottom.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkShowTopLevel.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // txtFavoriteRegions
            // 
            this.txtFavoriteRegions.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.txtFavoriteRegions.EditValue = "";
            this.txtFavoriteRegions.Location = new System.Drawing.Point(10, 35);
            this.txtFavoriteRegions.Name = "txtFavoriteRegions";
            this.txtFavoriteRegions.Properties.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtFavoriteRegions.Properties.WordWrap = false;
            this.txtFavoriteRegions.Size = new System.Drawing.Size(253, 358);
            this.txtFavoriteRegions.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 11);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(93, 16);
            this.label1.TabIndex = 0;
            this.label1.Text = "Favorite Regions:";
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label2.Location = new System.Drawing.Point(11, 406);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(238, 65);
            this.label2.TabIndex = 2;
            this.label2.Text = "List the regions you like to have available for quick creation in the Member menu" +
                "\'s \"Move to Region\" submenu.";
            // 
            // rbnNewMembersAtTop
            // 
            this.rbnNewMembersAtTop.Location = new System.Drawing.Point(296, 40);
            this.rbnNewMembersAtTop.Name = "rbnNewMembersAtTop";
            this.rbnNewMembersAtTop.Properties.Caption = "At the Top";
            this.rbnNewMembersAtTop.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)((((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Standard | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Select1) 
            | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Select2) 
            | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Select3)));
            this.rbnNewMembersAtTop.Properties.RadioGroupIndex = 0;
            this.rbnNewMembersAtTop.Size = new System.Drawing.Size(159, 18);
            this.rbnNewMembersAtTop.TabIndex = 4;
            this.rbnNewMembersAtTop.TabStop = false;
            // 
            // rbnAlphabetically
            // 
            this.rbnAlphabetically.Location = new System.Drawing.Point(296, 64);
            this.rbnAlphabetically.Name = "rbnAlphabetically";
            this.rbnAlphabetically.Properties.Caption = "Alphabetically";
            this.rbnAlphabetically.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)((((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Standard | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Select1) 
            | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Select2) 
            | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Select3)));
            this.rbnAlphabetically.Properties.RadioGroupIndex = 0;
            this.rbnAlphabetically.Size = new System.Drawing.Size(160, 18);
            this.rbnAlphabetically.TabIndex = 5;
            this.rbnAlphabetically.TabStop = false;
            // 
            // rbnNewMembersAtBottom
            // 
            this.rbnNewMembersAtBottom.Location = new System.Drawing.Point(296, 88);
            this.rbnNewMembersAtBottom.Name = "rbnNewMembersAtBottom";
            this.rbnNewMembersAtBottom.Properties.Caption = "At the bottom";
            this.rbnNewMembersAtBottom.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)((((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Standard | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Select1) 
            | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Select2) 
            | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Select3)));
            this.rbnNewMembersAtBottom.Properties.RadioGroupIndex = 0;
            this.rbnNewMembersAtBottom.Size = new System.Drawing.Size(162, 18);
            this.rbnNewMembersAtBottom.TabIndex = 6;
            this.rbnNewMembersAtBottom.TabStop = false;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(272, 11);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(231, 16);
            this.label3.TabIndex = 3;
            this.label3.Text = "Inside regions, place newly-moved members:";
            // 
            // chkShowTopLevel
            // 
            this.chkShowTopLevel.Location = new System.Drawing.Point(272, 126);
            this.chkShowTopLevel.Name = "chkShowTopLevel";
            this.chkShowTopLevel.Properties.Caption = "Only show top-level regions in targeting menu.";
            this.chkShowTopLevel.Size = new System.Drawing.Size(277, 19);
            this.chkShowTopLevel.TabIndex = 7;
            this.chkShowTopLevel.ToolTip = "If this option is checked, only top-level regions will be shown as possible targ" +
                "et locations for the move. Nested regions will not be included as a possible targ" +
                "et location.";
            // 
            // OptMemberMove
            // 
            this.Controls.Add(this.chkShowTopLevel);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.rbnNewMembersAtBottom);
            this.Controls.Add(this.rbnAlphabetically);
            this.Controls.Add(this.rbnNewMembersAtTop);
            this.Controls.Add(this.txtFavoriteRegions);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Name = "OptMemberMove";
            this.Title = "Member Mover";
            this.PreparePage += new DevExpress.SolriNex.Core.OptionsPage.PreparePageEventHandler(this.OptMemberMove_PreparePage);
            this.CommitChanges += new DevExpress.SolriNex.Core.OptionsPage.CommitChangesEventHandler(this.OptMemberMove_CommitChanges);
            ((System.ComponentModel.ISupportInitialize)(this.txtFavoriteRegions.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbnNewMembersAtTop.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbnAlphabetically.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbnNewMembersAtBottom.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkShowTopLevel.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

		}

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// When neither Top nor Alphabetical is checked, the position falls through to Bottom. That
        /// includes the case where no button is checked at all.
        /// </summary>
        private void OptMemberMove_CommitChanges(object sender, DevExpress.SolriNex.Core.OptionsPageStorageEventArgs ea)
        {
            MemberTargetPosition position;
            if (this.rbnNewMembersAtTop.Checked)
                position = MemberTargetPosition.Top;
            else if (this.rbnAlphabetically.Checked)
                position = MemberTargetPosition.Alphabetical;
            else
                position = MemberTargetPosition.Bottom;

            ea.Storage.WriteEnum(STR_Preferences, STR_NewMemberTargetPosition, position);
            bool showOnlyTopLevel = this.chkShowTopLevel.Checked;
            ea.Storage.WriteBoolean(STR_Preferences, STR_ShowTopLevelRegionsOnly, showOnlyTopLevel);

            StringCollection names = new StringCollection();
            // A blank line, such as the trailing line break that PreparePage leaves, trims to
            // empty and is skipped.
            foreach (string name in txtFavoriteRegions.Lines)
            {
                if (name == null)
                    continue;
                string trimmed = name.Trim();
                if (trimmed != string.Empty)
                    names.Add(trimmed);
            }
            // The names are copied out of the StringCollection into an array because WriteStrings
            // takes a string array.
            string[] nameArray = new string[names.Count];
            names.CopyTo(nameArray, 0);
            ea.Storage.WriteStrings(STR_Preferences, STR_FavoriteRegions, nameArray);
        }

        /// <summary>
        /// Fills the given Settings from storage outside the options dialog, using the same
        /// defaults as PreparePage.
        /// </summary>
        public static void LoadSettings(Settings settings)
        {
            using (DecoupledStorage storage = OptMemberMove.Storage)
            {
                settings.MemberTargetPosition = (MemberTargetPosition)storage.ReadEnum(STR_Preferences, STR_NewMemberTargetPosition, typeof(MemberTargetPosition), MemberTargetPosition.Top);
                settings.ShowTopLevelRegionsOnly = storage.ReadBoolean(STR_Preferences, STR_ShowTopLevelRegionsOnly, false);
                // The list is cleared first, so calling this again on the same Settings does not
                // append the names a second time.
                settings.FavoriteRegions.Clear();
                string[] names = storage.ReadStrings(STR_Preferences, STR_FavoriteRegions);
                foreach (string name in names)
                {
                    if (name == null)
                        continue;
                    string trimmed = name.Trim();
                    if (trimmed != string.Empty)
                        settings.FavoriteRegions.Add(trimmed);
                }
            }
        }

        private void OptMemberMove_PreparePage(object sender, DevExpress.SolriNex.Core.OptionsPageStorageEventArgs ea)
        {
            MemberTargetPosition position = (MemberTargetPosition)ea.Storage.ReadEnum(STR_Preferences, STR_NewMemberTargetPosition, typeof(MemberTargetPosition), MemberTargetPosition.Top);
            // There is no default case. A stored value outside the three enum members leaves the
            // radio buttons untouched, and the next commit may then save Bottom.
            switch (position)
            {
                case MemberTargetPosition.Top:
                    this.rbnNewMembersAtTop.Checked = true;
                    break;
                case MemberTargetPosition.Alphabetical:
                    this.rbnAlphabetically.Checked = true;
                    break;
                case MemberTargetPosition.Bottom:
                    this.rbnNewMembersAtBottom.Checked = true;
                    break;
            }

            bool showOnlyTopLevel = ea.Storage.ReadBoolean(STR_Preferences, STR_ShowTopLevelRegionsOnly, false);
            this.chkShowTopLevel.Checked = showOnlyTopLevel;

            // The box is cleared before appending, so preparing the page twice does not double the
            // list. Each name ends with "\r\n", so the text always ends in an empty line.
            this.txtFavoriteRegions.Text = string.Empty;
            string[] names = ea.Storage.ReadStrings(STR_Preferences, STR_FavoriteRegions);
            foreach (string name in names)
            {
                if (name == null)
                    continue;
                string trimmed = name.Trim();
                if (trimmed != string.Empty)
                    this.txtFavoriteRegions.Text += trimmed + "\r\n" ; 
            }
        }
	}

    /// <summary>
    /// Plain holder for the loaded preferences. FavoriteRegions has no setter, so its collection is
    /// created with the object and filled in place.
    /// </summary>
    public class Settings
    {
        private MemberTargetPosition _MemberTargetPosition;
        private bool _ShowTopLevelRegionsOnly;

        public bool ShowTopLevelRegionsOnly
        {
            get { return _ShowTopLevelRegionsOnly; }
            set { _ShowTopLevelRegionsOnly = value; }
        }

        public MemberTargetPosition MemberTargetPosition
        {
            get { return _MemberTargetPosition; }
            set { _MemberTargetPosition = value; }
        }

        public StringCollection FavoriteRegions
        {
            get { return _FavoriteRegions; }
        }
        private StringCollection _FavoriteRegions = new StringCollection();
    }

    /// <summary>
    /// Each value matches one of the three position radio buttons on the options page.
    /// </summary>
    public enum MemberTargetPosition
    {
        Top,
        Alphabetical,
        Bottom
    }

}
