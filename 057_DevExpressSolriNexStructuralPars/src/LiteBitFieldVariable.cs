/*
 * Models a field element declared with a bit-field width expression, stored as one extra child on
 * top of the base field's name and type. Every operation handles the width after the base class's
 * work: visiting, child enumeration, cloning and binary serialization. The constructor, cloning,
 * replacement and reading all install the width through SetBitFieldSize, which makes this element
 * its parent. The element reports the BitFieldVariable element type and returns true for
 * IsBitField.
 */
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
  class LiteBitFieldVariable : LiteFieldElement {
    private LiteExpression _BitFieldSize;
    public LiteBitFieldVariable() {
    }
    public LiteBitFieldVariable(string name, LiteTypeReferenceExpression type, LiteExpression size) : base(name, type) {
      SetBitFieldSize(size);
    }

    /// <summary>
    /// Null is allowed and means no width; in that case the parent link is skipped.
    /// </summary>
    protected void SetBitFieldSize(LiteExpression expression) {
      _BitFieldSize = expression;
      if (_BitFieldSize == null) return;
      _BitFieldSize.SetParent(this);
    }

    protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
      if (source == null)
        return;
      // The base fields are copied even when the source turns out not to be a
      // LiteBitFieldVariable; such a source simply adds no width.
      base.CloneDataFrom(source, options);
      LiteBitFieldVariable bitFieldVariable = source as LiteBitFieldVariable;
      if (bitFieldVariable == null)
        return;
      if (bitFieldVariable._BitFieldSize != null)
        SetBitFieldSize(bitFieldVariable._BitFieldSize.Clone(options) as LiteExpression);
    }

    #region IElement Members
    protected override void Accept(IElementVisitor visitor) {
      base.Accept(visitor);
      if (_BitFieldSize != null)
        visitor.Visit(_BitFieldSize);
    }

    /// <summary>
    /// Wraps the base enumeration so that the override can emit the inherited children first.
    /// </summary>
    IEnumerable<IElement> GetBaseAllChildren() {
      return base.GetAllChildren();
    }
    protected override IEnumerable<IElement> GetAllChildren() {
      foreach (IElement child in GetBaseAllChildren())
        yield return child;
      if (_BitFieldSize == null) yield break;
      yield return _BitFieldSize;
    }
    #endregion
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override LiteElement Clone(ElementCloneOptions options) {
      LiteBitFieldVariable result = new LiteBitFieldVariable();
      result.CloneDataFrom(this, options);
      return result;
    }
    /// <summary>
    /// The width slot is compared by reference. Anything else is passed to the base class, so
    /// replacements of base children still work.
    /// </summary>
    public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
      if (_BitFieldSize == oldElement) {
        SetBitFieldSize(newElement as LiteExpression);
        return;
      }
      base.ReplaceChild(oldElement, newElement);
    }
    /// <summary>
    /// The width is read right after the base data, in the same position WriteData puts it.
    /// </summary>
    public override void ReadData(BinaryReader reader) {
      base.ReadData(reader);
      SetBitFieldSize((LiteExpression)Read(reader));
    }
    public override void WriteData(BinaryWriter writer) {
      base.WriteData(writer);
      Write(writer, _BitFieldSize);
    }

    #region IField Members
    public override LanguageElementType ElementType {
      get { return LanguageElementType.BitFieldVariable; }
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
