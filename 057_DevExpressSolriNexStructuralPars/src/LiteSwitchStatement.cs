/*
 * Models a switch statement as one controlling expression and a lazily created collection of case
 * statements. Cases enter through AddCaseStatement, AddCaseStatements, SetCaseStatements or the
 * CaseStatements setter. Each of these paths ends in LiteElementHelper with this node as owner.
 * The expression goes through SetExpression so that its parent is set. Traversal, cloning and
 * serialization all handle the expression before the cases.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
    [Serializable]
    class LiteSwitchStatement : LiteStatement, ISwitchStatement
    {
        private LiteExpression _Expression;
        /// <summary>
        /// Null until a case is added, cloned or read; public reads go through CaseStatements,
        /// which substitutes an empty collection.
        /// </summary>
        private LiteCaseStatementCollection _CaseStatementList;

        public LiteSwitchStatement()
        {
        }
        public LiteSwitchStatement(LiteExpression expression)
        {
            SetExpression(expression);
        }

        protected override void Accept(IElementVisitor visitor)
        {
            if (_Expression != null)
                visitor.Visit(_Expression);
            if (_CaseStatementList != null)
                LiteModelUtils.VisitNodeList(_CaseStatementList, visitor);
        }

        protected override IEnumerable<IElement> GetAllChildren()
        {
            if (_Expression != null)
                yield return _Expression;
            if (_CaseStatementList != null)
                foreach (LiteCaseStatement item in _CaseStatementList)
                    yield return item;
        }

        /// <summary>
        /// Base state is copied first. For a LiteSwitchStatement source, the expression is cloned
        /// and the case collection is deep-cloned, cast back to LiteCaseStatementCollection and
        /// passed to SetParent.
        /// </summary>
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            if (!(source is LiteSwitchStatement))
                return;
            LiteSwitchStatement castedSource = (LiteSwitchStatement)source;
            if (castedSource._Expression != null)
                SetExpression(castedSource._Expression.Clone(options) as LiteExpression);
            if (castedSource._CaseStatementList != null)
            {
                _CaseStatementList = castedSource._CaseStatementList.DeepClone(options) as LiteCaseStatementCollection;
                SetParent(_CaseStatementList);
            }
        }

        /// <summary>
        /// The expression is checked before the cases; a replacement that is not a LiteExpression
        /// clears the expression slot through the as cast.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            if (_Expression == oldElement)
                SetExpression(newElement as LiteExpression);
            else
                if (LiteElementHelper.Contains(_CaseStatementList, oldElement))
                    LiteElementHelper.Replace(_CaseStatementList, oldElement, newElement);
        }

        public void SetExpression(LiteExpression expression)
        {
            _Expression = expression;
            if (_Expression != null)
                _Expression.SetParent(this);
        }

        /// <summary>
        /// Null cases are ignored; otherwise CaseStatementList creates the collection if needed
        /// before the helper attaches the case.
        /// </summary>
        public void AddCaseStatement(LiteCaseStatement st)
        {
            if (st == null)
                return;
            LiteElementHelper.AddElement(this, CaseStatementList, st);
        }
        public void AddCaseStatements(LiteCaseStatementCollection cases)
        {
            if (cases == null)
                return;
            LiteElementHelper.AddElements(this, CaseStatementList, cases);
        }
        /// <summary>
        /// Clears through the lazy getter, so the collection exists afterwards even if it was null.
        /// Passing null therefore just empties the list, because AddCaseStatements returns early.
        /// </summary>
        public void SetCaseStatements(LiteCaseStatementCollection cases)
        {
            CaseStatementList.Clear();
            AddCaseStatements(cases);
        }

        /// <summary>
        /// Uses the raw field, so no collection is created just to remove from it.
        /// </summary>
        public void RemoveCaseStatement(LiteCaseStatement st)
        {
            LiteElementHelper.RemoveElement(_CaseStatementList, st);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteSwitchStatement result = new LiteSwitchStatement();
            result.CloneDataFrom(this, options);
            return result;
        }

        /// <summary>
        /// Must read in the order WriteData uses: the expression first, then the cases into the
        /// field passed by reference.
        /// </summary>
        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
            SetExpression((LiteExpression)Read(reader));
            ReadElements(ref _CaseStatementList, reader);
        }

        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
            Write(writer, _Expression);
            Write(writer, _CaseStatementList);
        }

        private LiteCaseStatementCollection CaseStatementList
        {
            get
            {
                if (_CaseStatementList == null)
                    _CaseStatementList = new LiteCaseStatementCollection();
                return _CaseStatementList;
            }
        }
        public IExpression Expression
        {
            get { return _Expression; }
        }
        public ICaseStatementCollection CaseStatements
        {
            get
            {
                if (_CaseStatementList == null)
                    return EmptyLiteElements.EmptyICaseStatementCollection;
                return _CaseStatementList;
            }
            // A value that is not a LiteCaseStatementCollection becomes null through the as cast,
            // so the setter then only clears the existing cases.
            set { SetCaseStatements(value as LiteCaseStatementCollection); }
        }

        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.Switch; }
        }
        public override int ImageIndex
        {
            get { return (int)dxImageType.Switch; }
        }
    }
}
