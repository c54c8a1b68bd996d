/*
 * Turns source positions into screen coordinates for placing popups. Each public method picks a
 * SourcePoint, from the caret or from the end of the active element's name, and can move it one
 * line down. It then asks the active text view for a view point with GetPoint and converts that
 * point with ToScreenPoint.
 */
using System.Drawing;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;
using IPoint = System.Drawing.Point;

namespace CR_Navigation {
    internal class PointsHelper {
        public static Point Convert(SourcePoint point) {
            IPoint p = SolriNex.TextViews.Active.GetPoint(point);
            return SolriNex.TextViews.Active.ToScreenPoint(p);
        }

        static Point GetCaretScreenPoint() {
            SourcePoint sp = SolriNex.Caret.SourcePoint;
            IPoint p = SolriNex.TextViews.Active.GetPoint(sp);
            return SolriNex.TextViews.Active.ToScreenPoint(p);
        }

        /// <summary>
        /// Walks forward through NextNode until it finds a node with a non-empty NameRange. The
        /// start node uses level 0 and each step adds one, so at most six nodes are checked (the
        /// start plus five following) before Empty is returned.
        /// </summary>
        static SourceRange GetActualNameRange(LanguageElement active, int iterationLevel) {
          if (active == null)
            return SourceRange.Empty;
          if (!active.NameRange.IsEmpty) {
            return active.NameRange;
          } else {
            iterationLevel++;
            if(iterationLevel> 5)
              return SourceRange.Empty;
            return GetActualNameRange(active.NextNode, iterationLevel);
          }
        }

        public static Point GetNameEndOfLangElementScreenPoint(bool newLine) {
            LanguageElement active = SolriNex.Source.Active;
            SourceRange nameLocation = GetActualNameRange(active, 0);
            // Point.Empty signals that no name was found, so callers must check for it before
            // placing anything there.
            if (nameLocation.IsEmpty)
                return Point.Empty;
            SourcePoint sp;
            if (newLine)
                sp = new SourcePoint(nameLocation.End.Line + 1, nameLocation.End.Offset);
            else 
                sp = nameLocation.End;

            IPoint p = SolriNex.TextViews.Active.GetPoint(sp);
            return SolriNex.TextViews.Active.ToScreenPoint(p);
        }

        public static Point GetCaretPositionScreenPoint(bool newLine) {
          // The caret's Line and LineCharOffset are copied into a new SourcePoint; a missing caret
          // gives Point.Empty.
          EnvDTE.EditPoint ci = SolriNex.Caret.Active;
            if (ci == null)
                return Point.Empty;
            SourcePoint sp;
            if (newLine)
                sp = new SourcePoint(ci.Line + 1, ci.LineCharOffset);
            else
                sp = new SourcePoint(ci.Line, ci.LineCharOffset);
            IPoint p = SolriNex.TextViews.Active.GetPoint(sp);
            return SolriNex.TextViews.Active.ToScreenPoint(p);
        }
    }
}
