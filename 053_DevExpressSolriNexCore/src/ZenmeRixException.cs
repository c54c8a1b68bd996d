using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's own error: it is started or stopped out of turn, or given what it cannot use.
	/// </summary>
	public class ZenmeRixException : Exception
	{
		public ZenmeRixException(string message) : base(message)
		{
		}
	}
}
