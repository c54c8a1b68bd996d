/*
 * Defines the base class for plug-ins and a typed list of them. StandardPlugIn offers empty
 * InitializePlugIn and FinalizePlugIn hooks for subclasses. It calls InitializePlugIn from EndInit
 * only after the base EndInit has run, so setup code in an override runs once component
 * initialization has finished. StandardPlugInCollection stores plug-ins in an untyped inner list
 * and exposes typed add, remove, membership and index access.
 */
#pragma warning restore 1591
#pragma warning disable 1591
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections;
using System.ComponentModel.Design;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Extensions;
using DevExpress.ZenmeRix.PlugInCore;
using DevExpress.ZenmeRix.PlugInCore.Design;

namespace DevExpress.SolriNex.PlugInCore {
  [
  Designer(typeof(PlugInDesigner), typeof(System.ComponentModel.Design.IRootDesigner)),
  ToolboxItem(false)
  ]
  public class StandardPlugIn : ZenmeRixEvents, IPlugIn {
    virtual public void InitializePlugIn() { }
    virtual public void FinalizePlugIn() { }

    protected override void EndInit() {
      base.EndInit();
      InitializePlugIn();
    }
  }

  public class StandardPlugInCollection : CollectionBase {
    public void Add(StandardPlugIn aStandardPlugIn) {
      InnerList.Add(aStandardPlugIn);
    }
    public void Remove(StandardPlugIn aStandardPlugIn) {
      InnerList.Remove(aStandardPlugIn);
    }
    public bool Contains(StandardPlugIn aStandardPlugIn) {
      foreach (StandardPlugIn plugIn in this) {
        if (plugIn == aStandardPlugIn)
          return true;
      }
      return false;
    }
    public StandardPlugIn this[int aIndex] {
      get { return (StandardPlugIn)InnerList[aIndex]; }
    }
  }

}
