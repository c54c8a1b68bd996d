using DevExpress.SolriNex.StructuralParser;

namespace CR_Navigation.NavExt
{
    /// <summary>
    /// The questions the jumps ask of a member or a type: how it stands in its hierarchy (abstract,
    /// virtual, override) and which types descend from it.
    /// </summary>
    public static class ElementHelper
    {
        /// <summary>
        /// Every type that descends from the type, directly or through others.
        /// </summary>
        public static ITypeElement[] GetDescendants(ITypeElement type)
        {
            return type.GetDescendants();
        }

        public static bool IsAbstractOrVirtual(IMemberElement member)
        {
            return member != null && (member.IsAbstract || member.IsVirtual);
        }

        public static bool IsAbstractOrVirtualOrOverride(IMemberElement member)
        {
            return IsAbstractOrVirtual(member) || (member != null && member.IsOverride);
        }

        /// <summary>
        /// Whether the member overrides the member of that name.
        /// </summary>
        public static bool IsOverride(IMemberElement member, string name)
        {
            return member != null && member.IsOverride && member.Name == name;
        }

        /// <summary>
        /// Whether the member, in an ancestor, is the virtual member of that name.
        /// </summary>
        public static bool IsVirtualAncestor(IMemberElement member, string name)
        {
            return member != null && member.IsVirtual && member.Name == name;
        }

        /// <summary>
        /// Whether the member, in an ancestor, is the abstract member of that name.
        /// </summary>
        public static bool IsAbstractAncestor(IMemberElement member, string name)
        {
            return member != null && member.IsAbstract && member.Name == name;
        }
    }
}
