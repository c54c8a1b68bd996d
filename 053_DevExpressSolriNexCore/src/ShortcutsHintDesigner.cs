/*
 * Gives a ShortcutsHint component a "Test" designer verb, which passes the designed hint to
 * SolriNex.Hints.ShowShortcutsHint with both flags set to true.
 */
using System;
using System.ComponentModel.Design;

namespace DevExpress.SolriNex.Core
{
    class ShortcutsHintDesigner : ComponentDesigner
    {
        DesignerVerbCollection _Verbs;

        private void OnTest(object aSender, EventArgs ea)
        {
            ShortcutsHint hint = (ShortcutsHint)Component;
            SolriNex.Hints.ShowShortcutsHint(hint, true, true);
        }

        public override DesignerVerbCollection Verbs
        {
            get
            {
                // The verb collection is created on the first read and then reused.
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
