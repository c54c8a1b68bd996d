/*
 * Design-time designer for an ActionHint component that offers one "Test" verb, which makes the
 * hint point to the current mouse position so it can be previewed in the designer.
 */
using System;
using System.Drawing;

using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;

using DevExpress.SolriNex.Core;

namespace DevExpress.SolriNex.PlugInCore.Design
{
  internal class ActionHintDesigner : ComponentDesigner
  {
    DesignerVerbCollection _Verbs;

    void OnTest(object aSender, EventArgs ea)
    {
       ActionHint hint = (ActionHint)Component;
       Point showAt = Cursor.Position;
       hint.PointTo(showAt);
    }
    
    public override DesignerVerbCollection Verbs
    {
      get
      {
        // The verb collection is built lazily once and reused.
        if (_Verbs == null)
        {
          _Verbs = new DesignerVerbCollection();
          _Verbs.Add(new DesignerVerb("Test", new EventHandler(OnTest)));
        }
        return _Verbs;
      }
    }

  }
}
