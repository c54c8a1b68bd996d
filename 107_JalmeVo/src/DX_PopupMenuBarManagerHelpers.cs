/*
 * Routes sub-menu links and sub-menu view info through project-specific classes.
 * PopupMenuBarManager swaps in PopupMenuBarManagerHelpers through CreateHelpers. That helper
 * returns a PopupMenuSubItemLink for each BarSubItem and lets the base decide for any other item.
 * PopupMenuSubControl builds a PopupMenuSubControlViewInfo from its manager's drawing parameters.
 */
using DevExpress.ZenmeRix.Controls.XtraBars;
using DevExpress.ZenmeRix.Controls.XtraBars.Utils;
using System.Windows.Forms;

namespace JalmeVo {
    public class PopupMenuBarManager : BarManager {
        public PopupMenuBarManager(System.ComponentModel.IContainer container) : base(container) { }

        protected override BarManagerHelpers CreateHelpers() {
            return new PopupMenuBarManagerHelpers(this);
        }
    }
    public class PopupMenuBarManagerHelpers : BarManagerHelpers {
        public PopupMenuBarManagerHelpers(BarManager barManager) : base(barManager) { }
        
        public override BarItemLink CreateLink(BarItemLinkReadOnlyCollection links, BarItem item, object linkedObject) {
            // Only sub-menu items get the custom link type; buttons and other items keep the
            // library's default links.
            if (item is BarSubItem) {
                return new PopupMenuSubItemLink(links, item, linkedObject);
            }

            return base.CreateLink(links, item, linkedObject);
        }
    }
    public class PopupMenuSubControl : DevExpress.ZenmeRix.Controls.XtraBars.Forms.SubMenuControlForm {
        public PopupMenuSubControl(BarManager manager, Control control) : base(manager, control) { }

        protected override DevExpress.ZenmeRix.Controls.XtraBars.ViewInfo.ControlFormViewInfo CreateViewInfo() {
            // The drawing parameters come from the paint style of the manager's controller, so the
            // view info draws with the manager's current paint settings.
            return new PopupMenuSubControlViewInfo(this.Manager, this.Manager.GetController().PaintStyle.DrawParameters, this);
        }
    }
}
