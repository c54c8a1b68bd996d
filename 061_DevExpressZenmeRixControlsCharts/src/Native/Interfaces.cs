/*
 * Declares the enums and contracts through which chart calculation code reads diagrams, axes,
 * series, points, views and formatting options without depending on concrete classes. An IDiagram
 * or IXYDiagram supplies series and axes, and each ISeries exposes its points. ISeriesBase.View
 * yields an IView that creates the SeriesInteractionData for a series. Axes carry range data, grid
 * spacing and label settings, while point options carry number and date formats and a text
 * pattern.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace DevExpress.ZenmeRix.Controls.Charts.Native {
	public enum PointViewKind {
		Argument,
		Values,
		ArgumentAndValues,
		SeriesName,
		Undefined
	}
	public enum Scale {
		Qualitative,
		Numerical,
		DateTime
	}
	public interface ILogarithmic {
		bool Enabled { get; }
		double Base { get; }
	}
	public interface IPieView {
		IExplodeFilter ExplodeFilter { get; }
	}
	public interface IExplodeFilter {
		bool CheckPoint(ISeriesPoint point);
	}
	/// <summary>
	/// One primary axis per direction, with any further axes held in separate secondary
	/// enumerations.
	/// </summary>
	public interface IXYDiagram {
		IAxis AxisX { get; }
		IAxis AxisY { get; }
		IEnumerable<IAxis> SecondaryAxesX { get; }
		IEnumerable<IAxis> SecondaryAxesY { get; }
		bool EnableScrolling { get; }
	}
	/// <summary>
	/// GridSpacing is the only property here that callers can write; DateTimeMeasureUnit and
	/// DateTimeGridAlignment use the same units that DateTimeUtils rounds and floors to.
	/// </summary>
	public interface IAxis {
		bool IsValueAxis { get; }
		bool IsRadarAxis { get; }
		Scale Scale { get; }
		ScaleTypeMap ScaleTypeMap { get; }
		bool GridSpacingAuto { get; }
		double GridSpacing { get; set; }
		int GridSpacingFactor { get; }
		DateTimeMeasureUnit DateTimeMeasureUnit { get; }
		DateTimeMeasureUnit DateTimeGridAlignment { get; }
		bool FixedRange { get; }
		IAxisRange Range { get; }
		INumericOptions NumericOptions { get; }
		IDateTimeOptions DateTimeOptions { get; }
		IAxisLabel Label { get; }
		int MinorCount { get; }
		bool ScrollingEnabled { get; }
		void EnableSideMargins(bool enabled);
		void FillCustomGridData(AxisGridData gridData);
		void FillCustomTextData(AxisGridData gridData, AxisTextData textData);
		void UpdateTransformationForCustomElements();
		void UpdateMapsAndValueContainers(SeriesList seriesList);
	}
	public interface IAxisLabel {
		bool Staggered { get; }
		string BeginText { get; }
		string EndText { get; }
	}
	public interface IAxisRange {
		IRangeData Data { get; }
		IRangeData ScrollingData { get; }
		double CalcCorrection(ICollection<SeriesInfo> seriesInfo, double min, double max);
	}
	/// <summary>
	/// Stores a position on Axis in two forms: as an object through GetAxisValue and SetAxisValue,
	/// and as a double through GetValue and SetValue.
	/// </summary>
	public interface IAxisValueContainer {
		IAxis Axis { get; }
		bool IsEnabled { get; }
		CultureInfo Culture { get; }
		object GetAxisValue();
		void SetAxisValue(object axisValue);
		double GetValue();
		void SetValue(double value);
	}
	public interface IBubbleView {
		double MinSize { get; }
		double MaxSize { get; }
	}
	/// <summary>
	/// Each bound appears twice, as the object value and as the internal double, alongside the
	/// side-margin and zero-level flags and the limits.
	/// </summary>
	public interface IRangeData {
		object MinValue { get; }
		object MaxValue { get; }
		double MinValueInternal { get; }
		double MaxValueInternal { get; }
		bool SideMarginsEnabled { get; }
		bool AlwaysShowZeroLevel { get; }
		AxisRangeLimits Limits { get; }
	}
	public interface IRangeLimits {
		double Min { get; }
		double Max { get; }
		double Delta { get; }
	}
	/// <summary>
	/// Points and ActualPoints are separate; SideBySideSeriesInteractionData iterates ActualPoints,
	/// so that list decides which bars get a layout slot.
	/// </summary>
	public interface ISeries : ISeriesBase {
		string Name { get; }
		IPointOptions PointOptions { get; }
		IPointOptions LegendPointOptions { get; }
		IEnumerable<ISeriesPoint> Points { get; }
		IList<ISeriesPoint> ActualPoints { get; }
		bool IsPointsSorted { get; }
		bool ShouldSortPointsInfo { get; }
		ISeriesPoint CreateSeriesPoint(object argument, double internalArgument, params double[] values);
	}
	public interface ISeriesBase {
		Scale ArgumentScaleType { get; }
		Scale ValueScaleType { get; }
		IView View { get; }
	}
	/// <summary>
	/// Only InternalArgument is settable. SideBySideSeriesInteractionData keys layouts by
	/// InternalArgument, draws from AnimatedValues and takes min/max from InternalValues, so
	/// changing InternalArgument between layout and point creation makes the lookup fail.
	/// </summary>
	public interface ISeriesPoint {
		string Argument { get; }
		double NumericalArgument { get; }
		double[] Values { get; }
		DateTime DateTimeArgument { get; }
		DateTime[] DateTimeValues { get; }
		double InternalArgument { get; set; }
		double[] InternalValues { get; }
		double[] AnimatedValues { get; }
		bool IsEmpty { get; }
	}
	public interface ISeriesPointDataAccessor {
		bool IsPointInfoEmpty(SeriesPointInfo pointInfo);
		SeriesPointValues GetMinMaxValues(SeriesPointInfo pointInfo);
	}
	public interface ISeriesPointInfoHandler {
		List<SeriesPointInfo> ConvertSeriesPointsInfo(List<SeriesPointInfo> pointsInfo);
	}
	public interface ISeriesPointValuesAccessor {
		SeriesPointValues GetValues(SeriesInfo seriesInfo);
	}
	/// <summary>
	/// BarWidth is read from each series' own view; EqualBarWidth and BarDistanceFixed come from
	/// the view that creates the side-by-side data, and BarDistance is read from both.
	/// </summary>
	public interface ISideBySideBarView : IXYView {
		double BarWidth { get; }
		double BarDistance { get; }
		int BarDistanceFixed { get; }
		bool EqualBarWidth { get; }
	}
	public interface ISimpleView {
		NormalizedValuesCalculator CreateNormalizedCalculator(IList<ISeriesPoint> points);
	}
	public interface IStackedAreaSeriesInteractionData {
		List<ISeries> PositiveSeries { get; }
		List<ISeries> NegativeSeries { get; }
		IList<double> GetEntireInternalArguments();
	}
	public interface IStackedAreaSeriesInteractionDataStorage {
		IStackedAreaSeriesInteractionData Data { get; }
	}
	public interface IView {
		int PointDimension { get; }
		SeriesInteractionData CreateSeriesInteractionData();
	}
	public interface IXYView {
		IAxis AxisX { get; }
		IAxis AxisY { get; }
		IPane Pane { get; }
		bool SideMarginsEnabled { get; }
	}
	public enum NumericOptionsFormat { General, Scientific, FixedPoint, Currency, Percent, Number }
	public interface INumericOptions {
		NumericOptionsFormat Format { get; }
		int Precision { get; }
	}
	public enum DateTimeOptionsFormat { ShortDate, LongDate, ShortTime, LongTime, General, MonthAndDay, MonthAndYear, QuarterAndYear, Custom }
	public interface IDateTimeOptions {
		DateTimeOptionsFormat Format { get; }
		string FormatString { get; }
		string QuarterFormat { get; }
	}
	public enum ResolveOverlappingModeCore {
		None,
		Default,
		HideOverlapped,
		JustifyAroundPoint,
		JustifyAllAroundPoint
	}
	/// <summary>
	/// Visible and LabelBounds are the two settable outputs; IXYDiagramLabelLayout adds read-only
	/// inputs: the overlap mode, an anchor point, a valid rectangle and an excluded rectangle.
	/// </summary>
	public interface ILabelLayout {
		bool Visible { get; set; }
		GRect2D LabelBounds { get; set; }
	}
	public interface IXYDiagramLabelLayout : ILabelLayout {
		ResolveOverlappingModeCore ResolveOverlappingMode { get; }
		GPoint2D AnchorPoint { get; }
		GRect2D ValidRectangle { get; }
		GRect2D ExcludedRectangle { get; }
	}
	public enum NearTextPosition {
		Bottom,
		Left,
		Right,
		Top
	}
	public interface IDiagram {
		IList<ISeries> ActualSeries { get; }
	}
	public interface IAutoScaleBreaksContainer {
		bool Enabled { get; }
		void UpdateScaleBreaks(DiagramInfo diagramInfo, SeriesList seriesList);
	}
	/// <summary>
	/// Number and date-time options are kept separately for arguments and for values;
	/// GetPointValues needs the series' interaction data as well as the point.
	/// </summary>
	public interface IPointOptions {
		string Pattern { get; }
		PointViewKind PointView { get; }
		INumericOptions ArgumentNumericOptions { get; }
		IDateTimeOptions ArgumentDateTimeOptions { get; }
		INumericOptions ValueNumericOptions { get; }
		IDateTimeOptions ValueDateTimeOptions { get; }
		object[] GetPointValues(ISeriesPoint seriesPoint, SeriesInteractionData interactionData);
		ValueToStringConverter CreateValueToStringConverter();
	}
}
