using System;
using System.Collections.Generic;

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

		readonly Dictionary<object, int> _Queries = new Dictionary<object, int>();

		/// <summary>
		/// Counts one more use query of the feature (a content provider that applies).
		/// </summary>
		public void IncreaseQuery(object feature)
		{
			int count;
			_Queries.TryGetValue(feature, out count);
			_Queries[feature] = count + 1;
		}

		protected internal override string Name
		{
			get { return "Feature"; }
		}
	}
}
