using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the features the user invokes (SolriNex.Feature).
	/// </summary>
	public sealed class FeatureService : Service
	{
		internal FeatureService() : base()
		{
		}

		protected internal override string Name
		{
			get { return "Feature"; }
		}
	}
}
