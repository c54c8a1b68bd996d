/*
 * Writes user info keys and values into the "Core" / "User Info" options storage, then asks the
 * string providers for the last name and the initials. Keys and Fields are parallel arrays: each
 * key's value sits at the same index.
 */
using DevExpress.SolriNex.Core;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;

namespace SolriNex.Tests.Strings
{
	public class UserInfoTests
	{
		// The user info plug-in, loaded from the system plug-ins, gives the fields kept on its options page.
		[Fact]
		public void TheUserInfoStringsComeFromTheFieldsOnItsPage()
		{
			HostSession.Run("UserInfo.cs", "class A\n{\n}\n", CheckUserInfo);
		}
		static void CheckUserInfo()
		{
			using (DecoupledStorage storage = DevExpress.SolriNex.Core.SolriNex.Options.GetStorage("Core", "User Info"))
			{
				storage.WriteStrings("Options", "Keys", new string[] { "First Name", "Last Name", "Middle Name" });
				// By index, First Name is Ada, Last Name is Lovelace and Middle Name is King.
				storage.WriteStrings("Options", "Fields", new string[] { "Ada", "Lovelace", "King" });
			}
			StringProviderServices strings = DevExpress.SolriNex.Core.SolriNex.Strings;
			Assert.Equal("Lovelace", strings.Get("GetUserLastName", ""));
			// Ada and King give "A.K.", so the last name is not part of the initials.
			Assert.Equal("A.K.", strings.Get("GetUserInitials", ""));
		}
	}
}
