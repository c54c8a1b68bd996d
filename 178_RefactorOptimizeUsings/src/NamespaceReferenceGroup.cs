/*
 * Collects namespace references into one collection, silently ignoring null ones. References
 * returns that same collection instance, so callers see every addition made afterwards.
 */
namespace Refactor_OptimizeUsings
{
    #region Using directives.

    using DevExpress.SolriNex.Core;
    using DevExpress.SolriNex.StructuralParser;

    #endregion

    public class NamespaceReferenceGroup
    {
        private LanguageElementCollection _References;

        public NamespaceReferenceGroup()
        {
            _References = new LanguageElementCollection();
        }

        public void AddReference(NamespaceReference reference)
        {
            if (reference == null)
                return;

            _References.Add(reference);
        }

        public LanguageElementCollection References
        {
            get { return _References; }
        }
    }
}
