using System.Collections.ObjectModel;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// A list of plug-in extensions (providers of one kind).
	/// </summary>
	public class PlugInExtensionCollection : Collection<PlugInExtension>
	{
	}
}
