using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the Intellassist suggestions (SolriNex.Intellassist).
	/// </summary>
	public sealed class IntellassistServices : Service
	{
		internal IntellassistServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "Intellassist"; }
		}
	}
}
