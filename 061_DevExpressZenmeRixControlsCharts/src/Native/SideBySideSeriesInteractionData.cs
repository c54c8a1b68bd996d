/*
 * Works out how the bars of several side-by-side series share each argument position.
 * CalculateInteraction records, for each exact InternalArgument value, the distinct views of the
 * series that have a point there, in order of first appearance, and it tracks the largest such
 * count. CreateSeriesPointInfo then looks up that argument's layout, so CalculateInteraction must
 * already have run for that argument; it packs the bar width and offsets ahead of the point's
 * values. The nested classes compute each view's offset from the centre of the group lazily and
 * cache it.
 */
using System.Collections.Generic;
using System;
using System.Linq;
namespace DevExpress.ZenmeRix.Controls.Charts.Native {
    public class SideBySideSeriesInteractionData : XYSeriesInteractionData {
        /// <summary>
        /// Settings taken here apply to every argument's layout; the offset sums also read
        /// BarDistance and BarWidth from each series' own view.
        /// </summary>
        public static SideBySideSeriesInteractionData CreateInstance(ISideBySideBarView view) {
            return new SideBySideSeriesInteractionData(view, view.BarDistance, view.BarDistanceFixed, view.EqualBarWidth);
        }

        private readonly double barDistance;
        private readonly int barDistanceFixed;
        private readonly bool equalBarWidth;

        private int maxSeriesCountByArgument = 0;
        /// <summary>
        /// Keys are raw InternalArgument doubles compared by exact equality, so arguments that
        /// differ only by rounding get separate layouts.
        /// </summary>
        private Dictionary<double, SideBySideBarsLayout> layoutDictionary = new Dictionary<double,SideBySideBarsLayout>( );

        private SideBySideSeriesInteractionData(IXYView view, double barDistance, int barDistanceFixed, bool equalBarWidth)
            : base(view) {
            this.barDistance = barDistance;
            this.barDistanceFixed = barDistanceFixed;
            this.equalBarWidth = equalBarWidth;
        }

        double BarDistance { get { return barDistance; } }
        int BarDistanceFixed { get { return barDistanceFixed; } }
        bool EqualBarWidth { get { return equalBarWidth; } }

        public override bool OneLevel { get { return true; } }

        public int MaxSeriesCountByArgument { get { return maxSeriesCountByArgument; } }

        protected override void CalculateInteraction(ISeries series) {
            foreach (ISeriesPoint point in series.ActualPoints) {
                double argument = point.InternalArgument;
                SideBySideBarsLayout layout;
                if (!layoutDictionary.TryGetValue(argument, out layout)) {
                    layout = new SideBySideBarsLayout(this);
                    layoutDictionary.Add(argument, layout);
                }
                // A view that is not an ISideBySideBarView arrives as null and is not added, but
                // the maximum count is still updated.
                layout.Update(series.View as ISideBySideBarView);
                maxSeriesCountByArgument = Math.Max(maxSeriesCountByArgument, layout.Count);
            }
        }
        protected override SeriesPointInfo CreateSeriesPointInfo(ISeries series, ISeriesPoint point) {
            ISideBySideBarView view = series.View as ISideBySideBarView;
            if (view == null)
                return base.CreateSeriesPointInfo(series, point);
            double argument = ArgumentsMap.Transformation.TransformForward(point.InternalArgument);
            double[] values = ValuesMap.Transformation.TransformForward(point.AnimatedValues);
            double displayOffset;
            int fixedOffset;
            // Throws KeyNotFoundException if CalculateInteraction never saw this argument.
            SideBySideBarsLayout layout = layoutDictionary[point.InternalArgument];
            layout.GetOffsets(view, out displayOffset, out fixedOffset);
            // The layout is [actual bar width, fixed offset, display offset, transformed
            // values...]; min/max use InternalValues, not the animated values.
            double[] pointValues = new double[values.Length + 3];
            pointValues[0] = layout.GetActualBarWidth(view.BarWidth);
            pointValues[1] = fixedOffset;
            pointValues[2] = displayOffset;
            values.CopyTo(pointValues, 3);
            return new SeriesPointInfo(point, argument, pointValues, new SeriesPointValues(argument), GetMinMaxValues(series, ValuesMap.Transformation.TransformForward(point.InternalValues)));
        }
        class SideBySideBarLayoutData {
            readonly ISideBySideBarView view;
            readonly SideBySideBarsLayout layout;

            bool calculated;
            double displayOffset;
            int fixedOffset;

            public ISideBySideBarView View { get { return view; } }

            public SideBySideBarLayoutData(ISideBySideBarView view, SideBySideBarsLayout layout) {
                this.view = view;
                this.layout = layout;
            }
            public void GetOffsets(out double displayOffset, out int fixedOffset) {
                // Offsets are computed on the first call and cached, so they reflect Count and
                // MaxSeriesCountByArgument as they stand at that moment.
                if (!calculated) {
                    int index = layout.GetLayoutDataIndex(view);
                    if (index >= 0)
                        CalculateOffsets(index);
                }
                displayOffset = this.displayOffset;
                fixedOffset = this.fixedOffset;
            }
            void CalculateOffsets(int index) {
                if (layout.Count % 2 == 0) {
                    CalculateOffsetsForEvenLength(index);
                }
                else
                    CalculateOffsetsForOddLength(index);
                calculated = true;
            }
            void CalculateOffsetsForEvenLength(int index) {
                int middle = layout.Count / 2;
                // Worked case: two views with BarWidth 0.6, distance 0 and unequal widths make
                // each bar 0.3 wide and value 0.15, so the offsets are -0.15 and 0.15.
                double value = (layout.GetActualBarWidth(view.BarWidth) + layout.BarDistance) / 2;
                if (index < middle) {
                    displayOffset = -value;
                    for (int i = index + 1; i < middle; i++)
                        displayOffset -= layout.GetActualBarWidth(layout[i].view.BarWidth) + view.BarDistance;
                }
                else {
                    displayOffset = value;
                    for (int i = middle; i < index; i++)
                        displayOffset += layout.GetActualBarWidth(layout[i].view.BarWidth) + view.BarDistance;
                }
                // Half steps around the centre, floored: with a layout BarDistanceFixed of 2,
                // index 0 gives floor(3 * -0.5) = -2 and index 1 gives floor(1.5) = 1.
                fixedOffset = (int)Math.Floor((layout.BarDistanceFixed + 1) * (index - middle + 0.5));
            }
            void CalculateOffsetsForOddLength(int index) {
                int middle = (int)Math.Floor(layout.Count / 2.0);
                // Distance from the middle bar's centre to the centre of a neighbouring bar; the
                // middle index keeps displayOffset 0. With three bars 0.3 wide and distance 0, the
                // offsets are -0.3, 0 and 0.3.
                double value = view.BarDistance + (layout.GetActualBarWidth(layout[middle].view.BarWidth) + layout.GetActualBarWidth(view.BarWidth)) / 2;
                if (index < middle) {
                    displayOffset = -value;
                    for (int i = index + 1; i < middle; i++)
                        displayOffset -= layout.GetActualBarWidth(layout[i].view.BarWidth) + view.BarDistance;
                }
                else if (index > middle) {
                    displayOffset = value;
                    for (int i = middle + 1; i < index; i++)
                        displayOffset += layout.GetActualBarWidth(layout[i].view.BarWidth) + view.BarDistance;
                }
                // Whole steps: with a layout BarDistanceFixed of 2, indexes 0, 1 and 2 give -3, 0
                // and 3.
                fixedOffset = (layout.BarDistanceFixed + 1) * (index - middle);
            }
        }
        class SideBySideBarsLayout : List<SideBySideBarLayoutData> {
            readonly SideBySideSeriesInteractionData interactionData;

            public double BarDistance { get { return interactionData.BarDistance; } }
            /// <summary>
            /// Adds 1 to the configured value; the offset formulas add 1 again.
            /// </summary>
            public int BarDistanceFixed { get { return interactionData.BarDistanceFixed + 1; } }

            public SideBySideBarsLayout(SideBySideSeriesInteractionData interactionData) {
                this.interactionData = interactionData;
            }

            public double GetActualBarWidth(double barWidth) {
                // With EqualBarWidth, every argument divides by the largest count at any argument,
                // so a lone bar gets BarWidth / 2 when a pair exists at another argument;
                // otherwise it divides by this argument's own count.
                return barWidth / (interactionData.EqualBarWidth ? interactionData.MaxSeriesCountByArgument : Count);
            }
            public int GetLayoutDataIndex(ISideBySideBarView view) {
                if (view != null) {
                    for (int i = 0; i < Count; i++) {
                        // Views are matched by reference, so each view instance occupies one slot.
                        if (ReferenceEquals(view, this[i].View))
                            return i;
                    }
                }
                return -1;
            }
            public void Update(ISideBySideBarView view) {
                if (view != null && GetLayoutDataIndex(view) == -1)
                    Add(new SideBySideBarLayoutData(view, this));
            }
            public void GetOffsets(ISideBySideBarView view, out double displayOffset, out int fixedOffset) {
                int index = GetLayoutDataIndex(view);
                // Views not in this layout get zero offsets.
                if (index == -1) {
                    displayOffset = 0.0;
                    fixedOffset = 0;
                    return;
                }
                this[index].GetOffsets(out displayOffset, out fixedOffset);
            }
        }
    }
}
