using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the action hints' settings (SolriNex.ActionHint).
	/// </summary>
	public sealed class ActionHintServices : Service
	{
		internal ActionHintServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "ActionHint"; }
		}
	}
}
