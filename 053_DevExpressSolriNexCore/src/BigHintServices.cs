using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the big hints (SolriNex.BigHint).
	/// </summary>
	public sealed class BigHintServices : Service
	{
		internal BigHintServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "BigHint"; }
		}
	}
}
