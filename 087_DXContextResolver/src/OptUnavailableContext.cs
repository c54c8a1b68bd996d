using System;
using DevExpress.SolriNex.Core;

namespace DX_ContextResolver {
    /// <summary>
    /// The options page under which the context resolver keeps the answers the user gave for
    /// contexts that no plug-in provides (Core\Unavailable Contexts).
    /// </summary>
    [UserLevel(UserLevel.Advanced)]
    public class OptUnavailableContext : OptionsPage {
        public static string GetCategory() {
            return "Core";
        }
        public static string GetPageName() {
            return "Unavailable Contexts";
        }
        static public DecoupledStorage Storage { get { return SolriNex.Options.GetStorage(GetCategory(), GetPageName()); } }
        public override string Category { get { return GetCategory(); } }
        public override string PageName { get { return GetPageName(); } }
    }
}
