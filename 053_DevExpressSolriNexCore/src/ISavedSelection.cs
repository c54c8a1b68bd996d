/*
 * Declares a disposable saved selection that can be restored in its TextView.
 */
using System;

namespace DevExpress.SolriNex.Core
{
	public interface ISavedSelection : IDisposable
	{
		void Restore();
		TextView TextView { get; }
	}
}
