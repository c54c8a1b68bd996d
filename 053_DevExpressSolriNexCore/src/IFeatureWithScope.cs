/*
 * Adds a read-only scope string to IFeature, hidden from IntelliSense browsing.
 */
using System.ComponentModel;

namespace DevExpress.SolriNex.Core
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IFeatureWithScope : IFeature
	{
		string Scope { get; }
	}
}
