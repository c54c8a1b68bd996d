/*
 * Represents a return statement holding one optional expression. SetExpression attaches it as a
 * child. Cloning, visiting, child enumeration, replacement and serialization all act on that
 * single expression. A return with no value keeps it null, and Accept and GetAllChildren then skip
 * it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DevExpress.SolriNex.Core;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	internal class LiteReturnStatement : LiteReturnStatementBase
	{
		#region Internal Members

		private LiteExpression _Expression;
		#endregion
		#region .ctor
		public LiteReturnStatement()
		{
		}
		public LiteReturnStatement(LiteExpression expression)
		{
			SetExpression(expression);
		}
		#endregion
		/// <summary>
		/// Only a non-null expression is given this statement as its parent.
		/// </summary>
		protected void SetExpression(LiteExpression expression)
		{
			_Expression = expression;
			if (_Expression == null)
				return;
			_Expression.SetParent(this);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			// The expression is copied only when the source is also a return statement; other
			// sources contribute just their base data.
			if (!(source is LiteReturnStatement))
				return;
			LiteReturnStatement returnStatement = (LiteReturnStatement) source;
			if (returnStatement._Expression != null)
				SetExpression(returnStatement._Expression.Clone(options) as LiteExpression);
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
		#region ISerializableElement Members
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteReturnStatement returnStatement = new LiteReturnStatement();
			returnStatement.CloneDataFrom(this, options);
			return returnStatement;
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			// Any other element is ignored, because this statement has no further children.
			if (_Expression == oldElement)
				SetExpression(newElement as LiteExpression);
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			// Read order must match WriteData: base data first, then the expression.
			SetExpression((LiteExpression) LiteElement.Read(reader));
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			LiteElement.Write(writer, _Expression);
		}
		#endregion
		#region ILiteElement Members

		public override IExpression Expression
		{
			get
			{
				return _Expression;
			}
		}
		#endregion
	}
}
