/*
 * Manages one shared code-fix hint window for code issues, which can be opened from mouse hover,
 * from the view bar or at the caret. The show entry points close any current hint, check that no
 * refactoring menu, debugger break mode or tip window is in the way, record the start type and
 * then call the shared ShowCodeFixHint. That method stores the text view and issue range, computes
 * a screen position, checks the text under the mouse and the language, and shows a CodeFixHint
 * listing every issue at the range start. All state is static, so at most one hint exists at a
 * time.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI {
    /// <summary>
    /// This class is responsible for hint form instancing and initialization.
    /// It also maintains the access to the hint instance and provides
    /// driving logic for the <see cref="CR_CodeIssueUI.CodeFixHint"/> form.
    /// </summary>
    class CodeFixHintManager {
        /// <summary>
        /// The single live hint, or null when none is shown; CloseHint hides it and resets it to
        /// null.
        /// </summary>
        static CodeFixHint _Hint = null;
        enum CodeFixHintStartType {
            Mouse,
            ViewBar,
            Caret
        }
        /// <summary>
        /// Set by each show entry point just before the shared ShowCodeFixHint is called. It
        /// selects both the position rule and the hide behaviour, and it keeps its last value after
        /// CloseHint.
        /// </summary>
        static CodeFixHintStartType _HintStartType;
        /// <summary>
        /// Range of the issue the hint belongs to. It lets a repeated hover over the same issue
        /// skip reopening, and HideIfMouseNotInArea uses it to test whether the mouse is still on
        /// the issue.
        /// </summary>
        static SourceRange _ActiveIssueRange = SourceRange.Empty;
        static TextView _TextView;
        static Timer tmrCloseHintTimer;

        /// <summary>
        /// The timer is created once with a 500 ms interval. It fires only once per Start because
        /// its tick handler stops it.
        /// </summary>
        static CodeFixHintManager() {
            tmrCloseHintTimer = new Timer();
            tmrCloseHintTimer.Interval = 500;
            tmrCloseHintTimer.Tick += new EventHandler(CloseHintTimer_Tick);
        }

        static bool CanShowCodeFixHint() {
            // SolriNex.Refactoring is checked for null before IsMenuActive is read. The hint is
            // kept away from an open refactoring menu, break mode and another tip window.
            if (SolriNex.Refactoring != null)
                if (SolriNex.Refactoring.IsMenuActive)
                    return false;
            if (SolriNex.Debugger.InBreakMode)
                return false;
            if (SolriNex.Windows.IsTipWindowActive)
                return false;
            return true;
        }
        /// <summary>
        /// Returns false for an empty point, a missing view, or a point beyond the end of its line,
        /// so hovering past the text does not count as being over the issue.
        /// </summary>
        static bool IsTextUnderMouse(SourcePoint mousePoint, TextView textView) {
            if (mousePoint.IsEmpty || textView == null)
                return false;

            Word word;
            if (textView.GetWordAt(mousePoint, out word) == GetWordResult.BeyondEndOfLine)
                return false;
            return true;
        }
        private static void CloseHint() {
            if (_Hint != null) {
                _Hint.Hide();
                _Hint = null;
            }
            _TextView = null;
            _ActiveIssueRange = SourceRange.Empty;
            tmrCloseHintTimer.Stop();
        }
        /// <summary>
        /// ViewBar uses the cursor's screen position offset by 11 and 16 pixels, so a cursor at
        /// (100, 200) gives (111, 216). Mouse and Caret convert a source point to screen
        /// coordinates, and a missing view yields Point.Empty.
        /// </summary>
        private static Point GetHintPosition(TextView textView, CodeFixHintStartType startType) {
            if (startType == CodeFixHintStartType.ViewBar) {
                Point result = Cursor.Position;
                result.Offset(11, 16);
                return result;
            }

            if (textView == null)
                return Point.Empty;

            if (startType == CodeFixHintStartType.Mouse) {
                SourcePoint mouseSourcePoint = textView.GetSourcePointUnderMouse();
                return GetHintPosition(textView, mouseSourcePoint);
            }

            if (startType == CodeFixHintStartType.Caret)
                return GetHintPosition(textView, textView.Caret.SourcePoint);

            return Point.Empty;
        }

        private static Point GetHintPosition(TextView textView, SourcePoint point) {
            point = point.OffsetPoint(1, 0);
            return textView.GetScreenPoint(point);
        }
        private static CodeIssue GetFirstIssueAtCaret() {
            return SolriNex.Issues.GetFirstIssueAtCaret();
        }
        /// <summary>
        /// The view and range are stored before the checks, so an early return leaves them set
        /// while _Hint stays null.
        /// </summary>
        private static void ShowCodeFixHint(CodeIssue activeIssue, TextView textView) {
            _TextView = textView;
            _ActiveIssueRange = activeIssue.Range;
            // The position is computed before the mouse check and goes unused if that check fails.
            Point hintPosition = GetHintPosition(textView, _HintStartType);
            if (_HintStartType == CodeFixHintStartType.Mouse) {
                SourcePoint mouseSourcePoint = textView.GetSourcePointUnderMouse();
                if (!IsTextUnderMouse(mouseSourcePoint, textView))
                    return;
            }
            if (!IsLanguageSupported(textView, _ActiveIssueRange.Start))
                return;

            // Collects every issue at the start of the range, not just the active one, and the
            // hint lists them all.
            System.Collections.Generic.List<CodeIssue> availableIssues = new System.Collections.Generic.List<CodeIssue>(SolriNex.Issues.GetIssuesAtPoint(_ActiveIssueRange.Start));
            _Hint = new CodeFixHint(availableIssues.ToArray());
            _Hint.ShowAt(hintPosition);
        }
        /// <summary>
        /// Returns false for a missing view, an empty point, no node at the point or an empty
        /// language ID; otherwise the issue service decides.
        /// </summary>
        private static bool IsLanguageSupported(TextView textView, SourcePoint point) {
            if (textView == null || point == SourcePoint.Empty)
                return false;
            LanguageElement le = textView.FileNode.GetNodeAt(point);
            if (le == null)
                return false;
            string languageID = SolriNex.Language.GetLanguageID(le);
            if (String.IsNullOrEmpty(languageID))
                return false;
            return SolriNex.Issues.IsLanguageSupported(languageID);
        }
        /// <summary>
        /// Stops first so it runs once per Start; the hint then decides for itself whether the
        /// mouse has left its area.
        /// </summary>
        private static void CloseHintTimer_Tick(object sender, EventArgs e) {
            tmrCloseHintTimer.Stop();
            if (_Hint != null) {
                _Hint.HideIfMouseNotInArea();
            }
        }
        /// <summary>
        /// A view bar hint is not closed at once: the timer gives the mouse 500 ms to reach the
        /// hint. Other hints close immediately.
        /// </summary>
        internal static void HideHint() {
            if (_HintStartType == CodeFixHintStartType.ViewBar) {
                tmrCloseHintTimer.Start();
                return;
            }
            CloseHint();
        }
        /// <summary>
        /// A visible caret hint ignores the mouse, and a visible view bar hint takes the delayed
        /// timer path. A mouse hint is asked to hide when the mouse leaves the issue range or sits
        /// past the end of its line.
        /// </summary>
        internal static void HideIfMouseNotInArea(TextView textView) {
            if (_Hint == null) {
                _ActiveIssueRange = SourceRange.Empty;
                return;
            }

            if (_HintStartType == CodeFixHintStartType.Caret && HintIsVisible)
                return;

            if (_HintStartType == CodeFixHintStartType.ViewBar && HintIsVisible) {
                HideHint();
                return;
            }

            if (textView != null) {
                SourcePoint mouseSourcePoint = textView.GetSourcePointUnderMouse();
                if (!_ActiveIssueRange.Contains(mouseSourcePoint) || !IsTextUnderMouse(mouseSourcePoint, textView))
                    _Hint.HideIfMouseNotInArea();
            } else
                _Hint.HideIfMouseNotInArea();
        }
        internal static void ShowCodeFixHint(TextView textView) {
            if (textView == null || textView.ActiveIssue == null) {
                _ActiveIssueRange = SourceRange.Empty;
                return;
            }
            CodeIssue activeIssue = textView.ActiveIssue;
            // When the same issue's hint is already visible, it returns without recreating the
            // hint.
            if (_Hint != null && _Hint.Visible && _ActiveIssueRange == activeIssue.Range)
                return;
            CloseHint();

            if (!CanShowCodeFixHint())
                return;

            _HintStartType = CodeFixHintStartType.Mouse;
            ShowCodeFixHint(activeIssue, textView);
        }
        internal static void ShowCodeFixHintViewBar(CodeIssue activeIssue, TextView textView) {
            CloseHint();
            if (!CanShowCodeFixHint())
                return;

            _HintStartType = CodeFixHintStartType.ViewBar;
            ShowCodeFixHint(activeIssue, textView);
        }
        /// <summary>
        /// Returns before CloseHint when the caret has no issue, so an existing hint stays open.
        /// </summary>
        internal static void ShowCodeFixHintAtCaret(TextView textView) {
            CodeIssue issue = GetFirstIssueAtCaret();
            if (issue == null)
                return;

            CloseHint();
            if (!CanShowCodeFixHint())
                return;

            _HintStartType = CodeFixHintStartType.Caret;
            ShowCodeFixHint(issue, textView);
        }
        internal static bool HintIsVisible {
            get { return _Hint != null && _Hint.Visible; }
        }
        internal static CodeFixHint Instance {
            get { return _Hint; }
        }
    }
}
