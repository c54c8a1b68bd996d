/*
 * Supplies the fixed color scheme for the suppression popup; each override returns a color field
 * set at construction. IssueSuppressionPlugIn creates a new instance whenever the smart-tag
 * provider asks for colors. The fields are private and never reassigned, so the values stay
 * constant for the life of each instance.
 */
namespace CR_CodeIssueUI
{
    using DevExpress.SolriNex.Core;
    using System.Drawing;

    class SuppressionMenuColors : SmartTagPopupMenuColors
    {
        #region Private fields

        /// <summary>
        /// Color is a struct and cannot be declared const, so each value is an instance field built
        /// with FromArgb from red, green and blue components at full opacity.
        /// </summary>
        private Color _MenuTextColor = Color.FromArgb(113, 85, 85);
        private Color _MenuBackgroundColor = Color.FromArgb(250, 248, 248);
        /// <summary>
        /// Selected-state colors; each maps one-to-one onto the matching Selected override below.
        /// </summary>
        private Color _MenuSelectedTextColor = Color.FromArgb(255, 255, 255);
        private Color _MenuSelectedBackgroundColor = Color.FromArgb(191, 111, 112);
        private Color _MenuSelectedBorderColor = Color.FromArgb(122, 60, 61);
        /// <summary>
        /// Frame colors: the right and left edges each get an outer and an inner shade, plus single
        /// top and bottom colors, six fields in all.
        /// </summary>
        private Color _MenuBorderRightOuterColor = Color.FromArgb(226, 158, 160);
        private Color _MenuBorderRightInnerColor = Color.FromArgb(236, 188, 189);
        private Color _MenuBorderLeftOuterColor = Color.FromArgb(242, 204, 205);
        private Color _MenuBorderLeftInnerColor = Color.FromArgb(241, 197, 198);
        private Color _MenuBorderTopColor = Color.FromArgb(233, 167, 168);
        private Color _MenuBorderBottomColor = Color.FromArgb(243, 199, 200);
        /// <summary>
        /// Title colors come in plain and active pairs for text and background.
        /// </summary>
        private Color _TitleTextColor = Color.FromArgb(213, 157, 159);
        private Color _TitleActiveTextColor = Color.FromArgb(196, 124, 125);
        private Color _TitleBackgroundColor = Color.FromArgb(255, 233, 237);
        private Color _TitleActiveBackgroundColor = Color.FromArgb(255, 241, 243);

        #endregion Private fields

        #region SmartTagPopupMenus Colors implementation

        /// <summary>
        /// Each override below only returns its field and no setters exist, so changing the scheme
        /// means editing the field initializers above.
        /// </summary>
        public override Color TextColor
        {
            get { return _MenuTextColor; }
        }

        public override Color BackgroundColor
        {
            get { return _MenuBackgroundColor; }
        }

        public override Color SelectedTextColor
        {
            get { return _MenuSelectedTextColor; }
        }

        public override Color SelectedBackgroundColor
        {
            get { return _MenuSelectedBackgroundColor; }
        }

        public override Color SelectedBorderColor
        {
            get { return _MenuSelectedBorderColor; }
        }

        public override Color BorderRightOuterColor
        {
            get { return _MenuBorderRightOuterColor; }
        }

        public override Color BorderRightInnerColor
        {
            get { return _MenuBorderRightInnerColor; }
        }

        public override Color BorderLeftOuterColor
        {
            get { return _MenuBorderLeftOuterColor; }
        }

        public override Color BorderLeftInnerColor
        {
            get { return _MenuBorderLeftInnerColor; }
        }

        public override Color BorderTopColor
        {
            get { return _MenuBorderTopColor; }
        }

        public override Color BorderBottomColor
        {
            get { return _MenuBorderBottomColor; }
        }

        public override Color TitleTextColor
        {
            get { return _TitleTextColor; }
        }

        public override Color TitleActiveTextColor
        {
            get { return _TitleActiveTextColor; }
        }

        public override Color TitleBackgroundColor
        {
            get { return _TitleBackgroundColor; }
        }

        public override Color TitleActiveBackgroundColor
        {
            get { return _TitleActiveBackgroundColor; }
        }

        #endregion SmartTagPopupMenus Colors implementation
    }
}
