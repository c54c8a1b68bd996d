using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the keyboard and its bindings (SolriNex.Key).
	/// </summary>
	public sealed class KeyboardServices : Service
	{
		internal KeyboardServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "Key"; }
		}
	}
}
