/*
 * Defines the operator enums and the expression-tree nodes for binary, unary, conditional and
 * parenthesized operations. BinaryOperatorExpression and UnaryOperatorExpression own their
 * operands as detail nodes. They keep the operator as an enum and, when given, the text it was
 * written with, and they translate between text, enum and the overloadable OperatorType through
 * static tables. Logical and relational subclasses view BinaryOperator through their own operator
 * enums. Assignment, type check, Is, null coalescing, equals, as and attribute-argument nodes
 * mostly leave BinaryOperator None and fix OperatorText instead. Every node copies itself by
 * building an empty instance and calling CloneDataFrom, which chains from base to subclass so each
 * level copies its own fields and clones its operands.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The operator of a binary operation, as the language parsers name it.
	/// </summary>
	public enum BinaryOperatorType : byte
	{
		/// <summary>
		/// None is zero, so an unset operator reads as None, and the text table gives an empty
		/// string for it.
		/// </summary>
		None,
		Add,
		Subtract,
		Multiply,
		Divide,
		IntegerDivide,
		Modulus,
		Exponent,
		ShiftLeft,
		ShiftRight,
		/// <summary>
		/// UnsignedShiftRight has the table text "&gt;&gt;&gt;", and GetBinaryOperatorType reads
		/// "&gt;&gt;&gt;" back to it.
		/// </summary>
		UnsignedShiftRight,
		Concat,
		BitwiseAnd,
		BitwiseOr,
		BooleanAnd,
		BooleanOr,
		LogicalXOr,
		ValueEquality,
		ValueInequality,
		/// <summary>
		/// IdentityEquality is what the Is node stores and what the text "is" parses to, while its
		/// table text is "===".
		/// </summary>
		IdentityEquality,
		IdentityInequality,
		LessThan,
		LessThanOrEqual,
		GreaterThan,
		GreaterThanOrEqual,
		/// <summary>
		/// Like is the one member whose table text is a keyword rather than a symbol.
		/// </summary>
		Like,
		/// <summary>The minus of a VB case written as a range (Case 10-20 for Case 10 To 20), under the name the code issue searchers use.</summary>
		Range = Subtract
	}

	/// <summary>
	/// The operator of an assignment.
	/// </summary>
	public enum AssignmentOperatorType : byte
	{
		/// <summary>
		/// None is zero and Assignment is one. The Assign alias shares that value, so PlusEquals is
		/// two and the members through ShiftRightEquals stay contiguous, which the loop in
		/// AssignmentExpression.GetOperatorType relies on.
		/// </summary>
		None,
		Assignment,
		/// <summary>The plain assignment, under the name the code issue searchers use.</summary>
		Assign = Assignment,
		PlusEquals,
		MinusEquals,
		StarEquals,
		SlashEquals,
		BackSlashEquals,
		PercentEquals,
		BitAndEquals,
		BitOrEquals,
		XorEquals,
		ShiftLeftEquals,
		ShiftRightEquals
	}

	/// <summary>
	/// The operators a type can overload.
	/// </summary>
	public enum OperatorType : byte
	{
		/// <summary>
		/// The order here differs from BinaryOperatorType. In this code the two enums are linked
		/// through the GetOverloadableOperatorType tables, not by numeric value.
		/// </summary>
		None,
		UnaryPlus,
		UnaryNegation,
		LogicalNot,
		OnesComplement,
		Increment,
		Decrement,
		Addition,
		Subtraction,
		Multiply,
		Division,
		Modulus,
		BitwiseAnd,
		BitwiseOr,
		ExclusiveOr,
		LeftShift,
		RightShift,
		Equality,
		Inequality,
		LessThan,
		GreaterThan,
		LessThanOrEqual,
		GreaterThanOrEqual
	}

	/// <summary>
	/// An operation of two operands: its left and right sides are its first two detail nodes.
	/// </summary>
	[Serializable]
	public class BinaryOperatorExpression : OperatorExpression, IBinaryOperatorExpression
	{
		/// <summary>
		/// Outside cloning and reference swapping, the operand fields are written only through the
		/// LeftSide and RightSide setters, which hand them to ElementParts.ReplaceDetail.
		/// </summary>
		Expression _LeftSide;
		Expression _RightSide;
		BinaryOperatorType _BinaryOperator;
		/// <summary>
		/// While this is null, OperatorText falls back to the table text of _BinaryOperator.
		/// </summary>
		string _OperatorText;
		/// <summary>
		/// No constructor sets the operator range; it is only stored, copied and exposed.
		/// </summary>
		SourceRange _OperatorRange;

		public BinaryOperatorExpression()
		{
		}
		/// <summary>
		/// The range is computed last because it needs both sides. For example, sides spanning 4–5
		/// and 8–9 give a node spanning 4 to 9.
		/// </summary>
		public BinaryOperatorExpression(Expression leftSide, BinaryOperatorType binaryOperator, Expression rightSide)
		{
			_BinaryOperator = binaryOperator;
			LeftSide = leftSide;
			RightSide = rightSide;
			SetRangeFromSides();
		}
		/// <summary>
		/// An operation whose operator is given by its text ("+", "&amp;&amp;", "Mod").
		/// </summary>
		public BinaryOperatorExpression(Expression leftSide, string operatorText, Expression rightSide)
			: this(leftSide, GetBinaryOperatorType(operatorText), rightSide)
		{
			// This is stored after the chained constructor so the spelling as written wins over
			// the table text. "Mod" maps to Modulus, yet OperatorText still returns "Mod" rather
			// than "%".
			_OperatorText = operatorText;
		}

		/// <summary>
		/// The whole operation, as its compact form names it (LiteConverter), where the code issues
		/// of an operation stand.
		/// </summary>
		TextRange IElement.FirstNameRange
		{
			get { return (TextRange)Range; }
		}
		/// <summary>
		/// If either side is missing or has an empty range, the node keeps whatever range it had
		/// before, which is the default for a fresh node.
		/// </summary>
		protected void SetRangeFromSides()
		{
			if (_LeftSide != null && _RightSide != null && !_LeftSide.Range.IsEmpty && !_RightSide.Range.IsEmpty)
				SetRange(new SourceRange(_LeftSide.Range.Start, _RightSide.Range.End));
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			// The base copy runs first, then this level's fields. When source is not a
			// BinaryOperatorExpression, only the base data is copied.
			base.CloneDataFrom(source, options);
			BinaryOperatorExpression operation = source as BinaryOperatorExpression;
			if (operation == null)
				return;
			_BinaryOperator = operation._BinaryOperator;
			_OperatorText = operation._OperatorText;
			_OperatorRange = operation._OperatorRange;
			// Operands go through ElementParts.GetClone, which receives the source node, the new
			// owner and the options, instead of being assigned directly as the scalar fields above
			// are.
			_LeftSide = ElementParts.GetClone(operation, this, operation._LeftSide, options) as Expression;
			_RightSide = ElementParts.GetClone(operation, this, operation._RightSide, options) as Expression;
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			// Both sides are checked because the replaced element may be either operand. The other
			// nodes in this file follow the same order: base first, then their own owned fields.
			_LeftSide = ElementParts.Swap(_LeftSide, oldElement, newElement);
			_RightSide = ElementParts.Swap(_RightSide, oldElement, newElement);
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			BinaryOperatorExpression result = new BinaryOperatorExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// resolver.Resolve(this) binds at compile time to the overload for the static type of
		/// this, which is why subclasses repeat this override. A null resolver gives null.
		/// </summary>
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver == null ? null : resolver.Resolve(this);
		}

		public Expression LeftSide
		{
			get { return _LeftSide; }
			// Setting a side does not recompute the range; only the constructor calls
			// SetRangeFromSides.
			set { _LeftSide = ElementParts.ReplaceDetail(this, _LeftSide, value); }
		}
		public Expression RightSide
		{
			get { return _RightSide; }
			set { _RightSide = ElementParts.ReplaceDetail(this, _RightSide, value); }
		}
		public virtual BinaryOperatorType BinaryOperator
		{
			get { return _BinaryOperator; }
			set
			{
				_BinaryOperator = value;
				// Assigning an operator drops any written text, so OperatorText follows the new
				// operator. A node written "Mod" and then set to Add reports "+".
				_OperatorText = null;
			}
		}
		/// <summary>
		/// The operator as it was written, or the C-like form of the operator.
		/// </summary>
		public virtual string OperatorText
		{
			// For example, a node built from Subtract with no text reports "-". Several subclasses
			// override this getter to return a fixed keyword.
			get { return _OperatorText != null ? _OperatorText : GetOperatorText(_BinaryOperator); }
			// Setting the text does not change BinaryOperator, so the two can disagree, and the
			// enum comparison in IsIdenticalTo does not look at the text.
			set { _OperatorText = value; }
		}
		public SourceRange OperatorRange
		{
			get { return _OperatorRange; }
			set { _OperatorRange = value; }
		}

		/// <summary>
		/// Spellings are C-like whatever the source language, except Like. Operators missing from
		/// the table, None included, give an empty string. Some operators share text (Concat and
		/// BitwiseAnd both give "&amp;"), so text read back through GetBinaryOperatorType does not
		/// always give the same operator.
		/// </summary>
		public static string GetOperatorText(BinaryOperatorType binaryOperator)
		{
			switch (binaryOperator)
			{
				case BinaryOperatorType.Add: return "+";
				case BinaryOperatorType.Subtract: return "-";
				case BinaryOperatorType.Multiply: return "*";
				case BinaryOperatorType.Divide: return "/";
				case BinaryOperatorType.IntegerDivide: return "\\";
				case BinaryOperatorType.Modulus: return "%";
				case BinaryOperatorType.Exponent: return "^";
				case BinaryOperatorType.ShiftLeft: return "<<";
				case BinaryOperatorType.ShiftRight: return ">>";
				case BinaryOperatorType.UnsignedShiftRight: return ">>>";
				case BinaryOperatorType.Concat: return "&";
				case BinaryOperatorType.BitwiseAnd: return "&";
				case BinaryOperatorType.BitwiseOr: return "|";
				case BinaryOperatorType.BooleanAnd: return "&&";
				case BinaryOperatorType.BooleanOr: return "||";
				case BinaryOperatorType.LogicalXOr: return "^";
				case BinaryOperatorType.ValueEquality: return "==";
				case BinaryOperatorType.ValueInequality: return "!=";
				case BinaryOperatorType.IdentityEquality: return "===";
				case BinaryOperatorType.IdentityInequality: return "!=";
				case BinaryOperatorType.LessThan: return "<";
				case BinaryOperatorType.LessThanOrEqual: return "<=";
				case BinaryOperatorType.GreaterThan: return ">";
				case BinaryOperatorType.GreaterThanOrEqual: return ">=";
				case BinaryOperatorType.Like: return "Like";
			}
			return String.Empty;
		}
		/// <summary>
		/// The operator that text stands for in C# or VB; None for text that is no operator.
		/// </summary>
		public static BinaryOperatorType GetBinaryOperatorType(string text)
		{
			// A null text gives None rather than an exception.
			if (text == null)
				return BinaryOperatorType.None;
			// Trimming and invariant lower-casing let " AndAlso " and "andalso" both give
			// BooleanAnd. C# symbols and VB keywords share this one table: "and" and "or" give the
			// bitwise forms, "andalso" and "orelse" the boolean ones, and "=" and "==" both give
			// ValueEquality.
			switch (text.Trim().ToLowerInvariant())
			{
				case "+": return BinaryOperatorType.Add;
				case "-": return BinaryOperatorType.Subtract;
				case "*": return BinaryOperatorType.Multiply;
				case "/": return BinaryOperatorType.Divide;
				case "\\": return BinaryOperatorType.IntegerDivide;
				case "%":
				case "mod": return BinaryOperatorType.Modulus;
				case "<<": return BinaryOperatorType.ShiftLeft;
				case ">>": return BinaryOperatorType.ShiftRight;
				case ">>>": return BinaryOperatorType.UnsignedShiftRight;
				case "&": return BinaryOperatorType.BitwiseAnd;
				case "|":
				case "or": return BinaryOperatorType.BitwiseOr;
				case "and": return BinaryOperatorType.BitwiseAnd;
				case "&&":
				case "andalso": return BinaryOperatorType.BooleanAnd;
				case "||":
				case "orelse": return BinaryOperatorType.BooleanOr;
				case "^":
				case "xor": return BinaryOperatorType.LogicalXOr;
				case "==":
				case "=": return BinaryOperatorType.ValueEquality;
				case "!=":
				case "<>": return BinaryOperatorType.IdentityInequality;
				case "is": return BinaryOperatorType.IdentityEquality;
				case "<": return BinaryOperatorType.LessThan;
				case "<=": return BinaryOperatorType.LessThanOrEqual;
				case ">": return BinaryOperatorType.GreaterThan;
				case ">=": return BinaryOperatorType.GreaterThanOrEqual;
				case "like": return BinaryOperatorType.Like;
			}
			return BinaryOperatorType.None;
		}
		/// <summary>
		/// The operator a type overloads to give binaryOperator a meaning for it.
		/// </summary>
		public static OperatorType GetOverloadableOperatorType(BinaryOperatorType binaryOperator)
		{
			// Concat maps to Addition and IntegerDivide to Division, the same overloadable
			// operators as Add and Divide. Operators with no entry here, such as Exponent, Like,
			// the short-circuit ones and IdentityEquality, give None.
			switch (binaryOperator)
			{
				case BinaryOperatorType.Add:
				case BinaryOperatorType.Concat: return OperatorType.Addition;
				case BinaryOperatorType.Subtract: return OperatorType.Subtraction;
				case BinaryOperatorType.Multiply: return OperatorType.Multiply;
				case BinaryOperatorType.Divide:
				case BinaryOperatorType.IntegerDivide: return OperatorType.Division;
				case BinaryOperatorType.Modulus: return OperatorType.Modulus;
				case BinaryOperatorType.BitwiseAnd: return OperatorType.BitwiseAnd;
				case BinaryOperatorType.BitwiseOr: return OperatorType.BitwiseOr;
				case BinaryOperatorType.LogicalXOr: return OperatorType.ExclusiveOr;
				case BinaryOperatorType.ShiftLeft: return OperatorType.LeftShift;
				case BinaryOperatorType.ShiftRight: return OperatorType.RightShift;
				case BinaryOperatorType.ValueEquality: return OperatorType.Equality;
				case BinaryOperatorType.ValueInequality:
				case BinaryOperatorType.IdentityInequality: return OperatorType.Inequality;
				case BinaryOperatorType.LessThan: return OperatorType.LessThan;
				case BinaryOperatorType.GreaterThan: return OperatorType.GreaterThan;
				case BinaryOperatorType.LessThanOrEqual: return OperatorType.LessThanOrEqual;
				case BinaryOperatorType.GreaterThanOrEqual: return OperatorType.GreaterThanOrEqual;
			}
			return OperatorType.None;
		}

		public override bool IsIdenticalTo(Expression expression)
		{
			BinaryOperatorExpression operation = expression as BinaryOperatorExpression;
			// Only the operator is compared here. The base comparison runs last, and only when the
			// operators match.
			return operation != null && operation.BinaryOperator == BinaryOperator && base.IsIdenticalTo(expression);
		}
		public override string ToString()
		{
			// For example, sides a and b with Add give "a + b", and a null side is formatted as an
			// empty string.
			return String.Format("{0} {1} {2}", _LeftSide, OperatorText, _RightSide);
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.BinaryOperatorExpression; }
		}

		/// <summary>
		/// The explicit interface members hand out the same operand fields under the IExpression
		/// type.
		/// </summary>
		IExpression IBinaryOperatorExpression.LeftSide
		{
			get { return _LeftSide; }
		}
		IExpression IBinaryOperatorExpression.RightSide
		{
			get { return _RightSide; }
		}
	}

	/// <summary>
	/// A logical and, or or exclusive or of two conditions.
	/// </summary>
	[Serializable]
	public class LogicalOperation : BinaryOperatorExpression, ILogicalOperationExpression
	{
		public LogicalOperation()
		{
		}
		/// <summary>
		/// The logical operator is translated to its BinaryOperatorType before the base constructor
		/// runs, so the node stores only the binary form.
		/// </summary>
		public LogicalOperation(Expression leftSide, LogicalOperator logicalOperator, Expression rightSide)
			: base(leftSide, GetBinaryOperatorType(logicalOperator), rightSide)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			LogicalOperation result = new LogicalOperation();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver == null ? null : resolver.Resolve(this);
		}

		public LogicalOperator LogicalOperator
		{
			// LogicalOperator is not stored. It is derived from BinaryOperator on every read, and
			// a value outside the five logical ones reads as LogicalOperator.None.
			get { return GetLogicalOperatorType(BinaryOperator); }
			// The setter goes through BinaryOperator, so it also clears any written text.
			set { BinaryOperator = GetBinaryOperatorType(value); }
		}
		/// <summary>
		/// And and Or map to the non-short-circuit BitwiseAnd and BitwiseOr. GetLogicalOperatorType
		/// below reverses this table, so all five operators round-trip; anything else gives None.
		/// </summary>
		public static BinaryOperatorType GetBinaryOperatorType(LogicalOperator logicalOperator)
		{
			switch (logicalOperator)
			{
				case LogicalOperator.And: return BinaryOperatorType.BitwiseAnd;
				case LogicalOperator.Or: return BinaryOperatorType.BitwiseOr;
				case LogicalOperator.ShortCircuitAnd: return BinaryOperatorType.BooleanAnd;
				case LogicalOperator.ShortCircuitOr: return BinaryOperatorType.BooleanOr;
				case LogicalOperator.ExclusiveOr: return BinaryOperatorType.LogicalXOr;
			}
			return BinaryOperatorType.None;
		}
		public static LogicalOperator GetLogicalOperatorType(BinaryOperatorType binaryOperator)
		{
			switch (binaryOperator)
			{
				case BinaryOperatorType.BitwiseAnd: return LogicalOperator.And;
				case BinaryOperatorType.BitwiseOr: return LogicalOperator.Or;
				case BinaryOperatorType.BooleanAnd: return LogicalOperator.ShortCircuitAnd;
				case BinaryOperatorType.BooleanOr: return LogicalOperator.ShortCircuitOr;
				case BinaryOperatorType.LogicalXOr: return LogicalOperator.ExclusiveOr;
			}
			return LogicalOperator.None;
		}
		/// <summary>
		/// The truth value of the operation over the truth values of its sides.
		/// </summary>
		public override bool EvaluateAsBool()
		{
			// Both sides are always evaluated, for the short-circuit operators too, and a missing
			// side counts as false. For example, ShortCircuitOr with a true left and a null right
			// gives true, while And over the same sides gives false.
			bool left = LeftSide != null && LeftSide.EvaluateAsBool();
			bool right = RightSide != null && RightSide.EvaluateAsBool();
			switch (LogicalOperator)
			{
				case LogicalOperator.And:
				case LogicalOperator.ShortCircuitAnd:
					return left && right;
				case LogicalOperator.Or:
				case LogicalOperator.ShortCircuitOr:
					return left || right;
				case LogicalOperator.ExclusiveOr:
					return left ^ right;
			}
			// A BinaryOperator outside the logical set evaluates to false.
			return false;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.LogicalOperation; }
		}
	}

	/// <summary>
	/// A comparison of two operands.
	/// </summary>
	[Serializable]
	public class RelationalOperation : BinaryOperatorExpression, IRelationalOperationExpression
	{
		public RelationalOperation()
		{
		}
		/// <summary>
		/// As in LogicalOperation, the relational operator is stored only as its
		/// BinaryOperatorType.
		/// </summary>
		public RelationalOperation(Expression leftSide, RelationalOperator relationalOperator, Expression rightSide)
			: base(leftSide, GetBinaryOperatorType(relationalOperator), rightSide)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			RelationalOperation result = new RelationalOperation();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver == null ? null : resolver.Resolve(this);
		}

		public RelationalOperator RelationalOperator
		{
			// This is derived from BinaryOperator on each read, and the setter clears the written
			// text through the BinaryOperator setter.
			get { return GetRelationalOperatorType(BinaryOperator); }
			set { BinaryOperator = GetBinaryOperatorType(value); }
		}
		/// <summary>
		/// The operator that gives the opposite result for the same operands; None for an
		/// operator that has no such counterpart (Like).
		/// </summary>
		public static RelationalOperator InvertRelationalOperator(RelationalOperator relationalOperator)
		{
			// For example, LessThan becomes GreaterOrEqual, since not (a < b) is a >= b. Like and
			// None have no counterpart and give None.
			switch (relationalOperator)
			{
				case RelationalOperator.Equality: return RelationalOperator.Inequality;
				case RelationalOperator.Inequality: return RelationalOperator.Equality;
				case RelationalOperator.LessThan: return RelationalOperator.GreaterOrEqual;
				case RelationalOperator.GreaterOrEqual: return RelationalOperator.LessThan;
				case RelationalOperator.GreaterThan: return RelationalOperator.LessOrEqual;
				case RelationalOperator.LessOrEqual: return RelationalOperator.GreaterThan;
				case RelationalOperator.StrictEquality: return RelationalOperator.StrictInequality;
				case RelationalOperator.StrictInequality: return RelationalOperator.StrictEquality;
			}
			return RelationalOperator.None;
		}
		/// <summary>
		/// This table and GetRelationalOperatorType are exact inverses, so every relational
		/// operator survives a trip through BinaryOperator. Equality and Inequality take
		/// ValueEquality and IdentityInequality, the values GetBinaryOperatorType(string) gives for
		/// "==" and "!=". The strict forms take IdentityEquality and ValueInequality.
		/// </summary>
		public static BinaryOperatorType GetBinaryOperatorType(RelationalOperator relationalOperator)
		{
			switch (relationalOperator)
			{
				case RelationalOperator.Equality: return BinaryOperatorType.ValueEquality;
				case RelationalOperator.Inequality: return BinaryOperatorType.IdentityInequality;
				case RelationalOperator.LessThan: return BinaryOperatorType.LessThan;
				case RelationalOperator.GreaterThan: return BinaryOperatorType.GreaterThan;
				case RelationalOperator.LessOrEqual: return BinaryOperatorType.LessThanOrEqual;
				case RelationalOperator.GreaterOrEqual: return BinaryOperatorType.GreaterThanOrEqual;
				case RelationalOperator.Like: return BinaryOperatorType.Like;
				case RelationalOperator.StrictEquality: return BinaryOperatorType.IdentityEquality;
				case RelationalOperator.StrictInequality: return BinaryOperatorType.ValueInequality;
			}
			return BinaryOperatorType.None;
		}
		public static RelationalOperator GetRelationalOperatorType(BinaryOperatorType binaryOperator)
		{
			switch (binaryOperator)
			{
				case BinaryOperatorType.ValueEquality: return RelationalOperator.Equality;
				case BinaryOperatorType.IdentityInequality: return RelationalOperator.Inequality;
				case BinaryOperatorType.LessThan: return RelationalOperator.LessThan;
				case BinaryOperatorType.GreaterThan: return RelationalOperator.GreaterThan;
				case BinaryOperatorType.LessThanOrEqual: return RelationalOperator.LessOrEqual;
				case BinaryOperatorType.GreaterThanOrEqual: return RelationalOperator.GreaterOrEqual;
				case BinaryOperatorType.Like: return RelationalOperator.Like;
				case BinaryOperatorType.IdentityEquality: return RelationalOperator.StrictEquality;
				case BinaryOperatorType.ValueInequality: return RelationalOperator.StrictInequality;
			}
			return RelationalOperator.None;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.RelationalOperation; }
		}
	}

	/// <summary>
	/// An assignment used as an expression (a = b inside an expression, or a += 1).
	/// </summary>
	[Serializable]
	public class AssignmentExpression : BinaryOperatorExpression, IAssignmentExpression
	{
		/// <summary>
		/// This holds the operator of the assignment, while the constructor leaves the inherited
		/// BinaryOperator as None.
		/// </summary>
		AssignmentOperatorType _AssignmentOperator;

		public AssignmentExpression()
		{
		}
		/// <summary>
		/// BinaryOperator is passed as None because the assignment operator lives in its own field.
		/// The range is still computed from the two sides by the base constructor.
		/// </summary>
		public AssignmentExpression(Expression leftSide, AssignmentOperatorType assignmentOperator, Expression rightSide)
			: base(leftSide, BinaryOperatorType.None, rightSide)
		{
			_AssignmentOperator = assignmentOperator;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			// The assignment operator is copied after the base has copied the sides and the binary
			// fields.
			base.CloneDataFrom(source, options);
			AssignmentExpression assignment = source as AssignmentExpression;
			if (assignment != null)
				_AssignmentOperator = assignment._AssignmentOperator;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			AssignmentExpression result = new AssignmentExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver == null ? null : resolver.Resolve(this);
		}
		public AssignmentOperatorType AssignmentOperator
		{
			get { return _AssignmentOperator; }
			set { _AssignmentOperator = value; }
		}
		public override string OperatorText
		{
			// The text always comes from the assignment operator, for example "+=" for PlusEquals.
			// Text stored through the inherited setter and the BinaryOperator are not consulted.
			get { return GetOperatorText(_AssignmentOperator); }
		}
		/// <summary>
		/// The C-like text of an assignment operator.
		/// </summary>
		/// <summary>
		/// The assignment operator that the text writes ("+=" gives PlusEquals); None for text
		/// that writes none.
		/// </summary>
		public static AssignmentOperatorType GetOperatorType(string text)
		{
			// The loop walks the contiguous range from Assignment to ShiftRightEquals and compares
			// each member's text exactly. "+=" fails on Assignment ("=") and matches on
			// PlusEquals. The text is neither trimmed nor case-folded, and null or unknown text
			// falls through to None.
			for (AssignmentOperatorType type = AssignmentOperatorType.Assignment; type <= AssignmentOperatorType.ShiftRightEquals; type++)
				if (GetOperatorText(type) == text)
					return type;
			return AssignmentOperatorType.None;
		}
		/// <summary>
		/// None and values outside the table give an empty string, which no member in the loop
		/// above yields, so GetOperatorType("") gives None.
		/// </summary>
		public static string GetOperatorText(AssignmentOperatorType assignmentOperator)
		{
			switch (assignmentOperator)
			{
				case AssignmentOperatorType.Assignment: return "=";
				case AssignmentOperatorType.PlusEquals: return "+=";
				case AssignmentOperatorType.MinusEquals: return "-=";
				case AssignmentOperatorType.StarEquals: return "*=";
				case AssignmentOperatorType.SlashEquals: return "/=";
				case AssignmentOperatorType.BackSlashEquals: return "\\=";
				case AssignmentOperatorType.PercentEquals: return "%=";
				case AssignmentOperatorType.BitAndEquals: return "&=";
				case AssignmentOperatorType.BitOrEquals: return "|=";
				case AssignmentOperatorType.XorEquals: return "^=";
				case AssignmentOperatorType.ShiftLeftEquals: return "<<=";
				case AssignmentOperatorType.ShiftRightEquals: return ">>=";
			}
			return String.Empty;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.AssignmentExpression; }
		}
		AssignmentOperatorType IAssignmentExpression.AssignmentOperatorType
		{
			get { return _AssignmentOperator; }
		}
	}

	/// <summary>
	/// A check of the type of the left side against the type on the right side (C# is).
	/// </summary>
	[Serializable]
	public class TypeCheck : BinaryOperatorExpression, ITypeCheckExpression
	{
		public TypeCheck()
		{
		}
		/// <summary>
		/// The checked expression is the left side and the type expression is the right.
		/// BinaryOperator stays None, and the keyword comes from OperatorText.
		/// </summary>
		public TypeCheck(Expression checkee, Expression type)
			: base(checkee, BinaryOperatorType.None, type)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			TypeCheck result = new TypeCheck();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// This override is repeated so the resolver call binds to the overload for this node's
		/// type.
		/// </summary>
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver == null ? null : resolver.Resolve(this);
		}
		public override string OperatorText
		{
			get { return "is"; }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.TypeCheck; }
		}
	}

	/// <summary>
	/// VB's Is: true when both sides refer to the same object.
	/// </summary>
	[Serializable]
	public class Is : BinaryOperatorExpression, IIsExpression
	{
		public Is()
		{
		}
		/// <summary>
		/// Is stores IdentityEquality, the operator GetBinaryOperatorType gives for the text "is",
		/// yet its OperatorText is the VB spelling "Is".
		/// </summary>
		public Is(Expression leftSide, Expression rightSide)
			: base(leftSide, BinaryOperatorType.IdentityEquality, rightSide)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			Is result = new Is();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override string OperatorText
		{
			get { return "Is"; }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Is; }
		}
	}

	/// <summary>
	/// VB's IsNot: true when the sides refer to different objects.
	/// </summary>
	[Serializable]
	public class IsNot : BinaryOperatorExpression, IIsNotExpression
	{
		public IsNot()
		{
		}
		/// <summary>
		/// IsNot stores IdentityInequality, which GetRelationalOperatorType maps to Inequality,
		/// while its text is fixed to "IsNot".
		/// </summary>
		public IsNot(Expression leftSide, Expression rightSide)
			: base(leftSide, BinaryOperatorType.IdentityInequality, rightSide)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			IsNot result = new IsNot();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver == null ? null : resolver.Resolve(this);
		}
		public override string OperatorText
		{
			get { return "IsNot"; }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.IsNot; }
		}
	}

	/// <summary>
	/// a ?? b: the left side unless it is null, else the right side.
	/// </summary>
	[Serializable]
	public class NullCoalescingExpression : BinaryOperatorExpression, INullCoalescingExpression
	{
		public NullCoalescingExpression()
		{
		}
		/// <summary>
		/// No BinaryOperatorType member stands for ??, so BinaryOperator is None and the symbol
		/// comes from OperatorText.
		/// </summary>
		public NullCoalescingExpression(Expression leftSide, Expression rightSide)
			: base(leftSide, BinaryOperatorType.None, rightSide)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			NullCoalescingExpression result = new NullCoalescingExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override string OperatorText
		{
			get { return "??"; }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.NullCoalescingExpression; }
		}
	}

	/// <summary>
	/// The equals of a join clause (on a equals b).
	/// </summary>
	[Serializable]
	public class EqualsExpression : BinaryOperatorExpression, IEqualsExpression
	{
		public EqualsExpression()
		{
		}
		/// <summary>
		/// The operands are the two keys of the join, and the keyword comes from OperatorText while
		/// BinaryOperator stays None.
		/// </summary>
		public EqualsExpression(Expression leftSide, Expression rightSide)
			: base(leftSide, BinaryOperatorType.None, rightSide)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			EqualsExpression result = new EqualsExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override string OperatorText
		{
			get { return "equals"; }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.EqualsExpression; }
		}
	}

	/// <summary>
	/// The cast of the left side to the type on the right side that gives null when it fails (C#
	/// as, VB TryCast as an operator).
	/// </summary>
	[Serializable]
	public class ConditionalTypeCast : BinaryOperatorExpression, IConditionalTypeCast
	{
		/// <summary>
		/// This flag is only stored, exposed and carried into clones by CloneDataFrom.
		/// </summary>
		bool _IsIfOperator;

		public ConditionalTypeCast()
		{
		}
		/// <summary>
		/// The expression to cast is the left side and the target type is the right.
		/// </summary>
		public ConditionalTypeCast(Expression expression, Expression type)
			: base(expression, BinaryOperatorType.None, type)
		{
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			ConditionalTypeCast cast = source as ConditionalTypeCast;
			if (cast != null)
				_IsIfOperator = cast._IsIfOperator;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			ConditionalTypeCast result = new ConditionalTypeCast();
			result.CloneDataFrom(this, options);
			return result;
		}
		public bool IsIfOperator
		{
			get { return _IsIfOperator; }
			set { _IsIfOperator = value; }
		}
		public override string OperatorText
		{
			get { return "as"; }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.ConditionalTypeCast; }
		}
	}

	/// <summary>
	/// A named argument of an attribute (Name = value).
	/// </summary>
	[Serializable]
	public class AttributeVariableInitializer : BinaryOperatorExpression, IAttributeVariableInitializer
	{
		public AttributeVariableInitializer()
		{
		}
		/// <summary>
		/// _Name, declared in a base class, takes the Name of the left side. With a null left side
		/// it is left unset.
		/// </summary>
		public AttributeVariableInitializer(Expression leftSide, Expression rightSide)
			: base(leftSide, BinaryOperatorType.None, rightSide)
		{
			if (leftSide != null)
				_Name = leftSide.Name;
		}
		/// <summary>
		/// A named argument with the operator its token gives (":=" in Visual Basic).
		/// </summary>
		public AttributeVariableInitializer(Expression leftSide, Token operatorToken, Expression rightSide)
			: this(leftSide, rightSide)
		{
			// With a ":=" token, OperatorText returns ":=". Without a token, or with a token whose
			// text is null or empty, it returns "=".
			if (operatorToken != null)
				OperatorText = operatorToken.Value;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			AttributeVariableInitializer result = new AttributeVariableInitializer();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override string OperatorText
		{
			// base.OperatorText is the written text or, since BinaryOperator is None, an empty
			// string, which is replaced by "=".
			get { return String.IsNullOrEmpty(base.OperatorText) ? "=" : base.OperatorText; }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.AttributeVariableInitializer; }
		}
	}

	/// <summary>
	/// An operation of one operand, which is its detail node.
	/// </summary>
	[Serializable]
	public class UnaryOperatorExpression : OperatorExpression, IUnaryOperatorExpression
	{
		/// <summary>
		/// The single operand is owned like the sides of a binary node and is written through the
		/// Expression setter outside cloning and swapping.
		/// </summary>
		Expression _Expression;
		UnaryOperatorType _Operator;
		/// <summary>
		/// _IsPostOperator tells i++ from ++i, and _OperatorText keeps the written spelling as in
		/// the binary node.
		/// </summary>
		bool _IsPostOperator;
		string _OperatorText;
		SourceRange _OperatorRange;

		public UnaryOperatorExpression()
		{
		}
		/// <summary>
		/// The node's range is set to the operand's range only, so it does not cover the operator
		/// itself. _OperatorRange is not set here.
		/// </summary>
		public UnaryOperatorExpression(Expression expression, UnaryOperatorType unaryOperator, bool isPostOperator)
		{
			_Operator = unaryOperator;
			_IsPostOperator = isPostOperator;
			Expression = expression;
			if (expression != null)
				SetRange(expression.Range);
		}
		/// <summary>
		/// An operation whose operator is given by its text ("-", "!", "Not", "++").
		/// </summary>
		public UnaryOperatorExpression(string operatorText, Expression expression, bool isPostOperator)
			: this(expression, GetUnaryOperatorType(operatorText), isPostOperator)
		{
			// This is stored after the chained constructor so "Not" is reported as written rather
			// than as "!".
			_OperatorText = operatorText;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			UnaryOperatorExpression operation = source as UnaryOperatorExpression;
			if (operation == null)
				return;
			// As in the binary node, the scalar fields are copied first, then the operand is
			// cloned through ElementParts.GetClone.
			_Operator = operation._Operator;
			_IsPostOperator = operation._IsPostOperator;
			_OperatorText = operation._OperatorText;
			_OperatorRange = operation._OperatorRange;
			_Expression = ElementParts.GetClone(operation, this, operation._Expression, options) as Expression;
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			// The one owned field is passed through ElementParts.Swap after the base class has
			// handled its own.
			_Expression = ElementParts.Swap(_Expression, oldElement, newElement);
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			UnaryOperatorExpression result = new UnaryOperatorExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver == null ? null : resolver.Resolve(this);
		}

		public Expression Expression
		{
			get { return _Expression; }
			set { _Expression = ElementParts.ReplaceDetail(this, _Expression, value); }
		}
		public UnaryOperatorType Operator
		{
			get { return _Operator; }
			set
			{
				_Operator = value;
				// Changing the operator drops the written text, so OperatorText falls back to the
				// table.
				_OperatorText = null;
			}
		}
		public bool IsPostOperator
		{
			get { return _IsPostOperator; }
			set { _IsPostOperator = value; }
		}
		public string OperatorText
		{
			get { return _OperatorText != null ? _OperatorText : GetOperatorText(_Operator); }
			set { _OperatorText = value; }
		}
		public SourceRange OperatorRange
		{
			get { return _OperatorRange; }
			set { _OperatorRange = value; }
		}
		/// <summary>
		/// None and operators missing from the table give an empty string.
		/// </summary>
		public static string GetOperatorText(UnaryOperatorType unaryOperator)
		{
			switch (unaryOperator)
			{
				case UnaryOperatorType.Decrement: return "--";
				case UnaryOperatorType.Increment: return "++";
				case UnaryOperatorType.UnaryNegation: return "-";
				case UnaryOperatorType.UnaryPlus: return "+";
				case UnaryOperatorType.LogicalNot: return "!";
				case UnaryOperatorType.AddressOf: return "&";
				case UnaryOperatorType.OnesComplement: return "~";
				case UnaryOperatorType.PointerDereference: return "*";
				case UnaryOperatorType.TrackingReference: return "%";
			}
			return String.Empty;
		}
		/// <summary>
		/// Input is trimmed and lower-cased like the binary table. "-" and "+" give the unary forms
		/// here, so the caller's choice of table decides between negation and subtraction.
		/// "AddressOf" and "&amp;" both give AddressOf.
		/// </summary>
		public static UnaryOperatorType GetUnaryOperatorType(string text)
		{
			if (text == null)
				return UnaryOperatorType.None;
			switch (text.Trim().ToLowerInvariant())
			{
				case "--": return UnaryOperatorType.Decrement;
				case "++": return UnaryOperatorType.Increment;
				case "-": return UnaryOperatorType.UnaryNegation;
				case "+": return UnaryOperatorType.UnaryPlus;
				case "!":
				case "not": return UnaryOperatorType.LogicalNot;
				case "&":
				case "addressof": return UnaryOperatorType.AddressOf;
				case "~": return UnaryOperatorType.OnesComplement;
				case "*": return UnaryOperatorType.PointerDereference;
				case "%": return UnaryOperatorType.TrackingReference;
			}
			return UnaryOperatorType.None;
		}
		/// <summary>
		/// Only the six operators a type can overload map through. AddressOf, PointerDereference
		/// and TrackingReference give None.
		/// </summary>
		public static OperatorType GetOverloadableOperatorType(UnaryOperatorType unaryOperator)
		{
			switch (unaryOperator)
			{
				case UnaryOperatorType.UnaryPlus: return OperatorType.UnaryPlus;
				case UnaryOperatorType.UnaryNegation: return OperatorType.UnaryNegation;
				case UnaryOperatorType.LogicalNot: return OperatorType.LogicalNot;
				case UnaryOperatorType.OnesComplement: return OperatorType.OnesComplement;
				case UnaryOperatorType.Increment: return OperatorType.Increment;
				case UnaryOperatorType.Decrement: return OperatorType.Decrement;
			}
			return OperatorType.None;
		}
		public override bool IsIdenticalTo(Expression expression)
		{
			UnaryOperatorExpression operation = expression as UnaryOperatorExpression;
			// Two unary nodes match only with the same operator and the same prefix or postfix
			// position, so ++i and i++ differ. The base comparison runs only after both checks
			// pass.
			return operation != null && operation._Operator == _Operator && operation._IsPostOperator == _IsPostOperator && base.IsIdenticalTo(expression);
		}
		public override string ToString()
		{
			// For example, with Increment and operand i, a postfix node gives "i++" and a prefix
			// one "++i". A null operand prints nothing in its place.
			return _IsPostOperator ? _Expression + OperatorText : OperatorText + _Expression;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.UnaryOperatorExpression; }
		}

		/// <summary>
		/// Both interface members return the same operand.
		/// </summary>
		IExpression IUnaryOperatorExpression.UnaryExpression
		{
			get { return _Expression; }
		}
		IExpression IUnaryOperatorExpression.Expression
		{
			get { return _Expression; }
		}
		UnaryOperatorType IUnaryOperatorExpression.UnaryOperator
		{
			get { return _Operator; }
		}
	}

	/// <summary>
	/// The logical negation of a condition (!a, Not a).
	/// </summary>
	[Serializable]
	public class LogicalInversion : UnaryOperatorExpression, ILogicalInversionExpression
	{
		public LogicalInversion()
		{
		}
		/// <summary>
		/// This constructor builds a prefix LogicalNot over the given condition.
		/// </summary>
		public LogicalInversion(Expression expression)
			: base(expression, UnaryOperatorType.LogicalNot, false)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			LogicalInversion result = new LogicalInversion();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver == null ? null : resolver.Resolve(this);
		}
		public override bool EvaluateAsBool()
		{
			// A missing operand evaluates to false, not to the negation of false. Otherwise a true
			// operand gives false and a false one gives true.
			return Expression != null && !Expression.EvaluateAsBool();
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.LogicalInversion; }
		}
	}

	/// <summary>
	/// This node is a prefix or postfix ++ with its own ElementType, and it adds no state to
	/// UnaryOperatorExpression.
	/// </summary>
	[Serializable]
	public class UnaryIncrement : UnaryOperatorExpression, IUnaryIncrementExpression
	{
		public UnaryIncrement()
		{
		}
		/// <summary>
		/// The operator is fixed to Increment, and only the position is chosen.
		/// </summary>
		public UnaryIncrement(Expression expression, bool isPostOperator)
			: base(expression, UnaryOperatorType.Increment, isPostOperator)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			UnaryIncrement result = new UnaryIncrement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.UnaryIncrement; }
		}
	}

	/// <summary>
	/// This node is a prefix or postfix -- with its own ElementType, and it adds no state to
	/// UnaryOperatorExpression.
	/// </summary>
	[Serializable]
	public class UnaryDecrement : UnaryOperatorExpression, IUnaryDecrementExpression
	{
		public UnaryDecrement()
		{
		}
		/// <summary>
		/// The operator is fixed to Decrement, and only the position is chosen.
		/// </summary>
		public UnaryDecrement(Expression expression, bool isPostOperator)
			: base(expression, UnaryOperatorType.Decrement, isPostOperator)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			UnaryDecrement result = new UnaryDecrement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.UnaryDecrement; }
		}
	}

	/// <summary>
	/// condition ? trueExpression : falseExpression.
	/// </summary>
	[Serializable]
	public class ConditionalExpression : Expression, IConditionalExpression
	{
		Expression _Condition;
		Expression _TrueExpression;
		Expression _FalseExpression;
		/// <summary>
		/// This flag is only stored, exposed and cloned here; nothing in this node computes it.
		/// </summary>
		bool _IsNeededResultsCasting;

		public ConditionalExpression()
		{
		}
		/// <summary>
		/// Each part goes through its setter, so all three are taken in as detail nodes. Unlike the
		/// operator nodes, no range is computed here.
		/// </summary>
		public ConditionalExpression(Expression condition, Expression trueExpression, Expression falseExpression)
		{
			Condition = condition;
			TrueExpression = trueExpression;
			FalseExpression = falseExpression;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			ConditionalExpression expression = source as ConditionalExpression;
			if (expression == null)
				return;
			_IsNeededResultsCasting = expression._IsNeededResultsCasting;
			// The flag is copied directly, and the three parts are cloned through
			// ElementParts.GetClone.
			_Condition = ElementParts.GetClone(expression, this, expression._Condition, options) as Expression;
			_TrueExpression = ElementParts.GetClone(expression, this, expression._TrueExpression, options) as Expression;
			_FalseExpression = ElementParts.GetClone(expression, this, expression._FalseExpression, options) as Expression;
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			// All three parts are passed through Swap, so a replaced condition or branch is
			// handled alike.
			_Condition = ElementParts.Swap(_Condition, oldElement, newElement);
			_TrueExpression = ElementParts.Swap(_TrueExpression, oldElement, newElement);
			_FalseExpression = ElementParts.Swap(_FalseExpression, oldElement, newElement);
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			ConditionalExpression result = new ConditionalExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver == null ? null : resolver.Resolve(this);
		}
		public Expression Condition
		{
			get { return _Condition; }
			set { _Condition = ElementParts.ReplaceDetail(this, _Condition, value); }
		}
		public Expression TrueExpression
		{
			get { return _TrueExpression; }
			set { _TrueExpression = ElementParts.ReplaceDetail(this, _TrueExpression, value); }
		}
		public Expression FalseExpression
		{
			get { return _FalseExpression; }
			set { _FalseExpression = ElementParts.ReplaceDetail(this, _FalseExpression, value); }
		}
		/// <summary>
		/// True when the results must be cast to a common type for the expression to compile.
		/// </summary>
		public bool IsNeededResultsCasting
		{
			get { return _IsNeededResultsCasting; }
			set { _IsNeededResultsCasting = value; }
		}
		public override bool EvaluateAsBool()
		{
			if (_Condition == null)
				return false;
			// Only the branch the condition selects is evaluated, and a missing condition or
			// branch gives false. For example, a condition that evaluates true with a true branch
			// that evaluates false gives false.
			Expression result = _Condition.EvaluateAsBool() ? _TrueExpression : _FalseExpression;
			return result != null && result.EvaluateAsBool();
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.ConditionalExpression; }
		}
		IExpression IConditionalExpression.Condition
		{
			get { return _Condition; }
		}
		IExpression IConditionalExpression.TrueExpression
		{
			get { return _TrueExpression; }
		}
		IExpression IConditionalExpression.FalseExpression
		{
			get { return _FalseExpression; }
		}
	}

	/// <summary>
	/// VB's If(a, b): a unless it is Nothing, else b.
	/// </summary>
	[Serializable]
	public class IfOperatorExpression : ConditionalExpression, IIfOperatorExpression
	{
		public IfOperatorExpression()
		{
		}
		/// <summary>
		/// The first operand is kept as Condition and the second as FalseExpression, while
		/// TrueExpression stays null.
		/// </summary>
		public IfOperatorExpression(Expression condition, Expression falseExpression)
			: base(condition, null, falseExpression)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			IfOperatorExpression result = new IfOperatorExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
	}

	/// <summary>
	/// An expression in parentheses.
	/// </summary>
	[Serializable]
	public class ParenthesizedExpression : Expression, IParenthesizedExpression
	{
		Expression _Expression;

		public ParenthesizedExpression()
		{
		}
		/// <summary>
		/// The inner expression goes through the setter to become a detail node, and the range is
		/// not set here.
		/// </summary>
		public ParenthesizedExpression(Expression expression)
		{
			Expression = expression;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			ParenthesizedExpression expression = source as ParenthesizedExpression;
			if (expression != null)
				_Expression = ElementParts.GetClone(expression, this, expression._Expression, options) as Expression;
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			_Expression = ElementParts.Swap(_Expression, oldElement, newElement);
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			ParenthesizedExpression result = new ParenthesizedExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver == null ? null : resolver.Resolve(this);
		}
		public Expression Expression
		{
			get { return _Expression; }
			set { _Expression = ElementParts.ReplaceDetail(this, _Expression, value); }
		}
		public override bool EvaluateAsBool()
		{
			// Parentheses do not change the truth value, and a missing inner expression gives
			// false.
			return _Expression != null && _Expression.EvaluateAsBool();
		}
		public override string ToString()
		{
			// A null inner expression prints as "()".
			return "(" + _Expression + ")";
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.ParenthesizedExpression; }
		}
		IExpression IParenthesizedExpression.Expression
		{
			get { return _Expression; }
		}
	}
}
