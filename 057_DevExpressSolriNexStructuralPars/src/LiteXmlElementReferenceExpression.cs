/*
 * Holds VB's XML element axis as a compact node: a qualified element reference plus one extra
 * value, the reference type. The constructor sets that value and CloneDataFrom carries it over
 * after the base data. In the binary form it is one byte, written after the base data and read
 * back from the same place.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
    /// <summary>
    /// VB's XML element axis in compact form: x.&lt;name&gt;, or x...&lt;name&gt; when its
    /// reference type is TripleDot.
    /// </summary>
    [Serializable]
    class LiteXmlElementReferenceExpression : LiteQualifiedElementReferenceExpression, IXmlElementReferenceExpression
    {
        /// <summary>
        /// Stays at its enum's zero value when the parameterless constructor is used, until
        /// ReadData or CloneDataFrom sets it.
        /// </summary>
        XmlReferenceType _XmlReferenceType;

        public LiteXmlElementReferenceExpression()
        {
        }

        public LiteXmlElementReferenceExpression(LiteExpression source, string name, XmlReferenceType referenceType) : base (source, name)
        {
            _XmlReferenceType = referenceType;
        }

        /// <summary>
        /// Without a resolver the reference resolves to null.
        /// </summary>
        public override IElement Resolve(ISourceTreeResolver resolver)
        {
            // The cast picks the resolver overload for XML element references.
            if (resolver != null)
                return resolver.Resolve(this);
            else
                return null;
        }
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            base.CloneDataFrom(source, options);
            LiteXmlElementReferenceExpression reference = source as LiteXmlElementReferenceExpression;
            // A source of another type leaves the reference type as it was.
            if (reference != null)
                _XmlReferenceType = reference._XmlReferenceType;
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteXmlElementReferenceExpression result = new LiteXmlElementReferenceExpression();
            result.CloneDataFrom(this, options);
            return result;
        }

        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
            // One byte per value, so the enum's values must lie in 0 to 255. A wider value would
            // be cut by the cast in WriteData and read back as a different value.
            _XmlReferenceType = (XmlReferenceType)reader.ReadByte();
        }
        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
            writer.Write((byte)_XmlReferenceType);
        }
        public XmlReferenceType XmlReferenceType
        {
            get { return _XmlReferenceType; }
        }
        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.XmlElementReference; }
        }
        public override int ImageIndex
        {
            get { return 18; }
        }
    }
}
