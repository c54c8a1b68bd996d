/*
 * Merges adjacent string literals joined by addition (or, in Basic, by the Concat operator) into
 * one literal, as an editor refactoring. Availability, preview and apply each climb from the
 * active element to the outermost chain of such operators and flatten it, left to right, into a
 * list of literal operands. They then take either the selected run of operands or the pair on each
 * side of the caret's operator. The merged literal uses the first operand's regular or verbatim
 * form, converting escape sequences of the other operands as needed. Preview state is set in
 * PreparePreview, used by the paint handler and torn down in HidePreview.
 */
using System.Collections.Generic;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.UserControls;
using DevExpress.Refactor.Core;
using DevExpress.ZenmeRix.Constants;

namespace Refactor_Strings
{
    /// <summary>
    /// Plug-in that hosts one refactoring provider; the three preview fields below are shared by
    /// the preview and paint handlers.
    /// </summary>
    public class ConcatenateStringsPlugIn : StandardPlugIn
    {
        /// <summary>
        /// Records whether EventNexus_EditorPaintForeground is subscribed, so PreparePreview adds
        /// it only once and HidePreview removes it only if it was added.
        /// </summary>
        private bool _HandlingEditorForegroundPaint;
        /// <summary>
        /// Popup that shows the merged text; it is replaced on every preview and hidden and cleared
        /// in HidePreview.
        /// </summary>
        private CodePreviewWindow _PreviewWindow;
        /// <summary>
        /// Source range that the refactoring would replace; it drives strike-through painting and
        /// invalidation, and SourceRange.Empty means there is nothing to paint.
        /// </summary>
        private SourceRange _PreviewRange;
        /// <summary>
        /// Container that owns rpConcatenateStrings and is disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private RefactoringProvider rpConcatenateStrings;
        #region InitializePlugIn
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }
        #endregion
        #region FinalizePlugIn
        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }
        #endregion
        #region GetAvailability
        /// <summary>
        /// For a literal, a selection must cover a run of operands; for an operator, the caret or
        /// selection must sit exactly on the operator token. A null element or any other element
        /// kind is never offered.
        /// </summary>
        private bool GetAvailability(LanguageElement active, bool selectionExists, SourceRange selectionRange, SourcePoint caret)
        {
            if (active == null)
                return false;

            if (active is PrimitiveExpression)
                return IsValidPrimitiveExpression((PrimitiveExpression)active, selectionExists, selectionRange);
            else if (active is BinaryOperatorExpression)
                return IsValidBinaryOperatorExpression((BinaryOperatorExpression)active, selectionExists, caret, selectionRange);
            return false;
        }
        /// <summary>
        /// Non-string literals and a bare caret on a literal are rejected. The selection must then
        /// start on one operand and end on a different operand of the same chain.
        /// </summary>
        private bool IsValidPrimitiveExpression(PrimitiveExpression primitive, bool selectionExists, SourceRange selection)
        {
            if (primitive.PrimitiveType != PrimitiveType.String)
                return false;

            if (!selectionExists)
                return false;

            return IsValidSelection(primitive, selection);
        }
        private bool IsValidBinaryOperatorExpression(BinaryOperatorExpression binaryOperator, bool selectionExists, SourcePoint caret, SourceRange selection)
        {
            if (!IsValidBinaryOperatorType(binaryOperator.BinaryOperator))
                return false;
            // With a selection, it must equal the operator token's range exactly, e.g. just the
            // "+" characters.
            if (selectionExists && selection != binaryOperator.OperatorRange)
                return false;

            // Without a selection, the caret must be exactly at the start of the operator token.
            if (!selectionExists && caret != binaryOperator.OperatorRange.Start)
                return false;

            BinaryOperatorExpression top = GetTopBinaryExpression(binaryOperator);
            if (top == null)
                return false;
            // Null here means some operand in the chain is not a primitive, such as a variable or
            // a call, and the whole refactoring is declined.
            List<PrimitiveExpression> listExpressions = DecomposeBinaryExpressions(top);
            if (listExpressions == null)
                return false;
            PrimitiveExpression current, next;
            // Finds the adjacent operand pair whose gap holds the caret. The comparisons are
            // strict, so the caret must lie after the left operand's end and before the right
            // operand's start. Example: for "a" + "b" with the caret on '+', pair 0 matches and
            // both are strings, so the result is true. For "a" + 1 the result is false.
            for (int i = 0; i < listExpressions.Count - 1; ++i)
            {
                current = listExpressions[i];
                next = listExpressions[i + 1];
                if (current.Range.End < caret && next.Range.Start > caret)
                {
                    if (current.PrimitiveType == PrimitiveType.String && next.PrimitiveType == PrimitiveType.String)
                        return true;
                    else 
                        return false;
                }
            }

            // No adjacent pair brackets the caret.
            return false;
        }
        /// <summary>
        /// Both ends of the selection must line up exactly with operand boundaries. A selection
        /// that starts inside a literal gives index -1.
        /// </summary>
        private bool IsValidSelection(LanguageElement active, SourceRange selectionRange)
        {
            BinaryOperatorExpression top = GetTopBinaryExpression(active);
            if (top == null)
                return false;
            List<PrimitiveExpression> listExpressions = DecomposeBinaryExpressions(top);
            if (listExpressions == null)
                return false;
            int indexStart, indexEnd;
            GetStartAndEndIndexes(selectionRange,listExpressions, out indexStart, out indexEnd);
            if (indexStart == -1)
                return false;
            if (indexEnd == -1)
                return false;
            // A selection covering a single operand leaves nothing to merge.
            if (indexStart == indexEnd)
                return false;
            return true;
        }
        /// <summary>
        /// Add always qualifies; Concat qualifies only when the current language is Basic.
        /// </summary>
        private bool IsValidBinaryOperatorType(BinaryOperatorType operatorType)
        {
            if (operatorType == BinaryOperatorType.Add)
                return true;
            else if (SolriNex.Language.IsBasic && operatorType == BinaryOperatorType.Concat)
                return true;
            return false;
        }
        #endregion
        #region Helpers
        /// <summary>
        /// Walks up through parents as long as they are qualifying operators and returns the
        /// outermost one. Example: in ("a" + "b") + "c", starting from "a" it returns the outer
        /// addition. A literal with no qualifying parent gives null, because the literal itself is
        /// not a binary expression. Climbing stops at a non-qualifying operator such as
        /// subtraction.
        /// </summary>
        private BinaryOperatorExpression GetTopBinaryExpression(LanguageElement active)
        {
            if (active == null)
                return null;
            BinaryOperatorExpression parent = active.Parent as BinaryOperatorExpression;
            BinaryOperatorExpression result = active as BinaryOperatorExpression;
            while (parent != null && IsValidBinaryOperatorType(parent.BinaryOperator))
            {
                result = parent;
                parent = parent.Parent as BinaryOperatorExpression;
            }
            return result;
        }
        /// <summary>
        /// Flattens the tree in order, left side before right side, so the list order matches
        /// source order. Example: ("a" + "b") + "c" gives [a, b, c]. It descends into any nested
        /// binary expression without checking its operator, and it returns null as soon as any leaf
        /// is not a primitive.
        /// </summary>
        private List<PrimitiveExpression> DecomposeBinaryExpressions(LanguageElement expression)
        {
            if (expression == null)
                return null;
            List<PrimitiveExpression> result = new List<PrimitiveExpression>();
            if (expression is BinaryOperatorExpression)
            {
                BinaryOperatorExpression binary = (BinaryOperatorExpression)expression;
                LanguageElement left = binary.LeftSide;
                LanguageElement right = binary.RightSide;
                List<PrimitiveExpression> leftList = DecomposeBinaryExpressions(left);
                List<PrimitiveExpression> rightList = DecomposeBinaryExpressions(right);
                if (leftList == null || rightList == null)
                    return null;
                foreach (PrimitiveExpression elem in leftList)
                    result.Add(elem);
                foreach (PrimitiveExpression elem in rightList)
                    result.Add(elem);
            }
            else if (expression is PrimitiveExpression)
                result.Add((PrimitiveExpression)expression);
            else
                return null;
            return result;
        }
        /// <summary>
        /// Returns the literal's content without its delimiters, still in source form, so escapes
        /// and doubled quotes remain for the conversion helpers to process. A null or Void element
        /// gives an empty string.
        /// </summary>
        private string GetValueElement(PrimitiveExpression element)
        {
            if (element == null)
                return string.Empty;
            if (element.PrimitiveType == PrimitiveType.Void)
                return string.Empty;
            string name = element.Name;
            if (StringHelper.IsVerbatimString(name))
                name = SolriNex.StrUtil.RemoveText(name, 0, 0);
            return SolriNex.StrUtil.RemoveQuotes(name);
        }
        /// <summary>
        /// Runs two independent scans: one for the first operand that starts where the selection
        /// starts, and one for the first operand that ends where it ends. Each result is -1 if
        /// there is no match. Example: a selection from the start of "b" to the end of "c" in [a,
        /// b, c] gives 1 and 2.
        /// </summary>
        private static void GetStartAndEndIndexes(SourceRange selectionRange, List<PrimitiveExpression> listExpressions, out int indexStart, out int indexEnd)
        {
            indexStart = -1;
            indexEnd = -1;
            int index = 0;
            foreach (PrimitiveExpression primitive in listExpressions)
            {
                if (selectionRange.Start == primitive.Range.Start)
                {
                    indexStart = index;
                    break;
                }
                ++index;
            }
            index = 0;
            foreach (PrimitiveExpression primitive in listExpressions)
            {
                if (selectionRange.End == primitive.Range.End)
                {
                    indexEnd = index;
                    break;
                }
                ++index;
            }
        }
        /// <summary>
        /// Uses the same strict caret-between-operands test as IsValidBinaryOperatorExpression and
        /// returns the left operand's index, or -1. It also outputs the flattened list. Callers
        /// index with the result directly, so they depend on availability having passed.
        /// </summary>
        private int FindIndexExpressionForBinaryOperator(BinaryOperatorExpression active, SourcePoint caret, out  List<PrimitiveExpression> listExpressions)
        {
            BinaryOperatorExpression top = GetTopBinaryExpression(active);
            listExpressions = DecomposeBinaryExpressions(top);
            int result = -1;
            for (int i = 0; i < listExpressions.Count - 1; ++i)
            {
                if (listExpressions[i].Range.End < caret && listExpressions[i + 1].Range.Start > caret)
                {
                    result = i;
                    break;
                }
            }
            return result;
        }
        /// <summary>
        /// Single-pass counterpart of the first scan in GetStartAndEndIndexes.
        /// </summary>
        private int GetIndexFirstElement(SourceRange sr, List<PrimitiveExpression> ListExpressions)
        {
            int index = 0;
            foreach (var element in ListExpressions)
            {
                if (sr.Start == element.Range.Start)
                    return index;
                ++index;
            }
            return -1;
        }
        /// <summary>
        /// Single-pass counterpart of the second scan in GetStartAndEndIndexes.
        /// </summary>
        private int GetIndexLastElement(SourceRange sr, List<PrimitiveExpression> ListExpressions)
        {
            int index = 0;
            foreach (var element in ListExpressions)
            {
                if (sr.End == element.Range.End)
                    return index;
                ++index;
            }

            return -1;
        }
        #endregion
        #region Concatenate Strings For PrimitiveExpression
        /// <summary>
        /// Opens the merged literal with a quote, prefixed by @ when verbatim, followed by the
        /// first operand's content unchanged. The first operand decides the output form, so it
        /// never needs conversion.
        /// </summary>
        private string GetTextFirstElement(PrimitiveExpression element, bool isVerbatim)
        {
            if (element == null)
                return string.Empty;

            string valueElement = GetValueElement(element);

            if (isVerbatim)
                return "@\"" + valueElement;
            else
                return "\"" + valueElement;
        }
        /// <summary>
        /// Appends the closing quote after converting the content, but only when the operand's form
        /// differs from the target form.
        /// </summary>
        private string GetTextLastElement(PrimitiveExpression element, bool isVerbatim)
        {
            if (element == null)
                return string.Empty;

            string valueElement = GetValueElement(element);
            bool isElementVerbatim = StringHelper.IsVerbatimString(element.Name);

            if (isVerbatim && isElementVerbatim || !isVerbatim && !isElementVerbatim)
                return valueElement + "\"";
            else if (isVerbatim && !isElementVerbatim)
                return ConvertToVerbatimString(valueElement) + "\"";
            else if (!isVerbatim && isElementVerbatim)
                return ConvertFromVerbatimString(valueElement) + "\"";
            else
                return string.Empty;
        }
        /// <summary>
        /// Same conversion rule as GetTextLastElement, but without a closing quote, for operands
        /// between the first and the last.
        /// </summary>
        private string GetTextMiddleElement(PrimitiveExpression element, bool isVerbatim)
        {
            if (element == null)
                return string.Empty;

            string valueElement = GetValueElement(element);
            bool isElementVerbatim = StringHelper.IsVerbatimString(element.Name);

            if (isVerbatim && isElementVerbatim || !isVerbatim && !isElementVerbatim)
                return valueElement;
            else if (isVerbatim && !isElementVerbatim)
                return ConvertToVerbatimString(valueElement);
            else if (!isVerbatim && isElementVerbatim)
                return ConvertFromVerbatimString(valueElement);
            else
                return string.Empty;
        }

        /// <summary>
        /// Parses hex digits by adding digit × 16^position, starting from the most significant
        /// digit. Example: "41" gives 4×16 + 1 = 65. '0' and any other character add nothing but
        /// still use up a position.
        /// </summary>
        private int GetUnicodeNumberInt(string unicodeStr)
        {
            int pos = unicodeStr.Length - 1;
            int result = 0;
            foreach (char digit in unicodeStr)
            {
                int coefficient = (int)System.Math.Pow(16, pos);
                if (digit == '1')
                    result += coefficient;
                else if (digit == '2')
                    result += 2 * coefficient;
                else if (digit == '3')
                    result += 3 * coefficient;
                else if (digit == '4')
                    result += 4 * coefficient;
                else if (digit == '5')
                    result += 5 * coefficient;
                else if (digit == '6')
                    result += 6 * coefficient;
                else if (digit == '7')
                    result += 7 * coefficient;
                else if (digit == '8')
                    result += 8 * coefficient;
                else if (digit == '9')
                    result += 9 * coefficient;
                else if (digit == 'A' || digit == 'a')
                    result += 10 * coefficient;
                else if (digit == 'B' || digit == 'b')
                    result += 11 * coefficient;
                else if (digit == 'C' || digit == 'c')
                    result += 12 * coefficient;
                else if (digit == 'D' || digit == 'd')
                    result += 13 * coefficient;
                else if (digit == 'E' || digit == 'e')
                    result += 14 * coefficient;
                else if (digit == 'F' || digit == 'f')
                    result += 15 * coefficient;
                pos--;
            }
            return result;
        }
        /// <summary>
        /// Converts regular-literal content into verbatim content. \" becomes "", \\ becomes one
        /// backslash, and the other simple escapes become the actual character. Each ++i skips the
        /// escape letter that was consumed. Example: a\"b becomes a""b.
        /// </summary>
        private string ConvertToVerbatimString(string convertedString)
        {
            string result = string.Empty;
            for (int i = 0; i < convertedString.Length; ++i)
            {
                if (convertedString[i] == '\\')
                {
                    // Reads the character after the backslash to choose the escape.
                    char symbol = convertedString[i + 1];
                    switch (symbol)
                    {
                        case '"':
                            result += "\"\"";
                            ++i;
                            break;
                        case '\'':
                            result += @"'";
                            ++i;
                            break;
                        case '\\':
                            result += @"\";
                            ++i;
                            break;
                        case '0':
                            result += "\0";
                            ++i;
                            break;
                        case 'a':
                            result += "\a";
                            ++i;
                            break;
                        case 'b':
                            result += "\b";
                            ++i;
                            break;
                        case 'f':
                            result += "\f";
                            ++i;
                            break;
                        case 'n':
                            result += "\n";
                            ++i;
                            break;
                        case 'r':
                            result += "\r";
                            ++i;
                            break;
                        case 't':
                            result += "\t";
                            ++i;
                            break;
                        // ConvertCodeToSymbol moves i past the hex digits itself, so there is no
                        // ++i here.
                        case 'u':
                            result += ConvertCodeToSymbol(convertedString, ref i).ToString();
                            break;
                        case 'v':
                            result += "\v";
                            ++i;
                            break;
                        case 'x':
                            result += ConvertCodeToSymbol(convertedString, ref i).ToString();
                            break;
                    }
                }
                else 
                    result += convertedString[i].ToString();
            }
            return result;
        }
        private char ConvertCodeToSymbol(string convertedString, ref int pos)
        {
            string result = string.Empty;
            for (int i = pos + 2; i < pos + 6; ++i)
            {
                if (i < convertedString.Length)
                {
                    char symbol = convertedString[i];
                    if (StringHelper.IsUnicodeNumber(symbol))
                        result += symbol.ToString();
                }
            }
            int number = GetUnicodeNumberInt(result);
            pos = pos + (result.Length + 1);
            return System.Convert.ToChar(number);
        }
        /// <summary>
        /// Converts verbatim content into regular-literal escapes. Backslashes, quotes and control
        /// characters get backslash escapes, and verbatim's doubled quote "" becomes \". Example:
        /// a""b becomes a\"b.
        /// </summary>
        private string ConvertFromVerbatimString(string convertedString)
        {
            string result = string.Empty;
            bool previousIsDoubleQuotes = false;
            foreach (char symbol in convertedString)
            {
                switch (symbol)
                {
                    case '\'':
                        result += @"\'";
                        break;
                    case '\\':
                        result += @"\\";
                        break;
                    case '"':
                        // The first quote of a pair only sets the flag and emits nothing; the
                        // second emits \" and resets the flag.
                        if (previousIsDoubleQuotes)
                        {
                            result += @"\" + "\"";
                            previousIsDoubleQuotes = false;
                        }
                        else
                            previousIsDoubleQuotes = true;
                        break;
                    case '\r':
                        result += @"\r";
                        break;
                    case '\n':
                        result += @"\n";
                        break;
                    case '\0':
                        result += @"\0";
                        break;
                    case '\a':
                        result += "\\\a";
                        break;
                    case '\b':
                        result += @"\b";
                        break;
                    case '\f':
                        result += @"\f";
                        break;
                    case '\v':
                        result += @"\v";
                        break;
                    case '\t':
                        result += @"\t";
                        break;
                    default:
                        result += symbol;
                        break;
                }
            }
            return result;
        }
        /// <summary>
        /// Builds the merged literal for operands indexStart through indexEnd: the first opens it,
        /// the middle ones are appended and the last closes it. It outputs the list and indexes so
        /// the caller knows which text to replace. An empty result means there is no chain.
        /// Example: "x" + @"C:\d" becomes "xC:\\d".
        /// </summary>
        private string GetJointStringForPrimitive(PrimitiveExpression active, SourceRange selectionRange, out List<PrimitiveExpression> listExpressions, out int indexStart, out int indexEnd)
        {
            listExpressions = null;
            indexStart = 0;
            indexEnd = 0;

            string finalText = string.Empty;

            BinaryOperatorExpression top = GetTopBinaryExpression(active);
            if (top == null)
                return finalText;

            listExpressions = DecomposeBinaryExpressions(top);
            if (listExpressions == null)
                return finalText;

            indexStart = GetIndexFirstElement(selectionRange, listExpressions);
            indexEnd = GetIndexLastElement(selectionRange, listExpressions);

            // The first selected operand's form decides the form of the whole result.
            bool isVerbatim = StringHelper.IsVerbatimString(listExpressions[indexStart].Name);

            finalText = GetTextFirstElement(listExpressions[indexStart], isVerbatim);

            for (int i = indexStart + 1; i < indexEnd; ++i)
                finalText += GetTextMiddleElement(listExpressions[i], isVerbatim);

            finalText += GetTextLastElement(listExpressions[indexEnd], isVerbatim);

            return finalText;
        }
        /// <summary>
        /// Spans from the start of the first element to the end of the second, so the operator and
        /// whitespace between them are included.
        /// </summary>
        private SourceRange GetRefactoringRange(LanguageElement firstElement, LanguageElement secondElement)
        {
            SourcePoint start = firstElement.Range.Start.Clone();
            SourcePoint end = secondElement.Range.End.Clone();
            return new SourceRange(start, end);
        }
        /// <summary>
        /// Replaces everything from the first selected operand's start to the last one's end with
        /// the merged literal, which is bracketed by the TextCommands.Caret and
        /// TextCommands.BlockAnchor markers.
        /// </summary>
        private void JoinStringsForPrimitive(PrimitiveExpression active, TextDocument textDocument, SourceRange selection)
        {
            List<PrimitiveExpression> listExpressions;
            int indexStart, indexEnd;
            string result = GetJointStringForPrimitive(active, selection, out listExpressions, out indexStart, out indexEnd);
            if (string.IsNullOrEmpty(result))
                return;
            result = TextCommands.Caret + result + TextCommands.BlockAnchor;
            // The start point is taken before deletion, and the merged text is inserted there
            // afterwards.
            SourcePoint sp = listExpressions[indexStart].Range.Start;
            textDocument.DeleteText(sp, listExpressions[indexEnd].Range.End);
            StringHelper.InsertText(result, textDocument, sp);
        }
        #endregion
        #region Concatenate Strings For BinaryOperatorExpression
        /// <summary>
        /// Merges only the pair around the caret's operator, not the whole chain, and puts a Caret
        /// marker at the seam. Example: "ab" + "cd" becomes "ab followed by the marker and then
        /// cd".
        /// </summary>
        private void JoinStringsForBinaryOperator(BinaryOperatorExpression active, TextDocument textDocument, SourcePoint caret)
        {
            List<PrimitiveExpression> listExpressions;
            BinaryOperatorExpression top = GetTopBinaryExpression(active);
            listExpressions = DecomposeBinaryExpressions(top);
            // Overwrites the list built on the line above with the same chain's decomposition and
            // finds the pair index.
            int indexExpression = FindIndexExpressionForBinaryOperator(active, caret, out listExpressions);
            bool isVerbatim = StringHelper.IsVerbatimString(listExpressions[indexExpression].Name);
             
            string result = GetTextFirstElement(listExpressions[indexExpression], isVerbatim);
            result += TextCommands.Caret;
            result += GetTextLastElement(listExpressions[indexExpression + 1], isVerbatim);

            // The deleted range covers both operands and the operator between them.
            SourceRange sr = GetRefactoringRange(listExpressions[indexExpression], listExpressions[indexExpression + 1]);
            SourcePoint sp = sr.Start;
            textDocument.DeleteText(sr);
            StringHelper.InsertText(result, textDocument, sp);
        }
        #endregion
        #region ApplyRefactoring
        /// <summary>
        /// The selection is used only for literal elements and the caret only for operator
        /// elements.
        /// </summary>
        private void ApplyRefactoring(LanguageElement active, TextDocument textDocument, SourceRange selection, SourcePoint caret)
        {
            if (active == null)
                return;

            if (active is PrimitiveExpression)
                JoinStringsForPrimitive((PrimitiveExpression)active, textDocument, selection);
            if (active is BinaryOperatorExpression)
                JoinStringsForBinaryOperator((BinaryOperatorExpression)active, textDocument, caret);
        }
        #endregion
        #region Events concatenate strings
        private void rpConcatenateStrings_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            ea.Available = GetAvailability(ea.Element, ea.Selection.Exists, ea.SelectionRange, ea.Caret);
        }
        private void rpConcatenateStrings_Apply(object sender, ApplyContentEventArgs ea)
        {
            ApplyRefactoring(ea.Element, ea.TextDocument, ea.SelectionRange, ea.Caret);
        }
        /// <summary>
        /// Computes the same text that Apply would insert, without caret markers. It records the
        /// range to strike through, hooks the paint handler once, repaints and shows the popup. For
        /// a literal, the preview range is the selection itself, which availability has already
        /// aligned to operand boundaries.
        /// </summary>
        private void rpConcatenateStrings_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            List<PrimitiveExpression> listExpressions;
            string previewText=string.Empty;
            int index, dummy;

            LanguageElement active = ea.Element;

            if (active is PrimitiveExpression)
            {
                previewText = GetJointStringForPrimitive((PrimitiveExpression)active, ea.SelectionRange, out listExpressions, out index, out dummy);
                _PreviewRange = ea.SelectionRange;
            }
            else if (active is BinaryOperatorExpression)
            {
                index = FindIndexExpressionForBinaryOperator((BinaryOperatorExpression)active, ea.Caret, out listExpressions);
                bool isVerbatim = StringHelper.IsVerbatimString(listExpressions[index].Name);
                previewText += GetTextFirstElement(listExpressions[index], isVerbatim);
                previewText += GetTextLastElement(listExpressions[index + 1], isVerbatim);
                _PreviewRange = GetRefactoringRange(listExpressions[index], listExpressions[index + 1]);
            }
            else
                return;

            // Repeated previews must not subscribe the paint handler more than once.
            if (!_HandlingEditorForegroundPaint)
            {
                _HandlingEditorForegroundPaint = true;
                EventNexus.EditorPaintForeground += EventNexus_EditorPaintForeground;
            }
            // Invalidation uses the new _PreviewRange, so the strike-through gets drawn.
            InvalidatePreviews(ea); 
            CreatePreviewWindow(ea, previewText);
        }
        /// <summary>
        /// Hides the popup, unsubscribes the paint handler, and repaints the old area while
        /// _PreviewRange is still set. The range is cleared last, because InvalidatePreviews
        /// returns early on an empty range and the strike-through would then stay on screen.
        /// </summary>
        private void rpConcatenateStrings_HidePreview(object sender, HideContentPreviewEventArgs ea)
        {
            if (_PreviewWindow != null)
            {
                _PreviewWindow.HidePreview();
                _PreviewWindow = null;
            }

            if (_HandlingEditorForegroundPaint)
            {
                _HandlingEditorForegroundPaint = false;
                EventNexus.EditorPaintForeground -= EventNexus_EditorPaintForeground;
            }
            InvalidatePreviews(ea);
            _PreviewRange = SourceRange.Empty;
        }
        /// <summary>
        /// Repaints the preview range padded by two space widths horizontally and one line height
        /// vertically, so the edges of the strike-through are redrawn too.
        /// </summary>
        private void InvalidatePreviews(RefactoringPreviewEventArgs ea)
        {
            if (_PreviewRange.IsEmpty)
                return;
            int horzCushion = ea.TextView.SpaceWidth * 2;
            int vertCushion = ea.TextView.LineHeight;
            System.Drawing.Rectangle rect = ea.TextView.GetRectangleFromRange(_PreviewRange);
            rect.Inflate(horzCushion, vertCushion);
            ea.TextView.Invalidate(rect);
        }
        /// <summary>
        /// Draws a strike-through over the range to be replaced while a preview is active; it does
        /// nothing once the range is cleared.
        /// </summary>
        private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea)
        {
            if (_PreviewRange.IsEmpty)
                return;
            using (StrikeThrough paint = new StrikeThrough())
            {
                paint.TextView = ea.TextView;
                paint.FillColor = RefactorColors.StrikeThrough;
                paint.Range = _PreviewRange;
                paint.Paint(ea.Graphics);
            }
        }
        /// <summary>
        /// Hides any earlier popup before creating a new one anchored at the top of _PreviewRange,
        /// so the range must be set before this call.
        /// </summary>
        private void CreatePreviewWindow(PrepareRefactoringPreviewEventArgs ea, string strPreview)
        {
            if (ea == null)
                return;
            if (_PreviewWindow != null)
                _PreviewWindow.HidePreview();
            _PreviewWindow = new CodePreviewWindow(ea.TextView, _PreviewRange.Top);
            _PreviewWindow.AddCode(strPreview);
            _PreviewWindow.ShowPreview();
        }
        #endregion

        /// <summary>
        /// InitializeComponent must run first, because LoadUserInterfaceText writes to
        /// rpConcatenateStrings.
        /// </summary>
        public ConcatenateStringsPlugIn()
        {
            InitializeComponent();
            LoadUserInterfaceText();
        }
        /// <summary>
        /// Replaces the designer's DisplayName and Description with the UI resource text.
        /// </summary>
        public void LoadUserInterfaceText()
        {
            rpConcatenateStrings.DisplayName = DevExpress.Refactor.Core.UI.ConcatenateStrings.Name;
            rpConcatenateStrings.Description = DevExpress.Refactor.Core.UI.ConcatenateStrings.Description;
        }
        /// <summary>
        /// Disposing the container also disposes the provider it owns.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }
        /// <summary>
        /// Creates the provider inside components, sets its options (no selection required, no
        /// async mode) and wires the four handlers, with BeginInit and EndInit around the setup.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            rpConcatenateStrings = new RefactoringProvider(components);
            ((System.ComponentModel.ISupportInitialize)(rpConcatenateStrings)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            rpConcatenateStrings.ActionHintText = "";
            rpConcatenateStrings.AutoActivate = true;
            rpConcatenateStrings.AutoUndo = true;
            rpConcatenateStrings.Description = "Combines two or more concatenated string literals into a single string.";
            rpConcatenateStrings.NeedsSelection = false;
            rpConcatenateStrings.ProviderName = "Concatenate Strings";
            rpConcatenateStrings.Register = true;
            rpConcatenateStrings.SupportsAsyncMode = false;
            rpConcatenateStrings.Apply += new ApplyRefactoringEventHandler(rpConcatenateStrings_Apply);
            rpConcatenateStrings.HidePreview += new HideRefactoringPreviewEventHandler(rpConcatenateStrings_HidePreview);
            rpConcatenateStrings.CheckAvailability += new CheckAvailabilityEventHandler(rpConcatenateStrings_CheckAvailability);
            rpConcatenateStrings.PreparePreview += new PrepareRefactoringPreviewEventHandler(rpConcatenateStrings_PreparePreview);
            ((System.ComponentModel.ISupportInitialize)(rpConcatenateStrings)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
    }
}
