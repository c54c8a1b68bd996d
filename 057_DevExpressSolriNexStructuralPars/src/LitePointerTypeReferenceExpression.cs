/*
 * Models a type reference that wraps another type reference, its base type, together with a
 * reference kind and const, volatile and managed flags. IsPointerType and IsReferenceType are both
 * derived from the stored kind. The base type is owned as a child through SetBaseType, which
 * rejects null, and it is visited and enumerated after whatever the base class contributes. Clone,
 * CloneDataFrom, WriteData and ReadData copy or persist the base type plus the four scalar fields,
 * and the read order must stay identical to the write order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	class LitePointerTypeReferenceExpression : LiteTypeReferenceExpression {
		LiteTypeReferenceExpression _BaseType;
		TypeReferenceType _Type;
		bool _IsConst;
		bool _IsVolatile;
		bool _IsManaged;

		public LitePointerTypeReferenceExpression() {
		}

		public LitePointerTypeReferenceExpression(LiteTypeReferenceExpression baseType) {
			SetBaseType(baseType);
		}

		protected override void Accept(IElementVisitor visitor) {
			base.Accept(visitor);
			if (_BaseType != null)
				visitor.Visit(_BaseType);
		}

		/// <summary>
		/// Calls base.GetAllChildren from an ordinary method, which keeps the base access out of
		/// the iterator below.
		/// </summary>
		IEnumerable<IElement> GetBaseAllChildren() {
			return base.GetAllChildren();
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			foreach (IElement item in GetBaseAllChildren())
				yield return item;
			if (_BaseType != null)
				yield return _BaseType;
		}
		/// <summary>
		/// Null throws ArgumentNullException, so any caller passing null gets an exception instead
		/// of a cleared child; this includes ReplaceChild when its as-cast fails.
		/// </summary>
		protected void SetBaseType(LiteTypeReferenceExpression baseType) {
			if (baseType == null)
				throw new ArgumentNullException("baseType");
			_BaseType = baseType;
			_BaseType.SetParent(this);
		}
		
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LitePointerTypeReferenceExpression))
				return;
			LitePointerTypeReferenceExpression original = (LitePointerTypeReferenceExpression)source;
			if (original._BaseType != null)
				SetBaseType(original._BaseType.Clone(options) as LiteTypeReferenceExpression);
			// The four scalars are copied after the base type. When the source has no base type,
			// the fresh clone keeps its null one.
			ReferenceType = original.ReferenceType;
			IsConst = original.IsConst;
			IsVolatile = original.IsVolatile;
			IsManaged = original.IsManaged;
		}

		public override IElement Resolve(ISourceTreeResolver resolver) {
			if (resolver == null)
				return null;
			return resolver.Resolve(this);
		}
		
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if (_BaseType == oldElement)
				SetBaseType(newElement as LiteTypeReferenceExpression);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LitePointerTypeReferenceExpression clone = new LitePointerTypeReferenceExpression();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		
		
		/// <summary>
		/// Type arguments are ignored for this node.
		/// </summary>
		public override void AddTypeArgument(ITypeReferenceExpression argument) {
		}

		public override ITypeReferenceExpression BaseType {
			get { return _BaseType; }
		}

		public TypeReferenceType ReferenceType {
			get { return _Type; }
			set { _Type = value; }
		}

		public override TypeReferenceType TypeReferenceType {
			get { return ReferenceType; }
			set { ReferenceType = value; }
		}

		/// <summary>
		/// Example: a kind of Pointer gives IsPointerType true and IsReferenceType false, while
		/// Reference gives the opposite.
		/// </summary>
		public override bool IsPointerType {
			get { return _Type == TypeReferenceType.Pointer; }
		}

		public override bool IsConst {
			get { return _IsConst; }
			set { _IsConst = value; }
		}

		public override bool IsVolatile {
			get { return _IsVolatile; }
			set { _IsVolatile = value; }
		}

		public override bool IsReferenceType {
			get { return _Type == TypeReferenceType.Reference; }
		}

		public override bool IsManaged {
			get { return _IsManaged; }
			set { _IsManaged = value; }
		}
		
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			LiteElement.Write(writer, _BaseType);
			// The kind is stored as a single byte, so it round-trips only while its numeric value
			// fits in 0 to 255.
			writer.Write((byte)_Type);
			// The flags go out as const, managed, volatile, which is not the property order, and
			// ReadData must read them in this same order.
			writer.Write(_IsConst);
			writer.Write(_IsManaged);
			writer.Write(_IsVolatile);
		}

		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			SetBaseType((LiteTypeReferenceExpression)LiteElement.Read(reader));
			_Type = (TypeReferenceType)reader.ReadByte();
			_IsConst = reader.ReadBoolean();
			_IsManaged = reader.ReadBoolean();
			_IsVolatile = reader.ReadBoolean();
		}
	}
}
