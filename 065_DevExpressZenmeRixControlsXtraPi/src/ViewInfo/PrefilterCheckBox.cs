/*
 * Check-box view state for the prefilter panel that toggles itself when pressed. Any change to its
 * check state or visual state made through the overridden properties invalidates the owning panel,
 * and a check-state change made that way also raises Changed. SetCheckState writes the base value
 * directly, so it changes the check state without a repaint and without the event.
 */
using DevExpress.ZenmeRix.Controls.Utils.Drawing;
using Control = System.Windows.Forms.Control;

namespace DevExpress.ZenmeRix.Controls.XtraPivotGrid.ViewInfo {
    using System;
    using DevExpress.ZenmeRix.Controls.XtraPivotGrid;
using DevExpress.ZenmeRix.Controls.XtraPivotGrid.Data;
using DevExpress.ZenmeRix.Controls.Data.Filtering;
using DevExpress.ZenmeRix.Controls.Data.Filtering.Helpers;
using DevExpress.ZenmeRix.Controls.XtraEditors.Filtering.LocalaizableCriteriaToStringProcessor;
using DevExpress.ZenmeRix.Controls.XtraEditors.Filtering;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;

    public class PrefilterCheckBox : CheckObjectInfoArgs {
        private readonly PivotPrefilterPanelViewInfoBase owner;

        protected PivotPrefilterPanelViewInfoBase Owner { get { return owner; } }

        public PrefilterCheckBox( PivotPrefilterPanelViewInfoBase owner )
            : base( null ) {
            this.owner = owner;
        }

        public override System.Windows.Forms.CheckState CheckState {
            get {
                return base.CheckState;
            }
            set {
                // Returning early when the value is unchanged prevents a redundant repaint and a
                // spurious Changed notification.
                if(base.CheckState == value) return;
                base.CheckState = value;
                Owner.Invalidate();
                DoChanged();
            }
        }

        public void SetCheckState(bool check) {
            // Writes the base property, bypassing the override, so neither Invalidate nor Changed
            // runs.
            base.CheckState = check ? System.Windows.Forms.CheckState.Checked :
                                      System.Windows.Forms.CheckState.Unchecked;
        }

        public override ObjectState State {
            get {
                return base.State;
            }
            set {
                if( base.State == value ) return;
                base.State = value;
                Owner.Invalidate();
                // Entering Pressed flips Checked to Unchecked and any other state to Checked
                // through the overridden property, so Changed fires; setting Pressed again while
                // already pressed returns early and does not toggle twice.
                if( value == ObjectState.Pressed )
                    CheckState = CheckState == System.Windows.Forms.CheckState.Checked ?
                                                System.Windows.Forms.CheckState.Unchecked :
                                                System.Windows.Forms.CheckState.Checked;
            }
        }
        event EventHandler changed;
        public event EventHandler Changed {
            add { changed += value; }
            remove { changed -= value; }
        }
        private void DoChanged() {
            // The null check avoids a call when no handler is attached; each raise passes this
            // check box as sender with a new empty EventArgs.
            if(changed != null)
                changed(this, new EventArgs());
        }
    }
}
