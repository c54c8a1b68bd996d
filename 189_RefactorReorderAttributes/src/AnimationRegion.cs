/*
 * Computes and draws the frame-by-frame movement of one bitmap from a start point to a target
 * point. Setting MaxValue builds the path. The two points are put in left-to-right order and
 * joined either by a three-sided detour, when their vertical gap is under the animation height, or
 * by a straight pixel line. FilterPathByStep then thins that path to at most MaxValue points,
 * weighted toward its end. Step picks which of those points Draw uses as the bitmap's position,
 * and it is clamped to the current path, so MaxValue has to be set before Step.
 */
using System;
using System.Collections;
using System.Drawing;
using DevExpress.SolriNex.Core;
using DevExpress.Refactor.Core;
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_ReorderAttributes {
	public class AnimationRegion
	{
		/// <summary>
		/// Number of doubling proportions (1, 2, 4, 8) into which FilterLinePathByStep splits its
		/// step count.
		/// </summary>
		private const int INT_AnimateIterationsCount = 4;

		private Bitmap _RegionBitmap;
		private Point _StartPoint;
		private Point _TargetPoint;
		/// <summary>
		/// Index into _Path of the frame to draw; SetStep keeps it below both _MaxValue and the
		/// path length.
		/// </summary>
		private int _Step;
		/// <summary>
		/// Frame count; FilterPathByStep caps the path at this many points, and changing it
		/// rebuilds _Path.
		/// </summary>
		private int _MaxValue;
		/// <summary>
		/// Boxed Point values of the current path, one per frame.
		/// </summary>
		private ArrayList _Path;
		/// <summary>
		/// Minimum length of each vertical side of the detour, and the vertical gap below which the
		/// detour is used instead of a line.
		/// </summary>
		private int _AnimationHeight;
		private AnimationDirection _AnimationDirection;
		private AnimationPathType _AnimationPathType;

		/// <summary>
		/// A region moving left (start X greater than target X) detours below its line (Bottom),
		/// otherwise above (Top), so two regions trading places take opposite sides.
		/// </summary>
		public AnimationRegion(Bitmap regionBitmap, Point startPoint, Point tagretPoint, int animationHeight)
		{
			_Path = new ArrayList();
			_RegionBitmap = regionBitmap;
			_StartPoint = startPoint;
			_TargetPoint = tagretPoint;

			_AnimationDirection = AnimationDirection.Top;

			if (startPoint.X > tagretPoint.X)
			{
				_AnimationDirection = AnimationDirection.Bottom;
			}

			_AnimationHeight = animationHeight;

			// Initialize leaves _Path empty; no path exists until MaxValue is set.
			Initialize();
		}

		public void Initialize()
		{
			_Path.Clear();
			_Step = 0;
			_MaxValue = 0;
			_AnimationPathType = AnimationPathType.Rectangle;
			// Pixels in the editor background color become transparent, so the region's background
			// does not cover what lies beneath it when drawn.
			_RegionBitmap.MakeTransparent(SolriNex.VSSettings.BackgroundColor);
		}

		/// <summary>
		/// Orders the points left to right; direction is 1 when they were already in order and -1
		/// when they were swapped, which later tells FilterPathByStep to reverse the path back to
		/// start-to-target order.
		/// </summary>
		private void CorrectFromToPoints(Point fromPoint, Point toPoint, out Point newFromPoint, out Point newToPoint, out int direction)
		{
			if (toPoint.X >= fromPoint.X)
			{
				direction = 1;
				newFromPoint = fromPoint;
				newToPoint = toPoint;
				return;
			}

			direction = -1;
			newToPoint = fromPoint;
			newFromPoint = toPoint;
		}

		private ArrayList GetMinProportions(int proportionsCount)
		{
			ArrayList result = new ArrayList();

			for (int i = 0; i < proportionsCount; i++)
			{
				result.Add(1);
			}

			return result;
		}

		/// <summary>
		/// Returns a new reversed list and leaves the input unchanged; null or empty input gives an
		/// empty list.
		/// </summary>
		private ArrayList InvertArray(ArrayList array)
		{
			ArrayList result = new ArrayList();

			if (array == null || array.Count == 0)
				return result;

			for (int i = array.Count - 1; i >= 0; i--)
			{
				result.Add(array[i]);
			}

			return result;
		}

		/// <summary>
		/// Builds the weights 1, 2, 4, and so on, one per proportion, each double the last, and
		/// returns their sum through lKoefSum; for 4 proportions that is 1, 2, 4, 8 with sum 15.
		/// </summary>
		private ArrayList GetProportionsKoefs(int proportionsCount, out int lKoefSum)
		{
			ArrayList result = new ArrayList();

			int koef = 1;
			lKoefSum = koef;
			result.Add(koef);

			for (int i = 1; i < proportionsCount; i++)
			{
				koef *= 2;
				lKoefSum += koef;
				result.Add(koef);
			}

			return result;
		}

		/// <summary>
		/// Splits stepCount into doubling parts. The unit is stepCount / weight sum (at least 1),
		/// parts stop before the total would pass stepCount, and any leftover is added to the last
		/// part. For 4 parts and 20 steps the unit is 1, giving 1, 2, 4, 8 and then 1, 2, 4, 13;
		/// for 30 steps it gives 2, 4, 8, 16. The first part never exceeds stepCount, so the last
		/// element always exists for the leftover. Direction -1 reverses the list.
		/// </summary>
		private ArrayList GetProportions(int proportionsCount, int stepCount, int direction)
		{
			ArrayList result = new ArrayList();

			if (stepCount <= 0) return result;

			int koefSum;
			ArrayList _ProportionsKoefs = GetProportionsKoefs(proportionsCount, out koefSum);
			int num = stepCount / koefSum;

			if (num < 1) num = 1;

			int rangesSum = 0;

			int curValue = 0;  
			for (int i = 0; i < _ProportionsKoefs.Count; i++)
			{
				curValue = (int)_ProportionsKoefs[i] * num;

				if (rangesSum + curValue > stepCount) break;

				rangesSum += curValue;
				result.Add(curValue);
			}

			int remainder = stepCount - rangesSum;

			if (remainder > 0)
			{
				result[result.Count - 1] = (int)result[result.Count - 1] + remainder;
			}

			if (direction == -1)
			{
				return InvertArray(result);
			}

			return result;
		}

		/// <summary>
		/// Returns chunk rangesNumber of rangeCount chunks, each path.Count / rangeCount items (at
		/// least 1). The start is clamped to the last index, and a chunk longer than one item is
		/// shortened until it ends before the final element. For 10 points and 4 chunks the size is
		/// 2, so chunk 3 is items 6 and 7. A chunk number past the last gives an empty list.
		/// </summary>
		private ArrayList GetPathRange(ArrayList path, int rangesNumber, int rangeCount)
		{
			ArrayList result = new ArrayList();

			if (path == null || path.Count == 0 || rangesNumber >= rangeCount)
				return result;

			int rangeCount4Number = path.Count / rangeCount;

			if (rangeCount4Number < 1)
				rangeCount4Number = 1;

			int startN = rangeCount4Number * rangesNumber;

			if (startN >= path.Count)
				startN = path.Count - 1;

			if (rangeCount4Number > 1)
			{
				while (startN + rangeCount4Number >= path.Count)
				{
					rangeCount4Number--;
				}
			}

			return path.GetRange(startN, rangeCount4Number);
		}

		/// <summary>
		/// Samples elementsCount items from that chunk at a stride of chunk size / elementsCount
		/// (at least 1) and stops early if the chunk runs out; a 6-item chunk with 3 elements
		/// yields items 0, 2 and 4.
		/// </summary>
		private ArrayList GetPathRange(ArrayList path, int rangeNumber, int rangesCount, int elementsCount)
		{
			ArrayList result = new ArrayList();

			ArrayList curRange = GetPathRange(path, rangeNumber, rangesCount);

			if (curRange == null || curRange.Count == 0 || elementsCount == 0)
				return result;

			int num = curRange.Count / elementsCount;

			if (num < 1)
				num = 1;

			int curIndex = 0;

			for (int i = 0; i < elementsCount; i++)
			{
				if (curIndex >= curRange.Count) 
					break;

				result.Add(curRange[curIndex]);
				curIndex += num;
			}

			return result;
		}

		/// <summary>
		/// Fills _MaxValue - 2 slots by sampling each chunk of path with the count from
		/// GetProportions. It pads with the end point (the start point for direction -1) or removes
		/// surplus items, then brackets the result with the path's first and last points.
		/// </summary>
		private ArrayList FilterLinePathByStep(ArrayList path, int direction)
		{
			ArrayList result = new ArrayList();

			if (path == null || path.Count == 0)
				return result;

			int maxValue = _MaxValue - 2;

			ArrayList proportions = GetProportions(INT_AnimateIterationsCount, maxValue, direction);

            ArrayList curRange;

			for (int i = 0; i < proportions.Count; i++)
			{
				curRange = GetPathRange(path, i, proportions.Count, (int)proportions[i]);
				result.AddRange(curRange);
			}

			int rest = maxValue - result.Count;

			if (rest > 0)
			{
				for (int i = 0; i < rest; i++)
				{
					if (direction == -1) result.Insert(0, path[0]);
					else result.Add(path[path.Count - 1]);
				}
			}
			else if (rest < 0)
			{
				int absRest = Math.Abs(rest);
				if (direction == -1) result.RemoveRange(0, absRest);
                else result.RemoveRange(path.Count - absRest, absRest);
			}

			result.Insert(0, path[0]);
			result.Add(path[path.Count - 1]);

			if (direction == -1)
			{
				return InvertArray(result);
			}

			return result;
		}

		/// <summary>
		/// Scans back from the last point and returns the index of the first point whose X differs
		/// from the last point's X, which is the point just before the final vertical run. A path
		/// with one X throughout returns its last index; null or empty gives -1.
		/// </summary>
		private int GetEndPathStartIdx(ArrayList path)
		{
			if (path == null || path.Count == 0)
				return -1;

			Point lastPoint = (Point)path[path.Count - 1];

			for (int i = path.Count - 1; i >= 0; i--)
			{
				Point curPoint = (Point)path[i];

				if (curPoint.X != lastPoint.X)
					return i;
			}

			return path.Count - 1;
		}

		/// <summary>
		/// Divides _MaxValue - 1 frames among the start, middle and end sections in the
		/// PathPriority ratio 1:2:3 by integer division, adding any leftover to the start. For
		/// _MaxValue 21, 20 frames give 3, 6 and 10 with remainder 1, so 4, 6, 10.
		/// </summary>
		private void GetPointCounts(ArrayList path, 
			out int startPointsCount, 
			out int middlePointsCount, 
			out int endPointsCount)
		{
			int maxValue = _MaxValue - 1;

			int startPointsProportion = (int)PathPriority.Low;
			int middlePointsProportion = (int)PathPriority.Medium;
			int endPointsProportion = (int)PathPriority.High;

			int pointsProportionCommonCount = 
				startPointsProportion + 
				middlePointsProportion + 
				endPointsProportion;

			startPointsCount = maxValue * startPointsProportion / pointsProportionCommonCount;
			middlePointsCount = maxValue * middlePointsProportion / pointsProportionCommonCount;
			endPointsCount = maxValue * endPointsProportion / pointsProportionCommonCount;

			int remainder = maxValue - (startPointsCount + middlePointsCount + endPointsCount);

			if (remainder > 0 || startPointsCount > remainder)
			{
				startPointsCount = startPointsCount + remainder;
			}
			else if (middlePointsCount > remainder)
			{
				middlePointsCount = middlePointsCount + remainder;
			}
			else if (endPointsCount > remainder)
			{
				endPointsCount = endPointsCount + remainder;
			}

		}

		/// <summary>
		/// Returns the inclusive slice startIdx..endIdx, clamped to the path. The whole slice is
		/// returned if it holds no more than pointsCount items; otherwise pointsCount items are
		/// taken at a fractional stride. A slice of 10 with 4 points uses stride 2.5 and takes
		/// indexes 0, 2, 5 and 7.
		/// </summary>
		private ArrayList GetPath(ArrayList path, int startIdx, int endIdx, int pointsCount)
		{
			ArrayList result = new ArrayList();

			if (path == null || path.Count == 0)
				return result;

			if (startIdx < 0) startIdx = 0;
			if (endIdx > path.Count - 1) endIdx = path.Count - 1;

			ArrayList spath = path.GetRange(startIdx, 
				endIdx - startIdx + 1);

			if (pointsCount >= spath.Count) return spath;

			float K = (float)spath.Count / (float)pointsCount;
			float Chunk = 0;

			for (int i = 0; i < pointsCount; i++)
			{
				result.Add(spath[(int)Chunk]);
				Chunk += K;
			}

			return result;
		}

		private ArrayList FilterPathByStep(ArrayList path, int direction)
		{
			ArrayList result = new ArrayList();

			if (path == null || path.Count == 0)
				return result;

			// Paths built right to left are reversed here, so the frames run from this region's
			// start point toward its target.
			if (direction == -1) 
				path = InvertArray(path);

			int startPointsCount;
			int middlePointsCount;
			int endPointsCount;

			GetPointCounts(path, 
				out startPointsCount, 
				out middlePointsCount, 
				out endPointsCount);

			int startIdx = 0;
			// The start and middle sections split the part of the path before the final vertical
			// run, and the end section covers that run; for a line path the end section is the
			// last third instead.
			int endIdx = GetEndPathStartIdx(path);

			if (_AnimationPathType == AnimationPathType.Line)
			{
				endIdx = path.Count * 2 / 3;
			}

			int middleIdx = (int)(endIdx / 2f);

			// Adjacent slices share their boundary index, so a point can appear twice in the
			// result.
			ArrayList startPath = GetPath(path, startIdx, middleIdx, startPointsCount);
			ArrayList middlePath = GetPath(path, middleIdx, endIdx, middlePointsCount);
			ArrayList endPath = GetPath(path, endIdx, path.Count - 1, endPointsCount);

			result.AddRange(startPath);
			result.AddRange(middlePath);
			result.AddRange(endPath);

			// Trims to _MaxValue - 1 points and then appends the path's true last point, so the
			// final frame lands on it.
			int maxPathSize = _MaxValue - 1;
			int delta = result.Count - maxPathSize;

			if (delta > 0) 
			{
				result.RemoveRange(result.Count - delta, delta);
			}

			result.Add(path[path.Count - 1]);

			return result;
		}

		/// <summary>
		/// Builds the detour pixel by pixel: a vertical side from (x0, y0), a horizontal side at
		/// the detour height across to x1, then a vertical side back toward y1. c is -1 (up) for
		/// Top and 1 (down) for Bottom. Both vertical sides are at least _AnimationHeight long; for
		/// Top with y0 = y1 = 100 and height 20, it runs up from 100 to 81, across at 80, then down
		/// from 80 to 99.
		/// </summary>
		private ArrayList GetRectPathArray(int x0, int y0, int x1, int y1)
		{
			_AnimationPathType = AnimationPathType.Rectangle;

			ArrayList result = new ArrayList();

			int sideLength1 = 0;
			int sideLength2 = 0;

			switch (_AnimationDirection)
			{
				case AnimationDirection.Top:
				{
					sideLength1 = y0 - y1;

					if (sideLength1 < _AnimationHeight) sideLength1 = _AnimationHeight;

					sideLength2 = y1 - (y0 - sideLength1);
					break;
				}
				case AnimationDirection.Bottom:
				{
					sideLength1 = y1 - y0;

					if (sideLength1 < _AnimationHeight) sideLength1 = _AnimationHeight;

					sideLength2 = (y0 + sideLength1) - y1;
					break;
				}
			}

			if (sideLength2 < _AnimationHeight)
			{
				sideLength1 += _AnimationHeight - sideLength2;
				sideLength2 = _AnimationHeight;
			}

			int c = -1;
			if (_AnimationDirection == AnimationDirection.Bottom) c = 1;

			for (int i = 0; i < sideLength1; i++)
			{
				result.Add(new Point(x0, y0 + (c * i)));
			}

			int side2Length = x1 - x0;
			for (int i = 0; i < side2Length; i++)
			{
				result.Add(new Point(x0 + i, y0 + (c * sideLength1)));
			}

			for (int i = 0; i < sideLength2; i++)
			{
				result.Add(new Point(x1, y0 + (c * sideLength1) - (c * i)));
			}

			return result;
		}

		/// <summary>
		/// Produces one point per pixel. A vertical segment walks Y in either direction; otherwise
		/// each X step from x0 to x1 gets Y from the slope, truncated toward zero. Callers pass x1
		/// &gt;= x0, as ensured by CorrectFromToPoints.
		/// </summary>
		private ArrayList GetLinePathArray(int x0, int y0, int x1, int y1)
		{   
			_AnimationPathType = AnimationPathType.Line;

			ArrayList result = new ArrayList();

			if ((x1 - x0) == 0)
			{
				if (y1 >= y0)
				{
					for (int i = y0; i <= y1; i++)
					{
						result.Add(new Point(x0, i));
					}	
				}
				else
				{
					for (int i = y0; i >= y1; i--)
					{
						result.Add(new Point(x0, i));
					}	
				}
			}
			else
			{
				int lineLenght = x1 - x0; 
				float pitchOH = (float)(y1 - y0) / (float)(x1 -x0);

				for (int i = 0; i <= lineLenght; i++)
				{
					result.Add(new Point(x0 + i, y0 + (int)(pitchOH * i)));
				}
			}

			return result;
		}

		/// <summary>
		/// Uses the detour when the points are less than _AnimationHeight apart vertically and a
		/// straight line otherwise; direction reports whether the points were swapped.
		/// </summary>
		private ArrayList DefineInitialRectPath(Point fromPoint, Point toPoint, int stepCount, out int direction)
		{
			Point startPoint;
			Point targetPoint;
		
			CorrectFromToPoints(fromPoint, toPoint, out startPoint, out targetPoint,  out direction);
		
			ArrayList path;

			if (Math.Abs(startPoint.Y - targetPoint.Y) < _AnimationHeight)
			{
				path = GetRectPathArray(startPoint.X,
					startPoint.Y, 
					targetPoint.X, 
					targetPoint.Y);
			}
			else
			{
				path = GetLinePathArray(startPoint.X,
					startPoint.Y, 
					targetPoint.X, 
					targetPoint.Y);
			}

			return path;
		}

		/// <summary>
		/// Any exception while building the path is logged and replaced by an empty path, on which
		/// Draw does nothing.
		/// </summary>
		private ArrayList GetPath()
		{
			ArrayList result = null;

			try
			{
				int nDirection;

				ArrayList path = DefineInitialRectPath(_StartPoint, _TargetPoint, _MaxValue, out nDirection);
				
				result = FilterPathByStep(path, nDirection);
			}
			catch (Exception ex)
			{
				DevExpress.SolriNex.Diagnostics.General.Log.SendException("Param Reordering: prepare animation path", ex);
				result = new ArrayList();
			}
			
			return result;
		}


		/// <summary>
		/// MaxValue is kept at least the current step, and every change rebuilds the whole path.
		/// </summary>
		protected void SetMaxValue(int value) 
		{
			if (value < _Step) value = _Step;

			_MaxValue = value;

			_Path = GetPath();
		}

		/// <summary>
		/// The step is clamped to both the frame count and the path length, which can be shorter
		/// than MaxValue.
		/// </summary>
		protected void SetStep(int value) 
        {
			if (value > _MaxValue - 1) value = _MaxValue - 1;
			if (value > _Path.Count - 1) value = _Path.Count - 1;

			_Step = value;
        }


		public void Draw(Bitmap bm)
		{
			if (_Path == null || _Path.Count == 0) 
				return;

			int stepN = _Step;

			// Clamped again because a later MaxValue change may have rebuilt a shorter path.
			if (stepN > _Path.Count - 1) stepN = _Path.Count - 1;

			Point curPoint = (Point)_Path[stepN];
			
			// Negative coordinates are pulled to 0, then the point is moved up by half the bitmap
			// height so the path runs through the region's vertical middle.
			if (curPoint.X < 0) curPoint.X = 0;
			if (curPoint.Y < 0) curPoint.Y = 0;

			curPoint.Offset(0, -(_RegionBitmap.Height / 2));
			
			using (Graphics gm = Graphics.FromImage(bm))
			{
				gm.DrawImage(_RegionBitmap, curPoint);
			}
		}


        public int Step
        {
            get { return _Step; }
            set { SetStep(value); }
        }


        public int MaxValue
        {
            get { return _MaxValue; }
            set { SetMaxValue(value); }
        }

	}
}
