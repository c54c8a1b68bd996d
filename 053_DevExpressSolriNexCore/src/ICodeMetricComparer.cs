using System.Collections;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Orders language elements by the metric of its provider.
	/// </summary>
	public interface ICodeMetricComparer : IComparer
	{
		ICodeMetricProvider Provider { get; }
	}
}
