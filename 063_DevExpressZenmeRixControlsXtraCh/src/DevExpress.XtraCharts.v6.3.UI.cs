/*
 * Declares an internal, memberless class whose only constructor is public and empty.
 */
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.Data;
using DevExpress.ZenmeRix.Controls.XtraCharts;
using DevExpress.ZenmeRix.Controls.XtraCharts.Design;
using DevExpress.ZenmeRix.Controls.Utils.Design;

namespace DevExpress.ZenmeRix.Controls.XtraCharts {
    internal class ResFinder {
        /// <summary>
        /// Construction does no work and sets no state.
        /// </summary>
        public ResFinder() {
        }
    }
}
