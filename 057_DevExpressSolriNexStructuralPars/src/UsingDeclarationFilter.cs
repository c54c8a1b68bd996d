namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Passes the using (imports) declarations, and the methods, properties, types and namespaces
	/// that bound the scope of the declarations above them, as a walk up the tree meets them.
	/// </summary>
	public class UsingDeclarationFilter : ElementFilterBase
	{
		public override bool Apply(IElement element)
		{
			if (element is IUsingDeclarationStatement || element is INamespaceReference)
				return true;
			return element is IMethodElement || element is IPropertyElement || element is ITypeElement || element is INamespaceElement;
		}
	}
}
