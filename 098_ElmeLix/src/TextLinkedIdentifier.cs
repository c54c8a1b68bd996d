using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace ElmeLix
{
    /// <summary>
    /// Link data whose client checks what is typed as plain text.
    /// </summary>
    internal class TextLidData : LidData
    {
        public TextLidData(LinkedIdentifierList list, SourcePoint startPoint, SourcePoint endPoint, ITextLinkClient client) :
            base(list, startPoint, endPoint, client)
        {
        }

        public TextLidData(LinkedIdentifierList list, SourcePoint startPoint, SourcePoint endPoint, Propagation propagation, bool isNavField, ITextLinkClient client) :
            base(list, startPoint, endPoint, propagation, isNavField, client)
        {
        }
    }

    /// <summary>
    /// A link of plain text; its data keeps the kind.
    /// </summary>
    class TextLinkedIdentifier : LinkedIdentifier
    {
        public TextLinkedIdentifier(TextLidData data)
            : base(data)
        {
        }

        public override LidData GetData()
        {
            LidData data = base.GetData();
            return new TextLidData(data.List, data.Start, data.End, data.Propagation, data.IsNavField, (ITextLinkClient)data.Client);
        }
    }
}
