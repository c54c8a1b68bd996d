/*
 * Builds the Windows Forms content of popup panels that report a feature that ran or was
 * available, a code template that was expanded or suppressed, or a shortcut claimed by both a
 * DX-mode command and Visual Studio commands. ShortcutActionControls, StdActionControls and
 * TemplateActionControls each fill the layout inherited from ActionControls through
 * AddControlToTable and AddControlsToLine. Each exposes the ActionLink objects it creates so the
 * caller can respond to them. MultiFontLabel places differently styled text runs on one line.
 * FUICodeView word-wraps a template preview, which TemplateActionControls then shortens so it fits
 * the active editor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.UserControls;
using DevExpress.SolriNex.StructuralParser;
using EnvDTE;

namespace ObmeLin
{
    /// <summary>
    /// CodeView that can rewrap its own Text at word boundaries so no line is wider than the
    /// control's current Width in pixels.
    /// </summary>
    internal class FUICodeView : CodeView
    {
        public FUICodeView()
        {
        }

        /// <summary>
        /// Splits Text into lines, rewraps each through WrapLine into one accumulated string, and
        /// assigns the result back to Text. Width must be set before calling, because it is read
        /// once and used as the wrap limit.
        /// </summary>
        public void WrapLines()
        {
            if (String.IsNullOrEmpty(Text))
                return;

            // Turning "\r\n" into "\r" first means a Windows line break yields one split point
            // instead of two, so no empty entry appears between CR and LF.
            string newText = Text.Replace("\r\n", "\r");
            string[] lines = newText.Split(new char[] { '\r', '\n' });
            int width = base.Width;
            string newTextAll = String.Empty;
            // Reading Handle creates the window handle if it does not exist yet, so measuring
            // works even before the control is shown; the Graphics is disposed in the finally
            // block.
            Graphics graphics = Graphics.FromHwnd(Handle);
            try
            {
                for (int i = 0; i < lines.Length; i++)
                {
                    // The index of the trimmed text gives the count of leading whitespace
                    // characters. For a whitespace-only line TrimStart returns an empty string,
                    // IndexOf gives 0, and no indent is copied.
                    int tabWidth = lines[i].IndexOf(lines[i].TrimStart());
                    string tabSpaces = String.Empty;
                    if (tabWidth > 0 && lines[i].Length > tabWidth)
                        tabSpaces = lines[i].Substring(0, tabWidth);
                    tabSpaces += "\t"; // because CodeView uses tabs
                    // The first call passes false, so the first segment keeps its own indentation.
                    // Only continuation segments receive tabSpaces, which is the original indent
                    // plus one tab.
                    WrapLine(width, ref newTextAll, graphics, lines[i], tabSpaces, false);
                }
                // Every appended line ends in '\n', so the accumulated text is passed to
                // RemoveLastLineTerminator before it becomes the new Text.
                Text = SolriNex.StrUtil.RemoveLastLineTerminator(newTextAll);
            }
            finally
            {
                graphics.Dispose();
            }
        }
        /// <summary>
        /// Reduces one string to length <![CDATA[<=]]> width, all others strings goes down.
        /// </summary>
        /// <param name="width">the viewWidth in pixels</param>
        /// <param name="result">the result string</param>
        /// <param name="graphics">graphics to measure</param>
        /// <param name="line">the reduced string</param>
        /// <param name="tabSpaces">tab indents</param>
        private void WrapLine(int width, ref string result, Graphics graphics, string line, string tabSpaces, bool includeTabSpaces)
        {
            // An empty line, or any line when width is 20 pixels or less, appends nothing to
            // result. Blank lines therefore do not survive WrapLines.
            if (String.IsNullOrEmpty(line) || width <= 20)
                return;
            string line0 = line;
            int lineWidth = MeasureText(graphics, line0);
            if (lineWidth > width)
            {
                // Example: "aa bb cc" at a width that fits only "aa bb" gives startString "aa bb".
                // The remainder "cc" is trimmed and appended on its own line after tabSpaces.
                string startString = StartString(graphics, line0, width);
                // StartString returns empty only for empty input, which the guard above already
                // excludes.
                if (String.IsNullOrEmpty(startString))
                    return;
                if (includeTabSpaces)
                    result += tabSpaces + startString + '\n';
                else
                    result += startString + '\n';
                line0 = line0.Remove(0, startString.Length);
                // Trimming drops the space at the break point, and any trailing space as well,
                // before the remainder is measured.
                line0 = line0.Trim();
                int lineWidth0 = MeasureText(graphics, line0);
                // A remainder that is still too wide recurses with includeTabSpaces true, so every
                // later segment is indented the same way. A remainder with zero measured width,
                // such as the empty rest after a word with no spaces, adds nothing.
                if (lineWidth0 > width)
                    WrapLine(width, ref result, graphics, line0, tabSpaces, true);
                else if (lineWidth0 > 0)
                    result += tabSpaces + line0 + '\n';
            }
            else
            {
                if (includeTabSpaces)
                    result += tabSpaces + line + '\n';
                else
                    result += line + '\n';
            }
        }


        /// <summary>
        /// Returns the longest prefix ending before a space whose measured width fits, by cutting
        /// at the last space and then repeatedly cutting the prefix at its own last space. If no
        /// cut is possible the text is returned whole, so a single long word is not split and can
        /// exceed width.
        /// </summary>
        private string StartString(Graphics graphics, string line, int width)
        {
            if (String.IsNullOrEmpty(line))
                return String.Empty;
            int pos = line.LastIndexOf(" ");
            if (pos == -1)
                return line;
            string temp = line.Substring(0, pos);
            int lineWidth = MeasureText(graphics, temp);
            // Example: "aa bb cc" where only "aa" fits gives temp "aa bb", which is too wide. The
            // recursive call returns "aa", which fits, so the loop ends with temp "aa". If the
            // recursion returns temp unchanged, there are no spaces left and the loop stops rather
            // than repeat.
            while (lineWidth > width)
            {
                line = StartString(graphics, temp, width);
                lineWidth = MeasureText(graphics, line);
                if (line != temp)
                    temp = line;
                else
                    break;
            }
            return temp;
        }


        /// <summary>
        /// GenericTypographic leaves out the default padding, and the 99999 layout width keeps
        /// MeasureString from wrapping. The float width is rounded up to whole pixels.
        /// </summary>
        private int MeasureText(Graphics graphics, string text)
        {
            if (String.IsNullOrEmpty(text))
                return 0;
            return (int)Math.Ceiling(graphics.MeasureString(text, Font, 99999, StringFormat.GenericTypographic).Width);
        }
    }

    /// <summary>
    /// Control that draws a sequence of text runs, each in its own font, left to right on one line,
    /// and sizes itself to fit them.
    /// </summary>
    public class MultiFontLabel : Control
    {
        private class FontedText
        {
            private Font _Font;
            private string _Text;
            /// <summary>
            /// X offset of the run within the label, assigned by CalcSize.
            /// </summary>
            private int _Left;

            public FontedText(string text, Font font)
            {
                _Text = text;
                _Font = font;
            }

            public Font Font
            {
                get { return _Font; }
            }

            public string Text
            {
                get { return _Text; }
            }

            public int Left
            {
                get { return _Left; }
                set { _Left = value; }
            }
        }

        /// <summary>
        /// Runs in drawing order; AddText only appends to it.
        /// </summary>
        private List<FontedText> _TextList;

        public MultiFontLabel()
        {
            _TextList = new List<FontedText>();
            // The bottom padding is set here, but CalcSize does not add it to Height.
            Padding = new Padding(0, 0, 0, 1);
        }

        /// <summary>
        /// Lays the runs out left to right. Each Left is the sum of the preceding widths, Width is
        /// the total width and Height is the tallest run. Example: runs 40 and 25 pixels wide get
        /// Left 0 and 40 and a Width of 65.
        /// </summary>
        private void CalcSize(Graphics gr)
        {
            float width = 0;
            float height = 0;

            foreach (FontedText value in _TextList)
            {
                SizeF size = DevExpress.SolriNex.Core.SolriNex.Graphics.MeasureString(gr, value.Text, value.Font);
                value.Left = (int)width;
                width += size.Width;
                height = Math.Max(height, size.Height);
            }

            Width = (int)width;
            Height = (int)height;
        }

        /// <summary>
        /// Walks up the parent chain past transparent parents to the first opaque background color.
        /// If none is found, the label's own BackColor is used.
        /// </summary>
        private Color GetBackColor(Control parent)
        {
            if (parent == null)
                return BackColor;
            if (parent.BackColor == Color.Transparent)
                return GetBackColor(parent.Parent);
            return parent.BackColor;
        }

        public void AddText(string text, Font font)
        {
            _TextList.Add(new FontedText(text, font));
            // Size is recomputed after every added run, so the label is correctly sized as soon as
            // AddText returns.
            CalcSize(CreateGraphics());
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Color backColor = GetBackColor(Parent);
            // Painting the resolved ancestor color first gives the label the look of a transparent
            // background, since the control fills its own area.
            e.Graphics.FillRectangle(new SolidBrush(backColor), e.ClipRectangle);
            foreach (FontedText value in _TextList)
            {
                // Each run is drawn at its computed Left with y 0, so runs sharing a line are
                // aligned at the top, not on a common baseline.
                e.Graphics.DrawString(value.Text, value.Font, new SolidBrush(ForeColor), new Point(value.Left, 0));
            }
        }
    }
    /// <summary>
    /// Panel for a shortcut conflict. Callers add the DX-mode command with AddDXShortcut, then the
    /// Visual Studio header, the commands and the closing link. Each add overwrites LastOptionsLink
    /// and LastAlwayDoThisLink, so those properties must be read right after the call whose links
    /// are wanted.
    /// </summary>
    internal class ShortcutActionControls : ActionControls
    {
        private const string STR_ChangeThisShortcutBinding = "Change this shortcut binding";
        private const string STR_AlwaysDoThis = "Always do this";
        private const string STR_AlwaysUseThisBinding = "Always use this binding";
        private const string STR_ExecuteThisVS = "Execute this VS command instead";
        private const string STR_ExecureThisZenmeRix = "Execute this ZenmeRix command instead";
        private ActionLink _LastAlwayDoThisLink;
        private ActionLink _LastOptionsLink;

        private Control GetHeader(string leftSide, string middleSide, string rightSide)
        {
            MultiFontLabel label = new MultiFontLabel();
            label.AddText(leftSide, DefaultFont);
            label.AddText(middleSide, DefaultBoldFont);
            label.AddText(rightSide, DefaultFont);
            return label;
        }

        /// <summary>
        /// When the mode is DXShortcuts the header reads that the command executed; otherwise "was
        /// " is inserted and the last part reads "suppressed".
        /// </summary>
        private Control GetDXHeader(ConflictShortcutsMode mode)
        {
            string leftSide = "This ZenmeRix command ";
            bool emphasized = mode == ConflictShortcutsMode.DXShortcuts;
            if (!emphasized)
                leftSide += "was ";
            return CreateStdMultiFontLabel(leftSide, (emphasized) ? "executed" : "suppressed");
        }

        private Control GetVSHeader(ConflictShortcutsMode mode, int conflictsCount)
        {
            // "commands" is used when more than one Visual Studio command conflicts, otherwise
            // "command".
            string leftSide = String.Format("This Visual Studio {0} ", (conflictsCount > 1) ? "commands" : "command");
            bool emphasized = mode == ConflictShortcutsMode.VSShortcuts;
            if (!emphasized)
                leftSide += "was ";
            return CreateStdMultiFontLabel(leftSide, (emphasized) ? "executed" : "suppressed");
        }

        /// <summary>
        /// Adds the header at (0, 3), the picture, name and options link on one line, then the
        /// description and the always-do-this link at (1, 2), which is the same placement the other
        /// panels use for detail rows.
        /// </summary>
        private void AddShortcut(Control header, Image image, string actionName, ShortcutBase shortcut, string description, string linkText)
        {
            AddControlToTable(header, 0, 3);
            // The options link shows the shortcut's key name as its text.
            _LastOptionsLink = CreateActionLink(GetShortcutName(shortcut), STR_ChangeThisShortcutBinding, true);
            AddControlsToLine(
                CreatePictureBox(image),
                CreateLabel(actionName, true),
                LastOptionsLink);
            AddControlToTable(CreateMultilineLabel(description), 1, 2);
            _LastAlwayDoThisLink = CreateActionLink(linkText, STR_AlwaysUseThisBinding, false);
            AddControlToTable(LastAlwayDoThisLink, 1, 2);
        }

        private Image VSImage
        {
            get
            {
                // A new bitmap is built from the resource on every read, and its TransparentColor
                // is made transparent before it is returned.
                TransparentBitmap bitmap = new TransparentBitmap(new Bitmap(SolriNex.Resources.VisualStudioIcon));
                bitmap.Bitmap.MakeTransparent(bitmap.TransparentColor);
                return bitmap.Bitmap;
            }
        }

        /// <summary>
        /// A null shortcut yields an empty key name; otherwise the name is composed from KeyState,
        /// KeyCode and the Ctrl, Shift and Alt flags.
        /// </summary>
        private string GetShortcutName(ShortcutBase shortcut)
        {
            if (shortcut == null)
                return String.Empty;
            return SolriNex.Key.GetName(shortcut.KeyState,
                shortcut.KeyCode, shortcut.Ctrl, shortcut.Shift, shortcut.Alt);
        }

        public void AddDXShortcut(ConflictShortcutsMode mode, string actionName, ShortcutBase shortcut, string description)
        {
            // The link reads "Always do this" when ZenmeRix already ran the command. Otherwise it
            // offers to run the ZenmeRix command instead.
            string linkText = (mode == ConflictShortcutsMode.DXShortcuts) ? STR_AlwaysDoThis : STR_ExecureThisZenmeRix;
            AddShortcut(GetDXHeader(mode), ZenmeRixImage, actionName, shortcut, description, linkText);
        }

        public void AddVSHeader(ConflictShortcutsMode mode, int conflictsCount)
        {
            // The Visual Studio header goes at (0, 3), like the DX-mode header, before any Visual
            // Studio command lines are added.
            AddControlToTable(GetVSHeader(mode, conflictsCount), 0, 3);
        }

        /// <summary>
        /// Adds one line per Visual Studio command; calling it again replaces LastOptionsLink with
        /// the new line's link.
        /// </summary>
        public void AddVSShortcut(string actionName, ShortcutBase shortcut)
        {
            _LastOptionsLink = CreateActionLink(GetShortcutName(shortcut), STR_ChangeThisShortcutBinding, true);
            AddControlsToLine(
                CreatePictureBox(VSImage),
                CreateLabel(actionName, true),
                LastOptionsLink);
        }

        public void AddVSAlwaysDoThisLink(ConflictShortcutsMode mode, ShortcutBase shortcut, int conflictsCount)
        {
            string key = GetShortcutName(shortcut);
            string text = (mode == ConflictShortcutsMode.VSShortcuts) ? STR_AlwaysDoThis : STR_ExecuteThisVS;
            // With exactly one conflict the mode decides the text. With any other count the text
            // becomes "Always send {key} to Visual Studio"; for example, key name "K" gives
            // "Always send K to Visual Studio".
            text = (conflictsCount == 1) ? text : String.Format("Always send {0} to Visual Studio", key);
            _LastAlwayDoThisLink = CreateActionLink(text, STR_AlwaysUseThisBinding, false);
            AddControlToTable(LastAlwayDoThisLink, 1, 2);
        }

        public ActionLink LastAlwayDoThisLink
        {
            get { return _LastAlwayDoThisLink; }
        }

        public ActionLink LastOptionsLink
        {
            get { return _LastOptionsLink; }
        }
    }
    /// <summary>
    /// Panel for a feature that ran or was available. If the feature supplies its own Controls,
    /// nothing is built: GetControls returns those controls and the link properties stay null.
    /// </summary>
    internal class StdActionControls : ActionControls
    {
        private const string STR_SolriNexIcon = "ObmeLin.SolriNexIcon16x16.bmp";
        private const string STR_RefactorIcon = "ObmeLin.RefactorIcon16x16.bmp";
        private const string STR_UseInFuture = "Use this feature in future";
        private const string STR_DontUseInFuture = "Don't use this feature in future";
        private const string STR_Enable = "Enable";
        private const string STR_Disable = "Disable";
        private const string STR_Ok = "OK";
        private const string STR_GoToOptionsPage = "Go to options page";
        private ActionLink _DisableLink;
        private ActionLink _EnableLink;
        private ActionLink _OptionsPageLink;
        private Image _SolriNexImage;
        private Image _RefactorImage;
        private IActionControls _Controls;

        public StdActionControls(IFeature feature, bool executed)
        {
            if (feature == null)
                throw new ArgumentNullException("feature", "feature is null.");
            _Controls = feature.Controls;
            if( _Controls != null)
                return;
            // Layout when built here: the header, then picture and bold name with an options link
            // when OptionsPage is set, then the optional description, then the enable and disable
            // links.
            AddControlToTable(CreateHeaderLabel(executed), 0, 3);
            if (String.IsNullOrEmpty(feature.OptionsPage))
                AddControlsToLine(
                    CreatePictureBox(feature.FeatureProduct),
                    CreateBoldLabel(feature.Name, true)
                );
            else
            {
                _OptionsPageLink = CreateActionLink("Options", STR_GoToOptionsPage, true);
                // The options link carries the page to open in TargetObject.
                _OptionsPageLink.TargetObject = feature.OptionsPage;
                AddControlsToLine(
                    CreatePictureBox(feature.FeatureProduct),
                    CreateBoldLabel(feature.Name, true),
                    _OptionsPageLink);
            }
            if (!String.IsNullOrEmpty(feature.Description))
                AddControlToTable(CreateMultilineLabel(feature.Description), 1, 2);
            // When executed, "OK" keeps the feature on and "Disable" turns it off. When it was
            // only available, "Enable" turns it on and "OK" keeps it off. Both links carry
            // feature.Name in TargetObject.
            _EnableLink = CreateActionLink((executed) ? STR_Ok : STR_Enable, STR_UseInFuture, false);
            _EnableLink.TargetObject = feature.Name;
            AddControlToTable(EnableLink, 1, 2);
            _DisableLink = CreateActionLink((executed) ? STR_Disable : STR_Ok, STR_DontUseInFuture, false);
            _DisableLink.TargetObject = feature.Name;
            AddControlToTable(DisableLink, 1, 2);
        }

        private Control CreateHeaderLabel(bool executed)
        {
            string text = String.Format("This feature {0}:", (executed) ? "executed" : "was available");
            return CreateLabel(text, false);
        }

        private Control CreateBoldLabel(string text, bool fill)
        {
            Control label = CreateLabel(text, fill);
            label.Font = DefaultBoldFont;
            return label;
        }

        /// <summary>
        /// Any FeatureProduct other than SolriNex and Refactor falls through to the inherited
        /// ZenmeRixImage.
        /// </summary>
        private Control CreatePictureBox(FeatureProduct product)
        {
            switch (product)
            {
                case FeatureProduct.SolriNex:
                    return CreatePictureBox(this.SolriNexImage);
                case FeatureProduct.Refactor:
                    return CreatePictureBox(this.RefactorImage);
                default:
                    return CreatePictureBox(this.ZenmeRixImage);
            }
        }

        public override IEnumerable<Control> GetControls()
        {
            if (_Controls != null)
                return _Controls.GetControls();
            return base.GetControls();
        }

        public Image SolriNexImage
        {
            get
            {
                // The icon is loaded from the embedded resource on first use and cached in the
                // field for later reads.
                if (_SolriNexImage == null)
                    _SolriNexImage = Image.FromStream(
                        Assembly.GetExecutingAssembly().GetManifestResourceStream(STR_SolriNexIcon));
                return _SolriNexImage;
            }
        }

        public Image RefactorImage
        {
            get
            {
                if (_RefactorImage == null)
                    _RefactorImage = Image.FromStream(
                        Assembly.GetExecutingAssembly().GetManifestResourceStream(STR_RefactorIcon));
                return _RefactorImage;
            }
        }

        public ActionLink DisableLink
        {
            get { return _DisableLink; }
        }

        public ActionLink EnableLink
        {
            get { return _EnableLink; }
        }

        public ActionLink OptionsPageLink
        {
            get { return _OptionsPageLink; }
        }
    }
    /// <summary>
    /// Panel for a template that was expanded or suppressed. It shows the name, the optional
    /// comments and an expanded, truncated preview of the template text, followed by the same OK,
    /// Enable and Disable link scheme as StdActionControls.
    /// </summary>
    internal class TemplateActionControls : ActionControls
    {
        private const string STR_AlwaysUseThisTemplate = "Always use this template";
        private const string STR_NeverDoThisTemplate = "Never expand this template";
        private const string STR_Enable = "Enable";
        private const string STR_Disable = "Disable";
        private const string STR_Ok = "OK";
        private const string STR_GoToOptionPage = "Go to options page";
        private const string STR_LeftAngle = "«";
        private const string STR_RightAngle = "»";
        private ActionLink _NeverDoThisLink;
        private ActionLink _AlwaysDoThisLink;
        private ActionLink _OptionPageLink;

        public TemplateActionControls(string templateName, string comments, string expansionText, string optionPage, bool executed)
        {
            AddControlToTable(CreateHeader(executed), 0, 3);
            AddTemplateNameLine(templateName, optionPage);
            if (!String.IsNullOrEmpty(comments))
                AddControlToTable(CreateMultilineLabel(comments), 1, 2);
            // The preview text is expanded and cleaned before the emptiness check, so a template
            // whose commands all expand to nothing gets no code view.
            ExpandTextForPreView(ref expansionText);
            if (!String.IsNullOrEmpty(expansionText))
                AddControlToTable(CreateCodeView(expansionText), 1, 2);
            _AlwaysDoThisLink = CreateActionLink(executed ? STR_Ok : STR_Enable, STR_AlwaysUseThisTemplate, false);
            AddControlToTable(AlwaysDoThisLink, 1, 2);
            _NeverDoThisLink = CreateActionLink(executed ? STR_Disable : STR_Ok, STR_NeverDoThisTemplate, false);
            AddControlToTable(NeverDoThisLink, 1, 2);
        }

        private void AddTemplateNameLine(string templateName, string optionPage)
        {
            // The name is wrapped in double quotes before it is shown.
            templateName = String.Format("\"{0}\"", templateName);
            PictureBox image = CreatePictureBox(this.ZenmeRixImage);
            Control templateNameLabel = CreateStdMultiFontLabel("Template name ", templateName);
            if (!String.IsNullOrEmpty(optionPage))
            {
                _OptionPageLink = CreateActionLink(optionPage, STR_GoToOptionPage, true);
                AddControlsToLine(image, templateNameLabel, _OptionPageLink);
            }
            else
                AddControlsToLine(image, templateNameLabel);
        }

        /// <summary>
        /// Configures a borderless, scrollbar-free CodeView sized to its ideal size. When an active
        /// text view exists, the preview is then narrowed and shortened to fit it.
        /// </summary>
        private Control CreateCodeView(string expansionText)
        {
            if (String.IsNullOrEmpty(expansionText))
                return null;

            FUICodeView codeView = new FUICodeView();
            codeView.BorderStyle = BorderStyle.None;
            codeView.LanguageID = null;
            codeView.LeftPixel = 0;
            codeView.Name = "CodeViewer";
            codeView.ScrollBars = ScrollBars.None;
            codeView.UseEditorFont = true;
            codeView.AutoSize = false;
            codeView.TextChangeEffect = TextChangeEffect.None;
            codeView.TopLine = 0;
            codeView.TransitionTime = 900;
            codeView.Anchor = (AnchorStyles.Top | AnchorStyles.Left);
            codeView.Text = expansionText;
            codeView.Size = codeView.GetIdealSize();
            codeView.Margin = new Padding(4, 0, 0, 0);
            TextView textView = SolriNex.Documents.ActiveTextView;

            if (textView != null)
            {
                // Width is handled before height because wrapping can add lines, and the height
                // step counts the lines of the wrapped text.
                FormCodeViewWidth(ref codeView, textView);
                FormCodeViewHight(ref codeView, textView);
            }

            return codeView;
        }

        /// <summary>
        /// Caps the preview at three eighths of the editor width. Example: an 800-pixel editor
        /// gives 300 pixels; a wider preview is set to 300, wrapped, and resized to its new ideal
        /// size.
        /// </summary>
        private void FormCodeViewWidth(ref FUICodeView codeView, TextView textView)
        {
            if (codeView.Size.Width > textView.Bounds.Width * 3 / 8)
            {
                codeView.Width = textView.Bounds.Width * 3 / 8;
                codeView.WrapLines();
                codeView.Size = codeView.GetIdealSize();
            }
        }

        private void FormCodeViewHight(ref FUICodeView codeView, TextView textView)
        {
            if (textView == null || codeView == null)
                return;

            // Keeps at most a third of the editor's visible lines. For example, 40 visible lines
            // gives 13, and fewer than 3 visible lines gives 0, which is replaced by 3.
            int maxLineCount = textView.VisibleLineCount / 3;
            if (maxLineCount == 0) //Hack. If Suppressed this template is clicked before the popup show
                maxLineCount = 3;

            string text = codeView.Text;
            // Lines are counted by '\n', the terminator WrapLine appends.
            string[] lines = text.Split(new char[] { '\n' });
            if (lines.Length <= maxLineCount)
                return;
            string newText = String.Empty;
            for (int i = 0; i < maxLineCount; i++)
                newText += lines[i] + "\n";
            // Text past the limit is replaced by a comment with the text " code goes here...",
            // generated in the current language's syntax.
            Comment comment = new Comment();
            comment.Name = " code goes here...";
            newText += SolriNex.Language.GenerateElement(comment);
            codeView.Text = SolriNex.StrUtil.RemoveLastLineTerminator(newText);
            codeView.Size = codeView.GetIdealSize();
        }

        private Control CreateHeader(bool executed)
        {
            string leftSide = "This SolriNex template ";
            string rightSide = "executed";
            if (!executed)
            {
                leftSide += "was ";
                rightSide = "suppressed";
            }
            return CreateStdMultiFontLabel(leftSide, rightSide);
        }

        /// <summary>
        /// Expanding the text can change the shared TextExpansions variables table, so a shallow
        /// copy is taken first and the table is refilled with the same pairs afterwards. This keeps
        /// the preview from leaving variable changes behind.
        /// </summary>
        private void ExpandTextForPreView(ref string text)
        {
            if (String.IsNullOrEmpty(text))
                return;
            Hashtable savedVariables = SolriNex.TextExpansions.Variables.Variables.Clone() as Hashtable;
            text = SolriNex.Strings.Expand(text);
            SolriNex.TextExpansions.Variables.Variables.Clear();
            IDictionaryEnumerator enumerator = savedVariables.GetEnumerator();
            while (enumerator.MoveNext())
                SolriNex.TextExpansions.Variables.Variables.Add(enumerator.Key, enumerator.Value);
            SolriNex.StrUtil.RemoveLinkTags(ref text);
            RemoveExpansionCommands(ref text);
        }

        /// <summary>
        /// Replaces each «...» command with the text from CorrectExpansionCommand, searching again
        /// from the start after every replacement. It stops when no « remains or no » follows the
        /// first one. Example: "x = «Class»;" becomes "x = " plus the active class name plus ";".
        /// </summary>
        private void RemoveExpansionCommands(ref string text)
        {
            if (String.IsNullOrEmpty(text))
                return;
            int leftAngle = text.IndexOf(STR_LeftAngle);
            if (leftAngle < 0)
                return;
            int rightAngle = text.IndexOf(STR_RightAngle, leftAngle);
            while ((leftAngle >= 0) && (rightAngle >= 0) && (rightAngle > leftAngle) && !String.IsNullOrEmpty(text))
            {
                string expansion = text.Substring(leftAngle, rightAngle - leftAngle + 1);
                text = text.Remove(leftAngle, expansion.Length);
                CorrectExpansionCommand(ref expansion);
                text = text.Insert(leftAngle, expansion);
                leftAngle = text.IndexOf(STR_LeftAngle);
                if (leftAngle >= 0)
                    rightAngle = text.IndexOf(STR_RightAngle, leftAngle);
            }
        }

        /// <summary>
        /// Maps one «...» command to its preview text. «Class» and «Paste» become the active class
        /// name and the last clipboard text. Commands not ending in ")»", and the FieldStart and
        /// GetTableDimensions commands, become empty. Other commands become their first argument
        /// without quotes.
        /// </summary>
        private void CorrectExpansionCommand(ref string command)
        {
            if (String.IsNullOrEmpty(command))
                return;
            if (command == "«Class»")
            {
                command = SolriNex.Source.ActiveClassName;
                return;
            }
            if (command == "«Paste»")
            {
                command = SolriNex.Clipboard.LastEntry.Text;
                return;
            }
            if (!command.EndsWith(")»") || command.StartsWith("«FieldStart") || command.StartsWith("«GetTableDimensions"))
            {
                command = String.Empty;
                return;
            }
            // A command ending in ")»" but lacking "(" is kept as it is.
            int leftParentheses = command.IndexOf('(');
            if (leftParentheses < 0)
                return;
            string commandName = command.Substring(0, leftParentheses + 1);
            command = command.Remove(0, leftParentheses + 1);
            // After the name and "(" are cut, removing the last two characters drops ")»".
            // Example: «Foo("bar")» becomes "bar" once the quotes are stripped below.
            command = command.Remove(command.Length - 2, 2);
            string[] args = command.Split(new char[] { ',' });
            if (args == null || args.Length <= 0)
                return;
            for (int i = 0; i < args.Length; i++)
            {
                string arg = args[i];
                if (arg.Length > 1 && arg[0] == '\"' && arg[arg.Length - 1] == '\"')
                    arg = arg.Substring(1, arg.Length - 2);
                args[i] = arg;
            }
            command = args[0];
            // For Intellassist, the arguments after the first are joined with " or ". Example:
            // «Intellassist(x,"a","b")» becomes "a or b".
            if (args.Length > 1 && commandName == "«Intellassist(")
            {
                string comments = String.Empty;
                for (int i = 1; i < args.Length; i++)
                {
                    comments += args[i];
                    if (i < args.Length - 1)
                        comments += " or ";
                }
                command = comments;
            }
        }

        public ActionLink NeverDoThisLink
        {
            get { return _NeverDoThisLink; }
        }

        public ActionLink AlwaysDoThisLink
        {
            get { return _AlwaysDoThisLink; }
        }

        public ActionLink OptionPageLink
        {
            get { return _OptionPageLink; }
        }
    }
}
