/*
 * Computes and applies the edits that turn a local variable into a query: reads of the variable
 * become the calling code from the RefactoringInfo, the declaration and its first assignment are
 * removed, and the query code is inserted at the refactoring insertion point. GetChanges compares
 * the target and each reference with the variable's first and second assignment and fills a
 * FileChangeCollection, used both for preview and for the real edit. Apply adds the insertion to
 * that collection, applies everything in one call, then selects a linked identifier in the result.
 */
using System;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Core.Replacement;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using System.Collections;

namespace Refactor_Temps.ReplaceTempWithQuery {
    public class RefactoringLogic {
        public RefactoringLogic() {
        }

#region Query Expansion

        /// <summary>
        /// Builds the query text: info.Code without its final line terminator, passed through
        /// location.AdjustExpansion, and for script documents wrapped in a server script block
        /// followed by an EndFormat command. Returns an empty string when info is null.
        /// </summary>
        private string GetQueryExpansion(RefactoringInfo info, TargetPickerLocation location, bool isScript) {
            using(SharedStringBuilder sharedStringBuilder = SolriNex.StrUtil.GetSharedStringBuilder()) {
                if(info != null) {
                    string queryExpansion = info.Code;
                    if(SolriNex.StrUtil.EndsWithLineTerminator(queryExpansion)) {
                        queryExpansion = SolriNex.StrUtil.RemoveLastLineTerminator(queryExpansion);
                    }
                    if(isScript) {
                        sharedStringBuilder.Append(@"<script runat=""server"">" + Environment.NewLine);
                    }
                    sharedStringBuilder.Append(location.AdjustExpansion(queryExpansion));
                    if(isScript) {
                        sharedStringBuilder.Append(@"</script>" + Environment.NewLine);
                        sharedStringBuilder.Append(SolriNex.TextCommands.Format("EndFormat", "true", "true"));
                    }
                }
                return sharedStringBuilder.ToString();
            }
        }
#endregion
#region Replacement

        /// <summary>
        /// True when reference is the assignment itself or lies in its left side; a reference in
        /// the right-hand expression gives false, and other element kinds match only by identity.
        /// </summary>
        private bool AssignmentContains(LanguageElement assignment, LanguageElement reference) {
            if(!assignment.Contains(reference))
                return false;
            if(assignment == reference)
                return true;
            LanguageElement leftSide = null;
            if(assignment is Assignment) {
                leftSide = ((Assignment)assignment).LeftSide;
            } else if(assignment is AssignmentExpression) {
                leftSide = ((AssignmentExpression)assignment).LeftSide;
            }
            if(leftSide == null)
                return false;
            return leftSide.Contains(reference);
        }

        /// <summary>
        /// A write inside the first assignment is replaced only when a reassignment follows and the
        /// variable has an initializer. Other references are replaced if they end before the second
        /// assignment, or anywhere when there is none, but not when they are a Variable element.
        /// </summary>
        private bool IsReferenceForReplace(LanguageElement firstAssignment, LanguageElement secondAssignment, LanguageElement reference, bool initializedVariable) {
            if(firstAssignment != null && AssignmentContains(firstAssignment, reference)) {
                if(secondAssignment != null) {
                    return initializedVariable;
                }
                return false;
            } else {
                if(secondAssignment != null) {
                    if(!reference.EndsBefore(secondAssignment) || reference is Variable) {
                        return false;
                    }
                }
            }
            if(secondAssignment == null && reference is Variable) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reached only after replacement was rejected: with a reassignment, non-Variable
        /// references ending before it are removed; without one, every such reference, the
        /// declaration included, is removed.
        /// </summary>
        private bool IsReferenceForRemove(LanguageElement secondAssignment, LanguageElement reference) {
            if(secondAssignment != null) {
                if(reference is Variable)
                    return false;
                return reference.EndsBefore(secondAssignment);
            }
            return true;
        }

        /// <summary>
        /// Example: for `int x; x = a + b; Use(x);` there is no second assignment, so the
        /// assignment `x = a + b` is removed through its left-side `x`, the `x` in Use(x) becomes
        /// the calling code, and the declaration, a Variable, is removed.
        /// </summary>
        private void UpDateChanges(bool forPreView, RefactoringInfo info, FileChangeCollection changes, LanguageElement firstAssignment, LanguageElement secondAssignment, LanguageElement reference, bool initializedVariable) {
            string fileName = info.FileName;
            if(string.IsNullOrEmpty(fileName)) {
                return;
            }
            if(IsReferenceForReplace(firstAssignment, secondAssignment, reference, initializedVariable)) {
                SourceRange range;
                // Inside an Assignment only the right-hand expression is replaced, keeping the
                // assignment target; an initialized value likewise keeps its name and loses only
                // its expression.
                if(firstAssignment is Assignment && AssignmentContains(firstAssignment, reference)) {
                    range = (firstAssignment as Assignment).Expression.Range;
                } else if(reference is InitializedValue) {
                    range = (reference as InitializedValue).Expression.Range;
                } else {
                    range = reference.Range;
                }
                changes.Add(new FileChange(fileName, range, info.CallingCodeExpansion));
                return;
            }
            if(IsReferenceForRemove(secondAssignment, reference)) {
                SourceRange range;
                LanguageElement element;
                // A reference in the first assignment removes the whole assignment, not just the
                // name.
                if(AssignmentContains(firstAssignment, reference)) {
                    element = firstAssignment;
                } else {
                    element = reference;
                }
                // Preview marks the element's plain range; the real edit uses its cut range.
                if(forPreView) {
                    range = element.Range;
                } else {
                    range = element.GetCutRange();
                }
                changes.Add(new FileChange(fileName, range, string.Empty));
            }
        }

        private void InsertQueryExpansion(FileChangeCollection changeCollection, RefactoringInfo info, TargetPickerLocation location, bool isScript) {
            string fileName = info.FileName;
            if(string.IsNullOrEmpty(fileName)) {
                return;
            }
            string queryExpansion = GetQueryExpansion(info, location, isScript);
            // The query code goes in at the single point reported by the refactoring service, in
            // the same collection as the replacements.
            SourcePoint sourcePoint = new SourcePoint(SolriNex.Refactoring.GetInsertionPoint());
            FileChange change = new FileChange(fileName, sourcePoint, queryExpansion);
            changeCollection.Add(change);
        }

        private void SetLinks(TextDocument document, FileSourceRangeCollection resultRanges) {
            FileSourceRangeCollection collection = resultRanges.GetRangesFromData();
            if(collection.Count > 0) {
                // Only the last range carried in the result data is searched, and the first linked
                // identifier found there is selected.
                int i = collection.Count - 1;
                ILinkedIdentifier[] linkedIdentifiers = SolriNex.LinkedIdentifiers.Find(document, collection[i].Range);
                if(linkedIdentifiers.Length > 0) {
                    SourceRange range = linkedIdentifiers[0].Range;
                    SolriNex.Selection.SelectRange(range.Bottom, range.Top);
                }
            }
        }

        /// <summary>
        /// An initializer counts as the first assignment, so an InitializedVariable is returned as
        /// is; otherwise the first collected assignment, or null.
        /// </summary>
        internal static LanguageElement GetFirstAssignment(LanguageElement local) {
            if(local is InitializedVariable) {
                return local;
            }
            ArrayList assignments = SolriNex.Refactoring.CollectAssignments(local);
            if(assignments.Count > 0) {
                return assignments[0] as LanguageElement;
            }
            return null;
        }

        /// <summary>
        /// Shifted by one for an initialized declaration, whose first collected assignment is then
        /// its second.
        /// </summary>
        internal static LanguageElement GetSecondAssignment(LanguageElement local) {
            ArrayList assignments = SolriNex.Refactoring.CollectAssignments(local);
            if(local is InitializedVariable && assignments.Count > 0) {
                return assignments[0] as LanguageElement;
            }
            if(assignments.Count > 1) {
                return assignments[1] as LanguageElement;
            }
            return null;
        }

        /// <summary>
        /// Does nothing if any argument is null. Removals use cut ranges here, and the insertion
        /// joins the same collection so one ApplyChanges call makes the whole edit before
        /// selection.
        /// </summary>
        public void Apply(TextDocument document, LanguageElement target, TargetPickerLocation location, RefactoringInfo info, bool isScript) {
            if(document == null || target == null || location == null || info == null) {
                return;
            }
            FileChangeCollection changeCollection = GetChanges(info, false);
            InsertQueryExpansion(changeCollection, info, location, isScript);
            FileSourceRangeCollection resultRanges = SolriNex.File.ApplyChanges(changeCollection, true, true);
            SetLinks(document, resultRanges);
        }

        /// <summary>
        /// Empty for a null info or target. References are handled first and the target declaration
        /// last.
        /// </summary>
        public FileChangeCollection GetChanges(RefactoringInfo info, bool forPreView) {
            FileChangeCollection changes = new FileChangeCollection();
            if(info == null) {
                return changes;
            }
            LanguageElement target = info.Target;
            if(target == null) {
                return changes;
            }
            LanguageElement firstAssignment = GetFirstAssignment(target);
            LanguageElement secondAssignment = GetSecondAssignment(target);
            ArrayList references = info.References;
            for(int i = 0; i < references.Count; i++) {
                LanguageElement reference = references[i] as LanguageElement;
                UpDateChanges(forPreView, info, changes, firstAssignment, secondAssignment, reference, target is InitializedVariable);
            }
            UpDateChanges(forPreView, info, changes, firstAssignment, secondAssignment, target, target is InitializedVariable);
            return changes;
        }
#endregion
    }
}
