/*
 * Holds operations that each act on one grid row: registering a row in a component container and
 * naming it, raising its change notification, and clearing its editors. Each class overrides
 * Execute, which takes the row.
 */
namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Rows {
    using System;
    using System.ComponentModel     ;

    internal class AddToContainer : RowOperation {
        /// <summary>
        /// Container that rows are added to; when null, rows are only given a derived name.
        /// </summary>
        protected IContainer container;
        
        internal AddToContainer(IContainer container) : base() {
            this.container = container;
        }
        public override void Execute(BaseRow row) {
            // The counter goes up on every call, so only the first call for a given row registers
            // and names it.
            if((row.parentCount += 1) > 1)
                return; // one-time execution
            string name = row.Name;
            // Example: field name "Order Date.Year" gives "rowOrder_Date_Year"; the category rule
            // below then applies only while the name is still empty.
            if(row.Properties != null && row.Properties.FieldName != string.Empty && name == string.Empty) {
                name = "row" + row.Properties.FieldName;
                name = name.Replace(' ', '_').Replace('.', '_');
            }
            if(row.Properties != null && row is CategoryRow && 
                ((CategoryRow)row).Properties.Caption != string.Empty && name == string.Empty) {
                name = "category" + ((CategoryRow)row).Properties.Caption;
                name = name.Replace(' ', '_').Replace('.', '_');
            } 
            if(container != null) {
                try {
                    if(name == string.Empty)
                        container.Add(row);
                    else
                        container.Add(row, name);
                } catch {
                    container.Add(row);
                }
                // The site name may differ from the requested one.
                if(row.Site != null) name = row.Site.Name;
            }
            // A name the row already has is kept.
            if(row.Name == string.Empty)
                row.Name = name;
        }
        public override bool  NeedsVisitChildren(BaseRow row) {
            PGridVirtualRows prows = row.ChildRows as PGridVirtualRows;
            if(prows != null) {
                // Children of unloaded virtual rows are not visited.
                if(!prows.IsLoaded)
                    return false;
            }
            return base.NeedsVisitChildren(row);
        }
        public override bool NeedsFullIteration { 
            get { return base.NeedsFullIteration; } 
        }
    }

    internal class RowFireChanged : RowOperation {
        public override void Execute(BaseRow row) {
            row.FireChanged();
        }
    }
    internal class SetRowEditNull : RowOperation {
        public override void Execute(BaseRow row) {
            if(row.XtraRowTypeID == (byte)XtraRowType.MultiEditor) {
                foreach(RowProperties rp in ((MultiEditorRow)row).PropertiesCollection) {
                    rp.RowEdit = null;
                }
            } else {
                if(row.Properties != null)
                    row.Properties.RowEdit = null;
            }
        }
    }
}
