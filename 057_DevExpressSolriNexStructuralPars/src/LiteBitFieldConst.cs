/*
 * Models a constant field element that also carries a bit-field width expression as one extra
 * child. The width always follows the base class's data: Accept visits it after the base visit,
 * GetAllChildren yields it after the base children, and it is serialized after the base data. For
 * that reason ReadData and WriteData must both call the base first. SetBitFieldSize is the only
 * place that stores the width and makes this element its parent.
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
  class LiteBitFieldConst : LiteConstFieldElement {
    private LiteExpression _BitFieldSize;
    public LiteBitFieldConst() {
    }
    public LiteBitFieldConst(string name, LiteTypeReferenceExpression type, LiteExpression expression, LiteExpression size) : base(name, type, expression) {
      SetBitFieldSize(size);
    }
    /// <summary>
    /// A null width is accepted; it is stored and left without a parent.
    /// </summary>
    protected void SetBitFieldSize(LiteExpression expression) {
      _BitFieldSize = expression;
      if (_BitFieldSize == null) return;
      _BitFieldSize.SetParent(this);
    }
    protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
      if (source == null)
        return;
      // Base data is copied before the type check. A source of another type therefore still goes
      // through the base copy but contributes no width.
      base.CloneDataFrom(source, options);
      LiteBitFieldConst bitFieldConst = source as LiteBitFieldConst;
      if (bitFieldConst == null)
        return;
      if (bitFieldConst._BitFieldSize != null)
        SetBitFieldSize(bitFieldConst._BitFieldSize.Clone(options) as LiteExpression);
    }
    protected override void Accept(IElementVisitor visitor) {
      base.Accept(visitor);
      if (_BitFieldSize != null)
        visitor.Visit(_BitFieldSize);
    }
    /// <summary>
    /// Returns the base class's child sequence so that the iterator below can yield it before the
    /// width.
    /// </summary>
    IEnumerable<IElement> GetBaseAllChildren() {
      return base.GetAllChildren();
    }
    protected override IEnumerable<IElement> GetAllChildren() {
      foreach (IElement child in GetBaseAllChildren())
        yield return child;
      // With no width, the sequence is exactly the base children.
      if (_BitFieldSize == null) yield break;
      yield return _BitFieldSize;
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override LiteElement Clone(ElementCloneOptions options) {
      LiteBitFieldConst result = new LiteBitFieldConst();
      result.CloneDataFrom(this, options);
      return result;
    }
    /// <summary>
    /// Only the width slot is handled here; any other element is passed on to the base class. A
    /// replacement that is not an expression clears the width.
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
    public override void WriteData(BinaryWriter writer) {
      base.WriteData(writer);
      Write(writer, _BitFieldSize);
    }
    public override LanguageElementType ElementType {
      get { return LanguageElementType.BitFieldConst; }
    }
    public override bool IsBitField {
      get { return true; }
    }
    public override IExpression BitFieldSize {
      get { return _BitFieldSize; }
    }
  }
}
