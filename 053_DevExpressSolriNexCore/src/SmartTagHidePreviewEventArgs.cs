/*
 * Carries the preview rectangle to handlers when a smart tag item hides its preview.
 */
using System.Drawing;

namespace DevExpress.SolriNex.Core
{
    public class SmartTagHidePreviewEventArgs : SmartTagPreviewEventArgs
    {
        public SmartTagHidePreviewEventArgs(Rectangle rect) : base(rect) {}
    }
}
