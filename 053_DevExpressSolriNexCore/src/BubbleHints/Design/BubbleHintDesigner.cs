/*
 * Adds two design-time verbs to a BubbleHintController component. Each verb builds a
 * BubbleHintInfo from the controller with "Test" as its text, and the second verb also sets "Test"
 * as the caption. Both verbs show the hint at the current cursor position through
 * BubbleHintManager.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel.Design;

namespace DevExpress.SolriNex.Core.BubbleHints.Design
{
    class BubbleHintDesigner : ComponentDesigner
    {
        DesignerVerbCollection _Verbs;

        private void OnTest(object aSender, EventArgs ea)
        {
            BubbleHintController controller = (BubbleHintController)Component;
            BubbleHintInfo info = new BubbleHintInfo(controller);
            info.Text = "Test";
            Point point = Cursor.Position;
            // Passing true shows the hint at once, and the returned form is not kept.
            BubbleHintManager.PointTo(point, info, true);
        }

        private void OnTestWithCaption(object aSender, EventArgs ea)
        {
            BubbleHintController controller = (BubbleHintController)Component;
            BubbleHintInfo info = new BubbleHintInfo(controller);
            info.Text = "Test";
            info.Caption = "Test";
            Point point = Cursor.Position;
            BubbleHintManager.PointTo(point, info, true);
        }

        public override DesignerVerbCollection Verbs
        {
            get
            {
                // Both verbs are created together on the first read and cached for later reads.
                if (_Verbs == null)
                {
                    _Verbs = new DesignerVerbCollection();
                    _Verbs.Add(new DesignerVerb("Test", new EventHandler(OnTest)));
                    _Verbs.Add(new DesignerVerb("TestWithCaption", new EventHandler(OnTestWithCaption)));
                }
                
                return _Verbs;
            }
        }
    }
}
