using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the plug-in extensions (SolriNex.PlugInExtensions).
	/// </summary>
	public sealed class PlugInExtensionServices : Service
	{
		internal PlugInExtensionServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "PlugInExtensions"; }
		}
	}
}
