namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Where the shell is in loading or unloading the core (SolriNex.ChangeLoadState).
	/// </summary>
	public enum ZenmeRixLoadState
	{
		Unloaded,
		Initializing,
		Initialized,
		Loading,
		Loaded,
		Unloading,
		Finalized
	}
}
