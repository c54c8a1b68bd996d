namespace DevExpress.SolriNex.Common
{
  /// <summary>
  /// Where a product or plug-in stands against its evaluation dates.
  /// </summary>
  public enum EvaluationStatus
  {
    Unknown,
    Indeterminate,
    NeverExpires,
    InEvaluation,
    NotStarted,
    NotYetAvailable,
    Expired,
    WrongPersonality
  }
}
