/*
 * Represents a type parameter constraint that names a type, held as a single type reference child
 * whose parent is kept pointed at this element. Every write to that reference goes through
 * SetTypeReference, which sets the parent link: from the constructor, cloning, ReplaceChild and
 * ReadData. Visiting and child enumeration yield the reference only when it is present.
 * Serialization writes it after the base data, so ReadData must read it back in that order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using EnvDTE;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	class LiteNamedTypeParameterConstraintElement : LiteTypeParameterConstraintElement, INamedTypeParameterConstraint
	{
		private LiteTypeReferenceExpression _TypeReference;
		public LiteNamedTypeParameterConstraintElement() : base()
		{
		}
		public LiteNamedTypeParameterConstraintElement(LiteTypeReferenceExpression typeReference)
			: this()
		{
			SetTypeReference(typeReference);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			if(_TypeReference != null)
				visitor.Visit(_TypeReference);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_TypeReference != null)
				 yield return _TypeReference;
			yield break;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null) 
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteNamedTypeParameterConstraintElement)) 
				return;
			LiteNamedTypeParameterConstraintElement casted = (LiteNamedTypeParameterConstraintElement)source;
			// Without a source reference nothing is set, so the clone keeps the null it was built
			// with.
			if (casted._TypeReference != null)
				 this.SetTypeReference(casted._TypeReference.Clone(options) as LiteTypeReferenceExpression);
		}
		protected void SetTypeReference(LiteTypeReferenceExpression expression)
		{
			this._TypeReference = expression;
			if (this._TypeReference != null)
				this._TypeReference.SetParent(this);
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			// Only the current reference can be replaced; a newElement that is not a type
			// reference clears the field to null.
			if(_TypeReference == oldElement)
				this.SetTypeReference(newElement as LiteTypeReferenceExpression);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteNamedTypeParameterConstraintElement result = new LiteNamedTypeParameterConstraintElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override void WriteData(System.IO.BinaryWriter writer)
		{			
			base.WriteData(writer);
			LiteElement.Write(writer, _TypeReference);
		}
		public override void ReadData(System.IO.BinaryReader reader)
		{
			base.ReadData(reader);
			// The direct cast means the stream must hold a type reference, or null, at this
			// position.
			SetTypeReference((LiteTypeReferenceExpression)LiteElement.Read(reader));
		}
		#region ILanguageElement
		public override LanguageElementType ElementType { get { return LanguageElementType.NamedTypeParameterConstraint; } }
		#endregion
		#region IHasImageIndex
		public override int ImageIndex { get { return 58; } }
		#endregion
		#region INamedTypeParameterConstraint
		public ITypeReferenceExpression TypeReference { get { return _TypeReference; } }
		#endregion
	}
}
