using DevExpress.SolriNex.StructuralParser;

namespace RalsaBex
{
	/// <summary>
	/// The Visual Basic code generator: hands each element to the Visual Basic generator of its
	/// kind.
	/// </summary>
	public class VBCodeGen : CodeGen
	{
		public VBCodeGen()
		{
		}
		public VBCodeGen(CodeGenOptions options)
			: base(options)
		{
		}
		protected override ExpressionCodeGenBase CreateExpressionGen()
		{
			return new VBExpressionCodeGen(this);
		}
		protected override StatementCodeGenBase CreateStatementGen()
		{
			return new VBStatementCodeGen(this);
		}
		protected override MemberCodeGenBase CreateMemberGen()
		{
			return new VBMemberCodeGen(this);
		}
		protected override TypeDeclarationCodeGenBase CreateTypeDeclarationGen()
		{
			return new VBTypeDeclarationCodeGen(this);
		}
		protected override SupportElementCodeGenBase CreateSupportElementGen()
		{
			return new VBSupportElementCodeGen(this);
		}
		protected override XmlCodeGenBase CreateXmlGen()
		{
			return new VBXmlCodeGen(this);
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
			return new VBNamespaceReferenceGen(this);
		}
		protected override NamespaceGenBase CreateNamespaceGen()
		{
			return new VBNamespaceGen(this);
		}

		/// <summary>
		/// Writes the element's nodes one level in, then the line that ends the block ("End If", "Next", ...);
		/// none when end is null.
		/// </summary>
		internal void GenerateBlock(LanguageElement element, string end)
		{
			Code.IncreaseIndent();
			foreach (LanguageElement node in element.Nodes)
				if (!(node is ConstructorInitializer))
					GenerateElement(node);
			Code.DecreaseIndent();
			if (end != null)
				Code.WriteLine(end);
		}
	}

	/// <summary>
	/// Writes comments ("' text") and attribute blocks ("&lt;Name(args)&gt; _").
	/// </summary>
	public class VBSupportElementCodeGen : SupportElementCodeGenBase
	{
		public VBSupportElementCodeGen(CodeGen codeGen) : base(codeGen)
		{
		}
		public override bool GenerateElement(LanguageElement element)
		{
			Comment comment = element as Comment;
			if (comment != null)
			{
				foreach (string line in (comment.Name ?? string.Empty).Replace("\r\n", "\n").Split('\n'))
					Code.WriteLine("' " + line);
				return true;
			}
			AttributeSection section = element as AttributeSection;
			if (section != null)
			{
				Code.Write("<");
				GenerateElementCollection(section.Nodes, ", ");
				// The declaration follows on the next line of the same statement.
				Code.WriteLine("> _");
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

	/// <summary>
	/// Writes an Imports statement; Visual Basic has no extern alias.
	/// </summary>
	public class VBNamespaceReferenceGen : NamespaceReferenceGenBase
	{
		public VBNamespaceReferenceGen(CodeGen codeGen) : base(codeGen)
		{
		}
		protected override void GenerateExternAlias(ExternAlias element)
		{
		}
		protected override void GenerateNamespaceReference(NamespaceReference element)
		{
			Code.Write("Imports ");
			if (element.IsAlias)
				Code.Write(element.AliasName + " = ");
			Code.WriteLine(element.Name);
		}
	}
}
