/*
 * Models a constructor initializer as an optional expression, an InitializerTarget value and a
 * lazily created list of argument expressions, each child parented to this element when it is
 * assigned or added. Visiting, child enumeration, cloning, child replacement and binary
 * serialization all walk the same children: the expression first, then the arguments. ReadData
 * must consume fields in exactly the order WriteData emits them: base data, expression, target
 * byte, argument list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A call to a base or sibling constructor made from a constructor.
	/// </summary>
	[Serializable]
	internal class LiteConstructorInitializerElement : LiteSolidElement, IConstructorInitializerElement
	{
		public LiteConstructorInitializerElement()
		{
		}

		public LiteConstructorInitializerElement(LiteExpression expression, InitializerTarget target)
		{
			SetTarget(target);
			SetExpression(expression);
		}

		protected void SetTarget(InitializerTarget target)
		{
			_Target = target;
		}

		/// <summary>
		/// Parenting the new expression here is what lets ReplaceChild and visitors find it; a null
		/// expression simply clears the slot.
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
			// A source of another element type still contributes its base data, but target,
			// arguments and expression are left as they were.
			if (!(source is LiteConstructorInitializerElement))
				return;
			LiteConstructorInitializerElement clone = (LiteConstructorInitializerElement)source;
			SetTarget(clone._Target);
			if (clone._ArgumentsList != null)
			{
				_ArgumentsList = clone._ArgumentsList.DeepClone(options) as LiteExpressionCollection;
				SetParent(_ArgumentsList);
			}
			if (clone._Expression != null)
				SetExpression((LiteExpression)clone._Expression.Clone(options));
		}

		protected override void Accept(IElementVisitor visitor)
		{
			if (_Expression != null)
				visitor.Visit(_Expression);
			if (_ArgumentsList != null)
				LiteModelUtils.VisitNodeList(_ArgumentsList, visitor);
		}

		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_Expression != null)
				yield return _Expression;

			if (_ArgumentsList != null)
				foreach (IElement element in _ArgumentsList)
					yield return element;
		}

		public void AddArgument(LiteExpression argument)
		{
			if (argument == null)
				return;
			// Goes through ArgumentsList rather than the field, so the first added argument
			// creates the collection.
			LiteElementHelper.AddElement(this, ArgumentsList, argument);
		}

		public void RemoveArgument(LiteExpression argument)
		{
			LiteElementHelper.RemoveElement(_ArgumentsList, argument);
		}

		/// <summary>
		/// Only the expression or a member of the argument list can be replaced; any other
		/// oldElement is ignored, and there is no fallback to the base class.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (_Expression == oldElement)
			{
				// A newElement that is not a LiteExpression leaves the expression null.
				SetExpression(newElement as LiteExpression);
				return;
			}

			if (LiteElementHelper.Contains(_ArgumentsList, oldElement))
				LiteElementHelper.Replace(_ArgumentsList, oldElement, newElement);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteConstructorInitializerElement element = new LiteConstructorInitializerElement();
			element.CloneDataFrom(this, options);
			return element;
		}

		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			SetExpression((LiteExpression)Read(reader));
			// The target travels as a single byte, so its values must stay within 0 to 255 to
			// round-trip.
			_Target = (InitializerTarget)reader.ReadByte();
			ReadElements<LiteExpressionCollection>(ref _ArgumentsList, reader);
		}

		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			LiteElement.Write(writer, _Expression);
			writer.Write((byte)_Target);
			LiteElement.Write(writer, _ArgumentsList);
		}

		/// <summary>
		/// Lazily allocates the list for writers; the public Arguments getter instead returns a
		/// shared empty collection, so reading never allocates.
		/// </summary>
		private LiteExpressionCollection ArgumentsList
		{
			get
			{
				if (_ArgumentsList == null)
					_ArgumentsList = new LiteExpressionCollection();
				return _ArgumentsList;
			}
		}

		public override LanguageElementType ElementType
		{
			get
			{
				return LanguageElementType.ConstructorInitializer;
			}
		}

		public override int ImageIndex
		{
			get
			{
				return 58;
			}
		}

		public IExpression Expression
		{
			get
			{
				return _Expression;
			}
		}

		public IExpressionCollection Arguments
		{
			get
			{
				if (_ArgumentsList == null)
					return EmptyLiteElements.EmptyIExpressionCollection;
				return _ArgumentsList;
			}
		}

		public InitializerTarget Target
		{
			get
			{
				return _Target;
			}
		}

		private LiteExpression _Expression;
		private InitializerTarget _Target;
		private LiteExpressionCollection _ArgumentsList;
	}
}
