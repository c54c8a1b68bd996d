using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The HTML tag that an element's name stands for.
	/// </summary>
	public enum HtmlElementType
	{
		Unknown,
		Html
	}

	/// <summary>
	/// The attributes of a tag, found by position or by name (names compare ignoring case). The
	/// collection that a tag hands out adds to and removes from the tag itself.
	/// </summary>
	[Serializable]
	public class HtmlAttributeCollection : NodeList, IHtmlAttributeCollection
	{
		LanguageElement _Owner;

		public HtmlAttributeCollection()
		{
		}
		internal HtmlAttributeCollection(LanguageElement owner)
		{
			for (int i = 0; i < owner.DetailNodeCount; i++)
				if (owner.DetailNodes[i] is HtmlAttribute)
					base.Add(owner.DetailNodes[i]);
			_Owner = owner;
		}
		protected override NodeList CreateInstance()
		{
			return new HtmlAttributeCollection();
		}
		public override int Add(object value)
		{
			if (_Owner != null)
				_Owner.AddDetailNode((LanguageElement)value);
			return base.Add(value);
		}
		public override void Remove(object value)
		{
			if (_Owner != null)
				_Owner.RemoveDetailNode((LanguageElement)value);
			base.Remove(value);
		}
		public int Add(HtmlAttribute attribute)
		{
			return Add((object)attribute);
		}
		public new HtmlAttribute this[int index]
		{
			get { return (HtmlAttribute)base[index]; }
		}
		/// <summary>
		/// The first attribute of that name, or null.
		/// </summary>
		public HtmlAttribute this[string name]
		{
			get
			{
				foreach (HtmlAttribute attribute in this)
					if (String.Compare(attribute.Name, name, true) == 0)
						return attribute;
				return null;
			}
		}
		int IHtmlAttributeCollection.IndexOf(IHtmlAttribute attribute)
		{
			return IndexOf(attribute);
		}
		IHtmlAttribute IHtmlAttributeCollection.this[int index]
		{
			get { return this[index]; }
		}
	}

	/// <summary>
	/// The nodes of an HTML element.
	/// </summary>
	[Serializable]
	public class HtmlElementCollection : NodeList
	{
		protected override NodeList CreateInstance()
		{
			return new HtmlElementCollection();
		}
	}

	/// <summary>
	/// A tag of an HTML, ASP.NET or XAML page. Its attributes are its detail nodes, what stands
	/// between its open and close tags (the inner range) its nodes.
	/// </summary>
	[Serializable]
	public class HtmlElement : XmlElement, IHtmlElement
	{
		SourceRange _InnerRange = SourceRange.Empty;
		SourceRange _CloseTagNameRange = SourceRange.Empty;
		bool _HasCloseTag;
		bool _IsEmptyTag;

		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			HtmlElement element = source as HtmlElement;
			if (element == null)
				return;
			_InnerRange = new SourceRange(element._InnerRange);
			_CloseTagNameRange = new SourceRange(element._CloseTagNameRange);
			_HasCloseTag = element._HasCloseTag;
			_IsEmptyTag = element._IsEmptyTag;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			HtmlElement result = new HtmlElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.HtmlElement; }
		}

		/// <summary>
		/// Adds an attribute of that name and value after the others.
		/// </summary>
		public void AddAttribute(string name, string value)
		{
			HtmlAttribute attribute = new HtmlAttribute();
			attribute.Name = name;
			attribute.Value = value;
			AddDetailNode(attribute);
		}
		public HtmlAttribute GetAttribute(string name)
		{
			return Attributes[name];
		}
		protected string GetAttributeValue(string name)
		{
			HtmlAttribute attribute = GetAttribute(name);
			return attribute == null ? null : attribute.Value;
		}
		protected void SetAttributeValue(string name, string value)
		{
			HtmlAttribute attribute = GetAttribute(name);
			if (attribute == null)
				AddAttribute(name, value);
			else
				attribute.Value = value;
		}

		/// <summary>
		/// The attributes, in the order they stand; adding or removing one there changes the tag.
		/// </summary>
		public HtmlAttributeCollection Attributes
		{
			get { return new HtmlAttributeCollection(this); }
		}
		IHtmlAttributeCollection IHtmlElement.Attributes
		{
			get { return Attributes; }
		}
		public bool HasAttributes
		{
			get { return Attributes.Count > 0; }
		}
		public LanguageElement LastDetail
		{
			get { return DetailNodeCount == 0 ? null : DetailNodes[DetailNodeCount - 1] as LanguageElement; }
		}
		public HtmlElementType HtmlElementType
		{
			get { return String.Compare(Name, "html", true) == 0 ? HtmlElementType.Html : HtmlElementType.Unknown; }
		}
		/// <summary>
		/// What stands between the end of the open tag and the start of the close tag.
		/// </summary>
		public SourceRange InnerRange
		{
			get { return _InnerRange; }
			set { _InnerRange = value; }
		}
		public SourceRange CloseTagNameRange
		{
			get { return _CloseTagNameRange; }
			set { _CloseTagNameRange = value; }
		}
		public bool HasCloseTag
		{
			get { return _HasCloseTag; }
			set { _HasCloseTag = value; }
		}
		/// <summary>
		/// A tag closed in itself ("&lt;br/&gt;").
		/// </summary>
		public bool IsEmptyTag
		{
			get { return _IsEmptyTag; }
			set { _IsEmptyTag = value; }
		}
	}

	/// <summary>
	/// An attribute of an HTML tag. A style attribute holds the CSS declarations of its value as
	/// nodes; an event attribute of a server control tells the language of its handler.
	/// </summary>
	[Serializable]
	public partial class HtmlAttribute : XmlAttribute
	{
		// A built attribute is written in double quotes; the parser sets what it reads.
		QuoteType _AttributeQuoteType = QuoteType.DoubleQuote;
		DotNetLanguageType _ScriptLanguage;

		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			HtmlAttribute attribute = source as HtmlAttribute;
			if (attribute == null)
				return;
			_AttributeQuoteType = attribute._AttributeQuoteType;
			_ScriptLanguage = attribute._ScriptLanguage;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			HtmlAttribute result = new HtmlAttribute();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.HtmlAttribute; }
		}
		public QuoteType AttributeQuoteType
		{
			get { return _AttributeQuoteType; }
			set { _AttributeQuoteType = value; }
		}
		public DotNetLanguageType ScriptLanguage
		{
			get { return _ScriptLanguage; }
			set { _ScriptLanguage = value; }
		}
		public CssPropertyDeclarationCollection StyleProperties
		{
			get
			{
				CssPropertyDeclarationCollection result = new CssPropertyDeclarationCollection();
				for (int i = 0; i < NodeCount; i++)
				{
					CssPropertyDeclaration declaration = Nodes[i] as CssPropertyDeclaration;
					if (declaration != null)
						result.Add(declaration);
				}
				return result;
			}
		}
	}

	/// <summary>
	/// Text between HTML tags.
	/// </summary>
	[Serializable]
	public class HtmlText : XmlText
	{
		public override BaseElement Clone(ElementCloneOptions options)
		{
			HtmlText result = new HtmlText();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.HtmlText; }
		}
	}

	/// <summary>
	/// A tag of a server control ("asp:Button"): a prefix and a tag name.
	/// </summary>
	[Serializable]
	public class ServerControlElement : HtmlElement
	{
		public override BaseElement Clone(ElementCloneOptions options)
		{
			ServerControlElement result = new ServerControlElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.ServerControlElement; }
		}
		public override XmlNodeType XmlNodeType
		{
			get { return XmlNodeType.HtmlServerControl; }
		}
		int PrefixLength
		{
			get { return Name == null ? -1 : Name.IndexOf(':'); }
		}
		/// <summary>
		/// The part of the name in front of the colon, or empty.
		/// </summary>
		public string TagPrefix
		{
			get { return PrefixLength < 0 ? String.Empty : Name.Substring(0, PrefixLength); }
		}
		/// <summary>
		/// The part of the name after the colon.
		/// </summary>
		public string TagName
		{
			get { return PrefixLength < 0 ? Name : Name.Substring(PrefixLength + 1); }
		}
		/// <summary>
		/// Where the tag name stands in the open tag, after the prefix and its colon.
		/// </summary>
		public SourceRange TagNameRange
		{
			get
			{
				SourceRange nameRange = NameRange;
				if (PrefixLength < 0 || nameRange.IsEmpty)
					return nameRange;
				return new SourceRange(nameRange.Start.Line, nameRange.Start.Offset + PrefixLength + 1, nameRange.End.Line, nameRange.End.Offset);
			}
		}
	}

	/// <summary>
	/// A script block of a page; its text is the code it holds.
	/// </summary>
	[Serializable]
	public partial class HtmlScriptDefinition : HtmlElement
	{
		string _ScriptText = String.Empty;
		DotNetLanguageType _Language;

		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			HtmlScriptDefinition script = source as HtmlScriptDefinition;
			if (script == null)
				return;
			_ScriptText = script._ScriptText;
			_Language = script._Language;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			HtmlScriptDefinition result = new HtmlScriptDefinition();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.HtmlScript; }
		}
		public string ScriptText
		{
			get { return _ScriptText; }
			set { _ScriptText = value == null ? String.Empty : value; }
		}
		public DotNetLanguageType Language
		{
			get { return _Language; }
			set { _Language = value; }
		}
	}

	/// <summary>
	/// A style block of a page; its nodes are the style sheets it holds, its text the rules as
	/// written and TextRange where that text stands.
	/// </summary>
	[Serializable]
	public class HtmlStyleDefinition : HtmlElement
	{
		string _StyleText = String.Empty;
		SourceRange _TextRange = SourceRange.Empty;

		public HtmlStyleDefinition()
		{
			Name = "style";
		}

		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			HtmlStyleDefinition style = source as HtmlStyleDefinition;
			if (style == null)
				return;
			_StyleText = style._StyleText;
			_TextRange = style._TextRange;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			HtmlStyleDefinition result = new HtmlStyleDefinition();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.HtmlStyle; }
		}
		public string StyleText
		{
			get { return _StyleText; }
			set { _StyleText = value == null ? String.Empty : value; }
		}
		public SourceRange TextRange
		{
			get { return _TextRange; }
			set { _TextRange = value; }
		}
	}
}
