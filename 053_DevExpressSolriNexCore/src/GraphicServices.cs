using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for drawing helpers (SolriNex.Graphics).
	/// </summary>
	public sealed class GraphicServices : Service
	{
		internal GraphicServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "Graphics"; }
		}
	}
}
