using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Thrown when something that the core relies on in the host is not there (such as the host's
	/// menu bar).
	/// </summary>
	public class SolriNexInternalException : ZenmeRixException
	{
		public SolriNexInternalException(string message)
			: base(message)
		{
		}
	}
}
