using System;
using System.Windows.Forms;

namespace DevExpress.SolriNex.UserControls
{
	/// <summary>
	/// A browser control that shows an HTML text and tells its owner of a click on an element of
	/// the page (ReturnValue false keeps the browser from following a link).
	/// </summary>
	public class CRWebBrowser : UserControl
	{
		private WebBrowser _Browser;

		public event WebBrowserElementEventHandler WebBrowserElementEvent;

		public CRWebBrowser()
		{
			_Browser = new WebBrowser();
			_Browser.Dock = DockStyle.Fill;
			_Browser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(Browser_DocumentCompleted);
			Controls.Add(_Browser);
		}

		private string _HTML = string.Empty;

		/// <summary>
		/// The page the browser shows, as it was given (the browser loads it in the background).
		/// </summary>
		public string HTML
		{
			get { return _HTML; }
			set
			{
				_HTML = value;
				_Browser.DocumentText = value;
			}
		}

		/// <summary>
		/// Goes to the url; newWindow opens it in a window of its own.
		/// </summary>
		public void Navigate(string url, bool newWindow)
		{
			_Browser.Navigate(url, newWindow);
		}

		public void Reload()
		{
			_Browser.Refresh();
		}

		private void Browser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
		{
			HtmlDocument document = _Browser.Document;
			if (document != null)
				document.Click += new HtmlElementEventHandler(Document_Click);
		}

		private void Document_Click(object sender, HtmlElementEventArgs e)
		{
			if (WebBrowserElementEvent == null)
				return;
			WebBrowserElementEventArgs ea = new WebBrowserElementEventArgs(e.EventType, _Browser.Document.GetElementFromPoint(e.ClientMousePosition));
			WebBrowserElementEvent(this, ea);
			e.ReturnValue = ea.ReturnValue;
		}
	}
}
