/*
 * Moves one member of a C++ class into another access section by editing the access labels around
 * it in the active document. ChangeElementSectionVisibility drives the work. It first removes or
 * adds the label after the member so that later members keep their access, then removes or adds
 * the label before it, and finally reparses and drops labels that stand right next to another
 * label. Labels are compared by the name the current language gives each MemberVisibility. Ranges
 * come from the tree parsed before the edits, which is why edits go from later text toward earlier
 * text.
 */
namespace TelraTro {
    using System;
    using DevExpress.SolriNex.Core;
    using DevExpress.SolriNex.PlugInCore;
    using DevExpress.SolriNex.StructuralParser;
    using DevExpress.SolriNex.Common;

    /// <summary>
    /// Moves a single class member into another access section by rewriting the access labels
    /// around it in the active editor document.
    /// </summary>
    /// <summary>
    /// The element kinds CppVisibility looks for.
    /// </summary>
    public static class EnumElementType {
        /// <summary>
        /// Checked together with a MemberVisibilitySpecifier type test before a node is treated as
        /// an access label.
        /// </summary>
        public const LanguageElementType MemberVisibility = LanguageElementType.MemberVisibilitySpecifier;
    }

    public class CppVisibility {
        public CppVisibility() {
        }

        void CheckForDuplicateVisibilities(TextDocument textDocument, LanguageElement parentElement) {
            if (parentElement == null || textDocument == null)
                return;
            SourcePoint start = parentElement.Range.Start;
            // The earlier edits left the tree stale, so the document is reparsed; the class start
            // is reused because all the edits lie after it.
            textDocument.ParseIfNeeded();
            LanguageElement scopedElement = textDocument.GetNodeAt(start);
            if (scopedElement == null || scopedElement.NodeCount <= 1)
                return;
            LanguageElementCollection matches = new LanguageElementCollection();
            for (int i = 0; i < scopedElement.NodeCount - 1; i++) {
                MemberVisibilitySpecifier ve1 = scopedElement.Nodes[i] as MemberVisibilitySpecifier;
                MemberVisibilitySpecifier ve2 = scopedElement.Nodes[i + 1] as MemberVisibilitySpecifier;
                if (ve1 != null && ve2 != null)
                    matches.Add(ve1);
            }
            for (int i2 = matches.Count - 1; i2 >= 0; i2--) {
                textDocument.DeleteLine(matches[i2].Range.Start.Line);
            }
        }

        /// <summary>
        /// Example: in "public: a(); b(); private: c;", moving b to private deletes the "private:"
        /// after b because it matches. Nothing then needs reopening after b, and because a is not a
        /// label, "private:" is inserted before b. The result is "public: a(); private: b(); c;".
        /// Both names are fetched before any edit, so an unsupported access level throws with the
        /// text unchanged.
        /// </summary>
        public void ChangeElementSectionVisibility(AccessSpecifiedElement element, MemberVisibility newVisibility) {
            if (!ElementParentIsClass(element))
                return;
            TextDocument textDoc = SolriNex.Documents.ActiveTextDocument;
            if (textDoc == null)
                return;
            Class parent = element.Parent as Class;
            if (parent == null)
                return;
            MemberVisibility visibility = element.Visibility;
            string elementVisibility = GetElementVisibility(element);
            string nameVisibility = GetVisibilityName(newVisibility);
            if (string.Equals(nameVisibility, elementVisibility))
                return;
            bool insertEndVisibility = true;
            NodeList nodes = parent.Nodes;
            int i = nodes.IndexOf(element);
            int lastIndex = nodes.Count - 1;
            // A last member has no following members to protect, so no closing label is added.
            if (i == lastIndex)
                insertEndVisibility = false;
            else if (nodes[i + 1] is MemberVisibilitySpecifier) {
                // If the following label was deleted, the members after b already carry the new
                // access (or there are none), so the old label is not reopened.
                bool deleteEndVisibility = DeleteEndVisibility(nodes, i + 1, nameVisibility, textDoc);
                insertEndVisibility = !deleteEndVisibility;
            }
            SourceRange range = SourceRange.Empty;
            if (insertEndVisibility) {
                SourcePoint ptEnd = element.Range.End;
                // Reopens the member's old section right after it, so the members that follow keep
                // their access.
                string visibilityTokens = "\n" + elementVisibility + ":";
                range = textDoc.InsertText(ptEnd, visibilityTokens);
                textDoc.Format(range);
            }
            NodeList nodeList = nodes;
            // The method returns false when the member could join a preceding section of the new
            // access by deleting the labels in between. Only when it returns true is a label
            // inserted at the member's start, which is still valid because nothing before it was
            // deleted.
            bool result = InsertPrevVisibility(nodeList, element.Range.Start.Line, i - 1, nameVisibility);
            if (result) {
                SourcePoint ptStart = element.Range.Start;
                string visibilityTokens = nameVisibility + ":\n";
                range = textDoc.InsertText(ptStart, visibilityTokens);
                textDoc.Format(range);
            }
            CheckForDuplicateVisibilities(textDoc, parent);
        }

        string GetElementVisibility(AccessSpecifiedElement element) {
            return GetVisibilityName(element.Visibility);
        }

        /// <summary>
        /// Walks from startLine down to endLine, so a deletion shifts only lines already visited.
        /// When startLine is below endLine nothing runs, and a 0 for either bound skips the walk.
        /// </summary>
        static void DeleteEmptyLines(TextDocument document, int startLine, int endLine) {
            if (startLine == 0 || endLine == 0)
                return;
            for (int i = startLine; i >= endLine; i--) {
                DeleteEmptyLine(document, i);
            }
        }
        static void DeleteEmptyLine(TextDocument document, int lineIndex) {
            string line = document.GetLine(lineIndex);
            if (line != null)
                line = line.Trim();
            if (SolriNex.StrUtil.IsNullOrEmpty(line)) {
                document.DeleteLine(lineIndex);
            }
        }
        bool IsEqualVisibility(MemberVisibility visibility, string nameVisibility) {
            string visibilityName = GetVisibilityName(visibility);
            if (string.Equals(visibilityName, nameVisibility))
                return true;
            return false;
        }
        /// <summary>
        /// index is the node just before the member. The method returns true (a label is needed)
        /// when that node is at index 0 or is not a label. Otherwise it deletes the removable
        /// labels from last to first, clears blank lines from the member's line up to the first
        /// removed range, and returns false.
        /// </summary>
        bool InsertPrevVisibility(NodeList nodes, int startLine, int index, string newVisibilityName) {
            if (index < 1)
                return true;
            MemberVisibilitySpecifier memberVis = nodes[index] as MemberVisibilitySpecifier;
            if (memberVis == null)
                return true;
            SourceRangeCollection rangeList = new SourceRangeCollection();
            bool result = DeleteCurrentMemberVisibility(nodes, index, newVisibilityName, rangeList);
            if (result) {
                int count = rangeList.Count - 1;
                SourceRange range = SourceRange.Empty;
                TextDocument textDoc = SolriNex.Documents.ActiveTextDocument;
                for (int i = count; i >= 0; i--) {
                    range = rangeList[i];
                    textDoc.DeleteText(range);
                }
                if (count >= 0) {
                    range = rangeList[0];
                    int endLine = range.Start.Line;
                    DeleteEmptyLines(textDoc, startLine, endLine);
                }
                return false;
            }
            return true;
        }
        /// <summary>
        /// The label at index can go when the node before it is a member with the new access, a
        /// label with the new access, or a label that can go by the same rule. Because ranges are
        /// added after the recursive call, the list stays in document order. In "private: int a;
        /// public: b();", moving b to private removes "public:". The label at index 0 is never
        /// removed.
        /// </summary>
        bool DeleteCurrentMemberVisibility(NodeList nodes, int index, string newVisibilityName, SourceRangeCollection rangeList) {
            if (index < 1)
                return false;
            LanguageElement memberVis = nodes[index] as LanguageElement;
            if (memberVis == null)
                return false;
            int prevIndex = index - 1;
            LanguageElement prevElement = nodes[prevIndex] as LanguageElement;
            SourceRange range = memberVis.Range;
            if (prevElement.ElementType == EnumElementType.MemberVisibility && prevElement is MemberVisibilitySpecifier) {
                MemberVisibilitySpecifier prevVis = (MemberVisibilitySpecifier)prevElement;
                MemberVisibility visibility = prevVis.MemberVisibility;
                bool visibleResult = IsEqualVisibility(visibility, newVisibilityName);
                bool result = DeleteCurrentMemberVisibility(nodes, prevIndex, newVisibilityName, rangeList);
                if (visibleResult || result) {
                    rangeList.Add(range);
                    return true;
                }
            }
            else if (prevElement is AccessSpecifiedElement) {
                AccessSpecifiedElement visElement = prevElement as AccessSpecifiedElement;
                MemberVisibility visibility = visElement.Visibility;
                bool visResult = IsEqualVisibility(visibility, newVisibilityName);
                if (visResult) {
                    rangeList.Add(range);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// A label is deleted when it matches the new access, when it is the last node, or when the
        /// label right after it was deleted. Deletions happen innermost first, so later text goes
        /// first. The method returns whether the label at index was deleted, and an index past the
        /// end counts as deleted.
        /// </summary>
        public bool DeleteEndVisibility(NodeList nodes, int index, string newVisibilityName, TextDocument textDoc) {
            if (index >= nodes.Count)
                return true;
            LanguageElement memberVis = nodes[index] as LanguageElement;
            if (memberVis == null || memberVis.ElementType != EnumElementType.MemberVisibility || !(memberVis is MemberVisibilitySpecifier))
                return false;
            int nextIndex = index + 1;
            bool delResult = false;
            if (nextIndex < nodes.Count) {
                LanguageElement nextElement = nodes[nextIndex] as LanguageElement;
                if (nextElement.ElementType == EnumElementType.MemberVisibility && nextElement is MemberVisibilitySpecifier) {
                    delResult = DeleteEndVisibility(nodes, nextIndex, newVisibilityName, textDoc);
                }
            }
            else
                delResult = true;
            MemberVisibilitySpecifier visModifier = (MemberVisibilitySpecifier)memberVis;
            MemberVisibility visibility = visModifier.MemberVisibility;
            bool visResult = IsEqualVisibility(visibility, newVisibilityName);
            if (delResult || visResult) {
                SourceRange range = memberVis.Range;
                textDoc.DeleteText(range);
                // This clears the label's line if it is now blank; for a label on one line, start
                // and end are the same line.
                DeleteEmptyLines(textDoc, range.Start.Line, range.End.Line);
                return true;
            }
            return false;
        }
        bool ElementParentIsClass(AccessSpecifiedElement element) {
            if (element == null)
                return false;
            LanguageElement parent = element.Parent;
            if (parent == null || !(parent is Class))
                return false;
            return true;
        }
        /// <summary>
        /// The language supplies each label's text, and an access level it cannot name raises
        /// ArgumentException.
        /// </summary>
        string GetVisibilityName(MemberVisibility newVisibility) {
            string visibilityName;
            bool success = SolriNex.Language.GetVisibility(newVisibility, out visibilityName);
            if (!success) {
                throw new ArgumentException(string.Format("Cannot change visibility to {0} because it is not supported by this language.", newVisibility), "newVisibility");
            }
            return visibilityName;
        }
    } 
}
