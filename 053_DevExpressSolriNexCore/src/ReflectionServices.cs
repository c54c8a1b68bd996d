using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for reflection helpers (SolriNex.Reflection).
	/// </summary>
	public sealed class ReflectionServices : Service
	{
		internal ReflectionServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "Reflection"; }
		}
	}
}
