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
    /// Defines which element of a method the caret is currently available over
    /// </summary>
    public enum CaretAvailabilityLocation
    {
        /// <summary>
        /// The caret is available over the first keyword in a method declaration
        /// </summary>
        FirstKeyword,

        /// <summary>
        /// The caret is available over the return type in a method declaration
        /// </summary>
        ReturnType,

        /// <summary>
        /// The caret is available over the method name in a method declaration
        /// </summary>
        MemberName,

        /// <summary>
        /// The caret is available over a parameter in a method declaration 
        /// </summary>
        Parameter,

        /// <summary>
        /// The caret is not available over a relevant item
        /// </summary>
        Undefined,
    }
}
