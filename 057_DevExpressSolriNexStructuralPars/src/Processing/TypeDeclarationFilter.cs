using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Common.Processing
{
	/// <summary>
	/// Passes the declarations of types (classes, structs, interfaces, enums, delegates), source or
	/// metadata alike.
	/// </summary>
	public class TypeDeclarationFilter : IElementFilter
	{
		public bool Apply(IElement element)
		{
			return element is ITypeElement;
		}

		public bool SkipChildren(IElement element)
		{
			return false;
		}
	}
}
