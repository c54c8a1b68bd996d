/*
 * Design-time designer for a BigHint component that offers one "Test" verb; choosing it builds a
 * MessageHint from the component's title, text and user-guide page, lays it out and shows it at
 * the current mouse position.
 */
using System;
using System.Drawing;

using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Windows.Forms;

using DevExpress.SolriNex.Core;

namespace DevExpress.SolriNex.PlugInCore
{
  internal class BigHintDesigner : ComponentDesigner
  {
    DesignerVerbCollection _Verbs;

    void OnTest(object aSender, EventArgs ea)
    {
      
      BigHint hint = (BigHint)Component;

      Point showAt = Cursor.Position;
     
      MessageHint messageHint = MessageHint.Create(showAt, hint.Title, hint.Text, hint.UserGuidePage);
      messageHint.BestLayout();
      messageHint.Show();
    }

    public override DesignerVerbCollection Verbs
    {
      get
      {
        // The verb collection is built on first request and the same instance is returned
        // afterwards.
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
