/*
 * Reports unused namespace references as dead code. For each check, it asks
 * `NamespaceReferencesHelper` for the unused references in the resolved scope and source file,
 * passing `StoreSystemReference` along. It then marks the first name range of each result with a
 * fixed message.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_OptimizeUsings
{
    public class RedundantNamespaceReferenceSearcher : BaseCodeIssueSearcher
    {
        private bool _StoreSystemReference;

        public override void CheckCodeIssues(DevExpress.SolriNex.Core.CheckCodeIssuesEventArgs ea)
        {
            IElementCollection unusedReferences = NamespaceReferencesHelper.GetUnusedReferences(ea.ResolveScope(), ea.Scope as ISourceFile, _StoreSystemReference);
            // A null collection means there is nothing to report, so the method stops here.
            if (unusedReferences == null)
                return;
            foreach (IElement reference in unusedReferences)
                ea.AddDeadCode(reference.FirstNameRange, IssueMessage);
        }

        private string IssueMessage
        {
            get { return "Redundant namespace reference"; }
        }

        /// <summary>
        /// Passed on every check, so changing it affects the next `CheckCodeIssues` call.
        /// </summary>
        public bool StoreSystemReference
        {
            get { return _StoreSystemReference; }
            set { _StoreSystemReference = value; }
        }
    }
}
