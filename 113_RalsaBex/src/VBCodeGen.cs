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
		protected override XmlCodeGenBase CreateXmlGen()
		{
			return new VBXmlCodeGen(this);
		}
		protected override NamespaceReferenceGenBase CreateNamespaceReferenceGen()
		{
			return new VBNamespaceReferenceGen(this);
		}
		protected override NamespaceGenBase CreateNamespaceGen()
		{
			return new VBNamespaceGen(this);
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
