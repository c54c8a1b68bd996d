/*
 * Adds a "Type can be moved to separate file" hint for each type in the checked scope that the
 * content service reports as available for that action. GetIssueElements collects the types, and
 * GetIssueRange picks the name range in the current file where each hint is placed.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using System.Collections.Generic;

namespace CR_CodeIssueUI
{
    public class TypeCanBeMovedToSeparateFileSearcher : BaseCodeIssueSearcher
    {
        /// <summary>
        /// Returns an empty collection for a null scope; otherwise each type element found under
        /// the scope that passes the availability check, in enumeration order.
        /// </summary>
        private IElementCollection GetIssueElements(IElement scope, ScopeResolveResult resolveResult)
        {
            IElementCollection issueElements = new IElementCollection();
            if (scope == null)
            {
                return issueElements;
            }
            IEnumerable<IElement> types = SourceModelUtils.GetElementEnumerator(scope, new ElementTypeFilter(typeof(ITypeElement)));
            foreach (IElement e in types)
            {
                ITypeElement type = e as ITypeElement;
                if (type == null)
                {
                    continue;
                }
                bool available = ParserServices.ContentService.IsAvailable("Type can be moved to separate file", resolveResult, type, false);
                if (!available)
                {
                    continue;
                }
                issueElements.Add(type);
            }
            return issueElements;
        }

        /// <summary>
        /// For a partial type or one spread over several files, when the scope is a source file,
        /// returns the name range whose index matches this file's position in element.Files,
        /// guarded against NameRanges being shorter; all other cases use the first name range.
        /// Example: a partial class in A.cs and B.cs, checked with scope B.cs, matches at index 1
        /// and returns NameRanges[1].
        /// </summary>
        private TextRange GetIssueRange(IElement scope, ITypeElement element)
        {
            int fileCount = element.Files.Count;
            if (element.IsPartial || fileCount > 1)
            {
                if (scope is ISourceFile)
                {
                    for (int i = 0; i < fileCount; i++)
                    {
                        ISourceFile file = element.Files[i];
                        if (file.Name == scope.Name && i < element.NameRanges.Count)
                        {
                            return element.NameRanges[i];
                        }
                    }
                }
            }
            return element.FirstNameRange;
        }

        public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea)
        {
            ScopeResolveResult resolveResult = ea.ResolveScope();
            IElementCollection issueElements = GetIssueElements(ea.Scope, resolveResult);
            // Only ITypeElement instances are added, so this cast holds for each item.
            foreach (ITypeElement element in issueElements)
            {
                TextRange issueRange = GetIssueRange(ea.Scope, element);
                ea.AddHint(issueRange, "Type can be moved to separate file");
            }
        }
    }
}
