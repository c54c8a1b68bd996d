using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.TextManager.Interop;
using DevExpress.SolriNex.Win32;
using DevExpress.SolriNex.Diagnostics.TextViews;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Handles subclassing a single VS editor window.
	/// </summary>
	internal sealed class TextEditPaneSubClasser
	{
		/// <summary>
		/// The constructor accepts only windows of this class.
		/// </summary>
		private const string CLASS_NAME = "VsTextEditPane";
		private const int GIMME_FOCUS = 1066;
		private HWND _Handle;
		private bool _Enabled;
		private PreWindowProcEventHandler _PreWindowProc;
		private PostWindowProcEventHandler _PostWindowProc;
		/// <summary>
		/// Kept in a field so the delegate passed to native code is not garbage collected while the
		/// window still calls it.
		/// </summary>
		private WindowProc _WindowProc;
		private IntPtr _OldWindowProc;
		private PaneTarget _PaneTarget;
		private const int GWL_WNDPROC = -4;

		// WndProc
		/// <summary>
		/// This is the user32.dll declaration used for setting the address of the WndProc.
		/// </summary>
		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		private static extern IntPtr SetWindowLong(IntPtr hWnd, int nIndex, IntPtr dwNewLong);

		/// <summary>
		/// This is the user32.dll declaration that is used for setting the address of the new WndProc.
		/// </summary>
		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		private static extern IntPtr SetWindowLong(IntPtr hWnd, int nIndex, WindowProc dwNewLong);

		/// <summary>
		/// This is the user32.dll declaration used for passing messages off to another WndProc.
		/// </summary>
		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		private static extern IntPtr CallWindowProc(IntPtr lpPrevWndFunc, IntPtr hWnd, int uMsg, IntPtr wParam, IntPtr lParam);

		#region Native Pass-Through Methods
		private delegate IntPtr WindowProc(IntPtr hWnd, int uMsg, IntPtr wParam, IntPtr lParam);
		public TextEditPaneSubClasser(HWND handle)
		{
			if (handle.IsEmpty)
				throw new ArgumentException("Handle cannot be empty.", "handle");
			if (handle.ClassName != CLASS_NAME)
				throw new ArgumentException(string.Format("Class name of handle must be '{0}'.", CLASS_NAME), "handle");
			_Handle = handle;
			Hook();
		}

		private IntPtr WndProc(IntPtr hWnd, int uMsg, IntPtr wParam, IntPtr lParam)
		{
			// Guards against messages that arrive before Hook has stored the previous window
			// procedure.
			if ((_WindowProc == null || _OldWindowProc == IntPtr.Zero) && _PaneTarget == null)
				throw new InvalidOperationException("TextEditPaneSubClasser.WndProc called before hooking was completed.");

			// Emit "before destroy" message before calling old wndproc because
			// it may destroy the component we expect to be there.
			if (uMsg == (int)WindowMessage.WM_DESTROY)
				EventNexus.OnVsTextEditPaneBeforeDestroy(_Handle);

			// Allow the consumer to interrupt the message first.
			IntPtr result = IntPtr.Zero;
			bool cancelDefault = false;

			// If a pre-handler sets cancelDefault, both the original window procedure and the
			// post-handlers are skipped, and its result is returned.
			if (Enabled)
				OnPreWindowProc
					(
					hWnd,
					(WindowMessage)uMsg,
					wParam,
					lParam,
					ref result,
					ref cancelDefault
					);
			// Pass addresses of pointers so that users may modify them
			if (!cancelDefault)
			{
				result = _PaneTarget != null ? _PaneTarget.CallPrevious(hWnd, uMsg, wParam, lParam) : CallOldWindowProc(hWnd, uMsg, wParam, lParam);
				if (Enabled)
					OnPostWindowProc
						(
						hWnd,
						(WindowMessage)uMsg,
						wParam,
						lParam,
						ref result
						);
			}
			//Register the text view when the window is created
			if (uMsg == (int)WindowMessage.WM_CREATE)
			{
				// Creation is still reported to EventNexus even before SolriNex is initialized;
				// only registration waits for initialization.
				if(SolriNex.Initialized)
					SolriNex.TextViews.RegisterIfValid(this);
				EventNexus.OnVsTextEditPaneCreate(_Handle);
			}
			// WM_NCDESTROY is the last message a window receives, so this is where the hook is
			// removed and the manager entry dropped.
			if (uMsg == (int)WindowMessage.WM_NCDESTROY)
			{
				EventNexus.OnVsTextEditPaneDestroy(_Handle);
				Unhook();
			}
			return result;
		}

		private void Hook()
		{
			// Hooking twice would chain this procedure onto itself.
			if (_WindowProc != null)
				return;

			_WindowProc = new WindowProc(WndProc);
			try
			{
				_OldWindowProc = SetWindowLong((IntPtr)_Handle, GWL_WNDPROC, _WindowProc);
			}
			catch (TypeLoadException)
			{
				// A host without user32 (Mono) cannot subclass the pane: its messages are taken
				// from its window target instead, the pane being a Windows Forms control there.
				_WindowProc = null;
				System.Windows.Forms.Control pane = System.Windows.Forms.Control.FromHandle((IntPtr)_Handle);
				if (pane != null)
					_PaneTarget = new PaneTarget(this, pane);
			}
		}

		/// <summary>
		/// The pane's window target while it is hooked where user32 is missing: each message goes
		/// through WndProc, which hands it on to the target the pane had before.
		/// </summary>
		private sealed class PaneTarget : System.Windows.Forms.IWindowTarget
		{
			private readonly TextEditPaneSubClasser _Owner;
			private readonly System.Windows.Forms.Control _Pane;
			private readonly System.Windows.Forms.IWindowTarget _Previous;
			public PaneTarget(TextEditPaneSubClasser owner, System.Windows.Forms.Control pane)
			{
				_Owner = owner;
				_Pane = pane;
				_Previous = pane.WindowTarget;
				pane.WindowTarget = this;
			}
			public void OnHandleChange(IntPtr newHandle)
			{
				_Previous.OnHandleChange(newHandle);
			}
			public void OnMessage(ref System.Windows.Forms.Message m)
			{
				m.Result = _Owner.WndProc(m.HWnd, m.Msg, m.WParam, m.LParam);
			}
			public IntPtr CallPrevious(IntPtr hWnd, int uMsg, IntPtr wParam, IntPtr lParam)
			{
				System.Windows.Forms.Message message = System.Windows.Forms.Message.Create(hWnd, uMsg, wParam, lParam);
				_Previous.OnMessage(ref message);
				return message.Result;
			}
			public void Restore()
			{
				_Pane.WindowTarget = _Previous;
			}
		}

		private void Unhook()
		{
			if (_PaneTarget != null)
			{
				_PaneTarget.Restore();
				_PaneTarget = null;
				TextEditPaneSubClassManager.RemoveSubClass((IntPtr)_Handle);
			}
			if (_WindowProc == null)
				return;
			// Restores the previous procedure before the delegate reference is released.
			SetWindowLong((IntPtr)_Handle, GWL_WNDPROC, _OldWindowProc);
			_WindowProc = null;
			_OldWindowProc = IntPtr.Zero;
			TextEditPaneSubClassManager.RemoveSubClass((IntPtr)_Handle);
		}

		private IntPtr CallOldWindowProc(IntPtr hWnd, int uMsg, IntPtr wParam, IntPtr lParam)
		{
			IntPtr result = IntPtr.Zero;
			int retryCount = 0;
			bool retry = true;
			// Managed exceptions from the call are logged and the call is retried, up to 5
			// attempts in all.
			while (retry && retryCount < 5 /* arbitrary retry limit */)
			{
				try
				{
					retry = false;
					result = CallWindowProc(_OldWindowProc, hWnd, uMsg, wParam, lParam);
				}
				catch (Exception ex)
				{
					Log.SendException(ex);
					retryCount++;
					retry = true;
				}
			}
			// After 5 failed attempts the message is answered with zero.
			if (retryCount == 5)
				result = IntPtr.Zero;
			return result;
		}
		#endregion

		#region Event Handlers

		private void OnPreWindowProc(IntPtr hWnd, WindowMessage uMsg,
			IntPtr wParam, IntPtr lParam, ref IntPtr lResult, ref bool cancelDefault)
		{
			if (_PreWindowProc != null)
				_PreWindowProc(hWnd, uMsg, wParam, lParam, ref lResult, ref cancelDefault);
		}

		private void OnPostWindowProc(IntPtr hWnd, WindowMessage uMsg,
			IntPtr wParam, IntPtr lParam, ref IntPtr lResult)
		{
			if (_PostWindowProc != null)
				_PostWindowProc(hWnd, uMsg, wParam, lParam, ref lResult);
		}

		public event PreWindowProcEventHandler PreWindowProc
		{
			// The Synchronized attribute locks on the instance for each add and remove.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				_PreWindowProc += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				_PreWindowProc -= value;
			}
		}

		public event PostWindowProcEventHandler PostWindowProc
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				_PostWindowProc += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				_PostWindowProc -= value;
			}
		}
		#endregion

		/// <summary>
		/// Enables message dispatching via events.
		/// </summary>
		public void Enable()
		{
			_Enabled = true;
		}

		/// <summary>
		/// Disables message dispatching via events.
		/// (The initial ctor message still fires.)
		/// </summary>
		public void Disable()
		{
			_Enabled = false;
		}

		/// <summary>
		/// Gets whether the subclass is subclassing
		/// </summary>
		public bool Enabled
		{
			get { return _Enabled; }
			set { _Enabled = value; }
		}

		/// <summary>
		/// The underlying window's handle.
		/// </summary>
		public HWND Handle
		{
			get { return _Handle; }
		}
	}

	internal static class TextEditPaneSubClassManager
	{
		/// <summary>
		/// Maps each window handle to its single subclasser. The dictionary is created lazily and
		/// set back to null when it becomes empty.
		/// </summary>
		private static System.Collections.Generic.Dictionary<IntPtr, TextEditPaneSubClasser> g_SubClasses;
		private static object g_Lock = new object();

		public static TextEditPaneSubClasser GetSubClass(IntPtr handle)
		{
			lock (g_Lock)
			{
				// Creating the dictionary falls through to add the first entry for this handle.
				if (g_SubClasses == null)
					g_SubClasses = new System.Collections.Generic.Dictionary<IntPtr, TextEditPaneSubClasser>();
				else if (g_SubClasses.ContainsKey(handle))
					return g_SubClasses[handle];
				// The constructor hooks the window immediately and throws for an empty handle or
				// the wrong window class; in that case nothing is added.
				TextEditPaneSubClasser subClass = new TextEditPaneSubClasser((HWND)handle);
				g_SubClasses.Add(handle, subClass);
				return subClass;
			}
		}

		public static void RemoveSubClass(IntPtr handle)
		{
			lock (g_Lock)
			{
				if (g_SubClasses == null)
					return;
				if (!g_SubClasses.ContainsKey(handle))
					return;
				g_SubClasses.Remove(handle);
				if (g_SubClasses.Count == 0)
					g_SubClasses = null;
			}
		}
	}
}
