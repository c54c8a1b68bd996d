/*
 * Declares the read-only contracts through which statement and expression nodes are consumed. Most
 * are empty marker interfaces, and their place in the inheritance tree is the whole contract. A
 * caller tests a node against a family marker such as IFlowBreakStatement or ITypeCheckExpression
 * to handle all its members at once, and reaches operands only through the few getters declared
 * here. Only IBinaryOperatorExpressionType allows writing: it lets the operator and its text range
 * be set after construction. Repeating IStatement, IExpression or IElement in a base list adds
 * nothing beyond what the inherited interfaces already bring.
 */
namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The statement and expression interfaces that the lite model and the callers use and that
	/// had no declaration. Each declares the members that its callers read through it.
	/// </summary>
	public interface IFlowBreakStatement : IStatement, IElement
	{
	}
	/// <summary>
	/// Abort, break, continue and yield all derive from IFlowBreakStatement, so one type test
	/// against it matches all four.
	/// </summary>
	public interface IAbortStatement : IFlowBreakStatement, IStatement, IElement
	{
	}
	public interface IBreakStatement : IFlowBreakStatement, IStatement, IElement
	{
	}
	public interface IContinueStatement : IFlowBreakStatement, IStatement, IElement
	{
	}
	public interface IYieldStatement : IFlowBreakStatement, IStatement, IElement
	{
	}
	/// <summary>
	/// This derives from IYieldStatement rather than directly from IFlowBreakStatement, so a check
	/// for IYieldStatement also matches a yield break, and through it the flow-break family.
	/// </summary>
	public interface IYieldBreakStatement : IYieldStatement
	{
	}
	public interface IConditionalStatement : IStatement, IElement
	{
	}
	public interface IElseStatement : IConditionalStatement, IStatement, IElement
	{
	}
	/// <summary>
	/// An else-if is both an if statement and a conditional statement, so code that handles
	/// IIfStatement sees it too.
	/// </summary>
	public interface IElseIfStatement : IIfStatement, IConditionalStatement, IStatement, IElement
	{
	}
	/// <summary>
	/// Catch counts as a conditional statement. ExceptionVariable and Condition are typed only as
	/// IElement, so a caller must cast to reach anything more specific.
	/// </summary>
	public interface ICatchStatement : IConditionalStatement, IStatement, IElement
	{
		IElement ExceptionVariable { get; }
		IElement Condition { get; }
	}
	public interface ITryStatement : IStatement, IElement
	{
	}
	public interface IFinallyStatement : IStatement, IElement
	{
	}
	public interface IUncheckedStatement : IStatement, IElement
	{
	}
	public interface IAddHandlerStatement : IHandlerStatement, IStatement, IElement
	{
	}
	public interface IRemoveHandlerStatement : IHandlerStatement, IStatement, IElement
	{
	}
	/// <summary>
	/// Unlike IAssignmentExpression, which is a binary operator expression, this statement form
	/// names its target LeftSide and its value Expression beside the operator kind.
	/// </summary>
	public interface IAssignmentStatement : IStatement, IElement
	{
		IExpression LeftSide { get; }
		AssignmentOperatorType AssignmentOperator { get; }
		IExpression Expression { get; }
	}
	public interface ICaseClauseStatement : IStatement, IElement
	{
		IExpression StartExpression { get; }
		IExpression EndExpression { get; }
	}
	/// <summary>
	/// Adds typed lookups by index, by name and by position on top of the non-generic ICollection,
	/// whose enumeration still yields object.
	/// </summary>
	public interface ICaseClauseCollection : System.Collections.ICollection
	{
		int IndexOf(ICaseClauseStatement statement);
		ICaseClauseStatement Find(string name);
		ICaseClauseStatement this[int index] { get; }
	}
	public interface ICaseClausesList : IElement
	{
		ICaseClauseCollection Clauses { get; }
	}
	/// <summary>
	/// A case branch exposes its Expression, its clause list and whether it is the default branch.
	/// </summary>
	public interface ICaseStatement : IStatement, IElement
	{
		IExpression Expression { get; }
		ICaseClausesList CaseClauses { get; }
		bool IsDefault { get; }
	}
	public interface ICaseStatementCollection : System.Collections.ICollection
	{
		int IndexOf(ICaseStatement statement);
		ICaseStatement Find(string name);
		ICaseStatement this[int index] { get; }
	}

	public interface IOperatorExpression : IExpression, IElement
	{
	}
	/// <summary>
	/// This is the parent of the assignment, equality, null-coalescing, attribute-initializer and
	/// type-check interfaces, so each of them exposes LeftSide, RightSide and BinaryOperator.
	/// </summary>
	public interface IBinaryOperatorExpression : IOperatorExpression, IExpression, IElement
	{
		IExpression LeftSide { get; }
		IExpression RightSide { get; }
		BinaryOperatorType BinaryOperator { get; }
	}
	/// <summary>
	/// Lets the lite model set the operator and the range of the operator of a binary operation.
	/// </summary>
	public interface IBinaryOperatorExpressionType
	{
		BinaryOperatorType BinaryOperator { get; set; }
		TextRange FirstNameRange { get; }
		/// <summary>
		/// The range is read through FirstNameRange but can be written only through this method,
		/// because that property has no setter.
		/// </summary>
		void SetFirstNameRange(TextRange range);
	}
	public interface IAssignmentExpression : IBinaryOperatorExpression, IOperatorExpression, IExpression, IElement
	{
		/// <summary>
		/// An assignment carries both the BinaryOperator inherited from its parent and this
		/// separate assignment operator kind.
		/// </summary>
		AssignmentOperatorType AssignmentOperatorType { get; }
	}
	public interface IAttributeVariableInitializer : IBinaryOperatorExpression, IOperatorExpression, IExpression, IElement
	{
	}
	public interface IEqualsExpression : IBinaryOperatorExpression, IOperatorExpression, IExpression, IElement
	{
	}
	public interface INullCoalescingExpression : IBinaryOperatorExpression, IOperatorExpression, IExpression, IElement
	{
	}
	/// <summary>
	/// IIsExpression and IIsNotExpression derive from this, so one test covers both type checks.
	/// </summary>
	public interface ITypeCheckExpression : IBinaryOperatorExpression, IOperatorExpression, IExpression, IElement
	{
	}
	public interface IIsExpression : ITypeCheckExpression, IBinaryOperatorExpression, IOperatorExpression, IExpression, IElement
	{
	}
	public interface IIsNotExpression : ITypeCheckExpression, IBinaryOperatorExpression, IOperatorExpression, IExpression, IElement
	{
	}
	public interface ILogicalInversionExpression : IUnaryOperatorExpression, IOperatorExpression, IExpression, IElement
	{
	}
	public interface IUnaryIncrementExpression : IUnaryOperatorExpression, IOperatorExpression, IExpression, IElement
	{
	}
	public interface IUnaryDecrementExpression : IUnaryOperatorExpression, IOperatorExpression, IExpression, IElement
	{
	}
	public interface IConditionalExpression : IExpression, IElement
	{
		IExpression Condition { get; }
		IExpression TrueExpression { get; }
		IExpression FalseExpression { get; }
	}
	/// <summary>
	/// The If operator form shares Condition, TrueExpression and FalseExpression with the general
	/// conditional expression.
	/// </summary>
	public interface IIfOperatorExpression : IConditionalExpression, IExpression, IElement
	{
	}
	public interface IAddressOfExpression : IExpression, IElement
	{
		IExpression Expression { get; }
	}
	public interface ICheckedExpression : IExpression, IElement
	{
		IExpression Expression { get; }
	}
	public interface IArgumentDirectionExpression : IExpression, IElement
	{
		ArgumentDirection Direction { get; }
		IExpression Expression { get; }
	}
	public interface IArrayInitializerExpression : IExpression, IElement
	{
		IExpressionCollection Initializers { get; }
	}
	public interface IArrayCreateExpression : IExpression, IElement
	{
		ITypeReferenceExpression BaseType { get; }
		IExpressionCollection Dimensions { get; }
		IArrayInitializerExpression Initializer { get; }
	}
	public interface IComplexExpression : IExpression, IElement
	{
		IExpressionCollection Expressions { get; }
	}
	public interface IThisReferenceExpression : IExpression, IElement
	{
	}
	public interface IBaseReferenceExpression : IExpression, IElement
	{
	}
	public interface IAnonymousMethodExpression : IExpression, IElement
	{
		IParameterElementCollection Parameters { get; }
	}
	/// <summary>
	/// A lambda is treated as an anonymous method here, so its Parameters come from
	/// IAnonymousMethodExpression.
	/// </summary>
	public interface ILambdaExpression : IAnonymousMethodExpression, IExpression, IElement
	{
	}
	public interface ILambdaImplicitlyTypedParam : IParameterElement
	{
	}
	public interface IMethodReferenceExpression : IReferenceExpression, IExpression, IElement, IGenericExpression, IWithSource
	{
	}
	public interface IQualifiedElementReferenceExpression : IElementReferenceExpression, IReferenceExpression, IExpression, IElement, IGenericExpression, IWithSource
	{
	}
	/// <summary>
	/// Pointer and nested qualified references both derive from this, and through it from
	/// IQualifiedElementReferenceExpression, so code written for qualified references also sees
	/// these C++ forms.
	/// </summary>
	public interface ICppQualifiedElementReferenceExpression : IQualifiedElementReferenceExpression
	{
	}
	public interface IPointerElementReference : ICppQualifiedElementReferenceExpression
	{
	}
	public interface IQualifiedNestedReference : ICppQualifiedElementReferenceExpression
	{
	}
	public interface IAnonymousTypeReferenceExpression : ITypeReferenceExpression
	{
		IAnonymousTypeElement AnonymousType { get; }
	}
	/// <summary>
	/// CTypeExpression, DirectCastExpression and CastTargetExpression implement these three
	/// markers, and all of them extend TypeCastExpression. Each marker lets a caller tell the cast
	/// syntax apart by type test alone.
	/// </summary>
	public interface ICTypeExpression : ITypeCastExpression, IExpression, IElement
	{
	}
	public interface IDirectCastExpression : ITypeCastExpression, IExpression, IElement
	{
	}
	public interface ICastTargetExpression : ITypeCastExpression, IExpression, IElement
	{
	}
	public interface IQueryExpressionBase : IExpression, IElement
	{
	}
	/// <summary>
	/// A range variable of a query (from x in ..., let y = ...).
	/// </summary>
	public interface IQueryIdent : IElement
	{
	}
	/// <summary>
	/// An aggregate query is both a from expression and a query expression. It adds its list of
	/// query operators and the elements of its Into part.
	/// </summary>
	public interface IAggregateExpression : IFromExpression, IQueryExpressionBase, IExpression, IElement
	{
		IExpressionCollection QueryOperators { get; }
		IElementCollection IntoElements { get; }
	}
}
