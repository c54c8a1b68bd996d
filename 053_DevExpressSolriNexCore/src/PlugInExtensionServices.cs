using System;
using System.Collections.Generic;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the plug-in extensions (SolriNex.PlugInExtensions): each registered
	/// extension is filed under its category ("CodeMod", "Refactoring", "Intellassist" ...), in
	/// the order it registered.
	/// </summary>
	public sealed class PlugInExtensionServices : Service
	{
		readonly Dictionary<string, List<PlugInExtension>> _Extensions = new Dictionary<string, List<PlugInExtension>>();

		internal PlugInExtensionServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "PlugInExtensions"; }
		}

		public void Register(PlugInExtension extension)
		{
			List<PlugInExtension> extensions;
			if (!_Extensions.TryGetValue(extension.Category, out extensions))
			{
				extensions = new List<PlugInExtension>();
				_Extensions.Add(extension.Category, extensions);
			}
			if (!extensions.Contains(extension))
				extensions.Add(extension);
		}

		public void Unregister(PlugInExtension extension)
		{
			List<PlugInExtension> extensions;
			if (_Extensions.TryGetValue(extension.Category, out extensions))
				extensions.Remove(extension);
		}

		/// <summary>
		/// The extensions registered under the category; empty when there are none.
		/// </summary>
		public PlugInExtension[] this[string category]
		{
			get
			{
				List<PlugInExtension> extensions;
				if (!_Extensions.TryGetValue(category, out extensions))
					return new PlugInExtension[0];
				return extensions.ToArray();
			}
		}
	}
}
