/*
 * Holds a two-operand expression: a left and a right operand node, an operator kind and an
 * optional name range. Operands are attached only through SetLeftSide and SetRightSide, so the
 * constructor, ReplaceChild, cloning and reading all give them this node as parent. Visiting and
 * child enumeration go left then right, and serialization writes the operands in the same order
 * before the operator and the range.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	class LiteBinaryOperatorExpression : LiteOperatorExpression, IBinaryOperatorExpression, IBinaryOperatorExpressionType
	{
		private LiteExpression _LeftSide;
		private LiteExpression _RightSide;
		/// <summary>
		/// TextRange.Empty stands for unset; in that case FirstNameRange falls back to the value
		/// from the base class.
		/// </summary>
		private TextRange _FirstNameRange = TextRange.Empty;
		/// <summary>
		/// Neither constructor sets this field, so it holds the default enum value until
		/// BinaryOperator is assigned, cloned or read.
		/// </summary>
		private BinaryOperatorType _Operator;
		public LiteBinaryOperatorExpression()
			: base() { }
		public LiteBinaryOperatorExpression(LiteExpression leftSide, LiteExpression rightSide)
			: base()
		{
			SetLeftSide(leftSide);
			SetRightSide(rightSide);
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			// Matches by reference and checks the left side first, so if both sides are the same
			// node only the left is replaced. A newElement that is not a LiteExpression becomes
			// null and clears that side.
			if (_LeftSide == oldElement)
				SetLeftSide(newElement as LiteExpression);
			else if (_RightSide == oldElement)
				SetRightSide(newElement as LiteExpression);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			if (_LeftSide != null)
				visitor.Visit(_LeftSide);
			if (_RightSide != null)
				visitor.Visit(_RightSide);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_LeftSide != null)
				yield return _LeftSide;
			if (_RightSide != null)
				yield return _RightSide;
		}
		protected void SetLeftSide(LiteExpression left)
		{
			// Null is accepted and leaves the side empty; Accept and GetAllChildren then skip it.
			_LeftSide = left;
			if (_LeftSide != null)
				_LeftSide.SetParent(this);
		}
		protected void SetRightSide(LiteExpression right)
		{
			_RightSide = right;
			if (_RightSide != null)
				_RightSide.SetParent(this);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteBinaryOperatorExpression))
				return;
			LiteBinaryOperatorExpression sourceExpression = (LiteBinaryOperatorExpression)source;
			_Operator = sourceExpression.BinaryOperator;
			_FirstNameRange = sourceExpression.FirstNameRange;
			// Each operand is deep-cloned and reparented to the copy, while the operator and the
			// range are copied as plain values.
			if (sourceExpression._LeftSide != null)
				SetLeftSide(sourceExpression._LeftSide.Clone(options) as LiteExpression);
			if (sourceExpression._RightSide != null)
				SetRightSide(sourceExpression._RightSide.Clone(options) as LiteExpression);
		}
		[ EditorBrowsable(EditorBrowsableState.Never) ]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteBinaryOperatorExpression result = new LiteBinaryOperatorExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			return resolver.Resolve(this);
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			LiteElement.Write(writer, _LeftSide);
			LiteElement.Write(writer, _RightSide);
			// The operator is cast to a single byte after both operands and before the range;
			// ReadData reads the fields back in this exact order.
			writer.Write((byte)_Operator);
			WriteRange(writer, _FirstNameRange);
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			SetLeftSide((LiteExpression)LiteElement.Read(reader));
			SetRightSide((LiteExpression)LiteElement.Read(reader));
			_Operator = (BinaryOperatorType)reader.ReadByte();
			SetFirstNameRange(ReadRange(reader));
		}
		#region Implementation of ILanguageElement
		public override LanguageElementType ElementType { get { return LanguageElementType.BinaryOperatorExpression; } }
		public override int ImageIndex { get { return 92; } }
		#endregion
		#region Interface Implementations
		public BinaryOperatorType BinaryOperator { get { return _Operator; } set { _Operator = value; } }
		public IExpression LeftSide { get { return _LeftSide; } }
		public IExpression RightSide { get { return _RightSide; } }
		public void SetFirstNameRange(TextRange range)
		{ _FirstNameRange = range; }
		public override TextRange FirstNameRange { get { if (_FirstNameRange != TextRange.Empty) return _FirstNameRange;  return base.FirstNameRange; } }
		#endregion
	}
}
