/*
 * Member caching contract: a provider loads and saves member sets described by ICachedMemberType.
 * That type supplies the members, a full name, a first text range, the files involved and the
 * ranges inside each file.
 */
namespace DevExpress.SolriNex.StructuralParser {
    public interface IFileCacheProvider {
        IElementCollection LoadMembers(ICachedMemberType memberType);
        void SaveMembers(ICachedMemberType type);
    }

    public interface ICachedMemberType {
        IMemberElementCollection Members { get; }
        /// <summary>
        /// FullName identifies the cached member set.
        /// </summary>
        string FullName { get; }
        TextRange FirstRange { get; }
        System.Collections.Generic.List<string> GetFiles();
        ITextRangeCollection GetRangesInFile(string fileName);
    }
}
