/*
 * Models field declarations as nodes of a lightweight syntax tree: a plain field, a field with an
 * initializer expression, and a constant field, each class building on the one before it. The
 * classes own child nodes (a type reference, a modifier collection, an initializer) and make
 * themselves the parent of each one assigned, so visiting, child enumeration, cloning and child
 * replacement all work over the same children. Binary persistence is order-sensitive: ReadData
 * must consume exactly what WriteData produced, base data first, then type, modifiers and three
 * flags, then the initializer. Cloning creates an empty instance of the same class and fills it
 * through the CloneDataFrom chain.
 */
using DevExpress.SolriNex.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	internal class LiteFieldElement : LiteMemberElement, IFieldElement, IMemberElement, IHasAttributes, IHasType, IHasArrayNameModifier, IBaseVariable, IElement
	{
		/// <summary>
		/// Declared type of the field; when IsObjectCreationInit is set it is still stored and
		/// persisted but is skipped by visiting and child enumeration.
		/// </summary>
		LiteTypeReferenceExpression _Type;
		/// <summary>
		/// Stays null until the Modifiers getter or a modifier setter creates it, so code reading
		/// the field directly must check for null.
		/// </summary>
		IElementCollection _Modifiers;
		bool _IsTypeDef = false;
		bool _IsObjectCreationInit = false;
		bool _IsFixedSizeBuffer = false;
		public LiteFieldElement() : base()
		{
		}
		public LiteFieldElement(string name, LiteTypeReferenceExpression type) : base(name)
		{
			SetType(type);
		}
		/// <summary>
		/// Visits base children first, then the type, then the modifiers, in the same order
		/// GetAllChildren yields them.
		/// </summary>
		protected override void Accept(IElementVisitor visitor)
		{
			base.Accept(visitor);
			if (_Type != null && !IsObjectCreationInit)
				visitor.Visit(_Type);
			if (_Modifiers != null)
				LiteModelUtils.VisitNodeList(_Modifiers, visitor);
		}
		/// <summary>
		/// Exposes the base enumeration to the iterator below through an ordinary method call.
		/// </summary>
		IEnumerable<IElement> GetBaseAllChildren()
		{
			return base.GetAllChildren();
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			foreach (IElement item in GetBaseAllChildren())
				yield return item;
			if (_Type != null && !IsObjectCreationInit)
				yield return _Type;
			if (_Modifiers != null)
				foreach (IElement modifier in _Modifiers)
					yield return modifier;
		}
		protected void SetType(LiteTypeReferenceExpression type)
		{
			_Type = type;
			if (_Type != null)
				_Type.SetParent(this);
		}
		/// <summary>
		/// A null source leaves this element unchanged; a source that is not a field element still
		/// has its base data copied, but nothing else.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteFieldElement))
				return;
			LiteFieldElement sourceElement = (LiteFieldElement)source;
			// Type and modifiers are cloned rather than shared, so the copy gets its own child
			// nodes parented to it; an empty source modifier list is not copied, leaving
			// _Modifiers null.
			if (sourceElement._Type != null)
				SetType(sourceElement._Type.Clone(options) as LiteTypeReferenceExpression);
			if ((sourceElement._Modifiers != null) && (sourceElement._Modifiers.Count > 0))
				SetModifiers(sourceElement._Modifiers.DeepClone());
			_IsTypeDef = sourceElement._IsTypeDef;
			_IsObjectCreationInit = sourceElement._IsObjectCreationInit;
			_IsFixedSizeBuffer = sourceElement._IsFixedSizeBuffer;
		}
		/// <summary>
		/// If the replacement for the type is not a type reference, the as cast yields null and the
		/// field is left without a type.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (_Type == oldElement)
				SetType(newElement as LiteTypeReferenceExpression);
			else if (LiteElementHelper.Contains((NodeList)_Modifiers, oldElement))
				LiteElementHelper.Replace((NodeList)_Modifiers, oldElement, newElement);
			else
				base.ReplaceChild(oldElement, newElement);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteFieldElement result = new LiteFieldElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// Reads in the same order WriteData writes; the cast means a stored element that is not a
		/// type reference throws InvalidCastException.
		/// </summary>
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			SetType((LiteTypeReferenceExpression)LiteElement.Read(reader));
			ReadElements(ref _Modifiers, reader);
			_IsTypeDef = reader.ReadBoolean();
			_IsObjectCreationInit = reader.ReadBoolean();
			_IsFixedSizeBuffer = reader.ReadBoolean();
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			LiteElement.Write(writer, _Type);
			LiteElement.Write(writer, _Modifiers);
			writer.Write(_IsTypeDef);
			writer.Write(_IsObjectCreationInit);
			writer.Write(_IsFixedSizeBuffer);
		}
		public ITypeReferenceExpression Type
		{
			get { return _Type; }
		}
		/// <summary>
		/// Appends to any existing modifiers rather than replacing them; the NodeList cast requires
		/// a collection of that kind.
		/// </summary>
		public void SetModifiers(IElementCollection modifiers)
		{
			if (modifiers == null)
				return;
			LiteElementHelper.AddElements(this, Modifiers, (NodeList)modifiers);
		}
		public void AddModifier(LiteElement element)
		{
			if (element == null)
				return;
			LiteElementHelper.AddElement(this, Modifiers, element);
		}
		/// <summary>
		/// Reading this property creates an empty collection if none exists yet, which WriteData
		/// then writes out.
		/// </summary>
		public IElementCollection Modifiers
		{
			get
			{
				if (_Modifiers == null)
					_Modifiers = new LiteElementCollection();
				return _Modifiers;
			}
		}
		/// <summary>
		/// Unlike the public property, returns the raw field, so it may be null.
		/// </summary>
		ICollection IHasArrayNameModifier.Modifiers
		{
			get { return _Modifiers; }
		}
		public override bool IsConst
		{
			get { return false; }
		}
		public virtual IExpression Expression
		{
			get { return null; }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Variable; }
		}
		public override int ImageIndex
		{
			get { return 19; }
		}
		public bool IsLocal
		{
			get { return false; }
		}
		public bool IsField
		{
			get { return true; }
		}
		public bool IsParameter
		{
			get { return false; }
		}
		public bool IsTypeDef
		{
			get { return _IsTypeDef; }
			set { _IsTypeDef = value; }
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual bool IsAspxTag
		{
			get { return false; }
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual bool IsRunAtServer
		{
			get { return false; }
			set { }
		}
		public bool IsObjectCreationInit
		{
			get { return _IsObjectCreationInit; }
			set { _IsObjectCreationInit = value; }
		}
		public bool IsFixedSizeBuffer
		{
			get { return _IsFixedSizeBuffer; }
			set { _IsFixedSizeBuffer = value; }
		}
		public virtual bool IsBitField
		{
			get { return false; }
		}
		public virtual IExpression BitFieldSize
		{
			get { return null; }
		}
		public override bool IsVolatile
		{
			get { return false; }
		}
		/// <summary>
		/// Has no link here and discards assignments, so HasNodeLink stays false unless a subclass
		/// overrides this.
		/// </summary>
		public virtual IElement NodeLink
		{
			get { return null; }
			set { }
		}
		public bool HasNodeLink
		{
			get { return NodeLink != null; }
		}
	}
	[Serializable]
	internal class LiteInitializedFieldElement : LiteFieldElement
	{
		/// <summary>
		/// Initializer expression, null when the field has none; parented to this element by
		/// SetExpression.
		/// </summary>
		LiteExpression _Expression;
		public LiteInitializedFieldElement() : base()
		{
		}
		public LiteInitializedFieldElement(string name, LiteTypeReferenceExpression type, LiteExpression expression) : base(name, type)
		{
			SetExpression(expression);
		}
		protected void SetExpression(LiteExpression expression)
		{
			_Expression = expression;
			if (_Expression == null)
				return;
			_Expression.SetParent(this);
		}
		/// <summary>
		/// Adds only the cloned initializer on top of what the base copy already handled.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteInitializedFieldElement))
				return;
			LiteInitializedFieldElement sourceElement = (LiteInitializedFieldElement)source;
			if (sourceElement._Expression != null) 
				SetExpression(sourceElement._Expression.Clone(options) as LiteExpression);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			base.Accept(visitor);
			if (_Expression != null)
				visitor.Visit(_Expression);
		}
		IEnumerable<IElement> GetBaseAllChildren()
		{
			return base.GetAllChildren();
		}
		/// <summary>
		/// Yields the initializer last, after the base children (type and modifiers), matching the
		/// order Accept visits them.
		/// </summary>
		protected override IEnumerable<IElement> GetAllChildren()
		{
			foreach (IElement item in GetBaseAllChildren())
				yield return item;
			if (_Expression != null)
				yield return _Expression;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteInitializedFieldElement result = new LiteInitializedFieldElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// If the replacement for the initializer is not an expression, the as cast yields null and
		/// the initializer is removed.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (_Expression == oldElement)
				SetExpression(newElement as LiteExpression);
			else
				base.ReplaceChild(oldElement, newElement);
		}
		/// <summary>
		/// The initializer comes after all base data, including the three flags, mirroring
		/// WriteData.
		/// </summary>
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			SetExpression((LiteExpression)LiteElement.Read(reader));
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			LiteElement.Write(writer, _Expression);
		}
		public override IExpression Expression
		{
			get { return _Expression; }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.InitializedVariable; }
		}
	}
	[Serializable]
	internal class LiteConstFieldElement : LiteInitializedFieldElement, IConstElement, IFieldElement, IMemberElement, IHasAttributes, IHasType, IBaseVariable, IElement, IHasArrayNameModifier
	{
		public LiteConstFieldElement() : base()
		{
		}
		public LiteConstFieldElement(string name, LiteTypeReferenceExpression type, LiteExpression expression) : base(name, type, expression)
		{
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteConstFieldElement result = new LiteConstFieldElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// Adds nothing to the stream, so a constant field has the same binary layout as an
		/// initialized field.
		/// </summary>
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
		}
		/// <summary>
		/// Only this class reports true; the plain and initialized field classes return false.
		/// </summary>
		public override bool IsConst
		{
			get { return true; }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Const; }
		}
	}
}
