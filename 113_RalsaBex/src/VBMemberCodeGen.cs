using DevExpress.SolriNex.StructuralParser;

namespace RalsaBex
{
	/// <summary>
	/// Writes Visual Basic members: a Sub or Function (Sub New for a constructor) with its parameters, its
	/// Handles and Implements clauses and its statements (one of an interface, or MustOverride, has no body),
	/// properties with their Get and Set, fields and locals (Dim), parameters ("ByVal name As Type"), events,
	/// delegates and enum members.
	/// </summary>
	public class VBMemberCodeGen : MemberCodeGenBase
	{
		public VBMemberCodeGen(CodeGen codeGen) : base(codeGen)
		{
		}
		/// <summary>
		/// The keyword of the element's visibility followed by a space; empty for a visibility Visual Basic does not write.
		/// </summary>
		internal static string GetVisibility(AccessSpecifiedElement element)
		{
			switch (element.Visibility)
			{
				case MemberVisibility.Public:
					return "Public ";
				case MemberVisibility.Protected:
					return "Protected ";
				case MemberVisibility.Internal:
				case MemberVisibility.Friend:
					return "Friend ";
				case MemberVisibility.ProtectedInternal:
				case MemberVisibility.ProtectedFriend:
					return "Protected Friend ";
				case MemberVisibility.Private:
					return "Private ";
			}
			return string.Empty;
		}
		/// <summary>
		/// The visibility and modifier keywords of a declaration, each followed by a space; a member of an
		/// interface has none.
		/// </summary>
		internal static string GetModifiers(AccessSpecifiedElement element)
		{
			if (element.Parent is Interface)
				return element is Property && ((Property)element).IsReadOnly ? "ReadOnly " : string.Empty;
			string result = GetVisibility(element);
			if (element.IsNew)
				result += "Shadows ";
			if (element.IsOverloads)
				result += "Overloads ";
			if (element.IsStatic && !element.IsConst && !(element is Module) && !(element.Parent is Module))
				result += element is Variable && ((Variable)element).IsLocal ? "Static " : "Shared ";
			if (element.IsAbstract)
				result += element is TypeDeclaration ? "MustInherit " : "MustOverride ";
			if (element.IsVirtual)
				result += "Overridable ";
			if (element.IsOverride)
				result += "Overrides ";
			if (element.IsSealed)
				result += element is TypeDeclaration ? "NotInheritable " : "NotOverridable ";
			if (element.IsPartial)
				result += "Partial ";
			if (element.IsDefault && element is Property)
				result += "Default ";
			if (element.IsReadOnly && (element is Variable || element is Property))
				result += "ReadOnly ";
			else if (element.IsWriteOnly && element is Property)
				result += "WriteOnly ";
			if (element.IsWithEvents)
				result += "WithEvents ";
			return result;
		}
		/// <summary>
		/// True for members written without a body: MustOverride ones and those of an interface.
		/// </summary>
		static bool HasNoBody(Member member)
		{
			return member.IsAbstract || member.Parent is Interface || (member is Property && ((Property)member).IsAutoImplemented);
		}
		/// <summary>
		/// "name As Type = value" of a variable, "name As New Type(arguments)" when its value creates its type;
		/// a variable whose type is inferred has no As clause.
		/// </summary>
		internal static void GenerateDeclarator(CodeGen codeGen, Variable variable)
		{
			CodeWriter code = codeGen.Code;
			code.Write(variable.Name);
			InitializedVariable initialized = variable as InitializedVariable;
			Expression value = initialized == null ? null : initialized.Expression;
			ObjectCreationExpression creation = value as ObjectCreationExpression;
			if (creation != null && creation.ObjectType != null && creation.ObjectType.ToString() == variable.MemberType)
			{
				code.Write(" As ");
				codeGen.GenerateElement(creation);
				return;
			}
			if (!(variable is ImplicitVariable) && !string.IsNullOrEmpty(variable.MemberType))
				code.Write(" As " + variable.MemberType);
			if (value != null)
			{
				code.Write(" = ");
				codeGen.GenerateElement(value);
			}
		}
		void GenerateVariable(Variable variable)
		{
			// A variable of a statement's details (a loop's, a Using's, a Catch's) stands in its header.
			if (variable.IsDetailNode)
			{
				GenerateDeclarator(CodeGen, variable);
				return;
			}
			string modifiers = GetModifiers(variable);
			if (variable.IsConst)
				modifiers += "Const ";
			else if (modifiers.Length == 0)
				modifiers = "Dim ";
			Code.Write(modifiers);
			GenerateDeclarator(CodeGen, variable);
			Code.WriteLine();
		}
		void GenerateParameters(MemberWithParameters member)
		{
			Code.Write("(");
			GenerateElementCollection(member.Parameters, ", ");
			Code.Write(")");
		}
		void GenerateClause(string keyword, ExpressionCollection expressions)
		{
			if (expressions == null || expressions.Count == 0)
				return;
			Code.Write(" " + keyword + " ");
			GenerateElementCollection(expressions, ", ");
		}
		static bool IsFunction(MemberWithParameters member)
		{
			if (string.IsNullOrEmpty(member.MemberType) || member.MemberType == "void" || member.MemberType == "Void")
				return false;
			Method method = member as Method;
			return method == null || (!method.IsConstructor && method.MethodType != MethodTypeEnum.Void);
		}
		void GenerateMethod(Method method)
		{
			bool isFunction = IsFunction(method);
			string keyword = isFunction ? "Function" : "Sub";
			// A shared constructor takes no access modifier.
			Code.Write((method.IsConstructor && method.IsStatic ? "Shared " : GetModifiers(method)) + keyword + " " + (method.IsConstructor ? "New" : method.Name));
			GenerateParameters(method);
			if (isFunction)
				Code.Write(" As " + method.MemberType);
			if (method.HandlesExpressions != null && method.HandlesExpressions.Count > 0)
				GenerateClause("Handles", method.HandlesExpressions);
			else if (method.Handles != null && method.Handles.Count > 0)
				Code.Write(" Handles " + string.Join(", ", ToArray(method.Handles)));
			GenerateClause("Implements", method.ImplementsExpressions);
			Code.WriteLine();
			if (HasNoBody(method))
				return;
			// A constructor's call of another constructor is its first statement.
			ConstructorInitializer initializer = method.NodeCount > 0 ? method.Nodes[0] as ConstructorInitializer : null;
			if (initializer != null)
			{
				Code.IncreaseIndent();
				Code.Write(initializer.Target == InitializerTarget.ThisClass ? "Me.New(" : "MyBase.New(");
				GenerateElementCollection(initializer.Arguments, ", ");
				Code.WriteLine(")");
				Code.DecreaseIndent();
			}
			((VBCodeGen)CodeGen).GenerateBlock(method, "End " + keyword);
		}
		static string[] ToArray(System.Collections.Specialized.StringCollection strings)
		{
			string[] result = new string[strings.Count];
			strings.CopyTo(result, 0);
			return result;
		}
		void GenerateProperty(Property property)
		{
			Code.Write(GetModifiers(property) + "Property " + property.Name);
			GenerateParameters(property);
			Code.Write(" As " + property.MemberType);
			GenerateClause("Implements", property.ImplementsExpressions);
			Code.WriteLine();
			if (!HasNoBody(property))
				((VBCodeGen)CodeGen).GenerateBlock(property, "End Property");
		}
		/// <summary>
		/// An accessor: "Get", "Set(ByVal value As Type)", "AddHandler(ByVal value As Type)" ..., its statements
		/// and its End line.
		/// </summary>
		void GenerateAccessor(MemberWithParameters accessor, string keyword, string type)
		{
			Code.Write(keyword);
			if (accessor.ParameterCount > 0)
				GenerateParameters(accessor);
			else if (type != null)
				Code.Write("(ByVal value As " + type + ")");
			Code.WriteLine();
			((VBCodeGen)CodeGen).GenerateBlock(accessor, "End " + keyword);
		}
		void GenerateEvent(Event element)
		{
			Code.Write(GetModifiers(element) + (element.NodeCount > 0 ? "Custom Event " : "Event ") + element.Name);
			if (element.ParameterCount > 0)
				GenerateParameters(element);
			else
				Code.Write(" As " + element.MemberType);
			GenerateClause("Implements", element.ImplementsExpressions);
			Code.WriteLine();
			if (element.NodeCount > 0)
				((VBCodeGen)CodeGen).GenerateBlock(element, "End Event");
		}
		void GenerateParam(Param param)
		{
			if (param.IsOptional)
				Code.Write("Optional ");
			Code.Write(param.Direction == ArgumentDirection.Out || param.Direction == ArgumentDirection.Ref ? "ByRef " : "ByVal ");
			if (param.Direction == ArgumentDirection.ParamArray)
				Code.Write("ParamArray ");
			Code.Write(param.Name);
			// A lambda's implicitly typed parameter has its name only.
			if (!string.IsNullOrEmpty(param.MemberType))
				Code.Write(" As " + param.MemberType);
			if (param.IsOptional && param.DefaultValueExpression != null)
			{
				Code.Write(" = ");
				CodeGen.GenerateElement(param.DefaultValueExpression);
			}
		}
		/// <summary>
		/// Writes the XML doc comment of a declaration and its attribute blocks, above it.
		/// </summary>
		internal static void GenerateDocComment(CodeGen codeGen, LanguageElement element)
		{
			CodeElement declaration = element as CodeElement;
			if (declaration != null && declaration.DocComment != null)
				codeGen.GenerateElement(declaration.DocComment);
			if (declaration != null && !(declaration is Param) && declaration.AttributeSectionsCount > 0)
				foreach (LanguageElement section in declaration.AttributeSections)
					codeGen.GenerateElement(section);
		}
		public override bool GenerateElement(LanguageElement element)
		{
			if (!(element is Variable && ((Variable)element).IsDetailNode))
				GenerateDocComment(CodeGen, element);
			if (element is Param)
				GenerateParam((Param)element);
			else if (element is Variable)
				GenerateVariable((Variable)element);
			else if (element is Method)
				GenerateMethod((Method)element);
			else if (element is Get)
				GenerateAccessor((MemberWithParameters)element, "Get", null);
			else if (element is Set)
				GenerateAccessor((MemberWithParameters)element, "Set", element.Parent is Property ? ((Property)element.Parent).MemberType : null);
			else if (element is Property)
				GenerateProperty((Property)element);
			else if (element is EventAdd || element is EventRemove || element is EventRaise)
				GenerateAccessor((MemberWithParameters)element, element is EventAdd ? "AddHandler" : element is EventRemove ? "RemoveHandler" : "RaiseEvent",
					element is EventRaise || !(element.Parent is Event) ? null : ((Event)element.Parent).MemberType);
			else if (element is Event)
				GenerateEvent((Event)element);
			else if (element is DelegateDefinition)
			{
				DelegateDefinition definition = (DelegateDefinition)element;
				bool isFunction = IsFunction(definition);
				Code.Write(GetModifiers(definition) + "Delegate " + (isFunction ? "Function " : "Sub ") + definition.Name);
				GenerateParameters(definition);
				Code.WriteLine(isFunction ? " As " + definition.MemberType : string.Empty);
			}
			else if (element is EnumElement)
			{
				EnumElement member = (EnumElement)element;
				Code.WriteLine(member.Name + (string.IsNullOrEmpty(member.Value) ? string.Empty : " = " + member.Value));
			}
			else
				return false;
			return true;
		}
	}

	/// <summary>
	/// Writes Visual Basic classes, structures, modules, interfaces and enums: the head, the type they inherit
	/// and the interfaces they implement, each on a line of its own, their members one level in and the End line.
	/// </summary>
	public class VBTypeDeclarationCodeGen : TypeDeclarationCodeGenBase
	{
		public VBTypeDeclarationCodeGen(CodeGen codeGen) : base(codeGen)
		{
		}
		static string GetKeyword(TypeDeclaration type)
		{
			if (type is Interface)
				return "Interface";
			if (type is Struct)
				return "Structure";
			if (type is Module)
				return "Module";
			if (type is Enumeration)
				return "Enum";
			return "Class";
		}
		public override bool GenerateElement(LanguageElement element)
		{
			TypeDeclaration type = element as TypeDeclaration;
			if (type == null)
				return false;
			VBMemberCodeGen.GenerateDocComment(CodeGen, type);
			string keyword = GetKeyword(type);
			Code.Write(VBMemberCodeGen.GetModifiers(type) + keyword + " " + type.Name);
			if (type is Enumeration && !string.IsNullOrEmpty(((Enumeration)type).UnderlyingType))
				Code.Write(" As " + ((Enumeration)type).UnderlyingType);
			Code.WriteLine();
			Code.IncreaseIndent();
			// A class inherits its primary ancestor and implements the others; an interface inherits them all.
			bool inherits = type is Interface || (type is Class && !(type is Struct));
			if (type.PrimaryAncestorType != null)
				GenerateAncestor(inherits ? "Inherits " : "Implements ", type.PrimaryAncestorType);
			foreach (TypeReferenceExpression ancestor in type.SecondaryAncestorTypes)
				GenerateAncestor(type is Interface ? "Inherits " : "Implements ", ancestor);
			Code.DecreaseIndent();
			((VBCodeGen)CodeGen).GenerateBlock(type, "End " + keyword);
			return true;
		}
		void GenerateAncestor(string keyword, TypeReferenceExpression ancestor)
		{
			Code.Write(keyword);
			CodeGen.GenerateElement(ancestor);
			Code.WriteLine();
		}
	}
}
