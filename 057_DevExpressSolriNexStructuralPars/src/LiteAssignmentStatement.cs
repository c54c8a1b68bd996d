/*
 * Represents an assignment statement as a node with a left-side expression, an operator and a
 * right-side expression, and makes this node the parent of both expressions. Every path that
 * installs a child goes through SetLeftSide or SetExpression, so the parent link is set in one
 * place: the constructor, ReplaceChild, CloneDataFrom and ReadData. Accept and GetAllChildren both
 * give the left side before the right side. WriteData and ReadData must handle the fields in the
 * same order: left side, then operator byte, then right side.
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
  class LiteAssignmentStatement : LiteStatement, IAssignmentStatement {
    /// <summary>
    /// Target of the assignment. It may be null, and then Accept, GetAllChildren and cloning all
    /// skip it.
    /// </summary>
    private LiteExpression _LeftSide;
    private AssignmentOperatorType _AssignmentOperator;
    private LiteExpression _Expression;
    public LiteAssignmentStatement() {
    }
    public LiteAssignmentStatement(LiteExpression leftSide, AssignmentOperatorType assignmentOperator, LiteExpression expression) {
      SetLeftSide(leftSide);
      _AssignmentOperator = assignmentOperator;
      SetExpression(expression);
    }
		/// <summary>
		/// The left side is checked first, so if one instance sits in both slots, only the left
		/// slot is replaced. A replacement that is not a LiteExpression is stored as null.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if (_LeftSide == oldElement) {
				SetLeftSide(newElement as LiteExpression);
				return;
			}
			if (_Expression == oldElement)
				SetExpression(newElement as LiteExpression);
		}
    protected override void Accept(IElementVisitor visitor) {
      if (_LeftSide != null)
        visitor.Visit(_LeftSide);
      if (_Expression != null)
        visitor.Visit(_Expression);
    }
    protected override IEnumerable<IElement> GetAllChildren() {
      if (_LeftSide != null) yield return _LeftSide;
      if (_Expression != null) yield return _Expression;
    }
    protected void SetLeftSide(LiteExpression expression) {
      _LeftSide = expression;
      if (_LeftSide != null)
        _LeftSide.SetParent(this);
    }
    protected void SetExpression(LiteExpression expression) {
      _Expression = expression;
      if (_Expression != null)
        _Expression.SetParent(this);
    }
    /// <summary>
    /// If the source is not a LiteAssignmentStatement, the method returns before base.CloneDataFrom
    /// runs, so nothing at all is copied. Each child is deep-cloned with the same options and
    /// handed to a setter, which reparents the copy to this node.
    /// </summary>
    protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
      if (source == null)
        return;
      LiteAssignmentStatement assignment = source as LiteAssignmentStatement;
      if (assignment == null)
        return;
      base.CloneDataFrom(source, options);
      if (assignment._LeftSide != null)
        SetLeftSide(assignment._LeftSide.Clone(options) as LiteExpression);
      _AssignmentOperator = assignment._AssignmentOperator;
      if (assignment._Expression != null)
        SetExpression(assignment._Expression.Clone(options) as LiteExpression);
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override LiteElement Clone(ElementCloneOptions options) {
      LiteAssignmentStatement result = new LiteAssignmentStatement();
      result.CloneDataFrom(this, options);
      return result;
    }
    public override void ReadData(BinaryReader reader) {
      base.ReadData(reader);
      SetLeftSide((LiteExpression)Read(reader));
      // The operator takes exactly one byte, matching the cast in WriteData, and it sits between
      // the two expressions.
      _AssignmentOperator = (AssignmentOperatorType)reader.ReadByte();
      SetExpression((LiteExpression)Read(reader));
    }
    public override void WriteData(BinaryWriter writer) {
      base.WriteData(writer);
      Write(writer, _LeftSide);
      writer.Write((byte)_AssignmentOperator);
      Write(writer, _Expression);
    }
    public override LanguageElementType ElementType {
      get { return LanguageElementType.Assignment; }
    }
    public override int ImageIndex {
      get { return 1; }
    }
    public IExpression LeftSide {
      get { return _LeftSide; }
    }
    public virtual AssignmentOperatorType AssignmentOperator {
      get { return _AssignmentOperator; }
    }
    public IExpression Expression {
      get { return _Expression; }
    }
  }
}
