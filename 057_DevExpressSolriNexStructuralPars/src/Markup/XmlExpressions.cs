/*
 * Holds VB's XML language forms as full tree nodes: XML literals, the element and attribute axes,
 * and the GetXmlNamespace operator. Each type reuses a base node for its parts: Expression,
 * ElementReferenceExpression or MethodCallExpression. On top of that, a type adds at most one
 * value, the element axis's reference type. Each Clone creates an empty node of the same runtime
 * type and lets CloneDataFrom copy into it, so a copy keeps its element type.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A VB XML literal (Dim x = &lt;a&gt;&lt;/a&gt;): its markup is its nodes.
	/// </summary>
	[Serializable]
	public class XmlExpression : Expression, IXmlExpression
	{
		public XmlExpression()
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			XmlExpression result = new XmlExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.VbXmlExpression; }
		}
	}

	/// <summary>
	/// VB's XML element axis: x.&lt;name&gt;, or x...&lt;name&gt; (descendants) when its reference
	/// type is TripleDot.
	/// </summary>
	[Serializable]
	public class XmlElementReferenceExpression : ElementReferenceExpression, IXmlElementReferenceExpression
	{
		/// <summary>
		/// Left at its enum's zero value by the parameterless constructor. Unlike the compact
		/// node's, it can be changed afterwards through the setter.
		/// </summary>
		XmlReferenceType _XmlReferenceType;

		public XmlElementReferenceExpression()
		{
		}
		public XmlElementReferenceExpression(Expression qualifier, string name, SourceRange nameRange, XmlReferenceType referenceType)
			: base(qualifier, name, nameRange)
		{
			_XmlReferenceType = referenceType;
		}
		/// <summary>
		/// Base data is copied first. The reference type is taken only from a source of this same
		/// type and is otherwise left as it was.
		/// </summary>
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			XmlElementReferenceExpression reference = source as XmlElementReferenceExpression;
			if (reference != null)
				_XmlReferenceType = reference._XmlReferenceType;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			XmlElementReferenceExpression result = new XmlElementReferenceExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public XmlReferenceType XmlReferenceType
		{
			get { return _XmlReferenceType; }
			set { _XmlReferenceType = value; }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.XmlElementReference; }
		}
	}

	/// <summary>
	/// VB's XML attribute axis: x.@name.
	/// </summary>
	[Serializable]
	public class XmlAttributeReferenceExpression : ElementReferenceExpression, IXmlAttributeReferenceExpression
	{
		public XmlAttributeReferenceExpression()
		{
		}
		/// <summary>
		/// Qualifier, name and name range all go to the base constructor; the attribute axis adds
		/// no state of its own.
		/// </summary>
		public XmlAttributeReferenceExpression(Expression qualifier, string name, SourceRange nameRange)
			: base(qualifier, name, nameRange)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			XmlAttributeReferenceExpression result = new XmlAttributeReferenceExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.XmlAttributeReference; }
		}
	}

	/// <summary>
	/// VB's GetXmlNamespace(prefix): a call whose argument is the prefix.
	/// </summary>
	[Serializable]
	public class GetXmlNamespaceOperator : MethodCallExpression, IGetXmlNamespaceOperator
	{
		/// <summary>
		/// Has no state beyond the call's: the prefix lives in the argument list that the base
		/// keeps.
		/// </summary>
		public GetXmlNamespaceOperator()
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			GetXmlNamespaceOperator result = new GetXmlNamespaceOperator();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.GetXmlNamespaceOperator; }
		}
	}
}
