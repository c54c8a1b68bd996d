using System;
using System.Runtime.InteropServices;
using DevExpress.SolriNex.Common;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The completion list of a text view (TextView.Intellisense).
	/// </summary>
	public class TextViewIntellisense : DisposableObject
	{
		private TextView _TextView;

		public TextViewIntellisense(TextView textView)
		{
			if (textView == null)
				throw new ArgumentNullException("textView");
			_TextView = textView;
		}

		protected override void Dispose(bool disposing)
		{
			_TextView = null;
		}

		/// <summary>
		/// Dismisses the completion list the view shows, if any.
		/// </summary>
		public void Close()
		{
			Marshal.ThrowExceptionForHR(_TextView.VsTextView.UpdateCompletionStatus(null, 0));
		}
	}
}
