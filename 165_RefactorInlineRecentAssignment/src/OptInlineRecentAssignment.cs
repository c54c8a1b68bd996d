using DevExpress.SolriNex.Core;

namespace Refactor_InlineRecentAssignment
{
	/// <summary>
	/// Options page under Editor\Refactoring: a property grid over the InlineRecentAssignmentOptions
	/// (SettingsGridOptionsPage).
	/// </summary>
	public class OptInlineRecentAssignment : SettingsGridOptionsPage<InlineRecentAssignmentOptions>
	{
		public OptInlineRecentAssignment()
			: base(InlineRecentAssignmentOptions.LoadFrom, (options, storage) => options.Save(storage), () => InlineRecentAssignmentOptions.Default)
		{
		}

		public static string GetCategory()
		{
			return @"Editor\Refactoring";
		}

		public static string GetPageName()
		{
			return "Inline Recent Assignment";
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
		public static InlineRecentAssignmentOptions LoadOptions()
		{
			using (DecoupledStorage storage = Storage)
				return InlineRecentAssignmentOptions.LoadFrom(storage);
		}
	}
}
