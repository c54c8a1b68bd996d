/*
 * Represents an elaborated type reference: an expression paired with an ElaboratedKind, built with
 * an empty name and not counted as a type declaration. The expression is this element's child; it
 * is visited and enumerated after the inherited children, and a clone deep-copies it.
 * Serialization appends the expression and then the kind as one byte.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	class LiteElaboratedTypeElement : LiteTypeElement, IElaboratedTypeElement
	{
		private ElaboratedKind _ElaboratedKind;
		private LiteExpression _Expression;
		public LiteElaboratedTypeElement()
		{}
		/// <summary>
		/// The name is left empty because the element is identified by its expression and kind.
		/// </summary>
		public LiteElaboratedTypeElement(LiteExpression expression, ElaboratedKind kind)
			: base(string.Empty)
		{
			SetExpression(expression);
			_ElaboratedKind = kind;
		}
		/// <summary>
		/// Only the expression is handled here; a replacement that is not a LiteExpression clears
		/// it through the as cast. Any other child goes to the base class.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (_Expression == oldElement)
			{
				SetExpression(newElement as LiteExpression);
			}
			else
			{
				base.ReplaceChild(oldElement, newElement);
			}
		}
		#region LiteElement Overrides
		protected override void Accept(IElementVisitor visitor)
		{
			base.Accept(visitor);
			if (_Expression != null)
			{
				visitor.Visit(_Expression);
			}
		}
		private IEnumerable<IElement> GetBaseAllChildren()
		{
			return base.GetAllChildren();
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			foreach (IElement childElement in GetBaseAllChildren())
			{
				yield return childElement;
			}
			if (_Expression != null)
			{
				yield return _Expression;
			}
		}
		#endregion
		#region Methods
		/// <summary>
		/// Stores the expression and makes this element its parent; null clears it.
		/// </summary>
		protected void SetExpression(LiteExpression expression)
		{
			_Expression = expression;
			if(_Expression != null)
			{
				_Expression.SetParent(this);
			}
		}
		#endregion
		/// <summary>
		/// A null source changes nothing, and another element type copies only the base data. The
		/// expression is cloned rather than shared, and the kind is copied as is.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteElaboratedTypeElement))
				return;
			LiteElaboratedTypeElement src = (LiteElaboratedTypeElement)source;
			if (src._Expression != null)
			{
				SetExpression(src._Expression.Clone(options) as LiteExpression);
			}
			_ElaboratedKind = src._ElaboratedKind;
		}
		#region ITemplateElaboratedTypeElement Members
		#region IElaboratedTypeElement Members
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteElaboratedTypeElement result = new LiteElaboratedTypeElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			LiteElement.Write(writer, _Expression);
			// The kind is written as a single byte, so only values from 0 to 255 come back
			// unchanged when ReadData casts the byte back to ElaboratedKind.
			writer.Write((byte)_ElaboratedKind);
		}

		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			SetExpression((LiteExpression)LiteElement.Read(reader));
			_ElaboratedKind = (ElaboratedKind)reader.ReadByte();
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.ElaboratedTypeReference; }
		}
		public override int ImageIndex
		{
			get
			{
				return 94;
			}
		}
		public ElaboratedKind ElaboratedKind
		{
			get { return _ElaboratedKind; }
		}
		public IExpression Expression
		{
			get { return _Expression; }
		}
		#endregion
		#endregion
		/// <summary>
		/// Reports false even though the class derives from a type element, because it describes a
		/// reference rather than a declaration.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override bool IsTypeDeclaration { get { return false; } }
	}
}
