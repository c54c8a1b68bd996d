/*
 * Supplies hint placement and menu geometry for an XtraBars popup menu, so the shared
 * hint-and-preview logic in BaseHintManager can work with it. Every value is read live from the
 * bar manager's highlighted link and from the popup menu. The bar control behind a link is reached
 * through reflection. From it come the popup form and the item bounds that put the hint beside the
 * highlighted item. Transparency toggles are passed on to the popup menu itself.
 */
using System;
using DevExpress.ZenmeRix.Controls.XtraBars;
using DevExpress.SolriNex.Core;
using DevExpress.Refactor.Core;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraBars.Controls;
using DevExpress.ZenmeRix.Controls.XtraBars.ViewInfo;
using System.Drawing;
using System.Reflection;

namespace JalmeVo
{
    public class BarHintManager : BaseHintManager
    {
        BarManager _BarManager;
        PopupMenu _PopupMenu;

        public BarHintManager(BarManager barManager, PopupMenu popupMenu)
        {
            _BarManager = barManager;
            _PopupMenu = popupMenu;
        }

        /// <summary>
        /// Reads the link's non-public instance BarControl property through reflection and returns
        /// null for a null link. Callers cast the result to CustomPopupBarControl and treat any
        /// other object as absent.
        /// </summary>
        private object GetBarControl(BarItemLink link)
        {
            if (link == null)
                return null;

            Type linkType = link.GetType();
            PropertyInfo info = linkType.GetProperty("BarControl", BindingFlags.Instance | BindingFlags.NonPublic);
            object barControl = info.GetValue(link, new object[] { });

            return barControl;
        }

        /// <summary>
        /// Places the hint just right of the popup form, level with the highlighted item. Example:
        /// a form at (100, 200) with width 150, Margin 10 and item top 40 gives (100+150+10,
        /// 200+40) = (260, 240). Returns Point.Empty when no popup bar control is found.
        /// </summary>
        protected override Point GetBestHintLocation()
        {
            BarItemLink link = _BarManager.HighlightedLink;
            CustomPopupBarControl popup = GetBarControl(link) as CustomPopupBarControl;
            if (popup == null)
                return Point.Empty;

            BarLinkViewInfo linkInfo = popup.ViewInfo.GetLinkViewInfo(link, LinkViewInfoRange.AllLinks);
            Rectangle itemBounds = linkInfo.Bounds;

            Rectangle formBounds = popup.Form.Bounds;
            Point bestHintLocation = formBounds.Location;
            bestHintLocation.Offset(formBounds.Width + Margin, itemBounds.Top);
            return bestHintLocation;
        }

        /// <summary>
        /// The popup menu given to the constructor must be a HidablePopupMenu, here and in
        /// MakeTransparent; any other type makes the cast throw InvalidCastException.
        /// </summary>
        protected override void MakeOpaque()
        {
            if (_PopupMenu == null)
                return;

            ((HidablePopupMenu)_PopupMenu).MakeOpaque();
        }

        protected override void MakeTransparent()
        {
            if (_PopupMenu == null)
                return;

            ((HidablePopupMenu)_PopupMenu).MakeTransparent();
        }

        /// <summary>
        /// Index of the highlighted link among this menu's links, or -1 when any piece is missing.
        /// IndexOf also gives -1 when the highlight lies in another menu, such as an open submenu.
        /// </summary>
        protected internal override int SelectedIndex
        {
            get 
            {
                if (_BarManager == null)
                    return -1;

                if (_BarManager.HighlightedLink == null)
                    return -1;

                if (_PopupMenu == null)
                    return -1;

                if (_PopupMenu.ItemLinks == null)
                    return -1;

                return _PopupMenu.ItemLinks.IndexOf(_BarManager.HighlightedLink);
            }
        }

        /// <summary>
        /// Gives 0 instead of throwing when nothing is highlighted; MenuItemWidth follows the same
        /// rule.
        /// </summary>
        protected internal override int MenuItemHeight
        {
            get
            {
                if (_BarManager == null)
                    return 0;

                if (_BarManager.HighlightedLink == null)
                    return 0;

                if (_BarManager.HighlightedLink.Item == null)
                    return 0;

                return _BarManager.HighlightedLink.Item.Height;
            }
        }

        protected internal override int MenuItemWidth
        {
            get
            {
                if (_BarManager == null)
                    return 0;

                if (_BarManager.HighlightedLink == null)
                    return 0;

                if (_BarManager.HighlightedLink.Item == null)
                    return 0;

                return _BarManager.HighlightedLink.Item.Width;
            }
        }

        protected internal override Rectangle MenuRect
        {
            get 
            {
                if (_PopupMenu == null)
                    return Rectangle.Empty;

                return _PopupMenu.Bounds;
            }
        }

        /// <summary>
        /// Screen rectangle of the first opened submenu, found through the bar control of its first
        /// visible link. It is Rectangle.Empty when no submenu is open, when the opened one has no
        /// visible links, or when its bar control is not a CustomPopupBarControl.
        /// </summary>
        protected internal override Rectangle SubMenuRect
        {
            get
            {
                BarItemLinkCollection links = _PopupMenu.ItemLinks;
                if (links != null)
                    foreach (BarItemLink link in links)
                    {
                        if (link is BarSubItemLink)
                            if ((link as BarSubItemLink).Opened)
                            {
                                BarItemLinkReadOnlyCollection subLinks = (link as BarSubItemLink).VisibleLinks;
                                if (subLinks != null && subLinks.Count > 0)
                                {
                                    CustomPopupBarControl popup = GetBarControl(subLinks[0]) as CustomPopupBarControl;
                                    if (popup == null)
                                        return Rectangle.Empty;

                                    return popup.RectangleToScreen(popup.Bounds);
                                }
                                // Only the first opened submenu is examined; one without visible
                                // links ends the search with an empty result.
                                break;
                            }
                    }

                return Rectangle.Empty;
            }
        }
    }
}
