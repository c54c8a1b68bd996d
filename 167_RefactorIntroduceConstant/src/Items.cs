/*
 * Enums naming where a C++ constant may be placed and which kind of constant is introduced.
 */
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.SolriNex.PlugInCore;

namespace Refactor_IntroduceConstant
{
    public enum CPPConstantLocation
    {
        /// <summary>
        /// None is the zero value, so an unset field of this type reads as None.
        /// </summary>
        None,
        Class,
        Global,
        Macro
    }

    public enum IntroduceConstantType
    {
        Local,
        Usial
    }
}
