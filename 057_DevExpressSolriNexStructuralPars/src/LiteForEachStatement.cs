/*
 * Models a for-each loop with three single slots, a loop variable, the iterated expression and an
 * optional next expression, plus a lazily created list of body elements. Each setter stores its
 * value and calls SetParent on it. Constructors, cloning, reading and ReplaceChild all go through
 * these setters, so parent links stay consistent. Accept and GetAllChildren walk the loop
 * variable, the expression, the body and then the next expression. The binary format, however,
 * stores the next expression before the body.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
    [Serializable]
    class LiteForEachStatement : LiteConditionalStatement, IForEachStatement
    {
        private LiteVariableDeclarationStatement _LoopVariable;
        private LiteExpression _Expression;
        /// <summary>
        /// Body elements; null until the first AddChild, clone or ReadData. CodeChildren reads them
        /// without creating the list.
        /// </summary>
        private IElementCollection _ChildrenList;
        private LiteExpression _NextExpression;

        public LiteForEachStatement()
        {
        }

        public LiteForEachStatement(LiteVariableDeclarationStatement loop, LiteExpression expression)
            : this(loop, expression, null)
        {
        }

        /// <summary>
        /// Any argument may be null; the setters link only non-null values to this statement.
        /// </summary>
        public LiteForEachStatement(LiteVariableDeclarationStatement loop, LiteExpression expression, LiteExpression nextExpression)
        {
            SetLoopVariable(loop);
            SetExpression(expression);
            SetNextExpression(nextExpression);
        }

        /// <summary>
        /// Visits in source order: loop variable, expression, each body element, then the next
        /// expression, skipping empty slots.
        /// </summary>
        protected override void Accept(IElementVisitor visitor)
        {
            if (_LoopVariable != null)
                visitor.Visit(_LoopVariable);
            if (_Expression != null)
                visitor.Visit(_Expression);
            if (_ChildrenList != null)
                LiteModelUtils.VisitNodeList(_ChildrenList, visitor);
            if (_NextExpression != null)
                visitor.Visit(_NextExpression);
        }

        protected override IEnumerable<IElement> GetAllChildren()
        {
            if (_LoopVariable != null)
                yield return _LoopVariable;
            if (_Expression != null)
                yield return _Expression;
            if (_ChildrenList != null)
                foreach (LiteElement item in _ChildrenList)
                    yield return item;
            if (_NextExpression != null)
                yield return _NextExpression;
        }

        /// <summary>
        /// Copies base state first. When source is a LiteForEachStatement, each non-null slot is
        /// cloned through its own Clone, the body is deep-cloned, and each copy is attached to this
        /// node. Slots that are null in the source are not touched, so on the fresh instance made
        /// by Clone they stay null.
        /// </summary>
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            if (!(source is LiteForEachStatement))
                return;
            LiteForEachStatement castedSource = (LiteForEachStatement)source;
            if (castedSource._LoopVariable != null)
                SetLoopVariable(castedSource._LoopVariable.Clone(options) as LiteVariableDeclarationStatement);
            if (castedSource._Expression != null)
                SetExpression(castedSource._Expression.Clone(options) as LiteExpression);
            if (castedSource._ChildrenList != null)
            {
                _ChildrenList = castedSource._ChildrenList.DeepClone(options);
                SetParent(_ChildrenList);
            }
            if (castedSource._NextExpression != null)
                SetNextExpression(castedSource._NextExpression.Clone(options) as LiteExpression);
        }

        public override void AddChild(LiteElement element)
        {
            if (element == null)
                return;
            LiteElementHelper.AddElement(this, ChildrenList, element);
        }

        /// <summary>
        /// Tries the slots in a fixed order and replaces only the first match. A replacement of the
        /// wrong type becomes null through the as cast; for example, swapping the loop variable for
        /// a plain expression leaves LoopVariable null. If oldElement is null, it matches the first
        /// single slot that is currently null.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            if (_LoopVariable == oldElement)
                SetLoopVariable(newElement as LiteVariableDeclarationStatement);
            else
                if (_Expression == oldElement)
                    SetExpression(newElement as LiteExpression);
                else
                    if (LiteElementHelper.Contains(_ChildrenList, oldElement))
                        LiteElementHelper.Replace(_ChildrenList, oldElement, newElement);
                    else
                        if (_NextExpression == oldElement)
                            SetNextExpression(newElement as LiteExpression);
        }

        /// <summary>
        /// Assigning null clears the slot; a non-null expression gets this statement as its parent.
        /// </summary>
        public void SetExpression(LiteExpression expression)
        {
            _Expression = expression;
            if (_Expression != null)
                _Expression.SetParent(this);
        }

        public void SetNextExpression(LiteExpression expression)
        {
            _NextExpression = expression;
            if (_NextExpression != null)
                _NextExpression.SetParent(this);
        }

        public void SetLoopVariable(LiteVariableDeclarationStatement loop)
        {
            _LoopVariable = loop;
            if (_LoopVariable != null)
                _LoopVariable.SetParent(this);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteForEachStatement result = new LiteForEachStatement();
            result.CloneDataFrom(this, options);
            return result;
        }

        /// <summary>
        /// Reads in exactly the order WriteData uses: loop variable, expression, next expression,
        /// then body. A cast throws InvalidCastException if the stream holds a different element
        /// type at that position.
        /// </summary>
        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
            SetLoopVariable((LiteVariableDeclarationStatement)Read(reader));
            SetExpression((LiteExpression)Read(reader));
            SetNextExpression((LiteExpression)Read(reader));
            ReadElements(ref _ChildrenList, reader);
        }

        /// <summary>
        /// Any change to this order must also be made in ReadData, or saved trees will load into
        /// the wrong slots.
        /// </summary>
        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
            Write(writer, _LoopVariable);
            Write(writer, _Expression);
            Write(writer, _NextExpression);
            Write(writer, _ChildrenList);
        }

        /// <summary>
        /// Creates the body list on first use; only the adding path goes through it.
        /// </summary>
        private IElementCollection ChildrenList
        {
            get
            {
                if (_ChildrenList == null)
                    _ChildrenList = new IElementCollection();
                return _ChildrenList;
            }
        }
        public IVariableDeclarationStatement LoopVariable
        {
            get { return _LoopVariable; }
        }

        public IExpression Expression
        {
            get { return _Expression; }
        }
        public IExpression NextExpression
        {
            get { return _NextExpression; }
        }
        /// <summary>
        /// Returns the empty collection instead of null when the body was never created.
        /// </summary>
        public override IElementCollection CodeChildren
        {
            get
            {
                if (_ChildrenList == null)
                    return EmptyLiteElements.EmptyIElementCollection;
                return _ChildrenList;
            }
        }

        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.ForEach; }
        }
        public override int ImageIndex
        {
            get { return (int)dxImageType.Iterator; }
        }
    }
}
