/*
 * Sorts language elements by a code metric, largest first, and memoizes metric values so that a
 * provider computes the value for a given element once. CodeMetricComparer reads values through a
 * CodeMetricsCache when one is set, and otherwise calls its provider directly. The cache keeps one
 * inner table per provider, keyed by element, and returns a stored value unchanged until the owner
 * calls Clear. MetricNode is a separate name-to-value bag that keeps the first value added for
 * each name.
 */
namespace Refactor_ComplexityMetrics
{
	using System;
	using System.Collections;

	using DevExpress.SolriNex.Core;
	using DevExpress.SolriNex.StructuralParser;

	/*----------------------------------------------------------------------------*/
	internal class CodeMetricComparer : IComparer
	{
		private const string STR_WrongElementException = "This code metric comparer expects LanguageElement descendant.";

		#region Members
		private ICodeMetricProvider _Provider;
		private CodeMetricsCache _MetricsCache;
		#endregion

		// c'tor -----
		public CodeMetricComparer(ICodeMetricProvider provider, CodeMetricsCache cache)
		{
			_Provider = provider;
			_MetricsCache = cache;
		}

		/// <summary>
		/// Going through the cache when one is set means repeated comparisons during a sort reuse
		/// one computed value per element instead of recalculating it.
		/// </summary>
		private int GetMetricValue(LanguageElement element)
		{
			if (_MetricsCache != null)
				return _MetricsCache.GetValue(Provider, element);
			
			return Provider.GetValue(element);
		}

		#region IComparer Members

		/// <summary>
		/// Nulls sort before any element, and two nulls compare equal; a non-null argument that is
		/// not a LanguageElement throws. Larger metrics come first: if x scores 12 and y scores 5,
		/// the result is -1, so x precedes y.
		/// </summary>
		public int Compare(object x, object y)
		{
			if (x == null && y == null)
				return 0;
			
			if (x == null)
				return -1;

			if (y == null)
				return 1;

			if (!(x is LanguageElement))
				throw new ArgumentException(STR_WrongElementException, "x");
			
			if (!(y is LanguageElement))
				throw new ArgumentException(STR_WrongElementException, "y");
			
			int xMetric = GetMetricValue((LanguageElement)x);
			int yMetric = GetMetricValue((LanguageElement)y);

			if (xMetric > yMetric)
				return -1;

			if (xMetric < yMetric)
				return 1;

			return 0;
		}
		#endregion

		// properties ----
		public ICodeMetricProvider Provider
		{
			get {return _Provider;}
		}

		public CodeMetricsCache Cache
		{
			get {return _MetricsCache;}
			set {_MetricsCache = value;}
		}
	}

	/*----------------------------------------------------------------------------*/
	public class MetricNode
	{
		#region Members
		private Hashtable _Metrics;
		#endregion

		public MetricNode()
		{
			_Metrics = new Hashtable();
		}

		public void AddMetric(string name, int value)
		{
			// Null or empty names, negative values and names already present are ignored without
			// error, so the first value added for a name wins.
			if (name == null || name == string.Empty || value < 0 || _Metrics.Contains(name))
				return;

			_Metrics.Add(name, value);
		}

		// properties ----
		public Hashtable Metrics
		{
			get {return _Metrics;}
		}
	}

	/*----------------------------------------------------------------------------*/
	public class CodeMetricsCache
	{
		#region Members
		private Hashtable _Cache;  // Hashtable <ICodeMetricProvider, Hashtable<LanguageElement, int>>
		#endregion

		public CodeMetricsCache()
		{}

		private Hashtable Cache
		{
			get 
			{ 
				if (_Cache == null)
					_Cache = new Hashtable();

				return _Cache;
			}
		}

		/// <summary>
		/// Computes the value on the first request for an element and stores it; later requests
		/// read back the boxed int.
		/// </summary>
		private int GetValue(Hashtable metrics, ICodeMetricProvider metric, LanguageElement element)
		{
			if (metrics.ContainsKey(element))
				return (int)metrics[element];

			int val = metric.GetValue(element);
			metrics.Add(element, val);
			return val;
		}

		public int GetValue(ICodeMetricProvider metric, LanguageElement element)
		{
			if (metric == null)
				throw new ArgumentNullException("metric");

			if (element == null)
				throw new ArgumentNullException("element");

			Hashtable metrics = null;
			// The inner table for a provider is created on first use and registered under that
			// provider.
			if (Cache.ContainsKey(metric))
				metrics = (Hashtable)Cache[metric];

			if (metrics == null)
			{
				metrics = new Hashtable();
				Cache.Add(metric, metrics);
			}

			return GetValue(metrics, metric, element);
		}

		public void Clear()
		{
			if (_Cache == null)
				return;

			_Cache.Clear();
			// Setting the field to null lets the Cache property build a fresh table on its next
			// access.
			_Cache = null;
		}
	}
}
