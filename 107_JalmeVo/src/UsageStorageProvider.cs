/*
 * Gives access to the options storage named "Usage History" in the Editor\Refactoring category.
 * The storage is looked up again on every read of Storage.
 */
using DevExpress.SolriNex.Core;

namespace JalmeVo
{
	public sealed class UsageStorageProvider
	{
		private UsageStorageProvider()
		{}

		private static string Catergory { get{ return @"Editor\Refactoring"; } }

		private static string Name { get{ return "Usage History"; } }

		public static DecoupledStorage Storage
		{
			get{ return SolriNex.Options.GetStorage(Catergory, Name); }
		}
	}
}
