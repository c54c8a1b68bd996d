/*
 * Represents a reference to an XML attribute, built on the qualified element reference base. It
 * adds no state of its own, so serialization and copying during cloning are done by the base.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
    [Serializable]
    class LiteXmlAttributeReferenceExpression : LiteQualifiedElementReferenceExpression, IXmlAttributeReferenceExpression
    {
        public LiteXmlAttributeReferenceExpression()
        {
        }

        public LiteXmlAttributeReferenceExpression(LiteExpression source, string name) : base (source, name)
        {
        }

        public override IElement Resolve(ISourceTreeResolver resolver)
        {
            // Resolution is dispatched to the resolver's overload for this type, and the result is
            // null when no resolver is given.
            if (resolver != null)
                return resolver.Resolve(this);
            else
                return null;
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            // An empty instance of this exact type is created and then filled through
            // CloneDataFrom, so the clone is not reduced to the base type.
            LiteXmlAttributeReferenceExpression result = new LiteXmlAttributeReferenceExpression();
            result.CloneDataFrom(this, options);
            return result;            
        }

        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
        }
        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
        }
        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.XmlAttributeReference; }
        }
        public override int ImageIndex
        {
            get { return 18; }
        }
    }
}
