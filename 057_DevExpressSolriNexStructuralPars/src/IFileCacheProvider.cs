namespace DevExpress.SolriNex.StructuralParser {
    /// <summary>
    /// Loads and saves cached members for a type identified by ICachedMemberType.
    /// </summary>
    public interface IFileCacheProvider {
        IElementCollection LoadMembers(ICachedMemberType memberType);
        void SaveMembers(ICachedMemberType type);
    }

    public interface ICachedMemberType {
        IElementCollection Members { get; }
        /// <summary>
        /// Key identifies the cached member set.
        /// </summary>
        string Key { get; }
    }
}
