namespace DevExpress.SolriNex.Extensions {
  /// <summary>
  /// Handles DuplicateLineExtension.GetDuplicateLine.
  /// </summary>
  public delegate void GetDuplicateLineEventHandler(object sender, DuplicateLineEventArgs ea);
}
