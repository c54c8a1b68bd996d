/*
 * Models iterator statements as compact nodes: yield return with one optional expression, and
 * yield break with none. Every path that stores the expression goes through SetExpression: the
 * constructor, ReplaceChild, CloneDataFrom and ReadData. So the stored expression always has this
 * statement as its parent. yield break has no children, so its visiting, enumeration and
 * replacement do nothing, and it writes only its base data.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// yield return: hands the value of its expression to the iterator's caller.
	/// </summary>
	[Serializable]
	internal class LiteYieldReturnStatement : LiteFlowBreakStatement, IYieldReturnStatement
	{
		LiteExpression _Expression;

		public LiteYieldReturnStatement()
		{
		}
		public LiteYieldReturnStatement(LiteExpression expression)
		{
			SetExpression(expression);
		}
		/// <summary>
		/// Null is allowed and means no expression; there is then no parent to set.
		/// </summary>
		void SetExpression(LiteExpression expression)
		{
			_Expression = expression;
			if (_Expression != null)
				_Expression.SetParent(this);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			if (_Expression != null)
				visitor.Visit(_Expression);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_Expression != null)
				yield return _Expression;
		}
		/// <summary>
		/// Matches the current expression by reference only. A replacement that is not a
		/// LiteExpression becomes null through the as cast, which leaves the statement with no
		/// expression.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement != null && oldElement == _Expression)
				SetExpression(newElement as LiteExpression);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			// A null source returns before the base data is copied, so the clone stays as
			// constructed.
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteYieldReturnStatement statement = source as LiteYieldReturnStatement;
			if (statement != null && statement._Expression != null)
				SetExpression(statement._Expression.Clone(options) as LiteExpression);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteYieldReturnStatement result = new LiteYieldReturnStatement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			Write(writer, _Expression);
		}
		/// <summary>
		/// Reads in the order WriteData writes: base data, then the expression.
		/// </summary>
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			SetExpression(Read(reader) as LiteExpression);
		}
		public IExpression Expression
		{
			get { return _Expression; }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.YieldReturn; }
		}
		public override int ImageIndex
		{
			get { return 82; }
		}
	}

	/// <summary>
	/// yield break: ends the iteration.
	/// </summary>
	[Serializable]
	internal class LiteYieldBreakStatement : LiteFlowBreakStatement, IYieldBreakStatement
	{
		public LiteYieldBreakStatement()
		{
		}
		protected override void Accept(IElementVisitor visitor)
		{
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			yield break;
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteYieldBreakStatement result = new LiteYieldBreakStatement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.YieldBreak; }
		}
		public override int ImageIndex
		{
			get { return 83; }
		}
	}
}
