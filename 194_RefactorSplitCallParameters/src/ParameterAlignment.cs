/*
 * Chooses indenting wrapped arguments from the call or first argument.
 */
namespace Refactor_SplitCallParameters {
	public enum ParameterAlignment {
		WithMethod = 0,
		WithParam = 1,
	}
}
