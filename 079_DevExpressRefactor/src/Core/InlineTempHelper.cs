/*
 * Decides, by reading the raw text of the active document on each side of a reference inside a
 * larger expression, whether a value of a given operator priority placed at that reference needs
 * modification. ValueNeedsModification fetches the two text pieces, and GetOperationsPriority
 * finds the nearest operator on each side, which is either a single symbol or a
 * whitespace-delimited word. GetOperationPriority then ranks that operator 0, 1, 2 or -1. The
 * priority passed in is kept in a field while the checks run.
 */
using System;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;

namespace DevExpress.Refactor.Core {
	using SolriNex = DevExpress.SolriNex.Core.SolriNex;
	[Obsolete("Do not use. Use SimplificationEngine instead."), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class InlineTempHelper {
		/// <summary>
		/// Overwritten from the argument on every ValueNeedsModification call, so its value only
		/// has meaning during that call.
		/// </summary>
		private int _ExpressionOperationPriority = 0;

		public InlineTempHelper() {
		}
		private bool IsSingleCharOperation(char operation) {
			switch (operation) {
				case '+':
				case '-':
				case '*':
				case '/':
				case '%':
				case '^':
					return true;
			}
			return false;
		}
		private string ReverseString(string text) {
			string result = string.Empty;
			if (text == string.Empty)
				return result;
			for (int i = text.Length - 1; i >= 0; i--)
				result += text[i];
			return result;
		}
		/// <summary>
		/// The left side uses its last non-whitespace character and the right side its first. If
		/// that character is not one of the six symbols, the whole adjacent word is ranked instead;
		/// for example, left text "a And " yields "And", which has priority 2. When neither a
		/// symbol nor a known word is found, the result is -1.
		/// </summary>
		private void GetOperationsPriority(string expressionLeft, string expressionRight, out int leftOperationPriority, out int rightOperationPriority) {
			leftOperationPriority = -1;
			rightOperationPriority = -1;
			char leftChar = '\0';
			char rightChar = '\0';
			for (int i = expressionLeft.Length - 1; i >= 0; i--) {
				char c = expressionLeft[i];
				if (!char.IsWhiteSpace(c)) {
					leftChar = c;
					break;
				}
			}
			for (int i = 0; i < expressionRight.Length; i++) {
				char c = expressionRight[i];
				if (!char.IsWhiteSpace(c)) {
					rightChar = c;
					break;
				}
			}
			if (IsSingleCharOperation(leftChar))
				leftOperationPriority = GetOperationPriority(leftChar.ToString());
			else {
				string leftWord = GetLeftWordOperation(expressionLeft);
				leftOperationPriority = GetOperationPriority(leftWord);
			}
			if (IsSingleCharOperation(rightChar))
				rightOperationPriority = GetOperationPriority(rightChar.ToString());
			else {
				string rightWord = GetRightWordOperation(expressionRight);
				rightOperationPriority = GetOperationPriority(rightWord);
			}
		}
		private char GetLeftOperation(string expressionLeft) {
			for (int i = expressionLeft.Length - 1; i >= 0; i--) {
				char c = expressionLeft[i];
				if (!Char.IsWhiteSpace(c))
					return c;
			}
			return '\0';
		}
		private string GetLeftWordOperation(string expressionLeft) {
			string result = string.Empty;
			string text = expressionLeft.TrimEnd();
			for (int i = text.Length - 1; i >= 0; i--) {
				char c = text[i];
				if (Char.IsWhiteSpace(c))
					break;
				result += c;
			}
			return ReverseString(result);
		}
		private string GetRightWordOperation(string expressionRight) {
			string result = string.Empty;
			string text = expressionRight.TrimStart();
			for (int i = 0; i < text.Length; i++) {
				char c = text[i];
				if (Char.IsWhiteSpace(c))
					break;
				result += c;
			}
			return result;
		}
		/// <summary>
		/// Returns true when the surrounding operators bind tighter than the value. For example,
		/// passing 0 for a sum that follows "x * " gives a left priority of 1, which is greater
		/// than 0. It also returns true for a preceding '-' with priority 0, for priority-2
		/// neighbours of a priority-2 value, for a preceding '!' or "not", for an empty left text
		/// under a logical inversion, and for a '/' before a priority-1 value.
		/// </summary>
		public bool ValueNeedsModification(LanguageElement binaryExpression, LanguageElement reference, int expressionOperationPriority) {
			if ((binaryExpression == null) || (reference == null))
				return false;
			this._ExpressionOperationPriority = expressionOperationPriority;
			// The left text runs from the start of the enclosing expression to the start of the
			// reference, and the right text runs from the reference's end to the expression's end.
			string expressionLeft = SolriNex.Documents.ActiveTextDocument.GetText(binaryExpression.Range.Start, reference.Range.Start);
			string expressionRight = SolriNex.Documents.ActiveTextDocument.GetText(reference.Range.End, binaryExpression.Range.End);
			int leftOperationPriority = -1;
			int rightOperationPriority = -1;
			GetOperationsPriority(expressionLeft, expressionRight, out leftOperationPriority, out rightOperationPriority);
			if ((_ExpressionOperationPriority < leftOperationPriority) || (_ExpressionOperationPriority < rightOperationPriority))
				return true;
			char leftOperation = GetLeftOperation(expressionLeft);
			string leftWordOperation = GetLeftWordOperation(expressionLeft);
			if ((leftOperation == '-') && (_ExpressionOperationPriority == 0))
				return true;
			if ((_ExpressionOperationPriority == 2) && ((rightOperationPriority == 2) || (leftOperationPriority == 2)))
				return true;
			if ((leftOperation == '!') || (leftWordOperation.ToLower() == "not"))
				return true;
			if (expressionLeft.Length == 0 && binaryExpression.Parent is LogicalInversion)
				return true;
			if ((_ExpressionOperationPriority == 1) && (leftOperationPriority == 1) && (leftOperation == '/'))
				return true;
			return false;
		}
		/// <summary>
		/// The match ignores case, so "And" and "MOD" are found. Unknown text, including an empty
		/// word, gives -1. '%' ranks 2, not alongside '*' and '/'.
		/// </summary>
		public static int GetOperationPriority(string operation) {
			switch (operation.ToLower()) {
				case "+":
				case "-":
					return 0;
				case "*":
				case "/":
					return 1;
				case "!":
				case "&":
				case "%":
				case "and":
				case "mod":
				case "^":
				case "xor":
				case "or":
				case "not":
					return 2;
			}
			return -1;
		}
	}
}
