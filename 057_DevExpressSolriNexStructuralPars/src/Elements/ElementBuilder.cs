using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Builds elements for code that is to be written. Build methods return a new element; Add
	/// methods build one and add it to a parent, or to the builder's top-level elements when the
	/// parent is null. Where a part may be given as text or as an element (an expression, a
	/// type), text becomes a snippet.
	/// </summary>
	public partial class ElementBuilder : IElementBuilder
	{
		readonly LanguageElementCollection _TopLevelElements = new LanguageElementCollection();

		public ElementBuilder()
		{
		}

		#region Top level and code
		/// <summary>
		/// Adds node to parent, or to the top-level elements when parent is null.
		/// </summary>
		public LanguageElement AddNode(LanguageElement parent, LanguageElement node)
		{
			if (node == null)
				return null;
			if (parent == null)
				_TopLevelElements.Add(node);
			else
				parent.AddNode(node);
			return node;
		}
		public void AddNodes(LanguageElement parent, LanguageElementCollection nodes)
		{
			if (nodes == null)
				return;
			foreach (LanguageElement node in nodes)
				AddNode(parent, node);
		}
		protected void AddDetailNodes(LanguageElement parent, ICollection nodes)
		{
			if (parent != null)
				parent.AddDetailNodes(nodes);
		}
		public void AddStatement(LanguageElement parent, Statement statement)
		{
			AddNode(parent, statement);
		}
		public void ClearTopLevelElements()
		{
			_TopLevelElements.Clear();
		}
		public LanguageElementCollection TopLevelElements
		{
			get { return _TopLevelElements; }
		}
		#endregion

		#region Parts given as text or elements
		/// <summary>
		/// The expression source stands for: itself when it is one, a snippet of its text when it
		/// is text; null for null or empty text.
		/// </summary>
		protected Expression GetExpression(object source)
		{
			if (source == null)
				return null;
			Expression expression = source as Expression;
			if (expression != null)
				return expression;
			string text = source.ToString();
			return text.Length == 0 ? null : new SnippetExpression(text);
		}
		/// <summary>
		/// The type reference source stands for: itself, or a reference to the type it names.
		/// </summary>
		protected TypeReferenceExpression GetTypeReferenceExpression(object source)
		{
			if (source == null)
				return null;
			TypeReferenceExpression typeReference = source as TypeReferenceExpression;
			if (typeReference != null)
				return typeReference;
			string name = source.ToString();
			return name.Length == 0 ? null : new TypeReferenceExpression(name);
		}
		protected ExpressionCollection GetSnippetExpressions(string[] code)
		{
			ExpressionCollection result = new ExpressionCollection();
			if (code != null)
				foreach (string item in code)
					result.Add(new SnippetExpression(item));
			return result;
		}
		static string GetTypeName(object type)
		{
			if (type == null)
				return String.Empty;
			TypeReferenceExpression typeReference = type as TypeReferenceExpression;
			return typeReference != null ? typeReference.ToString() : type.ToString();
		}
		static void SetType(Member member, object type)
		{
			TypeReferenceExpression typeReference = type as TypeReferenceExpression;
			if (typeReference != null)
				member.SetMemberTypeReference(typeReference);
		}
		Expression GetMethodReference(object source)
		{
			string name = source as string;
			if (name != null)
				return name.Length == 0 ? null : new MethodReferenceExpression(name);
			return GetExpression(source);
		}
		#endregion

		#region Expressions
		public SnippetExpression BuildSnippetExpression(string code)
		{
			return new SnippetExpression(code);
		}
		public PrimitiveExpression BuildPrimitiveFromObject(object value)
		{
			return new PrimitiveExpression(value);
		}
		public ElementReferenceExpression BuildElementReference(string name)
		{
			return new ElementReferenceExpression(name);
		}
		/// <summary>
		/// A reference to name qualified by source ("source.name"); unqualified without a source.
		/// </summary>
		public virtual ElementReferenceExpression BuildQualifiedElementReference(object source, string name)
		{
			Expression qualifier = GetExpression(source);
			if (qualifier == null)
				return new ElementReferenceExpression(name);
			return new QualifiedElementReference(qualifier, name, SourceRange.Empty);
		}
		/// <summary>
		/// The member name of source, as the operator says; the plain access by default.
		/// </summary>
		public virtual ElementReferenceExpression BuildMemberAccessReference(object source, string name, MemberAccesOperatorType operatorType)
		{
			return BuildQualifiedElementReference(source, name);
		}
		public void AddMemberAccessReference(LanguageElement parent, string source, string name, MemberAccesOperatorType operatorType)
		{
			AddNode(parent, BuildMemberAccessReference(source, name, operatorType));
		}
		public TypeReferenceExpression BuildTypeReference(string name)
		{
			return new TypeReferenceExpression(name);
		}
		/// <summary>
		/// A reference to the type name within the type or namespace source.
		/// </summary>
		public virtual TypeReferenceExpression BuildTypeReference(object source, string name)
		{
			TypeReferenceExpression qualifier = GetTypeReferenceExpression(source);
			if (qualifier == null)
				return new TypeReferenceExpression(name);
			return new TypeReferenceExpression(name, SourceRange.Empty, qualifier);
		}
		public MethodCallExpression BuildMethodCallExpression(object source)
		{
			return BuildMethodCallExpression(source, null);
		}
		public MethodCallExpression BuildMethodCallExpression(object source, ExpressionCollection arguments)
		{
			MethodCallExpression result = new MethodCallExpression(GetMethodReference(source));
			if (arguments != null)
				foreach (Expression argument in arguments)
					result.AddArgument(argument);
			return result;
		}
		public ObjectCreationExpression BuildObjectCreationExpression(string typeName, ExpressionCollection arguments)
		{
			return new ObjectCreationExpression(new TypeReferenceExpression(typeName), arguments);
		}
		/// <summary>
		/// The creation of a managed object; the same as BuildObjectCreationExpression where the
		/// language has one kind of object.
		/// </summary>
		public virtual ObjectCreationExpression BuildManagedObjectCreationExpression(string typeName, ExpressionCollection arguments)
		{
			return BuildObjectCreationExpression(typeName, arguments);
		}
		public virtual ObjectCreationExpression BuildManagedObjectCreationExpression(string typeName, string[] arguments)
		{
			return BuildManagedObjectCreationExpression(typeName, GetSnippetExpressions(arguments));
		}
		public RelationalOperation BuildRelationalOperation(object leftSide, RelationalOperator relationalOperator, object rightSide)
		{
			return new RelationalOperation(GetExpression(leftSide), relationalOperator, GetExpression(rightSide));
		}
		/// <summary>
		/// Compares the result of a call with a number, as in "Compare(a, b) == 0".
		/// </summary>
		public RelationalOperation Op(MethodCallExpression methodCall, RelationalOperator relationalOperator, int value)
		{
			return new RelationalOperation(methodCall, relationalOperator, new PrimitiveExpression(value));
		}
		public LogicalOperation BuildLogicalOperation(object leftSide, LogicalOperator logicalOperator, object rightSide)
		{
			return new LogicalOperation(GetExpression(leftSide), logicalOperator, GetExpression(rightSide));
		}
		public AssignmentExpression BuildAssignmentExpression(object leftSide, object rightSide, AssignmentOperatorType assignmentOperator)
		{
			return new AssignmentExpression(GetExpression(leftSide), assignmentOperator, GetExpression(rightSide));
		}
		#endregion

		#region Statements
		public Statement BuildStatement(string code)
		{
			return new SnippetCodeStatement(code);
		}
		public Statement BuildSnippetStatement(string code)
		{
			return new SnippetCodeStatement(code);
		}
		public Assignment BuildAssignment(object leftSide, object expression)
		{
			return new Assignment(GetExpression(leftSide), GetExpression(expression));
		}
		public Assignment AddAssignment(LanguageElement parent, object leftSide, object expression)
		{
			return (Assignment)AddNode(parent, BuildAssignment(leftSide, expression));
		}
		public Assignment BuildAssignment(object leftSide, object expression, AssignmentOperatorType assignmentOperator)
		{
			return new Assignment(GetExpression(leftSide), assignmentOperator, GetExpression(expression));
		}
		public Assignment AddAssignment(LanguageElement parent, object leftSide, object expression, AssignmentOperatorType assignmentOperator)
		{
			return (Assignment)AddNode(parent, BuildAssignment(leftSide, expression, assignmentOperator));
		}
		public MethodCall BuildMethodCall(object source)
		{
			return new MethodCall(GetMethodReference(source));
		}
		/// <summary>
		/// A call of name on qualifier (unqualified without one) with the arguments.
		/// </summary>
		public MethodCall BuildMethodCall(string name, ExpressionCollection arguments, Expression qualifier)
		{
			MethodCall result = new MethodCall(new MethodReferenceExpression(qualifier, name, SourceRange.Empty));
			if (arguments != null)
				foreach (Expression argument in arguments)
					result.AddArgument(argument);
			return result;
		}
		/// <summary>
		/// The same with the qualifier given as text.
		/// </summary>
		public MethodCall BuildMethodCall(string name, ExpressionCollection arguments, string qualifier)
		{
			return BuildMethodCall(name, arguments, GetExpression(qualifier));
		}
		public MethodCall AddMethodCall(LanguageElement parent, string name)
		{
			return (MethodCall)AddNode(parent, BuildMethodCall(name));
		}
		public MethodCall AddMethodCall(LanguageElement parent, string name, ExpressionCollection arguments, Expression qualifier)
		{
			return (MethodCall)AddNode(parent, BuildMethodCall(name, arguments, qualifier));
		}
		public Return BuildReturn()
		{
			return new Return();
		}
		public Return BuildReturn(object expression)
		{
			return new Return(GetExpression(expression));
		}
		public Return AddReturn(LanguageElement parent)
		{
			return (Return)AddNode(parent, BuildReturn());
		}
		public Return AddReturn(LanguageElement parent, object expression)
		{
			return (Return)AddNode(parent, BuildReturn(expression));
		}
		public If BuildIf(Expression condition)
		{
			return new If(condition);
		}
		public If AddIf(LanguageElement parent, object condition)
		{
			return (If)AddNode(parent, BuildIf(GetExpression(condition)));
		}
		public Else BuildElse()
		{
			return new Else();
		}
		/// <summary>
		/// Adds an else after what parent already holds: after the if it belongs to.
		/// </summary>
		public Else AddElse(LanguageElement parent)
		{
			// Among the top-level elements (which have no parent to hold them in order) the if is told that its
			// else follows, as the parser tells it.
			If previous = parent == null && _TopLevelElements.Count > 0 ? _TopLevelElements[_TopLevelElements.Count - 1] as If : null;
			if (previous != null)
				previous._HasElseStatement = true;
			return (Else)AddNode(parent, BuildElse());
		}
		public Try AddTry(LanguageElement parent)
		{
			return (Try)AddNode(parent, new Try());
		}
		public Finally AddFinally(LanguageElement parent)
		{
			return (Finally)AddNode(parent, new Finally());
		}
		public void AddContinue(LanguageElement parent)
		{
			AddNode(parent, new Continue());
		}
		/// <summary>
		/// A loop with the condition alone.
		/// </summary>
		public For BuildFor(Expression condition)
		{
			For result = new For();
			result.Condition = condition;
			return result;
		}
		/// <summary>
		/// A counting loop: the counter starts at 0, runs while condition holds (up to the right
		/// side of a comparison, for languages that loop "to" a value) and goes up by one.
		/// </summary>
		public For BuildFor(string counterName, Expression condition)
		{
			For result = BuildFor(condition);
			result.AddInitializer(new InitializedVariable("int", counterName, new PrimitiveExpression(0)));
			RelationalOperation comparison = condition as RelationalOperation;
			if (comparison != null && comparison.RightSide != null)
				result.ToExpression = (Expression)comparison.RightSide.Clone();
			result.AddIncrementor(new UnaryIncrement(new ElementReferenceExpression(counterName), true));
			return result;
		}
		public For AddFor(LanguageElement parent, string counterName, Expression condition)
		{
			return (For)AddNode(parent, BuildFor(counterName, condition));
		}
		/// <summary>
		/// A loop over collection with a variable of the given type and name.
		/// </summary>
		public ForEach BuildForEach(string typeName, string variableName, Expression collection)
		{
			return new ForEach(new Variable(typeName, variableName), collection, null, null, SourceRange.Empty);
		}
		public Comment BuildComment(string text, CommentType commentType)
		{
			return new Comment(text, commentType);
		}
		#endregion

		#region Variables and parameters
		public Variable BuildVariable(object type, string name)
		{
			Variable result = new Variable(GetTypeName(type), name);
			SetType(result, type);
			return result;
		}
		public Variable AddVariable(LanguageElement parent, object type, string name)
		{
			return (Variable)AddNode(parent, BuildVariable(type, name));
		}
		public InitializedVariable BuildInitializedVariable(object type, string name, object expression)
		{
			InitializedVariable result = new InitializedVariable(GetTypeName(type), name, GetExpression(expression));
			SetType(result, type);
			return result;
		}
		public InitializedVariable AddInitializedVariable(LanguageElement parent, object type, string name, object expression)
		{
			return (InitializedVariable)AddNode(parent, BuildInitializedVariable(type, name, expression));
		}
		/// <summary>
		/// A variable whose type comes from its initial value ("var x = value").
		/// </summary>
		public ImplicitVariable BuildImplicitVariable(string name, object expression)
		{
			return new ImplicitVariable(name, GetExpression(expression));
		}
		public ImplicitVariable AddImplicitVariable(LanguageElement parent, string name, object expression)
		{
			return (ImplicitVariable)AddNode(parent, BuildImplicitVariable(name, expression));
		}
		public Param BuildParameter(object type, string name, ArgumentDirection direction)
		{
			Param result = new Param(GetTypeName(type), name);
			SetType(result, type);
			result.Direction = direction;
			return result;
		}
		public Param BuildInParam(object type, string name)
		{
			return BuildParameter(type, name, ArgumentDirection.In);
		}
		/// <summary>
		/// Adds the parameter to the parameters of parent (a method, accessor or delegate), or to
		/// the top-level elements when parent is null.
		/// </summary>
		Param AddParameter(LanguageElement parent, Param parameter)
		{
			MemberWithParameters member = parent as MemberWithParameters;
			if (member != null)
				member.AddParameter(parameter);
			else
				AddNode(parent, parameter);
			return parameter;
		}
		public Param AddInParam(LanguageElement parent, object type, string name)
		{
			return AddParameter(parent, BuildParameter(type, name, ArgumentDirection.In));
		}
		public Param AddRefParam(LanguageElement parent, object type, string name)
		{
			return AddParameter(parent, BuildParameter(type, name, ArgumentDirection.Ref));
		}
		public Param AddOutParam(LanguageElement parent, object type, string name)
		{
			return AddParameter(parent, BuildParameter(type, name, ArgumentDirection.Out));
		}
		#endregion

		#region Members and types
		public Method BuildMethod(string returnType, string name)
		{
			return new Method(returnType, name);
		}
		public Method AddMethod(LanguageElement parent, string returnType, string name)
		{
			return (Method)AddNode(parent, BuildMethod(returnType, name));
		}
		public Method BuildConstructor(string className)
		{
			Method result = new Method(className);
			result.MethodType = MethodTypeEnum.Constructor;
			return result;
		}
		public virtual ConstructorInitializer BuildConstructorInitializer(string name, ExpressionCollection arguments)
		{
			ConstructorInitializer result = new ConstructorInitializer(InitializerTarget.Expression);
			result.AddNode(new ElementReferenceExpression(name));
			AddDetailNodes(result, arguments);
			return result;
		}
		public virtual ConstructorInitializer BuildBaseConstructorInitializer(ExpressionCollection arguments)
		{
			ConstructorInitializer result = new ConstructorInitializer(InitializerTarget.Ancestor);
			AddDetailNodes(result, arguments);
			return result;
		}
		public virtual ConstructorInitializer BuildThisConstructorInitializer(ExpressionCollection arguments)
		{
			ConstructorInitializer result = new ConstructorInitializer(InitializerTarget.ThisClass);
			AddDetailNodes(result, arguments);
			return result;
		}
		/// <summary>
		/// Puts initializer in front of the body of the constructor.
		/// </summary>
		public virtual ConstructorInitializer AddConstructorInitializer(Method parent, ConstructorInitializer initializer)
		{
			if (initializer == null)
				return null;
			if (parent == null)
				return (ConstructorInitializer)AddNode(null, initializer);
			parent.InsertNode(0, initializer);
			return initializer;
		}
		public void AddThisConstructorInitializer(Method parent, ExpressionCollection arguments)
		{
			AddConstructorInitializer(parent, BuildThisConstructorInitializer(arguments));
		}
		public Get BuildGetter()
		{
			return new Get();
		}
		public Set BuildSetter()
		{
			return new Set();
		}
		public Get AddGetter(Property property)
		{
			return (Get)AddNode(property, BuildGetter());
		}
		public Property BuildProperty(object type, string name)
		{
			Property result = new Property(GetTypeName(type), name);
			SetType(result, type);
			return result;
		}
		/// <summary>
		/// A property with the accessors given (either may be null).
		/// </summary>
		public Property BuildProperty(object type, string name, Get getter, Set setter)
		{
			Property result = BuildProperty(type, name);
			AddNode(result, getter);
			AddNode(result, setter);
			return result;
		}
		public Property AddProperty(LanguageElement parent, object type, string name)
		{
			return (Property)AddNode(parent, BuildProperty(type, name));
		}
		public Property AddProperty(LanguageElement parent, object type, string name, Get getter, Set setter)
		{
			return (Property)AddNode(parent, BuildProperty(type, name, getter, setter));
		}
		public Class AddClass(LanguageElement parent, string name)
		{
			return (Class)AddNode(parent, new Class(name));
		}
		public Struct AddStruct(LanguageElement parent, string name)
		{
			return (Struct)AddNode(parent, new Struct(name));
		}
		public virtual Interface BuildInterface(string name)
		{
			return new Interface(name);
		}
		public virtual Interface BuildInterfaceClass(string name)
		{
			return BuildInterface(name);
		}
		public virtual Interface BuildInterfaceStruct(string name)
		{
			return BuildInterface(name);
		}
		public DelegateDefinition AddDelegateDefinition(LanguageElement parent, string name, LanguageElementCollection parameters)
		{
			DelegateDefinition result = new DelegateDefinition(name);
			if (parameters != null)
				foreach (LanguageElement parameter in parameters)
				{
					Param param = parameter as Param;
					if (param != null)
						result.AddParameter(param);
				}
			return (DelegateDefinition)AddNode(parent, result);
		}
		public NamespaceReference AddNamespaceReference(LanguageElement parent, string name)
		{
			return (NamespaceReference)AddNode(parent, new NamespaceReference(name));
		}
		public void AddSnippetCodeElement(LanguageElement parent, string code)
		{
			AddNode(parent, new SnippetCodeElement(code));
		}
		#endregion

		#region Attributes
		public AttributeSection AddAttributeSection(CodeElement target)
		{
			AttributeSection result = new AttributeSection();
			if (target != null)
				target.AddAttributeSection(result);
			else
				AddNode(null, result);
			return result;
		}
		/// <summary>
		/// Adds the attribute name, qualified by qualifier when one is given, to the section.
		/// </summary>
		public Attribute AddAttribute(AttributeSection section, Expression qualifier, string name)
		{
			Attribute result = new Attribute(name);
			if (qualifier != null)
				result.Qualifier = qualifier;
			return (Attribute)AddNode(section, result);
		}
		public void AddArgument(Attribute attribute, Expression argument)
		{
			if (attribute != null)
				attribute.AddArgument(argument);
		}
		#endregion
	}
}
