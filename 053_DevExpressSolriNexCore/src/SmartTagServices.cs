using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the smart tags (SolriNex.SmartTags).
	/// </summary>
	public sealed partial class SmartTagServices : Service
	{
		internal SmartTagServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "SmartTags"; }
		}
	}
}
