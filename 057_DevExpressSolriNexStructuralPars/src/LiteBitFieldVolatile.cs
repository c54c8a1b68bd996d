namespace DevExpress.SolriNex.StructuralParser {
	using System;
	using System.Windows.Forms;
	using System.Collections.Generic;
	using System.IO;
	using System.Collections;
	using System.ComponentModel;
	using DevExpress.SolriNex.Common;
	using DevExpress.Refactor;

  [Serializable]
  class LiteBitFieldVolatile : LiteFieldElement {
    private LiteExpression _BitFieldSize;
    public LiteBitFieldVolatile() {
    }
    public LiteBitFieldVolatile(string name, LiteTypeReferenceExpression type, LiteExpression size) : base(name, type) {
      SetBitFieldSize(size);
    }
    /// <summary>
    /// Assigning null clears the width and sets no parent.
    /// </summary>
    protected void SetBitFieldSize(LiteExpression expression) {
      _BitFieldSize = expression;
      if (_BitFieldSize == null) return;
      _BitFieldSize.SetParent(this);
    }
    protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
      if (source == null)
        return;
      // The base copy runs before the source's type is known. A source that is not a
      // LiteBitFieldVolatile keeps its base fields in the copy but gives no width.
      base.CloneDataFrom(source, options);
      LiteBitFieldVolatile bitFieldVolatile = source as LiteBitFieldVolatile;
      if (bitFieldVolatile == null)
        return;
      if (bitFieldVolatile._BitFieldSize != null)
        SetBitFieldSize(bitFieldVolatile._BitFieldSize.Clone(options) as LiteExpression);
    }
    #region IElement Members
    protected override void Accept(IElementVisitor visitor) {
      base.Accept(visitor);
      if (_BitFieldSize != null)
        visitor.Visit(_BitFieldSize);
    }
    /// <summary>
    /// Exposes the base class's child sequence so that the iterator below can yield it ahead of the
    /// width.
    /// </summary>
    IEnumerable<IElement> GetBaseAllChildren() {
      return base.GetAllChildren();
    }
    protected override IEnumerable<IElement> GetAllChildren() {
      foreach (IElement child in GetBaseAllChildren())
        yield return child;
      // When no width is set, the enumeration ends after the inherited children.
      if (_BitFieldSize == null) yield break;
      yield return _BitFieldSize;
    }
    #endregion
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override LiteElement Clone(ElementCloneOptions options) {
      LiteBitFieldVolatile result = new LiteBitFieldVolatile();
      result.CloneDataFrom(this, options);
      return result;
    }
    /// <summary>
    /// A match on the width slot returns at once. Any other element is handed to the base class,
    /// and a non-expression replacement leaves the width null.
    /// </summary>
    public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
      if (_BitFieldSize == oldElement) {
        SetBitFieldSize(newElement as LiteExpression);
        return;
      }
      base.ReplaceChild(oldElement, newElement);
    }
    public override void ReadData(BinaryReader reader) {
      base.ReadData(reader);
      SetBitFieldSize((LiteExpression)Read(reader));
    }
    /// <summary>
    /// The width is written after the base data, so ReadData must read it in that same position.
    /// </summary>
    public override void WriteData(BinaryWriter writer) {
      base.WriteData(writer);
      Write(writer, _BitFieldSize);
    }
    #region IField Members

    public override LanguageElementType ElementType {
      get { return LanguageElementType.BitFieldVolatile; }
    }

    #endregion
    #region IBitField Members
    public override bool IsBitField {
      get { return true; }
    }
    public override IExpression BitFieldSize {
      get { return _BitFieldSize; }
    }
    #endregion
  }
}
