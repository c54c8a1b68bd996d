/*
 * Operations on a return parameter, from none to inner changes.
 */
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.Refactor.MethodCallReplacement
{
	public enum ReturnParamOperation
	{
		None,
		TakeParameter,
		PutParameter,
		ChangeParameters,
		InnerChanging
	}
}
