/*
 * Represents a reference to an anonymous type. It holds the type's name and a direct link to the
 * anonymous type element. Cloning copies both fields, but binary serialization writes only the
 * name. A deserialized instance therefore has no linked element until AnonymousType is assigned,
 * and Resolve returns null until then.
 */
using System;
using System.IO;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	internal class LiteAnonymousTypeReferenceExpression : LiteTypeReferenceExpression, IAnonymousTypeReferenceExpression {
	  private string _Name;
	  private IAnonymousTypeElement _AnonymousType;

	  public LiteAnonymousTypeReferenceExpression() {
	  }
	  /// <summary>
	  /// The name is copied once here, so _Name and AnonymousType can diverge if either is set
	  /// later; a null argument throws on the Name access.
	  /// </summary>
	  public LiteAnonymousTypeReferenceExpression(IAnonymousTypeElement anonymousType) {
		_Name = anonymousType.Name;
		_AnonymousType = anonymousType;
	  }
	  protected override void Accept(IElementVisitor visitor) {
	  }
	  protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
		if(source == null)
		  return;
		base.CloneDataFrom(source, options);
		if(!(source is LiteAnonymousTypeReferenceExpression))
		  return;
		// Both fields are assigned directly, so the clone points at the same anonymous type
		// element as the source, not a copy of it.
		LiteAnonymousTypeReferenceExpression _source = (LiteAnonymousTypeReferenceExpression)source;
		_Name = _source._Name;
		_AnonymousType = _source._AnonymousType;
	  }
	  public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
	  }
	  /// <summary>
	  /// The resolver is never consulted; it only gates the result, so a null resolver yields null
	  /// and any other resolver yields the stored element.
	  /// </summary>
	  public override IElement Resolve(ISourceTreeResolver resolver) {
		if(resolver == null)
		  return null;
		return _AnonymousType;
	  }
	  [EditorBrowsable(EditorBrowsableState.Never)]
	  public override LiteElement Clone(ElementCloneOptions options) {
		LiteAnonymousTypeReferenceExpression element = new LiteAnonymousTypeReferenceExpression();
		element.CloneDataFrom(this, options);
		return element;
	  }
	  public override void AddTypeArgument(ITypeReferenceExpression argument) {
	  }
	  /// <summary>
	  /// Must mirror WriteData: base data first, then the single name string.
	  /// </summary>
	  public override void ReadData(BinaryReader reader) {
		base.ReadData(reader);
		_Name = reader.ReadString();
	  }
	  public override void WriteData(BinaryWriter writer) {
		base.WriteData(writer);
		writer.Write(_Name);
	  }
	  public override string Name {
		get { return _Name; }
		set { _Name = value; }
	  }
	  public IAnonymousTypeElement AnonymousType {
		get { return _AnonymousType; }
		set { _AnonymousType = value; }
	  }
	}
}
