/*
 * Represents a field that comes from an ASPX tag. It extends LiteFieldElement with a link to
 * another element and a run-at-server flag, and it always reports itself as an ASPX tag. Clone
 * builds an empty instance and fills it through CloneDataFrom, which copies the base data first
 * and then these two fields. ReadData and WriteData add only the run-at-server flag after the base
 * data, so the link is not part of the binary form.
 */
using System;

using System.IO;
using System.ComponentModel;
using DevExpress.SolriNex.Core;

namespace DevExpress.SolriNex.StructuralParser
{
    [Serializable]
    internal class LiteAspxFieldElement : LiteFieldElement
    {
        /// <summary>
        /// Reference to an associated element. Cloning shares this reference rather than copying
        /// the element, and serialization does not write it.
        /// </summary>
        IElement _NodeLink;
        bool _IsRunAtServer;
        public LiteAspxFieldElement()
        {
        }
        public LiteAspxFieldElement(string name, LiteTypeReferenceExpression type)
            : base(name, type)
        {
        }

        public LiteAspxFieldElement(string name, LiteTypeReferenceExpression type, IElement nodeLink)
            : base(name, type)
        {
            _NodeLink = nodeLink;
        }

        protected override void Accept(IElementVisitor visitor)
        {
            base.Accept(visitor);
        }

        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;

            base.CloneDataFrom(source, options);

            // A source of some other field type still gets its base data copied here; only the
            // ASPX-specific fields are skipped.
            if (!(source is LiteAspxFieldElement))
                return;

            LiteAspxFieldElement aspxFieldElement = (LiteAspxFieldElement) source;
            // Plain reference assignment, so the clone and the source point to the same linked
            // element.
            _NodeLink = aspxFieldElement._NodeLink;
            _IsRunAtServer = aspxFieldElement._IsRunAtServer;
        }
        public void AddElement(LiteElement child)
        {
            AddChild(child);
        }

        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            base.ReplaceChild(oldElement, newElement);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteAspxFieldElement result = new LiteAspxFieldElement();
            result.CloneDataFrom(this, options);
            return result;
        }

        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
            // This read must stay right after the base data, matching the write in WriteData, or
            // every later read in the stream falls out of step.
            _IsRunAtServer = reader.ReadBoolean();
        }

        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
            writer.Write(_IsRunAtServer);
        }

        public override IElement NodeLink
        {
            get { return _NodeLink; }
            set { _NodeLink = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override bool IsAspxTag
        {
            get { return true; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override bool IsRunAtServer
        {
            get { return _IsRunAtServer; }
            set { _IsRunAtServer = value; }
        }
    }
}
