using System;
using System.Windows.Forms;

namespace DevExpress.SolriNex.UserControls
{
	/// <summary>
	/// Event arguments of an event of a page element that a browser raises, such as "click" on a
	/// link; ReturnValue false cancels the browser's own handling.
	/// </summary>
	public class WebBrowserElementEventArgs : EventArgs
	{
		private string _EventType;
		private HtmlElement _SrcElement;
		private bool _ReturnValue = true;

		public WebBrowserElementEventArgs(string eventType, HtmlElement srcElement)
		{
			_EventType = eventType;
			_SrcElement = srcElement;
		}

		public string EventType
		{
			get { return _EventType; }
		}

		public HtmlElement SrcElement
		{
			get { return _SrcElement; }
		}

		public bool ReturnValue
		{
			get { return _ReturnValue; }
			set { _ReturnValue = value; }
		}
	}
}
