/*
 * Builds a three-column TableLayoutPanel one row at a time and creates the labels, links and
 * pictures placed in it, all sharing one lazily created Arial 9 font and a small left margin.
 * Callers create controls with the Create methods, then add them through AddControlToTable or
 * AddControlsToLine, each of which fills a new row at the current RowCount and then raises
 * RowCount by one. GetControls hands the table back as the single control to host. Most Create
 * methods return null for empty input, which AddControlToTable skips without error.
 */
using System;
using System.Collections.Generic;

using System.Reflection;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel.Design;

using DevExpress.SolriNex.Common;

using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.SolriNex.Core;
using RowStyle = System.Windows.Forms.RowStyle;

namespace ObmeLin
{
    public class ActionControls : IActionControls
    {
        #region vars & ini
        private const string STR_ZenmeRixIcon = "ObmeLin.ZenmeRixIcon16x16.bmp";
        private Font _DefaultFont;
        private TableLayoutPanel _Table = null;
        private Image _ZenmeRixIcon;
        public ActionControls()
        {
            _Table = new TableLayoutPanel();
            // AutoSize with GrowAndShrink lets the table size itself to its content, so it grows
            // and shrinks as rows are added.
            _Table.AutoSize = true;
            _Table.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            // The three columns whose cells the add calls fill (a table of no columns has no cell for them).
            _Table.ColumnCount = 3;
            _Table.ColumnStyles.Add(new ColumnStyle());
            _Table.ColumnStyles.Add(new ColumnStyle());
            _Table.ColumnStyles.Add(new ColumnStyle());
        }
        #endregion
        #region METHODS
        #region ADD CONTROL TO TABLE
        public void AddControlToTable(Control control, int column)
        {
            AddControlToTable(control, column, 1);
        }
        /// <summary>
        /// Places the control in the given column of a new row whose index is the current RowCount.
        /// A null control is ignored, so the result of a Create method that returns null on empty
        /// text can be passed straight in. A span above 1 stretches the control across that many
        /// columns, and 1 or less keeps a single cell.
        /// </summary>
        public void AddControlToTable(Control control, int column, int columnSpan)
        {
            if (control == null)
                return;
            // Adds at most one RowStyle per call, and only when there are fewer styles than rows.
            // Traced from an empty table: the first call has 0 styles and 0 rows, adds no style
            // and fills row 0; the second call sees 0 < 1, adds one style and fills row 1.
            if (Table.RowStyles.Count < Table.RowCount)
                Table.RowStyles.Add(new RowStyle());

            int row = Table.RowCount;
            Table.Controls.Add(control, column, row);
            if (columnSpan > 1)
                Table.SetColumnSpan(control, columnSpan);
            // Raising RowCount after the add is what makes the next call open a fresh row.
            Table.RowCount = row + 1;
        }
        /// <summary>
        /// Fills one new row from left to right: controls[i] goes in column i, so the argument
        /// order is the column order.
        /// </summary>
        public void AddControlsToLine(params Control[] controls)
        {
            int rowNumber = Table.RowCount;
            if (Table.RowStyles.Count < Table.RowCount)
                Table.RowStyles.Add(new RowStyle());
            for(int i = 0; i < controls.Length; i++)
                Table.Controls.Add(controls[i], i, rowNumber);
            Table.RowCount = rowNumber + 1;
        }
        #endregion
        #region Create CONTROL 
        public ActionLink CreateActionLink(string text, string toolTipText, bool fill)
        {
            ActionLink ctrl = new ActionLink(text);
            ctrl.AutoSize = true;
            ctrl.ToolTipText = toolTipText;
            ctrl.Font = DefaultFont;
         
            // With fill set, the link is pinned to the left of its cell and indented by 10 pixels.
            if (fill)
            {
                ctrl.Margin = new Padding(10, 0, 0, 0);
                ctrl.Anchor = AnchorStyles.Left;
            }
            return ctrl;
        }
        public LabelControl CreateMultilineLabel(string text)
        {
            if (string.IsNullOrEmpty(text))
                return null;
            LabelControl ctrl = new LabelControl();
            ctrl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            ctrl.Font = DefaultFont;
            ctrl.Text = text;
            ctrl.ForeColor = Color.FromArgb(115, 113, 115);
            // Vertical auto-size keeps the width given by the left and right anchors and grows the
            // height to wrap the text.
            ctrl.AutoSizeMode = LabelAutoSizeMode.Vertical;
            ctrl.Margin = this.DefaultMargin;
            return ctrl;
        }
        public PictureBox CreatePictureBox(Image image)
        {
            if (image == null)
                return null;
            PictureBox ctrl = new PictureBox();
            ctrl.Image = image;
            // A left margin of 14 replaces the default of 3, and the other sides come from
            // DefaultMargin, which are 0.
            ctrl.Margin = new Padding(14, DefaultMargin.Top, DefaultMargin.Right, DefaultMargin.Bottom);
            ctrl.SizeMode = PictureBoxSizeMode.AutoSize;
            return ctrl;

        }
        public LabelControl CreateLabel(string text, bool fill)
        {
            if (string.IsNullOrEmpty(text))
                return null;
            LabelControl ctrl = new LabelControl();
            ctrl.Font = DefaultFont;
            ctrl.AutoSize = true;
            ctrl.Margin = DefaultMargin;
            ctrl.Padding = new Padding(0, 0, 0, 1);
            ctrl.Text = text;
            if (fill)
                ctrl.Anchor = AnchorStyles.Left;
            return ctrl;
        }
        public Control CreateStdMultiFontLabel(string leftSide, string middleSide)
        {
            return CreateStdMultiFontLabel(leftSide, middleSide, ":");
        }
        /// <summary>
        /// Appends up to three text runs in order (regular, bold, regular) and stops at the first
        /// null or empty piece. For example, ("Name", "Foo") with the default ":" gives Name in
        /// regular, Foo in bold and : in regular. An empty middle part drops the right part even
        /// when one is given, and an empty left part returns null.
        /// </summary>
        public Control CreateStdMultiFontLabel(string leftSide, string middleSide, string rightSide)
        {
            if (string.IsNullOrEmpty(leftSide))
                return null;
            MultiFontLabel label = new MultiFontLabel();
            label.Anchor = AnchorStyles.Left;
            label.Margin = new Padding(1, 0, 0, 1);
            label.AddText(leftSide, DefaultFont);
            if (string.IsNullOrEmpty(middleSide))
                return label;
            label.AddText(middleSide, DefaultBoldFont);
            if (string.IsNullOrEmpty(rightSide))
                return label;
            label.AddText(rightSide, DefaultFont);
            return label;
        }
        #endregion
        #endregion
        #region Implement IActionControls

        #region Methods
        /// <summary>
        /// The table is the only control returned, so everything added through the add methods
        /// reaches the host inside it.
        /// </summary>
        public virtual IEnumerable<Control> GetControls()
        {
            List<Control> list = new List<Control>();
            list.Add(Table);
            return list;
        }
        #endregion
        #endregion
        #region Props
        public TableLayoutPanel Table { get { return _Table; } }
        public Font DefaultFont
        {
            get 
            {
                // Created on first use and then reused by every control that takes DefaultFont.
                if (_DefaultFont == null)
                    _DefaultFont = new Font("Arial", 9.0f);
                return _DefaultFont; 
            }
        }
        /// <summary>
        /// Builds a new bold Font from DefaultFont's family and size on every read.
        /// </summary>
        public Font DefaultBoldFont { get { return new Font(DefaultFont.FontFamily, DefaultFont.Size, FontStyle.Bold); } }
        /// <summary>
        /// Gives a 3-pixel left margin and nothing on the other sides, as a new value on each read.
        /// </summary>
        public Padding DefaultMargin { get { return new Padding(3, 0, 0, 0); } }
        /// <summary>
        /// Loaded once from the embedded resource. STR_ZenmeRixIcon must match the manifest resource
        /// name exactly.
        /// </summary>
        public Image ZenmeRixImage
        {
            get
            {
                if (_ZenmeRixIcon == null)
                {
                    _ZenmeRixIcon = Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream(STR_ZenmeRixIcon));
                }
                return _ZenmeRixIcon;
            }
        }
        #endregion
    }
}
