/*
 * Subclasses a native editor pane window so it can make room around its text area for three issue
 * bars and a summary light, paint them, and respond to the mouse over them. Add attaches to the
 * pane handle. WndProc then re-lays out the child windows on size and layout messages through
 * SizeChildWindows, paints the bars after the base paint through PaintWindows, and sends mouse
 * messages through a MousePosition region test to enter, leave, move and click handlers. The
 * rectangles that the layout computes are shared by painting, hit testing, invalidation and the
 * hint and zoom window logic. Zoom windows open only after a startup timer sees the cursor resting
 * over a bar. Remove stops the timers, detaches from the pane and restores the default child
 * layout.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Diagnostics;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Win32;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using General = DevExpress.SolriNex.Diagnostics.General;
using Rect = DevExpress.SolriNex.Win32.RECT;
using WindowsHooks = DevExpress.SolriNex.Diagnostics.WindowsHooks;

namespace CR_CodeIssueUI {
    public class EditPaneSubclass : NativeWindow, ICodeIssueManager {
        /// <summary>
        /// Shared by every instance because it is static. TopRight gives the summary light no
        /// rectangle, BottomRight puts it below the document bar, and any other value puts it above
        /// the document bar and pushes the bar down.
        /// </summary>
        private static SummaryLightPosition _SummaryLightPosition = SummaryLightPosition.BottomRight;
        /// <summary>
        /// When this is true, the light sits at BottomRight and both scroll bars exist,
        /// SizeChildWindows swaps the light into the corner cell between the two scroll bars.
        /// </summary>
        private static bool _PositionSummaryLightBetweenScrollBars = true;

        /// <summary>
        /// Custom message on which WndProc marks the child windows for re-collection and runs the
        /// layout again after the base procedure has handled it.
        /// </summary>
        private const int WM_EDITPANE_LAYOUTCHANGED = 4180;

        /// <summary>
        /// Cache of the document bar's issue gaps. It is redrawn only while
        /// _DocumentIssuesBufferIsOk is false and is copied into _DocumentIssuesDoubleBuffer on
        /// every paint, where the view outline is added on top.
        /// </summary>
        private DoubleBuffer _DocumentIssuesBuffer = DoubleBuffer.Create(Rectangle.Empty);

        private DoubleBuffer _DocumentIssuesDoubleBuffer = DoubleBuffer.Create(Rectangle.Empty);
        /// <summary>
        /// Repainted in full on every paint; only the target it is flushed through is reused.
        /// </summary>
        private DoubleBuffer _ViewIssuesDoubleBuffer = DoubleBuffer.Create(Rectangle.Empty);
        /// <summary>
        /// Cache of the solution bar's content. It is redrawn only while _SolutionIssuesBufferIsOk
        /// is false, then copied through _SolutionIssuesDoubleBuffer to the screen.
        /// </summary>
        private DoubleBuffer _SolutionIssuesBuffer = DoubleBuffer.Create(Rectangle.Empty);
        private DoubleBuffer _SolutionIssuesDoubleBuffer = DoubleBuffer.Create(Rectangle.Empty);
        private DoubleBuffer _DocumentSummaryDoubleBuffer = DoubleBuffer.Create(Rectangle.Empty);


        /// <summary>
        /// All of these rectangles are in client coordinates of the edit pane. SizeChildWindows
        /// sets them, and painting, hit testing and InvalidateRect all read them. They stay Empty
        /// until the first successful layout.
        /// </summary>
        private Rectangle _ViewIssuesRect;
        private Rectangle _DocumentIssuesRect;
        private Rectangle _DocumentSummaryLightRect;
        private Rectangle _SolutionIssuesRect;
        private Rectangle _SplitterRect;
        private Rectangle _BottomRightRect;

        /// <summary>
        /// The region the cursor was in at the last mouse move. A change of region fires leave and
        /// enter. WM_SETCURSOR reads it to choose the hand cursor, and InitCodeIssueHint reads it
        /// to pick the kind of hint.
        /// </summary>
        private MousePosition _LastMousePosition = MousePosition.OutsideTextView;
        private HWND _VSEditPane;
        private HWND _HorizontalScrollbar;
        private HWND _TextEditPane;
        private HWND _VerticalScrollbar;
        private HWND _RsErrorStripe;
        /// <summary>
        /// Stays true until a text pane child has been found, so every layout or paint retries the
        /// enumeration. WM_EDITPANE_LAYOUTCHANGED sets it again.
        /// </summary>
        private bool _NeedToCollectChildWindows = true;
        /// <summary>
        /// True until the first mouse move after entering. That move requests TrackMouseEvent, and
        /// WM_MOUSELEAVE sets the flag back.
        /// </summary>
        private bool _MouseIsOutsideWindow = true;
        /// <summary>
        /// False means the cached bitmap is stale. WM_SIZE and the Invalidate*Buffer methods clear
        /// these flags, and the next paint redraws the bitmap and sets the flag.
        /// </summary>
        private bool _DocumentIssuesBufferIsOk = false;
        private bool _SolutionIssuesBufferIsOk = false;
        private TRACKMOUSEEVENT _TrackMouseEventRequestArgs;
        private Timer _MouseEnterAnimation;
        private Timer _MouseLeaveAnimation;
        private Timer _DocumentBarStartupTimer;
        private Timer _SolutionBarStartupTimer;

        /// <summary>
        /// Remembered splitter button height, measured in SizeChildWindows while the vertical
        /// scroll bar starts below the text pane. It is reused later when the layout has already
        /// moved the bar.
        /// </summary>
        private int _VsSplitterButtonHeight;
        private ICodeIssueHint _CodeIssueHint;
        /// <summary>
        /// Set once a document bar zoom window has been requested and cleared when the mouse leaves
        /// the bar. Only the first window after entering the bar fades in.
        /// </summary>
        private bool _CursorInsideDocumentBar;
        /// <summary>
        /// Screen cursor sample. A startup timer tick compares it with the current cursor to decide
        /// whether the mouse has come to rest.
        /// </summary>
        private Point _MousePosition;
        /// <summary>
        /// Counts startup timer ticks without a show. After more than 10 ticks the pending request
        /// is dropped.
        /// </summary>
        private int _DocumentBarStartupTimerHoverTries = 0;
        private int _SolutionBarStartupTimerHoverTries = 0;

        /// <summary>
        /// Pending document bar zoom request that DocumentBarStartupTimer_Tick consumes. It is null
        /// when nothing is pending.
        /// </summary>
        private DocumentBarZoomWindowSettings _DocumentBarZoomWindowSettings = null;
        /// <summary>
        /// The last hovered view issue and solution element. Comparing against them turns raw mouse
        /// moves into change events.
        /// </summary>
        private BaseCodeIssue _LastViewIssue;
        private LanguageElement _LastSolutionElement;
        private SourceFile _ActiveSolutionElementFile;

        /// <summary>
        /// Shows the project (solution) bar by default.
        /// </summary>
        public EditPaneSubclass(HWND vsEditPane) : this(vsEditPane, true) { }

        /// <summary>
        /// Only stores the handle and options. The window is not subclassed until Add calls
        /// AssignHandle.
        /// </summary>
        public EditPaneSubclass(HWND vsEditPane, bool showProjectBar) {
            _VSEditPane = vsEditPane;

            _ShowProjectBar = showProjectBar;

            // The request is initialized once here. HandleMouseMove fills in the window handle
            // each time tracking is re-armed.
            _TrackMouseEventRequestArgs = new TRACKMOUSEEVENT();
            _TrackMouseEventRequestArgs.Initialize();
        }

        /// <summary>
        /// Returns true when any present scroll bar is 1 pixel or less in width or height, for
        /// example while the pane is collapsed. Both layout methods then leave the child windows
        /// untouched. A scroll bar that is Empty is ignored.
        /// </summary>
        private static bool ScrollBarsEmpty(HWND verticalScrollbar, HWND horizontalScrollbar) {
            if (verticalScrollbar != HWND.Empty) {
                if ((verticalScrollbar.WindowRect.Width <= 1) || (verticalScrollbar.WindowRect.Height <= 1))
                    return true;
            }
            if (horizontalScrollbar != HWND.Empty) {
                if ((horizontalScrollbar.WindowRect.Width <= 1) || (horizontalScrollbar.WindowRect.Height <= 1))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Moves and sizes a child window without changing its Z order or activating it. An Empty
        /// handle is ignored, so callers can pass a scroll bar that does not exist.
        /// </summary>
        private static void Move(HWND childWindow, int x, int y, int width, int height) {
            if (childWindow == HWND.Empty)
                return;
            NativeMethods.SetWindowPos(childWindow, HWND.Empty, x, y, width, height, WindowPosFlags.SWP_NOZORDER | WindowPosFlags.SWP_NOACTIVATE);
        }

        /// <summary>
        /// Runs the beacon animation at a caret position, but only when the line lies strictly
        /// between 0 and Lines.Count.
        /// </summary>
        private void StartLocatorBeacon(TextView textView, int line, int offset) {
            if (textView == null) return;
            if (line <= 0) return;
            if (line >= textView.Lines.Count) return;

            LocatorBeacon beacon = new LocatorBeacon();
            beacon.Start(textView, line, offset);
        }

        /// <summary>
        /// Scrolls to a source point, centers its line, places the caret there and starts the
        /// beacon. It does nothing unless the line is greater than 0 and less than Lines.Count and
        /// the offset is between 1 and the line's length. For example, offset 0 or an offset past
        /// the end of the line is ignored.
        /// </summary>
        private void JumpTo(SourcePoint pos) {
            if (pos.IsEmpty)
                return;
            TextView textView = SolriNex.TextViews.FromHandle(_TextEditPane);
            if (textView == null)
                return;
            int line = pos.Line;
            if (line <= 0) return;
            if (line >= textView.Lines.Count) return;
            int offset = pos.Offset;
            int length = textView.LengthOfLine(line);
            if (offset <= 0) return;
            if (offset > length) return;
            textView.ShowText(pos);
            textView.CenterLine(line);
            textView.Caret.MoveTo(line, offset);
            this.StartLocatorBeacon(textView, line, offset);
        }

        /// <summary>
        /// A null set counts as length 0, so null and an empty array compare as unchanged. Sets of
        /// different length have changed. For sets of equal length, elements at the same index that
        /// differ by != are compared by Message and Range, and the first difference found reports a
        /// change. Order therefore matters: the same issues in a different order count as changed.
        /// </summary>
        private bool IssuesSetWasChanged(CodeIssue[] oldSet, CodeIssue[] newSet) {
            int oldSetLen = oldSet == null ? 0 : oldSet.Length;
            int newSetLen = newSet == null ? 0 : newSet.Length;

            if (oldSetLen != newSetLen) return true;

            for (int i = 0; i < oldSetLen; i++) {
                CodeIssue oldIssue = oldSet[i];
                CodeIssue newIssue = newSet[i];

                if (oldIssue != newIssue) {
                    if (oldIssue.Message != newIssue.Message || oldIssue.Range != newIssue.Range) {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Walks the direct children of the edit pane in Z order. The child with class
        /// VsTextEditPane is the text pane. The first two ScrollBar children are kept, and a third
        /// would overwrite the second. Every other child is logged as a warning, and one whose
        /// window text is "Error Stripe" is also kept as the error stripe.
        /// </summary>
        private void GetChildWindows(out HWND textEditPane, out HWND codeSmellWindow,
            out HWND errorWarningColumn, out HWND bottomRightPanel,
            out HWND verticalScrollbar, out HWND horizontalScrollbar,
            out HWND rsErrorStripe) {
            HWND hWND = _VSEditPane.GetWindow(WindowRelationship.GW_CHILD);

            // Every out value starts as Empty, so any window that is not found comes back as
            // HWND.Empty.
            HWND scrollBarOne = HWND.Empty;
            HWND scrollBarTwo = HWND.Empty;
            rsErrorStripe = HWND.Empty;
            errorWarningColumn = HWND.Empty;
            codeSmellWindow = HWND.Empty;
            bottomRightPanel = HWND.Empty;
            textEditPane = HWND.Empty;
            verticalScrollbar = HWND.Empty;
            horizontalScrollbar = HWND.Empty;
            for (; hWND != HWND.Empty; hWND = hWND.GetWindow(WindowRelationship.GW_HWNDNEXT)) {
                if (hWND.ClassName == "VsTextEditPane") {
                    textEditPane = hWND;
                } else if (hWND.ClassName == "ScrollBar") {
                    if (scrollBarOne == HWND.Empty)
                        scrollBarOne = hWND;
                    else
                        scrollBarTwo = hWND;
                } else {
                    if (hWND.WindowText == "Error Stripe")
                        rsErrorStripe = hWND;
                    WindowsHooks.Log.SendWarning(string.Format("Unknown window: {0}, Text = {1}, Rect = [{2}, {3}, {4}, {5}] Size = ({6}x{7})",
                        hWND.ClassName, hWND.WindowText,
                        hWND.WindowRect.Left, hWND.WindowRect.Top, hWND.WindowRect.Right, hWND.WindowRect.Bottom,
                        hWND.WindowRect.Width, hWND.WindowRect.Height));
                }
            }

            // Orientation is read from the window style rather than from Z order: a set low style
            // bit makes a scroll bar vertical, and otherwise it is horizontal.
            int isVScroll;

            if (scrollBarOne != HWND.Empty) {
                isVScroll = NativeMethods.GetWindowLong(scrollBarOne, WindowFieldOffset.GWL_STYLE);
                if ((isVScroll & 1) == 1) {
                    verticalScrollbar = scrollBarOne;
                } else {
                    horizontalScrollbar = scrollBarOne;
                }
                if (scrollBarTwo != HWND.Empty) {
                    isVScroll = NativeMethods.GetWindowLong(scrollBarTwo, WindowFieldOffset.GWL_STYLE);
                    if ((isVScroll & 1) == 1) {
                        verticalScrollbar = scrollBarTwo;
                    } else {
                        horizontalScrollbar = scrollBarTwo;
                    }
                }
            }

        }

        /// <summary>
        /// Enumeration runs only while the flag is set. The flag stays set when no text pane is
        /// found, so a pane whose children are not yet created is probed again on the next call.
        /// </summary>
        private void CollectChildWindowsIfNecessary() {
            if (!_NeedToCollectChildWindows)
                return;
            HWND codeSmellWindow;
            HWND errorWarningColumn;
            HWND bottomRightPanel;
            GetChildWindows(
                out _TextEditPane,
                out codeSmellWindow,
                out errorWarningColumn,
                out bottomRightPanel,
                out _VerticalScrollbar,
                out _HorizontalScrollbar,
                out _RsErrorStripe);
            // Only finding the text pane counts as success; missing scroll bars do not keep the
            // flag set.
            _NeedToCollectChildWindows = _TextEditPane == HWND.Empty;
        }

        /// <summary>
        /// Restores the pane's default layout without the added bars. The text pane starts at x 0
        /// and fills the width minus the vertical scroll bar. With an 800x600 pane and 17-pixel
        /// scroll bars, the text pane becomes (0,0,783,583), the vertical bar starts at x 783 below
        /// the splitter height, and the horizontal bar is (0,583,783,17). Remove calls this after
        /// detaching.
        /// </summary>
        public void ResetChildWindows() {
            if (SolriNex.TextViews == null)
                return;
            if (_VSEditPane == HWND.Empty)
                return;
            CollectChildWindowsIfNecessary();
            if (ScrollBarsEmpty(_VerticalScrollbar, _HorizontalScrollbar))
                return;
            if (_TextEditPane == HWND.Empty)
                return;
            // The error stripe width is subtracted from the window width here and added back to
            // the text pane width below, so the stripe's space stays inside the text pane.
            Int32 vsEditPaneWidth = _VSEditPane.WindowRect.Width;
            Int32 vsEditPaneHeight = _VSEditPane.WindowRect.Height;
            Rect textEditPaneRect = _TextEditPane.WindowRect;
            Rect rsErrorStripeRect = Rect.Empty;
            if (_RsErrorStripe != HWND.Empty)
                rsErrorStripeRect = _RsErrorStripe.WindowRect;

            Int32 horizontalScrollBarHeight;
            Int32 verticalScrollBarWidth;

            Int32 splitterButtonHeight;

            if (_HorizontalScrollbar == HWND.Empty)
                horizontalScrollBarHeight = 0;
            else
                horizontalScrollBarHeight = _HorizontalScrollbar.WindowRect.Height;
            if (_VerticalScrollbar == HWND.Empty)
                verticalScrollBarWidth = 0;
            else
                verticalScrollBarWidth = _VerticalScrollbar.WindowRect.Width;

            splitterButtonHeight = _VsSplitterButtonHeight;
            if (textEditPaneRect.Top > _VerticalScrollbar.WindowRect.Top)
                splitterButtonHeight = _VerticalScrollbar.WindowRect.Top - textEditPaneRect.Top;

            // The splitter height is dropped to 0 when there is no vertical scroll bar or when the
            // view has a second view (GetOtherView returns a view).
            Boolean isTabbed = false;
            TextView textView = SolriNex.TextViews.FromHandle(_TextEditPane);
            if (textView != null && textView.GetOtherView() != null)
                isTabbed = true;

            // The default layout paints no splitter cover, so the cover rectangle is cleared.
            _SplitterRect = Rectangle.Empty;

            if (_VerticalScrollbar == HWND.Empty || isTabbed)
                splitterButtonHeight = 0;

            // Получили ширину
            Int32 windowWidth = vsEditPaneWidth - rsErrorStripeRect.Width;
            Int32 textEditPaneWidth = windowWidth - verticalScrollBarWidth;
            Int32 textEditPaneWidthWithoutGap = textEditPaneWidth;

            Int32 textEditPaneHeight = vsEditPaneHeight - horizontalScrollBarHeight;

            Int32 textEditPaneWidthGap = 0;
            Int32 rsErrorStripeWidth = 0;
            if (rsErrorStripeRect.Width > 0) {
                rsErrorStripeWidth = rsErrorStripeRect.Width;
            }

            Int32 verticalScrollBarY = splitterButtonHeight;

            Move(_TextEditPane, 0, 0, textEditPaneWidthWithoutGap + rsErrorStripeWidth, textEditPaneHeight);
            Move(_VerticalScrollbar, textEditPaneWidth + rsErrorStripeWidth, verticalScrollBarY, verticalScrollBarWidth, textEditPaneHeight - verticalScrollBarY);
            Move(_HorizontalScrollbar, 0, textEditPaneHeight, textEditPaneWidthWithoutGap + rsErrorStripeWidth + textEditPaneWidthGap, horizontalScrollBarHeight);
        }

        /// <summary>
        /// Lays out the bars and children. A 3-pixel view bar goes at the left, a document bar as
        /// wide as the scroll bar goes right of the vertical scroll bar, an optional 10-pixel
        /// solution bar goes at the bottom, and the summary light goes in a corner. It returns
        /// false only when an early check fails: the pane is gone, the scroll bars are collapsed or
        /// there is no text pane. Exceptions are swallowed and still return true, and WndProc then
        /// skips the rest of its processing.
        /// </summary>
        private bool SizeChildWindows() {
            try {
                if (SolriNex.TextViews == null)
                    return false;
                if (_VSEditPane == HWND.Empty)
                    return false;
                CollectChildWindowsIfNecessary();
                if (ScrollBarsEmpty(_VerticalScrollbar, _HorizontalScrollbar))
                    return false;
                if (_TextEditPane == HWND.Empty)
                    return false;

                // Records the splitter button height while the scroll bar still starts lower than
                // the text pane. After this layout moves the bar to the splitter Y, the
                // measurement no longer works, so the stored value is reused.
                if (_VerticalScrollbar != HWND.Empty) {
                    if (_TextEditPane != HWND.Empty) {
                        if (_VerticalScrollbar.WindowRect.Top > _TextEditPane.WindowRect.Top)
                            _VsSplitterButtonHeight = _VerticalScrollbar.WindowRect.Top - _TextEditPane.WindowRect.Top;
                    }
                }

                int projectBarHeight = _ShowProjectBar ? 10 : 0;

                Int32 vsEditPaneWidth = _VSEditPane.WindowRect.Width;
                Int32 vsEditPaneHeight = _VSEditPane.WindowRect.Height;

                Rect textEditPaneRect = _TextEditPane.WindowRect;

                Rect rsErrorStripeRect = Rect.Empty;
                if (_RsErrorStripe != HWND.Empty)
                    rsErrorStripeRect = _RsErrorStripe.WindowRect;

                Int32 horizontalScrollBarHeight;
                Int32 verticalScrollBarWidth;

                if (_HorizontalScrollbar == HWND.Empty)
                    horizontalScrollBarHeight = 0;
                else
                    horizontalScrollBarHeight = _HorizontalScrollbar.WindowRect.Height;
                if (_VerticalScrollbar == HWND.Empty)
                    verticalScrollBarWidth = 0;
                else
                    verticalScrollBarWidth = _VerticalScrollbar.WindowRect.Width;

                // The document bar is as wide as the vertical scroll bar. When there is no
                // vertical bar it uses the horizontal bar's height, and when neither bar exists it
                // uses 17 pixels.
                Int32 resizableRectWidth = verticalScrollBarWidth;
                if (resizableRectWidth == 0) {
                    resizableRectWidth = horizontalScrollBarHeight;
                    if (resizableRectWidth == 0)
                        resizableRectWidth = 17;
                }

                Int32 gapsSize = 3;

                // Получили ширину
                Int32 windowWidth = vsEditPaneWidth - rsErrorStripeRect.Width;
                // Worked example for an 800x600 pane, no error stripe, 17-pixel scroll bars and
                // the project bar shown: textEditPaneWidth = 800-17-17 = 766,
                // textEditPaneWidthWithoutGap = 763, and textEditPaneHeight = 600-17-10 = 573.
                Int32 textEditPaneWidth = windowWidth - verticalScrollBarWidth - resizableRectWidth;
                Int32 textEditPaneWidthWithoutGap = textEditPaneWidth - gapsSize;

                Int32 textEditPaneHeight = vsEditPaneHeight - horizontalScrollBarHeight - projectBarHeight;

                Boolean isTabbed = false;
                TextView textView = SolriNex.TextViews.FromHandle(_TextEditPane);
                if (textView != null && textView.GetOtherView() != null)
                    isTabbed = true;


                Int32 splitterButtonHeight = _VsSplitterButtonHeight;
                if (textEditPaneRect.Top > _VerticalScrollbar.WindowRect.Top)
                    splitterButtonHeight = _VerticalScrollbar.WindowRect.Top - textEditPaneRect.Top;

                if (_VerticalScrollbar == HWND.Empty || isTabbed)
                    splitterButtonHeight = 0;
                // The view bar fills the 3-pixel gap at the left of the text pane over its full
                // height: (0,0,3,573) in the example.
                _ViewIssuesRect = new Rectangle(0, 0, gapsSize, textEditPaneHeight);
                _ViewIssuesDoubleBuffer.Relocate(_ViewIssuesRect);

                if (_ShowProjectBar) {
                    // The solution bar sits below the horizontal scroll bar across the whole width
                    // minus the error stripe: (0,590,800,10) in the example.
                    _SolutionIssuesRect = new Rectangle(0, textEditPaneHeight + horizontalScrollBarHeight, windowWidth, projectBarHeight);
                    _SolutionIssuesBuffer.Relocate(_SolutionIssuesRect);
                    _SolutionIssuesDoubleBuffer.Relocate(_SolutionIssuesRect);
                }

                Int32 bottomRightRectWidth = resizableRectWidth + verticalScrollBarWidth;
                Int32 oldDocumentIssuesHeight = _DocumentIssuesRect.Height;

                Int32 documentIssuesY = splitterButtonHeight;
                // The document bar starts right after the vertical scroll bar: x = 766+17 = 783 in
                // the example.
                Int32 documentIssuesX = textEditPaneWidth + verticalScrollBarWidth;
                Int32 summaryRectTop = 0;

                // высота правого нижнего окошка
                Int32 rightBottomRectHeight;

                // Chooses where the summary light goes. Any height reserved for it is taken from
                // the document bar through rightBottomRectHeight, and summaryRectTop adds it back
                // when the light sits in the horizontal scroll bar's row instead.
                if (_SummaryLightPosition == SummaryLightPosition.TopRight) {
                    rightBottomRectHeight = 0;
                    _DocumentSummaryLightRect = Rectangle.Empty;
                } else {
                    rightBottomRectHeight = horizontalScrollBarHeight;
                    if (rightBottomRectHeight == 0)
                        rightBottomRectHeight = resizableRectWidth;
                    Int32 summaryRectY = textEditPaneHeight;
                    if (_SummaryLightPosition == SummaryLightPosition.BottomRight) {
                        bottomRightRectWidth = verticalScrollBarWidth;
                        // With a horizontal bar the light sits in that bar's row, at
                        // (783,573,17,17) in the example, and the document bar keeps its full
                        // height. Without one, the light takes the last cell of the bar's own
                        // column.
                        if (horizontalScrollBarHeight > 0) {
                            summaryRectY = textEditPaneHeight;
                            summaryRectTop = rightBottomRectHeight;
                        } else
                            summaryRectY = textEditPaneHeight - rightBottomRectHeight;
                    } else {
                        // With the light above the document bar, it takes the top cell under the
                        // splitter and the bar starts one cell lower.
                        summaryRectY = splitterButtonHeight;
                        documentIssuesY += rightBottomRectHeight;
                    }
                    _DocumentSummaryLightRect = new Rectangle(documentIssuesX, summaryRectY, resizableRectWidth, rightBottomRectHeight);
                    _DocumentSummaryDoubleBuffer.Relocate(_DocumentSummaryLightRect);
                }

                // Example with BottomRight and no splitter: 573 - 0 - 17 + 17 = 573, so the
                // document bar is (783,0,17,573).
                Int32 documentIssuesHeight = textEditPaneHeight - splitterButtonHeight - rightBottomRectHeight + summaryRectTop;

                _DocumentIssuesRect = new Rectangle(documentIssuesX, documentIssuesY, resizableRectWidth, documentIssuesHeight);
                _DocumentIssuesBuffer.Relocate(_DocumentIssuesRect);
                _DocumentIssuesDoubleBuffer.Relocate(_DocumentIssuesRect);

                // The corner cell right of the horizontal scroll bar, under the vertical bar:
                // (766,573,17,17) in the example. It is filled with the indicator margin
                // background.
                _BottomRightRect = new Rectangle(textEditPaneWidth, textEditPaneHeight, bottomRightRectWidth, horizontalScrollBarHeight);
                // Swap example: the light moves to (766,573,17,17) between the scroll bars, and
                // the plain filled cell becomes (783,573,17,17) under the document bar.
                if (_PositionSummaryLightBetweenScrollBars && _SummaryLightPosition == SummaryLightPosition.BottomRight && verticalScrollBarWidth > 0 && horizontalScrollBarHeight > 0) {
                    Rectangle temp = _BottomRightRect;
                    _BottomRightRect = _DocumentSummaryLightRect;
                    _DocumentSummaryLightRect = temp;
                    _DocumentSummaryDoubleBuffer.Relocate(_DocumentSummaryLightRect);
                }

                Int32 textEditPaneWidthGap = 0;
                Int32 rsErrorStripeWidth = 0;
                Int32 splitterY = 0;
                // A splitter cover rectangle exists only when an error stripe is present. The
                // vertical scroll bar then starts below the splitter height instead of at 0.
                if (rsErrorStripeRect.Width > 0) {
                    rsErrorStripeWidth = rsErrorStripeRect.Width;
                    _SplitterRect = new Rectangle(textEditPaneWidth, 0, verticalScrollBarWidth, splitterButtonHeight);
                    splitterY = splitterButtonHeight;
                }

                // Убираем крайнюю в левую сторону часть
                Move(_TextEditPane, gapsSize, 0, textEditPaneWidthWithoutGap + rsErrorStripeWidth + textEditPaneWidthGap, textEditPaneHeight);
                Move(_VerticalScrollbar, textEditPaneWidth + rsErrorStripeWidth, splitterY, verticalScrollBarWidth, textEditPaneHeight - splitterY);
                // The horizontal scroll bar spans the view bar gap as well, 766 pixels wide in the
                // example, so it ends where the vertical scroll bar begins.
                Move(_HorizontalScrollbar, 0, textEditPaneHeight, textEditPaneWidthWithoutGap + rsErrorStripeWidth + textEditPaneWidthGap + gapsSize, horizontalScrollBarHeight);

                // Only a change in the document bar's height forces an erase and repaint of that
                // area. Otherwise the normal paint after the resize covers the change.
                if (oldDocumentIssuesHeight != _DocumentIssuesRect.Height)
                    NativeMethods.InvalidateRect(_VSEditPane, new DevExpress.SolriNex.Win32.RECT(_DocumentIssuesRect), true);
            } catch {
            }
            return true;
        }

        /// <summary>
        /// Draws the bars onto the edit pane's own surface after the base paint. The child windows
        /// are collected first, because painting can arrive before any layout message. Exceptions
        /// are logged, not thrown.
        /// </summary>
        private void PaintWindows() {
            try {
                CollectChildWindowsIfNecessary();
                using (Graphics graphics = Graphics.FromHwnd(Handle)) {
                    if (graphics == null)
                        return;
                    TextView textView = SolriNex.TextViews.FromHandle(_TextEditPane);
                    if (textView != null)
                        PaintAdorners(graphics, textView);
                }
            } catch (System.Exception e) {
                General.Log.SendException(e);
            }
        }

        /// <summary>
        /// Paint order matters where areas overlap. The corner cell and splitter cover are filled
        /// before the summary light, so the light is drawn on top of them.
        /// </summary>
        private void PaintAdorners(Graphics graphics, TextView textView) {
            if (_ShowProjectBar)
                PaintSolutionIssues(graphics, textView);
            PaintViewIssues(graphics, textView);
            PaintDocumentIssues(graphics, textView);
            PaintBottomRightRect(graphics);
            PaintSplitterRect(graphics);
            PaintDocumentSummary(graphics, textView);
        }

        /// <summary>
        /// Two-stage painting: the solution bar content is drawn into _SolutionIssuesBuffer only
        /// when it is stale, then copied through the second buffer to the screen. If either buffer
        /// is not valid, for example before the first layout gives it a size, the bar is painted
        /// straight onto the pane.
        /// </summary>
        private void PaintSolutionIssues(Graphics graphics, TextView textView) {
            if (_SolutionIssuesDoubleBuffer.IsValid && _SolutionIssuesBuffer.IsValid) {
                if (!_SolutionIssuesBufferIsOk) {
                    SolutionPainter.PaintIssues(_SolutionIssuesBuffer.Graphics, textView, _SolutionIssuesBuffer.ClientRectangle);
                    _SolutionIssuesBufferIsOk = true;
                }
                _SolutionIssuesBuffer.Render(_SolutionIssuesDoubleBuffer);
                _SolutionIssuesDoubleBuffer.Render(graphics);
            } else
                SolutionPainter.PaintIssues(graphics, textView, _SolutionIssuesRect);
        }

        private void PaintViewIssues(Graphics graphics, TextView textView) {
            if (_ViewIssuesDoubleBuffer.IsValid) {
                ViewPainter.PaintIssues(_ViewIssuesDoubleBuffer.Graphics, textView, _ViewIssuesDoubleBuffer.ClientRectangle);
                _ViewIssuesDoubleBuffer.Render(graphics);
            } else
                ViewPainter.PaintIssues(graphics, textView, _ViewIssuesRect);
        }

        /// <summary>
        /// The issue gaps are cached in the first buffer. On every paint they are copied into the
        /// second buffer, the view outline is drawn over them, and the result is flushed. The
        /// outline can therefore follow scrolling without the gaps being repainted.
        /// </summary>
        private void PaintDocumentIssues(Graphics graphics, TextView textView) {
            if (_DocumentIssuesBuffer.IsValid && _DocumentIssuesDoubleBuffer.IsValid) {
                if (!_DocumentIssuesBufferIsOk) {
                    DocumentPainter.PaintIssuesInGapsWithoutViewOutline(_DocumentIssuesBuffer.Graphics, textView.TextDocument, textView, _DocumentIssuesDoubleBuffer.ClientRectangle);
                    _DocumentIssuesBufferIsOk = true;
                }
                _DocumentIssuesBuffer.Render(_DocumentIssuesDoubleBuffer);
                DocumentPainter.PaintViewOutline(_DocumentIssuesDoubleBuffer.Graphics, textView.TextDocument, textView, _DocumentIssuesDoubleBuffer.ClientRectangle);
                _DocumentIssuesDoubleBuffer.Render(graphics);
            } else
                DocumentPainter.PaintIssuesInGaps(graphics, textView.TextDocument, textView, _DocumentIssuesRect);
        }

        private void PaintDocumentSummary(Graphics graphics, TextView textView) {
            // A flag derived from the static position setting is passed to the painter.
            bool preferBottomRight = _SummaryLightPosition == SummaryLightPosition.BottomRight;
            if (_DocumentSummaryDoubleBuffer.IsValid) {
                DocumentSummaryPainter.Paint(_DocumentSummaryDoubleBuffer.Graphics, textView.TextDocument, _DocumentSummaryDoubleBuffer.ClientRectangle, preferBottomRight);
                _DocumentSummaryDoubleBuffer.Render(graphics);
            } else {
                DocumentSummaryPainter.Paint(graphics, textView.TextDocument, _DocumentSummaryLightRect, preferBottomRight);
            }
        }

        private void PaintBottomRightRect(Graphics graphics) {
            using (Brush brush = new SolidBrush(SolriNex.VSSettings.IndicatorMargin.BackgroundColor))
                graphics.FillRectangle(brush, _BottomRightRect);
        }

        private void PaintSplitterRect(Graphics graphics) {
            if (!_SplitterRect.IsEmpty)
                using (Brush brush = new SolidBrush(SolriNex.VSSettings.IndicatorMargin.BackgroundColor))
                    graphics.FillRectangle(brush, _SplitterRect);
        }

        /// <summary>
        /// Converts pane coordinates to coordinates relative to targetRect's top-left corner. For
        /// example, (790,100) relative to a rectangle at (783,0) is (7,100).
        /// </summary>
        private static Point GetClientCoordinates(Rectangle targetRect, Point worldCoordinates) {
            return new Point(worldCoordinates.X - targetRect.X, worldCoordinates.Y - targetRect.Y);
        }

        /// <summary>
        /// Reports OutsideTextView while the mouse has left the window, so a stale message cannot
        /// place the cursor in a region.
        /// </summary>
        private MousePosition GetMousePosition(Message m) {
            if (_MouseIsOutsideWindow)
                return MousePosition.OutsideTextView;
            Point mousePos = GetWorldCoordinates(m);
            return GetMousePosition(mousePos);
        }

        /// <summary>
        /// Unpacks a mouse message's lParam: X is the low word and Y is the high word. For example,
        /// 0x00140032 gives X 50 and Y 20.
        /// </summary>
        private static Point GetWorldCoordinates(Message m) {
            Point point = new Point(0, 0);
            IntPtr LParam = m.LParam;
            point.X = LParam.ToInt32() & 0xffff;
            point.Y = (int)(((long)(m.LParam.ToInt32() & 0xffff0000L)) >> 16);
            return point;
        }

        /// <summary>
        /// Maps a pane point over the document bar to a line number through a gap painter built on
        /// the document bar rectangle. It returns false when there is no text view or the line is
        /// not positive.
        /// </summary>
        private bool GetLineNumber(Point worldMousePos, out int lineNumber) {
            lineNumber = 0;
            TextView textView = SolriNex.TextViews.FromHandle(_TextEditPane);
            if (textView == null)
                return false;
            IssueGapPainter issueGapPainter = new IssueGapPainter(null, textView, _DocumentIssuesRect);
            lineNumber = issueGapPainter.GetLineNumber(worldMousePos);
            return lineNumber > 0;
        }

        /// <summary>
        /// The same mapping as GetLineNumber but for gap indexes, where 0 is valid and a negative
        /// value means no gap.
        /// </summary>
        private bool GetGapNumber(Point worldMousePos, out int gapNumber) {
            gapNumber = -1;
            TextView textView = SolriNex.TextViews.FromHandle(_TextEditPane);
            if (textView == null)
                return false;
            IssueGapPainter issueGapPainter = new IssueGapPainter(null, textView, _DocumentIssuesRect);
            gapNumber = issueGapPainter.GetGapNumber(worldMousePos);
            return gapNumber >= 0;
        }

        /// <summary>
        /// Finds the view issue under a point by comparing the point's Y with the on-screen Y of
        /// each issue's start and end. The first issue in enumeration order wins. Issues whose
        /// start or end has no visible point are skipped. For example, start Y 40, end Y 40 and a
        /// line height of 16 match Y values 41 through 55. Because the view bar's origin is (0,0),
        /// the conversion leaves the point unchanged.
        /// </summary>
        private CodeIssue GetCodeIssue(TextView textView, Point mousePos) {
            Point clientMousePos = GetClientCoordinates(_ViewIssuesRect, mousePos);
            System.Collections.Generic.IEnumerable<CodeIssue> issuesEnumerator = SolriNex.Issues.GetIssuesInView(textView);
            CodeIssue result = null;
            foreach (CodeIssue codeIssue in issuesEnumerator) {
                Point p1, p2;
                if (!textView.GetPoint(codeIssue.Range.Start, out p1))
                    continue;
                if (!textView.GetPoint(codeIssue.Range.End, out p2))
                    continue;

                if (clientMousePos.Y > p1.Y && clientMousePos.Y < p2.Y + textView.LineHeight) {
                    result = codeIssue;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Convenience overload for callers that need only the issues, not the view or document.
        /// </summary>
        private IEnumerable<CodeIssue> GetIssuesInActiveDocument() {
            TextView textView;
            TextDocument textDocument;
            return GetIssuesInActiveDocument(out textView, out textDocument);
        }

        /// <summary>
        /// Returns null, not an empty sequence, when the pane has no text view or the view has no
        /// document. Callers test for null.
        /// </summary>
        private IEnumerable<CodeIssue> GetIssuesInActiveDocument(out TextView view, out TextDocument document) {
            document = null;
            view = SolriNex.TextViews.FromHandle(_TextEditPane);
            if (view == null)
                return null;

            document = view.TextDocument;
            

            if (document == null)
                return null;
            return SolriNex.Issues.GetIssuesInDocument(document);
        }

        private CodeIssue GetNearestIssue(CodeIssue[] issues, int line) {
            if (issues == null || issues.Length == 0)
                return null;

            CodeIssue result = null;
            int minDelta = -1;
            int count = issues.Length;

            for (int i = 0; i < count; i++) {
                CodeIssue issue = issues[i];

                int delta = Math.Abs(line - issue.Range.Start.Line);
                if (result == null || delta < minDelta) {
                    result = issue;
                    minDelta = delta;
                }
            }

            return result;
        }

        /// <summary>
        /// An empty point, (0,0), is treated as no point and returns null. Otherwise it asks a gap
        /// painter for the document's issues that fall under the point on the document bar.
        /// </summary>
        private CodeIssue[] GetDocumentIssuesAtPoint(Point point) {
            if (point.IsEmpty)
                return null;
            TextView textView;
            TextDocument textDocument;
            IEnumerable<CodeIssue> issues = GetIssuesInActiveDocument(out textView, out textDocument);
            if (issues == null)
                return null;
            IssueGapPainter issueGapPainter = new IssueGapPainter(null, textView, _DocumentIssuesRect);
            return issueGapPainter.GetIssuesInPoint(issues, point);
        }

        /// <summary>
        /// With several issues under the point, it picks the one nearest to the line under the
        /// cursor. If that line cannot be found, it falls back to the first issue.
        /// </summary>
        private CodeIssue GetDocumentNearestIssueAtPoint(Point p) {
            CodeIssue[] issues = GetDocumentIssuesAtPoint(p);
            if (issues == null || issues.Length == 0)
                return null;
            if (issues.Length == 1)
                return issues[0];

            int lineNumber;
            if (!GetLineNumber(p, out lineNumber))
                return issues[0];

            return GetNearestIssue(issues, lineNumber);
        }

        /// <summary>
        /// Maps a region value to its layout rectangle. Regions without a bar, such as InTextView
        /// and OutsideTextView, give Rectangle.Empty.
        /// </summary>
        private Rectangle GetRectangle(MousePosition pos) {
            switch (pos) {
                case MousePosition.InViewIssuesRect:
                    return _ViewIssuesRect;
                case MousePosition.InSolutionIssuesRect:
                    return _SolutionIssuesRect;
                case MousePosition.InDocumentIssuesRect:
                    return _DocumentIssuesRect;
                case MousePosition.InDocumentSummaryRect:
                    return _DocumentSummaryLightRect;
            }
            return Rectangle.Empty;
        }

        /// <summary>
        /// Skips rectangles with no area, such as a bar that has not been laid out or is hidden.
        /// Otherwise it marks the rectangle dirty without erasing, so the next WM_PAINT redraws it.
        /// </summary>
        private void InvalidateRect(Rectangle rect) {
            if (rect.Width <= 0 || rect.Height <= 0)
                return;
            NativeMethods.InvalidateRect((HWND)Handle, (DevExpress.SolriNex.Win32.RECT)rect, false);
        }

        private void StartEnterAnimation(AnimationTarget animationTarget) {
            MouseEnterAnimation.Enabled = true;
        }

        private void StartLeaveAnimation(AnimationTarget animationTarget) {
        }

        /// <summary>
        /// Hints are owned one at a time: the current one is closed and forgotten before a new one
        /// may be created.
        /// </summary>
        private void CloseCodeIssueHint() {
            if (_CodeIssueHint == null)
                return;
            _CodeIssueHint.Close();
            _CodeIssueHint = null;
        }

        private void CloseZoomWindow(bool closeIfActive) {
            FileZoomWindow.HideWindow(closeIfActive);
        }

        private void CloseIssuesZoomWindow(CloseHintMode closeMode) {
            DocumentBarZoomWindow.HideWindow(closeMode);
            CodeIssuesZoomWindow.HideWindow(closeMode);
        }

        /// <summary>
        /// Builds a screen point for a hint. X is the right edge of the vertical scroll bar's
        /// window rectangle, or of the text pane's when there is no scroll bar. Y is the mouse Y
        /// converted to screen coordinates. With Point.Empty, Y is the top of the pane's client
        /// area.
        /// </summary>
        private Point GetIssueHintPoint(Point mousePos) {

            if (_TextEditPane.IsEmpty)
                return Point.Empty;
            POINT topRight = _TextEditPane.WindowRect.BottomRight;
            if (_VerticalScrollbar != HWND.Empty)
                topRight = _VerticalScrollbar.WindowRect.BottomRight;
            TextView textView = SolriNex.TextViews.FromHandle(_TextEditPane);
            Point worldPos = (Point)NativeMethods.ClientToScreen(_VSEditPane, (POINT)mousePos);
            return new Point(topRight.X, worldPos.Y);
        }

        /// <summary>
        /// Opens a document bar zoom window for the issues under the cursor, unless they match what
        /// the window already shows. An existing window is force-closed first. The first window
        /// after entering the bar fades in, and later ones do not, because _CursorInsideDocumentBar
        /// is set here.
        /// </summary>
        private void InitInssuesZoomWindow(CodeIssue[] issues, Point mousePos) {
            if (!IssuesSetWasChanged(issues, DocumentBarZoomWindow.Issues))
                return;
            CloseIssuesZoomWindow(CloseHintMode.ForceClosing);
            if (issues == null || issues.Length == 0)
                return;
            if (_TextEditPane == HWND.Empty)
                return;
            TextView textView = SolriNex.TextViews.FromHandle(_TextEditPane);
            CodeIssue issue = issues[0];
            if (textView == null || issue == null)
                return;
            Point p = GetIssueHintPoint(mousePos);
            ShowDocumentBarZoomWindow(p, issues, !_CursorInsideDocumentBar);
            _CursorInsideDocumentBar = true;
        }

        /// <summary>
        /// When the IDE is not active, any file zoom window is closed, including an active one.
        /// When one is already active, it is left as it is. Otherwise a delayed show is scheduled.
        /// </summary>
        private void InitZoomWindow(SourceFile activeFile) {
            if (!SolriNex.IDE.IsActive) {
                CloseZoomWindow(true);
                return;
            }
            if (FileZoomWindow.IsActive)
                return;
            ShowSolutionFileZoomWindow(activeFile);
        }

        /// <summary>
        /// Replaces the current hint with one matching the region the mouse is in and the type of
        /// target. A null target or an inactive IDE leaves no hint. Source files use the static
        /// FileHint and repaint the solution bar so its highlight updates. Every other case stores
        /// a hint object that is shown at the end.
        /// </summary>
        private void InitCodeIssueHint(object target) {
            CloseCodeIssueHint();
            if (target == null)
                return;
            if (!SolriNex.IDE.IsActive)
                return;
            TextView textView = SolriNex.TextViews.FromHandle(_TextEditPane);
            switch (_LastMousePosition) {
                case MousePosition.InViewIssuesRect:
                    _CodeIssueHint = new ViewIssueHint(textView, target as BaseCodeIssue);
                    break;
                case MousePosition.InDocumentIssuesRect:
                    Point hintPoint = GetIssueHintPoint(Point.Empty);
                    _CodeIssueHint = new DocumentIssueHint(hintPoint, target as BaseCodeIssue);
                    break;
                case MousePosition.InDocumentSummaryRect:
                    _CodeIssueHint = new SummaryHint(target as TextDocument);
                    break;
                case MousePosition.InSolutionIssuesRect:
                    if (target is DevExpress.SolriNex.StructuralParser.SourceFile) {
                        // While a file zoom window is open, the hint is placed at the cursor's X
                        // and the zoom window's Y. Otherwise an empty point is passed.
                        Point point = FileZoomWindow.IsActive ? new Point(Cursor.Position.X, FileZoomWindow.Position.Y) : Point.Empty;
                        FileHint.ShowHint((DevExpress.SolriNex.StructuralParser.SourceFile)target, point);
                        using (Graphics graphics = Graphics.FromHwnd(Handle))
                            PaintSolutionIssues(graphics, textView);
                    } else if (target is ProjectElement)
                        _CodeIssueHint = new ProjectHint((ProjectElement)target);
                    break;
            }
            if (_CodeIssueHint != null)
                _CodeIssueHint.ShowHint(textView);
        }

        /// <summary>
        /// Defers the zoom window. The request and the cursor position are stored, and the startup
        /// timer is restarted, so the window appears only if a later tick finds the cursor at rest.
        /// Each new request replaces any pending one.
        /// </summary>
        private void ShowDocumentBarZoomWindow(Point hintPoint, CodeIssue[] issues, bool doFadeIn) {
            if (DocumentBarStartupTimer.Enabled) {
                DocumentBarStartupTimer.Stop();
                DocumentBarStartupTimer.Enabled = false;
            }
            _MousePosition = Cursor.Position;
            _DocumentBarZoomWindowSettings = new DocumentBarZoomWindowSettings(hintPoint, issues, doFadeIn);
            DocumentBarStartupTimer.Enabled = true;
        }

        /// <summary>
        /// The solution bar counterpart of ShowDocumentBarZoomWindow, deferring the file zoom
        /// window for the given file.
        /// </summary>
        private void ShowSolutionFileZoomWindow(SourceFile activeFile) {
            if (SolutionBarStartupTimer.Enabled) {
                SolutionBarStartupTimer.Stop();
                SolutionBarStartupTimer.Enabled = false;
            }
            _MousePosition = Cursor.Position;
            _ActiveSolutionElementFile = activeFile;
            SolutionBarStartupTimer.Enabled = true;
        }

        /// <summary>
        /// The old gap number is passed to the handler before the new one is stored. Gap -1 means
        /// that no gap is remembered.
        /// </summary>
        void HandleDocumentGapNumberChange(int gapNumber, Point mousePos) {
            OnDocumentGapNumberChanged(_LastDocumentGapNumber, gapNumber, mousePos);
            _LastDocumentGapNumber = gapNumber;
        }

        /// <summary>
        /// Handles hover and button-down messages over the bars and returns true when the message
        /// should not reach the base procedure. The document bar is tested first, and when no issue
        /// lies under the point there the message is passed on. Hits on the view bar, solution bar
        /// or summary light are always consumed, even when nothing lies under the point. View and
        /// solution handlers receive coordinates relative to their bar.
        /// </summary>
        private bool HandledMouseEvent(ref Message m) {
            Point worldMousePos = GetWorldCoordinates(m);
            if (_DocumentIssuesRect.Contains(worldMousePos)) {
                CodeIssue issue = GetDocumentNearestIssueAtPoint(worldMousePos);
                if (issue != null) {
                    if (m.Msg == WindowsMessages.WM_LBUTTONDOWN)
                        OnDocumentIssuesClick(issue);
                    else if (m.Msg == WindowsMessages.WM_RBUTTONDOWN)
                        OnDocumentIssuesRightClick(issue);
                    else
                        OnDocumentIssuesHover(issue);
                    return true;
                }
            } else {
                if (_ViewIssuesRect.Contains(worldMousePos)) {
                    Point viewMousePos = GetClientCoordinates(_ViewIssuesRect, worldMousePos);
                    OnViewIssuesMouseAction(m.Msg, viewMousePos);
                    return true;
                }
                if (_SolutionIssuesRect.Contains(worldMousePos)) {
                    Point solutionMousePos = GetClientCoordinates(_SolutionIssuesRect, worldMousePos);
                    OnSolutionIssuesMouseAction(m.Msg, solutionMousePos);
                    return true;
                }
                if (_DocumentSummaryLightRect.Contains(worldMousePos)) {
                    OnDocumentSummaryMouseAction(m.Msg);
                    return true;
                }

            }
            return false;
        }

        /// <summary>
        /// The first move after the mouse enters re-arms TrackMouseEvent, so leave and hover
        /// messages arrive. Crossing into another region fires leave for the old one before enter
        /// for the new one. A move within the same region is forwarded as a move with pane
        /// coordinates. The message still goes on to the base procedure afterwards.
        /// </summary>
        private void HandleMouseMove(ref Message m) {
            if (_MouseIsOutsideWindow) {
                _MouseIsOutsideWindow = false;
                _TrackMouseEventRequestArgs.Window = (HWND)Handle;
                NativeMethods.TrackMouseEvent(ref _TrackMouseEventRequestArgs);
            }

            MousePosition newMousePosition = GetMousePosition(m);
            if (newMousePosition != _LastMousePosition) {
                MouseLeave(_LastMousePosition);
                _LastMousePosition = newMousePosition;
                MouseEnter(newMousePosition);
            } else {
                Point worldMousePos = GetWorldCoordinates(m);
                MouseMove(worldMousePos, newMousePosition);
            }
        }

        /// <summary>
        /// Each check matches at most one region, so exactly one enter handler runs, or none for
        /// InTextView and OutsideTextView.
        /// </summary>
        private void MouseEnter(MousePosition newMousePosition) {
            if (newMousePosition == MousePosition.InViewIssuesRect)
                OnViewIssuesMouseEnter();
            if (newMousePosition == MousePosition.InDocumentIssuesRect)
                OnDocumentIssuesMouseEnter();
            if (newMousePosition == MousePosition.InSolutionIssuesRect)
                OnSolutionIssuesMouseEnter();
            if (newMousePosition == MousePosition.InDocumentSummaryRect)
                OnDocumentSummaryMouseEnter();
        }

        private void MouseLeave(MousePosition lastMousePosition) {
            if (lastMousePosition == MousePosition.InViewIssuesRect)
                OnViewIssuesMouseLeave();
            if (lastMousePosition == MousePosition.InDocumentIssuesRect)
                OnDocumentIssuesMouseLeave();
            if (lastMousePosition == MousePosition.InSolutionIssuesRect)
                OnSolutionIssuesMouseLeave();
            if (lastMousePosition == MousePosition.InDocumentSummaryRect)
                OnDocumentSummaryMouseLeave();
        }

        private void MouseMove(Point worldPos, MousePosition pos) {
            if (pos == MousePosition.InViewIssuesRect)
                OnViewIssuesMouseMove(worldPos);
            if (pos == MousePosition.InDocumentIssuesRect)
                OnDocumentIssuesMouseMove(worldPos);
            if (pos == MousePosition.InSolutionIssuesRect)
                OnSolutionIssuesMouseMove(worldPos);
            if (pos == MousePosition.InDocumentSummaryRect)
                OnDocumentSummaryMouseMove(worldPos);
        }

        private void OnDocumentSummaryMouseAction(int msg) {
            if (msg == WindowsMessages.WM_LBUTTONDOWN)
                OnDocumentSummaryClick();
            else if (msg == WindowsMessages.WM_RBUTTONDOWN)
                OnDocumentSummaryRightClick();
            else
                OnDocumentSummaryHover();
        }

        /// <summary>
        /// Only ProjectElement and SourceFile elements are dispatched; any other element type is
        /// ignored. The hover and right-click dispatchers below follow the same rule.
        /// </summary>
        private void OnSolutionElementActivate(LanguageElement element) {
            if (element is ProjectElement) {
                ProjectElement projectElement = (ProjectElement)element;
                OnProjectActivate(projectElement);
            } else if (element is SourceFile) {
                SourceFile sourceFile = (SourceFile)element;
                OnSourceFileActivate(sourceFile);
            }
        }

        private void OnSolutionElementHover(LanguageElement element) {
            if (element is ProjectElement) {
                ProjectElement projectElement = (ProjectElement)element;
                OnProjectHover(projectElement);
            } else if (element is SourceFile) {
                SourceFile sourceFile = (SourceFile)element;
                OnSourceFileHover(sourceFile);
            }

        }

        private void OnSolutionElementRightClick(LanguageElement element) {
            if (element is ProjectElement) {
                ProjectElement projectElement = (ProjectElement)element;
                OnProjectRightClick(projectElement);
            } else if (element is SourceFile) {
                SourceFile sourceFile = (SourceFile)element;
                OnSourceFileRightClick(sourceFile);
            }
        }

        /// <summary>
        /// mousePos is already relative to the solution bar. Clicks or hovers where the painter
        /// reports no element are ignored.
        /// </summary>
        private void OnSolutionIssuesMouseAction(int msg, Point mousePos) {
            LanguageElement element = SolutionPainter.GetElement(mousePos.X, mousePos.Y);
            if (element == null)
                return;
            if (msg == WindowsMessages.WM_LBUTTONDOWN)
                OnSolutionElementActivate(element);
            else if (msg == WindowsMessages.WM_RBUTTONDOWN)
                OnSolutionElementRightClick(element);
            else
                OnSolutionElementHover(element);
        }

        /// <summary>
        /// The message is either hover, left button down or right button down. HandledMouseEvent
        /// filters the others, so the final else covers right button down.
        /// </summary>
        private void OnViewIssuesMouseAction(int msg, Point mousePos) {
            TextView textView = SolriNex.TextViews.FromHandle(_TextEditPane);
            BaseCodeIssue issue = GetCodeIssue(textView, mousePos);
            if (issue == null)
                return;

            if (msg == WindowsMessages.WM_MOUSEHOVER)
                OnIssueHover(issue);
            else if (msg == WindowsMessages.WM_LBUTTONDOWN)
                OnIssueClick(issue);
            else
                OnIssueRightClick(issue);
        }

        /// <summary>
        /// A change of hovered issue, including a change to none, replaces the hint through
        /// OnIssueChanged.
        /// </summary>
        private void OnViewIssuesMouseMove(Point mousePos) {
            TextView textView = SolriNex.TextViews.FromHandle(_TextEditPane);
            BaseCodeIssue issue = GetCodeIssue(textView, mousePos);
            if (_LastViewIssue != issue)
                HandleViewIssueChange(issue);
        }

        private void HandleViewIssueChange(BaseCodeIssue issue) {
            OnIssueChanged(_LastViewIssue, issue);
            _LastViewIssue = issue;
        }

        int _LastDocumentGapNumber = -1;

        /// <summary>
        /// Moves where no gap is found leave the remembered gap unchanged, so the zoom window stays
        /// as it was.
        /// </summary>
        private void OnDocumentIssuesMouseMove(Point mousePos) {
            int newGapNumber;
            if (!GetGapNumber(mousePos, out newGapNumber))
                return;

            if (_LastDocumentGapNumber != newGapNumber)
                HandleDocumentGapNumberChange(newGapNumber, mousePos);
        }

        /// <summary>
        /// Receives pane coordinates from MouseMove and converts them itself. Moving onto empty
        /// space keeps the last element; only leaving the bar clears it.
        /// </summary>
        private void OnSolutionIssuesMouseMove(Point mousePos) {
            Point p = GetClientCoordinates(_SolutionIssuesRect, mousePos);
            LanguageElement element = SolutionPainter.GetElement(p.X, p.Y);
            if (element == null)
                return;
            if (_LastSolutionElement != element) {
                HandleSolutionElementChange(element);
            }
        }

        private void HandleSolutionElementChange(LanguageElement element) {
            OnSolutionElementChanged(_LastSolutionElement, element);
            _LastSolutionElement = element;
        }

        private void OnDocumentSummaryMouseMove(Point mousePos) {
        }


        /// <summary>
        /// Issues shown for the current gap. A new set opens a zoom window only when it differs
        /// from this one.
        /// </summary>
        CodeIssue[] _LastIssuesAtLine;

        private void OnDocumentIssuesHover(CodeIssue issue) {
        }

        private void OnDocumentIssuesMouseEnter() {
        }

        /// <summary>
        /// Passing gap -1 with an empty point resets the remembered gap and issue set, so
        /// re-entering over the same gap opens the window again.
        /// </summary>
        private void OnDocumentIssuesMouseLeave() {
            _CursorInsideDocumentBar = false;
            CloseCodeIssueHint();
            CloseIssuesZoomWindow(CloseHintMode.UseTimer);
            FileHint.HideHint();
            HandleDocumentGapNumberChange(-1, Point.Empty);
        }

        /// <summary>
        /// Clicking clears ShouldRestoreViewPosition after the jump, so the view keeps the position
        /// it jumped to.
        /// </summary>
        private void OnDocumentIssuesClick(CodeIssue issue) {
            JumpTo(issue);
            DocumentBarZoomWindow.ShouldRestoreViewPosition = false;
        }

        private void OnDocumentIssuesRightClick(CodeIssue issue) {
        }

        /// <summary>
        /// An empty mouse point resets the remembered set without closing anything. A gap with no
        /// issues closes the zoom window after its timer and closes the hint. A new set of issues
        /// replaces the remembered one and opens a zoom window for it.
        /// </summary>
        private void OnDocumentGapNumberChanged(int oldGapNumber, int newGapNumber, Point mousePos) {
            if (mousePos.IsEmpty) {
                _LastIssuesAtLine = null;
                return;
            }
            CodeIssue[] issuesAtLine = GetDocumentIssuesAtPoint(mousePos);
            if (issuesAtLine == null || issuesAtLine.Length == 0) {
                _LastIssuesAtLine = null;
                CloseIssuesZoomWindow(CloseHintMode.UseTimer);
                CloseCodeIssueHint();
                return;
            }
            // ZoomWindow
            if (IssuesSetWasChanged(issuesAtLine, _LastIssuesAtLine)) {
                _LastIssuesAtLine = issuesAtLine;
                InitInssuesZoomWindow(issuesAtLine, mousePos);
            }
        }

        private void OnDocumentSummaryClick() {
        }

        private void OnDocumentSummaryHover() {
        }

        /// <summary>
        /// Entering the summary light shows a summary hint for the pane's document.
        /// </summary>
        private void OnDocumentSummaryMouseEnter() {
            TextView activeTextView = SolriNex.TextViews.FromHandle(_TextEditPane);
            if (activeTextView != null) {
                InitCodeIssueHint(activeTextView.TextDocument);
            }
        }

        private void OnDocumentSummaryMouseLeave() {
            CloseCodeIssueHint();
        }

        private void OnDocumentSummaryRightClick() {
        }

        private void OnIssueClick(BaseCodeIssue issue) {
        }

        private void OnIssueHover(BaseCodeIssue issue) {
        }

        private void OnIssueRightClick(BaseCodeIssue issue) {
        }

        /// <summary>
        /// Only the new issue matters: null just closes the hint.
        /// </summary>
        private void OnIssueChanged(BaseCodeIssue oldIssue, BaseCodeIssue newIssue) {
            InitCodeIssueHint(newIssue);
        }

        private void OnProjectActivate(ProjectElement projectElement) {
        }

        private void OnProjectHover(ProjectElement projectElement) {
        }

        private void OnProjectRightClick(ProjectElement projectElement) {
        }

        private void OnSolutionIssuesMouseEnter() {
            StartEnterAnimation(AnimationTarget.SolutionIssues);
        }

        /// <summary>
        /// Leaving cancels a pending file zoom request, clears the file highlight, closes a zoom
        /// window that is not active, closes the hints, hides the file hint unless a zoom window is
        /// active, and resets the hovered element.
        /// </summary>
        private void OnSolutionIssuesMouseLeave() {
            SolutionBarStartupTimer.Enabled = false;
            SolutionPainter.FileNameUnderMouse = null;
            CloseZoomWindow(false);
            CloseCodeIssueHint();
            if (!FileZoomWindow.IsActive)
                FileHint.HideHint();
            StartLeaveAnimation(AnimationTarget.SolutionIssues);
            HandleSolutionElementChange(null);
        }

        /// <summary>
        /// A source file highlights its name and project in the painter, repaints the bar and
        /// schedules a zoom window. A file hint is shown only while no zoom window is active. A
        /// project closes any zoom window and shows a project hint. A null element changes nothing
        /// here.
        /// </summary>
        private void OnSolutionElementChanged(LanguageElement oldElement, LanguageElement newElement) {
            if (newElement is DevExpress.SolriNex.StructuralParser.SourceFile) {
                InitSolutionPainter(newElement as SourceFile);
                RepaintSolutionIssuesRect();
                InitZoomWindow((SourceFile)newElement);
                if (!FileZoomWindow.IsActive)
                    InitCodeIssueHint((SourceFile)newElement);
            } else if (newElement is ProjectElement) {
                CloseZoomWindow(false);
                InitCodeIssueHint((ProjectElement)newElement);
            }
        }

        /// <summary>
        /// Clicking a file closes its zoom window, even an active one, before opening the file.
        /// </summary>
        private void OnSourceFileActivate(SourceFile sourceFile) {
            CloseZoomWindow(true);
            SolriNex.File.Activate(sourceFile.Name);
        }

        private void OnSourceFileHover(SourceFile sourceFile) {
        }

        private void OnSourceFileRightClick(SourceFile sourceFile) {
        }

        private void OnViewIssuesMouseEnter() {
            StartEnterAnimation(AnimationTarget.ViewIssues);
        }

        /// <summary>
        /// The remembered view issue is reset through HandleViewIssueChange so that re-entering
        /// over the same issue shows the hint again.
        /// </summary>
        private void OnViewIssuesMouseLeave() {
            StartLeaveAnimation(AnimationTarget.ViewIssues);
            HandleViewIssueChange(null);
            CloseCodeIssueHint();
        }

        /// <summary>
        /// Dispatches the subclassed pane's messages. Layout and size messages run the base
        /// procedure first, then re-lay out the children. Paint messages draw the bars over the
        /// base paint. Mouse messages go through region tracking. Any message not marked handled,
        /// and not returned from early, reaches the base procedure exactly once.
        /// </summary>
        protected override void WndProc(ref Message m) {
            bool handled = false;
            if (m.Msg == WM_EDITPANE_LAYOUTCHANGED) {
                _NeedToCollectChildWindows = true;
                base.WndProc(ref m);
                handled = true;
                // Base has already run here, so setting handled keeps it from running again when
                // the layout bails out early.
                if (SizeChildWindows())
                    return;
            } else if (m.Msg == WindowsMessages.WM_VSCROLL || m.Msg == WindowsMessages.WM_HSCROLL) {
                // Дожидаемся выполнениея старого поведения
            } else if (m.Msg == WindowsMessages.WM_SIZE) {
                // A resize changes the bars' sizes, so both cached bitmaps are marked stale before
                // the new layout.
                this.InvalidateDocumentIssuesBuffer();
                this.InvalidateSolutionIssuesBuffer();
                base.WndProc(ref m);
                handled = true;
                if (SizeChildWindows())
                    return;
            } else if (m.Msg == WindowsMessages.WM_PAINT) {
                // The base procedure paints first, so the bars are drawn on top of whatever it
                // painted.
                base.WndProc(ref m);
                PaintWindows();
                return;
            } else {
                // General managed
                if (m.Msg == WindowsMessages.WM_MOUSEMOVE) {
                    HandleMouseMove(ref m);
                }
                // Custom managed
                else if (m.Msg == WindowsMessages.WM_MOUSEHOVER || m.Msg == WindowsMessages.WM_LBUTTONDOWN || m.Msg == WindowsMessages.WM_RBUTTONDOWN) {
                    // Hits consumed by a bar do not reach the base procedure, so clicks on a bar
                    // never move the caret in the text pane.
                    if (HandledMouseEvent(ref m))
                        return;
                } else if (m.Msg == WindowsMessages.WM_MOUSELEAVE) {
                    // Resets tracking so the next move re-arms TrackMouseEvent, and fires the
                    // leave handler for the last region.
                    _MouseIsOutsideWindow = true;
                    MouseLeave(_LastMousePosition);
                    _LastMousePosition = MousePosition.OutsideTextView;
                } else if (m.Msg == WindowsMessages.WM_NCDESTROY) {
                    // Detaches on destruction and clears the pane handle. The layout methods check
                    // for an Empty pane and return early from then on.
                    ReleaseHandle();
                    _VSEditPane = HWND.Empty;
                } else if (m.Msg == WindowsMessages.WM_SETCURSOR) {
                    // Shows a hand cursor over the view bar, document bar and summary light. The
                    // method returns without calling the base procedure in every case.
                    if (_LastMousePosition == MousePosition.InViewIssuesRect || _LastMousePosition == MousePosition.InDocumentIssuesRect || _LastMousePosition == MousePosition.InDocumentSummaryRect) {
                        NativeMethods.SetCursor(Cursors.Hand.Handle);
                    }
                    return;
                }
            }
            if (!handled)
                base.WndProc(ref m);
        }

        /// <summary>
        /// These ask for a repaint of one bar's area. The buffer methods below only mark a cached
        /// bitmap as stale and rely on a later paint.
        /// </summary>
        internal void InvalidateViewIssues() {
            InvalidateRect(_ViewIssuesRect);
        }

        internal void InvalidateDocumentIssues() {
            InvalidateRect(_DocumentIssuesRect);
        }

        internal void InvalidateSolutionIssues() {
            InvalidateRect(_SolutionIssuesRect);
        }

        internal void InvalidateDocumentIssuesBuffer() {
            _DocumentIssuesBufferIsOk = false;
        }

        internal void InvalidateSolutionIssuesBuffer() {
            _SolutionIssuesBufferIsOk = false;
        }

        public void ResizeChildWindows() {
            SizeChildWindows();
        }

        /// <summary>
        /// Hit-tests the current screen cursor after converting it to the pane's client
        /// coordinates.
        /// </summary>
        public MousePosition GetMousePosition() {
            Point cursorPos = Cursor.Position;
            Point clientMousePos = (Point)NativeMethods.ScreenToClient(_VSEditPane, (POINT)cursorPos);
            return GetMousePosition(clientMousePos);
        }

        /// <summary>
        /// The document bar is tested first. Any point outside all four bars, including points
        /// beyond the pane, counts as InTextView.
        /// </summary>
        public MousePosition GetMousePosition(Point p) {
            if (_DocumentIssuesRect.Contains(p))
                return MousePosition.InDocumentIssuesRect;
            if (_ViewIssuesRect.Contains(p))
                return MousePosition.InViewIssuesRect;
            if (_SolutionIssuesRect.Contains(p))
                return MousePosition.InSolutionIssuesRect;
            if (_DocumentSummaryLightRect.Contains(p))
                return MousePosition.InDocumentSummaryRect;
            return MousePosition.InTextView;
        }

        /// <summary>
        /// Jumps to the start of the issue's range; a null issue is ignored.
        /// </summary>
        public void JumpTo(CodeIssue issue) {
            if (issue == null)
                return;
            SourcePoint pos = issue.Range.Start;
            JumpTo(pos);
        }

        /// <summary>
        /// Marks the solution bitmap as stale and repaints the bar at once, rather than waiting for
        /// WM_PAINT, so a highlight change shows immediately.
        /// </summary>
        public void RepaintSolutionIssuesRect() {
            this.InvalidateSolutionIssuesBuffer();
            using (Graphics graphics = Graphics.FromHwnd(Handle))
            if (graphics != null) {
                TextView textView = SolriNex.TextViews.FromHandle(_TextEditPane);
                if (textView != null)
                    PaintSolutionIssues(graphics, textView);
            }
        }

        /// <summary>
        /// Records the file's name, and its project's name when the file has a project, for the
        /// solution painter's highlight. A null file leaves the previous names.
        /// </summary>
        public void InitSolutionPainter(DevExpress.SolriNex.StructuralParser.SourceFile newElement) {
            if (newElement == null)
                return;
            SolutionPainter.FileNameUnderMouse = newElement.Name;
            if (newElement.Project != null)
                SolutionPainter.ProjectNameUnderMouse = newElement.Project.Name;
        }

        /// <summary>
        /// Set by Remove so that timer ticks still queued afterwards do nothing, and so the
        /// TextView property returns null.
        /// </summary>
        bool _Removed = false;

        /// <summary>
        /// Subclasses the pane: from here on its messages go through WndProc.
        /// </summary>
        public void Add() {
            AssignHandle((IntPtr)_VSEditPane);
        }

        /// <summary>
        /// Stops, unhooks, disposes and clears both startup timers, so nothing fires after
        /// detaching. It then detaches and restores the default child layout with
        /// ResetChildWindows.
        /// </summary>
        public void Remove() {
            _Removed = true;
            if (_DocumentBarStartupTimer != null) {
                _DocumentBarStartupTimer.Stop();
                _DocumentBarStartupTimer.Tick -= new EventHandler(DocumentBarStartupTimer_Tick);
                _DocumentBarStartupTimer.Dispose();
                _DocumentBarStartupTimer = null;
            }
            if (_SolutionBarStartupTimer != null) {
                _SolutionBarStartupTimer.Stop();
                _SolutionBarStartupTimer.Tick -= new EventHandler(SolutionBarStartupTimer_Tick);
                _SolutionBarStartupTimer.Dispose();
                _SolutionBarStartupTimer = null;
            }
            ReleaseHandle();
            ResetChildWindows();
        }

        internal bool ShowProjectBar {
            get { return _ShowProjectBar; }
            set { _ShowProjectBar = value; }
        }

        bool _ShowProjectBar;

        /// <summary>
        /// The timers are created on first access, so they exist only once something uses them.
        /// </summary>
        public Timer MouseEnterAnimation {
            get {
                if (_MouseEnterAnimation == null) {
                    _MouseEnterAnimation = new Timer();
                    _MouseEnterAnimation.Interval = 50;
                    _MouseEnterAnimation.Tick += new EventHandler(MouseEnterAnimation_Tick);
                }
                return _MouseEnterAnimation;
            }
        }

        public Timer MouseLeaveAnimation {
            get {
                if (_MouseLeaveAnimation == null) {
                    _MouseLeaveAnimation = new Timer();
                    _MouseLeaveAnimation.Interval = 50;
                    _MouseLeaveAnimation.Tick += new EventHandler(MouseLeaveAnimation_Tick);
                }
                return _MouseLeaveAnimation;
            }
        }

        /// <summary>
        /// Startup delay for the document bar zoom window. The 160 ms interval is also the sampling
        /// period for deciding that the cursor has come to rest.
        /// </summary>
        public Timer DocumentBarStartupTimer {
            get {
                if (_DocumentBarStartupTimer == null) {
                    _DocumentBarStartupTimer = new Timer();
                    _DocumentBarStartupTimer.Enabled = false;
                    _DocumentBarStartupTimer.Interval = 160;
                    _DocumentBarStartupTimer.Tick += new EventHandler(DocumentBarStartupTimer_Tick);
                }
                return _DocumentBarStartupTimer;
            }
        }

        /// <summary>
        /// Startup delay for the file zoom window, sampled every 250 ms.
        /// </summary>
        public Timer SolutionBarStartupTimer {
            get {
                if (_SolutionBarStartupTimer == null) {
                    _SolutionBarStartupTimer = new Timer();
                    _SolutionBarStartupTimer.Enabled = false;
                    _SolutionBarStartupTimer.Interval = 250;
                    _SolutionBarStartupTimer.Tick += new EventHandler(SolutionBarStartupTimer_Tick);
                }
                return _SolutionBarStartupTimer;
            }
        }

        public int ScrollBarWidth {
            get {
                if (_VerticalScrollbar == HWND.Empty)
                    return 0;
                return _VerticalScrollbar.WindowRect.Width;
            }
        }

        /// <summary>
        /// The document bar rectangle converted to screen coordinates, or Empty when the pane has
        /// no text view.
        /// </summary>
        public Rectangle DocumentIssuesRect {
            get {
                TextView textView = SolriNex.TextViews.FromHandle(_TextEditPane);
                if (textView == null)
                    return Rectangle.Empty;
                return textView.ToScreenRect(_DocumentIssuesRect);
            }
        }

        public Rectangle SolutionIssuesRect {
            get {
                TextView textView = SolriNex.TextViews.FromHandle(_TextEditPane);
                if (textView == null)
                    return Rectangle.Empty;
                return textView.ToScreenRect(_SolutionIssuesRect);
            }
        }

        public TextView TextView {
            get {
                if (_Removed)
                    return null;
                else
                    return SolriNex.TextViews.FromHandle(_TextEditPane);
            }
        }

        private void MouseLeaveAnimation_Tick(object sender, EventArgs e) {
        }

        private void MouseEnterAnimation_Tick(object sender, EventArgs e) {
        }

        /// <summary>
        /// On each tick the request is copied, and the window is shown only if the cursor has not
        /// moved since the last sample and lies inside the document bar on screen. Otherwise the
        /// new cursor position becomes the sample. A missing request stops the timer. After more
        /// than 10 ticks without a show, for example 11 ticks, or about 1.8 seconds at 160 ms, the
        /// request is dropped.
        /// </summary>
        private void DocumentBarStartupTimer_Tick(object sender, EventArgs e) {
            if (_Removed)
                return;
            DocumentBarZoomWindowSettings startupSettings = null;
            if (_DocumentBarZoomWindowSettings == null) {
                DocumentBarStartupTimer.Enabled = false;
                return;
            } else {
                startupSettings = new DocumentBarZoomWindowSettings(_DocumentBarZoomWindowSettings.Location, _DocumentBarZoomWindowSettings.Issues, _DocumentBarZoomWindowSettings.DoFadeIn);
            }

            Rectangle textViewRectangle = TextView.ToScreenRect(_DocumentIssuesRect);
            _DocumentBarStartupTimerHoverTries++;
            // Two samples taken one interval apart must be equal, so the earliest show comes one
            // tick after the cursor stops.
            if (_MousePosition == Cursor.Position && textViewRectangle.Contains(_MousePosition)) {
                DocumentBarStartupTimer.Enabled = false;
                DocumentBarZoomWindow.ShowWindow(this, startupSettings.Location, startupSettings.Issues, startupSettings.DoFadeIn);
                _DocumentBarZoomWindowSettings = null;
                _DocumentBarStartupTimerHoverTries = 0;
            } else
                _MousePosition = Cursor.Position;
            if (_DocumentBarStartupTimerHoverTries > 10) {
                DocumentBarStartupTimer.Enabled = false;
                _DocumentBarZoomWindowSettings = null;
                _DocumentBarStartupTimerHoverTries = 0;
            }
        }

        /// <summary>
        /// Works like the document bar tick for the file zoom window. After more than 10 ticks, or
        /// about 2.75 seconds at 250 ms, the timer stops and the try counter is reset.
        /// </summary>
        private void SolutionBarStartupTimer_Tick(object sender, EventArgs e) {
            if (_Removed)
                return;
            _SolutionBarStartupTimerHoverTries++;
            Rectangle textViewRectangle = TextView.ToScreenRect(_SolutionIssuesRect);
            if (_MousePosition == Cursor.Position && textViewRectangle.Contains(_MousePosition)) {
                SolutionBarStartupTimer.Enabled = false;
                FileZoomWindow.ShowWindow(this, _ActiveSolutionElementFile, TextView);
                _ActiveSolutionElementFile = null;
                _SolutionBarStartupTimerHoverTries = 0;
            } else
                _MousePosition = Cursor.Position;
            if (_SolutionBarStartupTimerHoverTries > 10) {
                SolutionBarStartupTimer.Enabled = false;
                _SolutionBarStartupTimerHoverTries = 0;
            }
        }
    }
}
