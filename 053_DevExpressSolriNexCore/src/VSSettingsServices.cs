using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the host's settings (SolriNex.VSSettings).
	/// </summary>
	public sealed class VSSettingsServices : Service
	{
		internal VSSettingsServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "VSSettings"; }
		}
	}
}
