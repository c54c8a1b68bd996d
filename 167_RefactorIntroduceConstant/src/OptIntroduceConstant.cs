using DevExpress.SolriNex.Core;

namespace Refactor_IntroduceConstant
{
	/// <summary>
	/// Options page under Editor\Refactoring: a property grid over the IntroduceConstantOptions
	/// (SettingsGridOptionsPage).
	/// </summary>
	public class OptIntroduceConstant : SettingsGridOptionsPage<IntroduceConstantOptions>
	{
		public OptIntroduceConstant()
			: base(IntroduceConstantOptions.LoadFrom, (options, storage) => options.Save(storage), () => new IntroduceConstantOptions())
		{
		}

		public static string GetCategory()
		{
			return @"Editor\Refactoring";
		}

		public static string GetPageName()
		{
			return "Introduce Constant";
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
		public static IntroduceConstantOptions LoadOptions()
		{
			using (DecoupledStorage storage = Storage)
				return IntroduceConstantOptions.LoadFrom(storage);
		}
	}
}
