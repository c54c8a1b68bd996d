/*
 * Defines the call forms that method-call replacement handles, and a delegate deciding whether two
 * call ranges match.
 */
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;

namespace DevExpress.Refactor.MethodCallReplacement
{
#pragma warning disable 1591
	public enum CallObjectType {
		MethodCall,
		MethodCallExpression,
		ObjectCreationExpressions
	}
#pragma warning restore 1591

	public delegate bool CompareMethodCallsHandler(MethodCallRange firstCall, MethodCallRange secondCall);
}
