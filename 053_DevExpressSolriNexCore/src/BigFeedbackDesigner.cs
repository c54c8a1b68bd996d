/*
 * Gives the designed BigFeedback component one "Test" designer verb, which shows the component
 * over the window whose handle SolriNex.IDE.Handle returns.
 */
using System;
using System.Drawing.Design;
using DevExpress.SolriNex.Win32;
using System.ComponentModel.Design;

namespace DevExpress.SolriNex.Core
{
    class BigFeedbackDesigner : ComponentDesigner
    {
        DesignerVerbCollection _Verbs;

        private void OnTest(object aSender, EventArgs ea)
        {
            BigFeedback feedback = (BigFeedback)Component;
            feedback.Show((HWND)SolriNex.IDE.Handle);
        }

        public override DesignerVerbCollection Verbs
        {
            get
            {
                // The verb collection is built on the first read, and that same instance is
                // returned on every later read.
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
