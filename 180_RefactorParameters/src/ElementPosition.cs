namespace Refactor_Parameters
{
    using System;
    using System.ComponentModel;
    using DevExpress.SolriNex.Core;
    using DevExpress.SolriNex.PlugInCore;
    using DevExpress.SolriNex.StructuralParser;
    using DevExpress.SolriNex.UserControls;
    using DevExpress.Refactor;
    using DevExpress.Refactor.Core;

    /// <summary>
    /// Defines the element position within the structure 
    /// </summary>
    public enum ElementPosition
    {
        /// <summary>
        /// Single element,  Add Braces
        /// </summary>
        Single,

        /// <summary>
        /// Multi-element, Get to the Left Brace. 
        /// </summary>
        Left,

        /// <summary>
        /// Multi-element, Get to the Right Brace. 
        /// </summary>
        Right,
    }
}
