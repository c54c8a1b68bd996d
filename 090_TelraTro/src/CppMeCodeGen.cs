/*
 * Specializes the C++ generator by handing back its own member, expression and type-declaration
 * generators from the three factory overrides; both constructors only forward to the base.
 */
using DevExpress.SolriNex.StructuralParser;

namespace TelraTro
{
	public class CppMeCodeGen : CppCodeGen
	{
		public CppMeCodeGen() : base()
		{
		}

		public CppMeCodeGen(CodeGenOptions options) : base(options)
		{
		}

		protected override MemberCodeGenBase CreateMemberGen()
		{
			return new CppMeMemberCodeGen(this);
		}

		protected override ExpressionCodeGenBase CreateExpressionGen()
		{
			return new CppMeExpressionCodeGen(this);
		}

		protected override  TypeDeclarationCodeGenBase CreateTypeDeclarationGen()
		{
			return new CppMeTypeDeclarationCodeGen(this);
		}
	}
}
