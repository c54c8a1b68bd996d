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
    /// Defines a location within a list 
    /// </summary>
    public enum ParameterLocation
    {
        /// <summary>
        /// Defines the start of a parameter list
        /// </summary>
        Start,

        /// <summary>
        /// Defines the end of a parameter list
        /// </summary>
        End,
    }
}
