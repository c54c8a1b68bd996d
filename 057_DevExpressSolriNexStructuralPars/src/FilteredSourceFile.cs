/*
 * Pairs a source file with an array of line numbers and exposes both through read-only properties.
 * Both references are stored as given, so later changes to the array show up through Lines.
 */
namespace DevExpress.SolriNex.StructuralParser
{
    public class FilteredSourceFile
    {
        private SourceFile _File;
        private int[] _Lines;

        #region FilteredSourceFile(SourceFile file, int[] lines)
        public FilteredSourceFile(SourceFile file, int[] lines)
        {
            _File = file;
            _Lines = lines;
        }
        #endregion
        #region File
        public SourceFile File
        {
            get { return _File; }
        }
        #endregion
        #region Lines
        public int[] Lines
        {
            get { return _Lines; }
        }
        #endregion
    }
}
