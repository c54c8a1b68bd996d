using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the regular expression aliases (SolriNex.RegEx).
	/// </summary>
	public sealed class RegExServices : Service
	{
		internal RegExServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "RegEx"; }
		}
	}
}
