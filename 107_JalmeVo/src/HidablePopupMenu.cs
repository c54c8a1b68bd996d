/*
 * Custom-paints a popup menu and its submenus so that runs of items appear grouped under bold
 * title rows. Opening the menu hooks the main control's Paint handler, the manager's
 * highlight-change event and each sub-item's Popup event; a sub-item opening then hooks its own
 * control's Paint handler. Both paint handlers walk a link collection and hand each link to
 * DrawItemLink, which stacks background, border, selection, text, icon and submenu arrow in that
 * order. A title row is a link whose item Tag is a SmartTagProviderBase, and the caption of the
 * highlighted group's title is cached so highlight changes repaint the titles only when the group
 * changes. Closing the menu clears that cache and the submenu reference.
 */
using System;
using DevExpress.SolriNex.Core;
using DevExpress.ZenmeRix.Controls.XtraBars;
using System.Drawing;
using DevExpress.ZenmeRix.Controls.XtraBars.Controls;
using DevExpress.ZenmeRix.Controls.XtraBars.Forms;
using System.Windows.Forms;
using System.ComponentModel;
using DevExpress.Refactor.Core;
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("CR_Navigation")]

namespace JalmeVo {
  class HidablePopupMenu : PopupMenu {
    #region Fields
    /// <summary>
    /// Shared by every instance: Initialize overwrites these with the environment font whenever a
    /// menu is constructed.
    /// </summary>
    public static string MenuFontName = "Arial";
    public static float MenuItemTextFontSize = 8.5f;
    public static float MenuTitleTextFontSize = 11;
    private string _ActiveTitleCaption;
    private CustomPopupBarControl _SubMenuControl;
    /// <summary>
    /// Text offsets in pixels from a link's top-left corner; UpdateOffsets replaces the two Y
    /// values once, after measuring real captions.
    /// </summary>
    private int INT_MenuItemTextOffsetX = 18;
    private int INT_MenuItemTextOffsetY = 3;
    private int INT_MenuTitleTextOffsetX = 4;
    private int INT_MenuTitleTextOffsetY = 3;
    /// <summary>
    /// Recomputed on every paint so that DrawText shifts item captions right only when the painted
    /// collection holds at least one icon.
    /// </summary>
    private bool _MenuHasIcons;
    /// <summary>
    /// Once set, UpdateOffsets returns at once, so the measured offsets persist for the life of the
    /// instance.
    /// </summary>
    private bool _DimensionsAreInitialized;
    private const int INT_BorderLeftSideWidth = 4;
    private const int INT_BorderRightSideWidth = 2;
    private const int INT_IconWidth = 16;
    private const string MenuDefaultFontName = "Arial";
    #endregion
    public HidablePopupMenu() : base() {
      Initialize();
    }
    public HidablePopupMenu(IContainer container) : base(container) {
      Initialize();
    }
    #region Public Const String STR_RefactorTitleCaption = "Refactor!";
    public const string STR_RefactorTitleCaption = "Refactor!";
    #endregion
    #region Public Const String STR_NavigateTitleCaption = "Navigate!";
    public const string STR_NavigateTitleCaption = "Navigate!";
    #endregion
    #region Public Const String STR_CodeTitleCaption = "Code!";
    public const string STR_CodeTitleCaption = "Code!";
    #endregion
    #region Methods
    #region Initialize()
    /// <summary>
    /// Title size is 1.3 times the item size, truncated: a 9 pt environment font gives 11.7, stored
    /// as 11. If the settings lookup throws, the static defaults stay in effect.
    /// </summary>
    private void Initialize() {
      try {
        FontAndColorCategory category = SolriNex.VSSettings.EnvironmentFontCategory;
        if(category != null) {
          HidablePopupMenu.MenuFontName = category.FontName;
          HidablePopupMenu.MenuItemTextFontSize = category.FontSize;
          HidablePopupMenu.MenuTitleTextFontSize = (int)(HidablePopupMenu.MenuItemTextFontSize * 1.3);
        }
      }
      catch { // Catch any issues in the off chance that they do not work in all platforms.
      }
      _ActiveTitleCaption = null;
      this.Popup += new EventHandler(HidablePopupMenu_Popup);
      this.CloseUp += new EventHandler(HidablePopupMenu_CloseUp);
    }
    #endregion
    #region DrawBackground(Graphics g, Rectangle bounds, SmartTagPopupMenuColors colors, bool isTitleLink, bool isActiveTitleLink)
    /// <summary>
    /// Title rows use the active or inactive title colour depending on whether their group holds
    /// the highlight; other rows use the plain background.
    /// </summary>
    private void DrawBackground(Graphics g, Rectangle bounds, SmartTagPopupMenuColors colors, bool isTitleLink, bool isActiveTitleLink) {
      Color color = isTitleLink ? (isActiveTitleLink ? colors.TitleActiveBackgroundColor : colors.TitleBackgroundColor) : colors.BackgroundColor;
      using(Brush brush = new SolidBrush(color)) {
        g.FillRectangle(brush, bounds);
      }
    }
    #endregion
    #region DrawBorder(Graphics g, Rectangle bounds, SmartTagPopupMenuColors colors, bool isTitleLink, bool isLastLink, bool isTopLink)
    /// <summary>
    /// Rectangle.Right and Bottom are exclusive, so right - 1 and bottom - 1 are the last pixel
    /// column and row of the link. The left edge is three columns wide (one outer, two inner) and
    /// the right edge is two, matching the border width constants.
    /// </summary>
    private void DrawBorder(Graphics g, Rectangle bounds, SmartTagPopupMenuColors colors, bool isTitleLink, bool isLastLink, bool isTopLink) {
      int left = bounds.Left;
      int right = bounds.Right;
      int top = bounds.Top;
      int bottom = bounds.Bottom;
      using(Pen outerRight = new Pen(colors.BorderRightOuterColor)) {
        using(Pen innerRight = new Pen(colors.BorderRightInnerColor)) {
          using(Pen outerLeft = new Pen(colors.BorderLeftOuterColor)) {
            using(Pen innerLeft = new Pen(colors.BorderLeftInnerColor)) {
              g.DrawLine(outerLeft, left + 1, top, left + 1, bottom);
              g.DrawLine(innerLeft, left + 2, top, left + 2, bottom);
              g.DrawLine(innerLeft, left + 3, top, left + 3, bottom);
              g.DrawLine(outerRight, right - 1, top, right - 1, bottom);
              g.DrawLine(innerRight, right - 2, top, right - 2, bottom);
              if(isTitleLink) {
                using(Pen outerTop = new Pen(colors.BorderTopColor)) {
                  using(Pen outerBottom = new Pen(colors.BorderBottomColor)) {
                    g.DrawLine(outerTop, left + 3, top, right - 2, top);
                    g.DrawLine(outerBottom, left + 4, bottom - 1, right - 3, bottom - 1);
                  }
                }
              }
              else {
                // Only the first non-title link gets a top edge and only the last gets a bottom
                // edge, so consecutive item rows join into one framed block.
                if(isTopLink) {
                  g.DrawLine(outerRight, left + 1, top, right - 1, top);
                  g.DrawLine(innerRight, left + 2, top + 1, right - 2, top + 1);
                }
              }
              if(isLastLink) {
                g.DrawLine(outerRight, left + 1, bottom - 1, right - 1, bottom - 1);
                g.DrawLine(innerRight, left + 2, bottom - 2, right - 2, bottom - 2);
              }
            }
          }
        }
      }
    }
    #endregion
    #region DrawSelection(Graphics g, Rectangle bounds, SmartTagPopupMenuColors colors, bool isTitleLink, bool isActive, bool isTopLink) 
    /// <summary>
    /// Fill and outline share the same pixel extent because DrawRectangle draws one pixel beyond
    /// its width and height. For bounds X=0, Y=20, W=100, H=20 on a non-top link, the fill covers
    /// columns 4 to 97 and rows 20 to 37, and so does the outline with width 93 and height 17.
    /// </summary>
    private void DrawSelection(Graphics g, Rectangle bounds, SmartTagPopupMenuColors colors, bool isTitleLink, bool isActive, bool isTopLink) {
      if(!isActive)
        return;
      if(isTitleLink)
        return;
      using(Brush brush = new SolidBrush(colors.SelectedBackgroundColor)) {
        Rectangle fillRectangle = bounds;
        fillRectangle.X += 4;
        // The top link drops two rows to clear the two-line top edge that DrawBorder draws for it.
        fillRectangle.Y += isTopLink ? 2 : 0;
        fillRectangle.Width -= 6;
        fillRectangle.Height -= 2;
        g.FillRectangle(brush, fillRectangle);
      }
      using(Pen borderPen = new Pen(colors.SelectedBorderColor)) {
        Rectangle drawRectangle = bounds;
        drawRectangle.X += 4;
        drawRectangle.Y += isTopLink ? 2 : 0;
        drawRectangle.Width -= 7;
        drawRectangle.Height -= 3;
        g.DrawRectangle(borderPen, drawRectangle);
      }
    }
    #endregion
    #region DrawSubItemChar(Graphics g, Rectangle linkBounds, SmartTagPopupMenuColors colors, bool hasSubItems)
    /// <summary>
    /// Draws a right-pointing arrow from three shrinking vertical lines. For a 20-pixel-high link
    /// at Y=0, offsetY starts at 6: the lines span rows 6–12, 7–11 and 8–10 at X, X+1 and X+2, and
    /// then a horizontal line at row 9 reaches X+3 to form the tip.
    /// </summary>
    private void DrawSubItemChar(Graphics g, Rectangle linkBounds, SmartTagPopupMenuColors colors, bool hasSubItems) {
      if(!hasSubItems)
        return;
      int charWidth = 7;
      int offsetX = linkBounds.Right - 12;
      int offsetY = linkBounds.Y + (linkBounds.Height / 2) - (charWidth / 2) - 1;
      using(Pen borderPen = new Pen(colors.SelectedBorderColor)) {
        for(int i = 0; i < 3; i++) {
          Point pointTop = new Point(offsetX + i, offsetY);
          Point pointBottom = new Point(offsetX + i, offsetY + charWidth - 1);
          g.DrawLine(borderPen, pointTop, pointBottom);
          offsetY++;
          charWidth -= 2;
        }
        g.DrawLine(borderPen, new Point(offsetX, offsetY), new Point(offsetX + 3, offsetY));
      }
    }
    #endregion
    #region DrawText(Graphics g, Rectangle bounds, string displayCaption, SmartTagPopupMenuColors colors, bool isTitleLink, bool isActiveTitleLink, bool isActive)
    private void DrawText(Graphics g, Rectangle bounds, string displayCaption, SmartTagPopupMenuColors colors, bool isTitleLink, bool isActiveTitleLink, bool isActive) {
      float fontSize = isTitleLink ? MenuTitleTextFontSize : MenuItemTextFontSize;
      FontStyle style = isTitleLink ? FontStyle.Bold : FontStyle.Regular;
      Color color = isTitleLink ? (isActiveTitleLink ? colors.TitleActiveTextColor : colors.TitleTextColor) : (isActive ? colors.SelectedTextColor : colors.TextColor);
      // Item captions sit 18 pixels in, or 22 when the collection has icons, leaving room for the
      // 16-pixel image drawn at offset 6.
      int offsetX = isTitleLink ? INT_MenuTitleTextOffsetX : INT_MenuItemTextOffsetX + (_MenuHasIcons ? 4 : 0);
      int offsetY = isTitleLink ? INT_MenuTitleTextOffsetY : INT_MenuItemTextOffsetY;
      using(Font font = new Font(MenuFontName, fontSize, style)) {
        using(Brush brush = new SolidBrush(color)) {
          PointF floatingDrawPoint = new PointF(bounds.X + offsetX, bounds.Y + offsetY);
          g.DrawString(displayCaption, font, brush, floatingDrawPoint);
        }
      }
    }
    #endregion
    #region DrawImage(Graphics g, Rectangle bounds, ISmartTagItem item)
    /// <summary>
    /// Returns quietly at each missing or empty stage, so items without a usable bitmap simply show
    /// no icon.
    /// </summary>
    private void DrawImage(Graphics g, Rectangle bounds, ISmartTagItem item) {
      if(item == null)
        return;
      TransparentBitmap transparentBitmap = item.TransparentBitmap;
      if(transparentBitmap == null)
        return;
      if(transparentBitmap.IsEmptyBitmap)
        return;
      Bitmap bitmap = transparentBitmap.Bitmap;
      if(bitmap == null)
        return;
      // Loading the bitmap into a one-image ImageList lets the TransparentColor key out the
      // background when it is drawn.
      using(ImageList imageList = new ImageList()) {
      imageList.ImageSize = bitmap.Size;
      imageList.Images.Add(bitmap);
      imageList.TransparentColor = transparentBitmap.TransparentColor;
      int offsetX = 6;
      // Centres a 16-pixel icon vertically, then raises it one pixel: a 20-pixel row gives (20 -
      // 16) / 2 - 1 = 1.
      int offsetY = (bounds.Height - INT_IconWidth) / 2 - 1;
      imageList.Draw(g, bounds.X + offsetX, bounds.Y + offsetY, 0);
      }
    }
    #endregion
    /// <summary>
    /// A link with no OwnerItem belongs to the top-level menu, not a submenu; that flag changes how
    /// highlight and title activity are resolved.
    /// </summary>
    private void DrawItemLink(Graphics g, BarItemLink link) {
      if(g == null || link == null)
        return;
      bool isMainMenu = link.OwnerItem == null;
      bool isTopLink = IsTopLink(link);
      bool isActiveLink = IsActiveLink(link, isMainMenu);
      bool isTitleLink = IsTitleLink(link);
      bool isLastLink = IsLastLink(link);
      bool hasSubItems = link is BarSubItemLink;
      bool isActiveTitleLink = IsActiveTitleLink(link, isTitleLink, isMainMenu);

      Rectangle bounds = link.Bounds;
      SmartTagPopupMenuColors colors = GetPopupMenuColors(link);
      // Links whose tag yields no colour scheme, even through the active-link fallback, are left
      // unpainted.
      if(colors == null || bounds.IsEmpty)
        return;
      // Drawing the active title records its caption, which UpdateTitles compares against to skip
      // redundant title repaints.
      if(isTitleLink) {
        if(isActiveTitleLink) {
          _ActiveTitleCaption = link.DisplayCaption;
        }
      }
      DrawBackground(g, bounds, colors, isTitleLink, isActiveTitleLink);
      DrawBorder(g, bounds, colors, isTitleLink, isLastLink, isTopLink);
      DrawSelection(g, bounds, colors, isTitleLink, isActiveLink, isTopLink);
      DrawText(g, bounds, link.DisplayCaption, colors, isTitleLink, isActiveTitleLink, isActiveLink);
      DrawImage(g, bounds, link.Item.Tag as ISmartTagItem);

      DrawSubItemChar(g, bounds, colors, hasSubItems);
    }
    private bool IsActiveLink(BarItemLink link) {
      return IsActiveLink(link, false);
    }
    /// <summary>
    /// In the top-level menu, an opened sub-item link counts as active while the highlight sits
    /// inside its submenu, so the parent row stays selected.
    /// </summary>
    private bool IsActiveLink(BarItemLink link, bool isMainMenu) {
      if(link == null)
        return false;
      BarItemLink highlightedLink = this.Manager.HighlightedLink;
      if(highlightedLink == null)
        return false;
      if(highlightedLink == link)
        return true;
      if(
        (isMainMenu) &&
        (highlightedLink.OwnerItem is BarSubItem) &&
        (!IsTitleLink(link)) &&
        (link is BarSubItemLink) &&
        ((BarSubItemLink)link).Opened
        )
        return true;
      return false;
    }
    /// <summary>
    /// A title is active when the active link sits after it with no other title in between. With
    /// links [T0, a, b, T3, c] and c highlighted at index 4, T3 qualifies, but T0 fails because the
    /// scan over indexes 1 to 3 meets T3.
    /// </summary>
    private bool IsActiveTitleLink(BarItemLink link, bool isTitleLink, bool isMainMenu) {
      if(link == null)
        return false;
      if(!isTitleLink)
        return false;
      BarItemLink highlightedLink = GetActiveLink(isMainMenu);
      if(highlightedLink == null)
        return false;
      // A link's Links property is the collection that contains it, so IndexOf gives the link's
      // own position in its menu.
      int titleIndex = link.Links.IndexOf(link);
      int itemIndex = highlightedLink.Links.IndexOf(highlightedLink);
      if(itemIndex < titleIndex)
        return false;
      for(int i = titleIndex + 1; i < itemIndex; i++) {
        if(IsTitleLink(link.Links[i]))
          return false;
      }
      return true;
    }
    private bool IsLastLink(BarItemLink link) {
      if(link == null)
        return false;
      return link.Links.IndexOf(link) == link.Links.Count - 1;
    }
    private bool IsTitleLink(BarItemLink link) {
      if(link == null)
        return false;
      BarItem item = link.Item;
      if(item == null)
        return false;
      object tag = item.Tag;
      if(tag == null)
        return false;
      return (tag is SmartTagProviderBase);
    }
    private bool IsTopLink(BarItemLink link) {
      if(link == null)
        return false;
      return link.Links.IndexOf(link) == 0;
    }
    /// <summary>
    /// When the highlight is inside a submenu, this returns the opened sub-item's first link (its
    /// row in the parent menu) so that the title search works on top-level positions. Any other
    /// highlighted link in a submenu yields null.
    /// </summary>
    private BarItemLink GetActiveLink(bool isMainMenu) {
      BarItemLink highlightedLink = this.Manager.HighlightedLink;
      if(highlightedLink == null)
        return null;
      if(highlightedLink.OwnerItem == null)
        return highlightedLink;
      if(
        (isMainMenu) &&
        (highlightedLink.OwnerItem is BarSubItem)
        )
        return highlightedLink.OwnerItem.Links[0];
      return null;
    }
    /// <summary>
    /// Walks backwards from the highlighted link and returns the nearest title row above it, or
    /// null if there is none.
    /// </summary>
    private BarItemLink GetActiveTitleLink(BarItemLink highlightedLink) {
      if(highlightedLink == null || highlightedLink.Links == null)
        return null;
      int itemIndex = highlightedLink.Links.IndexOf(highlightedLink);
      if(itemIndex < 0)
        return null;
      for(int i = itemIndex - 1; i >= 0; i--) {
        BarItemLink link = highlightedLink.Links[i];
        if(IsTitleLink(link)) {
          return link;
        }
      }
      return null;
    }
    /// <summary>
    /// The colour provider is found from the tag in three ways: the tag is the provider itself,
    /// comes through a SubMenuItem, or comes through an ISmartTagItem.
    /// </summary>
    private SmartTagPopupMenuColors GetPopupMenuColors(BarItemLink link) {
      if(link == null)
        return null;
      BarItem item = link.Item;
      if(item == null)
        return null;
      object tag = item.Tag;
      if(tag == null)
        return null;
      SmartTagProviderBase provider = null;
      if(tag is SmartTagProviderBase) {
        provider = (SmartTagProviderBase)tag;
      }
      else if(tag is SubMenuItem && ((SubMenuItem)tag).Provider != null) {
        provider = ((SubMenuItem)tag).Provider.SmartTagProvider;
      }
      else if(tag is ISmartTagItem) {
        provider = ((ISmartTagItem)tag).Provider;
      }
      // Falls back to the active link's scheme. GetActiveLink depends only on manager state, so
      // the recursive call gets the same link back and stops there, at most one level deep.
      if(provider == null) {
        BarItemLink activeLink = GetActiveLink(true);
        if(activeLink != link)
          return GetPopupMenuColors(activeLink);
        return null;
      }
      return provider.GetItemColors();
    }
    private bool MenuHasIcons(BarItemLinkCollection links) {
      if(links == null)
        return false;
      foreach(BarItemLink link in links) {
        // The check stops at the first item with a non-empty bitmap; an empty collection reports
        // no icons.
        ISmartTagItem item = link.Item.Tag as ISmartTagItem;
        if(item != null) {
          TransparentBitmap transparentBitmap = item.TransparentBitmap;
          if(transparentBitmap != null && !transparentBitmap.IsEmptyBitmap)
            return true;
        }
      }
      return false;
    }
    #endregion
    /// <summary>
    /// Offsets are measured only from the top-level collection, and submenu painting reuses the
    /// values found here.
    /// </summary>
    private void PopupMenuControl_Paint(object sender, PaintEventArgs e) {
      Graphics g = e.Graphics;
      BarItemLinkCollection links = this.ItemLinks;
      _MenuHasIcons = MenuHasIcons(links);
      UpdateOffsets(links);
      foreach(BarItemLink link in links) {
        DrawItemLink(g, link);
      }
    }
    #region PopupSubMenuControl_Paint(object sender, PaintEventArgs e)
    private void PopupSubMenuControl_Paint(object sender, PaintEventArgs e) {
      PopupMenuSubMenuBarControl subControl = sender as PopupMenuSubMenuBarControl;
      if(subControl == null)
        return;
      Graphics g = e.Graphics;
      BarItemLinkCollection links = null;
      // A highlighted sub-item link means its own submenu is being painted; otherwise the
      // highlight is already inside a submenu and its owner's links are painted.
      BarItemLink highlightedLink = subControl.Manager.HighlightedLink;
      if(highlightedLink is BarSubItemLink)
        links = ((BarSubItem)highlightedLink.Item).ItemLinks;
      if(links == null && highlightedLink != null && highlightedLink.OwnerItem is BarSubItem)
        links = ((BarSubItem)highlightedLink.OwnerItem).ItemLinks;
      if(links == null)
        return;
      _MenuHasIcons = MenuHasIcons(links);
      foreach(BarItemLink link in links) {
        DrawItemLink(g, link);
      }
    }
    #endregion
    #region UpdateOffsets(BarItemLinkCollection links)
    /// <summary>
    /// Assumes the first link is a title row and the second an ordinary item. A 24-pixel title row
    /// with 18-pixel text gives (24 - 18) / 2 + 1 = 4. A 20-pixel item row with 14-pixel text gives
    /// 6 / 3 = 2, which places item text above centre.
    /// </summary>
    private void UpdateOffsets(BarItemLinkCollection links) {
      if(_DimensionsAreInitialized)
        return;
      if(links == null)
        return;
      if(links.Count <= 1) // Must have at least two items to do offset comparisons
        return;
      BarItemLink titleLink = links[0];
      BarItemLink itemLink = links[1];
      Graphics g = base.SubControl.CreateGraphics();
      using(Font testFont = new Font(MenuFontName, MenuTitleTextFontSize)) {
        string testString = titleLink.DisplayCaption;
        SizeF titleSize = SolriNex.Graphics.MeasureString(g, testString, testFont);
        INT_MenuTitleTextOffsetY = (int)((titleLink.Bounds.Height - titleSize.Height) / 2) + 1;
      }
      using(Font testFont = new Font(MenuFontName, MenuItemTextFontSize)) {
        string testString = itemLink.DisplayCaption;
        SizeF itemSize = SolriNex.Graphics.MeasureString(g, testString, testFont);
        INT_MenuItemTextOffsetY = (int)((itemLink.Bounds.Height - itemSize.Height) / 3);
      }
      _DimensionsAreInitialized = true;
    }
    #endregion
    /// <summary>
    /// Repaints only title rows and only when the highlighted group's title differs from the cached
    /// caption, so moving within one group costs no title redraws.
    /// </summary>
    private void UpdateTitles(Graphics g) {
      BarItemLinkCollection links = this.ItemLinks;
      if(links == null)
        return;
      BarItemLink activeLink = GetActiveTitleLink(this.Manager.HighlightedLink);
      if(activeLink == null)
        return;
      if(activeLink.DisplayCaption == _ActiveTitleCaption)
        return;
      foreach(BarItemLink link in links) {
        if(IsTitleLink(link))
          DrawItemLink(g, link);
      }
    }
    /// <summary>
    /// Shows the main popup form and any open submenu form again after MakeTransparent hid them,
    /// without closing the menu.
    /// </summary>
    public void MakeOpaque() {
      if(base.SubControl != null && base.SubControl.Form != null) {
        base.SubControl.Form.Visible = true;
      }
      if(_SubMenuControl != null && _SubMenuControl.Form != null) {
        _SubMenuControl.Form.Visible = true;
      }
    }

    public void MakeTransparent() {
      if(base.SubControl != null && base.SubControl.Form != null) {
        base.SubControl.Form.Visible = false;
      }
      if(_SubMenuControl != null && _SubMenuControl.Form != null) {
        _SubMenuControl.Form.Visible = false;
      }
    }

    /// <summary>
    /// Supplies the form class used to host this menu's popup control.
    /// </summary>
    protected override SubMenuControlForm CreateForm(BarManager manager, PopupMenuBarControl pc) {
      return new PopupMenuSubControl(manager, pc);
    }

    private void HidablePopupMenu_Popup(object sender, EventArgs e) {
      if(base.SubControl == null)
        return;
      BarItemLinkCollection links = ItemLinks;
      if(links == null)
        return;
      // The main control's Paint handler is attached here rather than at construction because
      // SubControl exists only once the menu has popped up.
      base.SubControl.Paint += new PaintEventHandler(PopupMenuControl_Paint);
      // Subscribed on each popup and removed in CloseUp. The removal matches because delegate
      // equality compares target and method, not delegate instance.
      this.Manager.HighlightedLinkChanged += new HighlightedLinkChangedEventHandler(Manager_HighlightedLinkChanged);
      foreach(BarItemLink link in links) {
        BarSubItem subItem = link.Item as BarSubItem;
        if(subItem != null) {
          subItem.Popup += new EventHandler(SubItem_Popup);
        }
      }
    }
    private void HidablePopupMenu_CloseUp(object sender, EventArgs e) {
      _SubMenuControl = null;
      _ActiveTitleCaption = null;
      this.Manager.HighlightedLinkChanged -= new HighlightedLinkChangedEventHandler(Manager_HighlightedLinkChanged);
    }
    private void SubItem_Popup(object sender, EventArgs e) {
      BarSubItem subItem = sender as BarSubItem;
      if(subItem == null)
        return;
      // The sub-item's first link is its row in this menu; its SubControl is the submenu window
      // whose painting is taken over here.
      if(subItem.Links.Count > 0) {
        PopupMenuSubItemLink subItemLink = subItem.Links[0] as PopupMenuSubItemLink;
        if(subItemLink != null && subItemLink.SubControl != null) {
          _SubMenuControl = subItemLink.SubControl;
          if(_SubMenuControl != null)
            _SubMenuControl.Paint += new PaintEventHandler(PopupSubMenuControl_Paint);
        }
      }
    }
    /// <summary>
    /// Titles are redrawn straight onto the control, outside a Paint pass, so group highlighting
    /// follows the mouse between repaints.
    /// </summary>
    private void Manager_HighlightedLinkChanged(object sender, HighlightedLinkChangedEventArgs e) {
      if(base.SubControl != null)
        using(Graphics g = base.SubControl.CreateGraphics()) {
          UpdateTitles(g);
        }
    }
  }
}
