/*
 * Shows a hint and a code preview for the smart-tag menu entry the user selects, delayed by a
 * timer and kept clear of the menu. SetSelectedItem is the entry point: it hides what is shown and
 * arms the hint timer, whose tick runs DisplayHintAndPreview. That method shows the selected
 * item's preview, then positions the hint so it avoids the menu, any open submenu and the preview
 * rectangles. A second timer hides the preview later, and the hint closes on its own timer.
 * Subclasses supply the menu geometry, the preferred location and the transparency toggles. The
 * _PreparingPreview and _AbortPreview flags let a selection change that arrives while a preview is
 * being built cancel the rest of that display.
 */
using System;
using System.Collections.Generic;
using DevExpress.SolriNex.UserControls;
using DevExpress.SolriNex.Core;
using DevExpress.Refactor.Core;
using DevExpress.SolriNex.Win32;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.SolriNex.PlugInCore;

namespace JalmeVo
{
    public abstract class BaseHintManager
    {
        /// <summary>
        /// Both are Windows Forms timers, so their ticks run on the UI thread; each handler stops
        /// its own timer, so each start fires once.
        /// </summary>
        private Timer tmrHintInterval = new Timer();
        private Timer tmrPreview = new Timer();

        /// <summary>
        /// Delays in milliseconds before the hint timer fires: 1000 for a first display, 100 after
        /// a selection change.
        /// </summary>
        const int INT_FirstInterval = 1000;
        const int INT_ReshowInterval = 100;

        /// <summary>
        /// Lifetimes in milliseconds: the hint closes after 12 s and the preview is hidden after 35
        /// s.
        /// </summary>
        const int INT_RefactorHintDisplayTime = 12000;
        const int INT_RefactorPreviewDisplayTime = 35000;

        private int _Margin = 10;

        /// <summary>
        /// Delegate for Closing Hints in a CRL Thread save manner, using IS.BeginInvoke
        /// </summary>
        private delegate void CloseHintHandler();

        /// <summary>
        /// The current selection: a smart-tag item and, for a submenu entry, that entry. It is
        /// written by SetSelectedItem and cleared in DisplayHintAndPreview.
        /// </summary>
        private ISmartTagItem _SelectedItem;
        private MessageHint _Hint;
        private SubMenuItem _SelectedSubMenuItem;
        private BigHint _BigHint;
        private bool _ShowingPreview;

        /// <summary>
        /// True only while DisplayPreview runs inside DisplayHintAndPreview; HideHintAndPreview
        /// copies it into _AbortPreview so the running display can tell it was interrupted.
        /// </summary>
        private bool _PreparingPreview;
        private bool _AbortPreview;

        public BaseHintManager()
        {
            // The BigHint is never shown; DisplayHint uses it only to ask whether this kind of
            // hint is enabled.
            _BigHint = new BigHint();
            _BigHint.Feature = "Refactoring";
            _BigHint.Title = "Context menu hint";

            tmrHintInterval.Tick += new EventHandler(tmrHintIntervalTick);
            tmrPreview.Tick += new EventHandler(tmrPreviewTick);
        }

        /// <summary>
        /// When the code preview window overlaps the menu, the menu is made transparent and then
        /// opaque again.
        /// </summary>
        private void ReshowPopupMenu()
        {
            if (CodePreviewWindowManager.IntersectsWith(MenuRect))
            {
                MakeTransparent();
                MakeOpaque();
            }
        }

        /// <summary>
        /// Dropping the reference makes HintIsAlive false and lets the Hint getter create a fresh
        /// hint next time.
        /// </summary>
        void ehHintClosed(object sender, EventArgs e)
        {
            _Hint = null;
        }

        private void tmrHintIntervalTick(object sender, EventArgs e)
        {
            StopHintTimer();
            DisplayHintAndPreview();
        }

        private void tmrPreviewTick(object sender, EventArgs e)
        {
            StopPreviewTimer();
            HidePreview();
        }

        protected internal virtual void StartPreviewTimer()
        {
            StartPreviewTimer(INT_RefactorPreviewDisplayTime);
        }

        /// <summary>
        /// Stopping before setting the interval restarts the countdown from the full interval, even
        /// if the timer was already running.
        /// </summary>
        protected internal virtual void StartPreviewTimer(int interval)
        {
            tmrPreview.Stop();
            tmrPreview.Interval = interval;
            tmrPreview.Start();
        }

        protected internal virtual void StopPreviewTimer()
        {
            tmrPreview.Stop();
        }

        protected internal virtual void StartHintTimer(int interval)
        {
            tmrHintInterval.Stop();
            tmrHintInterval.Interval = interval;
            tmrHintInterval.Start();
        }

        protected internal virtual void StopHintTimer()
        {
            tmrHintInterval.Stop();
        }

        protected virtual MessageHint RequestNewHint()
        {
            return new MessageHint();
        }

        protected virtual void InitiateHintAndPreviewReshow()
        {
            InitiateHintAndPreview(INT_ReshowInterval);
        }

        protected virtual void InitiateFirstHintAndPreview()
        {
            InitiateHintAndPreview(INT_FirstInterval);
        }

        /// <summary>
        /// The order matters: HideHintAndPreview stops the hint timer, so calling it after
        /// StartHintTimer would cancel the display just scheduled.
        /// </summary>
        protected virtual void InitiateHintAndPreview(int interval)
        {
            HideHintAndPreview();
            StartHintTimer(interval);
        }

        /// <summary>
        /// Writes data into the Hint at the end.
        /// </summary>
        /// <param name="item"></param>
        protected virtual void PrepareHint(ISmartTagItem item, HintSurface legend)
        {
            // BestLayout runs in the finally even when reading the caption or text throws. The
            // legend replaces HintSurface only when it is non-null, so an earlier surface stays
            // otherwise.
            try
            {
                Hint.Title = item.HintCaption;
                Hint.Text = item.HintText;
                Hint.UserGuidePage = string.Empty;
                if (legend != null)
                    Hint.HintSurface = legend;
            }
            finally
            {
                Hint.BestLayout();
            }
        }

        /// <summary>
        /// Moves hint down if it covers the preview. Method assumes that hint included panes from all three refactoring menus
        /// </summary>
        /// <param name="previewRectangle"></param>
        /// <param name="location"></param>
        protected virtual void CorrectHintLocation(Rectangle[] previewRectangles, ref Point location)
        {
            // location is in screen coordinates, while the rectangles are client coordinates of
            // the active text view, so the hint's top-left corner is converted first. Only
            // rectangles that contain that corner count. For each one, the distances to its bottom
            // and right edges are measured, and the largest of each is kept. Example: corner (50,
            // 30) in rectangle (0, 0, 200, 40) gives 10 down and 150 across.
            if (previewRectangles == null || previewRectangles.Length == 0)
                return;

            int maxIntersectionY = 0;
            int maxIntersectionX = 0;
            TextView tv = SolriNex.TextViews.Active;
            if (tv == null)
                return;

            Point topLeft = NativeMethods.ScreenToClient(tv.Handle, location);
            bool intersectionFound = false;
            foreach (Rectangle previewRect in previewRectangles)
            {
                if (previewRect.Contains(topLeft))
                {
                    intersectionFound = true;
                    int yIntersection = previewRect.Bottom - topLeft.Y;
                    int xIntersection = previewRect.Right - topLeft.X;

                    if (yIntersection > maxIntersectionY)
                        maxIntersectionY = yIntersection;

                    if (xIntersection > maxIntersectionX)
                        maxIntersectionX = xIntersection;
                }
            }

            if (!intersectionFound)
                return;

            Screen screen = Screen.FromPoint(location);
            if (screen == null)
                return;

            int hintHeight = Hint.Height;
            int hintWidth = Hint.Width;

            // Moving down is chosen when it is the shorter shift and the hint still ends above the
            // working area's bottom; otherwise the hint shifts right by the horizontal overlap.
            if (maxIntersectionY < maxIntersectionX && maxIntersectionY != 0) // Prefferred moving preview down, fallback to Left
                if ((location.Y + hintHeight + maxIntersectionY) <= screen.WorkingArea.Bottom)
                {
                    location = new Point(location.X, location.Y + maxIntersectionY);
                    return;
                }

            int newHintX = location.X + maxIntersectionX;

            // will hint be in the rigth portion of the screen?
            int newHintRight = newHintX + hintWidth;
            // The right shift is clamped so the hint ends at the working area's right edge.
            if (newHintRight > screen.WorkingArea.Right)
                newHintX = screen.WorkingArea.Right - hintWidth;

            location = new Point(newHintX, location.Y);

        }

        /// <summary>
        /// Pulls the hint back inside the right and bottom edges of the working area of the screen
        /// under its top-left corner; the left and top edges are not checked. Example: right edge
        /// 1920, X 1800 and width 300 give X = 1620.
        /// </summary>
        private void CheckIfHintOnScreen(ref Point location)
        {
            int locationX = location.X;
            int locationY = location.Y;

            int height = Hint.Height;
            int width = Hint.Width;

            Screen scr = Screen.FromPoint(location);
            if (scr == null)
                return;

            if (locationX + width > scr.WorkingArea.Right)
                locationX = scr.WorkingArea.Right - width;

            if (locationY + height > scr.WorkingArea.Bottom)
                locationY = scr.WorkingArea.Bottom - height;

            location = new Point(locationX, locationY);
        }

        /// <summary>
        /// This is the main method, which displays everything refactoring related
        /// </summary>
        public void DisplayHintAndPreview()
        {
            // The selection is saved before the preview is built, so a change made during
            // DisplayPreview can be detected afterwards.
            Rectangle[] previewRectangles;
            HintSurface legend = null;
            ISmartTagItem previewItem = _SelectedItem;
            SubMenuItem previewSubMenuItem = _SelectedSubMenuItem;
            _AbortPreview = false;

            _PreparingPreview = true;
            try
            {
                DisplayPreview(out previewRectangles, out legend);
            }
            finally
            {
                _PreparingPreview = false;
            }

            // Set when HideHintAndPreview ran during DisplayPreview, which is what a
            // SetSelectedItem call made meanwhile does.
            if (_AbortPreview)
            {
                // A different selection has already rearmed the hint timer, so only the old item's
                // preview is removed. An unchanged pair means a clearing call arrived, which
                // SetSelectedItem deferred, so the selection is cleared here.
                if (_SelectedItem != previewItem || _SelectedSubMenuItem != previewSubMenuItem)
                {
                    StopPreviewTimer();
                    if (previewItem != null)
                        previewItem.HidePreview(MenuRect);
                    return;
                }
                HideHintAndPreview();
                _SelectedItem = null;
                _SelectedSubMenuItem = null;
                return;
            }

            DisplayHint(previewRectangles, legend);
            ReshowPopupMenu();
            _ShowingPreview = true;
        }

        public virtual void HideHintAndPreview()
        {
            // Records whether a preview is being prepared right now; DisplayHintAndPreview then
            // abandons its display.
            _AbortPreview = _PreparingPreview;
            try
            {
                HideHint();
                HidePreview();
            }
            finally
            {
                _ShowingPreview = false;
            }
        }

        public virtual void DisplayHint()
        {
            DisplayHint(null, null);
        }

        public virtual void DisplayHint(Rectangle[] previewRectangles, HintSurface legend)
        {
            // A submenu entry is shown with its provider's caption and text. Nothing is shown when
            // hints are disabled or when the caption or text is empty.
            ISmartTagItem item = SelectedItem;
            if (item is SubMenuItem)
            {
                item = ((SubMenuItem)item).Provider;
            }
            if (item == null)
                return;

            if (!SolriNex.BigHint.HintIsEnabled(_BigHint))
                return;

            string caption = item.HintCaption;

            if ((caption == null) || (caption.Length == 0))
                return;

            string text = item.HintText;
            if ((text == null) || (text.Length == 0))
                return;

            PrepareHint(item, legend);

            Point location = GetBestHintLocation();

            CheckIfHintOnScreen(ref location);

            Rectangle hintRect = new Rectangle(location, Hint.Size);
            // When no submenu is open, MenuRect stands in for it, because Rectangle.Union with an
            // empty rectangle at the origin would stretch the result to (0, 0).
            Rectangle totalActivePopupRect = Rectangle.Union(MenuRect, SubMenuRect.IsEmpty ? MenuRect : SubMenuRect);

            // An overlapping hint moves 5 pixels past the menus' right edge when it fits, else 5
            // pixels left of their left edge. Example: menus ending at X 500 with a hint width of
            // 300 and a working area right of 1920 give 805 < 1920, so X becomes 505.
            if (totalActivePopupRect.IntersectsWith(hintRect))
                if (ScreenHasEnoughSpaceToTheRight(totalActivePopupRect, hintRect))
                    location.X = totalActivePopupRect.Right + 5;
                else
                    location.X = totalActivePopupRect.Location.X - Hint.Size.Width - 5;

            CheckIfHintOnScreen(ref location);

            // The menu and submenu rectangles join the preview rectangles in text-view client
            // coordinates, so CorrectHintLocation keeps the hint off them too.
            List<Rectangle> combinedRects = new List<Rectangle>(previewRectangles ?? new Rectangle[0]);
            TextView activeView = SolriNex.TextViews.Active;
            if (activeView != null)
            {
                combinedRects.Add(new Rectangle(NativeMethods.ScreenToClient(activeView.Handle, MenuRect.Location), MenuRect.Size));
                combinedRects.Add(new Rectangle(NativeMethods.ScreenToClient(activeView.Handle, SubMenuRect.Location), SubMenuRect.Size));
            }

            Rectangle[] combinedRectArray = combinedRects.ToArray();

            CorrectHintLocation(combinedRectArray, ref location);

            Hint.ShowAt(location);
            Hint.Closed += ehHintClosed;
            Hint.CloseByTimer(INT_RefactorHintDisplayTime);
        }

        public virtual void HideHint()
        {
            StopHintTimer();

            // With a window handle, the close is posted through BeginInvoke and runs later on the
            // hint's thread; without one, the hint is closed directly.
            if (_Hint != null)
                if (_Hint.IsHandleCreated)
                    _Hint.BeginInvoke(new CloseHintHandler(CloseHint));
                else
                    _Hint.Close();
        }

        /// <summary>
        /// Uses the same 5-pixel gap as DisplayHint and requires the result to be strictly left of
        /// the right edge; it is false when no screen is found.
        /// </summary>
        bool ScreenHasEnoughSpaceToTheRight(Rectangle menuRect, Rectangle hintRect)
        {
            int hintWidth = hintRect.Width;
            Screen scr = Screen.FromPoint(menuRect.Location);
            if (scr == null)
                return false;

            return ((menuRect.Right + hintWidth + 5) < scr.WorkingArea.Right);
        }

        /// <summary>
        /// For BeginInvoke
        /// </summary>
        void CloseHint()
        {
            if (_Hint != null)
                _Hint.Close();
        }

        public virtual void DisplayPreview()
        {
            if (_SelectedItem == null)
                return;

            _SelectedItem.ShowPreview(MenuRect);
            StartPreviewTimer(INT_RefactorPreviewDisplayTime);
        }

        public virtual void DisplayPreview(out Rectangle[] previewRectangles, out HintSurface hintLegend)
        {
            previewRectangles = null;
            hintLegend = null;
            if (_SelectedItem == null)
                return;

            _SelectedItem.ShowPreview(MenuRect, out previewRectangles, out hintLegend);
            StartPreviewTimer(INT_RefactorPreviewDisplayTime);
        }

        public virtual void HidePreview()
        {
            StopPreviewTimer();
            if (_SelectedItem != null)
                _SelectedItem.HidePreview(MenuRect);
        }

        public void ClearSelectedItem()
        {
            SetSelectedItem(null);
        }

        public void SetSelectedItem(ISmartTagItem item)
        {
            SetSelectedItem(item, null);
        }

        /// <summary>
        /// Repeating the current pair does nothing, so the hint timer is not restarted. A null pair
        /// hides everything; any other pair hides and rearms the 100 ms hint timer.
        /// </summary>
        public void SetSelectedItem(ISmartTagItem item, SubMenuItem subMenuItem)
        {
            if (_SelectedItem == item && _SelectedSubMenuItem == subMenuItem)
                return;

            try
            {
                if (item == null && subMenuItem == null)
                    HideHintAndPreview();
                else
                    InitiateHintAndPreviewReshow();
            }
            finally
            {
                // While a preview is being prepared, a clearing call leaves the selection as it
                // is, so DisplayHintAndPreview sees an unchanged pair and clears it itself. A
                // non-null pair is stored even if hiding threw.
                if (!_PreparingPreview || item != null || subMenuItem != null)
                {
                    _SelectedItem = item;
                    _SelectedSubMenuItem = subMenuItem;
                }
            }
        }

        protected abstract Point GetBestHintLocation();

        protected abstract void MakeOpaque();
        protected abstract void MakeTransparent();

        protected internal abstract int SelectedIndex { get; }
        protected internal abstract int MenuItemHeight { get; }
        protected internal abstract int MenuItemWidth { get; }
        protected internal abstract Rectangle MenuRect { get; }
        protected internal abstract Rectangle SubMenuRect { get; }

        public int Margin
        {
            get { return _Margin; }
        }

        public ISmartTagItem SelectedItem
        {
            get { return _SelectedItem; }
        }

        public SubMenuItem SelectedSubMenuItem
        {
            get { return _SelectedSubMenuItem; }
        }

        /// <summary>
        /// Created on first access through RequestNewHint, so the placement code that reads
        /// Hint.Width and Hint.Height always gets an instance.
        /// </summary>
        public MessageHint Hint
        {
            get
            {
                if (_Hint == null)
                    _Hint = RequestNewHint();

                return _Hint;
            }
            set { _Hint = value; }
        }

        public bool HintIsAlive
        {
            get { return (_Hint != null); }
        }

        public bool ShowingPreview
        {
            get { return _ShowingPreview; }
        }
    }
}
