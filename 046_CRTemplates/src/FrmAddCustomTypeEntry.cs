/*
 * Dialog that pairs a mnemonic with a type, warns when that mnemonic already exists in any of the
 * supplied DynamicLists, and shows a BigHint near the form. The caller constructs it with the
 * lists, sets TypeName (which can widen the form) and Shortcut, then shows it. Load builds and
 * places the hint from the current mnemonic and type name, and Closed hides it. Each edit of the
 * mnemonic searches the lists and switches the button between Add and Replace. The search reads
 * _ExistingLists, so it expects the lists to be set before the mnemonic becomes non-empty.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;

namespace CR_Templates
{
	public class FrmAddCustomTypeEntry : System.Windows.Forms.Form
	{
        /// <summary>
        /// Gap in pixels between the form and the hint, used both horizontally (from Left) and
        /// vertically (above Top or below Bottom).
        /// </summary>
        private const int INT_HintVertAndHorzOffset = 20;

		private System.Windows.Forms.Button btnNewItem;
        private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Label lblTemplateName;
		private System.Windows.Forms.Label lblTypeName;
        private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit tbShortcut;
        private System.ComponentModel.IContainer components;
        private ToolTip toolTip1;
        private BigHint bhUseTypeInTemplates;
        /// <summary>
        /// Lists searched for an entry with the typed mnemonic; only the list-taking constructor
        /// sets this.
        /// </summary>
        private DynamicListCollection _ExistingLists;
        /// <summary>
        /// Hint from the last ShowHint call; it is null when RequestHint granted none, and
        /// GetHintLocation and HideHint check for that.
        /// </summary>
        private MessageHintBase _Hint;

        public FrmAddCustomTypeEntry(DynamicListCollection existingLists)
            : this()
        {
            _ExistingLists = existingLists;
        }

        /// <summary>
        /// Format string for the hint text: {0} and {1} both receive the mnemonic, and {2} receives
        /// the type name label text.
        /// </summary>
        private string STR_BigHintText = "This dialog lets you quickly associate a mnemonic with this type for use in templates. You'll be able to use this mnemonic with all the standard declaration verbs, like \"m\", \"f\", and \"p\". \r\n\r\nFor example, if your mnemonic was \"{0}\", you would be able to use the m{1} template to declare a method that returns a {2}.";

        public FrmAddCustomTypeEntry()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmAddCustomTypeEntry));
            this.tbShortcut = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
            this.btnNewItem = new System.Windows.Forms.Button();
            this.lblTemplateName = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.lblTypeName = new System.Windows.Forms.Label();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.bhUseTypeInTemplates = new DevExpress.SolriNex.PlugInCore.BigHint(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.tbShortcut.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bhUseTypeInTemplates)).BeginInit();
            this.SuspendLayout();
            // 
            // tbShortcut
            // 
            this.tbShortcut.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.tbShortcut.EditValue = "";
            this.tbShortcut.Location = new System.Drawing.Point(72, 28);
            this.tbShortcut.Name = "tbShortcut";
            this.tbShortcut.Size = new System.Drawing.Size(62, 20);
            this.tbShortcut.TabIndex = 1;
            this.toolTip1.SetToolTip(this.tbShortcut, "Enter a short mnemonic to associate with this type.");
            this.tbShortcut.EditValueChanged += new System.EventHandler(this.tbShortcut_EditValueChanged);
            // 
            // btnNewItem
            // 
            this.btnNewItem.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnNewItem.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnNewItem.Location = new System.Drawing.Point(147, 26);
            this.btnNewItem.Name = "btnNewItem";
            this.btnNewItem.Size = new System.Drawing.Size(75, 23);
            this.btnNewItem.TabIndex = 2;
            this.btnNewItem.Text = "&Add";
            // 
            // lblTemplateName
            // 
            this.lblTemplateName.AutoSize = true;
            this.lblTemplateName.Location = new System.Drawing.Point(4, 31);
            this.lblTemplateName.Name = "lblTemplateName";
            this.lblTemplateName.Size = new System.Drawing.Size(59, 13);
            this.lblTemplateName.TabIndex = 0;
            this.lblTemplateName.Text = "Mnemonic:";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(383, 28);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.TabStop = false;
            this.btnCancel.Text = "Cancel";
            // 
            // lblTypeName
            // 
            this.lblTypeName.AutoSize = true;
            this.lblTypeName.Location = new System.Drawing.Point(4, 5);
            this.lblTypeName.Name = "lblTypeName";
            this.lblTypeName.Size = new System.Drawing.Size(128, 13);
            this.lblTypeName.TabIndex = 6;
            this.lblTypeName.Text = "(full type name goes here)";
            // 
            // bhUseTypeInTemplates
            // 
            this.bhUseTypeInTemplates.Color = System.Drawing.Color.DarkGray;
            this.bhUseTypeInTemplates.DisplayLimit = 5;
            this.bhUseTypeInTemplates.Feature = "Templates";
            this.bhUseTypeInTemplates.IsSingleton = false;
            this.bhUseTypeInTemplates.OptionsPath = null;
            this.bhUseTypeInTemplates.ResetDisplayCountOnStartup = false;
            this.bhUseTypeInTemplates.Text = resources.GetString("bhUseTypeInTemplates.Text");
            this.bhUseTypeInTemplates.Title = "Use Type in Templates";
            this.bhUseTypeInTemplates.UserGuidePage = null;
            // 
            // FrmAddCustomTypeEntry
            // 
            this.AcceptButton = this.btnNewItem;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(228, 55);
            this.Controls.Add(this.lblTypeName);
            this.Controls.Add(this.lblTemplateName);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.tbShortcut);
            this.Controls.Add(this.btnNewItem);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmAddCustomTypeEntry";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = " Use Type in Templates";
            this.Load += new System.EventHandler(this.FrmAddCustomTypeEntry_Load);
            this.Closed += new System.EventHandler(this.FrmAddCustomTypeEntry_Closed);
            ((System.ComponentModel.ISupportInitialize)(this.tbShortcut.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bhUseTypeInTemplates)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

        private Point GetHintLocation()
        {
            if (_Hint == null)
                return Point.Empty;
            // The hint goes above the form when it fits: for example, Top 300 and hint height 120
            // give 300-120-20 = 160 > 0, so y is 160. With Top 100 the result would be -40, so the
            // hint drops to Bottom + 20. The x position is always Left + 20.
            if (Top - _Hint.Height - INT_HintVertAndHorzOffset > 0)
                return new Point(Left + INT_HintVertAndHorzOffset, Top - _Hint.Height - INT_HintVertAndHorzOffset);
            else
                return new Point(Left + INT_HintVertAndHorzOffset, Bottom + INT_HintVertAndHorzOffset);
        }

        public void ShowHint()
        {
            // The text is rebuilt from the current mnemonic and type name on each call, so
            // Shortcut and TypeName need to be set before Load for the hint to mention them.
            bhUseTypeInTemplates.Text = string.Format(STR_BigHintText, tbShortcut.Text, tbShortcut.Text, lblTypeName.Text);
            // If RequestHint returns null, nothing is shown and _Hint stays null.
            _Hint = SolriNex.BigHint.RequestHint(bhUseTypeInTemplates);
            if (_Hint == null)
                return;
            Point pt = GetHintLocation();
            _Hint.ShowAt(pt);
        }

        public void HideHint()
        {
            if (_Hint != null)
                _Hint.Hide();
        }

        private void tbShortcut_EditValueChanged(object sender, System.EventArgs e)
        {
            bool existingValueExists = false;
            string shortcut = tbShortcut.Text;
            string tip = "Enter a short mnemonic to associate with this type.";
            // Empty text only disables the button; the tooltip, colours and button caption keep
            // whatever the last non-empty value set.
            if (shortcut != string.Empty)
            {
                btnNewItem.Enabled = true;
                // Lists are searched in order and the loop stops at the first list with an entry
                // for the mnemonic, so the tooltip names only that list.
                foreach (DynamicList list in _ExistingLists)
                {
                    DynamicEntry existingValue = list.GetEntry(shortcut);
                    if (existingValue != null)
                    {
                        // The placeholders are out of order on purpose: {0} is the mnemonic, {2}
                        // the existing expansion, and {1} the list name.
                        tip = string.Format(@"This mnemonic ({0} = {2}) is already defined in the ""{1}"" list.", shortcut, list.DisplayName, existingValue.ExpansionText);
                        existingValueExists = true;
                        break;
                    }
                }
                tbShortcut.ToolTip = tip;
                // A match tints the box and turns the button into Replace; no match restores the
                // system window colours and Add.
                if (existingValueExists)
                {
                    tbShortcut.BackColor = Color.LavenderBlush;
                    tbShortcut.ForeColor = Color.DarkRed;
                    btnNewItem.Text = "&Replace";
                }
                else
                {
                    tbShortcut.BackColor = SystemColors.Window;
                    tbShortcut.ForeColor = SystemColors.WindowText;
                    btnNewItem.Text = "&Add";
                }
            }
            else
                btnNewItem.Enabled = false;
        }

        private void FrmAddCustomTypeEntry_Load(object sender, System.EventArgs e)
        {
            ShowHint();
        }

        private void FrmAddCustomTypeEntry_Closed(object sender, System.EventArgs e)
        {
            HideHint();
        }

        public string TypeName
        {
            get { return lblTypeName.Text; }
            set 
            { 
                // The frame size is measured before the label changes. The required width is label
                // width + left margin on both sides + frame, so a 300-pixel label at Left 4 with
                // an 8-pixel frame needs 316. The form only grows, never shrinks.
                int formFrameSize = Width - ClientRectangle.Width;
                lblTypeName.Text = value;
                int windowWidthForTypeName = lblTypeName.Width + lblTypeName.Left * 2 + formFrameSize;
                if (windowWidthForTypeName > Width)
                    Width = windowWidthForTypeName;
            }
        }

        public string Shortcut
        {
            get { return tbShortcut.Text; }
            set { tbShortcut.Text = value; }
        }

        public int DistanceToEditPoint
        {
            get
            {
                // Offset from the form's outer left edge to the edit box: the box's client Left,
                // plus half the frame width (one side's border), plus 2 pixels.
                return tbShortcut.Left + (Width - ClientRectangle.Width) / 2 + 2;
            }
        }
    }
}
