/*
 * Represents a constant metadata field by adding an optional value expression to the field
 * element. The expression is built only from a string value and then takes part in visiting, child
 * enumeration and cloning as a child. The element type and IsConst answers replace the field's
 * ones, while binary reading and writing go only through the base.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	internal class LiteMetaDataFieldConstElement : LiteMetaDataFieldElement, IConstElement {
		IExpression _Expression;

		#region Constructor

		public LiteMetaDataFieldConstElement() {
		}
		public LiteMetaDataFieldConstElement(string name, ITypeReferenceExpression type, object value)
			: base(name, type) {
			// Only a string value produces an expression; any other value, such as an int 5 or
			// null, leaves Expression null.
			ConverToConstValueIfNeeded(value);
		}
		private void ConverToConstValueIfNeeded(object value) {
			string sValue = value as string;
			if (sValue == null) return;
			SetExpression(new LiteMetaDataPrimitiveExpression(sValue));
		}

		private void SetExpression(IExpression exp){
			_Expression = exp;
			// An expression that is an IElementModifier gets this element as its parent, both at
			// construction and after cloning.
			IElementModifier elementModifier = _Expression as IElementModifier;
			if (elementModifier != null)
				elementModifier.SetParent(this);
		}

		#endregion
		#region Dump Support
		protected override void Accept(IElementVisitor visitor) {
			base.Accept(visitor);
			if (_Expression != null) { visitor.Visit(_Expression); }
		}
		private IEnumerable<IElement> GetBaseAllChildren() {
			return base.GetAllChildren();
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			// Base children (attributes, then the type) come first, and the expression comes last.
			foreach (IElement element in base.GetAllChildren())
				yield return element;
			if (_Expression != null) { yield return _Expression; }
		}
		#endregion
		#region Cloning & Mutation
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options){
			if (source == null) 
				return;
			base.CloneDataFrom(source, options);

			LiteMetaDataFieldConstElement owner = (LiteMetaDataFieldConstElement)source;
			if (owner == null) 
				return;
			IExpression expression = owner._Expression;
			// The source's expression is cloned with the same options rather than shared.
			if (expression != null)
				SetExpression(expression.Clone(options) as IExpression);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteMetaDataFieldConstElement result = new LiteMetaDataFieldConstElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		#endregion
		/// <summary>
		/// Only base data is read and written; the expression is not part of the stream.
		/// </summary>
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
		}

		public override IExpression Expression{
			get{
				return _Expression;
			}
		}

		#region Modifier
		#region Element Marker
		public override LanguageElementType ElementType { get { return LanguageElementType.Const; } }
		public override int ImageIndex {
			get {
				return 62; // ConstField
			}
		}
		#endregion

		/// <summary>
		/// Always true, whatever specifier flags the base holds.
		/// </summary>
		public override bool IsConst { get { return true; } }

		#endregion
	}
}
