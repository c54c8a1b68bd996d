/*
 * Five VSSettings subclasses that differ only in the Category and Page they return, which together
 * pick one of the host's option pages; all share the category Environment.
 */
namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The host's Environment option pages that EnvironmentSettings hands out; each names its page.
	/// </summary>
	public class EnvironmentGeneralSettings : VSSettings
	{
		/// <summary>
		/// Internal constructor: only this assembly creates these page objects.
		/// </summary>
		internal EnvironmentGeneralSettings() { }

		protected override string Category { get { return "Environment"; } }
		protected override string Page { get { return "General"; } }
	}

	public class EnvironmentDocumentsSettings : VSSettings
	{
		internal EnvironmentDocumentsSettings() { }

		protected override string Category { get { return "Environment"; } }
		protected override string Page { get { return "Documents"; } }
	}

	public class EnvironmentHelpSettings : VSSettings
	{
		internal EnvironmentHelpSettings() { }

		protected override string Category { get { return "Environment"; } }
		protected override string Page { get { return "Help"; } }
	}

	public class EnvironmentKeyboardSettings : VSSettings
	{
		internal EnvironmentKeyboardSettings() { }

		protected override string Category { get { return "Environment"; } }
		protected override string Page { get { return "Keyboard"; } }
	}

	public class EnvironmentProjectsAndSolutionSettings : VSSettings
	{
		internal EnvironmentProjectsAndSolutionSettings() { }

		protected override string Category { get { return "Environment"; } }
		/// <summary>
		/// The page name is one word with a lower-case "and", unlike the class name.
		/// </summary>
		protected override string Page { get { return "ProjectsandSolution"; } }
	}
}
