/*
 * Represents a query filter holding one condition expression. The condition is stored only through
 * SetWhereClause, which makes this element its parent, whether it comes from the constructor,
 * cloning, child replacement or deserialization. Visiting, child enumeration and serialization
 * cover that single expression, and Resolve returns null.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser{
	[Serializable]
	class LiteWhereExpression : LiteQueryExpressionBase, IWhereExpression{
		#region Fields

		private LiteExpression _WhereClause;

		#endregion //Fields
		public LiteWhereExpression(){
		}
		public LiteWhereExpression(LiteExpression whereClause){
			SetWhereClause(whereClause);
		}
		
		/// <summary>
		/// Assigns the condition, including null, and re-parents it only when it is not null.
		/// </summary>
		protected void SetWhereClause(LiteExpression whereClause)
		{
			_WhereClause = whereClause;
			if (_WhereClause == null)
				return;
			_WhereClause.SetParent(this);
		}

		#region Cloning

		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source,options);
			// Only another where expression supplies a condition, and that condition is cloned,
			// not shared with the source.
			if (!(source is LiteWhereExpression))
				return;
			LiteWhereExpression theWhereExpression = (LiteWhereExpression) source;
			if (theWhereExpression._WhereClause != null)
				SetWhereClause(theWhereExpression._WhereClause.Clone(options) as LiteExpression);
		}

		#endregion //Cloning

		#region Core overrides

		protected override void Accept(IElementVisitor visitor) {
			if (_WhereClause != null)
				visitor.Visit(_WhereClause);
		}

		protected override IEnumerable<IElement> GetAllChildren()
		{ 
			if (_WhereClause != null) 
				yield return _WhereClause;
		}

		public override LiteElement Clone(ElementCloneOptions options) {
			LiteWhereExpression result = new LiteWhereExpression();
			result.CloneDataFrom(this,options);
			return result;
		}

		public override IElement Resolve(ISourceTreeResolver resolver) {
			return null;
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			// The match is by reference, so only the current condition instance is replaced. A new
			// element that is not a LiteExpression clears the condition.
			if (_WhereClause == oldElement)
				SetWhereClause(newElement as LiteExpression);
		}
		#endregion //Core overrides
		#region Serialization
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			// Reads base data first, then the condition element, the same order WriteData writes
			// them.
			SetWhereClause((LiteExpression)LiteExpression.Read(reader));
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			LiteElement.Write(writer,_WhereClause);
		}
		#endregion
		#region IWhereExpression Members

		public IExpression WhereClause {
			get { return _WhereClause; }
		}

		#endregion

		#region Inherited
		public override LanguageElementType ElementType {
			get { return LanguageElementType.WhereExpression; }
		}
		public override int ImageIndex {
			get { return 18;}
		}
		#endregion //Inherited
	}
}
