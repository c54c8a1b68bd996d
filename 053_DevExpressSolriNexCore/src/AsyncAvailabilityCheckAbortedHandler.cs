namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Asked while an availability check runs in the background: true once the check should stop
	/// (AsyncAvailabilityEventArgs.IsAborted).
	/// </summary>
	public delegate bool AsyncAvailabilityCheckAbortedHandler();
}
