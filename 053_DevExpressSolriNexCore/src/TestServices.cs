using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the core's own tests (SolriNex.Test).
	/// </summary>
	public sealed class TestServices : Service
	{
		internal TestServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "Test"; }
		}
	}
}
