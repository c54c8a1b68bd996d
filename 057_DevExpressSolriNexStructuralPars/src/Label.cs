/*
 * Represents a statement label whose name is read from the parse stream as a qualified identifier.
 */
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.StructuralParser
{
    public class Label : Statement
    {
        public Label()
        {
        }

        /// <summary>
        /// Unlike Break and Continue, nothing is dequeued first; the name is read straight from
        /// data, and then the end position is set.
        /// </summary>
        public override void Parse(ParseData data)
        {
            _Name = data.ReadQualifiedIdentifier(this);
            SetEndPosition(data);
        }

        public override int GetImageIndex()
        {
            return 85;
        }

        public override BaseElement Clone(ElementCloneOptions options)
        {
            Label result = new Label();
            result.CloneDataFrom(this, options);
            return result;
        }

        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.Label; }
        }
    }
}
