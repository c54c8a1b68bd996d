/*
 * Implements a borderless, drop-shadowed popup where the user picks a table size with the
 * keyboard. Arrow keys grow or shrink a grid of small cells. Enter closes the popup with OK and
 * Escape closes it with Cancel. SetDimensions seeds the counts and UpdateSize fits the window to
 * the title, the two count labels and the grid. The Paint handler then draws them using the same
 * margin and cell constants, so sizing and drawing stay in step. When MaxRecommendedCells is
 * nonzero and rows times columns exceeds it, the borders turn red, a warning line is drawn below
 * the grid and the window grows to hold it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CR_TableSizeUI
{
#region Using Directives
    using System.Drawing.Drawing2D;
    using DevExpress.SolriNex.StructuralParser;
    using DevExpress.SolriNex.PlugInCore;
    using DevExpress.SolriNex.Core;
    using DevExpress.SolriNex.Common;

    #endregion

    public class FrmGetTableDimensions : Form
    {
        #region Instance Data
        /// <summary>
        /// A cell is an 8-pixel square and each cell takes a 10-pixel step (edge plus border), so 5
        /// columns span 50 pixels.
        /// </summary>
        private const int INT_CellEdge = 8;
        private const int INT_CellBorder = 2;
        private const int INT_LeftMargin = 4;
        private const int INT_RightMargin = 4;
        private const int INT_TopMargin = 4;
        private const int INT_TitleMargin = 4;
        private const int INT_BottomMargin = 4;

        /// <summary>
        /// Extended window style that makes Windows paint the window double-buffered, which reduces
        /// flicker when the form repaints on each key press.
        /// </summary>
        private const int WS_EX_COMPOSITED = 0x02000000;
        /// <summary>
        /// Window class style that gives the popup a drop shadow.
        /// </summary>
        private const int CS_DROPSHADOW = 0x00020000;

        private int _NumColumns = 1;
        private int _NumRows = 1;

        /// <summary>
        /// Zero means no limit: MaxRecommendedCellsExceeded returns false while this stays 0.
        /// </summary>
        private int _MaxRecommendedCells = 0;
#endregion

        private System.ComponentModel.IContainer components = null;

        public FrmGetTableDimensions()
        {
            InitializeComponent();
        }


        #region Properties
        /// <summary>
        /// Adds both styles to whatever the base form would use. They are applied when the window
        /// handle is created.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {                

                CreateParams newCreateParams = base.CreateParams;
                newCreateParams.ExStyle |= WS_EX_COMPOSITED;
                newCreateParams.ClassStyle |=  CS_DROPSHADOW;
                return newCreateParams;
            }
        }
        /// <summary>
        /// The background is not erased here. DrawBackground fills the whole client area during
        /// Paint, so skipping the erase loses nothing and avoids a flash.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // Don't allow the background to paint
        }
        #endregion Properties

        #region Methods
        #region Publics
        /// <summary>
        /// Each count is checked on its own and falls back to 1 outside 1..999. For example,
        /// SetDimensions(0, 5) gives 1 column and 5 rows. The keyboard handler applies no such
        /// upper cap.
        /// </summary>
        public void SetDimensions(int numColumns, int numRows)
        {
            bool columnsValid = (numColumns < 1000) && (numColumns > 0);
            bool rowsValid = (numRows < 1000) && (numRows > 0);

            if (columnsValid)
            {
                _NumColumns = numColumns;
            }
            else
            {
                _NumColumns = 1;
            }

            if (rowsValid)
            {
                _NumRows = numRows;
            }
            else
            {
                _NumRows = 1;
            }
            Invalidate();
            UpdateSize();
        }

        /// <summary>
        /// Height is top margin + title + 10 per row + title margin + bottom margin + label height.
        /// With a 13-pixel title and label and 3 rows: 4+13+30+4+4+13 = 68.
        /// </summary>
        public void UpdateSize()
        {
            int titleHeight = (int)Math.Round(TitleHeight);
            int idealHeight = INT_TopMargin + titleHeight + (INT_CellEdge + INT_CellBorder) * _NumRows + INT_TitleMargin + INT_BottomMargin + LabelHeight;
            if(MaxRecommendedCellsExceeded)
            {
                // The extra title height plus bottom margin leaves room for the warning line that
                // DrawLabels places at the bottom edge.
                idealHeight += titleHeight + INT_BottomMargin;
            }
            // Height and Width are assigned only when they differ, which avoids needless resizes.
            if(idealHeight!= Height)
            {
                Height = idealHeight;
            }
            int idealWidth = IdealWidth;
            if (idealWidth != Width)
            {
                Width = idealWidth;
            }
        }

        /// <summary>
        /// Grid width plus margins plus the row label, but never narrower than the title. With 5
        /// columns and a 7-pixel row label: 50+4+4+7 = 65. A 120-pixel title raises this to 4+120+4
        /// = 128.
        /// </summary>
        public int IdealWidth
        {
            get
            {
                int result = (INT_CellEdge + INT_CellBorder) * _NumColumns + INT_LeftMargin + INT_RightMargin + LabelRowsWidth;
                int minTitleWidth = INT_LeftMargin + (int)Math.Round(TitleWidth) + INT_RightMargin;
                if (result < minTitleWidth)
                    result = minTitleWidth;
                return result;
            }
        }
        #endregion

        #region Protecteds
        #endregion

        #region Internals
        #endregion

        #region Privates
        /// <summary>
        /// Fills the form with the control colour, then a header strip (top margin plus title
        /// height), then a one-pixel outline. The outline is shrunk by 1 because DrawRectangle
        /// covers width+1 pixels, so otherwise its right and bottom edges would fall outside the
        /// client area.
        /// </summary>
        private void DrawBackground(Graphics graphics)
        {
            Rectangle headerRectangle = ClientRectangle;
            headerRectangle.Height = INT_TopMargin + (int) Math.Round(TitleHeight);

            graphics.FillRectangle(SystemBrushes.Control, ClientRectangle);
            graphics.FillRectangle(SystemBrushes.InactiveCaption, headerRectangle);

            Rectangle ClientAreaShadow = ClientRectangle;
            ClientAreaShadow.Width -= 1;
            ClientAreaShadow.Height -= 1;
            graphics.DrawRectangle(SystemPens.ControlDark, ClientAreaShadow);
        }
        /// <summary>
        /// The white square is filled first and then outlined. The outline spans 9 pixels, so the
        /// 10-pixel step leaves a 1-pixel gap between neighbours.
        /// </summary>
        private void DrawCell(Graphics graphics,Pen borderPen, int left, int top)
        {
            graphics.FillRectangle(Brushes.White, left, top, INT_CellEdge, INT_CellEdge);
            graphics.DrawRectangle(borderPen, left, top, INT_CellEdge, INT_CellEdge);
        }

        private void DrawLabels(Graphics graphics)
        {

            // The title sits inside the header strip at the top-left margin.
            graphics.DrawString(Text, Font, SystemBrushes.InactiveCaptionText, INT_LeftMargin, INT_TopMargin);

            // Centres the column count over the grid. With a 7-pixel row label, 5 columns and a
            // 7-pixel count: 4+7+25-3.5 = 32.5.
            float labelColumns_Left = INT_LeftMargin +  LabelRowsWidth + ((INT_CellEdge + INT_CellBorder) * _NumColumns) / 2f - LabelColumnsWidth / 2f;
            float labelColumns_Top = INT_TopMargin + TitleHeight;
            graphics.DrawString(_NumColumns.ToString(), Font, SystemBrushes.WindowText, labelColumns_Left, labelColumns_Top);

            float labelRows_Left = INT_LeftMargin / 2f;
            // Unlike the column label, both halves here use integer division. With 3 rows and a
            // 13-pixel label: 30/2 = 15 and 13/2 = 6.
            float labelRows_Top = INT_TopMargin + TitleHeight + INT_TitleMargin + ((INT_CellEdge + INT_CellBorder) * _NumRows) / 2 + LabelHeight / 2;
            graphics.DrawString(_NumRows.ToString(), Font, SystemBrushes.WindowText, labelRows_Left, labelRows_Top);

            if(MaxRecommendedCellsExceeded)
            {
                // The warning is centred under the grid. Its top is set so the text ends one
                // bottom margin above the form's lower edge.
                string warningText = string.Format("{0} Cells!", _NumRows * _NumColumns);
                int tmpInt;
                float tmpFloat;
                SizeF warningTextBox = TextDrawHelper.GetTextBox(warningText, Handle, Font);
                tmpInt = (int) Math.Round(warningTextBox.Width);
                tmpFloat =  INT_LeftMargin + LabelRowsWidth+((INT_CellEdge + INT_CellBorder) * _NumColumns) / 2f - tmpInt / 2f;
                graphics.DrawString(warningText, Font,Brushes.DarkRed, tmpFloat, Height - INT_BottomMargin - (int)Math.Round(TextDrawHelper.GetTextBox(warningText, Handle, Font).Height));

            }
        }

        /// <summary>
        /// Measures the decimal text of the number with the form's font against its window handle.
        /// </summary>
        private SizeF GetNumberBox(int number)
        {
            return TextDrawHelper.GetTextBox(number.ToString(), Handle, Font);
        }
        #endregion
        #endregion Methods

        #region EventHandlers
        // Handles this.Paint
        private void FrmGetTableDimensions_Paint(object sender, PaintEventArgs e)
        {
            // The grid starts right of the row label and below the header, title margin and column
            // label row.
            int cellLeft = INT_LeftMargin + LabelRowsWidth;
            int cellTop = INT_TopMargin + (int) Math.Round(TitleHeight) + INT_TitleMargin + LabelHeight;

            DrawBackground(e.Graphics);
            DrawLabels(e.Graphics);
            Pen borderPen;
            if(MaxRecommendedCellsExceeded)
                borderPen = Pens.Red;
            else
                borderPen = Pens.LightBlue;

            // Cells are drawn row by row. cellLeft returns to the grid's left edge after each row.
            for(int rowIndex = 0; rowIndex < _NumRows; rowIndex++)
            {
                for(int columnIndex = 0; columnIndex < _NumColumns; columnIndex++)
                {
                    DrawCell(e.Graphics,borderPen,cellLeft,cellTop);
                    cellLeft += INT_CellEdge + INT_CellBorder;
                }
                cellTop += INT_CellEdge + INT_CellBorder;
                cellLeft = INT_LeftMargin + LabelRowsWidth;
            }
        }

        /// <summary>
        /// Up and Left decrease a count with a floor of 1, and Down and Right increase it with no
        /// cap. Enter and Escape set DialogResult and return without redrawing. Any other key is
        /// ignored.
        /// </summary>
        private void FrmGetTableDimensions_KeyDown(object sender, KeyEventArgs e)
        {
            if(e.KeyCode == Keys.Up)
            {
                _NumRows--;
                if(_NumRows < 1)
                {
                    _NumRows = 1;
                }
            }
            else if (e.KeyCode == Keys.Down)
            {
                _NumRows++;
            }
            else if (e.KeyCode == Keys.Left)
            {
                _NumColumns--;
                if (_NumColumns < 1)
                {
                    _NumColumns = 1;
                }
            }
            else if (e.KeyCode == Keys.Right)
            {
                _NumColumns++;
            }
            else if (e.KeyCode == Keys.Enter)
            {
                DialogResult = DialogResult.OK;
                return;
            }
            else if(e.KeyCode == Keys.Escape)
            {
                DialogResult = DialogResult.Cancel;
                return;
            }
            else
            {
                return;
            }

            // Reached only after a count changed, so the popup repaints and resizes to the new
            // grid.
            Invalidate();
            UpdateSize();
        }
        #endregion EventHandlers

        #region IDisposable Members

        /// <summary>
        /// Releases the designer component container when disposing explicitly, then lets the base
        /// form clean up.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // FrmGetTableDimensions
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 264);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmGetTableDimensions";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Get Table Dimensions";
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.FrmGetTableDimensions_Paint);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FrmGetTableDimensions_KeyDown);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Rounded width of the column count text, or 12 when the measured width is zero or less.
        /// </summary>
        public int LabelColumnsWidth
        {
            get
            {
                SizeF labelColumns = GetNumberBox(_NumColumns);
                if (labelColumns.Width > 0)
                    return (int)Math.Round(labelColumns.Width);
                else
                    return 12;
            }
        }

        /// <summary>
        /// Measured from the column count string. It sets the height of the label row above the
        /// grid and is used in sizing and layout.
        /// </summary>
        public int LabelHeight
        {
            get
            {
                SizeF labelColumns = GetNumberBox(_NumColumns);
                if (labelColumns.Height > 0)
                    return (int)Math.Round(labelColumns.Height);
                else
                    return 12;
            }
        }

        /// <summary>
        /// Rounded width of the row count text. It reserves the strip left of the grid, or 12 when
        /// the measured width is not positive.
        /// </summary>
        public int LabelRowsWidth
        {
            get
            {
                SizeF labelRows = GetNumberBox(_NumRows);
                if (labelRows.Width > 0)
                    return (int)Math.Round(labelRows.Width);
                else
                    return 12;
            }
        }

        /// <summary>
        /// Set by the caller before the popup is shown. Zero disables the warning.
        /// </summary>
        public int MaxRecommendedCells
        {
            get
            {
                return _MaxRecommendedCells;
            }
            set
            {
                _MaxRecommendedCells = value;
            }
        }

        /// <summary>
        /// The comparison is strict. With a limit of 100, 11×10 = 110 counts as exceeded but 10×10
        /// = 100 does not.
        /// </summary>
        public bool MaxRecommendedCellsExceeded
        {
            get
            {
                if (MaxRecommendedCells == 0)
                    return false;
                else
                    return (_NumColumns * _NumRows) > MaxRecommendedCells;
            }
        }

        /// <summary>
        /// Read-only; the count changes only through SetDimensions or the arrow keys.
        /// </summary>
        public int NumColumns
        {
            get
            {
                return _NumColumns;
            }
        }

        public int NumRows
        {
            get
            {
                return _NumRows;
            }
        }

        /// <summary>
        /// The title is measured again on every call and rounded to a whole number even though the
        /// type is float. It falls back to 12 when the height is not positive.
        /// </summary>
        public float TitleHeight
        {
            get
            {
                SizeF textBox = TextDrawHelper.GetTextBox(Text, Handle, Font);
                if (textBox.Height > 0)
                    return (int)Math.Round(textBox.Height);
                else
                    return 12;
            }
        }

        /// <summary>
        /// Rounded width of the form's Text, or 12 when not positive. IdealWidth uses it as the
        /// minimum popup width.
        /// </summary>
        public float TitleWidth
        {
            get
            {
                SizeF textBox = TextDrawHelper.GetTextBox(Text, Handle, Font);
                if (textBox.Width > 0)
                    return (int)Math.Round(textBox.Width);
                else
                    return 12;

            }
        }
    }
}
