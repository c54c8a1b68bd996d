/*
 * Declares a plain four-member enumeration with no behavior of its own.
 */
namespace Refactor_OptimizeUsings {
	public enum RemoveTypeMethod { OnlyCurrent, Automatic, Manual, Scope }
}
