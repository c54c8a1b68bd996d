/*
 * Runs an options page for painting member icons. When the page is prepared, it reads the icon
 * style, an enabled flag and an icon opacity from storage and shows them in four radio-style check
 * edits, a check box and a trackbar. On commit it writes them back. The trackbar value and the
 * stored opacity are inverses, so stored = 255 - trackbar. The preview panel repaints whenever the
 * trackbar or the enabled box changes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Common;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using Label = System.Windows.Forms.Label;

namespace CR_MemberIcons
{
	/// <summary>
	/// Stored through WriteEnum and read back with ReadEnum. Classic is the value the page maps to
	/// rbnPaintMemberIconForPublicMembers.
	/// </summary>
	public enum MemberIconStyle
	{
		Classic,
		Visibility,
		Member,
		Smart
	}

	public class VisibilityMenuItem : System.Windows.Forms.MenuItem
	{
		int _ImageIndex;

		public VisibilityMenuItem()
		{
		}

		/// <summary>
		/// The setter only stores the value and skips the write when it is unchanged.
		/// </summary>
		public int ImageIndex
		{
			get { return _ImageIndex; }
			set
			{
				if (_ImageIndex == value)
					return;
				_ImageIndex = value;
			}
		}

	}

	public class OptMemberIcons : OptionsPage
	{
		public OptMemberIcons()
		{
			InitializeComponent();
		}

		protected override void Initialize()
		{
			base.Initialize();

		}

		public static string GetCategory()
		{
			return "Editor\\Painting";
		}

		public static string GetPageName()
		{
			return "Member Icons";
		}

		/// <summary>
		/// Uses the same category and page-name strings as the instance overrides, so it reaches
		/// the same storage the page reads and writes.
		/// </summary>
		public static DecoupledStorage Storage
		{
			get { return SolriNex.Options.GetStorage(OptMemberIcons.GetCategory(), OptMemberIcons.GetPageName()); }
		}

		public override string Category
		{
			get { return GetCategory(); }
		}

		public override string PageName
		{
			get { return GetPageName(); }
		}

		#region Initialize Component

		private Label lblOpacity;
		private TrackBarControl trkMemberIconOpacity;
		private Label lblPreview;
		private DevExpress.SolriNex.UserControls.PreviewPanel pnlMemberIconPreview;
		private Label lblOpaque;
		private Label lblTransparent;
		private CheckEdit chkEnabled;
		private CheckEdit rbnPaintVisibilityIcon;
		private CheckEdit rbnPaintMemberIcon;
		private CheckEdit rbnSmartIconPaint;
		private CheckEdit rbnPaintMemberIconForPublicMembers;
		private System.ComponentModel.Container components;

		/// <summary>
		/// The four radio check edits share RadioGroupIndex 0, so they act as one group. The page's
		/// prepare, commit and restore-defaults handlers are wired here.
		/// </summary>
		private void InitializeComponent()
		{
            this.lblOpacity = new System.Windows.Forms.Label();
            this.trkMemberIconOpacity = new DevExpress.ZenmeRix.Controls.XtraEditors.TrackBarControl();
            this.lblPreview = new System.Windows.Forms.Label();
            this.lblOpaque = new System.Windows.Forms.Label();
            this.lblTransparent = new System.Windows.Forms.Label();
            this.pnlMemberIconPreview = new DevExpress.SolriNex.UserControls.PreviewPanel();
            this.chkEnabled = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.rbnPaintVisibilityIcon = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.rbnPaintMemberIcon = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.rbnSmartIconPaint = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.rbnPaintMemberIconForPublicMembers = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.trkMemberIconOpacity.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbnPaintVisibilityIcon.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbnPaintMemberIcon.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbnSmartIconPaint.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbnPaintMemberIconForPublicMembers.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // lblOpacity
            // 
            this.lblOpacity.AutoSize = true;
            this.lblOpacity.Location = new System.Drawing.Point(24, 187);
            this.lblOpacity.Name = "lblOpacity";
            this.lblOpacity.Size = new System.Drawing.Size(46, 16);
            this.lblOpacity.TabIndex = 5;
            this.lblOpacity.Text = "Opacity:";
            // 
            // trkMemberIconOpacity
            // 
            this.trkMemberIconOpacity.EditValue = null;
            this.trkMemberIconOpacity.Location = new System.Drawing.Point(116, 179);
            this.trkMemberIconOpacity.Name = "trkMemberIconOpacity";
            this.trkMemberIconOpacity.Properties.AllowFocused = false;
            this.trkMemberIconOpacity.Properties.Maximum = 255;
            this.trkMemberIconOpacity.Properties.TickFrequency = 32;
            this.trkMemberIconOpacity.Size = new System.Drawing.Size(275, 45);
            this.trkMemberIconOpacity.TabIndex = 6;
            this.trkMemberIconOpacity.ValueChanged += new System.EventHandler(this.trkMemberIconOpacity_Scroll);
            // 
            // lblPreview
            // 
            this.lblPreview.AutoSize = true;
            this.lblPreview.Location = new System.Drawing.Point(408, 155);
            this.lblPreview.Name = "lblPreview";
            this.lblPreview.Size = new System.Drawing.Size(45, 16);
            this.lblPreview.TabIndex = 7;
            this.lblPreview.Text = "Preview";
            // 
            // lblOpaque
            // 
            this.lblOpaque.Location = new System.Drawing.Point(315, 227);
            this.lblOpaque.Name = "lblOpaque";
            this.lblOpaque.Size = new System.Drawing.Size(79, 23);
            this.lblOpaque.TabIndex = 10;
            this.lblOpaque.Text = "opaque";
            this.lblOpaque.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblTransparent
            // 
            this.lblTransparent.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.lblTransparent.Location = new System.Drawing.Point(116, 227);
            this.lblTransparent.Name = "lblTransparent";
            this.lblTransparent.Size = new System.Drawing.Size(84, 23);
            this.lblTransparent.TabIndex = 9;
            this.lblTransparent.Text = "transparent";
            // 
            // pnlMemberIconPreview
            // 
            this.pnlMemberIconPreview.BorderColor = System.Drawing.SystemColors.ControlDark;
            this.pnlMemberIconPreview.Location = new System.Drawing.Point(406, 175);
            this.pnlMemberIconPreview.Name = "pnlMemberIconPreview";
            this.pnlMemberIconPreview.Size = new System.Drawing.Size(51, 47);
            this.pnlMemberIconPreview.TabIndex = 8;
            this.pnlMemberIconPreview.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlMemberIconPreview_Paint);
            // 
            // chkEnabled
            // 
            this.chkEnabled.Location = new System.Drawing.Point(6, 11);
            this.chkEnabled.Name = "chkEnabled";
            this.chkEnabled.Properties.Caption = "Enabled";
            this.chkEnabled.Size = new System.Drawing.Size(75, 18);
            this.chkEnabled.TabIndex = 0;
            this.chkEnabled.CheckedChanged += new System.EventHandler(this.chkEnabled_CheckedChanged);
            // 
            // rbnPaintVisibilityIcon
            // 
            this.rbnPaintVisibilityIcon.Location = new System.Drawing.Point(24, 40);
            this.rbnPaintVisibilityIcon.Name = "rbnPaintVisibilityIcon";
            this.rbnPaintVisibilityIcon.Properties.Caption = "Always paint visibility icon (private, public, etc.).";
            this.rbnPaintVisibilityIcon.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
            this.rbnPaintVisibilityIcon.Properties.RadioGroupIndex = 0;
            this.rbnPaintVisibilityIcon.Size = new System.Drawing.Size(454, 18);
            this.rbnPaintVisibilityIcon.TabIndex = 1;
            this.rbnPaintVisibilityIcon.TabStop = false;
            // 
            // rbnPaintMemberIcon
            // 
            this.rbnPaintMemberIcon.Location = new System.Drawing.Point(24, 66);
            this.rbnPaintMemberIcon.Name = "rbnPaintMemberIcon";
            this.rbnPaintMemberIcon.Properties.Caption = "Always paint member icon (method, property, etc.).";
            this.rbnPaintMemberIcon.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
            this.rbnPaintMemberIcon.Properties.RadioGroupIndex = 0;
            this.rbnPaintMemberIcon.Size = new System.Drawing.Size(448, 18);
            this.rbnPaintMemberIcon.TabIndex = 2;
            this.rbnPaintMemberIcon.TabStop = false;
            // 
            // rbnSmartIconPaint
            // 
            this.rbnSmartIconPaint.Location = new System.Drawing.Point(24, 92);
            this.rbnSmartIconPaint.Name = "rbnSmartIconPaint";
            this.rbnSmartIconPaint.Properties.Caption = "Paint visibility icon if visibility keyword is omitted; otherwise paint member ico" +
    "n.";
            this.rbnSmartIconPaint.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
            this.rbnSmartIconPaint.Properties.RadioGroupIndex = 0;
            this.rbnSmartIconPaint.Size = new System.Drawing.Size(588, 18);
            this.rbnSmartIconPaint.TabIndex = 3;
            this.rbnSmartIconPaint.TabStop = false;
            // 
            // rbnPaintMemberIconForPublicMembers
            // 
            this.rbnPaintMemberIconForPublicMembers.Location = new System.Drawing.Point(24, 118);
            this.rbnPaintMemberIconForPublicMembers.Name = "rbnPaintMemberIconForPublicMembers";
            this.rbnPaintMemberIconForPublicMembers.Properties.Caption = "Paint member icon if public; paint visibility icon for non-public members.";
            this.rbnPaintMemberIconForPublicMembers.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
            this.rbnPaintMemberIconForPublicMembers.Properties.RadioGroupIndex = 0;
            this.rbnPaintMemberIconForPublicMembers.Size = new System.Drawing.Size(531, 18);
            this.rbnPaintMemberIconForPublicMembers.TabIndex = 4;
            this.rbnPaintMemberIconForPublicMembers.TabStop = false;
            // 
            // OptMemberIcons
            // 
            this.Controls.Add(this.rbnPaintMemberIconForPublicMembers);
            this.Controls.Add(this.rbnSmartIconPaint);
            this.Controls.Add(this.rbnPaintMemberIcon);
            this.Controls.Add(this.rbnPaintVisibilityIcon);
            this.Controls.Add(this.chkEnabled);
            this.Controls.Add(this.pnlMemberIconPreview);
            this.Controls.Add(this.lblOpaque);
            this.Controls.Add(this.lblTransparent);
            this.Controls.Add(this.lblPreview);
            this.Controls.Add(this.trkMemberIconOpacity);
            this.Controls.Add(this.lblOpacity);
            this.Name = "OptMemberIcons";
            this.Title = "Member Icons";
            this.Load += new System.EventHandler(this.OptMemberIcons_Load);
            this.RestoreDefaults += new DevExpress.SolriNex.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptPaintingIcons_RestoreDefaults);
            this.PreparePage += new DevExpress.SolriNex.Core.OptionsPage.PreparePageEventHandler(this.OptPaintingIcons_PreparePage);
            this.CommitChanges += new DevExpress.SolriNex.Core.OptionsPage.CommitChangesEventHandler(this.OptPaintingIcons_CommitChanges);
            ((System.ComponentModel.ISupportInitialize)(this.trkMemberIconOpacity.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbnPaintVisibilityIcon.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbnPaintMemberIcon.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbnSmartIconPaint.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbnPaintMemberIconForPublicMembers.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion

		protected override void Dispose(bool aDisposing)
		{
			if (aDisposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(aDisposing);
		}

		private Rectangle _PreviewRect;

		/// <summary>
		/// A missing style defaults to Member, and a missing opacity defaults to 165, which puts
		/// the trackbar at 90.
		/// </summary>
		private void OptPaintingIcons_PreparePage(object sender, OptionsPageStorageEventArgs ea)
		{
			MemberIconStyle style = (MemberIconStyle)ea.Storage.ReadEnum("Preferences",
				"MemberIconStyle", typeof(MemberIconStyle), MemberIconStyle.Member);
			rbnSmartIconPaint.Checked = style == MemberIconStyle.Smart;
			rbnPaintMemberIcon.Checked = style == MemberIconStyle.Member;
			rbnPaintVisibilityIcon.Checked = style == MemberIconStyle.Visibility;
			rbnPaintMemberIconForPublicMembers.Checked = style == MemberIconStyle.Classic;

			pnlMemberIconPreview.BackColor = SolriNex.VSSettings.BackgroundColor;
			trkMemberIconOpacity.Value = 255 - ea.Storage.ReadInt32("Preferences", "MemberIconOpacity", 165);
			chkEnabled.Checked = ea.Storage.ReadBoolean("Preferences", "Enabled", true);
			// Centres a 16x16 icon box in the panel; for a 51x47 panel that gives a top-left
			// corner of (17, 15).
			_PreviewRect = new Rectangle((pnlMemberIconPreview.Width / 2) - 8, (pnlMemberIconPreview.Height / 2) - 8, 16, 16);
			EnableControls(chkEnabled.Checked);
		}

		/// <summary>
		/// chkEnabled is left out, so it stays usable and the page can be re-enabled.
		/// </summary>
		public void EnableControls(bool shouldEnable)
		{
			lblOpaque.Enabled = shouldEnable;
			lblOpacity.Enabled = shouldEnable;
			lblPreview.Enabled = shouldEnable;
			trkMemberIconOpacity.Enabled = shouldEnable;
			pnlMemberIconPreview.Enabled = shouldEnable;
			rbnSmartIconPaint.Enabled = shouldEnable;
			rbnPaintMemberIcon.Enabled = shouldEnable;
			rbnPaintVisibilityIcon.Enabled = shouldEnable;
			rbnPaintMemberIconForPublicMembers.Enabled = shouldEnable;
		}

		/// <summary>
		/// Trackbar 90 matches a stored opacity of 165. Checking rbnPaintMemberIcon relies on the
		/// radio group to uncheck the others.
		/// </summary>
		private void OptPaintingIcons_RestoreDefaults(object sender, OptionsPageEventArgs ea)
		{
			chkEnabled.Checked = true;
			trkMemberIconOpacity.Value = 90;
			rbnPaintMemberIcon.Checked = true;

			EnableControls(chkEnabled.Checked);
			pnlMemberIconPreview.Refresh();
		}

		private void OptPaintingIcons_CommitChanges(object sender, OptionsPageStorageEventArgs ea)
		{
			MemberIconStyle style;
			// If none of the three named buttons is checked, the style falls through to
			// Visibility.
			if (rbnSmartIconPaint.Checked)
				style = MemberIconStyle.Smart;
			else if (rbnPaintMemberIcon.Checked)
				style = MemberIconStyle.Member;
			else if (rbnPaintMemberIconForPublicMembers.Checked)
				style = MemberIconStyle.Classic;
			else
				style = MemberIconStyle.Visibility;
			ea.Storage.WriteEnum("Preferences", "MemberIconStyle", style);
			ea.Storage.WriteBoolean("Preferences", "Enabled", chkEnabled.Checked);
			// Turns the trackbar back into the stored value; for example, a trackbar of 90 is
			// stored as 165.
			ea.Storage.WriteInt32("Preferences", "MemberIconOpacity", 255 - trkMemberIconOpacity.Value);
		}

		/// <summary>
		/// Fills a box inset by one pixel at the top, bottom and right. A 16x16 box at (17, 15)
		/// becomes (17, 16) with size 15x14.
		/// </summary>
		private void DrawOverlayTransparentRect(Graphics graphics, Color color, int opacity, Rectangle rect)
		{
			using (Brush opaqueBrush = new SolidBrush(Color.FromArgb(opacity, color)))
			{
				Rectangle opaqueRect = new Rectangle(rect.Left, rect.Top + 1, rect.Width - 1, rect.Height - 2);
				graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
				graphics.FillRectangle(opaqueBrush, opaqueRect);
			}
		}

		/// <summary>
		/// Clears the panel inside its 1-pixel border first, so a disabled page shows only the
		/// background. The overlay alpha is 255 - opacity: a trackbar of 255 gives alpha 0 and
		/// leaves the icon fully visible, while 0 covers it completely.
		/// </summary>
		public void PaintImagePreview(Graphics graphics, int imageIndex, int opacity)
		{
			using (Brush brush = new SolidBrush(SolriNex.VSSettings.BackgroundColor))
				graphics.FillRectangle(brush, 1, 1, pnlMemberIconPreview.Width-2, pnlMemberIconPreview.Height-2);
			if (!chkEnabled.Checked)
				return;
			SolriNex.Resources.DrawSourceModelImage(graphics, _PreviewRect.X, _PreviewRect.Y, imageIndex);
			DrawOverlayTransparentRect(graphics, SolriNex.VSSettings.BackgroundColor, 255 - opacity, this._PreviewRect);
		}

		private void trkMemberIconOpacity_Scroll(object sender, EventArgs e)
		{
			pnlMemberIconPreview.Refresh();
		}

		private void pnlMemberIconPreview_Paint(object sender, PaintEventArgs e)
		{
			PaintImagePreview(e.Graphics, 30, trkMemberIconOpacity.Value);
		}

		private void chkEnabled_CheckedChanged(object sender, EventArgs e)
		{
			// The refresh is needed because the preview's content depends on chkEnabled.
			EnableControls(chkEnabled.Checked);
			pnlMemberIconPreview.Refresh();
		}

		private void OptMemberIcons_Load(object sender, EventArgs e)
		{
		}

	}

	/// <summary>
	/// Static fields whose initial values equal the storage defaults read by the page. Nothing in
	/// this class reads storage.
	/// </summary>
	public class Settings
	{
		public Settings() { }

		internal static int IconOpacity = 165;
		internal static bool Enabled = true;
		internal static MemberIconStyle IconStyle = MemberIconStyle.Member;
	}
}
