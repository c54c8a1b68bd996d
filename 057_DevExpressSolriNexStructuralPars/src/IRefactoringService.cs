/*
 * Declares reference lookups inside a scope. Three take LanguageElement and return ArrayList, and
 * FindAllReferences takes IElement and returns IElementCollection.
 */
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	public interface IRefactoringService
	{
		ArrayList FindAllLocalReferences(LanguageElement scope, LanguageElement element);
		ArrayList FindAllFieldReferences(LanguageElement scope, LanguageElement element);
		ArrayList FindAllMethodReferences(LanguageElement scope, string name, int count);
		IElementCollection FindAllReferences(IElement scope, IElement declaration);
	}
}
