/*
 * Registers five skins with SkinManager.Default, each created by a SkinBlobXmlCreator that is
 * given this assembly and the "SkinData." string.
 */
using DevExpress.ZenmeRix.Controls.Skins;
using DevExpress.ZenmeRix.Controls.Skins.Info;

namespace DevExpress.ZenmeRix.Controls.UserSkins {
	public class OfficeSkins {
		public static void Register() {
			// Only the skin name differs between the five calls; the prefix, assembly and trailing
			// null are the same in each.
			SkinManager.Default.RegisterSkin(new SkinBlobXmlCreator("Office 2007 Blue", "SkinData.", typeof(OfficeSkins).Assembly, null));
			SkinManager.Default.RegisterSkin(new SkinBlobXmlCreator("Office 2007 Black", "SkinData.", typeof(OfficeSkins).Assembly, null));
			SkinManager.Default.RegisterSkin(new SkinBlobXmlCreator("Office 2007 Silver", "SkinData.", typeof(OfficeSkins).Assembly, null));
			SkinManager.Default.RegisterSkin(new SkinBlobXmlCreator("Office 2007 Green", "SkinData.", typeof(OfficeSkins).Assembly, null));
			SkinManager.Default.RegisterSkin(new SkinBlobXmlCreator("Office 2007 Pink", "SkinData.", typeof(OfficeSkins).Assembly, null));
		}
	}
}
