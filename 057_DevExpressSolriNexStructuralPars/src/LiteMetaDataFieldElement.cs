/*
 * Models a field read from metadata as a member element with one type reference child. SetType
 * keeps that child's parent link, and the child takes part in visiting, child enumeration,
 * replacement, cloning and binary serialization. The modifier and location members return fixed
 * answers, and subclasses can override the virtual ones.
 */
using System;
using System.IO;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	internal class LiteMetaDataFieldElement : LiteMetaDataMemberElement, IFieldElement, IBaseVariable, IHasArrayNameModifier
	{
		ITypeReferenceExpression _Type;

		#region Constructor

		public LiteMetaDataFieldElement() {
		}
		public LiteMetaDataFieldElement(string name, ITypeReferenceExpression type)
			: base(name){
			SetType(type);
		}
		#endregion
		protected override void Accept(IElementVisitor visitor) {
			base.Accept(visitor);
			// IsObjectCreationInit is always false in this class, so a non-null type is always
			// visited.
			if (_Type != null && !IsObjectCreationInit)
				visitor.Visit(_Type);
		}
		private IEnumerable<IElement> GetBaseAllChildren() {
			return base.GetAllChildren();
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			foreach (IElement element in base.GetAllChildren())
				yield return element;
			if (_Type != null && !IsObjectCreationInit)
				yield return _Type;
		}
		protected void SetType(ITypeReferenceExpression type){
			_Type = type;
			// The constructor, the Type setter, cloning, replacement and ReadData all assign the
			// type through here, so the type's parent link is set on every path.
			IElementModifier elementModifier = _Type as IElementModifier;
			if (elementModifier != null)
				elementModifier.SetParent(this);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			// The base part is copied first; a source of another class stops after that, and the
			// type stays as it was.
			if (!(source is LiteMetaDataFieldElement))
				return;
			LiteMetaDataFieldElement owner = (LiteMetaDataFieldElement)source;
			if (owner._Type != null)
				SetType(owner._Type.Clone(options) as ITypeReferenceExpression);
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			// The match is by reference. A replacement that is not an ITypeReferenceExpression
			// leaves the type null, and any other child goes to the base, which handles
			// attributes.
			if (_Type == oldElement) {
				SetType(newElement as ITypeReferenceExpression);
				return;
			}
			base.ReplaceChild(oldElement, newElement);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteMetaDataFieldElement result = new LiteMetaDataFieldElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			// The type is written after the base data, and ReadData reads in the same order, so
			// the two methods must change together.
			Write(writer, (LiteMetaDataElement)_Type);
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			// Assigning through Type runs SetType, so the type that was read gets its parent.
			Type = (ITypeReferenceExpression) Read(reader);
		}
		public ITypeReferenceExpression Type {
			get {
				return _Type;
			}
			set {
				SetType(value);
			}
		}
		/// <summary>
		/// Modifiers are not stored: both setters do nothing, and both getters return the shared
		/// empty collection.
		/// </summary>
		public void SetModifiers(IElementCollection modifiers) {
			// no-op
		}
		public void AddModifier(LiteElement element) {
			// no-op
		}
		public IElementCollection Modifiers {
			get { return EmptyLiteElements.EmptyIElementCollection; }
		}
		ICollection IHasArrayNameModifier.Modifiers {
			get { return EmptyLiteElements.EmptyIElementCollection; }
		}
		/// <summary>
		/// Only the getter is overridden, so the inherited setter still sets the Const bit, but
		/// this getter always reports false.
		/// </summary>
		public override bool IsConst {
			get { return false; }
		}
		public virtual IExpression Expression {
			get { return null; }
		}

		#region Element Info
		public override LanguageElementType ElementType { get { return LanguageElementType.Variable; } }
		public override int ImageIndex {
			get {
				return 19; // Field
			}
		}
		#endregion
		#region Location Info
		public bool IsLocal { get { return false; } }
		public bool IsField { get { return true; } }
		public bool IsParameter { get { return false; } }
		public bool IsTypeDef { get { return false; } }
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual bool IsAspxTag { get { return false; } }
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual bool IsRunAtServer {
			get { return false; }
			set { /* no-op */ }
		}
		public bool IsObjectCreationInit { get { return false; } }
		public bool IsFixedSizeBuffer { get { return false; } }
		public virtual bool IsBitField { get { return false; } }
		public virtual IExpression BitFieldSize { get { return null; } }
		#endregion
		public override bool IsVolatile { get { return false; } }

		public virtual IElement NodeLink { get { return null; } set { /* no-op */ } }
		/// <summary>
		/// NodeLink is null here, so this is false unless a subclass overrides NodeLink.
		/// </summary>
		public bool HasNodeLink { get { return (NodeLink != null); } }
        }
    }
