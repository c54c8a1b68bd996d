/*
 * Declares one method that yields the WinForms controls an implementer supplies.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace DevExpress.SolriNex.Core
{
    public interface IActionControls
    {
        IEnumerable<Control> GetControls();
    }
}
