/*
 * Supplies a fixed reddish colour scheme for a smart-tag popup menu by overriding colour
 * properties of SmartTagPopupMenuColors. Each value is an RGB colour held in a private field that
 * is set when the object is created. Each override only returns its field and has no setter, so
 * every instance returns the same palette. The colours cover three groups: plain and selected menu
 * items, the menu border side by side, and the title in its normal and active states.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using System.Drawing;
using System.Drawing.Design;
namespace Refactor_Engine {
  internal class RefactorPopupMenuColors : SmartTagPopupMenuColors {
    /// <summary>
    /// Plain items use a dark reddish-brown text on a near-white background.
    /// </summary>
    private Color _RefactorMenuTextColor = Color.FromArgb(113, 85, 85);
    private Color _RefactorMenuBackgroundColor = Color.FromArgb(250, 248, 248);
    /// <summary>
    /// Selected items switch to white text on the mid red below, framed by the darker red border
    /// colour that follows.
    /// </summary>
    private Color _RefactorMenuSelectedTextColor = Color.FromArgb(0xFF, 0xFF, 0xFF);
    private Color _RefactorMenuSelectedBackgroundColor = Color.FromArgb(191, 111, 112);
    private Color _RefactorMenuSelectedBorderColor = Color.FromArgb(122, 60, 61);
    /// <summary>
    /// Borders are coloured per side: the left and right edges each have an outer and an inner
    /// shade, while the top and bottom each have one shade.
    /// </summary>
    private Color _RefactorMenuBorderRightOuterColor = Color.FromArgb(226, 158, 160);
    private Color _RefactorMenuBorderRightInnerColor = Color.FromArgb(236, 188, 189);
    private Color _RefactorMenuBorderLeftOuterColor = Color.FromArgb(242, 204, 205);
    private Color _RefactorMenuBorderLeftInnerColor = Color.FromArgb(241, 197, 198);
    private Color _RefactorMenuBorderTopColor = Color.FromArgb(233, 167, 168);
    private Color _RefactorMenuBorderBottomColor = Color.FromArgb(243, 199, 200);
    /// <summary>
    /// The active title text is darker and the active title background lighter than the normal
    /// pair; for example, text goes from 213,157,159 to 196,124,125.
    /// </summary>
    private Color _RefactorTitleTextColor = Color.FromArgb(213, 157, 159);
    private Color _RefactorTitleActiveTextColor = Color.FromArgb(196, 124, 125);
    private Color _RefactorTitleBackgroundColor = Color.FromArgb(255, 233, 237);
    private Color _RefactorTitleActiveBackgroundColor = Color.FromArgb(255, 241, 243);

    /// <summary>
    /// Read-only getters over the fields, so this class offers no way to change the palette after
    /// construction.
    /// </summary>
    public override Color TextColor {
      get { return _RefactorMenuTextColor; }
    }
    public override Color BackgroundColor {
      get { return _RefactorMenuBackgroundColor; }
    }
    public override Color SelectedTextColor {
      get { return _RefactorMenuSelectedTextColor; }
    }
    public override Color SelectedBackgroundColor {
      get { return _RefactorMenuSelectedBackgroundColor; }
    }
    public override Color SelectedBorderColor {
      get { return _RefactorMenuSelectedBorderColor; }
    }
    public override Color BorderRightOuterColor {
      get { return _RefactorMenuBorderRightOuterColor; }
    }
    public override Color BorderRightInnerColor {
      get { return _RefactorMenuBorderRightInnerColor; }
    }
    public override Color BorderLeftOuterColor {
      get { return _RefactorMenuBorderLeftOuterColor; }
    }
    public override Color BorderLeftInnerColor {
      get { return _RefactorMenuBorderLeftInnerColor; }
    }
    public override Color BorderTopColor {
      get { return _RefactorMenuBorderTopColor; }
    }
    public override Color BorderBottomColor {
      get { return _RefactorMenuBorderBottomColor; }
    }
    public override Color TitleTextColor {
      get {
        return _RefactorTitleTextColor;
      }
    }
    public override Color TitleActiveTextColor {
      get {
        return _RefactorTitleActiveTextColor;
      }
    }
    public override Color TitleBackgroundColor {
      get {
        return _RefactorTitleBackgroundColor;
      }
    }
    public override Color TitleActiveBackgroundColor {
      get {
        return _RefactorTitleActiveBackgroundColor;
      }
    }
  }
}
