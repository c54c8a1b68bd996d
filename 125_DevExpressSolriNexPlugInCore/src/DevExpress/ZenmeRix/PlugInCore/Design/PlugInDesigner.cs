using System.Windows.Forms.Design;
using System.ComponentModel.Design;
using System.ComponentModel;

namespace DevExpress.ZenmeRix.PlugInCore.Design {
    /// <summary>
    /// These filters tie this designer's toolbox to items tagged ZenmeRix or ZenmeRixEvents.
    /// </summary>
    [ToolboxItemFilter("ZenmeRixEvents"), ToolboxItemFilter("ZenmeRix")]
    public class PlugInDesigner : ComponentDocumentDesigner {
    }
}
