/*
 * Names the two branches of a condition, true or false.
 */
namespace DevExpress.Refactor.Core
{
	internal enum ConditionBranchKind
	{
		TrueBranch,
		FalseBranch
	}
}
