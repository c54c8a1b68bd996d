using DevExpress.SolriNex.StructuralParser;

namespace RallaTo
{
	/// <summary>
	/// The C# code generator: hands each element to the C# generator of its kind.
	/// </summary>
	public class CSharpCodeGen : CodeGen
	{
		public CSharpCodeGen()
		{
		}
		public CSharpCodeGen(CodeGenOptions options)
			: base(options)
		{
		}
		protected override ExpressionCodeGenBase CreateExpressionGen()
		{
			return new CSharpExpressionCodeGen(this);
		}
		protected override MemberCodeGenBase CreateMemberGen()
		{
			return new CSharpMemberCodeGen(this);
		}
		protected override StatementCodeGenBase CreateStatementGen()
		{
			return new CSharpStatementCodeGen(this);
		}
		protected override SupportElementCodeGenBase CreateSupportElementGen()
		{
			return new CSharpSupportElementCodeGen(this);
		}
		protected override TypeDeclarationCodeGenBase CreateTypeDeclarationGen()
		{
			return new CSharpTypeDeclarationCodeGen(this);
		}
		protected override XmlCodeGenBase CreateXmlGen()
		{
			return new CSharpXmlCodeGen(this);
		}
		/// <summary>
		/// The markup of XML doc comments.
		/// </summary>
		protected override HtmlXmlCodeGenBase CreateHtmlXmlGen()
		{
			return new HtmlXmlCodeGenBase(this);
		}
		protected override NamespaceReferenceGenBase CreateNamespaceReferenceGen()
		{
			return new CSharpNamespaceReferenceGen(this);
		}
		protected override NamespaceGenBase CreateNamespaceGen()
		{
			return new CSharpNamespaceGen(this);
		}

		/// <summary>
		/// Writes "{", the element's nodes one level in, and "}"; a constructor's initializer
		/// stands in its header instead.
		/// </summary>
		internal void GenerateBlock(LanguageElement element)
		{
			// A body given as the text of a braced block (a statement's block copied as it stands) is the block.
			SnippetCodeStatement snippet = element.Nodes.Count == 1 ? element.Nodes[0] as SnippetCodeStatement : null;
			if (snippet != null && snippet.Code.TrimStart().StartsWith("{"))
			{
				GenerateElement(snippet);
				return;
			}
			Code.WriteLine("{");
			Code.IncreaseIndent();
			foreach (LanguageElement node in element.Nodes)
				if (!(node is ConstructorInitializer))
					GenerateElement(node);
			Code.DecreaseIndent();
			Code.WriteLine("}");
		}
	}

	public class CSharpNamespaceGen : NamespaceGenBase
	{
		public CSharpNamespaceGen(CodeGen codeGen) : base(codeGen)
		{
		}
		protected override void GenerateNamespace(Namespace element)
		{
			Code.WriteLine("namespace " + element.Name);
			((CSharpCodeGen)CodeGen).GenerateBlock(element);
		}
	}

	public class CSharpNamespaceReferenceGen : NamespaceReferenceGenBase
	{
		public CSharpNamespaceReferenceGen(CodeGen codeGen) : base(codeGen)
		{
		}
		protected override void GenerateExternAlias(ExternAlias element)
		{
			Code.WriteLine("extern alias " + element.Name + ";");
		}
		protected override void GenerateNamespaceReference(NamespaceReference element)
		{
			Code.Write("using ");
			if (element.IsAlias)
				Code.Write(element.AliasName + " = ");
			Code.WriteLine(element.Name + ";");
		}
	}

	/// <summary>
	/// Writes an XML doc comment with the C# marker "///" before each line.
	/// </summary>
	public class CSharpXmlCodeGen : XmlCodeGenBase
	{
		public CSharpXmlCodeGen(CodeGen codeGen) : base(codeGen)
		{
		}
		protected override void GenerateXmlPrefix()
		{
			Code.Write("///");
		}
	}

	/// <summary>
	/// Writes comments ("// text", "/* text */") and attribute sections ("[Name(args)]").
	/// </summary>
	public class CSharpSupportElementCodeGen : SupportElementCodeGenBase
	{
		public CSharpSupportElementCodeGen(CodeGen codeGen) : base(codeGen)
		{
		}
		public override bool GenerateElement(LanguageElement element)
		{
			Comment comment = element as Comment;
			if (comment != null)
			{
				if (comment.CommentType == CommentType.SingleLine)
					Code.WriteLine("// " + comment.Name);
				else
					Code.WriteLine("/* " + comment.Name + " */");
				return true;
			}
			AttributeSection section = element as AttributeSection;
			if (section != null)
			{
				Code.Write("[");
				GenerateElementCollection(section.Nodes, ", ");
				Code.WriteLine("]");
				return true;
			}
			Attribute attribute = element as Attribute;
			if (attribute == null)
				return false;
			if (attribute.Qualifier != null)
			{
				CodeGen.GenerateElement(attribute.Qualifier);
				Code.Write(".");
			}
			Code.Write(attribute.Name);
			if (attribute.Arguments.Count > 0)
			{
				Code.Write("(");
				GenerateElementCollection(attribute.Arguments, ", ");
				Code.Write(")");
			}
			return true;
		}
	}
}
