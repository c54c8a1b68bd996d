/*
 * Shows a borderless hint with a code stub of a declaration under a caption naming it and its
 * assembly or file. The constructor only stores the declaration and range, builds the caption and
 * generates the stub code. Controls are created later by ShowHint, which builds them, loads the
 * code into the code view, sizes the window from the code and caption, and places it just above
 * the hovered range. HideHint only hides the window.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_ClickIdentifer {
    public class DeclarationViewHint : MessageHintBase {
        /// <summary>
        /// Border colour is used for both the header outline and the code view border.
        /// </summary>
        private Color HintBorderColor = Color.FromArgb(205, 205, 175);
        private Color HintCaptionColor = Color.FromArgb(111, 107, 71);
        private const int HintMaxWidth = 400;
        private const int HintMaxHeight = 200;
        private const int IconOffset = 5;
        private const int IconSize = 16;
        private const int BaseLineLenght = 50;
        private const int HintXOffset = 25;
        private SourceRange _Range;
        private IElement _Declaration;
        private string _DeclarationCode;
        private string _DeclarationMessage;
        private System.Windows.Forms.Panel pnlHeader;
        private System.Windows.Forms.Panel pnlBody;
        private System.Windows.Forms.Timer tmrShowDelay;
        private System.ComponentModel.IContainer components;
        private HintCodeView _CodeView;

        /// <summary>
        /// With a null declaration or an empty range, every field stays unset; exceptions are
        /// swallowed, so _DeclarationCode may stay null, and then ForceShowHint shows nothing.
        /// </summary>
        public DeclarationViewHint(IElement declaration, SourceRange range) {
            if (declaration == null || range.IsEmpty)
                return;
            try {
                _Declaration = declaration;
                _Range = range;
                _DeclarationMessage = GetHintCaption();
                if (!BuildDeclarationCode(ref _DeclarationCode))
                    return;
            }
            catch (Exception) {
            }
        }

        /// <summary>
        /// Produces the signature without its body: child nodes are removed, detail nodes are kept,
        /// and if any children existed a single placeholder comment is added. For a method with
        /// three statements, the stub is its signature with one "Code goes here..." comment. The
        /// code is generated in the active language without its final line terminator, and the ref
        /// argument is written only on success.
        /// </summary>
        private bool BuildDeclarationCode(ref string declarationCode) {
            if (_Declaration == null)
                return false;

            LanguageElement lSourceElement = _Declaration.ToLanguageElement();
            if (lSourceElement == null)
                return false;

            // We need to clone it because it can be a metadata element that is reused, resulting an exception in the vs2010 editor
            LanguageElement lDeclarationElement = (LanguageElement)lSourceElement.Clone();

            // The child count is taken before the nodes are removed, and detail nodes are copied
            // out so they can be added back after RemoveAllNodes.
            int nodeCount = lDeclarationElement.NodeCount;

            LanguageElementCollection detailNodes = new LanguageElementCollection();
            if (lDeclarationElement.DetailNodes != null)
                detailNodes.AddRange(lDeclarationElement.DetailNodes);
            lDeclarationElement.RemoveAllNodes();
            lDeclarationElement.AddDetailNodes(detailNodes);

            if (nodeCount > 0) {
                Comment lComment = new Comment();
                lComment.Name = "Code goes here...";
                lDeclarationElement.AddNode(lComment);
            }

            string lGeneratedDeclarationCode = SolriNex.Language.GenerateElement(lDeclarationElement);
            declarationCode = SolriNex.StrUtil.RemoveLastLineTerminator(lGeneratedDeclarationCode);
            return true;
        }

        #region InitializeComponent
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeclarationViewHint));
            this.pnlHeader = new System.Windows.Forms.Panel();
            this.pnlBody = new System.Windows.Forms.Panel();
            this._CodeView = new HintCodeView();
            this.tmrShowDelay = new System.Windows.Forms.Timer(this.components);
            this.pnlBody.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._CodeView)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlHeader
            // 
            this.pnlHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlHeader.Location = new System.Drawing.Point(0, 0);
            this.pnlHeader.Name = "pnlHeader";
            this.pnlHeader.Size = new System.Drawing.Size(668, 25);
            this.pnlHeader.TabIndex = 0;
            this.pnlHeader.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlHeader_Paint);
            // 
            // pnlBody
            // 
            this.pnlBody.Controls.Add(this._CodeView);
            this.pnlBody.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlBody.Location = new System.Drawing.Point(0, 25);
            this.pnlBody.Name = "pnlBody";
            this.pnlBody.Size = new System.Drawing.Size(668, 29);
            this.pnlBody.TabIndex = 1;
            // 
            // _CodeView
            // 
            this._CodeView.BorderColor = System.Drawing.Color.Empty;
            this._CodeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this._CodeView.DrawEllipses = false;
            this._CodeView.EmphasisRange = DevExpress.SolriNex.StructuralParser.SourceRange.Empty;
            this._CodeView.LanguageID = null;
            this._CodeView.LeftPixel = 0;
            this._CodeView.Location = new System.Drawing.Point(0, 0);
            this._CodeView.Name = "_CodeView";
            this._CodeView.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this._CodeView.Size = new System.Drawing.Size(668, 29);
            this._CodeView.TabIndex = 0;
            this._CodeView.TextChangeEffect = DevExpress.SolriNex.UserControls.TextChangeEffect.None;
            this._CodeView.TopLine = 0;
            this._CodeView.TransitionTime = 900;
            // 
            // tmrShowDelay
            // 
            this.tmrShowDelay.Interval = 1000;
            this.tmrShowDelay.Tick += new System.EventHandler(this.tmrShowDelay_Tick);
            // 
            // DeclarationViewHint
            // 
            this.ClientSize = new System.Drawing.Size(668, 54);
            this.Controls.Add(this.pnlBody);
            this.Controls.Add(this.pnlHeader);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
            this.HasShadow = true;
            this.Name = "DeclarationViewHint";
            this.pnlBody.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._CodeView)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        #region Overrides

        /// <summary>
        /// Must run after InitializeComponent has created _CodeView; it turns off the scroll bars
        /// and loads the stub code in the active language.
        /// </summary>
        private void InitializeCodeView() {
            _CodeView.Parent = pnlBody;
            _CodeView.Dock = DockStyle.Fill;
            _CodeView.ScrollBars = ScrollBars.None;
            _CodeView.BorderColor = HintBorderColor;
            _CodeView.ShowCode(_DeclarationCode, SolriNex.Language.Active);
            pnlBody.Controls.Add(_CodeView);
        }

        /// <summary>
        /// The rectangle is inset by one pixel on the right and bottom so it stays inside the
        /// header.
        /// </summary>
        private void DrawBorder(Graphics g) {
            using (Pen borderPen = new Pen(HintBorderColor)) {
                int maxX = pnlHeader.Width - 1;
                int maxY = pnlHeader.Height - 1;
                g.DrawLine(borderPen, 0, 0, maxX, 0);
                g.DrawLine(borderPen, maxX, 0, maxX, maxY);
                g.DrawLine(borderPen, 0, maxY, maxX, maxY);
                g.DrawLine(borderPen, 0, 0, 0, maxY);
            }
        }

        /// <summary>
        /// The caption starts after the icon area and its width shrinks by the same amount,
        /// vertically centred.
        /// </summary>
        private void DrawCaption(PaintEventArgs e) {
            string caption = _DeclarationMessage;
            using (Brush captionBrush = new SolidBrush(HintCaptionColor)) {
                StringFormat captionFormat = new StringFormat();
                captionFormat.Trimming = StringTrimming.None;
                captionFormat.Alignment = StringAlignment.Near;
                captionFormat.LineAlignment = StringAlignment.Center;
                int captionXOffset = GetCaptionXOffset();
                Rectangle captionRectangle = pnlHeader.Bounds;
                captionRectangle.X = captionXOffset;
                captionRectangle.Width -= captionXOffset;
                e.Graphics.DrawString(caption, this.Font, captionBrush, captionRectangle, captionFormat);
            }
        }

        /// <summary>
        /// Draws the declaration's 16-pixel icon, 5 pixels from the top-left corner.
        /// </summary>
        private void DrawIcon(Graphics g) {
            Rectangle iconRectangle = new Rectangle(IconOffset, IconOffset, IconSize, IconSize);
            Image iconImage = SolriNex.Resources.SourceModelImages.Images[_Declaration.ImageIndex];
            if (iconImage == null)
                return;
            g.DrawImage(iconImage, iconRectangle);
        }

        /// <summary>
        /// Returns 2 without an icon, or 2 + 16 + 5 = 23 with one.
        /// </summary>
        private int GetCaptionXOffset() {
            int captionXOffset = 2;
            Image iconImage = SolriNex.Resources.SourceModelImages.Images[_Declaration.ImageIndex];
            if (iconImage != null) {
                captionXOffset += IconSize + IconOffset;
            }
            return captionXOffset;
        }

        /// <summary>
        /// Returns the name plus " - " and the assembly name for referenced declarations; otherwise
        /// the first file's full path is appended with no separator. Any exception gives an empty
        /// caption.
        /// </summary>
        private string GetHintCaption() {
            try {
                string subTitle = string.Empty;
                if (_Declaration.InReferencedAssembly)
                    subTitle += string.Format(" - {0}", _Declaration.AssemblyModel.Assembly.Name);
                else if (_Declaration.Files != null && _Declaration.Files.Count > 0)
                    subTitle += _Declaration.Files[0].FullName;
                return _Declaration.Name + subTitle;
            }
            catch (Exception) {
                return string.Empty;
            }
        }

        /// <summary>
        /// Takes the screen point of the range start and lifts it by the hint height so the hint
        /// sits above the name, clamped to the top of the screen.
        /// </summary>
        private Point GetLocation(bool placeRight) {
            Point p = SolriNex.TextViews.Active.ToScreenPoint(SolriNex.TextViews.Active.GetPoint(this._Range.Start));
            Point p2 = SolriNex.TextViews.Active.ToScreenPoint(SolriNex.TextViews.Active.GetPoint(this._Range.End));
            p.Y = p.Y - this.Size.Height;
            if (p.Y < 0)
                p.Y = 0;
            return p;
        }

        /// <summary>
        /// Starts from the code view's ideal size. If the height exceeds 200 it is cut to whole
        /// lines, so a line height of 15 gives 13 lines and 195 pixels, with ellipses drawn. The
        /// header height is then added, and the width grows to fit the caption plus its offset and
        /// 10 pixels.
        /// </summary>
        private Size GetSize() {
            if (_CodeView == null)
                return Size.Empty;

            Size idealSize = _CodeView.GetIdealSize();
            int currentWidth = idealSize.Width;
            int currentHeight = idealSize.Height;

            if (currentHeight > HintMaxHeight) {
                currentHeight = HintMaxHeight;
                int codeLineHeight = _CodeView.LineHeight;
                int fitLines = currentHeight / codeLineHeight;
                currentHeight = codeLineHeight * fitLines;
                _CodeView.DrawEllipses = true;
            }

            //Adds caption height to code size
            currentHeight = currentHeight + pnlHeader.Height;

            using (Graphics g = CreateGraphics()) {
                string caption = _DeclarationMessage;
                SizeF captionSize = g.MeasureString(caption, this.Font);
                int captionWidth = (int)captionSize.Width + GetCaptionXOffset() + 10;

                if (currentWidth < captionWidth)
                    currentWidth = captionWidth;
            }

            return new Size(currentWidth, currentHeight);
        }



        /// <summary>
        /// Size is set before Location because GetLocation uses the hint's current height.
        /// </summary>
        private void ForceShowHint() {
            if (string.IsNullOrEmpty(_DeclarationCode))
                return;
            Size = GetSize();
            Location = GetLocation(false);
            Show();
        }

        #endregion

        #region ShowHint and HideHint
        /// <summary>
        /// Respects the ShowHint option; the controls are built only here, not in the constructor.
        /// </summary>
        public void ShowHint() {
            if (!ClickWordOptions.ShowHint)
                return;

            InitializeComponent();
            InitializeCodeView();
            ForceShowHint();
        }

        public void HideHint() {
            Hide();
        }
        #endregion

        #region Events
        private void pnlHeader_Paint(object sender, PaintEventArgs e) {
            Graphics g = e.Graphics;
            DrawCaption(e);
            DrawBorder(g);
            DrawIcon(g);
        }

        /// <summary>
        /// Stops the timer first so each start shows the hint once.
        /// </summary>
        private void tmrShowDelay_Tick(object sender, EventArgs e) {
            tmrShowDelay.Stop();
            ForceShowHint();
        }
        #endregion
    }
}
