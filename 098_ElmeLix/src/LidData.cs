/*
 * Carries the data for one linked identifier: its owning list, start and end points, client,
 * propagation and nav-field flag, all fixed at construction. The constructors chain together: the
 * four-argument one defaults propagation to None, and the five-argument one defaults isNavField to
 * false. Unlike ClosedFileLid, a true isNavField here does not force Descending propagation.
 */
using System.Collections.Generic;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace ElmeLix
{
    internal class LidData
    {
        private LinkedIdentifierList m_List;
        private SourcePoint m_Start;
        private SourcePoint m_End;
        private ILinkClient m_Client;
        private Propagation _Propagation;
        private bool _IsNavField;

        public LidData(LinkedIdentifierList list, SourcePoint startPoint, SourcePoint endPoint, ILinkClient client) :
            this(list, startPoint, endPoint, Propagation.None, client)
        {
        }

        public LidData(LinkedIdentifierList list, SourcePoint startPoint, SourcePoint endPoint, Propagation propagation, ILinkClient client) :
                                                                this(list, startPoint, endPoint, propagation, false, client)
        {
        }

        public LidData(LinkedIdentifierList list, SourcePoint startPoint, SourcePoint endPoint, Propagation propagation, bool isNavField, ILinkClient client)
        {
            m_List = list;
            m_Start = startPoint;
            m_End = endPoint;
            m_Client = client;
            _Propagation = propagation;
            _IsNavField = isNavField;
        }

        /// <summary>
        /// The document is looked up through the stored list on every access, so it needs a
        /// non-null list.
        /// </summary>
        public TextDocument TextDocument { get { return m_List.TextDocument; } }

        public LinkedIdentifierList List { get { return m_List; } }

        public SourcePoint Start { get { return m_Start; } }

        public SourcePoint End { get { return m_End; } }

        public Propagation Propagation { get { return _Propagation; } }

        public bool IsNavField { get { return _IsNavField; } }

        public ILinkClient Client { get { return m_Client; } }

    }
}
