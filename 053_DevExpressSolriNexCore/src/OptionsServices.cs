using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the options pages and their storage (SolriNex.Options).
	/// </summary>
	public sealed class OptionsServices : Service
	{
		internal OptionsServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "Options"; }
		}
	}
}
