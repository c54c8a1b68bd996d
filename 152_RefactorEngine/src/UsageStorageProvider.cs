using DevExpress.SolriNex.Core;

namespace Refactor_Engine
{
	/// <summary>
	///  Returns a storage  appropriate for saving engine usage history.
	/// </summary>
	public sealed class UsageStorageProvider
	{
		/// <summary>
		/// Only static members; instances cannot be created.
		/// </summary>
		private UsageStorageProvider() { }

		static private string Catergory
		{
			get
			{
				return @"Editor" + @"\" + "Refactoring";
			}
		}

		static private string Name
		{
			get
			{ 
				return "Usage History";
			}
		}

		static public DecoupledStorage Storage
		{
			get
			{				
                // Resolved on every access under category Editor\Refactoring with the name "Usage
                // History".
                return SolriNex.Options.GetStorage(Catergory, Name);
			}
		}
	}
}
