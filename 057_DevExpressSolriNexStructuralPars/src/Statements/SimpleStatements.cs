/*
 * Builds the tree nodes for simple statements: jumps, assignments, method calls and the VB event
 * statements. Each node keeps its sub-expressions in fields written only by the property setters,
 * CloneDataFrom and ReplaceOwnedReference, always through ElementParts, so owned nodes stay linked
 * to this element. Cloning works the same way in every class: Clone makes an empty instance of the
 * exact type and calls CloneDataFrom, which copies the base data first and then clones the owned
 * expressions. Jump statements answer FindTarget by searching their ancestors. Assignment and
 * MethodCall can also be built from the matching expression by cloning its parts.
 */
using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// return expression;: the expression, if any, is its detail node.
	/// </summary>
	[Serializable]
	public class Return : FlowBreak, IReturnStatement
	{
		/// <summary>
		/// Null stands for a bare return with no value; ToString and the interface read it
		/// directly.
		/// </summary>
		protected Expression _Expression;

		public Return()
		{
		}
		/// <summary>
		/// Goes through the Expression setter so the value is attached as this element's detail,
		/// not just stored.
		/// </summary>
		public Return(Expression expression)
		{
			Expression = expression;
		}
		/// <summary>
		/// The base copies its own data first, and only then is the expression cloned for the new
		/// owner. A source of another type leaves the expression as it was, which is null on a
		/// fresh clone.
		/// </summary>
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			Return statement = source as Return;
			if (statement != null)
				_Expression = ElementParts.GetClone(statement, this, statement._Expression, options) as Expression;
		}
		/// <summary>
		/// Keeps the expression field in step when the base replaces an owned element, so the field
		/// follows the replacement.
		/// </summary>
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			_Expression = ElementParts.Swap(_Expression, oldElement, newElement);
		}
		/// <summary>
		/// Creates the exact type and lets CloneDataFrom fill it. Every statement class here
		/// repeats this, so a clone has the same type as the original.
		/// </summary>
		public override BaseElement Clone(ElementCloneOptions options)
		{
			Return result = new Return();
			result.CloneDataFrom(this, options);
			return result;
		}
		public Expression Expression
		{
			get { return _Expression; }
			// ReplaceDetail is given both the old and the new value, and its result becomes the
			// field. The constructor relies on this same path.
			set { _Expression = ElementParts.ReplaceDetail(this, _Expression, value); }
		}
		/// <summary>
		/// Shares FindReturnTarget with YieldReturn, since both hand control back out of the
		/// method.
		/// </summary>
		public override LanguageElement FindTarget()
		{
			return FindReturnTarget();
		}
		public override string ToString()
		{
			// Prints the expression through its own ToString, so a return of x + 1 gives "return x
			// + 1"; with no expression it is just "return".
			return _Expression == null ? "return" : "return " + _Expression;
		}
		public override int GetImageIndex()
		{
			return 82;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Return; }
		}
		/// <summary>
		/// Read-only view of the same field for code that works with the interface; writes go
		/// through the class property.
		/// </summary>
		IExpression IReturnStatement.Expression
		{
			get { return _Expression; }
		}
	}

	/// <summary>
	/// throw expression;: the exception, if any, is its detail node.
	/// </summary>
	[Serializable]
	public class Throw : Abort, IThrowStatement
	{
		/// <summary>
		/// The thrown expression; null is a bare throw and prints as "throw".
		/// </summary>
		protected Expression _Expression;

		public Throw()
		{
		}
		public Throw(Expression expression)
		{
			Expression = expression;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			// Same order as in Return: base data first, then a clone of the thrown expression
			// owned by this statement.
			base.CloneDataFrom(source, options);
			Throw statement = source as Throw;
			if (statement != null)
				_Expression = ElementParts.GetClone(statement, this, statement._Expression, options) as Expression;
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			_Expression = ElementParts.Swap(_Expression, oldElement, newElement);
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			Throw result = new Throw();
			result.CloneDataFrom(this, options);
			return result;
		}
		public Expression Expression
		{
			get { return _Expression; }
			set { _Expression = ElementParts.ReplaceDetail(this, _Expression, value); }
		}
		public override string ToString()
		{
			return _Expression == null ? "throw" : "throw " + _Expression;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Throw; }
		}
		IExpression IThrowStatement.Expression
		{
			get { return _Expression; }
		}
	}

	/// <summary>
	/// yield return expression;.
	/// </summary>
	[Serializable]
	public class YieldReturn : Yield, IYieldReturnStatement
	{
		protected Expression _Expression;

		public YieldReturn()
		{
		}
		public YieldReturn(Expression expression)
		{
			Expression = expression;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			// Copies through the Yield base first, then clones the yielded expression for this
			// owner.
			base.CloneDataFrom(source, options);
			YieldReturn statement = source as YieldReturn;
			if (statement != null)
				_Expression = ElementParts.GetClone(statement, this, statement._Expression, options) as Expression;
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			_Expression = ElementParts.Swap(_Expression, oldElement, newElement);
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			YieldReturn result = new YieldReturn();
			result.CloneDataFrom(this, options);
			return result;
		}
		public Expression Expression
		{
			get { return _Expression; }
			set { _Expression = ElementParts.ReplaceDetail(this, _Expression, value); }
		}
		/// <summary>
		/// Like Return, the target comes from FindReturnTarget.
		/// </summary>
		public override LanguageElement FindTarget()
		{
			return FindReturnTarget();
		}
		public override string ToString()
		{
			return "yield return " + _Expression;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.YieldReturn; }
		}
		IExpression IYieldReturnStatement.Expression
		{
			get { return _Expression; }
		}
	}

	/// <summary>
	/// goto label; (and C#'s goto case value; and goto default;).
	/// </summary>
	[Serializable]
	public class Goto : FlowBreak
	{
		/// <summary>
		/// For a plain goto this is the label's name. For goto case it is the text of the case
		/// value, which FindTarget compares with each case expression's ToString.
		/// </summary>
		protected string _Label;
		/// <summary>
		/// Set for goto case value; the label then holds the value text.
		/// </summary>
		protected bool _IsGotoCaseLabel;
		/// <summary>
		/// Set for goto default; FindTarget then ignores the label.
		/// </summary>
		protected bool _IsGotoCaseDefault;
		/// <summary>
		/// Source range of the label text, kept apart from the statement's range and copied on
		/// clone.
		/// </summary>
		SourceRange _LabelRange;

		public Goto()
		{
		}
		/// <summary>
		/// Makes a plain goto: both case flags stay false.
		/// </summary>
		public Goto(string label)
		{
			_Label = label;
		}
		/// <summary>
		/// All four fields are strings or values, so they are copied directly; a goto owns no
		/// detail nodes to clone.
		/// </summary>
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			Goto statement = source as Goto;
			if (statement == null)
				return;
			_Label = statement._Label;
			_IsGotoCaseLabel = statement._IsGotoCaseLabel;
			_IsGotoCaseDefault = statement._IsGotoCaseDefault;
			_LabelRange = statement._LabelRange;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			Goto result = new Goto();
			result.CloneDataFrom(this, options);
			return result;
		}
		public string Label
		{
			get { return _Label; }
			set { _Label = value; }
		}
		public SourceRange LabelRange
		{
			get { return _LabelRange; }
			set { _LabelRange = value; }
		}
		public bool IsGotoCaseLabel
		{
			get { return _IsGotoCaseLabel; }
			set { _IsGotoCaseLabel = value; }
		}
		public bool IsGotoCaseDefault
		{
			get { return _IsGotoCaseDefault; }
			set { _IsGotoCaseDefault = value; }
		}
		/// <summary>
		/// The label of the method that has the goto's label, or the case of the enclosing switch
		/// for goto case and goto default.
		/// </summary>
		public override LanguageElement FindTarget()
		{
			// Null becomes empty and surrounding spaces are dropped, so " done " finds a label
			// named "done".
			string label = _Label == null ? String.Empty : _Label.Trim();
			if (_IsGotoCaseLabel || _IsGotoCaseDefault)
			{
				// Only the switch that GetParent returns is searched, and only its direct child
				// nodes that are Case elements.
				LanguageElement statement = GetParent(LanguageElementType.Switch);
				if (statement == null)
					return null;
				for (int i = 0; i < statement.NodeCount; i++)
				{
					Case target = statement.Nodes[i] as Case;
					if (target == null)
						continue;
					// With the default flag the label is not looked at and the first default case
					// wins. Otherwise the case expression's printed text must equal the label
					// exactly, so "1" matches a case whose expression prints as "1".
					if (_IsGotoCaseDefault ? target.IsDefault : target.Expression != null && target.Expression.ToString() == label)
						return target;
				}
				// No matching case gives null, just as a missing switch does.
				return null;
			}
			// Plain goto: the elements of the flow parent are scanned for a Label element with the
			// trimmed name, and the first one met is returned. No match, or no flow parent, gives
			// null.
			LanguageElement scope = GetFlowParent();
			if (scope == null)
				return null;
			foreach (LanguageElement element in scope)
				if (element.ElementType == LanguageElementType.Label && element.Name == label)
					return element;
			return null;
		}
		protected override int ThisMaintenanceComplexity
		{
			get { return 5; }
		}
		public override string ToString()
		{
			return "goto " + _Label;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Goto; }
		}
	}

	/// <summary>
	/// What a VB Exit statement leaves.
	/// </summary>
	public enum ExitKind : byte
	{
		/// <summary>
		/// Fallback for a missing or unknown keyword. MatchesExitKind has no case for it and
		/// returns false, so FindTarget then returns null.
		/// </summary>
		None,
		Do,
		For,
		While,
		Select,
		/// <summary>
		/// Sub and Function both leave a method; MatchesExitKind treats them alike.
		/// </summary>
		Sub,
		Function,
		Property,
		Try
	}

	/// <summary>
	/// VB's Exit Do, Exit For, Exit Sub, ...: leaves the innermost block of its kind.
	/// </summary>
	[Serializable]
	public class Exit : FlowBreak
	{
		protected ExitKind _ExitKind;

		public Exit()
		{
		}
		public Exit(ExitKind exitKind)
		{
			_ExitKind = exitKind;
		}
		/// <summary>
		/// Exit followed by the keyword exitKind ("For", "Sub", ...).
		/// </summary>
		public Exit(string exitKind, SourceRange range)
		{
			// Parses the keyword before setting the range; an unknown word leaves the kind None
			// rather than failing.
			_ExitKind = ResolveExitKind(exitKind);
			SetRange(range);
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			// Only the kind is copied; an Exit owns no expressions.
			base.CloneDataFrom(source, options);
			Exit statement = source as Exit;
			if (statement != null)
				_ExitKind = statement._ExitKind;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			Exit result = new Exit();
			result.CloneDataFrom(this, options);
			return result;
		}
		public ExitKind ExitKind
		{
			get { return _ExitKind; }
			set { _ExitKind = value; }
		}
		/// <summary>
		/// The kind of block the keyword after Exit names.
		/// </summary>
		public virtual ExitKind ResolveExitKind(string keyword)
		{
			// A null keyword is None without parsing. Otherwise the trimmed word is parsed
			// ignoring case, so " for " and "FOR" both give For. A word that names no member, such
			// as "Loop", makes Enum.Parse throw ArgumentException, which becomes None.
			if (keyword == null)
				return ExitKind.None;
			try
			{
				return (ExitKind)Enum.Parse(typeof(ExitKind), keyword.Trim(), true);
			}
			catch (ArgumentException)
			{
				return ExitKind.None;
			}
		}
		/// <summary>
		/// True when target is a block that this statement leaves.
		/// </summary>
		public virtual bool MatchesExitKind(LanguageElement target)
		{
			if (target == null)
				return false;
			// Maps the kind to the element types it leaves. For also matches ForEach, Select
			// matches Switch, Property matches either accessor, and Try matches a Try or a Catch
			// block; None falls through to false.
			switch (_ExitKind)
			{
				case ExitKind.Do:
					return target.ElementType == LanguageElementType.Do;
				case ExitKind.For:
					return target.ElementType == LanguageElementType.For || target.ElementType == LanguageElementType.ForEach;
				case ExitKind.While:
					return target.ElementType == LanguageElementType.While;
				case ExitKind.Select:
					return target.ElementType == LanguageElementType.Switch;
				case ExitKind.Sub:
				case ExitKind.Function:
					return target.ElementType == LanguageElementType.Method;
				case ExitKind.Property:
					return target.ElementType == LanguageElementType.PropertyAccessorGet || target.ElementType == LanguageElementType.PropertyAccessorSet;
				case ExitKind.Try:
					return target.ElementType == LanguageElementType.Try || target.ElementType == LanguageElementType.Catch;
			}
			return false;
		}
		/// <summary>
		/// The statement after the block this statement leaves; for a method or property, the
		/// method or accessor.
		/// </summary>
		public override LanguageElement FindTarget()
		{
			// Walks outward from the parent, so the first match is the innermost block of the
			// kind. For example, Exit For inside a For nested in another For stops at the inner
			// one.
			for (LanguageElement parent = Parent; parent != null; parent = parent.Parent)
			{
				if (!MatchesExitKind(parent))
					continue;
				// Leaving a method or accessor ends it, so the element itself is the target.
				if (_ExitKind == ExitKind.Sub || _ExitKind == ExitKind.Function || _ExitKind == ExitKind.Property)
					return parent;
				// For a loop, Select or Try the target is the statement after the block. When the
				// block has no next code sibling, the block itself is returned.
				LanguageElement next = parent.NextCodeSibling;
				return next != null ? next : parent;
			}
			return null;
		}
		public override string ToString()
		{
			// Prints the enum name, e.g. "Exit For"; an unknown keyword prints as "Exit None".
			return "Exit " + _ExitKind;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Exit; }
		}
	}

	/// <summary>
	/// leftSide = expression; (or another assignment operator): both sides are detail nodes.
	/// </summary>
	[Serializable]
	public class Assignment : Statement, IAssignmentStatement
	{
		/// <summary>
		/// Target of the assignment, owned as a detail node like the assigned value.
		/// </summary>
		protected Expression _LeftSide;
		/// <summary>
		/// The operator is stored only as text and range. It starts as "=" with an empty range,
		/// which the default constructor keeps.
		/// </summary>
		protected SourceTextRange _Operator = new SourceTextRange("=", SourceRange.Empty);
		protected Expression _Expression;

		public Assignment()
		{
		}
		public Assignment(Expression leftSide, Expression expression)
			: this(leftSide, AssignmentOperatorType.Assignment, expression)
		{
		}
		/// <summary>
		/// Sides and operator are set through the properties. The operator setter keeps the current
		/// empty range and replaces only the text.
		/// </summary>
		public Assignment(Expression leftSide, AssignmentOperatorType assignmentOperator, Expression expression)
		{
			LeftSide = leftSide;
			AssignmentOperator = assignmentOperator;
			Expression = expression;
		}
		/// <summary>
		/// The statement form of an assignment expression.
		/// </summary>
		public static Assignment FromAssignmentExpression(AssignmentExpression expression)
		{
			// Null input gives null, since there is nothing to copy.
			if (expression == null)
				return null;
			// Both sides are cloned, so the statement owns copies and the expression keeps its own
			// nodes.
			Expression left = expression.LeftSide == null ? null : (Expression)expression.LeftSide.Clone();
			Expression right = expression.RightSide == null ? null : (Expression)expression.RightSide.Clone();
			Assignment result = new Assignment(left, expression.AssignmentOperator, right);
			result.SetRange(expression.Range);
			// The statement is named by what it assigns, as its symbol (FirstNameRange) tells it.
			if (left != null)
				result.NameRange = left.Range;
			// The constructor has already turned the operator type into text, so only the range is
			// replaced here. For x += 1 the text stays "+=" and the range becomes that of the +=
			// in the source.
			result._Operator = new SourceTextRange(result._Operator.Text, expression.OperatorRange);
			return result;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			Assignment statement = source as Assignment;
			if (statement == null)
				return;
			// Operator text and range are taken as they are; both sides are cloned for this owner.
			_Operator = statement._Operator;
			_LeftSide = ElementParts.GetClone(statement, this, statement._LeftSide, options) as Expression;
			_Expression = ElementParts.GetClone(statement, this, statement._Expression, options) as Expression;
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			_LeftSide = ElementParts.Swap(_LeftSide, oldElement, newElement);
			_Expression = ElementParts.Swap(_Expression, oldElement, newElement);
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			Assignment result = new Assignment();
			result.CloneDataFrom(this, options);
			return result;
		}
		public Expression LeftSide
		{
			get { return _LeftSide; }
			set { _LeftSide = ElementParts.ReplaceDetail(this, _LeftSide, value); }
		}
		/// <summary>
		/// The value assigned.
		/// </summary>
		public Expression Expression
		{
			get { return _Expression; }
			set { _Expression = ElementParts.ReplaceDetail(this, _Expression, value); }
		}
		public AssignmentOperatorType AssignmentOperator
		{
			// The type is not stored. Each read converts the current text with GetOperatorType,
			// and each write turns the type into text with GetOperatorText while keeping the
			// range.
			get { return AssignmentExpression.GetOperatorType(_Operator.Text); }
			set { _Operator = new SourceTextRange(AssignmentExpression.GetOperatorText(value), _Operator.Range); }
		}
		/// <summary>
		/// The range of the operator in the source.
		/// </summary>
		public SourceRange OperatorRange
		{
			get { return _Operator.Range; }
		}
		/// <summary>
		/// The operator's text ("=", "+=" ...) and range.
		/// </summary>
		public SourceTextRange Operator
		{
			get { return _Operator; }
		}
		public override string ToString()
		{
			// String.Format prints null parts as empty text, so a = b shows as "a = b", and a
			// missing right side leaves only "a = ".
			return String.Format("{0} {1} {2}", _LeftSide, _Operator.Text, _Expression);
		}
		public override int GetImageIndex()
		{
			return 81;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Assignment; }
		}
		IExpression IAssignmentStatement.LeftSide
		{
			get { return _LeftSide; }
		}
		IExpression IAssignmentStatement.Expression
		{
			get { return _Expression; }
		}
	}

	/// <summary>
	/// A call of a method as a statement: the method reference is its qualifier (a node), the
	/// arguments its detail nodes.
	/// </summary>
	[Serializable]
	public class MethodCall : Statement, IMethodCallStatement, IHasArguments, IHasParens, IHasQualifier
	{
		/// <summary>
		/// Unlike the other statements' expressions, the qualifier is attached as a node through
		/// ReplaceNode, and its Name is mirrored into this statement's name.
		/// </summary>
		Expression _Qualifier;
		/// <summary>
		/// Created on the first read of Arguments; null means no arguments were ever added.
		/// </summary>
		ExpressionCollection _Arguments;
		SourceRange _ParensRange;

		public MethodCall()
		{
		}
		/// <summary>
		/// A non-null qualifier also gives the statement its name, range and name range; null
		/// leaves all three unset.
		/// </summary>
		public MethodCall(Expression qualifier)
		{
			Qualifier = qualifier;
			if (qualifier != null)
			{
				_Name = qualifier.Name;
				SetRange(qualifier.Range);
				NameRange = qualifier.NameRange;
			}
		}
		/// <summary>
		/// The statement form of a call expression: the same method and arguments.
		/// </summary>
		public static MethodCall FromMethodCallExpression(MethodCallExpression expression)
		{
			if (expression == null)
				return null;
			// The qualifier and every argument are cloned, so the statement shares no nodes with
			// the expression. AddArgument drops null arguments.
			MethodCall result = new MethodCall(expression.Qualifier == null ? null : (Expression)expression.Qualifier.Clone());
			foreach (Expression argument in expression.Arguments)
				result.AddArgument((Expression)argument.Clone());
			// Set after construction so the statement spans the whole call, e.g. all of Foo(a, b),
			// while the name range stays that of the qualifier.
			result.SetRange(expression.Range);
			result._ParensRange = expression.ParensRange;
			return result;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			MethodCall statement = source as MethodCall;
			if (statement == null)
				return;
			_ParensRange = statement._ParensRange;
			// The qualifier is cloned singly through GetClone, and the arguments as a whole
			// collection through CloneParts.
			_Qualifier = ElementParts.GetClone(statement, this, statement._Qualifier, options) as Expression;
			_Arguments = ExpressionCollection.CloneParts(statement, this, statement._Arguments, options);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			// Both the qualifier field and the argument collection go through ElementParts.Swap.
			_Qualifier = ElementParts.Swap(_Qualifier, oldElement, newElement);
			ElementParts.Swap(_Arguments, oldElement, newElement);
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			MethodCall result = new MethodCall();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// The declaration of the method called (its qualifier's); null when none is found.
		/// </summary>
		public override IElement GetDeclaration()
		{
			// Delegates to the qualifier; with no qualifier there is no declaration.
			return _Qualifier == null ? null : _Qualifier.GetDeclaration();
		}
		public Expression Qualifier
		{
			get { return _Qualifier; }
			set
			{
				// Setting null detaches the old qualifier through ReplaceNode but keeps the
				// previous name, because the name is copied only from a non-null value.
				_Qualifier = ElementParts.ReplaceNode(this, _Qualifier, value);
				if (value != null)
					_Name = value.Name;
			}
		}
#pragma warning disable 618
		/// <summary>
		/// Warning 618, the use of an obsolete member, is off around this mapping.
		/// IHasSource.Source reads and writes the qualifier.
		/// </summary>
		Expression IHasSource.Source
		{
			get { return Qualifier; }
			set { Qualifier = value; }
		}
#pragma warning restore 618
		public ExpressionCollection Arguments
		{
			get
			{
				// Reading the property creates an empty collection, which is why ArgumentsCount
				// checks the field instead.
				if (_Arguments == null)
					_Arguments = new ExpressionCollection(this);
				return _Arguments;
			}
			set { _Arguments = ExpressionCollection.Replace(this, _Arguments, value); }
		}
		public void AddArgument(Expression argument)
		{
			// Null arguments are ignored rather than added.
			if (argument != null)
				Arguments.Add(argument);
		}
		public void SetArguments(ExpressionCollection arguments)
		{
			Arguments = arguments;
		}
		public int ArgumentsCount
		{
			get { return _Arguments == null ? 0 : _Arguments.Count; }
		}
		public SourceRange ParensRange
		{
			get { return _ParensRange; }
			set { _ParensRange = value; }
		}
		/// <summary>
		/// Reads the call whose method name and its range have been read already.
		/// </summary>
		public virtual void Parse(ParseData data, string name, SourceRange range)
		{
			// Name, name range and whole range are all taken from the given name range.
			_Name = name;
			_NameRange = range;
			SetRange(range);
		}
		/// <summary>
		/// Reads the (qualified) name of the method: the tokens up to the opening parenthesis or
		/// the end of the statement.
		/// </summary>
		protected void ReadNameAndRange(ParseData data, out string name, out SourceRange range)
		{
			// Both outputs start empty, and that is what a null data or a missing current token
			// leaves.
			name = String.Empty;
			range = SourceRange.Empty;
			Token first = data == null ? null : data.CurrentToken;
			if (first == null)
				return;
			Token last = first;
			System.Text.StringBuilder text = new System.Text.StringBuilder();
			// Token values are joined with nothing between them, up to but not including "(", or
			// until the tokens run out. System . Console . WriteLine ( gives
			// "System.Console.WriteLine", with a range from the start of System to the end of
			// WriteLine. If the current token is already "(", the name stays empty and the range
			// covers that token.
			while (data.TokenCount > 0 && data.CurrentToken.Value != "(")
			{
				last = data.Dequeue();
				text.Append(last.Value);
			}
			name = text.ToString();
			range = new SourceRange(first.Range.Start, last.Range.End);
		}
		public void SetParensRange(Token openParen, Token closeParen)
		{
			// Both tokens are needed; if either is null the old range stays.
			if (openParen != null && closeParen != null)
				_ParensRange = new SourceRange(openParen.Range.Start, closeParen.Range.End);
		}
		/// <summary>
		/// True for a call of a constructor of the base class (base(...), MyBase.New(...)).
		/// </summary>
		public bool IsBaseConstructorCall
		{
			get
			{
				// True for base(...) itself, whose qualifier is the base reference. It is also
				// true for a reference named New, in any letter case, whose qualifier is a base
				// reference, as in MyBase.New(...). A qualifier that is not a reference gives
				// false.
				ReferenceExpressionBase reference = _Qualifier as ReferenceExpressionBase;
				if (reference == null)
					return false;
				if (reference is BaseReferenceExpression)
					return true;
				return reference.Qualifier is BaseReferenceExpression && String.Equals(reference.Name, "New", StringComparison.OrdinalIgnoreCase);
			}
		}
		public override string ToString()
		{
			// The qualifier's text, then the arguments joined by ExpressionCollection.Join inside
			// parentheses.
			return String.Format("{0}({1})", _Qualifier, ExpressionCollection.Join(_Arguments));
		}
		public override int GetImageIndex()
		{
			return 84;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.MethodCall; }
		}
		IExpressionCollection IMethodCallStatement.Arguments
		{
			get { return Arguments; }
		}
		IExpressionCollection IWithArguments.Args
		{
			get { return Arguments; }
		}
		/// <summary>
		/// What is called, as for a call expression: the method reference, which holds the qualifier.
		/// </summary>
		IExpression IWithSource.Source
		{
			get { return _Qualifier; }
		}
		bool IGenericExpression.IsGeneric
		{
			get
			{
				// Generic details come from the qualifier when it is a reference. Any other
				// qualifier counts as not generic, with null type arguments and an arity of 0.
				ReferenceExpressionBase reference = _Qualifier as ReferenceExpressionBase;
				return reference != null && reference.IsGeneric;
			}
		}
		ITypeReferenceExpressionCollection IGenericExpression.TypeArguments
		{
			get
			{
				ReferenceExpressionBase reference = _Qualifier as ReferenceExpressionBase;
				return reference == null ? null : reference.TypeArguments;
			}
		}
		int IGenericExpression.TypeArity
		{
			get
			{
				ReferenceExpressionBase reference = _Qualifier as ReferenceExpressionBase;
				return reference == null ? 0 : reference.TypeArity;
			}
		}
	}

	/// <summary>
	/// VB's AddHandler and RemoveHandler: the event and the handler's address are detail nodes.
	/// </summary>
	[Serializable]
	public abstract class HandlerStatement : Statement, IHandlerStatement
	{
		/// <summary>
		/// Both are detail nodes, written only through the properties or ElementParts.
		/// </summary>
		protected Expression _Expression;
		protected Expression _AddressExpression;

		protected HandlerStatement()
		{
		}
		/// <summary>
		/// The event is attached before the handler address; either may be null.
		/// </summary>
		protected HandlerStatement(Expression expression, Expression addressExpression)
		{
			Expression = expression;
			AddressExpression = addressExpression;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			// Base data first, then both expressions cloned for this owner. The subclasses add no
			// fields, so this is their whole copy.
			HandlerStatement statement = source as HandlerStatement;
			if (statement == null)
				return;
			_Expression = ElementParts.GetClone(statement, this, statement._Expression, options) as Expression;
			_AddressExpression = ElementParts.GetClone(statement, this, statement._AddressExpression, options) as Expression;
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			_Expression = ElementParts.Swap(_Expression, oldElement, newElement);
			_AddressExpression = ElementParts.Swap(_AddressExpression, oldElement, newElement);
		}
		/// <summary>
		/// The event.
		/// </summary>
		public Expression Expression
		{
			get { return _Expression; }
			set { _Expression = ElementParts.ReplaceDetail(this, _Expression, value); }
		}
		/// <summary>
		/// The handler.
		/// </summary>
		public Expression AddressExpression
		{
			get { return _AddressExpression; }
			set { _AddressExpression = ElementParts.ReplaceDetail(this, _AddressExpression, value); }
		}
		IExpression IHandlerStatement.Expression
		{
			get { return _Expression; }
		}
		IExpression IHandlerStatement.AddressExpression
		{
			get { return _AddressExpression; }
		}
	}

	/// <summary>
	/// Adds a handler to an event. Its data and cloning live in HandlerStatement; only the element
	/// type and the instance Clone makes differ from RemoveHandler.
	/// </summary>
	[Serializable]
	public class AddHandler : HandlerStatement, IAddHandlerStatement
	{
		public AddHandler()
		{
		}
		public AddHandler(Expression expression, Expression addressExpression)
			: base(expression, addressExpression)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			AddHandler result = new AddHandler();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.AddHandler; }
		}
	}

	[Serializable]
	public class RemoveHandler : HandlerStatement, IRemoveHandlerStatement
	{
		public RemoveHandler()
		{
		}
		public RemoveHandler(Expression expression, Expression addressExpression)
			: base(expression, addressExpression)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			// Must create a RemoveHandler so the clone keeps this element type; HandlerStatement
			// fills in both expressions.
			RemoveHandler result = new RemoveHandler();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.RemoveHandler; }
		}
	}

	/// <summary>
	/// VB's RaiseEvent e(arguments): the call of the event is its detail node.
	/// </summary>
	[Serializable]
	public class RaiseEvent : Statement
	{
		/// <summary>
		/// The event call, owned as a detail node; RaiseEvent keeps no other data.
		/// </summary>
		protected Expression _Expression;

		public RaiseEvent()
		{
		}
		public RaiseEvent(Expression expression)
		{
			Expression = expression;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			RaiseEvent statement = source as RaiseEvent;
			if (statement != null)
				_Expression = ElementParts.GetClone(statement, this, statement._Expression, options) as Expression;
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			_Expression = ElementParts.Swap(_Expression, oldElement, newElement);
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			RaiseEvent result = new RaiseEvent();
			result.CloneDataFrom(this, options);
			return result;
		}
		public Expression Expression
		{
			get { return _Expression; }
			set { _Expression = ElementParts.ReplaceDetail(this, _Expression, value); }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.RaiseEvent; }
		}
	}
}
