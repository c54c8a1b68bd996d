/*
 * Models a default-value expression whose only child is a type reference. SetTypeReference stores
 * that reference and makes this node its parent. The constructor, ReplaceChild, cloning and
 * ReadData all set the child through it. A null type reference is treated as no child by visiting,
 * enumeration, cloning and serialization. Resolve returns null when no resolver is given and
 * otherwise asks the resolver to resolve this node.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	class LiteDefaultValueExpression : LiteExpression, IDefaultValueExpression, IExpression, IElement {
		LiteTypeReferenceExpression _TypeReference;
		public LiteDefaultValueExpression() {
		}
		public LiteDefaultValueExpression(LiteTypeReferenceExpression typeReference) {
			SetTypeReference(typeReference);
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			// Only the exact reference held is replaced; a replacement that is not a
			// LiteTypeReferenceExpression becomes null through the as cast and clears the slot.
			if (_TypeReference == oldElement)
				SetTypeReference(newElement as LiteTypeReferenceExpression);
		}
		protected override void Accept(IElementVisitor visitor) {
			if (_TypeReference != null)
				visitor.Visit(_TypeReference);
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			if (_TypeReference != null)
				yield return _TypeReference;
		}	
		protected void SetTypeReference(LiteTypeReferenceExpression typeReference) {
			_TypeReference = typeReference;
			if (_TypeReference == null)
				return;
			_TypeReference.SetParent(this);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteDefaultValueExpression))
				return;
			LiteDefaultValueExpression typedSource = (LiteDefaultValueExpression)source;
			// The type reference is cloned with the same options, and the result is parented to
			// the new node through SetTypeReference.
			if (typedSource._TypeReference != null)
				SetTypeReference(typedSource._TypeReference.Clone(options) as LiteTypeReferenceExpression);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteDefaultValueExpression result = new LiteDefaultValueExpression();
			result.CloneDataFrom(this, options);
			return result;
		}	
		public override IElement Resolve(ISourceTreeResolver resolver){
			if(resolver == null)
				return null;
			return resolver.Resolve(this);
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			Write(writer, _TypeReference);
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			SetTypeReference(Read(reader) as LiteTypeReferenceExpression);
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.DefaultValueExpression; } }
		public override int ImageIndex { get { return 58; } }
		public ITypeReferenceExpression TypeReference { get { return _TypeReference; } }
	}
}
