namespace Refactor_Parameters
{
    using System.ComponentModel;
    using DevExpress.SolriNex.Core;
    using DevExpress.SolriNex.PlugInCore;
    using DevExpress.SolriNex.StructuralParser;
    using DevExpress.SolriNex.UserControls;
    using DevExpress.Refactor;
    using DevExpress.Refactor.Core;

    /// <summary>
    /// Defines the type for BooleanToEnum processing
    /// </summary>
    public enum BooleanToEnumType
    {
        /// <summary>
        /// No BooleanToEnum processing is defined
        /// </summary>
        None,

        /// <summary>
        /// The BooleanToEnum processing type is applied to the field value parameter of the property
        /// </summary>
        Parameter,

        /// <summary>
        /// The BooleanToEnum processing type is applied to the return value of the property
        /// </summary>
        ReturnType
    }
}
