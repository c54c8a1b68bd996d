namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The state the feature service keeps for a feature: Unknown for a feature it has no
	/// settings for, Never before the user has been asked, then Default, Enabled or Disabled.
	/// </summary>
	public enum FeatureState
	{
		Unknown,
		Never,
		Default,
		Enabled,
		Disabled
	}
}
