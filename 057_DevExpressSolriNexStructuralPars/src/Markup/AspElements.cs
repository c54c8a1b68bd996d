using System;

namespace DevExpress.SolriNex.StructuralParser
{
	public interface IAspCodeEmbedding : IXmlNode
	{
	}

	/// <summary>
	/// A directive of an ASP.NET page ("&lt;%@ Name attributes %&gt;"); what it sets is held in its
	/// attributes.
	/// </summary>
	[Serializable]
	public class AspDirective : HtmlElement
	{
		public override BaseElement Clone(ElementCloneOptions options)
		{
			AspDirective result = new AspDirective();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.AspDirective; }
		}
	}

	/// <summary>
	/// The Page directive.
	/// </summary>
	[Serializable]
	public class PageDirective : AspDirective
	{
		public override BaseElement Clone(ElementCloneOptions options)
		{
			PageDirective result = new PageDirective();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.PageDirective; }
		}
		public string MasterPageFile
		{
			get { return GetAttributeValue("MasterPageFile") ?? String.Empty; }
			set { SetAttributeValue("MasterPageFile", value); }
		}
		public string CodeFile
		{
			get { return GetAttributeValue("CodeFile"); }
			set { SetAttributeValue("CodeFile", value); }
		}
	}

	/// <summary>
	/// The Control directive of a user control.
	/// </summary>
	[Serializable]
	public class ControlDirective : AspDirective
	{
		public override BaseElement Clone(ElementCloneOptions options)
		{
			ControlDirective result = new ControlDirective();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.ControlDirective; }
		}
	}

	/// <summary>
	/// An asp:ContentPlaceHolder of a master page: the region that a content page fills.
	/// </summary>
	[Serializable]
	public class ContentPlaceHolder : ServerControlElement
	{
		public override BaseElement Clone(ElementCloneOptions options)
		{
			ContentPlaceHolder result = new ContentPlaceHolder();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.ContentPlaceHolder; }
		}
	}

	/// <summary>
	/// The Register directive: the tag prefix that names the controls of an assembly and namespace,
	/// or a user control's tag.
	/// </summary>
	[Serializable]
	public class RegisterDirective : AspDirective
	{
		public RegisterDirective()
		{
			Name = "Register";
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			RegisterDirective result = new RegisterDirective();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.RegisterDirective; }
		}
		public string TagPrefix
		{
			get { return GetAttributeValue("TagPrefix"); }
		}
		public string TagName
		{
			get { return GetAttributeValue("TagName"); }
		}
		public string Assembly
		{
			get { return GetAttributeValue("Assembly"); }
		}
		public string Namespace
		{
			get { return GetAttributeValue("Namespace"); }
		}
	}

	/// <summary>
	/// The Import directive: a namespace that the page's code uses.
	/// </summary>
	[Serializable]
	public class AspImportDirective : AspDirective
	{
		public override BaseElement Clone(ElementCloneOptions options)
		{
			AspImportDirective result = new AspImportDirective();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.AspImportDirective; }
		}
		public string Namespace
		{
			get { return GetAttributeValue("Namespace"); }
		}
	}

	/// <summary>
	/// Code embedded in a page ("&lt;% code %&gt;"); the code's elements are its detail nodes.
	/// </summary>
	[Serializable]
	public class AspCodeEmbedding : XmlNode, IAspCodeEmbedding
	{
		string _Code = String.Empty;

		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			AspCodeEmbedding embedding = source as AspCodeEmbedding;
			if (embedding != null)
				_Code = embedding._Code;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			AspCodeEmbedding result = new AspCodeEmbedding();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.AspCodeEmbedding; }
		}
		/// <summary>
		/// The text between the delimiters, such as "= value" for an expression embedding.
		/// </summary>
		public string Code
		{
			get { return _Code; }
			set { _Code = value == null ? String.Empty : value; }
		}
	}
}
