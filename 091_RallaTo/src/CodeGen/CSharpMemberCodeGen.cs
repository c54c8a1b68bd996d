using DevExpress.SolriNex.StructuralParser;

namespace RallaTo
{
	/// <summary>
	/// Writes C# members: methods and constructors, properties and their accessors, fields,
	/// locals, parameters, events and delegates.
	/// </summary>
	public class CSharpMemberCodeGen : MemberCodeGenBase
	{
		public CSharpMemberCodeGen(CodeGen codeGen) : base(codeGen)
		{
		}
		/// <summary>
		/// The visibility and modifier keywords of a declaration, each followed by a space.
		/// </summary>
		internal static string GetModifiers(AccessSpecifiedElement element)
		{
			// An explicit interface member implementation (its name qualified by the interface) and an interface's member take no access modifier.
			string result = element is Member && (element.Name != null && element.Name.Contains(".") || element.Parent is Interface) ? string.Empty : CodeGenHelper.GetVisibility(element.Visibility);
			if (result.Length > 0)
				result += " ";
			if (element.IsStatic && !element.IsConst)
				result += "static ";
			if (element.IsAbstract && !(element is Interface))
				result += "abstract ";
			if (element.IsVirtual)
				result += "virtual ";
			if (element.IsOverride)
				result += "override ";
			if (element.IsSealed)
				result += "sealed ";
			if (element.IsReadOnly && element is Variable)
				result += "readonly ";
			if (element.IsConst)
				result += "const ";
			if (element.IsPartial)
				result += "partial ";
			return result;
		}
		/// <summary>
		/// True for members written without a body: abstract ones and those of an interface.
		/// </summary>
		static bool HasNoBody(Member member)
		{
			return member.IsAbstract || member.Parent is Interface || (member.Parent != null && member.Parent.Parent is Interface)
				|| (member.Parent is Property && ((Property)member.Parent).IsAutoImplemented);
		}
		void GenerateParameters(Member member)
		{
			Code.Write("(");
			GenerateElementCollection(((MemberWithParameters)member).Parameters, ", ");
			Code.Write(")");
		}
		void GenerateBody(Member member)
		{
			if (HasNoBody(member))
				Code.WriteLine(";");
			else
			{
				Code.WriteLine();
				((CSharpCodeGen)CodeGen).GenerateBlock(member);
			}
		}
		void GenerateMethod(Method method)
		{
			// A static constructor takes no access modifier.
			Code.Write(method.IsConstructor && method.IsStatic ? "static " : GetModifiers(method));
			if (!method.IsConstructor)
				Code.Write((method.MethodType == MethodTypeEnum.Void || string.IsNullOrEmpty(method.MemberType) ? "void" : method.MemberType) + " ");
			Code.Write(method.Name);
			GenerateParameters(method);
			ConstructorInitializer initializer = method.NodeCount > 0 ? method.Nodes[0] as ConstructorInitializer : null;
			if (initializer != null)
			{
				Code.Write(initializer.Target == InitializerTarget.ThisClass ? " : this(" : " : base(");
				GenerateElementCollection(initializer.Arguments, ", ");
				Code.Write(")");
			}
			GenerateBody(method);
		}
		void GenerateVariable(Variable variable)
		{
			Code.Write(GetModifiers(variable));
			Code.Write((variable is ImplicitVariable ? "var" : variable.MemberType) + " " + variable.Name);
			InitializedVariable initialized = variable as InitializedVariable;
			if (initialized != null && initialized.Expression != null)
			{
				Code.Write(" = ");
				CodeGen.GenerateElement(initialized.Expression);
			}
			// A variable of a statement's details (a loop's, a using's) ends with no terminator.
			if (!variable.IsDetailNode)
				Code.WriteLine(";");
		}
		void GenerateParam(Param param)
		{
			if (param is ExtensionMethodParam)
				Code.Write("this ");
			switch (param.Direction)
			{
				case ArgumentDirection.Out:
					Code.Write("out ");
					break;
				case ArgumentDirection.Ref:
					Code.Write("ref ");
					break;
				case ArgumentDirection.ParamArray:
					Code.Write("params ");
					break;
			}
			// A lambda's implicitly typed parameter has its name only.
			Code.Write(string.IsNullOrEmpty(param.MemberType) ? param.Name : param.MemberType + " " + param.Name);
		}
		/// <summary>
		/// Writes the XML doc comment of a declaration and its attribute sections, above it.
		/// </summary>
		internal static void GenerateDocComment(CodeGen codeGen, LanguageElement element)
		{
			CodeElement declaration = element as CodeElement;
			if (declaration != null && declaration.DocComment != null)
				codeGen.GenerateElement(declaration.DocComment);
			// The declaration's attribute sections follow, each on its line (a parameter's stand in its list).
			if (declaration != null && !(declaration is Param) && declaration.AttributeSectionsCount > 0)
				foreach (LanguageElement section in declaration.AttributeSections)
					codeGen.GenerateElement(section);
		}
		public override bool GenerateElement(LanguageElement element)
		{
			GenerateDocComment(CodeGen, element);
			if (element is Param)
				GenerateParam((Param)element);
			else if (element is Variable)
				GenerateVariable((Variable)element);
			else if (element is Method)
				GenerateMethod((Method)element);
			else if (element is Get || element is Set)
			{
				Code.Write(element is Get ? "get" : "set");
				GenerateBody((Member)element);
			}
			else if (element is Property)
			{
				Property property = (Property)element;
				Code.WriteLine(GetModifiers(property) + property.MemberType + " " + property.Name);
				((CSharpCodeGen)CodeGen).GenerateBlock(property);
			}
			else if (element is EventAdd || element is EventRemove)
			{
				Code.Write(element is EventAdd ? "add" : "remove");
				GenerateBody((Member)element);
			}
			else if (element is Event && element.NodeCount > 0)
			{
				// An event with its add and remove accessors.
				Code.WriteLine(GetModifiers((Member)element) + "event " + ((Member)element).MemberType + " " + element.Name);
				((CSharpCodeGen)CodeGen).GenerateBlock(element);
			}
			else if (element is Event)
				Code.WriteLine(GetModifiers((Member)element) + "event " + ((Member)element).MemberType + " " + element.Name + ";");
			else if (element is DelegateDefinition)
			{
				DelegateDefinition definition = (DelegateDefinition)element;
				Code.Write(GetModifiers(definition) + "delegate " + (string.IsNullOrEmpty(definition.MemberType) ? "void" : definition.MemberType) + " " + definition.Name);
				GenerateParameters(definition);
				Code.WriteLine(";");
			}
			else if (element is EnumElement)
			{
				Code.Write(element.Name);
				Code.WriteLine(",");
			}
			else
				return false;
			return true;
		}
	}

	/// <summary>
	/// Writes C# classes, structs, interfaces and enums with their ancestors and members.
	/// </summary>
	public class CSharpTypeDeclarationCodeGen : TypeDeclarationCodeGenBase
	{
		public CSharpTypeDeclarationCodeGen(CodeGen codeGen) : base(codeGen)
		{
		}
		static string GetKeyword(TypeDeclaration type)
		{
			if (type is Interface)
				return "interface ";
			if (type is Struct)
				return "struct ";
			if (type is Enumeration)
				return "enum ";
			return "class ";
		}
		public override bool GenerateElement(LanguageElement element)
		{
			TypeDeclaration type = element as TypeDeclaration;
			if (type == null)
				return false;
			CSharpMemberCodeGen.GenerateDocComment(CodeGen, type);
			Code.Write(CSharpMemberCodeGen.GetModifiers(type) + GetKeyword(type) + type.Name);
			string separator = " : ";
			if (type.PrimaryAncestorType != null)
			{
				Code.Write(separator);
				CodeGen.GenerateElement(type.PrimaryAncestorType);
				separator = ", ";
			}
			foreach (TypeReferenceExpression ancestor in type.SecondaryAncestorTypes)
			{
				Code.Write(separator);
				CodeGen.GenerateElement(ancestor);
				separator = ", ";
			}
			Code.WriteLine();
			((CSharpCodeGen)CodeGen).GenerateBlock(type);
			return true;
		}
	}
}
