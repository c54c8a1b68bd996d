using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the assemblies of the core and its plug-ins (SolriNex.Assembly).
	/// </summary>
	public sealed class AssemblyServices : Service
	{
		internal AssemblyServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "Assembly"; }
		}
	}
}
