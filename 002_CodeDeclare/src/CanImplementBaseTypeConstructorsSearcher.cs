/*
 * Reports each class inside a code-issue scope for which AddMissingConstructorsHelper returns
 * missing constructors. CheckCodeIssues first collects those classes, then places a hint on each
 * one's name. For partial or multi-file types, the hint goes on the declaration in the file being
 * checked.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace Code_Declare
{
    public class CanImplementBaseTypeConstructorsSearcher : BaseCodeIssueSearcher
    {
        /// <summary>
        /// Only Class elements under the scope are visited; a null scope yields an empty
        /// collection.
        /// </summary>
        private IElementCollection GetIssueElements(IElement scope)
        {
            IElementCollection result = new IElementCollection();
            if (scope == null)
                return result;

            IEnumerable<IElement> elements = SourceModelUtils.GetElementEnumerator(scope, new ElementTypeFilter(LanguageElementType.Class));

            foreach (IElement element in elements)
            {
                ITypeElement type = element as ITypeElement;
                if (type != null)
                {
                    IElementCollection missingConstructors = AddMissingConstructorsHelper.GetMissingConstructors(type, true, true);
                    if ((missingConstructors != null) && (missingConstructors.Count > 0))
                        result.Add(type);
                }
            }
            return result;
        }

        /// <summary>
        /// Defaults to the element's first name range. When the scope is a source file and the type
        /// is partial or spans several files, it uses NameRanges[i], where Files[i] has the scope's
        /// name. This relies on Files and NameRanges sharing an order; the index guard keeps i in
        /// range, so a mismatch falls back to the first name range.
        /// </summary>
        private TextRange GetIssueRange(IElement scope, IElement element)
        {
            TextRange result = TextRange.Empty;
            if (scope == null)
                return result;
            if (element == null)
                return result;

            result = element.FirstNameRange;
            if ((element is ITypeElement) && (scope is ISourceFile))
            {
                int fileCount = element.Files.Count;
                ITypeElement type = element as ITypeElement;
                if (type.IsPartial || fileCount > 1)
                {
                    for (int i = 0; i < fileCount; i++)
                    {
                        ISourceFile file = element.Files[i];
                        if (file.Name == scope.Name && i < type.NameRanges.Count)
                        {
                            result = type.NameRanges[i];
                            break;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Every class gets the same hint text, which matches the message set on the code provider
        /// in its constructor.
        /// </summary>
        public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea)
        {
            IElementCollection elements = GetIssueElements(ea.Scope);
            foreach (IElement element in elements)
            {
                TextRange issueRange = GetIssueRange(ea.Scope, element);
                ea.AddHint(issueRange, "Can implement base type constructors");
            }
        }
    }
}
