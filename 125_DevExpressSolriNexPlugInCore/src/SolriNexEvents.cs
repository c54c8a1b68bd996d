using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.PlugInCore
{
  /// <summary>
  /// Hidden from the toolbox and from editor completion. It adds no members to ZenmeRixEvents and
  /// only passes the container through.
  /// </summary>
  [ToolboxItem(false)]
  [EditorBrowsable(EditorBrowsableState.Never)]
  [Obsolete("Use DevExpress.ZenmeRix.PlugInCore.ZenmeRixEvents")]
  public class SolriNexEvents : DevExpress.ZenmeRix.PlugInCore.ZenmeRixEvents
  {
    public SolriNexEvents(IContainer container)
      : base(container)
    {
      container.Add(this);
    }

    public SolriNexEvents()
    {
    }

  }
}
