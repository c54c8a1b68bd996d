/*
 * Runs the shared hint logic for a menu that is reached only through the IAccessible interface.
 * The caller reports each focused menu child through ItemFocused. ItemFocused looks up the
 * matching smart-tag item by the child's description and passes it to SetSelectedItem. The hint is
 * then placed right of that child's accessible location, while menu sizes and rectangles report -1
 * or empty and the transparency calls do nothing.
 */
using System;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Win32.Interfaces;
using DevExpress.SolriNex.Win32;
using System.Windows.Forms;
using System.Drawing;
using DevExpress.SolriNex.UserControls;

namespace JalmeVo
{
    public class VSHintManager : BaseHintManager
    {
        IAccessible _Menu;
        IAccessible _MenuItem;

        public VSHintManager(IAccessible menu)
        {
            if (menu == null)
                throw new ArgumentNullException("menu");

            _Menu = menu;
        }

        protected override Point GetBestHintLocation()
        {
            if (_MenuItem == null)
                return Point.Empty;


            int x, y, w, h;
            // Takes the focused child's accessible bounding box. Example: x 100, width 200 and
            // Margin 10 give X 310 at the same Y; a failed HRESULT gives Point.Empty.
            int result = _MenuItem.accLocation(out x, out y, out w, out h, null);
            if (!HRESULT.Succeeded(result))
                return Point.Empty;

            return new Point(x + w + Margin, y);
        }

        protected override void MakeOpaque()
        {
        }

        protected override void MakeTransparent()
        {
        }

        protected internal override int MenuItemHeight
        {
            get { return -1; }
        }

        protected internal override int MenuItemWidth
        {
            get { return -1; }
        }

        protected internal override int SelectedIndex
        {
            get { return -1; }
        }

        protected internal override Rectangle MenuRect
        {
            get { return Rectangle.Empty; }
        }

        protected internal override Rectangle SubMenuRect
        {
            get { return Rectangle.Empty; }
        }

        public void ItemFocused(IAccessible child)
        {
            // The child is stored before any check, so GetBestHintLocation uses it even when the
            // lookup below fails.
            _MenuItem = child;
            if (_MenuItem == null)
            {
                ClearSelectedItem();
                return;
            }

            string describeAccelCombo;
            // Child id 0 asks for the object's own description, which serves as the key for the
            // smart-tag lookup. On failure the selection is left unchanged.
            int result2 = _MenuItem.accDescription(0, out describeAccelCombo);
            if (!HRESULT.Succeeded(result2))
                return;

            if (SmartTagUtils.IsSubMenu(describeAccelCombo))
            {
                ClearSelectedItem();
                return;
            }

            ISmartTagItem item = SolriNex.SmartTags.GetSmartTagItem(describeAccelCombo);
            if (item == null)
            {
                ClearSelectedItem();
                return;
            }


            // For a submenu entry, its provider marks that entry as selected and becomes the
            // selected item, with the entry stored beside it. Other items clear any sub-selection.
            if (item is DevExpress.Refactor.Core.SubMenuItem)
            {
                DevExpress.Refactor.Core.SubMenuItem smi = (DevExpress.Refactor.Core.SubMenuItem)item;
                ISmartTagItem provider = smi.Provider;
                provider.SelectMenuItem(item);
                SetSelectedItem(provider, smi);
            }
            else
            {
                ISmartTagItem provider = item;
                provider.SelectMenuItem(null);
                SetSelectedItem(provider, null);
            }

        }
    }
}
