/*
 * Names the two forms, Disjunctive and Conjuctive, for a logical function.
 */
namespace Refactor_Engine
{
	public enum LogicalFunctionForm
	{
		Disjunctive,
		Conjuctive
	}
}
