namespace DevExpress.SolriNex.Extensions {
  /// <summary>
  /// The activation overrides an Intellassist extension sets where it is useable
  /// (CharCountActivationOverrides): Never leaves the user's minimum character count in force,
  /// Always activates it from the first character.
  /// </summary>
  public static class IntellassistActivation {
    public const int Never = 0;
    public const int Always = 1;
  }
}
