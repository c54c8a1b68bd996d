/*
 * Wraps a single expression together with an ArgumentDirection. SetExpression is the only path
 * that assigns the expression, so the constructor, replacement, cloning and deserialization all
 * attach the expression to this node as its parent. Visiting and child enumeration produce at most
 * one child. Serialization writes the base data, then the direction as an int, then the
 * expression, and ReadData reads them back in the same order.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;


namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	class LiteArgumentDirectionExpression : LiteExpression, IArgumentDirectionExpression
	{
		/// <summary>
		/// Left at the enum's default value when the parameterless constructor is used.
		/// </summary>
		ArgumentDirection _Direction;
		LiteExpression _Expression;

		public LiteArgumentDirectionExpression()
		{
		}

		public LiteArgumentDirectionExpression(ArgumentDirection direction, LiteExpression expression)
		{
			_Direction = direction;
			SetExpression(expression);
		}

		/// <summary>
		/// Matches by reference only. A replacement that is not a LiteExpression becomes null
		/// through the `as` cast, which leaves the node with no expression.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (_Expression == oldElement)
				SetExpression(newElement as LiteExpression);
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
		/// Accepts null, which clears the expression without setting any parent.
		/// </summary>
		protected void SetExpression(LiteExpression expression)
		{
			_Expression = expression;
			if (_Expression != null)
				_Expression.SetParent(this);
		}

		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;

			base.CloneDataFrom(source, options);
			if (source is LiteArgumentDirectionExpression)
			{
				LiteArgumentDirectionExpression argumentDirectionSource = (LiteArgumentDirectionExpression) source;
				// The direction is copied even when the source has no expression. In that case the
				// clone keeps its own expression, which is null for a fresh instance from Clone.
				_Direction = argumentDirectionSource._Direction;
				if (argumentDirectionSource._Expression != null)
					SetExpression(argumentDirectionSource._Expression.Clone(options) as LiteExpression);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteArgumentDirectionExpression result = new LiteArgumentDirectionExpression();
			result.CloneDataFrom(this, options);
			return result;
		}

		public override IElement Resolve (ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			return resolver.Resolve(this);
		}

		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			// Stored as its underlying int. ReadData casts it back, so existing enum values must
			// keep their numbers.
			writer.Write((int)_Direction);
			LiteElement.Write(writer, _Expression);
		}

		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			_Direction = (ArgumentDirection)reader.ReadInt32();
			// The direct cast throws if the stored element is not a LiteExpression. A null element
			// passes through and clears the expression.
			SetExpression((LiteExpression)LiteElement.Read(reader));
		}

		public ArgumentDirection Direction { get { return _Direction; } }

		public IExpression Expression { get { return _Expression; } }

		public override LanguageElementType ElementType { get { return LanguageElementType.ArgumentDirectionExpression; } }
		public override int ImageIndex { get { return 98; } }
	}
}
