/*
 * Represents a cast as a node that owns a type reference and the expression being cast. Both
 * children are attached through SetTypeReference and SetTarget, which make this node their parent,
 * and the constructor, ReplaceChild, cloning and reading all use those setters. Visiting and child
 * enumeration report the type reference first, while serialization writes the target first.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	class LiteTypeCastExpression : LiteExpression, ITypeCastExpression
	{
		private LiteTypeReferenceExpression _TypeReference;
		private LiteExpression _Target;
		public LiteTypeCastExpression()
			: base() { }
		public LiteTypeCastExpression(LiteTypeReferenceExpression typeReference, LiteExpression target)
			: base()
		{
			SetTypeReference(typeReference);
			SetTarget(target);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			if (_TypeReference != null)
				visitor.Visit(_TypeReference);
			if (_Target != null)
				visitor.Visit(_Target);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_TypeReference != null)
				yield return _TypeReference;
			if (_Target != null)
				yield return _Target;
		}
		/// <summary>
		/// Null clears the child without error, and Accept and GetAllChildren then skip that child.
		/// </summary>
		protected void SetTypeReference(LiteTypeReferenceExpression typeReference)
		{
			_TypeReference = typeReference;
			if (_TypeReference == null)
				return;
			_TypeReference.SetParent(this);
		}
		protected void SetTarget(LiteExpression target)
		{
			_Target = target;
			if (_Target == null)
				return;
			_Target.SetParent(this);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteTypeCastExpression))
				return;
			LiteTypeCastExpression sourceExpression = (LiteTypeCastExpression)source;
			// Children are deep-cloned and reparented to the copy; a null child in the source
			// leaves the copy's child unset.
			if (sourceExpression._TypeReference != null)
				SetTypeReference(sourceExpression._TypeReference.Clone(options) as LiteTypeReferenceExpression);
			if (sourceExpression._Target != null)
				SetTarget(sourceExpression._Target.Clone(options) as LiteExpression);
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			// Matches by reference; a newElement of the wrong type becomes null through the cast
			// and clears that child.
			if (_TypeReference == oldElement)
				SetTypeReference(newElement as LiteTypeReferenceExpression);
			else if (_Target == oldElement)
				SetTarget(newElement as LiteExpression);
		}
		[ EditorBrowsable(EditorBrowsableState.Never) ]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteTypeCastExpression result = new LiteTypeCastExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			return resolver.Resolve(this);
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			// The target is written before the type reference, the reverse of visiting order;
			// ReadData must read in this same order or the two children would be read into the
			// wrong slots.
			LiteElement.Write(writer, _Target);
			LiteElement.Write(writer, _TypeReference);
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			SetTarget((LiteExpression)LiteElement.Read(reader));
			SetTypeReference((LiteTypeReferenceExpression)LiteElement.Read(reader));
		}
		#region Implementation of ILanguageElement
		public override LanguageElementType ElementType { get { return LanguageElementType.TypeCastExpression; } }
		public override int ImageIndex { get { return 89; } }
		#endregion
		#region Interface Implementations
		public ITypeReferenceExpression TypeReference { get { return _TypeReference; } }
		public IExpression Target { get { return _Target; } }
		#endregion
	}
}
