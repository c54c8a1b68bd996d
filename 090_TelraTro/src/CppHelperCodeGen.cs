using System;
using System.Collections;
using DevExpress.SolriNex.StructuralParser;

namespace TelraTro
{
	/// <summary>
	/// What the C++ generators write alike: a declared type in its two parts (the type the
	/// declaration starts with, "const int", and the pointer, reference and array parts that go
	/// with each declarator, "*p[3]"), specifiers, qualified names, parameter lists and bodies.
	/// </summary>
	public static class CppHelperCodeGen
	{
		static readonly CppLanguageExtension _Language = new CppLanguageExtension();

		/// <summary>
		/// The innermost type of a pointer, reference or array type.
		/// </summary>
		static TypeReferenceExpression GetSourceTypeReference(TypeReferenceExpression type)
		{
			while (type != null && type.HasElementType && type.BaseType != null)
				type = type.BaseType;
			return type;
		}
		/// <summary>
		/// The parts of a declared type from the innermost out: pointers, references and arrays.
		/// </summary>
		static ArrayList GetModifiers(TypeReferenceExpression type)
		{
			ArrayList result = new ArrayList();
			while (type != null && type.HasElementType && !(type is FunctionPointerTypeReference))
			{
				result.Insert(0, type);
				type = type.BaseType;
			}
			return result;
		}
		static string PointerText(TypeReferenceExpression part)
		{
			string result;
			if (part.TypeReferenceType == TypeReferenceType.Reference)
				result = part.IsManaged ? "%" : "&";
			else
				result = part.IsManaged || part.GCType == GCReferenceType.Handle ? "^" : "*";
			if (part.IsConst)
				result += " const";
			return result;
		}
		static string ArrayText(TypeReferenceExpression part, CodeGen codeGen)
		{
			string bound = String.Empty;
			if (part.DetailNodeCount > 0 && part.DetailNodes[0] is Expression)
				bound = codeGen.GenerateCode((Expression)part.DetailNodes[0]);
			string result = String.Empty;
			for (int i = 0; i < (part.Rank < 1 ? 1 : part.Rank); i++)
				result += "[" + (i == 0 ? bound : String.Empty) + "]";
			return result;
		}
		/// <summary>
		/// Writes the name of a type: its qualifier with "::", its template arguments.
		/// </summary>
		static void WriteTypeName(CodeGen codeGen, TypeReferenceExpression type)
		{
			CodeWriter code = codeGen.Code;
			if (type.Qualifier != null)
			{
				if (type.Qualifier is TypeReferenceExpression)
					WriteTypeName(codeGen, (TypeReferenceExpression)type.Qualifier);
				else
					codeGen.GenerateElement(type.Qualifier);
				code.Write("::");
			}
			// a .NET type's full name, as a refactoring names a literal's type, is written as C++ names it
			code.Write(type.Name != null && type.Name.IndexOf('.') >= 0 ? _Language.GetSimpleTypeName(type.Name) : type.Name);
			if (type.TypeArguments != null && type.TypeArguments.Count > 0)
			{
				code.Write("<");
				for (int i = 0; i < type.TypeArguments.Count; i++)
				{
					if (i > 0)
						code.Write(", ");
					codeGen.GenerateElement(type.TypeArguments[i]);
				}
				code.Write(">");
			}
		}
		/// <summary>
		/// Writes the type a declaration of type starts with ("const unsigned int").
		/// </summary>
		public static void GetSourceType(CodeGen codeGen, TypeReferenceExpression type)
		{
			GetSourceType(codeGen, type, true);
		}
		static void GetSourceType(CodeGen codeGen, TypeReferenceExpression type, bool writeConst)
		{
			TypeReferenceExpression source = GetSourceTypeReference(type);
			if (source == null)
				return;
			if (source.IsConst && writeConst)
				codeGen.Code.Write("const ");
			if (source.IsVolatile)
				codeGen.Code.Write("volatile ");
			WriteTypeName(codeGen, source);
		}
		public static void GetSourceType(CodeGen codeGen, Member member)
		{
			if (member == null)
				return;
			// A variable's specifiers wrote its const already (GenerateAccessSpecifiers).
			if (member.MemberTypeReference != null)
				GetSourceType(codeGen, member.MemberTypeReference, !(member is BaseVariable && member.IsConst));
			else if (!String.IsNullOrEmpty(member.MemberType))
				codeGen.Code.Write(member.MemberType);
		}
		/// <summary>
		/// Writes the pointer and reference parts of type ("*&amp;").
		/// </summary>
		public static void GenerateWithoutSourceType(CodeGen codeGen, TypeReferenceExpression type)
		{
			foreach (TypeReferenceExpression part in GetModifiers(type))
				if (part.TypeReferenceType != TypeReferenceType.Array)
					codeGen.Code.Write(PointerText(part));
		}
		/// <summary>
		/// Writes a declarator: the pointer and reference parts of the variable's type, its name
		/// and the array parts ("*name[3]").
		/// </summary>
		public static void GenerateWithoutSourceType(CodeGen codeGen, BaseVariable variable)
		{
			GenerateWithoutSourceType(codeGen, variable.MemberTypeReference);
			codeGen.Code.Write(variable.Name);
			codeGen.Code.Write(GetArrayTypeWithoutPriority(GetInfoForTypeGeneration(codeGen, variable.MemberTypeReference)));
		}
		/// <summary>
		/// Writes a member's whole type ("const char*"), a space after it when asked.
		/// </summary>
		public static void GenerateMemberType(CodeGen codeGen, Member member, bool addSpace)
		{
			if (member == null)
				return;
			GetSourceType(codeGen, member);
			GenerateWithoutSourceType(codeGen, member.MemberTypeReference);
			if (addSpace)
				codeGen.Code.Write(" ");
		}
		/// <summary>
		/// The text of the pointer and reference parts of a type ("*&amp;"), which follow its source
		/// type (GetSourceType writes that); the array parts are GetArrayTypeWithoutPriority's.
		/// </summary>
		public static string GetSimpleTypeWithoutPriority(CodeGen codeGen, TypeReferenceExpression type)
		{
			string result = String.Empty;
			foreach (TypeReferenceExpression part in GetModifiers(type))
				if (part.TypeReferenceType != TypeReferenceType.Array)
					result += PointerText(part);
			return result;
		}
		/// <summary>
		/// The array parts of a type, each an entry (its text), innermost last as written.
		/// </summary>
		public static ArrayList GetInfoForTypeGeneration(CodeGen codeGen, TypeReferenceExpression type)
		{
			ArrayList result = new ArrayList();
			foreach (TypeReferenceExpression part in GetModifiers(type))
				if (part.TypeReferenceType == TypeReferenceType.Array)
					result.Insert(0, ArrayText(part, codeGen));
			return result;
		}
		public static string GetArrayTypeWithoutPriority(ArrayList typeInfo)
		{
			string result = String.Empty;
			if (typeInfo != null)
				foreach (object part in typeInfo)
					result += part as string;
			return result;
		}
		/// <summary>
		/// Writes the storage and qualifier words of a declaration ("static ", "const ").
		/// </summary>
		public static void GenerateAccessSpecifiers(CodeWriter code, AccessSpecifiers specifiers)
		{
			if (specifiers == null)
				return;
			if (specifiers.IsTypeDef)
				code.Write("typedef ");
			if (specifiers.IsExtern)
				code.Write("extern ");
			if (specifiers.IsStatic)
				code.Write("static ");
			if (specifiers.IsMutable)
				code.Write("mutable ");
			if (specifiers.IsRegister)
				code.Write("register ");
			if (specifiers.IsConst)
				code.Write("const ");
			if (specifiers.IsVolatile)
				code.Write("volatile ");
		}
		/// <summary>
		/// Writes " const" and " volatile" after a function's parameters.
		/// </summary>
		public static void GenerateConstVolatileAccessSpecifiers(CodeWriter code, AccessSpecifiers specifiers)
		{
			if (specifiers == null)
				return;
			if (specifiers.IsConst)
				code.Write(" const");
			if (specifiers.IsVolatile)
				code.Write(" volatile");
		}
		/// <summary>
		/// Writes the words before a function's type ("virtual ", "static ", "inline ").
		/// </summary>
		public static void WritePrefixFlags(CodeWriter code, AccessSpecifiers specifiers)
		{
			if (specifiers == null)
				return;
			if (specifiers.IsFriend)
				code.Write("friend ");
			if (specifiers.IsExplicit)
				code.Write("explicit ");
			if (specifiers.IsStatic)
				code.Write("static ");
			if (specifiers.IsInline)
				code.Write("inline ");
			if (specifiers.IsVirtual || specifiers.IsPureVirtual)
				code.Write("virtual ");
		}
		/// <summary>
		/// Writes the words after a function's parameters (" override", " sealed", " = 0").
		/// </summary>
		public static void WriteFunctionModifier(CodeWriter code, AccessSpecifiers specifiers)
		{
			if (specifiers == null)
				return;
			if (specifiers.IsOverride)
				code.Write(" override");
			if (specifiers.IsSealed)
				code.Write(" sealed");
			// A pure virtual function (parsed "= 0", or abstract) ends in "= 0".
			if (specifiers.IsPureVirtual || specifiers.IsAbstract)
				code.Write(" = 0");
		}
		/// <summary>
		/// Writes a C++/CLI type's or member's access ("public ").
		/// </summary>
		public static void GenerateMemberVisibility(CodeWriter code, MemberVisibility visibility)
		{
			switch (visibility)
			{
				case MemberVisibility.Public: code.Write("public "); break;
				case MemberVisibility.Private: code.Write("private "); break;
				case MemberVisibility.Protected: code.Write("protected "); break;
				case MemberVisibility.Internal: code.Write("internal "); break;
			}
		}
		public static string GetCallingConventionSpecifierName(CallingConventionSpecifier specifier)
		{
			switch (specifier)
			{
				case CallingConventionSpecifier.Cdecl: return "__cdecl ";
				case CallingConventionSpecifier.Clrcall: return "__clrcall ";
				case CallingConventionSpecifier.Stdcall: return "__stdcall ";
				case CallingConventionSpecifier.Fastcall: return "__fastcall ";
				case CallingConventionSpecifier.Thiscall: return "__thiscall ";
				case CallingConventionSpecifier.Vectorcall: return "__vectorcall ";
				case CallingConventionSpecifier.Pascal: return "__pascal ";
				case CallingConventionSpecifier.Fortran: return "__fortran ";
				case CallingConventionSpecifier.Syscall: return "__syscall ";
			}
			return String.Empty;
		}
		/// <summary>
		/// Writes a declaration's name with the class it is defined for ("C::f").
		/// </summary>
		public static void GenerateQualifiedName(CodeGen codeGen, AccessSpecifiedElement element)
		{
			if (element.NameQualifier != null)
			{
				codeGen.GenerateElement(element.NameQualifier);
				codeGen.Code.Write("::");
			}
			codeGen.Code.Write(element.Name);
		}
		public static bool IsInterfaceParent(LanguageElement parent)
		{
			return parent is Interface;
		}
		public static LanguageElementCollection GetParameters(LanguageElement element)
		{
			LanguageElementCollection result = new LanguageElementCollection();
			MemberWithParameters member = element as MemberWithParameters;
			if (member != null)
				foreach (LanguageElement parameter in member.Parameters)
					result.Add(parameter);
			return result;
		}
		/// <summary>
		/// Writes "(parameters)".
		/// </summary>
		public static void GenerateParameters(LanguageElementCodeGenBase generator, IEnumerable parameters)
		{
			CodeWriter code = generator.CodeGen.Code;
			code.Write("(");
			GenerateParameterList(parameters, code, generator.CodeGen);
			code.Write(")");
		}
		public static void GenerateParameterList(IEnumerable parameters, CodeWriter code, CodeGen codeGen)
		{
			if (parameters == null)
				return;
			bool first = true;
			foreach (object item in parameters)
			{
				LanguageElement parameter = item as LanguageElement;
				if (parameter == null)
					continue;
				if (!first)
					code.Write(", ");
				codeGen.GenerateElement(parameter);
				first = false;
			}
		}
		/// <summary>
		/// Writes a body: its statements in braces, a constructor's initializers apart.
		/// </summary>
		public static void GenerateNodeList(LanguageElementCodeGenBase generator, NodeList nodes)
		{
			CodeWriter code = generator.CodeGen.Code;
			code.WriteLine();
			code.WriteLine("{");
			code.IncreaseIndent();
			if (nodes != null)
				foreach (object node in nodes)
					if (node is LanguageElement && !(node is ConstructorInitializer) && !(node is Comment))
						generator.CodeGen.GenerateElement((LanguageElement)node);
			code.DecreaseIndent();
			code.WriteLine("}");
		}
		public static bool HasTypeParameterConstraints(TypeParameter parameter)
		{
			return parameter != null && parameter.Constraints.Count > 0;
		}
		static GenericElements GenerateTypeParameter(TypeParameter parameter, string keyword, CodeWriter code)
		{
			GenericElements result = new GenericElements();
			result.Name = parameter.Name;
			foreach (TypeParameterConstraint constraint in parameter.Constraints)
				result.GenericNodes.Add(constraint);
			code.Write(keyword + " " + parameter.Name);
			return result;
		}
		public static GenericElements GenerateTypenameType(TypenameTypeParameter parameter, CodeWriter code)
		{
			return GenerateTypeParameter(parameter, "typename", code);
		}
		public static GenericElements GenerateClassTypeParameter(ClassTypeParameter parameter, CodeWriter code)
		{
			return GenerateTypeParameter(parameter, "class", code);
		}
		public static void GenerateTypeParameterConstraint(TypeParameterConstraint constraint, CodeWriter code, CodeGen codeGen)
		{
			if (constraint is NamedTypeParameterConstraint)
				codeGen.GenerateElement(((NamedTypeParameterConstraint)constraint).TypeReference);
			else if (constraint is ValueClassTypeParameterConstraint)
				code.Write("value class");
			else if (constraint is ValueStructTypeParameterConstraint)
				code.Write("value struct");
			else if (constraint is ClassTypeParameterConstraint)
				code.Write("ref class");
			else if (constraint is StructTypeParameterConstraint)
				code.Write("ref struct");
			else
				code.Write("gcnew()");
		}
		/// <summary>
		/// The keyword of an elaborated type ("class", "struct", "union", "enum").
		/// </summary>
		public static string GenerateElaboratedTypeReferenceKind(ElaboratedTypeReference type)
		{
			switch (type.ElaboratedKind)
			{
				case ElaboratedKind.Struct: return "struct";
				case ElaboratedKind.Union: return "union";
				case ElaboratedKind.Enum: return "enum";
			}
			return "class";
		}
		public static void GenerateFullElaboratedType(CodeGen codeGen, ElaboratedTypeReference type)
		{
			codeGen.Code.Write(GenerateElaboratedTypeReferenceKind(type) + " ");
			WriteTypeName(codeGen, type);
		}
	}
}
