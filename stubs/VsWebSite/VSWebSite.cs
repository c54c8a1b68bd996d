// Stand-in for the host's web site automation interop (see VsWebSite.Interop.csproj): interfaces the host
// implements for a web site project.
using EnvDTE;

namespace VsWebSite
{
	/// <summary>
	/// The automation object of a web site project (its Project.Object).
	/// </summary>
	public interface VSWebSite
	{
		AssemblyReferences References { get; }
		VSWebSiteEvents VSWebSiteEvents { get; }
	}

	/// <summary>
	/// The assembly references of a web site, counted from 1.
	/// </summary>
	public interface AssemblyReferences
	{
		AssemblyReference Item(object index);
		int Count { get; }
	}

	public interface AssemblyReference
	{
		string Name { get; }
		string FullPath { get; }
		string StrongName { get; }
		Project ContainingProject { get; }
		Project ReferencedProject { get; }
	}

	/// <summary>
	/// The events of a web site.
	/// </summary>
	public interface VSWebSiteEvents
	{
		AssemblyReferencesEvents AssemblyReferencesEvents { get; }
	}

	/// <summary>
	/// The source of a web site's reference events.
	/// </summary>
	public interface AssemblyReferencesEvents
	{
	}
}
