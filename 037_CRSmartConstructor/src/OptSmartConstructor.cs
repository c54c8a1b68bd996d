using DevExpress.SolriNex.Core;

namespace CR_SmartConstructor
{
	/// <summary>
	/// Options page under Editor\Code Style: a property grid over the SmartConstructorOptions (SettingsGridOptionsPage).
	/// </summary>
	public class OptSmartConstructor : SettingsGridOptionsPage<SmartConstructorOptions>
	{
		public OptSmartConstructor()
			: base(SmartConstructorOptions.Load, (options, storage) => options.Save(storage), () => SmartConstructorOptions.Default)
		{
		}

		public static string GetCategory()
		{
			return @"Editor\Code Style";
		}

		public static string GetPageName()
		{
			return "Smart Constructor";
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
		public static SmartConstructorOptions LoadOptions()
		{
			using (DecoupledStorage storage = Storage)
				return SmartConstructorOptions.Load(storage);
		}
	}
}
