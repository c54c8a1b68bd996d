/*
 * Replaces the managed type keywords of the base generator with "__gc class", "__gc struct", "__gc
 * __interface", "__value class" and "__value struct". The generic header, visibility, ancestor
 * list and braced body still come from the inherited GenerateManagedTypeDeclaration. Both
 * interface kinds map to the same "__gc __interface" keyword.
 */
using DevExpress.SolriNex.StructuralParser;

namespace TelraTro
{
	public class CppMeTypeDeclarationCodeGen : CppTypeDeclarationCodeGen
	{
		public CppMeTypeDeclarationCodeGen(CodeGen codeGen) : base(codeGen)
		{
		}

		protected override void GenerateManagedClassDeclaration(ManagedClass type)
		{
			this.GenerateManagedTypeDeclaration(type, "__gc class");
		}

		protected override void GenerateManagedStructDeclaration(ManagedStruct type)
		{
			this.GenerateManagedTypeDeclaration(type, "__gc struct");
		}

		protected override void GenerateInterfaceClassDeclaration(InterfaceClass type)
		{
			GenerateManagedTypeDeclaration(type, "__gc __interface");
		}

		protected override void GenerateInterfaceStructDeclaration(InterfaceStruct type)
		{
			GenerateManagedTypeDeclaration(type, "__gc __interface");
		}

		protected override void GenerateValueClassDeclaration(ValueClass type)
		{
			GenerateManagedTypeDeclaration(type, "__value class");
		}

		protected override void GenerateValueStructDeclaration(ValueStruct type)
		{
			GenerateManagedTypeDeclaration(type, "__value struct");
		}
	}
}
