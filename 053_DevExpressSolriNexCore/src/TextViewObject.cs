using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.TextManager.Interop;
using DevExpress.ZenmeRix.Win32;
using DevExpress.SolriNex.Common;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Base of the parts of a text view that work on its editor view and buffer (its painter and
	/// its lines).
	/// </summary>
	public class TextViewObject : DisposableObject
	{
		private TextView _TextView;

		protected TextViewObject(TextView view)
		{
			if (view == null)
				throw new ArgumentNullException("view");
			_TextView = view;
		}

		protected IVsTextLines GetBuffer()
		{
			return TextView.Buffer;
		}

		/// <summary>
		/// The topmost text layer of the editor view (the view as wrapped text and hidden regions
		/// show it), or null.
		/// </summary>
		protected IVsTextLayer GetTopLayer()
		{
			IVsLayeredTextView layeredView = TextView.VsTextView as IVsLayeredTextView;
			if (layeredView == null)
				return null;
			IVsTextLayer layer;
			if (HResult.Failed(layeredView.GetTopmostLayer(out layer)))
				return null;
			return layer;
		}

		/// <summary>
		/// The text of a line (1-based), read through lineData, without its line break; empty when
		/// the buffer cannot give it.
		/// </summary>
		protected string GetTextFromLineData(IVsTextLines buffer, int lineNumber, LINEDATA[] lineData)
		{
			if (HResult.Failed(buffer.GetLineData(lineNumber - 1, lineData, null)))
				return string.Empty;
			try
			{
				if (lineData[0].iLength <= 0 || lineData[0].pszText == IntPtr.Zero)
					return string.Empty;
				return Marshal.PtrToStringUni(lineData[0].pszText, lineData[0].iLength);
			}
			finally
			{
				buffer.ReleaseLineData(lineData);
			}
		}

		public TextView TextView
		{
			get { return _TextView; }
		}

		public TextDocument TextDocument
		{
			get { return _TextView.TextDocument; }
		}
	}
}
