/*
 * Represents a qualified nested reference in the lite structural tree. It adds no fields of its
 * own, so construction, serialization and cloning are left to the qualified element reference
 * base, and name lookup is handed to whichever resolver is passed in.
 */
using System;
using System.IO;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
    [Serializable]
    class LiteQualifiedNestedReference : LiteCppQualifiedElementReferenceExpression, IQualifiedNestedReference
    {

        public LiteQualifiedNestedReference()
        {
        }

        public LiteQualifiedNestedReference(LiteExpression source, string name)
            : base(source, name)
        {
        }

        public LiteQualifiedNestedReference(LiteExpression source, string name, bool isModified)
            : base(source, name, isModified)
        {
        }

        public override IElement Resolve(ISourceTreeResolver resolver)
        {
            // Resolution is dispatched to the resolver's overload for this type. With no resolver
            // there is nothing to look up, so the result is null.
            if (resolver != null)
                return resolver.Resolve(this);
            else
                return null;
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteQualifiedNestedReference result = new LiteQualifiedNestedReference();
            // The clone is built as an empty instance of this type and then filled with copied
            // state, so it keeps this concrete type rather than the base one.
            result.CloneDataFrom(this, options);
            return result;
        }
        public override void WriteData(BinaryWriter writer)
        {
            // Nothing is added to the stream, so the base layout alone must match what ReadData
            // consumes.
            base.WriteData(writer);
        }
        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
        }
        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.QualifiedNestedReference; }
        }
        public override int ImageIndex
        {
            get { return 18; }
        }
    }
}
