/*
 * Supplies a fixed color scheme for a popup menu by overriding the color properties of
 * SmartTagPopupMenuColors. Each override returns a private field that is set once, when the object
 * is created, from three RGB components.
 */
using System.Drawing;
using DevExpress.SolriNex.Core;

namespace CR_Navigation {
    internal class NavigatePopupMenuColors: SmartTagPopupMenuColors {
        public NavigatePopupMenuColors():base() { }

        /// <summary>
        /// The three-argument Color.FromArgb sets alpha to 255, so every color in this scheme is
        /// fully opaque.
        /// </summary>
        Color _NavigateMenuTextColor = Color.FromArgb(85, 113, 96);
        Color _NavigateMenuBackgroundColor = Color.FromArgb(249, 251, 250);
        Color _NavigateMenuSelectedTextColor = Color.FromArgb(255, 255, 255);
        Color _NavigateMenuSelectedBackgroundColor = Color.FromArgb(132, 199, 135);
        Color _NavigateMenuSelectedBorderColor = Color.FromArgb(46, 88, 71);

        /// <summary>
        /// The right and left borders each have separate outer and inner colors, while the top and
        /// bottom borders have one color each.
        /// </summary>
        Color _NavigateMenuBorderRightOuterColor = Color.FromArgb(125, 215, 156);
        Color _NavigateMenuBorderRightInnerColor = Color.FromArgb(178, 232, 196);

        Color _NavigateMenuBorderLeftOuterColor= Color.FromArgb(195, 240, 212);
        Color _NavigateMenuBorderLeftInnerColor= Color.FromArgb(186, 238, 206);

        Color _NavigateMenuBorderTopColor= Color.FromArgb(186, 238, 206);
        Color _NavigateMenuBorderBottomColor= Color.FromArgb(125, 215, 156);


        Color _NavigateTitleTextColor = Color.FromArgb(136, 224, 171);
        
        Color _NavigateTitleBackgroundColor = Color.FromArgb(241, 255, 246);
        /// <summary>
        /// The active title colors use the same RGB values as the normal title colors, so the title
        /// looks the same in both states.
        /// </summary>
        Color _NavigateTitleActiveTextColor = Color.FromArgb(136, 224, 171);
        Color _NavigateTitleActiveBackgroundColor = Color.FromArgb(241, 255, 246);

        /// <summary>
        /// These getters have no setters, and nothing else here assigns the fields, so an
        /// instance's colors stay as initialized.
        /// </summary>
        public override Color TextColor { get { return _NavigateMenuTextColor; } }
        public override Color BackgroundColor { get { return _NavigateMenuBackgroundColor; } }

        public override Color SelectedTextColor { get { return _NavigateMenuSelectedTextColor; } }
        public override Color SelectedBackgroundColor { get { return _NavigateMenuSelectedBackgroundColor; } }

        public override Color SelectedBorderColor { get { return _NavigateMenuSelectedBorderColor; } }

        public override Color BorderRightOuterColor { get { return _NavigateMenuBorderRightOuterColor; } }
        public override Color BorderRightInnerColor { get { return _NavigateMenuBorderRightInnerColor; } }

        public override Color BorderLeftOuterColor { get { return _NavigateMenuBorderLeftOuterColor; } }        
        public override Color BorderLeftInnerColor { get { return _NavigateMenuBorderLeftInnerColor; } }

        public override Color BorderTopColor { get { return _NavigateMenuBorderTopColor; } }
        public override Color BorderBottomColor { get { return _NavigateMenuBorderBottomColor; } }

        public override Color TitleTextColor { get { return _NavigateTitleTextColor; } }

        public override Color TitleBackgroundColor { get { return _NavigateTitleBackgroundColor; } }
        public override Color TitleActiveTextColor { get { return _NavigateTitleActiveTextColor; } }
        public override Color TitleActiveBackgroundColor { get { return _NavigateTitleActiveBackgroundColor; } }
    }
}
