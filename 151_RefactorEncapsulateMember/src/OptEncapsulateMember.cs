/*
 * The generic grid page receives three delegates from this class:
 * EncapsulateMemberOptions.LoadFrom to read, a lambda calling Save to write, and Default to reset.
 * This class adds only the category, page name and a static way to open the page's storage.
 */
using DevExpress.SolriNex.Core;

namespace Refactor_EncapsulateMember
{
	/// <summary>
	/// Options page under Editor\Refactoring: a property grid over the EncapsulateMemberOptions (SettingsGridOptionsPage).
	/// </summary>
	public class OptEncapsulateMember : SettingsGridOptionsPage<EncapsulateMemberOptions>
	{
		public OptEncapsulateMember()
			: base(EncapsulateMemberOptions.LoadFrom, (options, storage) => options.Save(storage), () => EncapsulateMemberOptions.Default)
		{
		}

		public static string GetCategory()
		{
			return @"Editor\Refactoring";
		}

		public static string GetPageName()
		{
			return "Encapsulate Member";
		}

		/// <summary>
		/// A new storage on each get, named by category and page. The caller should dispose it.
		/// </summary>
		public static DecoupledStorage Storage
		{
			get { return SolriNex.Options.GetStorage(GetCategory(), GetPageName()); }
		}

		public override string Category
		{
			get { return GetCategory(); }
		}

		public override string PageName
		{
			get { return GetPageName(); }
		}
	}
}
