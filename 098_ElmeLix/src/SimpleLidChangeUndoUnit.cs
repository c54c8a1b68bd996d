using DevExpress.SolriNex.Interop.OLE.Helpers;
using Microsoft.VisualStudio.OLE.Interop;

namespace ElmeLix
{
    /// <summary>
    /// The step of an edit that the linked identifiers made: undone and redone while the engine
    /// counts it as its own change, so the links do not pass it on again.
    /// </summary>
    class SimpleLidChangeUndoUnit : ParentUndoUnit, IOleParentUndoUnit
    {
        LinkedIdentifiersPlugIn _PlugIn;

        public SimpleLidChangeUndoUnit(LinkedIdentifiersPlugIn plugIn, string description)
            : base(description)
        {
            _PlugIn = plugIn;
        }

        void IOleUndoUnit.Do(IOleUndoManager pUndoManager)
        {
            _PlugIn.BeginChanges();
            try
            {
                Do(pUndoManager);
            }
            finally
            {
                _PlugIn.EndChanges();
            }
        }
    }

    /// <summary>
    /// The step of an edit passed on to the links of some lists; a multi-document container rolls
    /// back the steps of its own link.
    /// </summary>
    class PropogatingLidChangeUndoUnit : SimpleLidChangeUndoUnit
    {
        DevExpress.SolriNex.Core.ILinkedIdentifierList[] _Lists;

        public PropogatingLidChangeUndoUnit(LinkedIdentifiersPlugIn plugIn, DevExpress.SolriNex.Core.ILinkedIdentifierList[] lists, string description)
            : base(plugIn, description)
        {
            _Lists = lists;
        }

        public bool ContainsLink(DevExpress.SolriNex.Core.ILinkedIdentifier link)
        {
            if (link == null || _Lists == null)
                return false;
            return System.Array.IndexOf(_Lists, link.List) >= 0;
        }
    }
}
