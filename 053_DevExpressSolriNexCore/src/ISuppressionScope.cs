/*
 * Declares a suppression scope's string form and its parent scopes.
 */
using System.Collections.Generic;

namespace DevExpress.SolriNex.Core
{
	public interface ISuppressionScope
	{
		string GetScopeString();
		IEnumerable<ISuppressionScope>	GetParentScopes				();
	}
}
