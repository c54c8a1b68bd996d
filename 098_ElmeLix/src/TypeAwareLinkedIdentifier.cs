using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace ElmeLix
{
    /// <summary>
    /// Link data whose client checks what is typed as the name of a type.
    /// </summary>
    internal class TypeAwareLidData : LidData
    {
        public TypeAwareLidData(LinkedIdentifierList list, SourcePoint startPoint, SourcePoint endPoint, ITypeLinkClient client) :
            base(list, startPoint, endPoint, client)
        {
        }

        public TypeAwareLidData(LinkedIdentifierList list, SourcePoint startPoint, SourcePoint endPoint, Propagation propagation, bool isNavField, ITypeLinkClient client) :
            base(list, startPoint, endPoint, propagation, isNavField, client)
        {
        }
    }

    /// <summary>
    /// A link of a type's name; its data keeps the kind, so a link made again from it (as the
    /// undo of its removal does) is one of a type's name too.
    /// </summary>
    class TypeAwareLinkedIdentifier : LinkedIdentifier
    {
        public TypeAwareLinkedIdentifier(TypeAwareLidData data)
            : base(data)
        {
        }

        public override LidData GetData()
        {
            LidData data = base.GetData();
            return new TypeAwareLidData(data.List, data.Start, data.End, data.Propagation, data.IsNavField, (ITypeLinkClient)data.Client);
        }
    }
}
