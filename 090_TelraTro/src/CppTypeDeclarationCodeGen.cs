/*
 * Writes type declarations as C++ text. Native class, struct, __interface, enum and union
 * declarations use a plain keyword. Managed kinds go through GenerateManagedTypeDeclaration, which
 * first writes a "generic <...>" header with where clauses when the type is generic, then the
 * visibility. Both paths then share GenerateTypeDeclaration: access specifiers, keyword, qualified
 * name, the " : " ancestor list, and a braced body ending in "};" produced by the inherited
 * element-collection walker. Module declarations produce nothing.
 */
using DevExpress.SolriNex.StructuralParser;
using System.Collections;

namespace TelraTro
{
	public class CppTypeDeclarationCodeGen : TypeDeclarationCodeGenBase
	{
		public CppTypeDeclarationCodeGen(CodeGen codeGen) : base(codeGen)
		{
		}

		protected override void GenerateModuleDeclaration(Module type) 
		{ 
		}
		/// <summary>
		/// Maps the ancestor visibility to its keyword; Unspecified and any unlisted value write
		/// nothing, and the caller then omits the separating space.
		/// </summary>
		private void WriteAncestorVisibility(AncestorVisibilityType visibilityType)
		{
			switch(visibilityType)
			{
				case AncestorVisibilityType.Public:
					this.Code.Write("public");
					break;
				case AncestorVisibilityType.Private:
					this.Code.Write("private");
					break;
				case AncestorVisibilityType.Protected:
					this.Code.Write("protected");
					break;
				case AncestorVisibilityType.Internal:
					this.Code.Write("internal");
					break;
				case AncestorVisibilityType.ProtectedPublic:
					this.Code.Write("protected public");
					break;
				case AncestorVisibilityType.ProtectedPrivate:
					this.Code.Write("protected private");
					break;
				case AncestorVisibilityType.PrivateProtected:
					this.Code.Write("private protected");
					break;
				case AncestorVisibilityType.PublicProtected:
					this.Code.Write("public protected");
					break;
			}
		}

		/// <summary>
		/// Only AncestorTypeReference nodes carry a visibility, so other references are written as
		/// the bare name, e.g. "IDisposable" rather than "public Base".
		/// </summary>
		private void GenerateAncestorType(TypeReferenceExpression ancestor)
		{
			if (ancestor == null) 
				return;
			if (ancestor is AncestorTypeReference)
			{
				AncestorVisibilityType visibility;
				visibility = ((AncestorTypeReference)ancestor).AncestorVisibility;
				this.WriteAncestorVisibility(visibility);
				if (visibility != AncestorVisibilityType.Unspecified) 
					this.Code.Write(" ");
			}
			this.Code.Write(ancestor.Name);
		}
		/// <summary>
		/// The primary ancestor is followed by secondary ones, each prefixed with ", ". With no
		/// primary ancestor the first secondary ancestor is written without the comma.
		/// </summary>
		private void GenerateAncestorTypes(TypeDeclaration type)
		{
			int inheritedInterfaceCount = type.SecondaryAncestorTypes.Count;
			// When there are no ancestors at all, no " : " is written.
			if ((type.PrimaryAncestorType == null) && (inheritedInterfaceCount == 0)) 
				return;
			this.Code.Write(" : ");
			if (type.PrimaryAncestorType != null)
			{
				GenerateAncestorType(type.PrimaryAncestorType);
			}
			for (int index = 0; index < inheritedInterfaceCount; index++)
			{
				// Example: primary Base with secondaries I1 and I2 gives " : Base, I1, I2";
				// without a primary it gives " : I1, I2".
				if (index > 0 || type.PrimaryAncestorType != null)
					this.Code.Write(", ");
				GenerateAncestorType(type.SecondaryAncestorTypes[index]);
			}
		}

		/// <summary>
		/// Order matters: access specifiers, keyword, name and ancestors sit on one line, and the
		/// body starts on the next.
		/// </summary>
		private void GenerateTypeDeclaration(TypeDeclaration type, string keyword)
		{
			CppHelperCodeGen.GenerateAccessSpecifiers(this.Code, type.AccessSpecifiers);
			this.Code.Write(keyword + " ");
			CppHelperCodeGen.GenerateQualifiedName(this.CodeGen,type);
			GenerateAncestorTypes(type);
			this.Code.WriteLine();
			GenerateTypeDeclBody(type);
		}

		/// <summary>
		/// Writes nothing for non-generic types. Typename and class type parameters are written
		/// comma-separated inside "generic &lt;...&gt;", and their returned GenericElements are
		/// kept; other detail nodes are skipped. A second pass then writes one "where T: c1, c2"
		/// line for every parameter that has constraints, ending it with a newline after the last
		/// constraint.
		/// </summary>
		protected void GenerateGenericClassType(TypeDeclaration type) 
		{
			ArrayList arrGenericElements = new ArrayList();
			GenericElements ge = new GenericElements();
			if(type.IsGeneric)
			{
				GenericModifier gM = type.GenericModifier;
				this.Code.Write("generic <");
				bool bIsFirst = true;
				for(int idx=0;idx < gM.DetailNodeCount;idx++)
				{
					if(bIsFirst)
						bIsFirst = false;
					else
						Code.Write(", ");
					if(gM.DetailNodes[idx] is TypenameTypeParameter)
					{
						TypenameTypeParameter ttp = (TypenameTypeParameter)gM.DetailNodes[idx];
						ge = CppHelperCodeGen.GenerateTypenameType(ttp,this.Code);
						arrGenericElements.Add(ge);
					}
					else if(gM.DetailNodes[idx] is ClassTypeParameter)
					{
						ClassTypeParameter ctp = (ClassTypeParameter)gM.DetailNodes[idx];
						ge = CppHelperCodeGen.GenerateClassTypeParameter(ctp,this.Code);
						arrGenericElements.Add(ge);
					}
				}
				Code.WriteLine(">");

				for(int idx=0;idx < arrGenericElements.Count;idx++)
				{
					ge = (GenericElements)arrGenericElements[idx];
					int cnt = ge.GenericNodes.Count;
					if(cnt > 0)
					{
						this.Code.Write("where ");
						this.Code.Write(ge.Name);
						this.Code.Write(": ");
						bIsFirst = true;
						for(int noIdx=0;noIdx < cnt;noIdx++)
						{
							if(bIsFirst)
								bIsFirst= false;
							else
								Code.Write(", ");
							TypeParameterConstraint tpc = (TypeParameterConstraint)ge.GenericNodes[noIdx];
							CppHelperCodeGen.GenerateTypeParameterConstraint(tpc,Code,CodeGen);
							if(noIdx == cnt - 1)
								Code.WriteLine();
						}
					}
				}
			}
		}
		/// <summary>
		/// The generic header comes first so that it precedes the visibility and the declaration
		/// line in the output.
		/// </summary>
		protected void GenerateManagedTypeDeclaration(TypeDeclaration type, string keyword) 
		{
			GenerateGenericClassType(type);
			CppHelperCodeGen.GenerateMemberVisibility(this.Code, type.Visibility);
			GenerateTypeDeclaration(type, keyword);
		}
		private void GenerateTypeDeclBody(TypeDeclaration type)
		{
			GenerateTypeDeclBody(type, string.Empty);
		}

		/// <summary>
		/// The closing "};" keeps the semicolon that C++ requires after a class, struct, enum or
		/// union definition; the delimiter is passed through to the element walker.
		/// </summary>
		private void GenerateTypeDeclBody(TypeDeclaration type, string delimeter)
		{
			this.Code.WriteLine("{");
			this.Code.IncreaseIndent();
			base.GenerateElementCollection(type.Nodes, delimeter);
			this.Code.DecreaseIndent();
			this.Code.WriteLine("};");
		}

		protected override void GenerateClassDeclaration(Class type)
		{
			GenerateTypeDeclaration(type, "class");
		}

		protected override void GenerateStructDeclaration(Struct type)
		{
			GenerateTypeDeclaration(type, "struct");
		}

		/// <summary>
		/// Native interfaces use the "__interface" keyword, unlike the managed "interface class"
		/// below.
		/// </summary>
		protected override void GenerateInterfaceDeclaration(Interface type)
		{
			GenerateTypeDeclaration(type, "__interface");
		}

		protected override void GenerateEnumDeclaration(Enumeration type)
		{
			GenerateTypeDeclaration(type, "enum");
		}

		protected override void GenerateUnionDeclaration(Union type)
		{
			GenerateTypeDeclaration(type, "union");
		}
		/// <summary>
		/// Managed kinds map to "ref", "interface" and "value" keywords and take the generic header
		/// path; subclasses can swap only these keywords.
		/// </summary>
		protected override void GenerateManagedClassDeclaration(ManagedClass type)
		{
			this.GenerateManagedTypeDeclaration(type, "ref class");
		}

		protected override void GenerateManagedStructDeclaration(ManagedStruct type)
		{
			this.GenerateManagedTypeDeclaration(type, "ref struct");
		}

		protected override void GenerateInterfaceClassDeclaration(InterfaceClass type)
		{
			GenerateManagedTypeDeclaration(type, "interface class");
		}

		protected override void GenerateInterfaceStructDeclaration(InterfaceStruct type)
		{
			GenerateManagedTypeDeclaration(type, "interface struct");
		}

		protected override void GenerateValueClassDeclaration(ValueClass type)
		{
			GenerateManagedTypeDeclaration(type, "value class");
		}

		protected override void GenerateValueStructDeclaration(ValueStruct type)
		{
			GenerateManagedTypeDeclaration(type, "value struct");
		}
	}
}
