/*
 * Defines three options pages that share one category. Each is built on SettingsGridOptionsPage by
 * passing three delegates: one makes a settings object and loads it from a storage, one writes a
 * settings object to a storage, and one makes the default settings. Each page also exposes its
 * storage through a static property keyed by category and page name, so other code can reach the
 * same settings without an instance.
 */
using DevExpress.SolriNex.Core;

namespace ElmeLix
{
    /// <summary>
    /// Options pages under Editor\Linked Identifiers, each a property grid over its settings
    /// (SettingsGridOptionsPage): the linked identifiers, the nav links and the nav fields.
    /// </summary>
    public class OptLinkedIdentifiers : SettingsGridOptionsPage<LinkedIdentifierSettings>
    {
        /// <summary>
        /// The defaults delegate assigns BorderColor and BackColor on a new instance from the
        /// DEFAULT constants.
        /// </summary>
        public OptLinkedIdentifiers()
            : base(storage => { LinkedIdentifierSettings settings = new LinkedIdentifierSettings(); settings.Load(storage); return settings; },
                (settings, storage) => settings.Store(storage),
                () => new LinkedIdentifierSettings { BorderColor = LinkedIdentifierSettings.DEFAULT_BorderColor, BackColor = LinkedIdentifierSettings.DEFAULT_BackColor })
        {
        }

        public static string GetCategory()
        {
            return @"Editor\Linked Identifiers";
        }

        public static string GetPageName()
        {
            return "Linked Identifiers";
        }

        /// <summary>
        /// Looked up on each access from the category and page name, so it names the same place the
        /// page itself uses.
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

    public class OptNavLinks : SettingsGridOptionsPage<NavLinksSettings>
    {
        /// <summary>
        /// This page writes through Save and takes its defaults from NavLinksSettings.Default.
        /// </summary>
        public OptNavLinks()
            : base(storage => { NavLinksSettings settings = new NavLinksSettings(); settings.Load(storage); return settings; },
                (settings, storage) => settings.Save(storage), () => NavLinksSettings.Default)
        {
        }

        /// <summary>
        /// Reuses the Linked Identifiers category, so all three pages sit under the same node.
        /// </summary>
        public static string GetCategory()
        {
            return OptLinkedIdentifiers.GetCategory();
        }

        public static string GetPageName()
        {
            return "Nav Links";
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
    }

    public class OptNavFields : SettingsGridOptionsPage<NavFieldsSettings>
    {
        /// <summary>
        /// The defaults here are a plain new NavFieldsSettings.
        /// </summary>
        public OptNavFields()
            : base(storage => { NavFieldsSettings settings = new NavFieldsSettings(); settings.Load(storage); return settings; },
                (settings, storage) => settings.Save(storage), () => new NavFieldsSettings())
        {
        }

        public static string GetCategory()
        {
            return OptLinkedIdentifiers.GetCategory();
        }

        public static string GetPageName()
        {
            return "Nav Fields";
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
    }
}
