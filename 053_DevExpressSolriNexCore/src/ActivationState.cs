namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The activation override an Intellassist extension sets where it is useable
	/// (CharCountActivationOverrides): Default leaves the user's minimum character count in force.
	/// </summary>
	public static class ActivationState
	{
		public const int Default = 0;
	}

	/// <summary>
	/// The same override under the name the identifier assist sets: Require keeps the user's
	/// minimum character count required.
	/// </summary>
	public static class ActivationAction
	{
		public const int Require = ActivationState.Default;
	}
}
