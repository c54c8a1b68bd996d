/*
 * Shows and edits the Quick Nav settings: highlight color, fill and outline of previewed code,
 * selection bar style, target preview, qualifiers, drop markers and how the Quick Nav window is
 * positioned. PreparePage reads each value from the "Options" section of the Editor\Navigation /
 * QuickNav storage into the controls. CommitChanges writes them back, and RestoreDefaults resets
 * only the controls. Appearance controls invalidate pnlPreview, whose Paint handler draws a mock
 * multi-line code range from the current settings. That handler uses the brush, pen, geometry and
 * path that only PreparePage creates, so PreparePage has to run before the panel paints.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.UserControls;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Common;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using System.Drawing.Drawing2D;
using System.Diagnostics.Contracts;

namespace CR_QuickNav
{
    [UserLevel(UserLevel.NewUser)]
    public class OptQuickNav : OptionsPage
    {
        private System.ComponentModel.Container components;
        private System.Windows.Forms.Label label1;
        private ColorSwatch colorHighlight;
        private CheckEdit chkFillRange;
        private CheckEdit chkOutlineRange;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Panel pnlPreview;
        private CheckEdit chkDrawSelectionBars;
        /// <summary>
        /// rbnThickLines and rbnThinLines share radio group 0, so checking one unchecks the other.
        /// </summary>
        private CheckEdit rbnThickLines;
        private CheckEdit rbnThinLines;
        private CheckEdit chkPreviewTarget;
        private System.Windows.Forms.Label label3;
        /// <summary>
        /// rbnMoveWindow, rbnNotMoveWindow and rbnNotHodeCode share radio group 1 and map to the
        /// three PreviewPosition values.
        /// </summary>
        private CheckEdit rbnMoveWindow;
        private CheckEdit rbnNotMoveWindow;
        private CheckEdit rbnNotHodeCode;
        private System.Windows.Forms.Panel pnlPreviewPosition;
        private CheckEdit chkShowTypeName;
        private CheckEdit chkDropMarker;

        /// <summary>
        /// Only builds the controls; stored settings are loaded when the PreparePage event fires.
        /// </summary>
        public OptQuickNav()
        {
            InitializeComponent();
        }

        protected override void Initialize()
        {
            base.Initialize();
        }
        /// <summary>
        /// Category and PageName return this value, and the storage path literals in PreparePage
        /// and CommitChanges match it.
        /// </summary>
        public static string GetCategory()
        {
            return (@"Editor\Navigation");
        }

        public static string GetPageName()
        {
            return ("Quick Nav");
        }

        /// <summary>
        /// Uses the same category and "QuickNav" name as the literal paths in PreparePage and
        /// CommitChanges.
        /// </summary>
        public static DecoupledStorage Storage
        {
            // Opens the storage that PreparePage and CommitChanges use for this page's settings.
            get { return SolriNex.Options.GetStorage(GetCategory(), "QuickNav"); }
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
        /// At its end this wires the PreparePage, RestoreDefaults and CommitChanges handlers, plus
        /// the change handlers that repaint the preview.
        /// </summary>
        private void InitializeComponent()
        {
            this.colorHighlight = new ColorSwatch();
            this.label1 = new System.Windows.Forms.Label();
            this.chkFillRange = new CheckEdit();
            this.chkOutlineRange = new CheckEdit();
            this.label2 = new System.Windows.Forms.Label();
            this.pnlPreview = new System.Windows.Forms.Panel();
            this.chkDrawSelectionBars = new CheckEdit();
            this.rbnThickLines = new CheckEdit();
            this.rbnThinLines = new CheckEdit();
            this.chkPreviewTarget = new CheckEdit();
            this.pnlPreviewPosition = new System.Windows.Forms.Panel();
            this.rbnNotHodeCode = new CheckEdit();
            this.rbnNotMoveWindow = new CheckEdit();
            this.rbnMoveWindow = new CheckEdit();
            this.label3 = new System.Windows.Forms.Label();
            this.chkShowTypeName = new CheckEdit();
            this.chkDropMarker = new CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.colorHighlight.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkFillRange.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkOutlineRange.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkDrawSelectionBars.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbnThickLines.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbnThinLines.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkPreviewTarget.Properties)).BeginInit();
            this.pnlPreviewPosition.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.rbnNotHodeCode.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbnNotMoveWindow.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbnMoveWindow.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkShowTypeName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkDropMarker.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // colorHighlight
            // 
            this.colorHighlight.Color = System.Drawing.Color.Green;
            this.colorHighlight.Cursor = System.Windows.Forms.Cursors.Hand;
            this.colorHighlight.DropDownOnMouseHover = false;
            this.colorHighlight.EditValue = "colorSwatch1";
            this.colorHighlight.InternalCloseOnLostFocus = true;
            this.colorHighlight.InternalCloseOnOuterMouseClick = true;
            this.colorHighlight.Location = new System.Drawing.Point(103, 36);
            this.colorHighlight.Name = "colorHighlight";
            this.colorHighlight.Properties.Buttons.AddRange(new EditorButton[] {
                new EditorButton(ButtonPredefines.Combo)});
            this.colorHighlight.Properties.PopupSizeable = false;
            this.colorHighlight.Properties.ShowPopupCloseButton = false;
            this.colorHighlight.ShowColorName = false;
            this.colorHighlight.Size = new System.Drawing.Size(152, 20);
            this.colorHighlight.TabIndex = 2;
            this.colorHighlight.ToolTip = null;
            this.colorHighlight.ColorChange += new System.EventHandler(this.UpdatePreview);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(7, 39);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(77, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "&Highlight color:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // chkFillRange
            // 
            this.chkFillRange.EditValue = true;
            this.chkFillRange.Location = new System.Drawing.Point(6, 160);
            this.chkFillRange.Name = "chkFillRange";
            this.chkFillRange.Properties.Caption = "&Layer previewed code with a semi-transparent fill.";
            this.chkFillRange.Size = new System.Drawing.Size(415, 21);
            this.chkFillRange.TabIndex = 8;
            this.chkFillRange.CheckedChanged += new System.EventHandler(this.chkFillRange_CheckedChanged);
            // 
            // chkOutlineRange
            // 
            this.chkOutlineRange.EditValue = true;
            this.chkOutlineRange.Location = new System.Drawing.Point(6, 135);
            this.chkOutlineRange.Name = "chkOutlineRange";
            this.chkOutlineRange.Properties.Caption = "&Outline preview";
            this.chkOutlineRange.Size = new System.Drawing.Size(191, 21);
            this.chkOutlineRange.TabIndex = 6;
            this.chkOutlineRange.CheckedChanged += new System.EventHandler(this.UpdatePreview);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 184);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(48, 13);
            this.label2.TabIndex = 8;
            this.label2.Text = "Preview:";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pnlPreview
            // 
            this.pnlPreview.Location = new System.Drawing.Point(6, 208);
            this.pnlPreview.Name = "pnlPreview";
            this.pnlPreview.Size = new System.Drawing.Size(373, 145);
            this.pnlPreview.TabIndex = 9;
            this.pnlPreview.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlPreview_Paint);
            // 
            // chkDrawSelectionBars
            // 
            this.chkDrawSelectionBars.EditValue = true;
            this.chkDrawSelectionBars.Location = new System.Drawing.Point(6, 64);
            this.chkDrawSelectionBars.Name = "chkDrawSelectionBars";
            this.chkDrawSelectionBars.Properties.Caption = "&Draw selection bars:";
            this.chkDrawSelectionBars.Size = new System.Drawing.Size(188, 21);
            this.chkDrawSelectionBars.TabIndex = 3;
            this.chkDrawSelectionBars.CheckedChanged += new System.EventHandler(this.chkDrawSelectionBars_CheckedChanged);
            // 
            // rbnThickLines
            // 
            this.rbnThickLines.EditValue = true;
            this.rbnThickLines.Location = new System.Drawing.Point(27, 106);
            this.rbnThickLines.Name = "rbnThickLines";
            this.rbnThickLines.Properties.Caption = "Use thick lines";
            this.rbnThickLines.Properties.CheckStyle = CheckStyles.Radio;
            this.rbnThickLines.Properties.RadioGroupIndex = 0;
            this.rbnThickLines.Size = new System.Drawing.Size(189, 21);
            this.rbnThickLines.TabIndex = 5;
            this.rbnThickLines.CheckedChanged += new System.EventHandler(this.UpdatePreview);
            // 
            // rbnThinLines
            // 
            this.rbnThinLines.Location = new System.Drawing.Point(27, 85);
            this.rbnThinLines.Name = "rbnThinLines";
            this.rbnThinLines.Properties.Caption = "Use thin lines";
            this.rbnThinLines.Properties.CheckStyle = CheckStyles.Radio;
            this.rbnThinLines.Properties.RadioGroupIndex = 0;
            this.rbnThinLines.Size = new System.Drawing.Size(195, 21);
            this.rbnThinLines.TabIndex = 4;
            this.rbnThinLines.TabStop = false;
            this.rbnThinLines.CheckedChanged += new System.EventHandler(this.UpdatePreview);
            // 
            // chkPreviewTarget
            // 
            this.chkPreviewTarget.Location = new System.Drawing.Point(6, 8);
            this.chkPreviewTarget.Name = "chkPreviewTarget";
            this.chkPreviewTarget.Properties.Caption = "&Preview target locations when Control key is held down.";
            this.chkPreviewTarget.Size = new System.Drawing.Size(445, 21);
            this.chkPreviewTarget.TabIndex = 1;
            // 
            // pnlPreviewPosition
            // 
            this.pnlPreviewPosition.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.pnlPreviewPosition.Controls.Add(this.rbnNotHodeCode);
            this.pnlPreviewPosition.Controls.Add(this.rbnNotMoveWindow);
            this.pnlPreviewPosition.Controls.Add(this.rbnMoveWindow);
            this.pnlPreviewPosition.Controls.Add(this.label3);
            this.pnlPreviewPosition.Location = new System.Drawing.Point(5, 398);
            this.pnlPreviewPosition.Name = "pnlPreviewPosition";
            this.pnlPreviewPosition.Size = new System.Drawing.Size(513, 86);
            this.pnlPreviewPosition.TabIndex = 9;
            // 
            // rbnNotHodeCode
            // 
            this.rbnNotHodeCode.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.rbnNotHodeCode.EditValue = true;
            this.rbnNotHodeCode.Location = new System.Drawing.Point(16, 37);
            this.rbnNotHodeCode.Name = "rbnNotHodeCode";
            this.rbnNotHodeCode.Properties.Caption = "Only move the Quick Nav window when it hides the code preview.";
            this.rbnNotHodeCode.Properties.CheckStyle = CheckStyles.Radio;
            this.rbnNotHodeCode.Properties.RadioGroupIndex = 1;
            this.rbnNotHodeCode.Size = new System.Drawing.Size(489, 21);
            this.rbnNotHodeCode.TabIndex = 12;
            // 
            // rbnNotMoveWindow
            // 
            this.rbnNotMoveWindow.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.rbnNotMoveWindow.Location = new System.Drawing.Point(16, 58);
            this.rbnNotMoveWindow.Name = "rbnNotMoveWindow";
            this.rbnNotMoveWindow.Properties.Caption = "Do not move the Quick Nav window during code previews.";
            this.rbnNotMoveWindow.Properties.CheckStyle = CheckStyles.Radio;
            this.rbnNotMoveWindow.Properties.RadioGroupIndex = 1;
            this.rbnNotMoveWindow.Size = new System.Drawing.Size(486, 21);
            this.rbnNotMoveWindow.TabIndex = 13;
            this.rbnNotMoveWindow.TabStop = false;
            // 
            // rbnMoveWindow
            // 
            this.rbnMoveWindow.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.rbnMoveWindow.Location = new System.Drawing.Point(16, 16);
            this.rbnMoveWindow.Name = "rbnMoveWindow";
            this.rbnMoveWindow.Properties.Caption = "Move the Quick Nav window near code previews.";
            this.rbnMoveWindow.Properties.CheckStyle = CheckStyles.Radio;
            this.rbnMoveWindow.Properties.RadioGroupIndex = 1;
            this.rbnMoveWindow.Size = new System.Drawing.Size(487, 21);
            this.rbnMoveWindow.TabIndex = 11;
            this.rbnMoveWindow.TabStop = false;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(0, -2);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(58, 13);
            this.label3.TabIndex = 0;
            this.label3.Text = "Positioning";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // chkShowTypeName
            // 
            this.chkShowTypeName.EditValue = true;
            this.chkShowTypeName.Location = new System.Drawing.Point(200, 135);
            this.chkShowTypeName.Name = "chkShowTypeName";
            this.chkShowTypeName.Properties.Caption = "&Show qualifier for elements ";
            this.chkShowTypeName.Size = new System.Drawing.Size(318, 21);
            this.chkShowTypeName.TabIndex = 7;
            // 
            // chkDropMarker
            // 
            this.chkDropMarker.EditValue = true;
            this.chkDropMarker.Location = new System.Drawing.Point(6, 363);
            this.chkDropMarker.Name = "chkDropMarker";
            this.chkDropMarker.Properties.Caption = "&Drop markers when jumping to new locations (for quick return with Escape)";
            this.chkDropMarker.Size = new System.Drawing.Size(504, 21);
            this.chkDropMarker.TabIndex = 10;
            // 
            // OptQuickNav
            // 
            this.Controls.Add(this.chkDropMarker);
            this.Controls.Add(this.chkShowTypeName);
            this.Controls.Add(this.pnlPreviewPosition);
            this.Controls.Add(this.chkPreviewTarget);
            this.Controls.Add(this.rbnThinLines);
            this.Controls.Add(this.rbnThickLines);
            this.Controls.Add(this.chkDrawSelectionBars);
            this.Controls.Add(this.pnlPreview);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.chkOutlineRange);
            this.Controls.Add(this.chkFillRange);
            this.Controls.Add(this.colorHighlight);
            this.Controls.Add(this.label1);
            this.Name = "OptQuickNav";
            this.Size = new System.Drawing.Size(520, 480);
            this.PreparePage += new OptionsPage.PreparePageEventHandler(this.OptQuickNav_PreparePage);
            this.RestoreDefaults += new OptionsPage.RestoreDefaultsEventHandler(this.OptQuickNav_RestoreDefaults);
            this.CommitChanges += new OptionsPage.CommitChangesEventHandler(this.OptQuickNav_CommitChanges);
            ((System.ComponentModel.ISupportInitialize)(this.colorHighlight.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkFillRange.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkOutlineRange.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkDrawSelectionBars.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbnThickLines.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbnThinLines.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkPreviewTarget.Properties)).EndInit();
            this.pnlPreviewPosition.ResumeLayout(false);
            this.pnlPreviewPosition.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.rbnNotHodeCode.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbnNotMoveWindow.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbnMoveWindow.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkShowTypeName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkDropMarker.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Created in PreparePage and used to paint the preview background and border.
        /// </summary>
        private Brush _PreviewFillBrush;
        private Pen _PreviewBorderPen;

        /// <summary>
        /// Corners of the mock code range in pnlPreview pixels: the range starts at _UpperLeft and
        /// ends at _BottomRight.
        /// </summary>
        private System.Drawing.Point _UpperLeft;
        private System.Drawing.Point _BottomRight;
        private int _TopOfBottomLine;
        private int _BottomOfTopLine;
        private int _LineHeight;

        /// <summary>
        /// Lengths of the horizontal selection bars drawn on the first and last lines of the mock
        /// range.
        /// </summary>
        private int _TopTextLength;
        private int _BottomTextLength;
        
        /// <summary>
        /// Shared by the color swatch, outline check and both line-width radios; it only schedules
        /// a repaint.
        /// </summary>
        private void UpdatePreview(object sender, EventArgs e)
        {
            pnlPreview.Invalidate();
        }

        private void OptQuickNav_PreparePage(object sender, OptionsPageStorageEventArgs ea)
        {
            // Worked values: _TopOfBottomLine = 120 - 16 = 104 and _BottomOfTopLine = 32 + 16 =
            // 48.
            _LineHeight = 16;
            _PreviewFillBrush = new SolidBrush(SolriNex.VSSettings.BackgroundColor);
            _PreviewBorderPen = new Pen(SystemColors.WindowFrame);
            _UpperLeft = new Point(32, 32);
            _BottomRight = new Point(150, 120);
            _TopOfBottomLine = _BottomRight.Y - _LineHeight;
            _BottomOfTopLine = _UpperLeft.Y + _LineHeight;
            _BottomTextLength = 118;
            _TopTextLength = 64;
            // Must follow the geometry assignments above, because the path is built from those
            // fields and the panel width.
            BuildFillPath();
            using (var storage = SolriNex.Options.GetStorage(@"Editor\Navigation", "QuickNav"))
            {
                // These fallback values match what RestoreDefaults assigns.
                colorHighlight.Color = storage.ReadColor("Options", "HighlightColor", DefaultHighlightColor);
                chkPreviewTarget.Checked = storage.ReadBoolean("Options", "PreviewTarget", true);
                chkFillRange.Checked = storage.ReadBoolean("Options", "FillRange", true);
                chkOutlineRange.Checked = storage.ReadBoolean("Options", "OutlineRange", true);
                chkDrawSelectionBars.Checked = storage.ReadBoolean("Options", "DrawSelectionBars", true);
                chkShowTypeName.Checked = storage.ReadBoolean("Options", "ShowTypeNames", false);
                chkDropMarker.Checked = storage.ReadBoolean("Options", "DropMarker", true);

                rbnThickLines.Checked = storage.ReadBoolean("Options", "ThickSelectionBars", true);
                // A stored number outside the three cases checks no radio in the switch, so the
                // radios keep their current state.
                PreviewPosition pos = (PreviewPosition)storage.ReadInt32("Options", "PreviewPosition", (int)PreviewPosition.NotHideCode);
                switch (pos)
                {
                    case PreviewPosition.Move:
                        rbnMoveWindow.Checked = true;
                        break;
                    case PreviewPosition.NotHideCode:
                        rbnNotHodeCode.Checked = true;
                        break;
                    case PreviewPosition.NotMove:
                        rbnNotMoveWindow.Checked = true;
                        break;
                }
            }
            rbnThinLines.Checked = !rbnThickLines.Checked;
            // Enables or disables the line-width radios to match the loaded selection-bar setting.
            SelectionBarOptionChanged();
        }


        private void OptQuickNav_CommitChanges(object sender, OptionsPageStorageEventArgs ea)
        {
            using (var storage = SolriNex.Options.GetStorage(@"Editor\Navigation", "QuickNav"))
            {
                storage.WriteColor("Options", "HighlightColor", colorHighlight.Color);
                storage.WriteBoolean("Options", "PreviewTarget", chkPreviewTarget.Checked);
                storage.WriteBoolean("Options", "FillRange", chkFillRange.Checked);
                storage.WriteBoolean("Options", "OutlineRange", chkOutlineRange.Checked);
                storage.WriteBoolean("Options", "DrawSelectionBars", chkDrawSelectionBars.Checked);
                storage.WriteBoolean("Options", "ShowTypeNames", chkShowTypeName.Checked);
                storage.WriteBoolean("Options", "DropMarker", chkDropMarker.Checked);

                storage.WriteBoolean("Options", "ThickSelectionBars", rbnThickLines.Checked);
                // If no positioning radio is checked, no PreviewPosition value is written, and the
                // stored value stays as it was.
                if (rbnMoveWindow.Checked)
                    storage.WriteInt32("Options", "PreviewPosition", (int)PreviewPosition.Move);
                else if (rbnNotHodeCode.Checked)
                    storage.WriteInt32("Options", "PreviewPosition", (int)PreviewPosition.NotHideCode);
                else if (rbnNotMoveWindow.Checked)
                    storage.WriteInt32("Options", "PreviewPosition", (int)PreviewPosition.NotMove);
            }
        }

        /// <summary>
        /// Resets the controls only; nothing is written to storage here.
        /// </summary>
        private void OptQuickNav_RestoreDefaults(object sender, OptionsPageEventArgs ea)
        {
            colorHighlight.Color = DefaultHighlightColor;
            chkPreviewTarget.Checked = true;
            chkFillRange.Checked = true;
            chkOutlineRange.Checked = true;
            chkDrawSelectionBars.Checked = true;
            chkShowTypeName.Checked = false;
            chkDropMarker.Checked = true;

            rbnThickLines.Checked = true;
            rbnThinLines.Checked = false;

            // Matches the NotHideCode fallback that PreparePage uses.
            rbnNotHodeCode.Checked = true;
            SelectionBarOptionChanged();
            pnlPreview.Invalidate();
        }


        /// <summary>
        /// Shared by PreparePage (as the read fallback) and RestoreDefaults.
        /// </summary>
        public static Color DefaultHighlightColor = Color.FromArgb(78, 118, 238);

        /// <summary>
        /// Traces a selection-shaped outline around the mock range. With a 373-pixel panel the
        /// points are (32,32), (368,32), (368,104), (150,104), (150,120), (4,120), (4,48) and
        /// (32,48).
        /// </summary>
        private void BuildFillPath()
        {
            int previewWidth = pnlPreview.Width;
            var points = new[] { 
                new Point(_UpperLeft.X, _UpperLeft.Y), 
                new Point(previewWidth - 5, _UpperLeft.Y), 
                new Point(previewWidth - 5, _TopOfBottomLine), 
                new Point(_BottomRight.X, _TopOfBottomLine), 
                new Point(_BottomRight.X, _BottomRight.Y), 
                new Point(4, _BottomRight.Y), 
                new Point(4, _BottomOfTopLine), 
                new Point(_UpperLeft.X, _BottomOfTopLine) 
                };
            // The first point starts the figure, the middle points are lines, and the last point
            // also closes the subpath back to the start.
            byte[] pointTypes = new byte[points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                if (i == 0)
                {
                    pointTypes[i] = (byte)(PathPointType.Start);
                }
                else if (i == points.Length - 1)
                {
                    pointTypes[i] = (byte)(PathPointType.CloseSubpath | PathPointType.Line);
                }
                else
                {
                    pointTypes[i] = (byte)(PathPointType.Line);
                }
            }
            _FillPath = new GraphicsPath(points, pointTypes);
        }

        GraphicsPath _FillPath;
        private void pnlPreview_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Rectangle r = pnlPreview.ClientRectangle;
            g.SmoothingMode = SmoothingMode.None;
            g.FillRectangle(_PreviewFillBrush, r);
            // Shrinking by one pixel keeps the right and bottom border edges inside the client
            // area.
            r.Width = r.Width - 1;
            r.Height = r.Height - 1;
            g.DrawRectangle(_PreviewBorderPen, r);
            System.Drawing.Color highlightColor = colorHighlight.Color;

            const int MaxAlpha = 255;
            if (chkFillRange.Checked)
            {
                // 255 * 0.15 = 38.25, truncated to an alpha of 38.
                int fillAlpha = (int)(MaxAlpha * 0.15f);
                Brush brush = new SolidBrush(Color.FromArgb(fillAlpha, highlightColor));
                e.Graphics.FillPath(brush, _FillPath);
            }

            if (chkOutlineRange.Checked)
            {
                // 255 * 0.3 = 76.5, truncated to 76; the clamp keeps the alpha at least 1.
                int outlineAlpha = (int)(MaxAlpha * 0.3f);
                if (outlineAlpha < 1)
                    outlineAlpha = 1;
                Pen brush = new Pen(Color.FromArgb(outlineAlpha, highlightColor), 1);
                g.DrawPath(brush, _FillPath);
            }

            if (chkDrawSelectionBars.Checked)
            {
                int selectionBarWidth = 1;
                if (rbnThickLines.Checked)
                    selectionBarWidth = 2;
                // With thick 2-pixel lines, offset 1 shifts the top-left bars one pixel inward;
                // thin lines get offset 0.
                var offset = selectionBarWidth - 1;
                Pen brush = new Pen(Color.FromArgb(MaxAlpha, highlightColor), selectionBarWidth);
                // With thin lines, the top bar runs from (32,32) to (96,32), and the left bar runs
                // from (32,32) down to (32,48).
                g.DrawLine(brush, _UpperLeft.X + offset, _UpperLeft.Y + offset, _UpperLeft.X + offset + _TopTextLength, _UpperLeft.Y + offset);
                g.DrawLine(brush, _UpperLeft.X + offset, _UpperLeft.Y + offset, _UpperLeft.X + offset, _BottomOfTopLine);
                // The bottom bar runs from (150 - 118, 120) = (32,120) to (150,120), and the right
                // bar runs from (150,120) up to (150,104).
                g.DrawLine(brush, _BottomRight.X - _BottomTextLength, _BottomRight.Y, _BottomRight.X, _BottomRight.Y);
                g.DrawLine(brush, _BottomRight.X, _BottomRight.Y, _BottomRight.X, _TopOfBottomLine);
            }

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The line-width radios are only meaningful while selection bars are drawn.
        /// </summary>
        private void SelectionBarOptionChanged()
        {
            rbnThickLines.Enabled = chkDrawSelectionBars.Checked;
            rbnThinLines.Enabled = chkDrawSelectionBars.Checked;
        }
        private void chkDrawSelectionBars_CheckedChanged(object sender, EventArgs e)
        {
            SelectionBarOptionChanged();
            pnlPreview.Invalidate();
        }

        /// <summary>
        /// The fill setting needs only a repaint; the Paint handler reads the check state directly.
        /// </summary>
        private void chkFillRange_CheckedChanged(object sender, EventArgs e)
        {
            pnlPreview.Invalidate();
        }
    }
}
