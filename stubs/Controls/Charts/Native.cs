// Stand-in for the control suite's chart engine (DevExpress.ZenmeRix.Controls.Charts.Native) as far as its chart
// fragment (part 061) needs it: the data a view computes for each point of its series, the scale maps and their
// transformations, and the geometry, grid and series lists that the fragment's interfaces pass around. These
// files and the fragment's interfaces need each other, so they build together into part 061's assembly
// (061_DevExpressZenmeRixControlsCharts/DevExpress.ZenmeRix.Controls.Charts.csproj), not into stubs/Controls.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace DevExpress.ZenmeRix.Controls.Charts.Native {
	public struct GPoint2D {
		public GPoint2D(int x, int y) : this() { X = x; Y = y; }
		public int X { get; private set; }
		public int Y { get; private set; }
	}
	public struct GRect2D {
		public GRect2D(int left, int top, int width, int height) : this() { Left = left; Top = top; Width = width; Height = height; }
		public int Left { get; private set; }
		public int Top { get; private set; }
		public int Width { get; private set; }
		public int Height { get; private set; }
		public bool IntersectsWith(GRect2D rect) { return Left < rect.Left + rect.Width && rect.Left < Left + Width && Top < rect.Top + rect.Height && rect.Top < Top + Height; }
	}

	/// <summary>
	/// A pane of a diagram, where series are drawn.
	/// </summary>
	public interface IPane {
		string Name { get; }
	}

	public class DiagramInfo {
		public DiagramInfo(GRect2D bounds) { Bounds = bounds; }
		public GRect2D Bounds { get; private set; }
	}

	/// <summary>
	/// Maps an axis' values to the scale they are drawn on.
	/// </summary>
	public interface ITransformation {
		double TransformForward(double value);
		double TransformBackward(double value);
	}
	public class IdentityTransformation : ITransformation {
		public double TransformForward(double value) { return value; }
		public double TransformBackward(double value) { return value; }
	}
	public class LogarithmicTransformation : ITransformation {
		readonly double logarithmBase;
		public LogarithmicTransformation(double logarithmBase) { this.logarithmBase = logarithmBase; }
		public double TransformForward(double value) { return value > 0 ? Math.Log(value, logarithmBase) : double.NegativeInfinity; }
		public double TransformBackward(double value) { return Math.Pow(logarithmBase, value); }
	}

	/// <summary>
	/// The scale an axis draws on: linear, or logarithmic when the axis says so.
	/// </summary>
	public class ScaleTypeMap {
		readonly ScaleTransformation transformation;
		public ScaleTypeMap(ILogarithmic logarithmic) {
			transformation = new ScaleTransformation(logarithmic != null && logarithmic.Enabled ? (ITransformation)new LogarithmicTransformation(logarithmic.Base) : new IdentityTransformation());
		}
		public ScaleTransformation Transformation { get { return transformation; } }
	}
	public class ScaleTransformation {
		readonly ITransformation transformation;
		public ScaleTransformation(ITransformation transformation) { this.transformation = transformation; }
		public double TransformForward(double value) { return transformation.TransformForward(value); }
		public double[] TransformForward(double[] values) { return Array.ConvertAll(values, transformation.TransformForward); }
	}

	public class AxisRangeLimits : IRangeLimits {
		public AxisRangeLimits(double min, double max) { Min = min; Max = max; }
		public double Min { get; private set; }
		public double Max { get; private set; }
		public double Delta { get { return Max - Min; } }
	}

	/// <summary>
	/// The values of an axis' grid lines and of the labels drawn at them.
	/// </summary>
	public class AxisGridData {
		public List<double> Values { get; } = new List<double>();
	}
	public class AxisTextData {
		public List<string> Texts { get; } = new List<string>();
	}

	/// <summary>
	/// Some values of a point: its argument, or the smallest and largest of its values.
	/// </summary>
	public class SeriesPointValues {
		readonly double[] values;
		public SeriesPointValues(params double[] values) { this.values = values; }
		public double this[int index] { get { return values[index]; } }
		public int Count { get { return values.Length; } }
	}

	/// <summary>
	/// What a view computed for one point: its argument and values on the scales, and their extent.
	/// </summary>
	public class SeriesPointInfo {
		public SeriesPointInfo(ISeriesPoint point, double argument, double[] values, SeriesPointValues argumentValues, SeriesPointValues minMaxValues) {
			Point = point; Argument = argument; Values = values; ArgumentValues = argumentValues; MinMaxValues = minMaxValues;
		}
		public ISeriesPoint Point { get; private set; }
		public double Argument { get; private set; }
		public double[] Values { get; private set; }
		public SeriesPointValues ArgumentValues { get; private set; }
		public SeriesPointValues MinMaxValues { get; private set; }
	}

	public class SeriesInfo {
		public SeriesInfo(ISeries series) { Series = series; }
		public ISeries Series { get; private set; }
		public List<SeriesPointInfo> PointsInfo { get; } = new List<SeriesPointInfo>();
	}
	public class SeriesList : List<SeriesInfo> { }

	/// <summary>
	/// A view's computation over all its series: first how the series interact (bars side by side, stacks),
	/// then the info of each point.
	/// </summary>
	public abstract class SeriesInteractionData {
		readonly SeriesList seriesInfos = new SeriesList();
		public virtual bool OneLevel { get { return false; } }
		public SeriesList SeriesInfos { get { return seriesInfos; } }
		public void Calculate(IEnumerable<ISeries> series) {
			seriesInfos.Clear();
			foreach(ISeries item in series) {
				seriesInfos.Add(new SeriesInfo(item));
				CalculateInteraction(item);
			}
			foreach(SeriesInfo info in seriesInfos)
				foreach(ISeriesPoint point in info.Series.ActualPoints)
					if(!point.IsEmpty) info.PointsInfo.Add(CreateSeriesPointInfo(info.Series, point));
		}
		protected abstract void CalculateInteraction(ISeries series);
		protected abstract SeriesPointInfo CreateSeriesPointInfo(ISeries series, ISeriesPoint point);
	}

	/// <summary>
	/// The computation of a view on two axes: arguments on the X axis' scale, values on the Y axis'.
	/// </summary>
	public class XYSeriesInteractionData : SeriesInteractionData {
		readonly IXYView view;
		public XYSeriesInteractionData(IXYView view) { this.view = view; }
		protected ScaleTypeMap ArgumentsMap { get { return view.AxisX.ScaleTypeMap; } }
		protected ScaleTypeMap ValuesMap { get { return view.AxisY.ScaleTypeMap; } }
		protected override void CalculateInteraction(ISeries series) { }
		protected override SeriesPointInfo CreateSeriesPointInfo(ISeries series, ISeriesPoint point) {
			double argument = ArgumentsMap.Transformation.TransformForward(point.InternalArgument);
			return new SeriesPointInfo(point, argument, ValuesMap.Transformation.TransformForward(point.AnimatedValues), new SeriesPointValues(argument),
				GetMinMaxValues(series, ValuesMap.Transformation.TransformForward(point.InternalValues)));
		}
		/// <summary>
		/// The smallest and largest of the values.
		/// </summary>
		protected virtual SeriesPointValues GetMinMaxValues(ISeries series, double[] values) {
			double min = double.PositiveInfinity, max = double.NegativeInfinity;
			foreach(double value in values) { min = Math.Min(min, value); max = Math.Max(max, value); }
			return new SeriesPointValues(min, max);
		}
	}

	/// <summary>
	/// Each point's first value as a part of the total of all the points (as a pie shows them).
	/// </summary>
	public class NormalizedValuesCalculator {
		readonly double total;
		public NormalizedValuesCalculator(IList<ISeriesPoint> points) {
			foreach(ISeriesPoint point in points) if(!point.IsEmpty && point.Values.Length > 0) total += Math.Abs(point.Values[0]);
		}
		public double GetNormalizedValue(ISeriesPoint point) { return total == 0 || point.Values.Length == 0 ? 0 : Math.Abs(point.Values[0]) / total; }
	}

	/// <summary>
	/// Writes a point's argument or value as its options say: numbers in a numeric format, dates in a date format.
	/// </summary>
	public class ValueToStringConverter {
		readonly INumericOptions numericOptions;
		readonly IDateTimeOptions dateTimeOptions;
		public ValueToStringConverter(INumericOptions numericOptions, IDateTimeOptions dateTimeOptions) { this.numericOptions = numericOptions; this.dateTimeOptions = dateTimeOptions; }
		public string ConvertTo(object value) {
			if(value is DateTime && dateTimeOptions != null) {
				DateTime date = (DateTime)value;
				switch(dateTimeOptions.Format) {
					case DateTimeOptionsFormat.LongDate: return date.ToLongDateString();
					case DateTimeOptionsFormat.ShortTime: return date.ToShortTimeString();
					case DateTimeOptionsFormat.LongTime: return date.ToLongTimeString();
					case DateTimeOptionsFormat.General: return date.ToString(CultureInfo.CurrentCulture);
					case DateTimeOptionsFormat.Custom: return date.ToString(dateTimeOptions.FormatString, CultureInfo.CurrentCulture);
					default: return date.ToShortDateString();
				}
			}
			if(value is IConvertible && numericOptions != null && !(value is string)) {
				double number = Convert.ToDouble(value, CultureInfo.CurrentCulture);
				string precision = numericOptions.Precision.ToString(CultureInfo.InvariantCulture);
				switch(numericOptions.Format) {
					case NumericOptionsFormat.Scientific: return number.ToString("E" + precision, CultureInfo.CurrentCulture);
					case NumericOptionsFormat.FixedPoint: return number.ToString("F" + precision, CultureInfo.CurrentCulture);
					case NumericOptionsFormat.Currency: return number.ToString("C" + precision, CultureInfo.CurrentCulture);
					case NumericOptionsFormat.Percent: return number.ToString("P" + precision, CultureInfo.CurrentCulture);
					case NumericOptionsFormat.Number: return number.ToString("N" + precision, CultureInfo.CurrentCulture);
					default: return number.ToString("G", CultureInfo.CurrentCulture);
				}
			}
			return Convert.ToString(value, CultureInfo.CurrentCulture);
		}
	}
}
