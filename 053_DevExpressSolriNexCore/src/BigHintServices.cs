using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the big hints (SolriNex.BigHint): the preferences of the
	/// Hinting\Big Hints options page.
	/// </summary>
	public sealed class BigHintServices : FeatureHintServices
	{
		internal BigHintServices() : base("Big Hints", "BigHints")
		{
		}

		protected internal override string Name
		{
			get { return "BigHint"; }
		}

		/// <summary>
		/// True when the hint may still be shown: it has text, was not dismissed and is under its
		/// display limit.
		/// </summary>
		public bool HintIsEnabled(DevExpress.SolriNex.PlugInCore.BigHint hint)
		{
			return hint != null && hint.CanDisplay();
		}

		/// <summary>
		/// The hint laid out to be shown, not shown yet; null when it may not be shown (any more).
		/// </summary>
		public MessageHintBase RequestHint(DevExpress.SolriNex.PlugInCore.BigHint hint)
		{
			return HintIsEnabled(hint) ? hint.RequestHint() : null;
		}

		/// <summary>
		/// Shows a hint with the title and text at the caret of the active view; null when there is
		/// no view.
		/// </summary>
		public MessageHintBase ShowAtCaret(string title, string text)
		{
			DevExpress.SolriNex.PlugInCore.BigHint hint = new DevExpress.SolriNex.PlugInCore.BigHint();
			hint.Title = title;
			hint.Text = text;
			return hint.ShowAt(SolriNex.Caret.Line, SolriNex.Caret.Offset);
		}
	}
}
