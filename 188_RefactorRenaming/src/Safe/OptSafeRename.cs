using DevExpress.SolriNex.Core;

namespace Refactor_Renaming.Safe
{
	/// <summary>
	/// Options page under Editor\Refactoring: a property grid over the SafeRenameOptions (SettingsGridOptionsPage).
	/// </summary>
	public class OptSafeRename : SettingsGridOptionsPage<SafeRenameOptions>
	{
		public OptSafeRename()
			: base(SafeRenameOptions.LoadFrom, (options, storage) => options.Save(storage), () => SafeRenameOptions.Default)
		{
		}

		public static string GetCategory()
		{
			return @"Editor\Refactoring";
		}

		public static string GetPageName()
		{
			return "Safe Rename";
		}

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

		/// <summary>
		/// The storage is disposed once the options are read.
		/// </summary>
		public static SafeRenameOptions LoadOptions()
		{
			using (DecoupledStorage storage = Storage)
				return SafeRenameOptions.LoadFrom(storage);
		}
	}
}
