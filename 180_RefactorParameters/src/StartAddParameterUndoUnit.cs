/*
 * An undo unit that marks the start of adding a parameter; it does nothing when executed and
 * supplies only a description.
 */
using System.Linq.Expressions;
using DevExpress.SolriNex.Interop.OLE.Helpers;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Core;

namespace Refactor_Parameters
{
    class StartAddParameterUndoUnit : UndoUnit
    {
        protected override void Execute()
        {
        }

        protected override UndoUnit ReverseUnit()
        {
            return null;
        }

        protected override string Description
        {
            get 
            { 
                // The description comes from the add-parameter UI resources, not from a literal
                // string.
                return DevExpress.Refactor.Core.UI.AddParameter.UndoDescription;
            }
        }
    }
}
