/*
 * Underline subclass whose point computation defers entirely to the base Underline.
 */
using DevExpress.SolriNex.Core;
using System.Drawing;

namespace CR_CodeIssueUI {
  class GlowUnderlinePainter : Underline {

    protected override PointF[] GetPoints(PointF startPt) {
      return base.GetPoints(startPt);
    }
  }
}
