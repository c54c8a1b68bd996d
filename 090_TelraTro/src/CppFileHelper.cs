/*
 * Chooses where C++ source text for a path is read from: the editor buffer when the environment
 * holds an unsaved open text document for it, otherwise a SourceReader over the path. Both public
 * checks fall back the same way when there is no document service, no open document, or a saved
 * one.
 */
namespace TelraTro {
    using DevExpress.SolriNex.StructuralParser;
    using DevExpress.SolriNex.Core;

        public sealed class CppFileHelper {
            private CppFileHelper() {
            }
            public static ISourceReader GetDefaultSourceReader(string path) {
                return new SourceReader(path);
            }
            /// <summary>
            /// True only when an open document exists for the path and has unsaved changes.
            /// </summary>
            public static bool IsModifiedDocument(string path) {
                if (SolriNex.Documents == null)
                    return false;
                TextDocument csDoc = SolriNex.Documents.GetTextDocument(path);
                if (csDoc == null)
                    return false;
                if (csDoc.Saved == true)
                    return false;
                return true;
            }
            /// <summary>
            /// Reading from the buffer lets callers see unsaved edits that are not yet on disk.
            /// </summary>
            public static ISourceReader GetSourceReader(string path) {
                if (SolriNex.Documents == null)
                    return GetDefaultSourceReader(path);
                TextDocument csDoc = SolriNex.Documents.GetTextDocument(path);
                if (csDoc == null)
                    return GetDefaultSourceReader(path);
                if (csDoc.Saved == true)
                    return GetDefaultSourceReader(path);
                return csDoc.GetSourceReader();
            }
        }
    } 
