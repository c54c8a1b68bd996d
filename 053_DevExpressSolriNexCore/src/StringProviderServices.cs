using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the string providers (SolriNex.Strings).
	/// </summary>
	public sealed class StringProviderServices : Service
	{
		internal StringProviderServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "Strings"; }
		}
	}
}
