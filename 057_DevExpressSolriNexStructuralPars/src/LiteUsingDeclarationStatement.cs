/*
 * Models a using declaration that holds at most one namespace reference child. The constructor,
 * cloning, child replacement and deserialization all assign that child through
 * SetNamespaceReference, which also points the child's parent back here. Visiting and child
 * enumeration yield the child only when it is set, and the statement reports no text ranges of its
 * own.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Collections.Generic;
using DevExpress.SolriNex.Common;

namespace DevExpress.SolriNex.StructuralParser
{
    [Serializable]
    class LiteUsingDeclarationStatement : LiteStatement, IUsingDeclarationStatement
    {
        private LiteNamespaceReference _NamespaceReference;

        public LiteUsingDeclarationStatement()
        {
        }

        public LiteUsingDeclarationStatement(LiteNamespaceReference expression)
        {
            SetNamespaceReference(expression);
        }

        protected override void Accept(IElementVisitor visitor)
        {
            if (_NamespaceReference != null)
                visitor.Visit(_NamespaceReference);
        }

        protected override IEnumerable<IElement> GetAllChildren()
        {
            if (_NamespaceReference != null)
                yield return _NamespaceReference;
        }
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            // A source of another type still has its base data copied, but it has no namespace
            // reference to copy.
            if (!(source is LiteUsingDeclarationStatement))
                return;
            LiteUsingDeclarationStatement typedSource = (LiteUsingDeclarationStatement)source;
            // The child is deep-cloned with the same options rather than shared. If the clone is
            // not a LiteNamespaceReference, the 'as' cast gives null and the copy ends up without
            // a child.
            if (typedSource._NamespaceReference != null)
                SetNamespaceReference(typedSource._NamespaceReference.Clone(options) as LiteNamespaceReference);
        }
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            // Only the current child can be replaced. A replacement of another type becomes null
            // through the 'as' cast, which removes the child.
            if (_NamespaceReference == oldElement)
                SetNamespaceReference(newElement as LiteNamespaceReference);
        }
        public void SetNamespaceReference(LiteNamespaceReference expression)
        {
            _NamespaceReference = expression;
            if (_NamespaceReference != null)
                _NamespaceReference.SetParent(this);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteUsingDeclarationStatement result = new LiteUsingDeclarationStatement();
            result.CloneDataFrom(this, options);
            return result;
        }

        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
            // Reading must follow the order WriteData uses: base data first, then the child. The
            // direct cast throws if the stored element is non-null and of another type.
            SetNamespaceReference((LiteNamespaceReference)Read(reader));
        }
        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
            Write(writer, _NamespaceReference);
        }


        public INamespaceReference NamespaceReference
        {
            get { return _NamespaceReference; }
        }
        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.NamespaceReference; }
        }
        public override int ImageIndex
        {
            get { return 58; }
        }
        /// <summary>
        /// No ranges are tracked, so callers get the shared empty collection here and an empty
        /// first range.
        /// </summary>
        public override ITextRangeCollection Ranges
        {
            get { return EmptyLiteElements.EmptyTextRangeCollection; }
        }
        public override TextRange FirstRange
        {
            get { return TextRange.Empty; }
        }
    }
}
