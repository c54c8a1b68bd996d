/*
 * Represents an enum member read from metadata as a lightweight member element that adds no
 * children and no serialized fields of its own. Visiting, child enumeration, cloning and binary
 * read/write all pass straight through to the member base. Only the element kind, the image index
 * and a value expression are supplied here.
 */
using System;
using System.Collections.Generic;
using System.IO;


namespace DevExpress.SolriNex.StructuralParser {
    [Serializable]
    internal class LiteMetaDataEnumElement : LiteMetaDataMemberElement, IEnumElement {
        public LiteMetaDataEnumElement() { }
        public LiteMetaDataEnumElement(string name)
            : base(name) { }

        protected override void Accept(IElementVisitor visitor) {
            base.Accept(visitor);
        }

        private IEnumerable<IElement> GetBaseAllChildren() {
            return base.GetAllChildren();
        }
        protected override IEnumerable<IElement> GetAllChildren() {
            foreach (IElement aChild in GetBaseAllChildren())
                yield return aChild;
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options) {
            LiteMetaDataEnumElement clone = new LiteMetaDataEnumElement();
            clone.CloneDataFrom(this, options);
            return clone;
        }
        public override void WriteData(BinaryWriter writer) {
            base.WriteData(writer);
        }
        public override void ReadData(BinaryReader reader) {
            base.ReadData(reader);
        }

        #region IEnumElement Members

        public override LanguageElementType ElementType {
            get { return LanguageElementType.EnumElement; }
        }
        public override int ImageIndex {
            get { return 15; }
        }
        /// <summary>
        /// No value expression is kept, so callers always get null for the enum member's value,
        /// even when the metadata defines one.
        /// </summary>
        public IExpression ValueExpression {
            get { return null; }
        }

        #endregion
    }
}
