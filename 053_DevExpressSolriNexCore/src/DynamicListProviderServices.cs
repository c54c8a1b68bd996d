using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the dynamic lists (SolriNex.DynamicLists).
	/// </summary>
	public sealed class DynamicListProviderServices : Service
	{
		internal DynamicListProviderServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "DynamicLists"; }
		}
	}
}
