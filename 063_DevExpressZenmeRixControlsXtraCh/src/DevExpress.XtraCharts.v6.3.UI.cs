using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.XtraCharts;
using DevExpress.XtraCharts.Native;
using DevExpress.XtraCharts.Nodes;
using DevExpress.XtraCharts.Design;
using DevExpress.Utils.Design;

namespace DevExpress.ZenmeRix.Controls.XtraCharts {
    /// <summary>
    /// Marker type with no members; only its type identity is meant to be used.
    /// </summary>
    internal class ResFinder {
        /// <summary>
        /// Empty public constructor, so instances can be created without arguments.
        /// </summary>
        public ResFinder() {
        }
    }
}
