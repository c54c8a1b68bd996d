/*
 * Models a method parameter with a name, type reference, direction, attributes and a flag byte.
 * LiteOptionalParameterElement extends it with a default-value expression. Setting the type,
 * attributes or default value goes through helpers that make this element their parent, and
 * cloning and ReplaceChild use the same helpers. Visiting, child enumeration and serialization all
 * follow one fixed order: attributes and type, then the default value in the subclass.
 */
using System;
using System.IO;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	internal class LiteParameterElement : LiteSolidElement, IParameterElement, IBaseVariable {
	  private string _Name;
	  private ITypeReferenceExpression _Type;
	  private ArgumentDirection _Direction;
	  /// <summary>
	  /// Created lazily by AttributeList and read through Attributes, which returns a shared empty
	  /// collection while this is null.
	  /// </summary>
	  private LiteAttributeElementCollection _AttributeList;
	  /// <summary>
	  /// Holds independent bits such as Implicit and ReturnValue; the properties below set or clear
	  /// one bit each.
	  /// </summary>
	  private LocalDeclarationFlags _Flags;


	  public LiteParameterElement() {
	  }
	  public LiteParameterElement(string name, LiteTypeReferenceExpression type) {
		_Name = name;
		SetType(type);
	  }
	  protected override void Accept(IElementVisitor visitor) {
		if(_AttributeList != null)
		  LiteModelUtils.VisitNodeList(_AttributeList, visitor);
		if(_Type != null)
		  visitor.Visit(_Type);
	  }
	  protected override IEnumerable<IElement> GetAllChildren() {
		if(_AttributeList != null) {
		  foreach(IElement element in _AttributeList)
			yield return element;
		}
		if(_Type != null)
		  yield return _Type;
	  }
	  /// <summary>
	  /// The parent link is set only when the type implements IElementModifier; other
	  /// implementations are stored without a parent.
	  /// </summary>
	  protected void SetType(ITypeReferenceExpression type) {
		_Type = type;
		IElementModifier elementModifier = _Type as IElementModifier;
		if(elementModifier != null)
		  elementModifier.SetParent(this);
	  }
	  protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
		if(source == null)
		  return;
		base.CloneDataFrom(source, options);
		// A source of another element type contributes only its base data.
		if(!(source is LiteParameterElement))
		  return;
		LiteParameterElement _source = (LiteParameterElement)source;
		_Name = _source._Name;
		if(_source._AttributeList != null) {
		  _AttributeList = _source._AttributeList.DeepClone(options) as LiteAttributeElementCollection;
		  // The deep-cloned attributes are re-parented so they point at this element, not at the
		  // source.
		  SetParent(_AttributeList);
		}
		if(_source._Type != null)
		  SetType(_source._Type.Clone(options) as ITypeReferenceExpression);
		_Direction = _source._Direction;
		_Flags = _source._Flags;
	  }
	  public void AddAttribute(LiteAttributeElement attr) {
		if(attr == null)
		  return;
		LiteElementHelper.AddElement(this, AttributeList, attr);
	  }
	  public void AddAttributes(LiteAttributeElementCollection attributes) {
		if(attributes == null)
		  return;
		LiteElementHelper.AddElements(this, AttributeList, attributes);
	  }
	  public void SetAttributes(LiteAttributeElementCollection attributes) {
		AttributeList.Clear();
		AddAttributes(attributes);
	  }
	  public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
		// The type is checked first by reference; if oldElement is neither the type nor in the
		// attribute list, nothing changes.
		if(_Type == oldElement) {
		  SetType(newElement as ITypeReferenceExpression);
		  return;
		}
		if(LiteElementHelper.Contains(_AttributeList, oldElement))
		  LiteElementHelper.Replace(_AttributeList, oldElement, newElement);
	  }
	  [EditorBrowsable(EditorBrowsableState.Never)]
	  public override LiteElement Clone(ElementCloneOptions options) {
		LiteParameterElement element = new LiteParameterElement();
		element.CloneDataFrom(this, options);
		return element;
	  }
	  /// <summary>
	  /// The field order must match WriteData exactly: base, type, direction byte, attributes,
	  /// flags byte.
	  /// </summary>
	  public override void ReadData(BinaryReader reader) {
		base.ReadData(reader);
		SetType(Read(reader) as ITypeReferenceExpression);
		_Direction = (ArgumentDirection)reader.ReadByte();
		ReadElements<LiteAttributeElementCollection>(ref _AttributeList, reader);
		_Flags = (LocalDeclarationFlags)reader.ReadByte();
	  }
	  public override void WriteData(BinaryWriter writer) {
		base.WriteData(writer);
		Write(writer, _Type as LiteElement);
		// Direction and flags are each stored as one byte, so their enum values must fit in 0 to
		// 255 to round-trip.
		writer.Write((byte)_Direction);
		Write(writer, _AttributeList);
		writer.Write((byte)_Flags);
	  }
	  /// <summary>
	  /// Each Is overload returns false for a parameter without a type and otherwise defers to the
	  /// type reference.
	  /// </summary>
	  public bool Is(string fullTypeName) {
		if(Type == null)
		  return false;
		return Type.Is(fullTypeName);
	  }
	  public bool Is(ITypeElement type) {
		if(Type == null)
		  return false;
		return Type.Is(type);
	  }
	  public bool Is(System.Type type) {
		if(Type == null)
		  return false;
		return Type.Is(type);
	  }
	  public bool Is(ISourceTreeResolver resolver, string fullTypeName) {
		if(Type == null)
		  return false;
		return Type.Is(resolver, fullTypeName);
	  }
	  private LiteAttributeElementCollection AttributeList {
		get {
		  if(_AttributeList == null)
			_AttributeList = new LiteAttributeElementCollection();
		  return _AttributeList;
		}
	  }
	  public override string Name {
		get { return _Name; }
		set { _Name = value; }
	  }
	  public ITypeReferenceExpression Type { get { return _Type; } }
	  public ArgumentDirection Direction {
		get { return _Direction; }
		set { _Direction = value; }
	  }
	  public virtual bool IsOptional { get { return false; } }
	  /// <summary>
	  /// True only for the ParamArray direction.
	  /// </summary>
	  public bool IsParamArray { get { return Direction == ArgumentDirection.ParamArray; } }
	  /// <summary>
	  /// Only the Implicit bit changes. Other flag bits, such as IsReturnedValue, are
	  /// kept.
	  /// </summary>
	  public bool IsImplicit {
		get { return (_Flags & LocalDeclarationFlags.Implicit) == LocalDeclarationFlags.Implicit; }
		set {
		  if(value)
			_Flags |= LocalDeclarationFlags.Implicit;
		  else
			_Flags &= ~LocalDeclarationFlags.Implicit;
		}
	  }
	  /// <summary>
	  /// It changes only the ReturnValue bit. For example, with Implicit and ReturnValue both set,
	  /// assigning false leaves just Implicit.
	  /// </summary>
	  public bool IsReturnedValue {
		get { return (_Flags & LocalDeclarationFlags.ReturnValue) == LocalDeclarationFlags.ReturnValue; }
		set {
		  if(value)
			_Flags |= LocalDeclarationFlags.ReturnValue;
		  else
			_Flags &= ~LocalDeclarationFlags.ReturnValue;
		}
	  }
	  [EditorBrowsable(EditorBrowsableState.Never)]
	  public bool IsAspxTag { get { return false; } }
	  [EditorBrowsable(EditorBrowsableState.Never)]
	  public bool IsRunAtServer { get { return false; } }
	  public override LanguageElementType ElementType { get { return LanguageElementType.Parameter; } }
	  public override int ImageIndex { get { return 66; } }
	  public bool IsLocal { get { return true; } }
	  public bool IsField { get { return false; } }
	  public bool IsParameter { get { return true; } }
	  public bool IsTypeDef { get { return false; } }
	  public IExpression NameQualifier { get { return null; } }
	  public IAttributeElementCollection Attributes {
		get { return _AttributeList == null ? EmptyLiteElements.EmptyIAttributeElementCollection : _AttributeList; }
		// A collection that is not a LiteAttributeElementCollection becomes null through the cast,
		// so SetAttributes leaves the parameter with no attributes.
		set { SetAttributes(value as LiteAttributeElementCollection); }
	  }
	  #region Explicit interface implementations
	  /// <summary>
	  /// Routes the interface call through SetType so the new type still gets this parameter as its
	  /// parent.
	  /// </summary>
	  void IParameterModifier.SetType(ITypeReferenceExpression type) {
		SetType(type);
	  }
	  #endregion
	}
	/// <summary>
	/// A parameter with a default-value expression that is visited, enumerated, cloned and
	/// serialized after all base parameter data.
	/// </summary>
	[Serializable]
	internal class LiteOptionalParameterElement : LiteParameterElement {
	  private LiteExpression _DefaultValue;

	  public LiteOptionalParameterElement() {
	  }
	  public LiteOptionalParameterElement(string name, LiteTypeReferenceExpression type)
		: base(name, type) {
	  }
	  protected override void Accept(IElementVisitor visitor) {
		base.Accept(visitor);
		if(_DefaultValue != null)
		  visitor.Visit(_DefaultValue);
	  }
    private IEnumerable<IElement> GetBaseAllChildren() {
      return base.GetAllChildren();
    }

	  protected override IEnumerable<IElement> GetAllChildren() {
      foreach(IElement element in GetBaseAllChildren())
        yield return element;
		// The default value comes last, after the attributes and the type.
		if(_DefaultValue != null)
		  yield return _DefaultValue;
	  }
	  protected void SetExpression(LiteExpression expression) {
		_DefaultValue = expression;
		// A null expression is stored as null without touching any parent link.
		if(_DefaultValue != null)
		  _DefaultValue.SetParent(this);
	  }
	  protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
		if(source == null)
		  return;
		base.CloneDataFrom(source, options);
		if(!(source is LiteOptionalParameterElement))
		  return;
		LiteOptionalParameterElement _source = (LiteOptionalParameterElement)source;
		if(_source._DefaultValue != null)
		  SetExpression(_source._DefaultValue.Clone(options) as LiteExpression);
	  }
	  public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
		// The default value is checked before delegating, so a match here never reaches the base
		// type and attribute checks.
		if(_DefaultValue == oldElement) {
		  SetExpression(newElement as LiteExpression);
		  return;
		}
		base.ReplaceChild(oldElement, newElement);
	  }
	  [EditorBrowsable(EditorBrowsableState.Never)]
	  public override LiteElement Clone(ElementCloneOptions options) {
		LiteOptionalParameterElement element = new LiteOptionalParameterElement();
		element.CloneDataFrom(this, options);
		return element;
	  }
	  public override void ReadData(BinaryReader reader) {
		base.ReadData(reader);
		// The default value is read after all base data, and this direct cast throws if the stored
		// element is not a LiteExpression.
		SetExpression((LiteExpression)Read(reader));
	  }
	  public override void WriteData(BinaryWriter writer) {
		base.WriteData(writer);
		Write(writer, _DefaultValue);
	  }
	  public override LanguageElementType ElementType { get { return LanguageElementType.Parameter; } }
	  public override bool IsOptional { get { return true; } }
	  public IExpression DefaultValue {
		get { return _DefaultValue; }
		// A non-LiteExpression value becomes null through the cast and clears the default.
		set { SetExpression(value as LiteExpression); }
	  }
	}
}
