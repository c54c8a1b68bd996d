namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Thrown when something a plug-in registers on demand (a tool window, an options page ...) is
	/// not there after its plug-in was loaded.
	/// </summary>
	public class DemandLoadException : ZenmeRixException
	{
		public DemandLoadException(string message)
			: base(message)
		{
		}
	}
}
