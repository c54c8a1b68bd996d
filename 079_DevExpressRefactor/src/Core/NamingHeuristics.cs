/*
 * Suggests identifier names for extracted methods and variables from the source model around a
 * selection or expression. SuggestMethodName tries its sources in a fixed order: an XML literal,
 * an explicit parameter, a comment on or just above the selection, an assignment to a non-local,
 * the target of an assignment or initializer, and finally the enclosing element's own name.
 * SuggestExpressionName builds names from an expression's shape, recursing through qualifiers. The
 * results are then cleaned of characters that cannot appear in an identifier and made unique in
 * their scope, with a suffix added when the name would be a keyword.
 */
using System;
using System.Text;
using System.Collections;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Text;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.Refactor.Core {
	using SolriNex = DevExpress.SolriNex.Core.SolriNex;
	/// <summary>
	/// Holds only static members; the private constructor prevents instances.
	/// </summary>
	public sealed class NamingHeuristics {
		private const string STR_A = "a";
		private const string STR_An = "an";
		private const string STR_The = "the";
		private const string STR_Set = "Set";
		/// <summary>
		/// Composite format filled with the shared name, so "Delta{0}" with "x" gives "Deltax".
		/// </summary>
		private const string STR_Delta = "Delta{0}";
		private NamingHeuristics() {
		}
		private static string FormatPropertyNameFromParam(string name) {
			return FormatName("PropertyNameFromParam", name);
		}
		private static string FormatPropertyNameFromField(string name) {
			return FormatName("PropertyNameFromField", name);
		}
		private static string FormatLocalName(string name) {
			return FormatName("FormatLocalName", name);
		}
		/// <summary>
		/// The three wrappers above differ only in the key they pass here along with the name.
		/// </summary>
		private static string FormatName(string formatProvider, string name) {
			return SolriNex.Strings.Get(formatProvider, name);
		}
		private static string FormatName(string name) {
			return FormatPropertyNameFromParam(name);
		}
		/// <summary>
		/// The qualifier is named recursively and the member name appended, so for "a.b" the
		/// qualifier gives "a" and the result is "ab".
		/// </summary>
		private static string SuggestElementReferenceName(ElementReferenceExpression expression) {
			StringBuilder newName = new StringBuilder();
			newName.Append(SuggestExpressionName(expression.Qualifier));
			newName.Append(expression.Name);
			return newName.ToString();
		}
		private static string SuggestMethodReferenceName(MethodReferenceExpression expression) {
			StringBuilder newName = new StringBuilder();
			newName.Append(SuggestExpressionName(expression.Qualifier));
			newName.Append(expression.Name);
			return newName.ToString();
		}
		private static string SuggestTypeCastExpressionName(TypeCastExpression expression) {
			if (expression == null) return string.Empty;
			return SuggestExpressionName(expression.Target);
		}
		private static string SuggestObjectCreationExpressionName(ObjectCreationExpression expression) {
			if ((expression == null) || (expression.ObjectType == null)) return string.Empty;
			// For example, "new List()" gives "newList".
			return "new" + expression.ObjectType.Name;
		}
		/// <summary>
		/// Applies only to subtraction where both sides share a name. The check below passes as
		/// soon as either side is an element reference.
		/// </summary>
		private static string SuggestBinaryDeltaName(BinaryOperatorExpression expression) {
			if (expression == null) return String.Empty;
			if (expression.BinaryOperator != BinaryOperatorType.Subtract) return String.Empty;
			Expression leftExpression = expression.LeftSide;
			Expression rightExpression = expression.RightSide;
			if ((leftExpression == null) || (rightExpression == null)) return String.Empty;
			if ((leftExpression.ElementType != LanguageElementType.ElementReferenceExpression) && (rightExpression.ElementType != LanguageElementType.ElementReferenceExpression)) return String.Empty;
			if (leftExpression.Name != rightExpression.Name) return String.Empty;
			return String.Format(STR_Delta, leftExpression.Name);
		}
		private static string SuggestBinaryDivisionName(BinaryOperatorExpression expression) {
			if (expression == null) return String.Empty;
			if (expression.BinaryOperator != BinaryOperatorType.Divide) return String.Empty;
			Expression leftExpression = expression.LeftSide;
			Expression rightExpression = expression.RightSide;
			if ((leftExpression == null) || (rightExpression == null)) return String.Empty;
			if (leftExpression.ElementType != LanguageElementType.ElementReferenceExpression) return String.Empty;
			PrimitiveExpression rightPrimitiveExpression = rightExpression as PrimitiveExpression;
			if (rightPrimitiveExpression == null) return String.Empty;
			if (PrimitiveTypeUtils.IsIntegerType(rightPrimitiveExpression.PrimitiveType) == false) return String.Empty;
			// Names a division of a reference by an integer literal after the fraction, e.g.
			// "total / 4" gives "quarter" followed by the formatted "total".
			decimal value = (decimal) rightPrimitiveExpression.PrimitiveValue;
			string partName = GetPartName(value);
			if ((partName == null) || (partName.Length == 0)) return String.Empty;
			return partName + FormatPropertyNameFromParam(leftExpression.Name);
		}
		/// <summary>
		/// Divisors 0 and 1, and values not in the table, give an empty string. A value outside the
		/// Int32 range makes Convert throw, which is caught and also gives an empty string.
		/// </summary>
		private static string GetPartName(decimal value) {
			try {
				string[] result = new string[] {"", "", "half", "third", "quarter", "fifth", "sixth", "seventh", "eighth", "ninth", "tenth"};
				int index = Convert.ToInt32(value);
				if ((index >= 0) && (index < result.Length))
					return result[index];
				switch (index) {
					case 16:
						return "sixteenth";
					case 100:
						return "hundredth";
					case 1000:
						return "thousandth";
				}
			} catch {
				return string.Empty;
			}
			return string.Empty;
		}
		/// <summary>
		/// The delta pattern is tried before the division pattern; the first non-empty result wins.
		/// </summary>
		private static string SuggestBinaryOperatorName(BinaryOperatorExpression expression) {
			if (expression == null) return String.Empty;
			string name = SuggestBinaryDeltaName(expression);
			if ((name != null) && (name.Length > 0)) return name;
			name = SuggestBinaryDivisionName(expression);
			if ((name != null) && (name.Length > 0)) return name;
			return String.Empty;
		}
		private static string SuggestSourceExpressionName(IHasQualifier expression) {
			if (expression == null) return string.Empty;
			return SuggestExpressionName(expression.Qualifier);
		}
		/// <summary>
		/// Returns the first comment, in collection order, that starts on the selection's first
		/// line or on the line just above it.
		/// </summary>
		private static Comment GetAppropriateComment(LanguageElement element, SourceRange range) {
			CommentCollection comments = SourceModelUtils.GetComments(element as CodeElement);
			for (int i = 0; i < comments.Count; i++) {
				if (range.Start.Line - 1 == comments[i].StartLine) return comments[i];
				if (range.Start.Line == comments[i].StartLine) return comments[i];
			}
			return null;
		}
		private static bool IsArticle(string word) {
			if (word.ToLower() == STR_A) return true;
			if (word.ToLower() == STR_An) return true;
			if (word.ToLower() == STR_The) return true;
			return false;
		}
		/// <summary>
		/// Accepts letters, plus hyphens that are neither first nor last, so "well-known" passes
		/// and "-x" fails. On the first other character, a '.' at index 2 or later returns true at
		/// once without checking the rest; any other character returns false. Articles are
		/// rejected.
		/// </summary>
		private static bool IsWord(string word) {
			if ((word == null) || (word.Length == 0)) return false;
			if (IsArticle(word)) return false;
			int length = word.Length;
			for (int i = 0; i < length; i++) {
				char letter = word[i];
				if (Char.IsLetter(letter) == false)
					if (((letter == '-') && (i > 0) && (i < length - 1)) == false) {
						if ((letter == '.') && (i > 1)) return true;
						return false;
					}
			}
			return true;
		}
		private static bool IsEndWord(string word) {
			if ((word == null) || (word.Length == 0)) return false;
			return word.LastIndexOf(".") >= 0;
		}
		/// <summary>
		/// Only these ten characters are stripped; others, such as digits and hyphens, stay for
		/// IsWord to judge.
		/// </summary>
		private static string RemoveSpecialCharacters(string word) {
			if ((word == null) || (word.Length == 0)) return String.Empty;
			string result = word;
			result = result.Replace(":", String.Empty);
			result = result.Replace("!", String.Empty);
			result = result.Replace(";", String.Empty);
			result = result.Replace("#", String.Empty);
			result = result.Replace("@", String.Empty);
			result = result.Replace("$", String.Empty);
			result = result.Replace("%", String.Empty);
			result = result.Replace(",", String.Empty);
			result = result.Replace("?", String.Empty);
			result = result.Replace(".", String.Empty);
			return result;
		}
		/// <summary>
		/// Non-words before the first word are skipped. After that, consecutive words are
		/// collected, articles are skipped, and the loop stops at any other non-word. For example,
		/// "1." "read" "the" "config" "x2" yields "read" and "config".
		/// </summary>
		private static string[] ExtractWordsForName(string[] words) {
			if ((words == null) || (words.Length == 0)) return words;
			bool inBegin = true;
			ArrayList resultArray = new ArrayList();
			for (int i = 0; i < words.Length; i++) {
				string word = words[i];
				word = RemoveSpecialCharacters(word);
				bool isWord = IsWord(word);
				if (inBegin) {
					if (isWord) {
						inBegin = false;
						resultArray.Add(word);
					}
					if (IsEndWord(word)) break;
					continue;
				}
				if (isWord) {
					resultArray.Add(word);
					if (IsEndWord(word)) break;
					continue;
				}
				if (IsArticle(word) && !IsEndWord(word)) continue;
				break;
			}
			return (string[]) resultArray.ToArray(typeof(string));
		}
		private static bool IsSpecialWord(string word) {
			if ((word == null) || (word.Length == 0)) return false;
			word = word.Trim().ToLower();
			return ((word == "todo") || (word == "todo:"));
		}
		private static string AnalyzeComment(Comment comment) {
			StringBuilder newName = new StringBuilder();
			string name = comment.Name;
			string[] words = name.Split(' ');
			if (words.Length <= 0) return newName.ToString();
			words = ExtractWordsForName(words);
			for (int i = 0; i < words.Length; i++) {
				string word = words[i].Trim();
				if (word.Length <= 0) continue;
				string firstWord = StringUtils.ExtractStartingWord(word);
				if (IsArticle(word) || (firstWord == String.Empty) || IsSpecialWord(word)) continue;
				firstWord = StringUtils.SubstringToUpper(firstWord, 0, 1);
				newName.Append(firstWord);
			}
			return newName.ToString();
		}
		/// <summary>
		/// Deletes one character at each position where the delimiter is found, until IndexOf finds
		/// no more matches. A null or empty delimiter falls back to ".". For example, "a.b.c"
		/// becomes "abc".
		/// </summary>
		private static string ReplaceDelimitersFromName(string name, string delimiter) {
			string result = name;
			if (SolriNex.StrUtil.IsNullOrEmpty(name)) return result;
			if (SolriNex.StrUtil.IsNullOrEmpty(delimiter)) delimiter = ".";
			int index = result.IndexOf(delimiter);
			while (index >= 0) {
				result = result.Remove(index, 1);
				index = result.IndexOf(delimiter);
			}
			return result;
		}
		/// <summary>
		/// Uses the member, pointer and type access operators of the active language, so qualified
		/// names collapse into one identifier.
		/// </summary>
		private static void ReplaceAccessDelimitersFromName(ref string name){
			if (SolriNex.StrUtil.IsNullOrEmpty(name)) return;
			string memberAccessOperator = SolriNex.Language.MemberAccessOperator;
			string pointerAccessOperator = SolriNex.Language.PointerAccessOperator; 
			string typeAccessOperator = SolriNex.Language.TypeAccessOperator;
			name = ReplaceDelimitersFromName(name, memberAccessOperator);
			name = ReplaceDelimitersFromName(name, pointerAccessOperator);
			name = ReplaceDelimitersFromName(name, typeAccessOperator);
		}
		/// <summary>
		/// This is the last fallback. It uses the element's name, or an event accessor's event name
		/// when that is null, or an empty string. Class operators are renamed to
		/// SharedText.Operator, and SharedText.Extracted is always appended.
		/// </summary>
		private static string GetNameFromTarget(LanguageElement target) {
			string name = target.Name;
			if ((name == null) && (target is EventAccessor)) name = ((EventAccessor)target).EventName;
			if (name == null) name = string.Empty;
			ReplaceAccessDelimitersFromName(ref name);
			if ((target is Method) && (((Method)target).IsClassOperator))
				 name = SharedText.Operator;
			return name + SharedText.Extracted;
		}
		/// <summary>
		/// The format key depends on how the expression's level-1 part is declared: a parameter, a
		/// local or a field. Null means no formatting; this happens when the expression has no
		/// qualifier or that part is not an element reference. Undeclared names fall back to the
		/// local key.
		/// </summary>
		private static string GetFormatProvider(Expression expression) {
			if (!(expression is IHasQualifier)) return null;
			Expression classExpression = expression.GetByLevel(1);
			if (!(classExpression is ElementReferenceExpression)) return null;
			LanguageElement declarationElement = SourceModelUtils.FindLocalDeclaration(classExpression);
			if (declarationElement != null) {
				if (declarationElement is Param)
					return "PropertyNameFromParam";
				return "PropertyNameFromLocal";
			}
			declarationElement = SourceModelUtils.FindFieldDeclaration(classExpression);
			if (declarationElement != null)
				return "PropertyNameFromField";
			return "PropertyNameFromLocal";
		}
		/// <summary>
		/// Uses the last root node of the selection. If it assigns to an unqualified name with no
		/// local declaration, such as "count = 0;" where count is not a local, the result is "Set"
		/// plus the field-formatted name.
		/// </summary>
		private static string GetSetPropertyName(LanguageElement target, SourceRange selection) {
			if ((target == null) || (selection.IsEmpty)) return string.Empty;
			NodesSelection ns = NodesSelection.Get(target, selection);
			LanguageElementCollection leCollection = ns.RootNodes;
			if (leCollection.Count == 0) return string.Empty;
			LanguageElement statement = leCollection[leCollection.Count - 1];
			if (!(statement is Assignment)) return string.Empty;
			Assignment assignment = (Assignment) statement;
			Expression leftSide = assignment.LeftSide;
			if (!(leftSide is ElementReferenceExpression)) return string.Empty;
			ElementReferenceExpression reference = (ElementReferenceExpression) leftSide;
			if (reference.Qualifier != null) return string.Empty;
			LanguageElement declarationElement = SourceModelUtils.FindLocalDeclaration(reference, reference.Name);
			if (declarationElement != null) return string.Empty;
			return STR_Set + FormatPropertyNameFromField(reference.Name);
		}
		/// <summary>
		/// Applies when the selection lies inside the right side of an assignment to a plain
		/// reference, or inside a variable's initializer. The result is SharedText.Get plus the
		/// formatted assigned name.
		/// </summary>
		private static string GetNameFromLeftSide(LanguageElement target, SourceRange selection) {
			if ((target == null) || (selection.IsEmpty)) return string.Empty;
			LanguageElement expression = target.GetChildAt(selection.Start);
			if (expression == null) return string.Empty;
			expression = expression.GetParentStatementOrVariable();
			if (expression == null) return string.Empty;
			if ((!(expression is Assignment)) && (!(expression is InitializedVariable))) return string.Empty;
			string name = string.Empty;
			if (expression is Assignment) {
				Assignment assignment = (Assignment)expression;
				if ((assignment.Expression == null) || (!assignment.Expression.Range.Contains(selection)))
					return string.Empty;
				if (!(assignment.LeftSide is ElementReferenceExpression))
					return string.Empty;
				name = ((Assignment)expression).LeftSide.Name;
			} else if (expression is InitializedVariable) {
				InitializedVariable variable = (InitializedVariable)expression;
				if ((variable.Expression == null) || (!variable.Expression.Range.Contains(selection)))
					return string.Empty;
				name = variable.Name;
			}
			return SharedText.Get + FormatName(name);	
		}
		/// <summary>
		/// An XML literal returns early. Otherwise the sources are tried in order: param, comment,
		/// set-property, left side, then target name. Param must be non-null because its Length is
		/// read. Only the comment-derived name is cut to maxLength.
		/// </summary>
		private static string SuggestMethodNameCore(LanguageElement target, SourceRange selection, string param, int maxLength) {
			string newName = string.Empty;
			Expression expression = ExtractionUtils.GetSelectedXmlLiteral(target, selection);
			if (expression != null) {
				newName = SuggestXmlLiteralName(expression);
				return SharedText.Get + FormatName(newName);
			}
			Comment comment = GetAppropriateComment(target, selection);
			if (param.Length > 0)
				newName = SharedText.Get + FormatName(param);
			else if (comment != null) {
				newName = AnalyzeComment(comment);
				if (newName.Length > maxLength)
					newName = LimitNameLength(newName, maxLength);
			}
			if (newName.Length == 0) newName = GetSetPropertyName(target, selection);
			if (newName.Length == 0) newName = GetNameFromLeftSide(target, selection);
			if (newName.Length == 0) newName = GetNameFromTarget(target);
			return newName;
		}
		/// <summary>
		/// Keeps only the characters the current language accepts after an identifier's first
		/// character, so spaces and punctuation from comments disappear.
		/// </summary>
		private static string RemoveInvalidCharacters(string name) {
			if ((name == null) || (name.Length == 0)) return name;
			StringBuilder sb = new StringBuilder();
			foreach (char c in name) {
				if (SolriNex.Language.IsTrailingIdentifierChar(c))
					sb.Append(c);
			}
			return sb.ToString();
		}
		/// <summary>
		/// Takes the name of the first XML node; if that node is text, the name of the XML
		/// expression's parent is used instead. A missing name becomes empty.
		/// </summary>
		private static string SuggestXmlLiteralName(Expression expression) {
			if (expression == null) return string.Empty;
			XmlExpression xml = expression as XmlExpression;
			if (xml == null) return string.Empty;
			if (xml.NodeCount == 0) return string.Empty;
			LanguageElement node = xml.Nodes[0] as LanguageElement;
			if (node is HtmlText) {
				string name = xml.Parent.Name;
				return GetCorrectName(name);
			}
			if (node != null) return GetCorrectName(node.Name);
			return string.Empty;
		}
		private static string GetCorrectName(string name) {
			if (name == null)
				return string.Empty;
			else
				return name;
		}
		/// <summary>
		/// A null scope returns the name unchanged, even when it is null, while an empty name gives
		/// an empty string. Case sensitivity comes from the project and defaults to insensitive. A
		/// result that is a keyword gets SharedText.Extracted appended.
		/// </summary>
		public static string MakeUniqueName(LanguageElement scope, string name) {
			if (scope == null) return name;
			if ((name == null) || (name.Length == 0)) return String.Empty;
			string result = name;
			bool caseSensitive = false;
			ProjectElement project = scope.Project;
			if (project != null)
				caseSensitive = project.IsCaseSensitiveLanguage;
			result = NameCollision.GetUniqueNameInsideScope(scope, result, caseSensitive);
			if (SolriNex.Language.IsKeyword(result))
				result = String.Format("{0}{1}", result, SharedText.Extracted);
			return result;
		}
		/// <summary>
		/// Plain truncation from the front; a null or empty name becomes an empty string.
		/// </summary>
		public static string LimitNameLength(string name, int maxLength) {
			if ((name == null) || (name.Length == 0)) return String.Empty;
			if (name.Length <= maxLength) return name;
			return name.Substring(0, maxLength);
		}
		/// <summary>
		/// Uniqueness is checked against the nearest enclosing class, interface or struct, or
		/// against the target's parent when there is none.
		/// </summary>
		public static string SuggestMethodName(LanguageElement target, SourceRange selection, string param, int maxLength) {
			if (target == null) return string.Empty;
			string newName = SuggestMethodNameCore(target, selection, param, maxLength);
			newName = RemoveInvalidCharacters(newName);
			LanguageElement element = target.GetParentClassInterfaceOrStruct();
			if (element == null) element = target.Parent;
			newName = MakeUniqueName(element, newName);
			return newName;
		}
		/// <summary>
		/// Removes the characters beyond maxLength from the end of the original-name portion, so
		/// any appended suffix survives. For example, with original "Foo", new "FooBar1" and max 5,
		/// the excess is 2, index 1 is used, and the result is "Fbar1".
		/// </summary>
		public static string LimitNameLength(string originalName, string newName, int maxLength) {
			if ((originalName == null) || (originalName.Length == 0)) return originalName;
			if ((newName == null) || (newName.Length == 0)) return originalName;
			if (newName.Length > maxLength) {
				int lengthDelta = newName.Length - originalName.Length;
				int startRemovePosition = newName.Length - maxLength;
				int index = newName.Length - lengthDelta - startRemovePosition;
				newName = newName.Remove(index, startRemovePosition);
			}
			return newName;
		}
		/// <summary>
		/// The name is formatted by the declaration-based key when one applies, then by the
		/// local-name format. It is made unique first in the enclosing method or accessor and then
		/// in the type. initExpression must be non-null.
		/// </summary>
		public static string FormatVariableName(Expression initExpression, string name) {
			string result = name;
			string formatProvider = GetFormatProvider(initExpression);
			if ((formatProvider != null) && (formatProvider.Length > 0))
				result = FormatName(formatProvider, name);
			result = FormatLocalName(result);
			result = MakeUniqueName(initExpression.GetParentMethodOrAccessor(), result);
			result = MakeUniqueName(initExpression.GetParentTypeDeclaration(), result);
			return result;
		}
		/// <summary>
		/// An XML literal name takes precedence. After that, the expression's kind selects exactly
		/// one strategy in the order listed, and unmatched kinds give an empty string.
		/// </summary>
		public static string SuggestExpressionName(Expression expression) {
			string newName = string.Empty;
			if (expression == null) return newName;
			newName = SuggestXmlLiteralName(expression);
			if ((newName != null) && (newName.Length > 0)) return newName;
			if (expression.ElementType == LanguageElementType.ElementReferenceExpression)
				newName = SuggestElementReferenceName((ElementReferenceExpression)expression);
			else if (expression.ElementType == LanguageElementType.MethodReferenceExpression)
				newName = SuggestMethodReferenceName((MethodReferenceExpression)expression);
			else if (expression is IHasQualifier)
				newName = SuggestSourceExpressionName((IHasQualifier)expression);
			else if (expression is BinaryOperatorExpression)
				newName = SuggestBinaryOperatorName((BinaryOperatorExpression) expression);
			else if (expression is TypeCastExpression)
				newName = SuggestTypeCastExpressionName((TypeCastExpression)expression);
			else if ((expression is ObjectCreationExpression))
				newName = SuggestObjectCreationExpressionName((ObjectCreationExpression)expression);
			return newName;
		}
	}
}
