/*
 * Plays a short sliding animation in the editor's text view and then carries out a reorder move
 * through the selector. Animate raises AnimationStarted so a handler can fill AnimationEventArgs
 * with the view and up to four descriptions: source, destination and their commas. If nothing
 * usable comes back, or no picture area can be found, the move runs at once. Otherwise the view is
 * scrolled and snapshots are taken. A ReplacementAnimation is then built from regions that slide
 * from each range to its target, and a Windows Forms timer steps and redraws it. When the step
 * count is reached the move is made and the area is invalidated. _AnimationEventArgs is set by
 * each Animate call and read by every later step.
 */
namespace Refactor_ReorderAttributes
{
    #region Using Directives

    using System;
    using System.Collections;
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    using DevExpress.SolriNex.Core;
    using DevExpress.SolriNex.PlugInCore;
    using DevExpress.SolriNex.StructuralParser;
    using DevExpress.SolriNex.Win32;
    using DevExpress.Refactor.Diagnostics;

    #endregion Using Directives

    public class AttributeReorderAnimation
    {
        /// <summary>
        /// Receives the final move and supplies the Sign whose arrow length and selected-frame flag
        /// are used while preparing the picture.
        /// </summary>
        private ReorderSelector _Selector;

        private ReplacementAnimation _Animation;

        /// <summary>
        /// Snapshot of the whole picture area, on which each moving range is then painted over with
        /// the background so only the regions appear to move.
        /// </summary>
        private Bitmap _AnimationBitmap;
        /// <summary>
        /// One bitmap per description, each null when its description is null.
        /// </summary>
        private Bitmap _SrcBitmap;
        private Bitmap _DestBitmap;
        private Bitmap _SrcCommaBitmap;
        private Bitmap _DestCommaBitmap;

        /// <summary>
        /// Number of animation steps. The tick handler finishes once the counter passes this value
        /// minus one, and the value also becomes the animation's MaxValue.
        /// </summary>
        private int _AnimationStepCount;
        private int _AnimationCnt;
        /// <summary>
        /// Height handed to the source and destination regions, while comma regions get 0. It
        /// starts at the editor font height.
        /// </summary>
        private int _AnimationHeight;

        private MoveDirection _Direction;
        private AnimationEventArgs _AnimationEventArgs;

        private System.Windows.Forms.Timer tmrAnimation;

        public AttributeReorderAnimation(ReorderSelector selector)
        {
            _Selector = selector;
            Initialize();
        }

        public void Initialize()
        {
            // 30 steps at a 10 ms interval request about 300 ms in total. The tick that finishes
            // the run is the 30th.
            _AnimationStepCount = 30;
            // Set to 0 again in InitializeReplacementAnimation before each run, so this starting
            // value matters only until the first Animate.
            _AnimationCnt = 1;
            _AnimationHeight = SolriNex.VSSettings.Font.Height;
            _Animation = new ReplacementAnimation();
            // The tick event will occur every 10ms.
            tmrAnimation = new System.Windows.Forms.Timer();
            tmrAnimation.Interval = 10;
            tmrAnimation.Tick += new EventHandler(tmrAnimation_Tick);
        }

        /// <summary>
        /// Adds the range start, range end and target of one description, plus a point just past
        /// where the moved text ends at the target, so the picture also covers the text at its new
        /// place. Example: target (5, 10) with text "a, b" gives (5, 15). The text is untabified
        /// with the document's tab size first, so its length counts columns rather than characters.
        /// </summary>
        void AddAnimationPointsToCollection(ArrayList collection, AnimationDescription description)
        {
            if (description == null)
                return;

            TextDocument doc = _AnimationEventArgs.TextView.TextDocument;
            if (doc == null)
                return;

            collection.Add(description.Range.Start);
            collection.Add(description.Range.End);
            collection.Add(description.Target);

            String untabified = SolriNex.StrUtil.UntabifyLine(description.Text, doc.TabSize);
            int targetCommaCount = 0;
            if (!SolriNex.StrUtil.IsNullOrEmpty(untabified))
                targetCommaCount = untabified.Length;

            SourcePoint commaTarget = new SourcePoint(description.Target.Line, description.Target.Offset + targetCommaCount + 1);
            // Only positive line and offset values are kept.
            if (commaTarget.Line > 0 && commaTarget.Offset > 0)
                collection.Add(commaTarget);
        }

        void AddAnimationPointsToCollection(ArrayList collection)
        {
            AddAnimationPointsToCollection(collection, _AnimationEventArgs.SrcDescription);
            AddAnimationPointsToCollection(collection, _AnimationEventArgs.DestDescription);
            AddAnimationPointsToCollection(collection, _AnimationEventArgs.SrcCommaDescription);
            AddAnimationPointsToCollection(collection, _AnimationEventArgs.DestCommaDescription);
        }

        SourceRange GetMaxRangeFromPoints_Old(ArrayList points)
        {
            int minLine = ((SourcePoint)points[0]).Line;
            int minOffset = ((SourcePoint)points[0]).Offset;
            int maxLine = ((SourcePoint)points[0]).Line;
            int maxOffset = ((SourcePoint)points[0]).Offset;

            for (int i = 0; i < points.Count; i++)
            {
                SourcePoint point = (SourcePoint)points[i];
                if (point.Line < minLine) minLine = point.Line;
                if (point.Offset < minOffset) minOffset = point.Offset;

                if (point.Line > maxLine) maxLine = point.Line;
                if (point.Offset > maxOffset) maxOffset = point.Offset;
            }

            return new SourceRange(new SourcePoint(minLine, minOffset), new SourcePoint(maxLine, maxOffset));
        }

        /// <summary>
        /// Builds a bounding box by minimising and maximising lines and offsets independently, so
        /// the corners need not be any of the input points. Example: (3,20) and (5,4) give
        /// (3,4)-(5,20). Null or no points give SourceRange.Empty, which callers treat as nothing
        /// to animate.
        /// </summary>
        SourceRange GetMaxRangeFromPoints(ArrayList points)
        {
            if (points == null || points.Count == 0)
                return SourceRange.Empty;

            int minLine = ((SourcePoint)points[0]).Line;
            int minOffset = ((SourcePoint)points[0]).Offset;
            int maxLine = minLine;
            int maxOffset = minOffset;

            for (int i = 0; i < points.Count; i++)
            {
                SourcePoint point = (SourcePoint)points[i];
                if (point.Line < minLine) minLine = point.Line;
                if (point.Offset < minOffset) minOffset = point.Offset;

                if (point.Line > maxLine) maxLine = point.Line;
                if (point.Offset > maxOffset) maxOffset = point.Offset;
            }

            return new SourceRange(minLine, minOffset, maxLine, maxOffset);
        }

        /// <summary>
        /// Range covering every point of all four descriptions, so it depends on
        /// _AnimationEventArgs having been filled by OnAnimationStarted.
        /// </summary>
        SourceRange GetPictureRange()
        {
            ArrayList allPoints = new ArrayList();
            AddAnimationPointsToCollection(allPoints);
            return GetMaxRangeFromPoints(allPoints);
        }

        /// <summary>
        /// Turns the picture range into pixels and widens it to leave room for the regions'
        /// vertical travel and the selector arrows. Example: with arrow length 6, AnimationHeight
        /// 16 and line height 16, the rectangle moves by (-7, -24) and grows by 16 in width and 48
        /// in height.
        /// </summary>
        Rectangle GetPictureBounds()
        {
            SourceRange pictureRange = GetPictureRange();
            if (pictureRange == SourceRange.Empty)
                return Rectangle.Empty;

            // Fix, because we are restricted to whole char rows
            Rectangle result = SolriNex.Graphics.GetRectangleFromMaxRange(_AnimationEventArgs.TextView, pictureRange);
            if (!result.IsEmpty)
            {
                // Fix, because we are restricted to whole char rows
                try
                {
                    result.Offset(-Selector.Sign.ArrowLength - 1, -_AnimationHeight - _AnimationEventArgs.TextView.LineHeight / 2);
                    result.Width += 4 + 2 * Selector.Sign.ArrowLength;
                    result.Height += 2 * _AnimationHeight + _AnimationEventArgs.TextView.LineHeight;
                }
                catch (Exception ex)
                {
                    Log.SendException("ParamReorder prepare animation", ex);
                }
            }
            return result;
        }

        /// <summary>
        /// Runs before the bounds are measured and the snapshot is taken, so both work on the
        /// scrolled view.
        /// </summary>
        void MakeOptimalVisibility()
        {
            SourceRange pictureRange = GetPictureRange();
            if (pictureRange != SourceRange.Empty)
            {
                TextView textView = _AnimationEventArgs.TextView;
                textView.EnsureSpanIsVisible(pictureRange);
            }
        }

        /// <summary>
        /// Paints a one-line source range with the editor background, after converting the range's
        /// view rectangle to picture-relative coordinates. A null graphics or view, an empty range
        /// or an empty rectangle does nothing. Exceptions are logged instead of thrown.
        /// </summary>
        void ClearSingleLineRangeFromBitmap(Graphics gr, TextView view, Rectangle pictureRect, SourceRange range)
        {
            if (gr == null || view == null || range == SourceRange.Empty || pictureRect == Rectangle.Empty)
                return;
            try
            {
                Color c = SolriNex.VSSettings.BackgroundColor;
                Brush brush = new SolidBrush(c);

                Rectangle rect = view.GetRectangleFromRange(range);
                rect = GraphicUtils.CorrectRectangle(rect, pictureRect.Left, pictureRect.Top);
                gr.FillRectangle(brush, rect);
            }
            catch (Exception ex)
            {
                Log.SendError(string.Format("ParamReorder animation : Exception occured while getting rectangle from range. SourceRange = {0}. Exception: {1}", range, ex.Message));
            }
        }

        /// <summary>
        /// Blanks a range on bm by splitting a multi-line range into per-line pieces: the first
        /// line runs from the start offset to past its end, middle lines are whole, and the last
        /// line runs from offset 1 to the end offset. Example: (4,10)-(6,3) clears
        /// (4,10)-(4,len+1), (5,1)-(5,len+1) and (6,1)-(6,3).
        /// </summary>
        void ClearSourceRangeFromBitmap(TextView view, Rectangle pictureRect, SourceRange sourceRange, Bitmap bm)
        {
            Graphics gr = Graphics.FromImage(bm);
            try
            {
                if (sourceRange.Start.Line == sourceRange.End.Line)
                    ClearSingleLineRangeFromBitmap(gr, view, pictureRect, sourceRange);
                else
                {
                    for (int line = sourceRange.Start.Line; line <= sourceRange.End.Line; line++)
                    {
                        SourcePoint startPoint;
                        SourcePoint endPoint;

                        if (line == sourceRange.Start.Line)
                        {
                            startPoint = new SourcePoint(line, sourceRange.Start.Offset);
                            endPoint = new SourcePoint(line, view.LengthOfLine(line) + 1);
                        }
                        else if (line == sourceRange.End.Line)
                        {
                            startPoint = new SourcePoint(line, 1);
                            endPoint = new SourcePoint(line, sourceRange.End.Offset);
                        }
                        else
                        {
                            startPoint = new SourcePoint(line, 1);
                            endPoint = new SourcePoint(line, view.LengthOfLine(line) + 1);
                        }
                        SourceRange newSourceRange = new SourceRange(startPoint, endPoint);
                        ClearSingleLineRangeFromBitmap(gr, view, pictureRect, newSourceRange);
                    }
                }
            }
            finally
            {
                if (gr != null)
                    gr.Dispose();
            }
        }

        /// <summary>
        /// Copies the bitmap onto a canvas 4 pixels larger on each side, optionally tints it with
        /// the selector fill colour and draws the selector sign around it. It then makes the
        /// background colour transparent, so only the text and frame show when the region is drawn
        /// over the picture.
        /// </summary>
        Bitmap TransformToSetectBitmap(Bitmap sourceBitmap, Boolean fillPicture)
        {
            Color fillColor = Color.FromArgb(ReorderSelector.Appearance.FillOpacity, ReorderSelector.Appearance.SelectorColor);
            Color backColor = SolriNex.VSSettings.BackgroundColor;
            Color highlightRectColor = ReorderSelector.Appearance.SelectorColor;

            Bitmap bm = new Bitmap(sourceBitmap.Width + 8, sourceBitmap.Height + 8);
            Rectangle highlightRect = new Rectangle(4, 4, sourceBitmap.Width, sourceBitmap.Height);

            using (Graphics gr = Graphics.FromImage(bm))
            {
                gr.Clear(backColor);

                gr.DrawImage(sourceBitmap, 4, 4);

                if (fillPicture)
                {
                    Brush brush = new SolidBrush(fillColor);
                    gr.FillRectangle(brush, highlightRect);
                }

                ReorderSelectorSign.Draw(gr, SelectorPosition.Right, SelectorArrowType.Default, false, false, true,
                                         highlightRect.Location, new Point(highlightRect.Left + highlightRect.Width, highlightRect.Top + highlightRect.Height));
            }
            bm.MakeTransparent(backColor);

            return bm;
        }

        /// <summary>
        /// Takes the snapshots with the selected frame switched off so the frame is not captured,
        /// and restores the frame in finally even if a capture fails. Each per-description bitmap
        /// is null when its description is null, and only the source bitmap gets the selector
        /// frame.
        /// </summary>
        void PrepareBitmaps(Rectangle pictureRect)
        {
            if (_AnimationEventArgs == null) return;

            Selector.Sign.DrawSelectedFrame = false;
            // Repaints first so the captured view image reflects the frame setting that was just
            // changed.
            _AnimationEventArgs.TextView.Repaint(pictureRect);
            try
            {
                TextView view = _AnimationEventArgs.TextView;
                _AnimationBitmap = view.GetImage(pictureRect);

                _SrcBitmap = _AnimationEventArgs.SrcDescription != null ? SolriNex.Graphics.MakeBitmapFromRange(view, _AnimationEventArgs.SrcDescription.Range) : null;
                _DestBitmap = _AnimationEventArgs.DestDescription != null ? SolriNex.Graphics.MakeBitmapFromRange(view, _AnimationEventArgs.DestDescription.Range) : null;
                _SrcCommaBitmap = _AnimationEventArgs.SrcCommaDescription != null ? SolriNex.Graphics.MakeBitmapFromRange(view, _AnimationEventArgs.SrcCommaDescription.Range) : null;
                _DestCommaBitmap = _AnimationEventArgs.DestCommaDescription != null ? SolriNex.Graphics.MakeBitmapFromRange(view, _AnimationEventArgs.DestCommaDescription.Range) : null;

                if (_SrcBitmap != null)
                    _SrcBitmap = TransformToSetectBitmap(_SrcBitmap, false);
            }
            finally
            {
                Selector.Sign.DrawSelectedFrame = true;
                _AnimationEventArgs.TextView.Repaint(pictureRect);
            }
        }

        /// <summary>
        /// Resets the animation and fills it with the four regions. PrepareBitmaps must have run
        /// first, because ToAnimationRegion blanks each range out of _AnimationBitmap. A region for
        /// a missing description is null and is added as such. Comma regions get height 0, while
        /// source and destination use AnimationHeight.
        /// </summary>
        void InitializeReplacementAnimation(Rectangle pictureRect)
        {
            _Animation.ClearRegions();
            _Animation.Step = 0;
            _AnimationCnt = 0;
            _Animation.Picture = _AnimationBitmap;
            _Animation.Bounds = pictureRect;

            AnimationRegion srcRegion = ToAnimationRegion(_AnimationEventArgs.SrcDescription, pictureRect, _AnimationBitmap, _SrcBitmap, AnimationHeight);
            AnimationRegion destRegion = ToAnimationRegion(_AnimationEventArgs.DestDescription, pictureRect,
                _AnimationBitmap, _DestBitmap, AnimationHeight);
            AnimationRegion srcCommaRegion = ToAnimationRegion(_AnimationEventArgs.SrcCommaDescription, pictureRect, _AnimationBitmap, _SrcCommaBitmap, 0);
            AnimationRegion destCommaRegion = ToAnimationRegion(_AnimationEventArgs.DestCommaDescription, pictureRect,
                _AnimationBitmap, _DestCommaBitmap, 0);

            _Animation.AddRegion(srcRegion);
            _Animation.AddRegion(destRegion);
            _Animation.AddRegion(srcCommaRegion);
            _Animation.AddRegion(destCommaRegion);

            _Animation.MaxValue = _AnimationStepCount;
        }

        /// <summary>
        /// Returns null when any input is missing. Otherwise it removes the range from the shared
        /// picture and builds a region that starts at the range's top-left and ends at the target's
        /// point. Both points are lowered by half a line and made relative to the picture.
        /// </summary>
        AnimationRegion ToAnimationRegion(AnimationDescription description, Rectangle animationPictureRect, Bitmap animationPicture, Bitmap regionPicture, int animationHeight)
        {
            if (description == null || animationPicture == null || regionPicture == null) return null;

            TextView view = _AnimationEventArgs.TextView;
            ClearSourceRangeFromBitmap(view, animationPictureRect, description.Range, animationPicture);

            Rectangle regionPictureRect = SolriNex.Graphics.GetRectangleFromMaxRange(view, description.Range);

            Point startPoint = regionPictureRect.Location;
            startPoint.Offset(0, view.LineHeight / 2);
            startPoint = GraphicUtils.CorrectPoint(startPoint, animationPictureRect.Left, animationPictureRect.Top);

            Point endPoint = view.GetPoint(description.Target);
            endPoint.Offset(0, view.LineHeight / 2);
            endPoint = GraphicUtils.CorrectPoint(endPoint, animationPictureRect.Left, animationPictureRect.Top);

            AnimationRegion result = new AnimationRegion(regionPicture, startPoint, endPoint, animationHeight);

            return result;
        }

        /// <summary>
        /// Handles one move. The move runs directly, without animation, when no handler supplied a
        /// view and a description or when the picture bounds are empty. Otherwise the move is
        /// deferred to the tick handler at the end of the animation.
        /// </summary>
        public void Animate(MoveDirection moveDirection)
        {
            _Direction = moveDirection;
            if (!OnAnimationStarted(moveDirection))
            {
                Selector.RefactorTargetMove(moveDirection);
                return;
            }

            MakeOptimalVisibility();
            Rectangle pictureRect = GetPictureBounds();

            if (pictureRect.IsEmpty)
            {
                Selector.RefactorTargetMove(moveDirection);
                return;
            }

            PrepareBitmaps(pictureRect);
            InitializeReplacementAnimation(pictureRect);

            // step 0 ...
            _Animation.Draw(_AnimationEventArgs.TextView);

            tmrAnimation.Start();
        }

        /// <summary>
        /// Stops a running animation without making the move, then invalidates the drawn area so
        /// the view repaints its real text.
        /// </summary>
        public void Stop()
        {
            if (tmrAnimation.Enabled)
                tmrAnimation.Stop();
            InvalidateAnimationBounds();
        }

        void InvalidateAnimationBounds()
        {
            Log.SendStackTrace("ParamReorderAnimation.InvalidateAnimationBounds()");
            if (_Animation.Bounds != Rectangle.Empty)
            {
                Log.SendRectangle("InvalidateAnimationBounds()/TextView.Invalidate({0})", _Animation.Bounds);
                _AnimationEventArgs.TextView.Invalidate(_Animation.Bounds);
            }
        }

        /// <summary>
        /// Each tick advances the counter. With 30 steps, ticks 1 to 29 step and redraw. Tick 30
        /// stops the timer, performs the move in the direction carried by the event arguments and
        /// invalidates the drawn area.
        /// </summary>
        void tmrAnimation_Tick(object sender, System.EventArgs e)
        {
            _AnimationCnt++;

            if (_AnimationCnt > _AnimationStepCount - 1) // step Cnt =0...Cnt-1 
            {
                if (tmrAnimation.Enabled) tmrAnimation.Stop();
                _AnimationCnt = 0;
                Selector.RefactorTargetMove(_AnimationEventArgs.MoveDirection);
                InvalidateAnimationBounds();
                return;
            }
            _Animation.StepIt();
            _Animation.Draw(_AnimationEventArgs.TextView);
        }

        /// <summary>
        /// True only while the timer runs, that is, between Animate starting it and either the
        /// final tick or Stop.
        /// </summary>
        public bool IsActive
        {
            get { return tmrAnimation.Enabled; }
        }

        public int AnimationHeight
        {
            get { return _AnimationHeight; }
            set
            {
                // Zero, negative and unchanged values are ignored. The value is read when regions
                // are built, so a change takes effect on the next Animate.
                if (_AnimationHeight == value || value <= 0) return;

                _AnimationHeight = value;
            }
        }

        public int AnimationStepCount
        {
            get { return _AnimationStepCount; }
            // No validation is done, so a value of 1 or less ends the run on the first tick.
            set { _AnimationStepCount = value; }
        }

        /// <summary>
        /// Direction given to the last Animate call. The tick handler itself reads the same value
        /// from the event arguments.
        /// </summary>
        public MoveDirection Direction
        {
            get
            {
                return _Direction;
            }
        }

        protected ReorderSelector Selector
        {
            get { return _Selector; }
        }

        #region AnimationStarted
        /// <summary>
        /// Backing delegate for AnimationStarted, whose add and remove accessors are synchronized
        /// on the instance.
        /// </summary>
        private AnimationEventHandler _AnimationStarted;

        public event AnimationEventHandler AnimationStarted
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _AnimationStarted += value; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _AnimationStarted -= value; }
        }
        /// <summary>
        /// Clears the previous arguments and returns false when no handler is attached. Otherwise
        /// handlers fill fresh arguments, and animation goes ahead only with a view and at least a
        /// source or destination description. Comma descriptions alone are not enough.
        /// </summary>
        protected bool OnAnimationStarted(MoveDirection moveDirection)
        {
            _AnimationEventArgs = null;

            if (_AnimationStarted == null) return false;

            _AnimationEventArgs = new AnimationEventArgs(moveDirection);
            _AnimationStarted(this, _AnimationEventArgs);

            return _AnimationEventArgs.TextView != null && (_AnimationEventArgs.SrcDescription != null || _AnimationEventArgs.DestDescription != null);
        }
        #endregion
    }

    /// <summary>
    /// One piece of text to animate: Range is where it is now, Target is where it lands, and the
    /// untabified length of Text sets how far the picture extends past Target.
    /// </summary>
    public class AnimationDescription
    {
        public SourceRange Range;
        public SourcePoint Target;
        public string Text;
        public AnimationDescription(SourceRange range, string text, SourcePoint target)
        {
            this.Range = range;
            this.Target = target;
            this.Text = text;
        }
    }

    /// <summary>
    /// Filled in by AnimationStarted handlers. Everything except the direction starts null, and a
    /// null description means that piece is not animated.
    /// </summary>
    public class AnimationEventArgs : EventArgs
    {
        private TextView _TextView;
        private MoveDirection _MoveDirection;
        private AnimationDescription _SrcDescription;
        private AnimationDescription _DestDescription;
        private AnimationDescription _SrcCommaDescription;
        private AnimationDescription _DestCommaDescription;

        public AnimationEventArgs(MoveDirection direction)
        {
            _MoveDirection = direction;
            _TextView = null;
            _SrcDescription = null;
            _DestDescription = null;
            _SrcCommaDescription = null;
            _DestCommaDescription = null;
        }

        public MoveDirection MoveDirection
        {
            get
            {
                return _MoveDirection;
            }
        }

        public TextView TextView
        {
            get
            {
                return _TextView;
            }
            set
            {
                if (_TextView == value) return;
                _TextView = value;
            }
        }

        public AnimationDescription SrcDescription
        {
            get
            {
                return _SrcDescription;
            }
            set
            {
                if (_SrcDescription == value) return;
                _SrcDescription = value;
            }
        }

        public AnimationDescription DestDescription
        {
            get
            {
                return _DestDescription;
            }
            set
            {
                if (_DestDescription == value) return;
                _DestDescription = value;
            }
        }

        public AnimationDescription SrcCommaDescription
        {
            get
            {
                return _SrcCommaDescription;
            }
            set
            {
                if (_SrcCommaDescription == value) return;
                _SrcCommaDescription = value;
            }
        }

        public AnimationDescription DestCommaDescription
        {
            get
            {
                return _DestCommaDescription;
            }
            set
            {
                if (_DestCommaDescription == value) return;
                _DestCommaDescription = value;
            }
        }
    }
}
