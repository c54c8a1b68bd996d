/*
 * Lists three promotable kinds; None, listed first, is zero and the default value.
 */
namespace Refactor_PromoteToParameter
{
	public enum PromoteToParameterType
	{
		None,
		FieldReference,
		LocalDeclaration,
		PrimitiveExpression
	}
}
