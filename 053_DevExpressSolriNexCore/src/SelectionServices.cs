using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the active selection (SolriNex.Selection).
	/// </summary>
	public sealed class SelectionServices : Service
	{
		internal SelectionServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "Selection"; }
		}

		/// <summary>
		/// Selects from anchor to active in the host's document of the points (the caret ends at
		/// active).
		/// </summary>
		public void SelectRange(EnvDTE.TextPoint anchor, EnvDTE.TextPoint active)
		{
			EnvDTE.TextSelection selection = (EnvDTE.TextSelection)anchor.Parent.Selection;
			selection.MoveToPoint(anchor, false);
			selection.MoveToPoint(active, true);
		}
	}
}
