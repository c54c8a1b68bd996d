using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using Xunit;
using Assert = Xunit.Assert;

namespace SolriNex.Tests.Core
{
	public class EditPaneTests
	{
		// The pointer moved over the editor by the window system reaches the core (053) through the edit pane's
		// hook as the editor's mouse move, and nothing is thrown in the host's message loop.
		[Fact]
		public void APointerMovedOverTheEditorReachesTheCore()
		{
			HostSession.Run("Pointer.cs", "class A\n{\n}\n", MovePointer);
		}
		static void MovePointer()
		{
			Control pane = Control.FromHandle(HostSession.Document.View.GetWindowHandle());
			int moves = 0;
			Exception thrown = null;
			EditorMouseEventHandler moved = delegate { moves++; };
			ThreadExceptionEventHandler failed = delegate(object sender, ThreadExceptionEventArgs e) { thrown = e.Exception; };
			EventNexus.EditorMouseMove += moved;
			Application.ThreadException += failed;
			try
			{
				// The editor takes its place in the main window once the startup has ended; the pointer goes to a point of
				// the pane that the window shows.
				HostSession.WaitFor(() => pane.Parent != null, 10);
				Cursor.Position = pane.PointToScreen(new Point(10, 10));
				HostSession.WaitFor(() => moves > 0, 10);
			}
			finally
			{
				EventNexus.EditorMouseMove -= moved;
				Application.ThreadException -= failed;
			}
			Assert.Null(thrown);
			Assert.True(moves > 0);
		}
	}
}
