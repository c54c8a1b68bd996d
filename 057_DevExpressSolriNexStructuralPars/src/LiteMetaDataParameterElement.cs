/*
 * Holds the metadata classes for the parts of a method or type signature: parameters and optional
 * parameters, applied attributes, type parameters, indexed properties and generic type references.
 * Each keeps its children in fields, parents them as they are set, and uses the same child order
 * in Accept, GetAllChildren, ReplaceChild, WriteData and ReadData. Names live in each class's own
 * _Name field, which the static LiteMetaDataElement.Read fills through the Name override before
 * ReadData runs. Cloning creates the same concrete class, so the metadata kind survives a copy.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A parameter of a method, property or delegate read from compiled metadata: its name,
	/// type, direction and attributes.
	/// </summary>
	[Serializable]
	internal class LiteMetaDataParameterElement : LiteMetaDataElement, IParameterElement, IHasAttributes
	{
		/// <summary>
		/// Set by the constructors, by cloning and by the Name setter; the stream name assigned by
		/// LiteMetaDataElement.Read lands here too.
		/// </summary>
		string _Name;
		ITypeReferenceExpression _Type;
		ArgumentDirection _Direction;
		LiteAttributeElementCollection _AttributeList;

		public LiteMetaDataParameterElement()
		{
		}
		/// <summary>
		/// The name and type are set directly; the direction starts as the enum default and there
		/// are no attributes.
		/// </summary>
		public LiteMetaDataParameterElement(string name, LiteMetaDataTypeReferenceExpression type)
		{
			_Name = name;
			SetType(type);
		}
		/// <summary>
		/// The type is parented only when it implements IElementModifier; otherwise it is stored as
		/// it is. Every path that sets the type comes through here, including the explicit
		/// IParameterModifier.SetType.
		/// </summary>
		protected void SetType(ITypeReferenceExpression type)
		{
			_Type = type;
			IElementModifier modifier = _Type as IElementModifier;
			if (modifier != null)
				modifier.SetParent(this);
		}
		/// <summary>
		/// A null list is ignored; otherwise its elements are added to this parameter's own list,
		/// which is created on first use.
		/// </summary>
		public void AddAttributes(LiteAttributeElementCollection attributes)
		{
			if (attributes == null)
				return;
			if (_AttributeList == null)
				_AttributeList = new LiteAttributeElementCollection();
			LiteElementHelper.AddElements(this, _AttributeList, attributes);
		}
		/// <summary>
		/// Attributes are visited before the type, the same order GetAllChildren uses.
		/// </summary>
		protected override void Accept(IElementVisitor visitor)
		{
			if (_AttributeList != null)
				LiteModelUtils.VisitNodeList(_AttributeList, visitor);
			if (_Type != null)
				visitor.Visit(_Type);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_AttributeList != null)
				foreach (IElement attribute in _AttributeList)
					yield return attribute;
			if (_Type != null)
				yield return _Type;
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			// The type is checked first. The null check keeps a null old element from matching a
			// parameter that has no type. A replacement that is not a type reference leaves the
			// parameter untyped.
			if (oldElement != null && oldElement == _Type)
			{
				SetType(newElement as ITypeReferenceExpression);
				return;
			}
			if (LiteElementHelper.Contains(_AttributeList, oldElement))
				LiteElementHelper.Replace(_AttributeList, oldElement, newElement);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteMetaDataParameterElement parameter = source as LiteMetaDataParameterElement;
			if (parameter == null)
				return;
			// Name and direction are copied as values, while the type and the attributes are
			// cloned and reparented to the copy.
			_Name = parameter._Name;
			_Direction = parameter._Direction;
			if (parameter._Type != null)
				SetType(parameter._Type.Clone(options) as ITypeReferenceExpression);
			if (parameter._AttributeList != null)
			{
				_AttributeList = parameter._AttributeList.DeepClone(options) as LiteAttributeElementCollection;
				SetParent(_AttributeList);
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteMetaDataParameterElement clone = new LiteMetaDataParameterElement();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		/// <summary>
		/// Type, direction byte, then attributes; ReadData reads them in the same order.
		/// </summary>
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			// Only a metadata element is written as the type; any other type becomes null, is
			// written as the None kind, and reads back as no type. The direction is one byte, so
			// its enum values must fit in a byte.
			Write(writer, _Type as LiteMetaDataElement);
			writer.Write((byte)_Direction);
			Write(writer, _AttributeList);
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			// The order must match WriteData: type, direction byte, attribute list.
			SetType(Read(reader) as ITypeReferenceExpression);
			_Direction = (ArgumentDirection)reader.ReadByte();
			ReadElements<LiteAttributeElementCollection>(ref _AttributeList, reader);
		}

		#region IParameterElement
		/// <summary>
		/// Each Is overload is false when there is no type and otherwise defers to the type
		/// reference.
		/// </summary>
		public bool Is(string fullTypeName)
		{
			return _Type != null && _Type.Is(fullTypeName);
		}
		public bool Is(ITypeElement type)
		{
			return _Type != null && _Type.Is(type);
		}
		public bool Is(Type type)
		{
			return _Type != null && _Type.Is(type);
		}
		public bool Is(ISourceTreeResolver resolver, string fullTypeName)
		{
			return _Type != null && _Type.Is(resolver, fullTypeName);
		}
		void IParameterModifier.SetType(ITypeReferenceExpression type)
		{
			SetType(type);
		}
		public override string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}
		public ITypeReferenceExpression Type
		{
			get { return _Type; }
		}
		public ArgumentDirection Direction
		{
			get { return _Direction; }
			set { _Direction = value; }
		}
		public virtual bool IsOptional
		{
			get { return false; }
		}
		/// <summary>
		/// Derived from the direction, so setting Direction to ParamArray is what makes this true.
		/// </summary>
		public bool IsParamArray
		{
			get { return _Direction == ArgumentDirection.ParamArray; }
		}
		public bool IsImplicit
		{
			get { return false; }
		}
		public bool IsReturnedValue
		{
			get { return false; }
		}
		/// <summary>
		/// With no attributes, the shared empty collection is returned.
		/// </summary>
		public IAttributeElementCollection Attributes
		{
			get
			{
				if (_AttributeList == null)
					return EmptyLiteElements.EmptyIAttributeElementCollection;
				return _AttributeList;
			}
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Parameter; }
		}
		public override int ImageIndex
		{
			get { return 66; }
		}
		#endregion
	}

	/// <summary>
	/// An optional parameter; metadata gives no default value for it.
	/// </summary>
	[Serializable]
	internal class LiteMetaDataOptionalParameterElement : LiteMetaDataParameterElement
	{
		public LiteMetaDataOptionalParameterElement()
		{
		}
		public LiteMetaDataOptionalParameterElement(string name, LiteMetaDataTypeReferenceExpression type)
			: base(name, type)
		{
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			// Cloning into this class keeps the element optional and keeps its metadata kind when
			// written.
			LiteMetaDataOptionalParameterElement clone = new LiteMetaDataOptionalParameterElement();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		/// <summary>
		/// The only difference from the base class, which handles direction, type and attributes.
		/// </summary>
		public override bool IsOptional
		{
			get { return true; }
		}
	}

	/// <summary>
	/// A custom attribute applied in metadata: its short type name and the namespace of its
	/// type as the qualifier.
	/// </summary>
	[Serializable]
	internal class LiteMetaDataAttributeElement : LiteMetaDataElement, IAttributeElement, IWithSource
	{
		string _Name;
		LiteMetaDataTypeReferenceExpression _Qualifier;

		public LiteMetaDataAttributeElement()
		{
		}
		public LiteMetaDataAttributeElement(string name, LiteMetaDataTypeReferenceExpression qualifier)
		{
			_Name = name;
			SetQualifier(qualifier);
		}
		/// <summary>
		/// Every path that sets the qualifier goes through here, so it is parented to the
		/// attribute: the constructor, cloning, replacement and reading.
		/// </summary>
		void SetQualifier(LiteMetaDataTypeReferenceExpression qualifier)
		{
			_Qualifier = qualifier;
			if (_Qualifier != null)
				_Qualifier.SetParent(this);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			if (_Qualifier != null)
				visitor.Visit(_Qualifier);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_Qualifier != null)
				yield return _Qualifier;
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			// Matches only the qualifier, by reference; a replacement that is not a metadata type
			// reference clears it.
			if (oldElement != null && oldElement == _Qualifier)
				SetQualifier(newElement as LiteMetaDataTypeReferenceExpression);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteMetaDataAttributeElement attribute = source as LiteMetaDataAttributeElement;
			if (attribute == null)
				return;
			// The name is copied as a string; the qualifier is cloned and reparented.
			_Name = attribute._Name;
			if (attribute._Qualifier != null)
				SetQualifier(attribute._Qualifier.Clone(options) as LiteMetaDataTypeReferenceExpression);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteMetaDataAttributeElement clone = new LiteMetaDataAttributeElement();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			// The qualifier is the only value after the base data; ReadData reads it back the same
			// way.
			Write(writer, _Qualifier);
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			SetQualifier(Read(reader) as LiteMetaDataTypeReferenceExpression);
		}
		public override string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}
		/// <summary>
		/// Metadata keeps no attribute arguments or targets.
		/// </summary>
		public bool HasTargetNode
		{
			get { return false; }
		}
		public IExpressionCollection Arguments
		{
			get { return EmptyLiteElements.EmptyIExpressionCollection; }
		}
		public IExpression Qualifier
		{
			get { return _Qualifier; }
		}
		/// <summary>
		/// The qualifier doubles as the source expression.
		/// </summary>
		IExpression IWithSource.Source
		{
			get { return Qualifier; }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Attribute; }
		}
		public override int ImageIndex
		{
			get { return 71; }
		}
	}

	/// <summary>
	/// A generic parameter of a metadata type or method. Activation gives a copy the type
	/// argument that stands for it.
	/// </summary>
	[Serializable]
	internal class LiteMetaDataTypeParameterElement : LiteMetaDataElement, ITypeParameter, ITypeParameterModifier
	{
		string _Name;
		/// <summary>
		/// Set only through ITypeParameterModifier.SetActivatedType and by cloning. It is not a
		/// child, is not visited and is not written, so a parameter read from a stream comes back
		/// unactivated.
		/// </summary>
		ITypeReferenceExpression _ActivatedType;

		public LiteMetaDataTypeParameterElement()
		{
		}
		public LiteMetaDataTypeParameterElement(string name)
		{
			_Name = name;
		}
		/// <summary>
		/// A type parameter has no children, so visiting, enumeration and replacement do nothing.
		/// </summary>
		protected override void Accept(IElementVisitor visitor)
		{
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			yield break;
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteMetaDataTypeParameterElement parameter = source as LiteMetaDataTypeParameterElement;
			if (parameter == null)
				return;
			_Name = parameter._Name;
			// The activated type is shared by reference, not cloned, so the source and the copy
			// point at the same type reference.
			_ActivatedType = parameter._ActivatedType;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteMetaDataTypeParameterElement clone = new LiteMetaDataTypeParameterElement();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		void ITypeParameterModifier.SetActivatedType(ITypeReferenceExpression type)
		{
			_ActivatedType = type;
		}
		public override string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}
		public bool IsActivated
		{
			get { return _ActivatedType != null; }
		}
		public ITypeReferenceExpression ActivatedType
		{
			get { return _ActivatedType; }
		}
		/// <summary>
		/// Constraints are not kept; the shared empty collection is always returned.
		/// </summary>
		public ITypeParameterConstraintCollection Constraints
		{
			get { return EmptyLiteElements.EmptyITypeParameterConstraintCollection; }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.TypeParameter; }
		}
		public override int ImageIndex
		{
			get { return 129; }
		}
	}

	/// <summary>
	/// An indexed property; its parameters are those of its accessor less the value parameter.
	/// </summary>
	[Serializable]
	internal class LiteMetaDataIndexerPropertyElement : LiteMetaDataPropertyElement
	{
		/// <summary>
		/// This class's own list, exposed through the Parameters override.
		/// </summary>
		LiteParameterElementCollection _ParametersList;

		public LiteMetaDataIndexerPropertyElement()
		{
		}
		public LiteMetaDataIndexerPropertyElement(string name, ITypeReferenceExpression type)
			: base(name, type)
		{
		}
		/// <summary>
		/// Base property children come first, then the parameters, in both Accept and
		/// GetAllChildren.
		/// </summary>
		protected override void Accept(IElementVisitor visitor)
		{
			base.Accept(visitor);
			if (_ParametersList != null)
				LiteModelUtils.VisitNodeList(_ParametersList, visitor);
		}
		/// <summary>
		/// Wraps the base enumeration in an ordinary method so that the iterator below makes no
		/// base call itself.
		/// </summary>
		IEnumerable<IElement> GetPropertyAllChildren()
		{
			return base.GetAllChildren();
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			foreach (IElement child in GetPropertyAllChildren())
				yield return child;
			if (_ParametersList != null)
				foreach (IElement parameter in _ParametersList)
					yield return parameter;
		}
		/// <summary>
		/// The parameters are searched first; anything else goes to the property base class.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (LiteElementHelper.Contains(_ParametersList, oldElement))
				LiteElementHelper.Replace(_ParametersList, oldElement, newElement);
			else
				base.ReplaceChild(oldElement, newElement);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteMetaDataIndexerPropertyElement indexer = source as LiteMetaDataIndexerPropertyElement;
			// The cloned list goes through the Parameters setter, so it is parented to the copy.
			if (indexer != null && indexer._ParametersList != null)
				Parameters = indexer._ParametersList.DeepClone(options) as LiteParameterElementCollection;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteMetaDataIndexerPropertyElement clone = new LiteMetaDataIndexerPropertyElement();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			// The parameter list follows all property data, and ReadData reads it at the same
			// point.
			Write(writer, _ParametersList);
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			ReadElements<LiteParameterElementCollection>(ref _ParametersList, reader);
		}
		/// <summary>
		/// Always true here, even when the parameter list is empty or null.
		/// </summary>
		public override bool IsIndexed
		{
			get { return true; }
		}
		public override IParameterElementCollection Parameters
		{
			get
			{
				if (_ParametersList == null)
					return EmptyLiteElements.EmptyIParameterElementCollection;
				return _ParametersList;
			}
			set
			{
				// Anything that is not a LiteParameterElementCollection is stored as null.
				_ParametersList = value as LiteParameterElementCollection;
				SetParent(_ParametersList);
			}
		}
	}

	/// <summary>
	/// A generic type named by its full name, with its type arguments, e.g. List`1 of Int32.
	/// </summary>
	[Serializable]
	internal class LiteMetaDataSimpleGenericTypeReferenceExpression : LiteMetaDataSimpleTypeReferenceExpression
	{
		/// <summary>
		/// Null until the first accepted argument; for List`1 of Int32 it holds one entry, the
		/// Int32 reference.
		/// </summary>
		LiteTypeReferenceExpressionCollection _TypeArgumentsList;

		public LiteMetaDataSimpleGenericTypeReferenceExpression()
		{
		}
		public LiteMetaDataSimpleGenericTypeReferenceExpression(string name)
			: base(name)
		{
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteMetaDataSimpleGenericTypeReferenceExpression generic = source as LiteMetaDataSimpleGenericTypeReferenceExpression;
			if (generic == null || generic._TypeArgumentsList == null)
				return;
			_TypeArgumentsList = generic._TypeArgumentsList.DeepClone(options) as LiteTypeReferenceExpressionCollection;
			SetParent(_TypeArgumentsList);
		}
		/// <summary>
		/// Only the argument list is searched; this override replaces no element found elsewhere.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (LiteElementHelper.Contains(_TypeArgumentsList, oldElement))
				LiteElementHelper.Replace(_TypeArgumentsList, oldElement, newElement);
		}
		public override void AddTypeArgument(ITypeReferenceExpression argument)
		{
			// Only metadata type references are accepted; null or other references are dropped and
			// create no list.
			LiteMetaDataTypeReferenceExpression metaDataArgument = argument as LiteMetaDataTypeReferenceExpression;
			if (metaDataArgument == null)
				return;
			if (_TypeArgumentsList == null)
				_TypeArgumentsList = new LiteTypeReferenceExpressionCollection();
			LiteElementHelper.AddElement(this, _TypeArgumentsList, metaDataArgument);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteMetaDataSimpleGenericTypeReferenceExpression clone = new LiteMetaDataSimpleGenericTypeReferenceExpression();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			// The arguments follow the base reference data, and ReadData reads them back in that
			// position.
			Write(writer, _TypeArgumentsList);
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			ReadElements<LiteTypeReferenceExpressionCollection>(ref _TypeArgumentsList, reader);
		}
		public override ITypeReferenceExpressionCollection TypeArguments
		{
			get
			{
				// With no arguments, the shared empty collection is returned.
				if (_TypeArgumentsList == null)
					return EmptyLiteElements.EmptyITypeReferenceExpressionCollection;
				return _TypeArgumentsList;
			}
		}
	}
}
