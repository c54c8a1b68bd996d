using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// What an XML node of the markup and document models stands for.
	/// </summary>
	public enum XmlNodeType
	{
		None,
		Document,
		DocumentFragment,
		RootTag,
		StartElement,
		EndElement,
		Text,
		Whitespace,
		Comment,
		CharacterData,
		CharReference,
		Reference,
		ProcessingInstruction,
		XmlDeclaration,
		Markup,
		ElementDecl,
		AttributeDecl,
		AttributeListDecl,
		EntityDecl,
		NotationDecl,
		Notation,
		ExternalPublicID,
		ExternalSystemID,
		FreeText,
		FreeTextContainer,
		HtmlServerControl,
		HtmlForeignElement,
		Deprecated
	}

	public interface IBaseXmlNode : IXmlNode
	{
	}

	public interface IXmlElement : IXmlNode
	{
	}

	/// <summary>
	/// A node of XML text: a tag, an attribute or text of a document comment, an HTML page or an XML
	/// file. The node resolves to the code element that it names.
	/// </summary>
	[Serializable]
	public abstract class XmlNode : LanguageElement, IXmlNode
	{
		public virtual IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			return resolver.Resolve(this);
		}
	}

	/// <summary>
	/// An XML node that tells its kind of XML construct.
	/// </summary>
	[Serializable]
	public abstract class BaseXmlNode : XmlNode, IBaseXmlNode
	{
		public abstract XmlNodeType XmlNodeType { get; }
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.XmlDocElement; }
		}
	}

	/// <summary>
	/// A tag; its attributes are its detail nodes, its content its nodes.
	/// </summary>
	[Serializable]
	public class XmlElement : BaseXmlNode, IXmlElement
	{
		static readonly string[] _TagNames = new string[] { "summary", "param", "seealso", "returns", "c", "code", "list",
			"item", "para", "paramref", "description", "include", "example", "exception", "permission", "value", "remarks" };
		static readonly XmlElementType[] _TagTypes = new XmlElementType[] { XmlElementType.Summary, XmlElementType.Param,
			XmlElementType.SeeAlso, XmlElementType.Returns, XmlElementType.FormattedSingleLineCode,
			XmlElementType.FormattedMultiLineCode, XmlElementType.List, XmlElementType.Item, XmlElementType.Paragraph,
			XmlElementType.ParamRef, XmlElementType.Description, XmlElementType.Include, XmlElementType.Example,
			XmlElementType.Exception, XmlElementType.Permission, XmlElementType.Value, XmlElementType.Remarks };

		public XmlElement()
		{
		}
		public XmlElement(string name)
		{
			Name = name;
		}

		public override BaseElement Clone(ElementCloneOptions options)
		{
			XmlElement result = new XmlElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override XmlNodeType XmlNodeType
		{
			get { return XmlNodeType.StartElement; }
		}
		/// <summary>
		/// The document-comment tag that the name stands for; a name that is none of them is Unknown.
		/// </summary>
		public XmlElementType XmlElementType
		{
			get
			{
				string name = Name;
				if (String.IsNullOrEmpty(name))
					return XmlElementType.Unknown;
				int index = Array.IndexOf(_TagNames, name.ToLower());
				return index < 0 ? XmlElementType.Unknown : _TagTypes[index];
			}
		}
		public NodeList XmlAttributes
		{
			get { return DetailNodes; }
		}
	}

	/// <summary>
	/// An attribute of a tag: its name, its value and where the value stands.
	/// </summary>
	[Serializable]
	public class XmlAttribute : XmlNode, IXmlAttribute
	{
		string _Value = String.Empty;
		SourceRange _ValueRange = SourceRange.Empty;

		public XmlAttribute()
		{
		}
		public XmlAttribute(string name)
		{
			Name = name;
		}

		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			XmlAttribute attribute = source as XmlAttribute;
			if (attribute == null)
				return;
			_Value = attribute._Value;
			_ValueRange = new SourceRange(attribute._ValueRange);
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			XmlAttribute result = new XmlAttribute();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.XmlDocAttribute; }
		}
		public string Value
		{
			get { return _Value; }
			set { _Value = value == null ? String.Empty : value; }
		}
		public SourceRange ValueRange
		{
			get { return _ValueRange; }
			set { _ValueRange = value; }
		}
	}

	/// <summary>
	/// Text between tags.
	/// </summary>
	[Serializable]
	public class XmlText : BaseXmlNode
	{
		string _Text = String.Empty;

		public XmlText()
		{
		}
		public XmlText(string text)
		{
			Text = text;
		}

		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			XmlText text = source as XmlText;
			if (text != null)
				_Text = text._Text;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			XmlText result = new XmlText();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override XmlNodeType XmlNodeType
		{
			get { return XmlNodeType.Text; }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.XmlDocText; }
		}
		public string Text
		{
			get { return _Text; }
			set { _Text = value == null ? String.Empty : value; }
		}
	}
}
