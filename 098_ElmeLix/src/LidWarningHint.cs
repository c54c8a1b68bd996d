/*
 * A hint that ignores the colours passed in and always uses a red border with a pink fill.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.UserControls;
using DevExpress.SolriNex.StructuralParser;
using System.Drawing;
using DevExpress.SolriNex.Common;

namespace ElmeLix
{
    public class LidWarningHint : LidHint
    {
        public override Color GetBorderColor(Color borderColor)
        {
            return Color.Red;
        }
        public override Color GetFillColor(Color fillColor)
        {
            return Color.Pink;
        }
    }
}
