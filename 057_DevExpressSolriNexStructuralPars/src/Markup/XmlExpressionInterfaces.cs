namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// An XML literal of VB code; its children are the XML nodes it holds.
	/// </summary>
	public interface IXmlExpression : IExpression
	{
	}

	/// <summary>
	/// An access to child elements of XML ("doc.&lt;item&gt;").
	/// </summary>
	public interface IXmlElementReferenceExpression : IElementReferenceExpression
	{
	}

	/// <summary>
	/// An access to an attribute of XML ("item.@name").
	/// </summary>
	public interface IXmlAttributeReferenceExpression : IElementReferenceExpression
	{
	}

	/// <summary>
	/// The GetXmlNamespace operator of VB.
	/// </summary>
	public interface IGetXmlNamespaceOperator : IMethodCallExpression
	{
	}

	/// <summary>
	/// An import of an XML namespace prefix ("Imports &lt;xmlns:p="..."&gt;").
	/// </summary>
	public interface IXmlNamespaceReference : INamespaceReference
	{
	}
}
