using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the host's editor (SolriNex.Editor).
	/// </summary>
	public sealed partial class EditorServices : Service
	{
		internal EditorServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "Editor"; }
		}

		/// <summary>
		/// True when the active text view owns the keyboard focus.
		/// </summary>
		public bool HasFocus
		{
			get
			{
				TextView view = SolriNex.TextViews.Active;
				return view != null && view.IsFocused;
			}
		}
	}
}
