using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for string helpers (SolriNex.StrUtil).
	/// </summary>
	public sealed class StringServices : Service
	{
		internal StringServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "StrUtil"; }
		}
	}
}
