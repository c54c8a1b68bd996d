using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for its shared resources (SolriNex.Resources).
	/// </summary>
	public sealed class Resources : Service
	{
		internal Resources() : base()
		{
		}

		protected internal override string Name
		{
			get { return "Resources"; }
		}
	}
}
