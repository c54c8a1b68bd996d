using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The base of the generators that write one kind of element (expressions, members,
	/// statements, XML doc comments) for a language; each writes through the language's CodeGen
	/// that it is made with. A language extension hands them out through its
	/// GetLanguageElementCodeGenerator, GetExpressionCodeGenerator and GetXmlCodeGenerator events.
	/// </summary>
	public abstract class LanguageElementCodeGenBase
	{
		readonly CodeGen _CodeGen;

		protected LanguageElementCodeGenBase(CodeGen codeGen)
		{
			_CodeGen = codeGen;
		}
		/// <summary>
		/// Writes the element when it is of this generator's kind; false when it is not.
		/// </summary>
		public abstract bool GenerateElement(LanguageElement element);
		/// <summary>
		/// The code of the element (of any kind) through this generator's CodeGen.
		/// </summary>
		public string GenerateCode(LanguageElement element)
		{
			return _CodeGen.GenerateCode(element);
		}
		/// <summary>
		/// Writes each element through the CodeGen, with the delimiter between two of them.
		/// </summary>
		protected void GenerateElementCollection(IEnumerable elements, string delimiter)
		{
			if (elements == null)
				return;
			bool first = true;
			foreach (object item in elements)
			{
				LanguageElement element = item as LanguageElement;
				if (element == null)
					continue;
				if (!first)
					Code.Write(delimiter);
				_CodeGen.GenerateElement(element);
				first = false;
			}
		}
		/// <summary>
		/// Writes "(parameters)".
		/// </summary>
		protected void GenerateParameters(IEnumerable parameters)
		{
			Code.Write("(");
			GenerateElementCollection(parameters, ", ");
			Code.Write(")");
		}
		/// <summary>
		/// Writes the parameters with the delimiter between them, without the parentheses (their
		/// caller writes them).
		/// </summary>
		protected void GenerateParameters(IEnumerable parameters, string delimiter)
		{
			GenerateElementCollection(parameters, delimiter);
		}
		public CodeGen CodeGen
		{
			get { return _CodeGen; }
		}
		protected CodeWriter Code
		{
			get { return _CodeGen.Code; }
		}
	}
	public abstract class ExpressionCodeGenBase : LanguageElementCodeGenBase
	{
		protected ExpressionCodeGenBase(CodeGen codeGen) : base(codeGen)
		{
		}
	}
	public abstract class MemberCodeGenBase : LanguageElementCodeGenBase
	{
		protected MemberCodeGenBase(CodeGen codeGen) : base(codeGen)
		{
		}
		/// <summary>
		/// Hands the member to the method that writes its kind (a language's generator writes
		/// each kind it has in its own override).
		/// </summary>
		public override bool GenerateElement(LanguageElement element)
		{
			if (element is ConstVolatile) GenerateConstVolatile((ConstVolatile)element);
			else if (element is Const) GenerateConst((Const)element);
			else if (element is InitializedVolatile) GenerateInitializedVolatile((InitializedVolatile)element);
			else if (element is ImplicitVariable) GenerateImplicitVariable((ImplicitVariable)element);
			else if (element is QueryIdent) GenerateQueryIdent((QueryIdent)element);
			else if (element is InitializedVariable) GenerateInitializedVariable((InitializedVariable)element);
			else if (element is Volatile) GenerateVolatile((Volatile)element);
			else if (element is Variable) GenerateVariable((Variable)element);
			else if (element is ExtensionMethodParam) GenerateExtensionMethodParam((ExtensionMethodParam)element);
			else if (element is LambdaImplicitlyTypedParam) GenerateLambdaImplicitlyTypedParam((LambdaImplicitlyTypedParam)element);
			else if (element is Param) GenerateParameter((Param)element);
			else if (element is MethodPrototype) GenerateMethodPrototype((MethodPrototype)element);
			else if (element is Method) GenerateMethod((Method)element);
			else if (element is Property) GenerateProperty((Property)element);
			else if (element is Event) GenerateEvent((Event)element);
			else if (element is DelegateDefinition) GenerateDelegate((DelegateDefinition)element);
			else if (element is EnumElement) GenerateEnumElement((EnumElement)element);
			else return false;
			return true;
		}
		protected virtual void GenerateVariable(Variable var) { }
		protected virtual void GenerateInitializedVariable(InitializedVariable var) { }
		protected virtual void GenerateConst(Const var) { }
		protected virtual void GenerateVolatile(Volatile var) { }
		protected virtual void GenerateInitializedVolatile(InitializedVolatile var) { }
		protected virtual void GenerateConstVolatile(ConstVolatile var) { }
		protected virtual void GenerateImplicitVariable(ImplicitVariable member) { }
		protected virtual void GenerateQueryIdent(QueryIdent expression) { }
		protected virtual void GenerateParameter(Param param) { }
		protected virtual void GenerateExtensionMethodParam(ExtensionMethodParam member) { }
		protected virtual void GenerateLambdaImplicitlyTypedParam(LambdaImplicitlyTypedParam member) { }
		protected virtual void GenerateMethod(Method method) { }
		protected virtual void GenerateMethodPrototype(MethodPrototype member) { }
		protected virtual void GenerateProperty(Property property) { }
		protected virtual void GenerateEvent(Event member) { }
		protected virtual void GenerateDelegate(DelegateDefinition member) { }
		protected virtual void GenerateEnumElement(EnumElement element) { }
		public virtual void GenerateGenericModifier(GenericModifier generic) { }
		public virtual void GenerateTypeParameter(TypeParameter parameter) { }
		public virtual void GenerateTypeParameters(GenericModifier generic) { }
		public virtual void GenerateTypeParameterConstraints(GenericModifier generic, bool addLastNewLine) { }
		public virtual void GenerateTypeParameterConstraints(TypeParameterCollection collection, bool addLastNewLine) { }
		public virtual void GenerateTypeParameterConstraint(TypeParameterConstraint constraint) { }
		/// <summary>
		/// Writes each type parameter, ", " between them.
		/// </summary>
		protected void GenerateTypeParameterCollection(TypeParameterCollection parameters)
		{
			if (parameters == null)
				return;
			for (int i = 0; i < parameters.Count; i++)
			{
				if (i > 0)
					Code.Write(", ");
				GenerateTypeParameter(parameters[i]);
			}
		}
		/// <summary>
		/// Writes each constraint, ", " between them.
		/// </summary>
		protected void GenerateTypeParameterConstraintCollection(TypeParameterConstraintCollection constraints)
		{
			if (constraints == null)
				return;
			for (int i = 0; i < constraints.Count; i++)
			{
				if (i > 0)
					Code.Write(", ");
				GenerateTypeParameterConstraint(constraints[i]);
			}
		}
	}
	public abstract class StatementCodeGenBase : LanguageElementCodeGenBase
	{
		protected StatementCodeGenBase(CodeGen codeGen) : base(codeGen)
		{
		}
	}
	public abstract class SupportElementCodeGenBase : LanguageElementCodeGenBase
	{
		protected SupportElementCodeGenBase(CodeGen codeGen) : base(codeGen)
		{
		}
	}
	public abstract class TypeDeclarationCodeGenBase : LanguageElementCodeGenBase
	{
		protected TypeDeclarationCodeGenBase(CodeGen codeGen) : base(codeGen)
		{
		}
		/// <summary>
		/// Hands the type declaration to the method that writes its kind.
		/// </summary>
		public override bool GenerateElement(LanguageElement element)
		{
			if (element is ValueClass) GenerateValueClassDeclaration((ValueClass)element);
			else if (element is ManagedClass) GenerateManagedClassDeclaration((ManagedClass)element);
			else if (element is Union) GenerateUnionDeclaration((Union)element);
			else if (element is Class) GenerateClassDeclaration((Class)element);
			else if (element is ValueStruct) GenerateValueStructDeclaration((ValueStruct)element);
			else if (element is ManagedStruct) GenerateManagedStructDeclaration((ManagedStruct)element);
			else if (element is Struct) GenerateStructDeclaration((Struct)element);
			else if (element is InterfaceClass) GenerateInterfaceClassDeclaration((InterfaceClass)element);
			else if (element is InterfaceStruct) GenerateInterfaceStructDeclaration((InterfaceStruct)element);
			else if (element is Interface) GenerateInterfaceDeclaration((Interface)element);
			else if (element is Enumeration) GenerateEnumDeclaration((Enumeration)element);
			else if (element is Module) GenerateModuleDeclaration((Module)element);
			else return false;
			return true;
		}
		protected virtual void GenerateClassDeclaration(Class type) { }
		protected virtual void GenerateStructDeclaration(Struct type) { }
		protected virtual void GenerateInterfaceDeclaration(Interface type) { }
		protected virtual void GenerateEnumDeclaration(Enumeration type) { }
		protected virtual void GenerateModuleDeclaration(Module type) { }
		protected virtual void GenerateUnionDeclaration(Union type) { }
		protected virtual void GenerateManagedClassDeclaration(ManagedClass type) { }
		protected virtual void GenerateManagedStructDeclaration(ManagedStruct type) { }
		protected virtual void GenerateInterfaceClassDeclaration(InterfaceClass type) { }
		protected virtual void GenerateInterfaceStructDeclaration(InterfaceStruct type) { }
		protected virtual void GenerateValueClassDeclaration(ValueClass type) { }
		protected virtual void GenerateValueStructDeclaration(ValueStruct type) { }
	}
	/// <summary>
	/// Writes an XML doc comment line by line, each after the language's doc comment marker.
	/// </summary>
	public abstract class XmlCodeGenBase : LanguageElementCodeGenBase
	{
		protected XmlCodeGenBase(CodeGen codeGen) : base(codeGen)
		{
		}
		protected abstract void GenerateXmlPrefix();
		/// <summary>
		/// Called before each line of the comment is written.
		/// </summary>
		protected virtual void StartXmlCommentLine(XmlDocComment comment)
		{
		}
		public override bool GenerateElement(LanguageElement element)
		{
			XmlDocComment comment = element as XmlDocComment;
			if (comment == null)
				return false;
			string text = comment.Name == null ? string.Empty : comment.Name.Replace("\r\n", "\n");
			// A comment built of elements (no parsed text) is written as their markup, each
			// element of its top level on a line of its own.
			if (text.Length == 0)
				foreach (LanguageElement node in comment.Nodes)
					text += (text.Length == 0 ? "" : "\n") + CodeGen.GenerateCode(node).Replace("\r\n", "\n");
			foreach (string line in text.Split('\n'))
			{
				// A parsed comment holds its lines with their markers (/// or '''): the prefix
				// takes their place.
				string content = line.TrimStart();
				if (content.StartsWith("///") || content.StartsWith("'''"))
					content = content.Substring(3);
				else
					content = line;
				StartXmlCommentLine(comment);
				GenerateXmlPrefix();
				Code.WriteLine(content);
			}
			return true;
		}
	}
	public abstract class NamespaceGenBase : LanguageElementCodeGenBase
	{
		protected NamespaceGenBase(CodeGen codeGen) : base(codeGen)
		{
		}
		protected abstract void GenerateNamespace(Namespace element);
		public override bool GenerateElement(LanguageElement element)
		{
			Namespace ns = element as Namespace;
			if (ns == null)
				return false;
			GenerateNamespace(ns);
			return true;
		}
	}
	public abstract class NamespaceReferenceGenBase : LanguageElementCodeGenBase
	{
		protected NamespaceReferenceGenBase(CodeGen codeGen) : base(codeGen)
		{
		}
		protected abstract void GenerateExternAlias(ExternAlias element);
		protected abstract void GenerateNamespaceReference(NamespaceReference element);
		public override bool GenerateElement(LanguageElement element)
		{
			if (element is ExternAlias)
				GenerateExternAlias((ExternAlias)element);
			else if (element is NamespaceReference)
				GenerateNamespaceReference((NamespaceReference)element);
			else
				return false;
			return true;
		}
	}
}
