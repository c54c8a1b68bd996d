using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Asks a smart tag provider's owner whether the smart tag is available now (synchronously, or
	/// from the background with the state in AsyncAvailabilityEventArgs).
	/// </summary>
	public delegate bool CheckSmartTagAvailabilityEventHandler(object sender, EventArgs ea);
	public delegate bool CheckSmartTagAvailabilityAsyncEventHandler(object sender, AsyncAvailabilityEventArgs ea);
}
