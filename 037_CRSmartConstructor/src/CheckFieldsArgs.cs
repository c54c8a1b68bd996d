/*
 * Bundles a list of available fields into one argument object. The constructor keeps the given
 * ArrayList reference, and the property can read it or swap it for another.
 */
namespace CR_SmartConstructor
{
    using System.Collections;
    using System.Windows.Forms;

    using DevExpress.SolriNex.Core;
    using DevExpress.SolriNex.Common;
    using DevExpress.SolriNex.StructuralParser;

    public class CheckFieldsArgs
    {
        private ArrayList _AvailableFields;

        public CheckFieldsArgs(ArrayList availableFields)
        {
            // Only the reference is stored, so changes the caller makes to that list show here
            // too.
            this._AvailableFields = availableFields;
        }

        public ArrayList AvailableFields
        {
            get { return this._AvailableFields; }
            set { _AvailableFields = value; }
        }
    }
}
