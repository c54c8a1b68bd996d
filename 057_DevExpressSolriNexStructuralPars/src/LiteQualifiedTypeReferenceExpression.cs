/*
 * Extends a simple named type reference with a qualifying expression stored in _BaseType. The
 * qualifier is owned as a child: SetBaseType and SetSource both set its parent link, and visiting
 * and child enumeration add it after the base class's own items. Source exposes it as any
 * expression. BaseType returns it only when it is also a type reference, and null otherwise.
 * Cloning and reading go through SetSource, so qualifiers that are not type references survive
 * both.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	class LiteQualifiedTypeReferenceExpression : LiteSimpleTypeReferenceExpression {
		LiteExpression _BaseType;

		public LiteQualifiedTypeReferenceExpression() {
		}

		public LiteQualifiedTypeReferenceExpression(string name, LiteTypeReferenceExpression baseType) 
			: base(name) {
			SetBaseType(baseType);
		}

		/// <summary>
		/// Takes only a type reference, while SetSource takes any expression. Both accept null and
		/// then skip the parent link.
		/// </summary>
		protected void SetBaseType(LiteTypeReferenceExpression baseType) {
			_BaseType = baseType;
			if (_BaseType != null)
				_BaseType.SetParent(this);
		}
		
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteQualifiedTypeReferenceExpression))
				return;
			LiteQualifiedTypeReferenceExpression original = (LiteQualifiedTypeReferenceExpression)source;
			// Uses SetSource, so a qualifier that is an expression but not a type reference still
			// carries over to the copy.
			if (original._BaseType != null)
				SetSource(original._BaseType.Clone(options) as LiteExpression);
		}

		protected override void Accept(IElementVisitor visitor) {
			base.Accept(visitor);
			if (_BaseType != null)
				visitor.Visit(_BaseType);
		}

		IEnumerable<IElement> GetBaseAllChildren() {
			return base.GetAllChildren();
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			foreach (IElement item in GetBaseAllChildren())
				yield return item;
			if (_BaseType != null)
				yield return _BaseType;
		}

		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			// A match on the qualifier replaces it and returns; any other element goes to the base
			// class, whose ReplaceChild does nothing.
			if(oldElement == _BaseType) {
				SetBaseType(newElement as LiteTypeReferenceExpression);
				return;
			}
			base.ReplaceChild(oldElement, newElement);
		}

		public void SetSource(LiteExpression source) {
			_BaseType = source;
			if(_BaseType != null)
				_BaseType.SetParent(this);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteQualifiedTypeReferenceExpression clone = new LiteQualifiedTypeReferenceExpression();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			LiteElement.Write(writer, _BaseType);
		}

		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			// SetSource accepts whatever expression WriteData wrote, without requiring it to be a
			// type reference.
			SetSource((LiteExpression)LiteElement.Read(reader));
		}

		public override LanguageElementType ElementType {
			get { return LanguageElementType.QualifiedTypeReferenceExpression; }
		}

		public override ITypeReferenceExpression BaseType {
			get { return _BaseType as ITypeReferenceExpression; }
		}
		
		public override IExpression Source {
			get { return _BaseType; }
		}
	}
}
