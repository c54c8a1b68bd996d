/*
 * Registers nineteen named skins with the default skin manager in one static call. Each skin name
 * is wrapped in a SkinBlobXmlCreator that also gets the same "SkinData." string, the assembly that
 * holds BonusSkins, and null as its last argument. The class keeps no state of its own, and every
 * registration goes into SkinManager.Default, so none of these skins is registered until Register
 * runs.
 */
namespace DevExpress.ZenmeRix.Controls.UserSkins {
    using System.Reflection;
    using DevExpress.ZenmeRix.Controls.Skins;
    using DevExpress.ZenmeRix.Controls.Skins.Info;

    /// <summary>
    /// Has no instance members; it only hosts Register and supplies the assembly that every creator
    /// receives.
    /// </summary>
    public class BonusSkins {
        /// <summary>
        /// Calls RegisterSkin once per name, in the order listed, with no duplicate checks or error
        /// handling here, so an exception from any call stops the registrations after it.
        /// </summary>
        public static void Register() {
            // typeof(BonusSkins).Assembly is the same assembly on every line, so all skins share
            // one source assembly and the same "SkinData." argument and differ only in name.
            SkinManager.Default.RegisterSkin(new SkinBlobXmlCreator("Coffee", "SkinData.", typeof(BonusSkins).Assembly, null));
            SkinManager.Default.RegisterSkin(new SkinBlobXmlCreator("Liquid Sky", "SkinData.", typeof(BonusSkins).Assembly, null));
            SkinManager.Default.RegisterSkin(new SkinBlobXmlCreator("London Liquid Sky", "SkinData.", typeof(BonusSkins).Assembly, null));
            SkinManager.Default.RegisterSkin(new SkinBlobXmlCreator("Glass Oceans", "SkinData.", typeof(BonusSkins).Assembly, null));
            SkinManager.Default.RegisterSkin(new SkinBlobXmlCreator("Stardust", "SkinData.", typeof(BonusSkins).Assembly, null));
            SkinManager.Default.RegisterSkin(new SkinBlobXmlCreator("Xmas 2008 Blue", "SkinData.", typeof(BonusSkins).Assembly, null));
            SkinManager.Default.RegisterSkin(new SkinBlobXmlCreator("Valentine", "SkinData.", typeof(BonusSkins).Assembly, null));
            SkinManager.Default.RegisterSkin(new SkinBlobXmlCreator("McSkin", "SkinData.", typeof(BonusSkins).Assembly, null));
            SkinManager.Default.RegisterSkin(new SkinBlobXmlCreator("Summer 2008", "SkinData.", typeof(BonusSkins).Assembly, null));
            SkinManager.Default.RegisterSkin(new SkinBlobXmlCreator("Pumpkin", "SkinData.", typeof(BonusSkins).Assembly, null));
            SkinManager.Default.RegisterSkin(new SkinBlobXmlCreator("Dark Side", "SkinData.", typeof(BonusSkins).Assembly, null));
            SkinManager.Default.RegisterSkin(new SkinBlobXmlCreator("Springtime", "SkinData.", typeof(BonusSkins).Assembly, null));
            SkinManager.Default.RegisterSkin(new SkinBlobXmlCreator("Darkroom", "SkinData.", typeof(BonusSkins).Assembly, null));
            SkinManager.Default.RegisterSkin(new SkinBlobXmlCreator("Foggy", "SkinData.", typeof(BonusSkins).Assembly, null));
            SkinManager.Default.RegisterSkin(new SkinBlobXmlCreator("High Contrast", "SkinData.", typeof(BonusSkins).Assembly, null));
            SkinManager.Default.RegisterSkin(new SkinBlobXmlCreator("Seven", "SkinData.", typeof(BonusSkins).Assembly, null));
            SkinManager.Default.RegisterSkin(new SkinBlobXmlCreator("Seven Classic", "SkinData.", typeof(BonusSkins).Assembly, null));
            SkinManager.Default.RegisterSkin(new SkinBlobXmlCreator("Sharp", "SkinData.", typeof(BonusSkins).Assembly, null));
            SkinManager.Default.RegisterSkin(new SkinBlobXmlCreator("Sharp Plus", "SkinData.", typeof(BonusSkins).Assembly, null));
        }
    }
}
