/*
 * Models block statements as tree nodes: try, catch, using, lock, With, fixed, unchecked, plain
 * blocks and unsafe blocks. The child statements of each type are its nodes. The parts in the
 * statement's head, such as the exception variable, the using resources or the locked expression,
 * are detail nodes. Types that also keep these parts in fields update the fields through
 * ElementParts in CloneDataFrom and ReplaceOwnedReference, after the base copy. A try does not
 * hold its catches and finally; they are found by walking its next siblings. Each Clone creates an
 * empty instance and lets CloneDataFrom copy into it.
 */
using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// try { ... }: its catches and finally are the statements that follow it.
	/// </summary>
	[Serializable]
	public class Try : ParentingStatement, ITryStatement
	{
		public Try()
		{
		}
		/// <summary>
		/// Null nodes give a try with no statements; the range is set either way.
		/// </summary>
		public Try(LanguageElementCollection nodes, SourceRange range)
		{
			if (nodes != null)
				AddNodes(nodes);
			SetRange(range);
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			Try result = new Try();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// The catch blocks that follow this try.
		/// </summary>
		public LanguageElementCollection CatchBlocks
		{
			// Built fresh on each read from the siblings. Catches are collected until the first
			// sibling that is not a Catch, so a catch after any other statement is not counted.
			get
			{
				LanguageElementCollection result = new LanguageElementCollection();
				for (LanguageElement next = NextCodeSibling; next is Catch; next = next.NextCodeSibling)
					result.Add(next);
				return result;
			}
		}
		/// <summary>
		/// The finally block that follows this try and its catches, or null.
		/// </summary>
		public Finally FinallyBlock
		{
			get
			{
				// Skips the catches, then takes the next sibling only if it is a Finally; any
				// other statement in between gives null.
				LanguageElement next = NextCodeSibling;
				while (next is Catch)
					next = next.NextCodeSibling;
				return next as Finally;
			}
		}
		protected override int ThisMaintenanceComplexity
		{
			get { return 2; }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Try; }
		}
	}

	/// <summary>
	/// catch (T variable) when (condition) { ... }: the exception variable is the first detail
	/// node, the filter (VB's When) a detail node too.
	/// </summary>
	[Serializable]
	public class Catch : ParentingStatement, ICatchStatement
	{
		/// <summary>
		/// Both fields hold head parts that are also detail nodes, so changes go through
		/// ElementParts to keep the fields and the detail nodes in step.
		/// </summary>
		LanguageElement _ExceptionVariable;
		LanguageElement _Condition;

		public Catch()
		{
		}
		/// <summary>
		/// Setting the variable through the property rather than the field makes it a detail node
		/// as well.
		/// </summary>
		public Catch(LanguageElement exceptionVariable, LanguageElementCollection nodes, SourceRange range)
		{
			ExceptionVariable = exceptionVariable;
			if (nodes != null)
				AddNodes(nodes);
			SetRange(range);
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			Catch statement = source as Catch;
			if (statement == null)
				return;
			// Base data is copied first. GetClone then gives each field its value from the source,
			// this copy and the source's part.
			_ExceptionVariable = ElementParts.GetClone(statement, this, statement._ExceptionVariable, options);
			_Condition = ElementParts.GetClone(statement, this, statement._Condition, options);
		}
		/// <summary>
		/// Keeps the fields from pointing at a replaced element; a field that is not oldElement
		/// stays as it is.
		/// </summary>
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			_ExceptionVariable = ElementParts.Swap(_ExceptionVariable, oldElement, newElement);
			_Condition = ElementParts.Swap(_Condition, oldElement, newElement);
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			Catch result = new Catch();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// The variable that holds the exception, or null for a general catch.
		/// </summary>
		public LanguageElement ExceptionVariable
		{
			// A null field falls back to the first detail node. The interface's ExceptionVariable
			// reads through this getter, while the interface's Condition reads the field directly.
			get { return _ExceptionVariable != null ? _ExceptionVariable : FirstDetail; }
			set { _ExceptionVariable = ElementParts.ReplaceDetail(this, _ExceptionVariable, value); }
		}
		/// <summary>
		/// The filter of the catch (VB's When), or null.
		/// </summary>
		public LanguageElement Condition
		{
			get { return _Condition; }
			set { _Condition = ElementParts.ReplaceDetail(this, _Condition, value); }
		}
		/// <summary>
		/// Always true for a catch, which goes on from the statement before it.
		/// </summary>
		public override bool CompletesPrevious
		{
			get { return true; }
		}
		protected override int ThisMaintenanceComplexity
		{
			get { return 2; }
		}
		protected override int ThisCyclomaticComplexity
		{
			get { return 1; }
		}
		public override int GetImageIndex()
		{
			return 20;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Catch; }
		}
		IElement ICatchStatement.ExceptionVariable
		{
			get { return ExceptionVariable; }
		}
		IElement ICatchStatement.Condition
		{
			get { return _Condition; }
		}
	}

	/// <summary>
	/// using (initializers) ...: the resources acquired are detail nodes.
	/// </summary>
	[Serializable]
	public class UsingStatement : ParentingStatement, IUsingStatement, IHasParens
	{
		/// <summary>
		/// The same elements are also detail nodes, added in the same order by AddInitializer.
		/// </summary>
		protected LanguageElementCollection _Initializers;

		public UsingStatement()
		{
		}
		public UsingStatement(LanguageElementCollection initializers, LanguageElementCollection nodes, SourceRange range)
		{
			if (initializers != null)
				foreach (LanguageElement initializer in initializers)
					AddInitializer(initializer);
			if (nodes != null)
				AddNodes(nodes);
			SetRange(range);
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			UsingStatement statement = source as UsingStatement;
			if (statement == null)
				return;
			// A source without a list leaves this one null; the Initializers getter creates it on
			// demand.
			if (statement._Initializers != null)
			{
				_Initializers = new LanguageElementCollection();
				foreach (LanguageElement initializer in statement._Initializers)
					_Initializers.Add(ElementParts.GetClone(statement, this, initializer, options));
			}
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			// Replaces the element inside the list, so the list object itself is kept.
			ElementParts.Swap(_Initializers, oldElement, newElement);
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			UsingStatement result = new UsingStatement();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// The declarations or expressions whose resources the statement disposes.
		/// </summary>
		public LanguageElementCollection Initializers
		{
			get
			{
				if (_Initializers == null)
					_Initializers = new LanguageElementCollection();
				return _Initializers;
			}
		}
		/// <summary>
		/// A null initializer is ignored. Otherwise it goes into the list and the detail nodes
		/// together, which keeps the two in the same order. Items added straight to Initializers do
		/// not become detail nodes.
		/// </summary>
		public void AddInitializer(LanguageElement initializer)
		{
			if (initializer == null)
				return;
			Initializers.Add(initializer);
			AddDetailNode(initializer);
		}
		/// <summary>
		/// The variables the statement declares.
		/// </summary>
		public LanguageElementCollection AllVariables
		{
			get
			{
				LanguageElementCollection result = new LanguageElementCollection();
				// Only declared variables count: using (var a = f()) gives a, while using (stream)
				// gives none, because its initializer is an expression.
				foreach (LanguageElement initializer in Initializers)
					if (initializer is IBaseVariable)
						result.Add(initializer);
				return result;
			}
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.UsingStatement; }
		}
		IElementCollection IUsingStatement.Initializers
		{
			get
			{
				// Returns a new collection on each read; adding to it does not change the
				// statement.
				IElementCollection result = new IElementCollection();
				foreach (LanguageElement initializer in Initializers)
					result.Add(initializer);
				return result;
			}
		}
	}

	/// <summary>
	/// A statement over one expression with a block: lock (e) ..., VB's With e ... End With.
	/// </summary>
	[Serializable]
	public abstract class ExpressionBlockStatement : ParentingStatement
	{
		/// <summary>
		/// Set through the Expression property, so the expression is also a detail node.
		/// </summary>
		protected Expression _Expression;

		protected ExpressionBlockStatement()
		{
		}
		protected ExpressionBlockStatement(Expression expression, LanguageElementCollection nodes, SourceRange range)
		{
			Expression = expression;
			if (nodes != null)
				AddNodes(nodes);
			SetRange(range);
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			ExpressionBlockStatement statement = source as ExpressionBlockStatement;
			if (statement != null)
				_Expression = ElementParts.GetClone(statement, this, statement._Expression, options) as Expression;
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			_Expression = ElementParts.Swap(_Expression, oldElement, newElement);
		}
		public Expression Expression
		{
			get { return _Expression; }
			// The value that ReplaceDetail returns becomes the field.
			set { _Expression = ElementParts.ReplaceDetail(this, _Expression, value); }
		}
	}

	/// <summary>
	/// lock (e) ...; only its element type and interface set it apart from With.
	/// </summary>
	[Serializable]
	public class Lock : ExpressionBlockStatement, ILockStatement
	{
		public Lock()
		{
		}
		public Lock(Expression expression, LanguageElementCollection nodes, SourceRange range)
			: base(expression, nodes, range)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			Lock result = new Lock();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Lock; }
		}
		IExpression ILockStatement.Expression
		{
			get { return _Expression; }
		}
	}

	/// <summary>
	/// VB's With e ... End With; it shares all its state with lock through
	/// ExpressionBlockStatement.
	/// </summary>
	[Serializable]
	public class With : ExpressionBlockStatement, IWithStatement
	{
		public With()
		{
		}
		public With(Expression expression, LanguageElementCollection nodes, SourceRange range)
			: base(expression, nodes, range)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			With result = new With();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.With; }
		}
		IExpression IWithStatement.Expression
		{
			get { return _Expression; }
		}
	}

	/// <summary>
	/// fixed (declarations) ...: the pinned variables are its detail nodes.
	/// </summary>
	[Serializable]
	public class Fixed : ParentingStatement, IFixedStatement
	{
		public Fixed()
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			Fixed result = new Fixed();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Fixed; }
		}
		IVariableDeclarationStatementCollection IFixedStatement.Initializers
		{
			get
			{
				// Built on each read from the detail nodes that are variable declarations, in
				// their order; other detail nodes are left out.
				LiteVariableDeclarationStatementCollection result = new LiteVariableDeclarationStatementCollection();
				foreach (object detail in DetailNodes)
					if (detail is IVariableDeclarationStatement)
						result.Add(detail);
				return result;
			}
		}
	}

	/// <summary>
	/// unchecked { ... }.
	/// </summary>
	[Serializable]
	public class Unchecked : ParentingStatement, IUncheckedStatement
	{
		public Unchecked()
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			Unchecked result = new Unchecked();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Unchecked; }
		}
	}

	/// <summary>
	/// A block of statements in braces that stands among statements.
	/// </summary>
	[Serializable]
	public class Block : ParentingStatement
	{
		public Block()
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			Block result = new Block();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// Set to have the block written in its delimiters even where they could be left out.
		/// </summary>
		public bool ForceDelimiters
		{
			// The same flag as HasBlock, under another name.
			get { return HasBlock; }
			set { HasBlock = value; }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Block; }
		}
	}

	/// <summary>
	/// C#'s unsafe { ... } block.
	/// </summary>
	[Serializable]
	public class UnsafeStatement : ParentingStatement
	{
		public UnsafeStatement()
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			UnsafeStatement result = new UnsafeStatement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.UnsafeStatement; }
		}
	}
}
