/*
 * Models loop statements: the C-style and VB for loop, foreach, while, and do loops whose
 * condition can come first or last and read as while or until. Setters send single parts through
 * ElementParts.ReplaceDetail. CloneDataFrom copies each part with GetClone after the base copy,
 * ReplaceOwnedReference swaps each one, and Clone builds an empty instance and fills it through
 * CloneDataFrom. For also keeps three lists (initializers, incrementors and the Next variables)
 * that are created the first time their property is read. For, ForEach and While derive from
 * ConditionalParentToSingleStatement, while Do derives from ParentingStatement.
 */
using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// for (initializers; condition; incrementors) ..., or VB's For x = a To b Step c ... Next.
	/// The initializers, the condition, the incrementors and the VB expressions are detail nodes.
	/// </summary>
	[Serializable]
	public class For : ConditionalParentToSingleStatement, IForStatement
	{
		/// <summary>
		/// Holds the initializers added by AddInitializer, which also makes each one a detail node.
		/// </summary>
		LanguageElementCollection _Initializers;
		Expression _Condition;
		/// <summary>
		/// Created with this element as its owner; only AddIncrementor and cloning fill it.
		/// </summary>
		ExpressionCollection _Incrementors;
		Expression _ToExpression;
		Expression _StepExpression;
		ExpressionCollection _NextExpressionList;

		public For()
		{
		}
		/// <summary>
		/// VB's For initializer To toExpression Step stepExpression.
		/// </summary>
		public For(LanguageElement initializer, Expression toExpression, Expression stepExpression, LanguageElementCollection nodes, SourceRange range)
		{
			// Null is skipped here. The order is initializer, To, Step, nodes, then range;
			// Condition is left null, since a VB loop uses the To and Step expressions.
			AddInitializer(initializer);
			ToExpression = toExpression;
			StepExpression = stepExpression;
			if (nodes != null)
				AddNodes(nodes);
			SetRange(range);
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			For statement = source as For;
			if (statement == null)
				return;
			// The list is copied only when the source had one; otherwise _Initializers stays null
			// until the Initializers getter creates an empty list.
			if (statement._Initializers != null)
			{
				_Initializers = new LanguageElementCollection();
				foreach (LanguageElement initializer in statement._Initializers)
					_Initializers.Add(ElementParts.GetClone(statement, this, initializer, options));
			}
			_Condition = ElementParts.GetClone(statement, this, statement._Condition, options) as Expression;
			_ToExpression = ElementParts.GetClone(statement, this, statement._ToExpression, options) as Expression;
			_StepExpression = ElementParts.GetClone(statement, this, statement._StepExpression, options) as Expression;
			// Both expression lists are cloned with ExpressionCollection.CloneParts, which
			// receives the source and the new owner.
			_Incrementors = ExpressionCollection.CloneParts(statement, this, statement._Incrementors, options);
			_NextExpressionList = ExpressionCollection.CloneParts(statement, this, statement._NextExpressionList, options);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			_Condition = ElementParts.Swap(_Condition, oldElement, newElement);
			_ToExpression = ElementParts.Swap(_ToExpression, oldElement, newElement);
			_StepExpression = ElementParts.Swap(_StepExpression, oldElement, newElement);
			// For the collections the return value of Swap is discarded, while the single fields
			// take the returned reference.
			ElementParts.Swap(_Initializers, oldElement, newElement);
			ElementParts.Swap(_Incrementors, oldElement, newElement);
			ElementParts.Swap(_NextExpressionList, oldElement, newElement);
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			For result = new For();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// The declarations and assignments that run before the loop.
		/// </summary>
		public LanguageElementCollection Initializers
		{
			get
			{
				// Reading this allocates an empty list when there is none, whereas the
				// IForStatement view checks the field and allocates nothing.
				if (_Initializers == null)
					_Initializers = new LanguageElementCollection();
				return _Initializers;
			}
		}
		public void AddInitializer(LanguageElement initializer)
		{
			if (initializer == null)
				return;
			// The initializer is kept both in the list and among the detail nodes, so code that
			// removes one has to update both.
			Initializers.Add(initializer);
			AddDetailNode(initializer);
		}
		public Expression Condition
		{
			get { return _Condition; }
			set { _Condition = ElementParts.ReplaceDetail(this, _Condition, value); }
		}
		public void SetCondition(Expression condition)
		{
			// Same as the setter: the value passes through ReplaceDetail.
			Condition = condition;
		}
		/// <summary>
		/// The expressions that run after each pass.
		/// </summary>
		public ExpressionCollection Incrementors
		{
			get
			{
				// The collection is created with this element as owner, the same way as
				// _NextExpressionList.
				if (_Incrementors == null)
					_Incrementors = new ExpressionCollection(this);
				return _Incrementors;
			}
		}
		public void AddIncrementor(Expression incrementor)
		{
			// Null is ignored; the incrementor goes only into the owned collection, with no
			// AddDetailNode call.
			if (incrementor != null)
				Incrementors.Add(incrementor);
		}
		/// <summary>
		/// VB: the last value of the loop variable.
		/// </summary>
		public Expression ToExpression
		{
			get { return _ToExpression; }
			set { _ToExpression = ElementParts.ReplaceDetail(this, _ToExpression, value); }
		}
		/// <summary>
		/// VB: the value added to the loop variable after each pass.
		/// </summary>
		public Expression StepExpression
		{
			get { return _StepExpression; }
			set { _StepExpression = ElementParts.ReplaceDetail(this, _StepExpression, value); }
		}
		/// <summary>
		/// VB: the variables named after Next.
		/// </summary>
		public ExpressionCollection NextExpressionList
		{
			get
			{
				if (_NextExpressionList == null)
					_NextExpressionList = new ExpressionCollection(this);
				return _NextExpressionList;
			}
		}
		protected override int ThisMaintenanceComplexity
		{
			get { return 3; }
		}
		protected override int ThisCyclomaticComplexity
		{
			get { return 1; }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.For; }
		}
		IExpression IForStatement.Condition
		{
			get { return _Condition; }
		}
		IElementCollection IForStatement.Initializers
		{
			get
			{
				// A fresh collection is returned on each read; with no initializers it is empty
				// and _Initializers stays null.
				IElementCollection result = new IElementCollection();
				if (_Initializers != null)
					foreach (LanguageElement initializer in _Initializers)
						result.Add(initializer);
				return result;
			}
		}
		IExpressionCollection IForStatement.Incrementors
		{
			// Goes through the property, so reading the interface view creates the list when
			// missing; NextExpressions does the same.
			get { return Incrementors; }
		}
		IExpression IForStatement.ToExpression
		{
			get { return _ToExpression; }
		}
		IExpression IForStatement.StepExpression
		{
			get { return _StepExpression; }
		}
		IExpressionCollection IForStatement.NextExpressions
		{
			get { return NextExpressionList; }
		}
	}

	/// <summary>
	/// foreach (variable in expression) ...: the loop variable (or the VB control expression)
	/// comes first among the detail nodes, then the expression.
	/// </summary>
	[Serializable]
	public class ForEach : ConditionalParentToSingleStatement, IForEachStatement
	{
		/// <summary>
		/// A LanguageElement rather than an Expression, so it can hold either a declaration or an
		/// assigned expression.
		/// </summary>
		LanguageElement _LoopVariable;
		Expression _Expression;
		Expression _NextExpression;

		public ForEach()
		{
		}
		public ForEach(LanguageElement loopVariable, Expression expression, Expression nextExpression, LanguageElementCollection nodes, SourceRange range)
		{
			// Each part goes through its setter in the order loop variable, expression, Next
			// expression; then the nodes, when not null, and the range.
			LoopVariable = loopVariable;
			Expression = expression;
			NextExpression = nextExpression;
			if (nodes != null)
				AddNodes(nodes);
			SetRange(range);
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			ForEach statement = source as ForEach;
			if (statement == null)
				return;
			// No cast is needed, because the field type is LanguageElement.
			_LoopVariable = ElementParts.GetClone(statement, this, statement._LoopVariable, options);
			_Expression = ElementParts.GetClone(statement, this, statement._Expression, options) as Expression;
			_NextExpression = ElementParts.GetClone(statement, this, statement._NextExpression, options) as Expression;
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			_LoopVariable = ElementParts.Swap(_LoopVariable, oldElement, newElement);
			_Expression = ElementParts.Swap(_Expression, oldElement, newElement);
			_NextExpression = ElementParts.Swap(_NextExpression, oldElement, newElement);
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			ForEach result = new ForEach();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// The variable declared by the loop, or the expression it assigns to (VB).
		/// </summary>
		public LanguageElement LoopVariable
		{
			get { return _LoopVariable; }
			set { _LoopVariable = ElementParts.ReplaceDetail(this, _LoopVariable, value); }
		}
		/// <summary>
		/// The collection that is enumerated.
		/// </summary>
		public Expression Expression
		{
			get { return _Expression; }
			set { _Expression = ElementParts.ReplaceDetail(this, _Expression, value); }
		}
		/// <summary>
		/// VB: the variable named after Next.
		/// </summary>
		public Expression NextExpression
		{
			get { return _NextExpression; }
			set { _NextExpression = ElementParts.ReplaceDetail(this, _NextExpression, value); }
		}
		protected override int ThisMaintenanceComplexity
		{
			get { return 3; }
		}
		protected override int ThisCyclomaticComplexity
		{
			get { return 1; }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.ForEach; }
		}
		IVariableDeclarationStatement IForEachStatement.LoopVariable
		{
			// The as cast returns null when the loop variable is not a declaration, such as a VB
			// control expression.
			get { return _LoopVariable as IVariableDeclarationStatement; }
		}
		IExpression IForEachStatement.Expression
		{
			get { return _Expression; }
		}
		IExpression IForEachStatement.NextExpression
		{
			get { return _NextExpression; }
		}
	}

	/// <summary>
	/// while (condition) ...: the condition is its detail node.
	/// </summary>
	[Serializable]
	public class While : ConditionalParentToSingleStatement, IWhileStatement
	{
		protected Expression _Condition;

		public While()
		{
		}
		public While(Expression condition)
		{
			// Same path as the Condition setter, through ReplaceDetail.
			SetCondition(condition);
		}
		public While(Expression condition, LanguageElementCollection nodes, SourceRange range)
			: this(condition)
		{
			if (nodes != null)
				AddNodes(nodes);
			SetRange(range);
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			While statement = source as While;
			// A source that is not a While copies only the base data.
			if (statement != null)
				_Condition = ElementParts.GetClone(statement, this, statement._Condition, options) as Expression;
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			_Condition = ElementParts.Swap(_Condition, oldElement, newElement);
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			While result = new While();
			result.CloneDataFrom(this, options);
			return result;
		}
		public Expression Condition
		{
			get { return _Condition; }
			set { SetCondition(value); }
		}
		public void SetCondition(Expression condition)
		{
			_Condition = ElementParts.ReplaceDetail(this, _Condition, condition);
		}
		protected override int ThisMaintenanceComplexity
		{
			get { return 3; }
		}
		protected override int ThisCyclomaticComplexity
		{
			get { return 1; }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.While; }
		}
		IExpression IWhileStatement.Condition
		{
			get { return _Condition; }
		}
	}

	/// <summary>
	/// How the condition of a do loop is written: Do While, Do Until, or C#'s do ... while.
	/// </summary>
	public enum DoConditionType : byte
	{
		/// <summary>
		/// The first member and value zero, so a Do built with the parameterless constructor has
		/// None until set.
		/// </summary>
		None,
		While,
		Until
	}

	/// <summary>
	/// do ... while (condition), or VB's Do [While|Until c] ... Loop [While|Until c]. The
	/// condition is its detail node.
	/// </summary>
	[Serializable]
	public class Do : ParentingStatement, IDoStatement
	{
		protected Expression _Expression;
		DoConditionType _ConditionType;
		bool _ConditionAtStart;

		public Do()
		{
		}
		/// <summary>
		/// A Do built with a condition reads as While, with ConditionAtStart left false, so the
		/// condition is tested after each pass.
		/// </summary>
		public Do(Expression condition)
		{
			SetCondition(condition);
			_ConditionType = DoConditionType.While;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			Do statement = source as Do;
			if (statement == null)
				return;
			_ConditionType = statement._ConditionType;
			// The condition type and position are copied as values, and the expression is cloned
			// as a part.
			_ConditionAtStart = statement._ConditionAtStart;
			_Expression = ElementParts.GetClone(statement, this, statement._Expression, options) as Expression;
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			_Expression = ElementParts.Swap(_Expression, oldElement, newElement);
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			Do result = new Do();
			result.CloneDataFrom(this, options);
			return result;
		}
		public Expression Condition
		{
			// The field is named _Expression, but it is exposed as Condition and as
			// IDoStatement.Condition.
			get { return _Expression; }
			set { SetCondition(value); }
		}
		public void SetCondition(Expression condition)
		{
			_Expression = ElementParts.ReplaceDetail(this, _Expression, condition);
		}
		/// <summary>
		/// Whether the loop runs while or until the condition holds.
		/// </summary>
		public DoConditionType ConditionType
		{
			get { return _ConditionType; }
			// A plain flag, not checked against the condition: it can be While or Until while
			// Condition is null.
			set { _ConditionType = value; }
		}
		/// <summary>
		/// True when the condition is tested before the first pass (VB's Do While c ... Loop).
		/// </summary>
		public bool ConditionAtStart
		{
			get { return _ConditionAtStart; }
			// Independent of ConditionType; a VB Loop Until c has ConditionType Until with this
			// flag false.
			set { _ConditionAtStart = value; }
		}
		protected override int ThisMaintenanceComplexity
		{
			get { return 3; }
		}
		protected override int ThisCyclomaticComplexity
		{
			get { return 1; }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Do; }
		}
		IExpression IDoStatement.Condition
		{
			get { return _Expression; }
		}
	}
}
