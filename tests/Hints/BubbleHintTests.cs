using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.SolriNex.Core.BubbleHints;
using Xunit;

namespace SolriNex.Tests.Hints
{
    public class BubbleHintTests
    {
        // The bubble hint manager points a hint at a control of an options page; a second hint takes the
        // place of the first, which fades out and closes, and a hint goes by itself after its time.
        [Fact]
        public void ANewBubbleHintReplacesTheOneShownAndGoesAfterItsTime() {
            using(Form page = new Form()) {
                Button button = new Button();
                button.Bounds = new Rectangle(20, 20, 100, 30);
                page.Controls.Add(button);
                page.Show();
                Application.DoEvents();

                BubbleHintInfo first = new BubbleHintInfo();
                first.Caption = "Embedding";
                first.Text = "Surrounds the selection with the embedding.";
                BubbleHintForm firstForm = BubbleHintManager.PointTo(button, first, true);
                Assert.True(firstForm.Visible);
                Assert.True(firstForm.Width > 0 && firstForm.Height > 0);

                BubbleHintInfo second = new BubbleHintInfo();
                second.Text = "Another one.";
                second.DisplayTime = 300;
                BubbleHintForm secondForm = BubbleHintManager.PointTo(button, second, true);
                Pump(() => firstForm.IsDisposed);
                Assert.True(firstForm.IsDisposed);
                Assert.False(secondForm.IsDisposed);

                Pump(() => secondForm.IsDisposed);
                Assert.True(secondForm.IsDisposed);
            }
        }

        static void Pump(Func<bool> done) {
            Stopwatch watch = Stopwatch.StartNew();
            while(!done() && watch.ElapsedMilliseconds < 5000) {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }
    }
}
