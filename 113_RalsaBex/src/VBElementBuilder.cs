using DevExpress.SolriNex.StructuralParser;

namespace RalsaBex
{
	/// <summary>
	/// Builds elements for Visual Basic code: the model's elements, as the language's code
	/// generator writes them.
	/// </summary>
	public class VBElementBuilder : ElementBuilder
	{
	}
}
