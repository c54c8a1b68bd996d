/*
 * Represents one ordering key of a query: an expression plus a direction value. Every path that
 * stores the key (constructors, cloning, child replacement, deserialization) goes through
 * SetOrdering so the key's parent points back here. Visiting, child enumeration and serialization
 * treat the key as the only child, and Resolve returns null.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser{
	[Serializable]
	class LiteOrderingExpression : LiteQueryExpressionBase, IOrderingExpression{
		#region Fields

		private OrderingType _Order;
		private LiteExpression _Ordering;

		#endregion //Fields
		public LiteOrderingExpression(){}

		public LiteOrderingExpression(LiteExpression ordering) : this(OrderingType.Default, ordering){}

		public LiteOrderingExpression(OrderingType order, LiteExpression ordering){
			_Order = order;
			SetOrdering(ordering);
		}

		/// <summary>
		/// A null key is stored as is; otherwise this element becomes its parent.
		/// </summary>
		protected void SetOrdering(LiteExpression ordering) {
			_Ordering = ordering;
			if (_Ordering == null)
				return;
			_Ordering.SetParent(this);
		}

		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source,options);
			// Base data is copied from any source, but the direction and key come only from
			// another ordering expression. The key is cloned with the same options, so the copy
			// never shares it with the source.
			if (!(source is LiteOrderingExpression))
				return;
			LiteOrderingExpression theOrdering = (LiteOrderingExpression) source;
			_Order = theOrdering._Order;
			if (theOrdering._Ordering != null)
				SetOrdering(theOrdering._Ordering.Clone(options) as LiteExpression);
		}

		protected override void Accept(IElementVisitor visitor) {
			if (_Ordering != null)
				visitor.Visit(_Ordering);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{ 
			if (_Ordering != null) 
			yield return _Ordering;
			
		}

		public override LiteElement Clone(ElementCloneOptions options) {
			LiteOrderingExpression result = new LiteOrderingExpression();
			result.CloneDataFrom(this,options);
			return result;
		}

		public override IElement Resolve(ISourceTreeResolver resolver) {
			return null;
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if (_Ordering == oldElement)
				SetOrdering(newElement as LiteExpression);
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			// Reads in the order WriteData writes: base data, one byte for the direction, then the
			// key element.
			_Order =  (OrderingType) reader.ReadByte();
			SetOrdering((LiteExpression)LiteExpression.Read(reader));
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			// The direction is written as a single byte, so only OrderingType values from 0 to 255
			// round-trip.
			writer.Write((byte) _Order);
			LiteElement.Write(writer, _Ordering);
		}

		#region IOrderingExpression Members
		public IExpression Ordering {
			get { return _Ordering; }
		}

		public OrderingType Order {
			get { return _Order; }
		}
		#endregion //IOrderingExpression Members
		#region Inherited
		public override LanguageElementType ElementType {
			get { return LanguageElementType.OrderingExpression; }
		}
		public override int ImageIndex {
			get { return 18;}
		}
		#endregion //Inherited
	}
}
