/*
 * Extends LidData with the names of an incoming formatter and an outgoing formatter. It uses the
 * four-argument base constructor, so propagation is None and the nav-field flag is false.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace ElmeLix
{
    internal class FormattableLidData : LidData
    {
        private string m_InFormatterName;
        private string m_OutFormatterName;
        public FormattableLidData(LinkedIdentifierList list, SourcePoint startPoint, SourcePoint endPoint, ILinkClient client, string inFormatterName, string outFormatterName) :
                                                          base(list, startPoint, endPoint, client)
        {
            m_InFormatterName = inFormatterName;
            m_OutFormatterName = outFormatterName;
        }

        public string InFormatterName { get { return m_InFormatterName; } }
        public string OutFormatterName { get { return m_OutFormatterName; } }
    }
}
