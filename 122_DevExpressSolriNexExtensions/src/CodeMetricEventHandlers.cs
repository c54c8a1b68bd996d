namespace DevExpress.SolriNex.Extensions {
  // The events of a CodeMetricProvider: its comparer, whether its metric applies to an element,
  // and the metric's value for one.
  public delegate void GetMetricComparerEventHandler(object sender, GetMetricComparerEventArgs ea);
  public delegate void IsValidMetircEventHandler(object sender, ValidMetricEventArgs ea);
  public delegate void GetMetricValueEventHandler(object sender, GetMetricValueEventArgs ea);
}
