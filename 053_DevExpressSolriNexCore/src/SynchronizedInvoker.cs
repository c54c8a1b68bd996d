namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Work that SolriNex.Synchronization runs on the thread of the host's user interface.
	/// </summary>
	public delegate void SynchronizedInvoker();
}
