/*
 * A borderless hint window that shows where a navigation element lives. For ordinary elements it
 * draws up to four icon-and-text rows (parent method, type, namespace and file name) and skips
 * empty ones; for a source file it draws only the file path as one centred line. The constructor
 * copies the text from an ElementWrapper, and RecountSize must then run to set the row height and
 * window size. The Paint handler draws with that row height, so painting before RecountSize stacks
 * every row at height zero.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using System.IO;

namespace CR_QuickNav
{
    #region class ElementsHintForm - (50)
    /// <summary>
	/// Summary description for ElementsHintForm.
	/// </summary>
	public class ElementsHintForm : HintWindowBase
	{
        #region Fields - (13)

        private string _MethodName;
        private string _TypeName;
        private string _NamespaceName;
        private string _FileName;
        private string _FilePath;
        /// <summary>
        /// Row height in pixels; it is zero until RecountSize or RecountSizeForFileInfo sets it.
        /// </summary>
        private int _ElementHeight;
        private int _Border = 4;
        private int _IconInterval = 2;
        private StringFormat _StrFormat;
        private StringFormat _PathStrFormat;
        private bool _ElementIsFile;
		
        #endregion Fields

        #region Constructor - (2)

		public ElementsHintForm(ElementWrapper wrapper)
		{
            _StrFormat = new StringFormat();
            _StrFormat.LineAlignment = StringAlignment.Center;
            _StrFormat.Alignment = StringAlignment.Near;
            _StrFormat.FormatFlags = StringFormatFlags.LineLimit;

            _PathStrFormat = new StringFormat();
            _PathStrFormat.LineAlignment = StringAlignment.Center;
            _PathStrFormat.Alignment = StringAlignment.Center;
            _PathStrFormat.FormatFlags = StringFormatFlags.LineLimit;
            // The path text gets EllipsisPath trimming, so a path wider than the 400-pixel cap set
            // in RecountSizeForFileInfo is shortened with an ellipsis instead of being cut off.
            _PathStrFormat.Trimming = StringTrimming.EllipsisPath;

            _MethodName = wrapper.ParentMethod;
            _TypeName = wrapper.ParentType;
            _NamespaceName = wrapper.ParentNamespace;
            _FilePath = wrapper.Path;
            _FileName = Path.GetFileName(wrapper.Path);
            _ElementIsFile = (wrapper.ElementType == DevExpress.SolriNex.StructuralParser.LanguageElementType.SourceFile);
            InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(100, 5);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Size = new System.Drawing.Size(100, 5);
			this.Name = "ElementsHint";
			this.Text = "";

			this.Paint += new System.Windows.Forms.PaintEventHandler(this.ElementsHintForm_Paint);
		}

        #endregion Constructor

        #region Methods - (14)

        #region Private - (13)

        /// <summary>
        /// Measures rowText inside a 640 by 480 box, then widens it for the icon, both borders, the
        /// icon gap and two spare pixels; with a 16-pixel icon, 100 pixels of text give 100 + 16 +
        /// 8 + 2 + 2 = 128. Empty text returns an empty rectangle, so it never widens the window.
        /// </summary>
        private RectangleF GetRowBounds(string rowText, int iconWidth)
        {
            if (SolriNex.StrUtil.IsNullOrEmpty(rowText))
                return RectangleF.Empty;
            Rectangle boundRect = new Rectangle(0, 0, 640, 480);
            RectangleF textBounds = SolriNex.Graphics.StringRectF(Graphics.FromHwnd(Handle), rowText, Font, boundRect, StringFormat.GenericDefault);
            textBounds.Width += iconWidth + 2 * _Border + _IconInterval + 2;
            return textBounds;
        }

        /// <summary>
        /// Counts the non-empty rows. It must agree with the conditions in the Paint handler so
        /// that the last drawn row is the one that skips its separator line.
        /// </summary>
        private int GetRowCount()
        {
            int rowCount = 0;
            if (!SolriNex.StrUtil.IsNullOrEmpty(_MethodName))
                rowCount++;
            if (!SolriNex.StrUtil.IsNullOrEmpty(_TypeName))
                rowCount++;
            if (!SolriNex.StrUtil.IsNullOrEmpty(_NamespaceName))
                rowCount++;
            if (!SolriNex.StrUtil.IsNullOrEmpty(_FileName))
                rowCount++;
            return rowCount;
        }

        /// <summary>
        /// Draws one row at textTop and advances textTop by the row height through the ref
        /// parameter. The separator line goes under every row except the last, and the text is
        /// centred vertically: with a 20-pixel row and a 13-pixel font it starts 3 pixels down.
        /// </summary>
        private void DrawRow(PaintEventArgs e, Rectangle drawBounds, int imageIndex, string text, int rowCount, int rowNumber, ref int textTop)
        {
            ImageList images = SolriNex.Resources.SourceModelImages;
            Size lIconSize = images.ImageSize;
            int lIconWidth = lIconSize.Width;
            int lIconHeight = images.ImageSize.Height;
            Rectangle textBounds = new Rectangle(0, textTop, drawBounds.Width,_ElementHeight);

            // draw Icon
            images.Draw(e.Graphics, _Border, textTop + _IconInterval, 
                lIconWidth, lIconHeight, imageIndex);

            // draw text
            int textOffset = lIconWidth + _Border + _IconInterval;
            int textOffsetTop = (_ElementHeight - Font.Height) / 2;
            textBounds.X += textOffset;
            textBounds.Width -= textOffset;
            using (Pen borderPen = new Pen(new SolidBrush(
                SolriNex.Color.Blend(SystemColors.Info, SystemColors.InfoText, 90)), 1))
            using (Brush textBrush = new SolidBrush(SystemColors.InfoText))
            {
                if(rowNumber < rowCount - 1)
                    e.Graphics.DrawLine(borderPen, 1, textTop + _ElementHeight, drawBounds.Width - 1, textTop + _ElementHeight);
                e.Graphics.DrawString(text, Font, textBrush,
                        lIconWidth + _Border + _IconInterval, textTop + textOffsetTop);
            }
            textTop += _ElementHeight;
        }

        private void DrawFileInfo(Rectangle clientRect, Graphics graphics)
        {
            using (Brush backgroundBrush = new SolidBrush(SystemColors.Info))
            using (Pen borderPen = new Pen(new SolidBrush(SolriNex.Color.Blend(SystemColors.Info, SystemColors.InfoText, 50)), 1))
            {
                // draw main rectangle
                graphics.FillRectangle(backgroundBrush, clientRect);
                clientRect.Width -= 1;
                clientRect.Height -= 1;
                graphics.DrawRectangle(borderPen, clientRect);
                using (Brush textBrush = new SolidBrush(SystemColors.InfoText))
                {
                    graphics.DrawString(_FilePath, Font, textBrush, clientRect, _PathStrFormat);
                }
            }
        }

        /// <summary>
        /// Source-file mode uses a fixed 20-pixel height and the measured path width, capped at 400
        /// pixels; if no Graphics is obtained, the width stays 400.
        /// </summary>
        private void RecountSizeForFileInfo()
        {
            _ElementHeight = 20;
            int filePathLength = 400;
            Graphics graphics = Graphics.FromHwnd(Handle);
            if (graphics != null)
            {
                Rectangle boundRect = new Rectangle(0, 0, 640, 480);
                RectangleF textBounds = SolriNex.Graphics.StringRectF(graphics, _FilePath, Font, boundRect, StringFormat.GenericDefault);
                filePathLength = Math.Min((int)textBounds.Width, filePathLength);
            }
            Size = new Size(filePathLength, _ElementHeight);
        }

        #endregion Methods (event triggers)
        private void ElementsHintForm_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            Rectangle drawBounds = e.ClipRectangle;
            if (_ElementIsFile)
            {
                DrawFileInfo(drawBounds, e.Graphics);
                return;
            }
            
            int rowCount = GetRowCount();
            
            using (Brush backgroundBrush = new SolidBrush(SystemColors.Info))
            using (Pen borderPen = new Pen(new SolidBrush(SolriNex.Color.Blend(SystemColors.Info, SystemColors.InfoText, 50)), 1))
            {
                // draw main rectangle
                e.Graphics.FillRectangle(backgroundBrush, drawBounds);
                // Shrinking by one pixel keeps the right and bottom border lines inside the drawn
                // area.
                drawBounds.Width -= 1;
                drawBounds.Height -= 1;
                e.Graphics.DrawRectangle(borderPen, drawBounds);

                int textTop = 0;
                int rowDraw = 0;
                // Rows are drawn in a fixed order with fixed image indexes into SourceModelImages.
                // rowDraw counts only the rows actually drawn, so DrawRow can tell which one is
                // last.
                if (!SolriNex.StrUtil.IsNullOrEmpty(_MethodName))
                    DrawRow(e, drawBounds, 30, _MethodName, rowCount, rowDraw++, ref textTop);
                if (!SolriNex.StrUtil.IsNullOrEmpty(_TypeName))
                    DrawRow(e, drawBounds, 5, _TypeName, rowCount, rowDraw++, ref textTop);
                if (!SolriNex.StrUtil.IsNullOrEmpty(_NamespaceName))
                    DrawRow(e, drawBounds, 32, _NamespaceName, rowCount, rowDraw++, ref textTop);
                if (!SolriNex.StrUtil.IsNullOrEmpty(_FileName ))
                    DrawRow(e, drawBounds, 20, _FileName, rowCount, rowDraw++, ref textTop);
            }
        }

        #region Public - (1)

        public void RecountSize()
        {
            if (_ElementIsFile)
            {
                RecountSizeForFileInfo();
                return;
            }
            // With no rows, the window keeps its current size, which InitializeComponent sets to
            // 100 by 5.
            int rowCount = GetRowCount();
            if (rowCount == 0)
                return;
            ImageList images = SolriNex.Resources.SourceModelImages;
            Size iconSize = images.ImageSize;
            int iconWidth = iconSize.Width;
            int iconHeight = images.ImageSize.Height;
            // Each row is the icon height plus the gap above and below, for example 16 + 2 * 2 =
            // 20 pixels. The width starts at the icon width and grows to fit the widest row.
            _ElementHeight = iconHeight + 2 * _IconInterval;
            RectangleF bounds = new RectangleF(0, 0, iconWidth, iconHeight);
            RectangleF textBounds = GetRowBounds(_MethodName, iconWidth);
            if (bounds.Width < textBounds.Width)
                bounds.Width = textBounds.Width;
            textBounds = GetRowBounds(_TypeName, iconWidth);
            if (bounds.Width < textBounds.Width)
                bounds.Width = textBounds.Width;
            textBounds = GetRowBounds(_NamespaceName, iconWidth);
            if (bounds.Width < textBounds.Width)
                bounds.Width = textBounds.Width;
            textBounds = GetRowBounds(_FileName, iconWidth);
            if (bounds.Width < textBounds.Width)
                bounds.Width = textBounds.Width;
            // Height is one row height per row plus 2 pixels for the border, so three 20-pixel
            // rows give 62.
            if (rowCount > 0)
                bounds.Height = rowCount * _ElementHeight + 2;
            Size = new Size((int)bounds.Width, (int)bounds.Height);
        }

        #endregion Public
        #endregion Methods	

        #region Properties - (4)

        /// <summary>
        /// These setters only store the new text; they neither resize nor repaint the window, so
        /// RecountSize and a repaint are needed for a change to show correctly. They have no effect
        /// on the source-file view, which draws only the path.
        /// </summary>
        public string MethodName
        {
            get { return _MethodName; }
            set
            {
                if (_MethodName == value)
                    return;
                _MethodName = value;
            }
        }

        public string TypeName
        {
            get { return _TypeName; }
            set
            {
                if (_TypeName == value)
                    return;
                _TypeName = value;
            }
        }

        public string NamespaceName
        {
            get { return _NamespaceName; }
            set
            {
                if (_NamespaceName == value)
                    return;
                _NamespaceName = value;
            }
        }

        public string FileName
        {
            get { return _FileName; }
            set
            {
                if (_FileName == value)
                    return;
                _FileName = value;
            }
        }

        #endregion Properties
    }
    #endregion class ElementsHintForm
}
