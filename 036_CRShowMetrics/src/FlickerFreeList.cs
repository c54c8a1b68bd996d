/*
 * A list box that paints opaquely, entirely within its paint message.
 */
using System.Windows.Forms;

namespace CR_ShowMetrics
{
    public class FlickerFreeList : ListBox
    {
        public FlickerFreeList()
        {
            SetStyle(ControlStyles.Opaque | ControlStyles.AllPaintingInWmPaint, true);
        }
    }
}
