using System.ComponentModel;
using DevExpress.SolriNex.Win32;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// A plug-in's big feedback: its Text shown large for a moment, centred over the active text
	/// view or over a window (SolriNex.Hints.ShowBigFeedback).
	/// </summary>
	[Designer(typeof(BigFeedbackDesigner)), ToolboxItem(true)]
	public class BigFeedback : Component
	{
		private string _Text = string.Empty;

		public BigFeedback()
		{
		}

		public BigFeedback(IContainer container)
		{
			container.Add(this);
		}

		public void Show()
		{
			SolriNex.Hints.ShowBigFeedback(_Text);
		}

		public void Show(HWND window)
		{
			SolriNex.Hints.ShowBigFeedback(window, _Text);
		}

		[Category("Appearance"), Description("The text the feedback shows."), DefaultValue("")]
		public string Text
		{
			get { return _Text; }
			set { _Text = value != null ? value : string.Empty; }
		}
	}
}
