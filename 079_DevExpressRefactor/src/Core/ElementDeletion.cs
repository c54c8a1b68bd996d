/*
 * Computes text ranges for deleting a language element from the active document and removes a
 * single variable from a multi-variable declaration. GetDeletionRange chooses a sibling-based or
 * parent-based range so that surrounding whitespace and line breaks are deleted with the element.
 * For a declaration list, the range depends on whether the variable has a previous and/or next
 * variable. GetMultiVariableRemoveRange only computes that range, while
 * RemoveVariableFromMultipleDeclaration applies the same cases to the document. The private
 * constructor prevents instances; all members are static.
 */
#region Using Directives

using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;

#endregion

namespace DevExpress.Refactor.Core {
    using SolriNex = DevExpress.SolriNex.Core.SolriNex;
    #region Element Deletion Class

    public sealed class ElementDeletion {
        #region .ctor
        private ElementDeletion() { }
        #endregion

        #region Private Methods

        private static SourceRange GetDeletionRangeForSibling(LanguageElement element) {
            if(element == null) return SourceRange.Empty;

            SourceRange result = element.Range;

            TextDocument document = SolriNex.Documents.ActiveTextDocument;
            if(document == null) return SourceRange.Empty;

            SourcePoint nextSiblingStartPoint = element.NextSibling.RecoveredRange.Start;

            
            if(result.End.Line == nextSiblingStartPoint.Line || 
               result.End.Line == nextSiblingStartPoint.Line -1) {
            	 result.End = nextSiblingStartPoint;
                return result;
            }

            // count the white spaces of the line following the element
            string nextSiblingStartLine = document.GetLine(result.End.Line + 1);
            int whiteSpaces = SolriNex.StrUtil.GetLeadingWhiteSpaceCharCount(nextSiblingStartLine);

            result.End = new SourcePoint(result.End.Line + 1, 1 + whiteSpaces);
            
            return result;
        }
        /// <summary>
        /// Used when there is no next sibling. If the element ends on its parent's last line,
        /// deletion stops one column before the parent's end, leaving the parent's final character.
        /// Otherwise it runs to column 1 of the next line. The start moves to column 1 when only
        /// whitespace precedes the element, removing its indentation. A missing parent or document
        /// yields Empty.
        /// </summary>
        private static SourceRange GetDeletionRangeForOthers(LanguageElement element) {
            if(element == null) return SourceRange.Empty;

            SourceRange result = element.Range;

            TextDocument document = SolriNex.Documents.ActiveTextDocument;
            if(document == null) return SourceRange.Empty;

            LanguageElement parent = element.Parent;
            if(parent == null) return SourceRange.Empty;

            
            // last element in parent initializer
            if(result.End.Line == parent.Range.End.Line) {
                result.End = new SourcePoint(parent.Range.End.Line, parent.Range.End.Offset-1);
            } else {
                result.End = new SourcePoint(result.End.Line+1, 1);
            }


            // start
            if(result.Start.Offset > 1) {
                string startLine = document.GetText(result.Start.Line, 1, result.Start.Line, result.Start.Offset);
                startLine = startLine.Trim();

                if(startLine.Length == 0) {
                    result.Start = new SourcePoint(result.Start.Line, 1);
                }
            }
            return result;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// The sibling path is taken only when NextSibling exists, which GetDeletionRangeForSibling
        /// relies on when it reads the sibling's range.
        /// </summary>
        public static SourceRange GetDeletionRange(LanguageElement element) {
            if(element == null) return SourceRange.Empty;

            if(element.NextSibling != null) return GetDeletionRangeForSibling(element);

            return GetDeletionRangeForOthers(element);
        }
        /// <summary>
        /// Case by case: for the first variable, the range runs from its name to the next sibling
        /// or next variable. For a middle variable, it runs from its start to the next variable's
        /// name. For the last variable, it runs from the end of the previous name or its
        /// initializer to its own end. In Basic, this last-case range ends four columns before the
        /// type range. A lone variable, or a Basic last variable with no type range, gives Empty.
        /// </summary>
        public static SourceRange GetMultiVariableRemoveRange(Variable variable) {
            if(variable == null) return SourceRange.Empty;

            LanguageElement previous = variable.PreviousVariable;
            LanguageElement next     = variable.NextVariable;

            // Previous == null && Next != null
            if(previous == null && next != null) {
                return new SourceRange(variable.NameRange.Start, variable.NextSibling == null ? next.Range.Start : variable.NextSibling.Range.Start);
            }
            
            // Previous != null && Next != null
            if(previous != null && next != null) {
                return new SourceRange(variable.Range.Start, next.NameRange.Start);
            }

            // Previous != null && Next == null
            if(previous != null && next == null) {
                SourcePoint start = previous.NameRange.End;

                if(previous is InitializedVariable && ((InitializedVariable)previous).Expression != null) {
                    start = ((InitializedVariable)previous).Expression.Range.End;
                }

                SourceRange delRange = new SourceRange(start, variable.Range.End);
                if(SolriNex.Language.Active == "Basic") {
                    SourceRange typeRange = ((Member)variable).TypeRange;
                    
                    if(typeRange != SourceRange.Empty)
                    	return new SourceRange(previous.NameRange.End.Line, previous.NameRange.End.Offset, typeRange.Start.Line, typeRange.Start.Offset-4);
                }

                else {
                    // The end moves back one column, so the statement's final character is kept.
                    return new SourceRange(delRange.Start, delRange.End.OffsetPoint(0, -1));
                }
            }

            return SourceRange.Empty;
        }

        /// <summary>
        /// Applies the same cases to the document. The first and middle cases delete their range,
        /// and the last case in non-Basic languages replaces the span with ";" to close the
        /// shortened list. Basic deletes only when a type range exists. Returns the range reported
        /// by SetText, or Empty when nothing was changed.
        /// </summary>
        public static SourceRange RemoveVariableFromMultipleDeclaration(LanguageElement declaration) {
            SourceRange result = SourceRange.Empty;
            if(declaration == null) return result;
            if(!(declaration is Variable)) return result;

            TextDocument document = SolriNex.Documents.ActiveTextDocument;
            if(document == null) return result;

            
            Variable v = (Variable)declaration;
            LanguageElement previous = v.PreviousVariable;
            LanguageElement next     = v.NextVariable;

            // Previous == null && Next != null
            if(previous == null && next != null) {
                SourceRange range = new SourceRange(v.NameRange.Start, declaration.NextSibling == null ? next.Range.Start : declaration.NextSibling.Range.Start);
                result            = document.SetText(range, string.Empty);
            }

            // Previous != null && Next != null
            else if(previous != null && next != null) {
                SourceRange range = new SourceRange(declaration.Range.Start, next.NameRange.Start);
                result            = document.SetText(range, string.Empty);
            }
            
            // Previous != null && Next == null
            else if(previous != null && next == null) {
                SourcePoint start = previous.NameRange.End;
                if(previous is InitializedVariable && ((InitializedVariable)previous).Expression != null) {
                    start = ((InitializedVariable)previous).Expression.Range.End;
                }

                SourceRange range = new SourceRange(start, declaration.Range.End);

                if(SolriNex.Language.Active == "Basic") {
                    SourceRange typeRange = ((Member)v).TypeRange;
                    
                    if(typeRange != SourceRange.Empty) {
                        range = new SourceRange(previous.NameRange.End.Line, previous.NameRange.End.Offset, typeRange.Start.Line, typeRange.Start.Offset-4);
                        result = document.SetText(range, string.Empty);
                    }
                }

                else result = document.SetText(range, ";");
            }

            return result;
        }

        #endregion
    }
    #endregion
}
