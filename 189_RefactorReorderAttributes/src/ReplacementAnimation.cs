/*
 * Plays several AnimationRegion movements together over one background picture. Regions are added
 * first; setting MaxValue or Step then passes the value on to every region. A region builds its
 * path only when its MaxValue is set, so MaxValue must be set after the regions are added. Draw
 * pastes every region onto the bitmap GraphicUtils.CopyBitmap returns for Picture and draws that
 * at the top-left corner of Bounds.
 */
using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using DevExpress.SolriNex.Core;

namespace Refactor_ReorderAttributes
{
    public class ReplacementAnimation
    {
        private Bitmap _Picture;
        private Rectangle _Bounds;
        private ArrayList _Regions;
        private int _Step;
        private int _MaxValue;


        public ReplacementAnimation()
        {
            _Regions = new ArrayList();
            InitializeVariables();
        }

        public void InitializeVariables()
        {
            _Bounds = Rectangle.Empty;
            _Regions.Clear();
            _Step = 0;
            _MaxValue = 0;
            _Picture = null;
        }

        /// <summary>
        /// The value is kept at least the current step, then pushed to each region, which rebuilds
        /// its path.
        /// </summary>
        private void SetMaxValue(int value) 
		{
			if (value < _Step) value = _Step;
			
			_MaxValue = value;

            for (int i = 0; i < _Regions.Count; i++)
            {
                AnimationRegion region = (AnimationRegion)_Regions[i];
                region.MaxValue = _MaxValue;
            }
		}

		/// <summary>
		/// The value is clamped to MaxValue - 1 and pushed to each region, which clamps it again to
		/// its own path length.
		/// </summary>
		private void SetStep(int value) 
        {
			if (value > _MaxValue - 1) value = _MaxValue - 1;

			_Step = value;

            for (int i = 0; i < _Regions.Count; i++)
            {
                AnimationRegion region = (AnimationRegion)_Regions[i];
                region.Step = _Step;
            }
        }

        /// <summary>
        /// The call is ignored unless Bounds is already set and neither point is Point.Empty, so
        /// Bounds must be assigned first; a point at (0, 0) counts as empty.
        /// </summary>
        public void AddRegion(Bitmap regionBitmap, Point fromPoint, Point toPoint, int animationHeight)
        {
            if (regionBitmap == null || _Bounds == Rectangle.Empty || 
                fromPoint == Point.Empty || toPoint == Point.Empty)
                return;

            _Regions.Add(new AnimationRegion(regionBitmap, fromPoint, toPoint, animationHeight));
        }

        public void AddRegion(AnimationRegion region)
        {
            if (region == null) return;

			_Regions.Add(region);
        }

        public void RemoveRegion(AnimationRegion region)
        {
            _Regions.Remove(region);
        }

        public void ClearRegions()
        {
            _Regions.Clear();
        }

        /// <summary>
        /// SetStep stops the step at MaxValue - 1, so further calls leave it on the last frame.
        /// </summary>
        public void StepIt()
        {
            Step++;
        }

        public void Draw(TextView view)
        {
            using (Bitmap bm = GraphicUtils.CopyBitmap(_Picture))
            {
                for (int i = 0; i < _Regions.Count; i++)
                {
                    // List entries that are not AnimationRegion are skipped.
                    AnimationRegion region = _Regions[i] as AnimationRegion;
                    if (region != null) region.Draw(bm);
                }

                view.Graphics.DrawImage(
                    bm, 
                    new Point(_Bounds.X, _Bounds.Y));
            }
        }

        public int RegionCount
        {
            get { return _Regions.Count; }
        }

        public int MaxValue
        {
            get { return _MaxValue; }
            set { SetMaxValue(value); }
        }

        public Bitmap Picture
        {
			get { return _Picture; }
            set
            {
                if (_Picture == value) return;
                _Picture = value;
            }
        }

        public Rectangle Bounds
        {
            get { return _Bounds; }
            set
            {
                if (_Bounds == value) return;
                _Bounds = value;
            }
        }

        public int Step
        {
            get { return _Step; }
            set { SetStep(value); }
        }
    }

    /// <summary>
    /// Side on which AnimationRegion's rectangular detour runs: Top above the line, Bottom below
    /// it.
    /// </summary>
    public enum AnimationDirection
    {
        Top = -1,
        Bottom = 1
    }

    public delegate void AnimationEventHandler(object sender, AnimationEventArgs ea);

    /// <summary>
    /// Set by AnimationRegion's path builders; Line makes FilterPathByStep place the end section at
    /// the last third of the path.
    /// </summary>
    public enum AnimationPathType
    {
        Line,
        Rectangle
    }

    /// <summary>
    /// Weights 1:2:3 that GetPointCounts uses to split frames among the start, middle and end
    /// sections of a path.
    /// </summary>
    public enum PathPriority
    {
        Low = 1,
        Medium = 2,
        High = 3
    }
}
