/*
 * Turns a string concatenation chain, joined with + or &, into a single String.Format call, as a
 * refactoring with a preview. The host raises CheckAvailability, which finds the outermost chain
 * around the caret or selection, flattens it into its pieces, and keeps only the pieces wholly
 * inside the selection. It then validates those pieces. Apply rebuilds the same piece list and
 * generates a format string with numbered placeholders plus an argument list. It then replaces the
 * pieces' range with the call. PreparePreview and HidePreview hook the editor's paint event to
 * mark that range and show the generated code. Validation shares state through
 * _ExpressionHasStringElementReferences, and cached document and resolver fields that
 * InitializeFields clears before each check.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.SolriNex.UserControls;

namespace Refactor_UseStringFormat
{
	public partial class UseStringFormat : StandardPlugIn
	{
		/// <summary>
		/// Action hint whose feature and text are set by LoadUserInterfaceText.
		/// </summary>
		private ActionHint actComposition;
		/// <summary>
		/// Provider whose six events, wired in InitializeComponent, drive availability, preview,
		/// setup, teardown and apply.
		/// </summary>
		private RefactoringProvider rpComposition;
		private IContainer components = null;

		const string STR_String = "String";
		const string STR_string = "string";
		const string STR_Empty = "Empty";
		const string STR_SystemString = "System.String";
		const string STR_SystemInt32 = "System.Int32";

		/// <summary>
		/// Created on first use by the Resolver property; cleared by InitializeFields so each check
		/// gets a fresh resolver.
		/// </summary>
		private SourceTreeResolver _Resolver = null;
		/// <summary>
		/// Set to true by AreValidExpressionElements when any piece is a text-like literal or a
		/// reference resolving to System.String, and never set back to false there.
		/// IsValidAssignmentReferenceType reads it to skip the check that the chain is assigned to
		/// a string.
		/// </summary>
		private bool _ExpressionHasStringElementReferences = false;
		/// <summary>
		/// Guards the paint handler so it is subscribed at most once between PreparePreview and
		/// HidePreview.
		/// </summary>
		private bool _HandlingEditorForegroundPaint = false;
		private CodePreviewWindow _CodePreviewWindow = null;
		/// <summary>
		/// Cached active document, filled lazily by the TextDocument property and cleared by
		/// InitializeFields.
		/// </summary>
		private TextDocument _TextDocument = null;
		/// <summary>
		/// Holds the index passed into GetNewParameterIndex, so the index can be restored when no
		/// matching piece is found.
		/// </summary>
		private int _ParameterIndex;
		/// <summary>
		/// Range that the paint handler strikes through and marks with the insert symbol; set in
		/// PreparePreview and left as is by HidePreview.
		/// </summary>
		private SourceRange _SelectionRange;

		public UseStringFormat()
		{
			// Must run first, because LoadUserInterfaceText writes to the provider and action hint
			// that it creates.
			InitializeComponent();
			LoadUserInterfaceText();
		}

		public void LoadUserInterfaceText()
		{
			// Overrides the designer-set texts with the shared UI resources; NeedsSelection is
			// also forced on here.
			rpComposition.Description = DevExpress.Refactor.Core.UI.UseStringFormat.Description;
			rpComposition.DisplayName = DevExpress.Refactor.Core.UI.UseStringFormat.Name;
			rpComposition.NeedsSelection = true;
			rpComposition.CodeIssueMessage = "String.Format can be used";
			actComposition.Feature = DevExpress.Refactor.Core.SharedText.Refactoring;
			actComposition.Text = DevExpress.Refactor.Core.UI.UseStringFormat.Name;
		}
		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
		}

		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}
		#region InitializeComponent
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.actComposition = new DevExpress.SolriNex.PlugInCore.ActionHint(this.components);
			this.rpComposition = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.actComposition)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rpComposition)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// actComposition
			// 
			this.actComposition.Color = System.Drawing.Color.Red;
			this.actComposition.Feature = null;
			this.actComposition.OptionsPath = null;
			this.actComposition.ResetDisplayCountOnStartup = false;
			this.actComposition.Text = "$Use StringFormat";
			// 
			// rpComposition
			// 
			this.rpComposition.ActionHintText = "";
			this.rpComposition.AutoActivate = true;
			this.rpComposition.AutoUndo = true;
			this.rpComposition.Description = "$Converts a string composition expression into a String.Format.";
			this.rpComposition.ProviderName = "Use String.Format";
			this.rpComposition.Register = true;
			this.rpComposition.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpComposition_CheckAvailability);
			this.rpComposition.SetUp += new DevExpress.Refactor.Core.SetUpRefactoringEventHandler(this.rpComposition_SetUp);
			this.rpComposition.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpComposition_PreparePreview);
			this.rpComposition.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpComposition_HidePreview);
			this.rpComposition.TearDown += new DevExpress.Refactor.Core.TearDownRefactoringEventHandler(this.rpComposition_TearDown);
			this.rpComposition.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpComposition_Apply);
			((System.ComponentModel.ISupportInitialize)(this.actComposition)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rpComposition)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion
		#region Main methods

		/// <summary>
		/// Climbs the parent chain from the active element to the outermost binary expression of
		/// the concatenation. For example, with the caret on b in s = a + b + c (parsed as (a + b)
		/// + c), the parent is (a + b), so looping is true. The next step reaches ((a + b) + c),
		/// and the step after reaches the assignment, which ends the loop. The result is ((a + b) +
		/// c).
		/// </summary>
		private BinaryOperatorExpression GetTopBinaryExpression(LanguageElement active)
		{
			// No active element means there is no chain to find.
			if(active == null)
				return null;

			LanguageElement parent = active.Parent;
			LanguageElement child = active;
			// Records whether the walk started inside a binary expression, so the climb can stop
			// at the first non-binary parent.
			bool looping = parent is BinaryOperatorExpression;

			// A plain binary expression sitting directly under a comparison, logical operation or
			// conditional cast is itself the top of the chain. The enclosing operator is never
			// folded into the format call.
			if((parent is RelationalOperation 
				|| parent is LogicalOperation 
				|| parent is ConditionalTypeCast) 
				&& (child is BinaryOperatorExpression 
				&& !(child is RelationalOperation) 
				&& !(child is LogicalOperation) 
				&& !(child is ConditionalTypeCast)))
				return child as BinaryOperatorExpression;
			
			// Climbs through binary expressions and through member, call and reference wrappers,
			// so a piece such as x.ToString() still leads up to its chain.
			while(parent is BinaryOperatorExpression 
				|| parent is QualifiedElementReference 
				|| parent is MethodCallExpression 
				|| parent is MethodReferenceExpression 
				|| parent is ElementReferenceExpression)
			{
				// A binary expression used as a method argument is taken as the chain itself, so
				// the call around it is not absorbed.
				if(parent is MethodCallExpression && active is BinaryOperatorExpression)
					return active as BinaryOperatorExpression;

				child = parent;
				parent = parent.Parent;
				// Stops once the climb leaves binary expressions, so the chain ends at its
				// assignment, initializer or other non-operator parent.
				if((looping && !(parent is BinaryOperatorExpression)) || (child is BinaryOperatorExpression && !(parent is BinaryOperatorExpression)))
					break;
				// Reaching a comparison, logical operation or conditional cast while climbing
				// means the chain is part of a condition, and no refactoring is offered.
				if(parent is RelationalOperation || parent is LogicalOperation || parent is ConditionalTypeCast)
					return null;
			}
			// Null when the climb ended on something that is not a binary expression, such as a
			// lone reference.
			return child as BinaryOperatorExpression;
		}
		/// <summary>
		/// Flattens a binary expression tree into its leaf pieces, in source order, by recursing
		/// left before right. For example, "a" + n + "b" yields ["a", n, "b"].
		/// </summary>
		private void GetElementsFromBinaryExpression(ArrayList list, BinaryOperatorExpression expression)
		{
			if(list == null || expression == null)
				return;

			Expression leftSide = expression.LeftSide;
			Expression rightSide = expression.RightSide;

			if(leftSide == null || rightSide == null)
				return;

			// Non-concatenating operators, and Basic's + (which may be numeric addition), are
			// checked by resolving both sides' types first.
			if((SolriNex.Language.IsBasic && expression.BinaryOperator == BinaryOperatorType.Add) || (expression.BinaryOperator != BinaryOperatorType.Add && expression.BinaryOperator != BinaryOperatorType.Concat))
			{
				IElement leftType = leftSide.Resolve(ParserServices.SourceTreeResolver);
				IElement rightType = rightSide.Resolve(ParserServices.SourceTreeResolver);

				// Both sides resolve to non-string types, so the whole sub-expression becomes one
				// argument. For example, in "x" + i * 2, the i * 2 part is kept as a single piece.
				if(leftType != null && rightType != null && leftType.FullName != STR_SystemString && rightType.FullName != STR_SystemString)
				{
					list.Add(expression);
					return;						
				}
				else
				{
					// Only Basic's + with a string or unresolved side goes on to be split into
					// pieces like a concatenation.
					if(expression.BinaryOperator != BinaryOperatorType.Add)
						return;
				}
			}

			// Recursing into nested binary sides keeps left-to-right order.
			// GetSelectedElementsRange and the placeholder numbering both rely on that order.
			if(leftSide is BinaryOperatorExpression)
			{
				GetElementsFromBinaryExpression(list, (BinaryOperatorExpression)leftSide);
			}
			else
			{
				list.Add(leftSide);
			}
			if(rightSide is BinaryOperatorExpression)
			{
				GetElementsFromBinaryExpression(list, (BinaryOperatorExpression)rightSide);
			}
			else
			{
				list.Add(rightSide);
			}
		}
		/// <summary>
		/// Keeps only the pieces lying wholly inside the selection, and flags a selection that cuts
		/// through a piece. For example, selecting n + "b" in "a" + n + "b" returns [n, "b"]. A
		/// selection ending inside "b" sets badSelection and stops the scan.
		/// </summary>
		private ArrayList GetExactlySelectedElements(SourceRange selectionRange, ArrayList elements, LanguageElement binaryExpression, ref bool badSelection)
		{
			ArrayList list = new ArrayList();
			// The early return leaves badSelection at the caller's value; callers start it as
			// false.
			if(elements == null || elements.Count == 0 || binaryExpression == null)
				return list;

			// A caret without a real selection stands for the whole chain, so every piece is
			// taken.
			if(selectionRange.IsEmpty || selectionRange.IsPoint)
				selectionRange = binaryExpression.Range;
				
			badSelection = false;
			for(int i = 0; i < elements.Count; i++)
			{
				LanguageElement element = elements[i] as LanguageElement;
				if(element != null)
				{
					bool start = false;
					bool end = false;
					
					if(selectionRange.Contains(element.Range.Start))
					{
						start = true;
					}
					if(selectionRange.Contains(element.Range.End))
					{
						end = true;
					}
					// Exactly one end of the piece inside the selection means the piece is split,
					// and the scan stops with what it has found so far.
					if(start != end)
					{
						badSelection = true;
						break;
					}
					if(start)
					{
						if(end)
						{
							list.Add(element);
						}
					}
				}
			}
			return list;
		}
		/// <summary>
		/// Accepts a selection that extends past the chain only by whitespace. When the selection
		/// starts before the chain, the text before it is checked. Otherwise the text after it is
		/// checked when the selection ends past it. Comparisons use logical ranges.
		/// </summary>
		private bool IsValidSelection(SourceRange range, LanguageElement binaryExpression)
		{
			if(range.IsEmpty || binaryExpression == null)
				return false;

			SourceRange logicalSelectionRange = range.LogicalRange;
			SourceRange compoundExpressionLogicalRange = binaryExpression.Range.LogicalRange;
			if(logicalSelectionRange.Start < compoundExpressionLogicalRange.Start)
			{
				SourceRange before = new SourceRange(logicalSelectionRange.Start, compoundExpressionLogicalRange.Start);
				string beforeText = TextDocument.GetText(before);
				if(beforeText.Trim() != string.Empty)
					return false;			
			}
			else if(logicalSelectionRange.End > compoundExpressionLogicalRange.End)
			{
				SourceRange after = new SourceRange(compoundExpressionLogicalRange.End, logicalSelectionRange.End);
				string afterText = TextDocument.GetText(after);
				if(afterText.Trim() != string.Empty)
					return false;			
			}
			return true;
		}
		/// <summary>
		/// Pieces that are not literals always pass. A literal passes only if it is a Char, String,
		/// SByte or IntPointer value, and each one that passes is counted through the ref counter.
		/// </summary>
		private bool IsValidElementType(LanguageElement element, ref int stringTypeReferencesCount)
		{
			if(element == null)
				return false;

			if(element is PrimitiveExpression)
			{
				PrimitiveExpression p = (PrimitiveExpression)element;
				if(p.PrimitiveType != PrimitiveType.Char 
					&& p.PrimitiveType != PrimitiveType.String 
					&& p.PrimitiveType != PrimitiveType.SByte 
					&& p.PrimitiveType != PrimitiveType.IntPointer)
					return false;

				// primitive type doesn't refer source code.
				// only for statistics of elements references count
				stringTypeReferencesCount++;
			}
			return true;
			
		}
		/// <summary>
		/// Elements that are not expressions pass unchecked. An expression passes only when it
		/// resolves to a declaration whose full name is System.String.
		/// </summary>
		private bool IsValidElementReferenceType(LanguageElement element)
		{
			if(element == null)
				return false;

			if(!(element is Expression))
				return true;

			Expression expression = (Expression)element;
			IElement declaration = expression.Resolve(Resolver);
			if(declaration != null && declaration.FullName == STR_SystemString)
				return true;

			return false;
		}
		/// <summary>
		/// Same System.String test as IsValidElementReferenceType, applied to an assignment target
		/// or a declared variable type.
		/// </summary>
		private bool IsValidExpressionType(IExpression exp)
		{
			if(exp == null)
				return false;

			IElement declaration = exp.Resolve(Resolver);
			if(declaration != null && declaration.FullName == STR_SystemString)
				return true;

			return false;
		}
		/// <summary>
		/// The chain is assigned to, or initializes, a string.
		/// </summary>
		private bool IsValidDeclarationType(LanguageElement active)
		{
			// Only the direct parent is examined. A chain that is returned, passed on, or nested
			// deeper fails this test, even when it is string-typed. For example, string s = a + b;
			// passes through the InitializedVariable branch.
			LanguageElement parent = active.Parent;
			if(parent is Assignment)
				return IsValidExpressionType(((Assignment)parent).LeftSide);
			if(parent is InitializedVariable)
				return IsValidExpressionType(((InitializedVariable)parent).MemberTypeReference);
			return false;
		}
		/// <summary>
		/// The selection (or the caret) lies on a concatenation chain of at least two pieces that
		/// can become one String.Format call: its operators join text, no piece is cut by the
		/// selection, and the chain holds a string or makes one.
		/// </summary>
		private bool IsValidSelectedBinaryExpression(SourceRange selectionRange, LanguageElement element)
		{
			// The top expression is validated first, because both the whitespace check and the
			// piece list depend on its range.
			BinaryOperatorExpression topExpression = GetTopBinaryExpression(element);
			if(topExpression == null || !IsValidBinaryOperator(topExpression))
				return false;
			// A caret or empty selection skips the whitespace check, since
			// GetExactlySelectedElements then treats the whole chain as selected.
			if(!selectionRange.IsEmpty && !selectionRange.IsPoint && !IsValidSelection(selectionRange, topExpression))
				return false;

			ArrayList elements = new ArrayList();
			GetElementsFromBinaryExpression(elements, topExpression);
			bool badSelection = false;
			ArrayList selectedElements = GetExactlySelectedElements(selectionRange, elements, topExpression, ref badSelection);
			// A single selected piece has nothing to join, so at least two are needed.
			if(badSelection || selectedElements.Count < 2)
				return false;
			// Must run before IsValidAssignmentReferenceType, because it sets the string-reference
			// flag that call reads.
			if(!AreValidExpressionElements(selectedElements))
				return false;
			return IsValidAssignmentReferenceType(topExpression);
		}
		/// <summary>
		/// A chain qualifies if it contains a string literal or a string reference. Otherwise, it
		/// qualifies only when its direct parent assigns it to, or initializes, a string.
		/// </summary>
		private bool IsValidAssignmentReferenceType(LanguageElement active)
		{
			if(active == null)
				return false;
			
			if(_ExpressionHasStringElementReferences)
				return true;

			if(!IsValidDeclarationType(active))
				return false;
			
			return true;
		}
		/// <summary>
		/// Only + and &amp; are accepted, after trimming. A null expression, a non-binary element,
		/// or missing operator text counts as valid.
		/// </summary>
		private bool IsValidBinaryOperator(LanguageElement expression)
		{
			if(expression == null)
				return true;

			BinaryOperatorExpression op = expression as BinaryOperatorExpression;
			if(op == null)
				return true;

			if(op.OperatorText == null)
				return true;

			string text = op.OperatorText.Trim();
			if(text != "+" && text != "&")
				return false;

			return true;
		}
		/// <summary>
		/// Rejects a piece that has no parent, or whose parent is a class or method, that is, a
		/// piece not inside an expression.
		/// </summary>
		private bool AreValidElementParents(LanguageElement element)
		{
			if(element == null)
				return false;

			LanguageElement parent = element.Parent;
			if(parent == null)
				return false;

			if(parent is Class || parent is Method)
				return false;

			return true;
		}
		/// <summary>
		/// Every piece must pass the literal-type and parent checks. Qualifying literals and
		/// element references resolving to System.String are then counted, so any count above zero
		/// raises the shared flag.
		/// </summary>
		private bool AreValidExpressionElements(ArrayList elements)
		{
			if(elements == null || elements.Count == 0)
				return false;

			int stringTypeCount = 0;
			for(int i = 0; i < elements.Count; i++)
			{
				LanguageElement element = elements[i] as LanguageElement;
				if(element != null)
				{
					if(!IsValidElementType(element, ref stringTypeCount))
						return false;

					if(!AreValidElementParents(element))
						return false;
					
					if(element is ElementReferenceExpression && IsValidElementReferenceType(element))
						stringTypeCount++;
				}
			}
			if(stringTypeCount > 0)
				_ExpressionHasStringElementReferences = true;

			return true;
		}
		/// <summary>
		/// The first selected node wins over the element under the caret; the caret element is used
		/// only when nothing is selected.
		/// </summary>
		private LanguageElement GetActiveElement(LanguageElement[] selectedElements, LanguageElement element)
		{
			if(selectedElements == null || selectedElements.Length == 0)
				return element;

			return selectedElements[0];
		}
		private bool GetAvailability(CheckAvailabilityEventArgs ea, RefactoringContext context)
		{
			LanguageElement rootElement = GetActiveElement(ea.SelectedNodes, ea.Element);
			if(rootElement == null)
				return false;

			if(IsValidSelectedBinaryExpression(ea.SelectionRange, rootElement))
				return true;

			return false;
		}
		/// <summary>
		/// Literals whose text is copied into the format string: string, char and SByte values.
		/// Other literals become neither text nor arguments.
		/// </summary>
		private bool IsElementStringExpression(LanguageElement element)
		{
			if(element == null)
				return false;

			if(element is PrimitiveExpression)
			{
				PrimitiveExpression p = (PrimitiveExpression)element;
				if(p.PrimitiveType == PrimitiveType.String 
					|| p.PrimitiveType == PrimitiveType.Char 
					|| p.PrimitiveType == PrimitiveType.SByte)
					return true;
			}
			return false;
		}
		/// <summary>
		/// Rewrites literal text when the piece and the format string differ in verbatim form (see
		/// ConvertVerbatimString). A backslash is doubled, and a quote or apostrophe is kept once
		/// while the character after it is skipped. For example, x""y becomes x"y, and a\b becomes
		/// a\\b.
		/// </summary>
		private string ConvertAnsiStringToVerbatim(string text)
		{
			string result = text;
			if(text == string.Empty)
				return result;
			result = string.Empty;
			for(int i = 0; i < text.Length; i++)
			{
				char ch = text[i];

				switch(ch)
				{
					case '\'' :
						result += "'";
						i++;
						break;
					case '\"' :
						result += "\"";
						i++;
						break;
					case '\\' :
						result += @"\\";
						break;
					default :
						result += ch;
						break;
				}
				
			}
			return result;
		}
		/// <summary>
		/// Runs the opposite way from ConvertAnsiStringToVerbatim. Each quote and apostrophe is
		/// doubled, and a backslash is kept while the character after it is dropped. For example,
		/// x"y becomes x""y.
		/// </summary>
		private string ConvertVerbatimStringToAnsi(string text)
		{
			string result = text;
			if(text == string.Empty)
				return result;
			result = string.Empty;
			for(int i = 0; i < text.Length; i++)
			{
				char ch = text[i];

				switch(ch)
				{
					case '\'' :
						result += "''";
						break;
					case '\"' :
						result += "\"\"";
						break;
					case '\\' :
						result += ch;
						i++;
						break;
					default :
						result += ch;
						break;
				}
				
			}
			return result;
		}
		/// <summary>
		/// Here convert means the piece was written with @, and verbatim means the format string
		/// will be verbatim. Text is rewritten only when the two differ; matching forms return it
		/// unchanged.
		/// </summary>
		private string ConvertVerbatimString(string text, bool verbatim, bool convert)
		{
			string result = text;
			if(text == string.Empty)
				return result;
			
			if(convert)
			{
				if(!verbatim)
					result = ConvertAnsiStringToVerbatim(text);
			}
			else
			{
				if(verbatim)
					result = ConvertVerbatimStringToAnsi(text);
			}
			return result;
		}
		/// <summary>
		/// Doubles each brace so literal braces survive String.Format; for example, {x} becomes
		/// {{x}}. In a non-verbatim C# target, a quote that does not follow a backslash gets one,
		/// so " becomes \". Basic keeps quotes unchanged.
		/// </summary>
		private string ConvertSpecialSymbols(string text, bool isVerbatim)
		{
			string result = string.Empty;
			if(text == string.Empty)
				return result;

			char prevChar = '\0';
			for(int i = 0; i < text.Length; i++)
			{
				char ch = text[i];
				if(ch == '{')
				{
					result += "{{";
				}
				else if(ch == '}')
				{
					result += "}}";
				}
				else if(ch == '\"' && !isVerbatim)
				{
					if(!SolriNex.Language.IsBasic)
					{
						if(prevChar == '\\')
							result += "\"";
						else
							result += @"\""";
					}
					else
						result += "\"";
				}
				else
				{
					result += ch;
				}

				prevChar = ch;
			}
			return result;
		}
		/// <summary>
		/// Reads the literal's source text and strips its delimiters, then escapes it for the
		/// format string. Text shorter than two characters is returned raw, without that escaping.
		/// </summary>
		private string GetStringValueWithoutQuotes(LanguageElement element, bool verbatim)
		{
			string text = string.Empty;
			if(element == null)
				return text;
			text = TextDocument.GetText(element.Range);
			int length = text.Length;

			if(length < 2)
				return text;

			bool convertVerbatim = false;
			try
			{
				char first = text[0];
				if(first == '@')
				{
					convertVerbatim = true;
					// A verbatim literal loses its @" prefix and closing quote; for example, @"ab"
					// (length 5) yields Substring(2, 2), which is ab.
					text = text.Substring(2, length - 3);
				}
				else
				{
					int begin, end;
					if(element is PrimitiveExpression 
						&& ((PrimitiveExpression)element).PrimitiveType == PrimitiveType.Char)
					{
						// Char literals are cut between single quotes, falling back to double
						// quotes when there are none, as in Basic's "x"c form.
						begin = text.IndexOf("'");
						end = text.LastIndexOf("'");
						if(begin == -1 && end == -1)
						{
							begin = text.IndexOf("\"");
							end = text.LastIndexOf("\"");
						}
					}
					else
					{
						// "StringValue"
						begin = text.IndexOf("\"");
						end = text.LastIndexOf("\"");
					}
					// With no delimiters found, the first and last characters are dropped. When a
					// substring call throws, the text is kept as read.
					if(begin == -1 && end == -1)
						text = text.Substring(1, text.Length - 2);
					else
						text = text.Substring(begin + 1, end - begin - 1);
				}
				
			}
			catch
			{
				text = text;
			}
			text = ConvertSpecialSymbols(text, verbatim);
			return ConvertVerbatimString(text, verbatim, convertVerbatim);
		}
		private void AddQuotesToStringParameter(ref string formatStringParameter, bool verbatim)
		{
			if(verbatim)
				formatStringParameter = "@\"" + formatStringParameter + "\"";
			else
				formatStringParameter = "\"" + formatStringParameter + "\"";
		}
		/// <summary>
		/// Chooses the placeholder number for a piece so that pieces with identical source text
		/// share a number. It walks pieces 0 through index, counting distinct texts of pieces that
		/// are neither text-like literals nor String.Empty. For example, [a, "-", b, "-", a] gives
		/// a the number 0, b the number 1, and the last a the number 0 again.
		/// </summary>
		private void GetNewParameterIndex(ArrayList elements, int index, ref int parameterIndex, LanguageElement elementToCheck)
		{
			_ParameterIndex = parameterIndex;

			if(elements == null || elements.Count == 0 || elementToCheck == null)
				return;

			int newParameterIndex = -1;
			ArrayList values = new ArrayList();
			string text = TextDocument.GetText(elementToCheck.Range);

			for(int i = 0; i <= index; i++)
			{
				LanguageElement element = elements[i] as LanguageElement;
				if(element != null && !IsElementStringExpression(element) && !ElementIsStringEmpty(element))
				{
					string elementText = TextDocument.GetText(element.Range);
					// The counter advances only on a text not seen before, so a repeat reuses the
					// earlier number.
					if (!values.Contains(elementText))
						newParameterIndex ++;

					if(elementText == text)
					{
						parameterIndex = newParameterIndex;
						return;
					}
					values.Add(elementText);
				}
			}
			// No matching piece was found, so the next number after the incoming one is used.
			parameterIndex = _ParameterIndex;
			parameterIndex = parameterIndex + 1;
		}
		/// <summary>
		/// Appends the placeholder for a non-literal piece. A call such as n.ToString("N2")
		/// contributes its literal as a format specifier, giving {0:N2}. GetElementExpressionText
		/// drops the ToString call from the argument. System.Version is excluded because its
		/// ToString(int) takes a field count, not a format.
		/// </summary>
		private void AddIndexedParameter(ArrayList elements, int index, ref string formatStringParameter, LanguageElement element, ref int parameterIndex)
		{
			if(element == null)
				return;

			GetNewParameterIndex(elements, index, ref parameterIndex, element);
			if(element.NodeCount == 1 
				&& element.DetailNodeCount == 1 
				&& ((LanguageElement)element.Nodes[0]).Name.ToLower() == "tostring" 
				&& ((LanguageElement)element.DetailNodes[0]).ElementType == LanguageElementType.PrimitiveExpression 
				&& !IsSystemVersion(element))
			{
				PrimitiveExpression expression = (PrimitiveExpression)element.DetailNodes[0];
				formatStringParameter = formatStringParameter + string.Format("{{{0}:{1}}}", parameterIndex, expression.PrimitiveValue);
			}
			else
			{
                formatStringParameter = formatStringParameter + string.Format("{{{0}}}", parameterIndex);
            }
		}
		/// <summary>
		/// Builds the format string by walking pieces in order. Text-like literals are inlined
		/// after escaping, String.Empty pieces are skipped, and other pieces become placeholders.
		/// For example, ["Hello ", name, "!"] gives "Hello {0}!".
		/// </summary>
		private Expression GetFormatStringExpression(ArrayList elements, bool verbatim)
		{
			if(elements == null || elements.Count == 0)
				return null;

			// Starting at -1 makes the first fallback in GetNewParameterIndex produce 0.
			int parameterIndex = -1;
			string formatStringParameter = string.Empty;
			for(int i = 0; i < elements.Count; i++)
			{			
				LanguageElement element = elements[i] as LanguageElement;
				if(element != null && !ElementIsStringEmpty(element))
				{
					if(element is PrimitiveExpression)
					{
						if(IsElementStringExpression(element))
							formatStringParameter += GetStringValueWithoutQuotes(element, verbatim);
					}
					else
					{
						AddIndexedParameter(elements, i, ref formatStringParameter, element, ref parameterIndex);
					}
				}
			}

			// The finished text is quoted, with @ when the first literal was verbatim, and wrapped
			// as a snippet so it is emitted as written.
			AddQuotesToStringParameter(ref formatStringParameter, verbatim);
			return new SnippetExpression(formatStringParameter);
		}
		/// <summary>
		/// True for a method call whose reference's first node is a literal.
		/// </summary>
		private bool IsElementPrimitiveExpression(LanguageElement element)
		{
			if(element == null)
				return false;

			if(element is MethodCallExpression 
				&& element.NodeCount > 0)
			{
				LanguageElement reference = element.Nodes[0] as LanguageElement;
				if(reference != null && reference is MethodReferenceExpression && reference.NodeCount > 0)
				{
					LanguageElement primitiveExp = reference.Nodes[0] as LanguageElement;
					if(primitiveExp != null && primitiveExp is PrimitiveExpression)
						return true;

				}
			}
			return false;
		}
		/// <summary>
		/// Decides whether a ToString call can be dropped in favor of its target. A call whose
		/// single detail node is a string literal skips the method checks. Otherwise, a resolved
		/// method must be an instance method, and it must be an override or declared on
		/// System.Object. The element itself must have exactly one node, be named ToString in any
		/// case, and not resolve to a property.
		/// </summary>
		private bool IsToStringCall(LanguageElement element)
		{
			Expression expression = element as Expression;
			bool primitiveExpressionIsString = false;
			if(expression != null && expression.DetailNodeCount == 1)
			{
				LanguageElement node = (LanguageElement)expression.DetailNodes[0];
				
				if(node is PrimitiveExpression 
					&& ((PrimitiveExpression)node).IsStringLiteral)
					primitiveExpressionIsString = true;
			}
			if(expression != null)
			{
				IMethodElement method = expression.GetDeclaration() as IMethodElement;
				if(method != null && !primitiveExpressionIsString)
				{
					if(method.IsStatic)
						return false;
					if(!method.IsOverride)
					{
						ITypeElement parentType = method.ParentType;
						if(parentType != null && parentType.FullName != "System.Object")
							return false;
					}
				}
			}
			if(element != null)
			{
				if(element.NodeCount == 1 
					&& element.Name != null 
					&& element.Name.ToLower() == "tostring")
				{
					IElement declaration = element.GetDeclaration();
					if(!(declaration is IPropertyElement)) 
					{
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Tries the element's single child node first, unless the element is a qualified
		/// reference, and then the element itself. isToStringCall reports whether a call was
		/// removed.
		/// </summary>
		private string GetResultWithoutToString(LanguageElement element, string result, out bool isToStringCall)
		{
			isToStringCall = false;
			if(element == null || result == null)
				return result;

			if(element.NodeCount == 1 && !(element is QualifiedElementReference))
			{
				LanguageElement elementToCheck = element.Nodes[0] as LanguageElement;
				if(IsToStringCall(elementToCheck) && !IsSystemVersion(element))
				{
					isToStringCall = true;
					return GetResultWithoutToStringCall(elementToCheck, result);
				}
			}
			
			if(IsToStringCall(element) && !IsSystemVersion(element))
			{
				isToStringCall = true;
				return GetResultWithoutToStringCall(element, result);
			}			
			return result;
		}
		/// <summary>
		/// The text with the ToString call replaced by the object it is called on.
		/// </summary>
		private string GetResultWithoutToStringCall(LanguageElement element, string result)
		{
			// For a call through a method reference, the object is the reference's source.
			IHasQualifier call = element as IHasQualifier;
			Expression source = call == null ? null : call.Qualifier;
			if(source is MethodReferenceExpression)
				source = ((IHasSource)source).Source;
			if(source == null)
				return result;

			string callText = TextDocument.GetText(element.Range);
			// Replaces the last occurrence of the call's text. For example, the result
			// n.ToString() with source n becomes n.
			int index = result.LastIndexOf(callText);
			if(index < 0)
				return result;
			return result.Substring(0, index) + TextDocument.GetText(source.Range) + result.Substring(index + callText.Length);
		}
		/// <summary>
		/// Produces the argument text for a piece. Casts are kept as written. Otherwise any
		/// removable ToString call is dropped, and outer parentheses are removed only in that case.
		/// For example, (a + b).ToString() becomes (a + b), then a + b.
		/// </summary>
		private string GetElementExpressionText(LanguageElement element)
		{
			string result = string.Empty;
			if(element == null)
				return result;

			result = TextDocument.GetText(element.Range);
			if(element is TypeCastExpression)
				return result;

			bool isToStringCall;
			result = GetResultWithoutToString(element, result, out isToStringCall);

			string stringWithBrackets = result;
			if(result.StartsWith("(") && result.EndsWith(")"))
			{
				if(isToStringCall)
				{
					try
					{
						result = result.Substring(1, result.Length - 2);
					}
					catch
					{
						result = stringWithBrackets;
					}
				}
			}
			return result;
		}
		/// <summary>
		/// True when the call's qualifier, or the source of its method reference, resolves to a
		/// type that is System.Version.
		/// </summary>
		private bool IsSystemVersion(LanguageElement element)
		{
			if(!(element is IHasQualifier))
				return false;

			Expression expression = ((IHasQualifier)element).Qualifier;
			if(expression is MethodReferenceExpression)
				expression = ((IHasQualifier)expression).Source;
			if(expression == null)
				return false;

			ITypeElement declaration = expression.Resolve(Resolver) as ITypeElement;
			if(declaration != null && declaration.Is("System.Version"))
				return true;

			return false;
		}

		private bool IsStringVerbatim(string text)
		{
			if(text == string.Empty)
				return false;

			// A leading @ marks a verbatim literal; a lone @ does not count.
			if(text.Length > 1 && text[0] == '@')
				return true;
			
			return false;
		}
		/// <summary>
		/// Only the first literal piece decides, char literals included; the scan returns as soon
		/// as it meets one.
		/// </summary>
		private bool IsFirstStringVerbatim(ArrayList elements)
		{
			if(elements == null)
				return false;

			for(int i = 0; i < elements.Count; i++)
			{
                LanguageElement element = elements[i] as LanguageElement;
                if (element != null && element is PrimitiveExpression)
                {
                    string text = TextDocument.GetText(element.Range);
                    if (IsStringVerbatim(text))
                        return true;
                    return false;
                }
            }
			return false;
		}
		/// <summary>
		/// True when an earlier piece has the same source text. Such a repeat already has an
		/// argument, and it shares the placeholder number chosen by GetNewParameterIndex.
		/// </summary>
		private bool ElementAlreadyUses(ArrayList elements, int index, LanguageElement elementToCheck)
		{
			if(elements == null || elements.Count == 0 || elementToCheck == null)
				return false;
			
			string text = TextDocument.GetText(elementToCheck.Range);
			for(int i = 0; i < index; i++)
			{
				LanguageElement element = elements[i] as LanguageElement;
				if(element != null)
				{
					string elementText = TextDocument.GetText(element.Range);
					if(elementText == text)
						return true;				
				}
			}
			return false;
		}
		/// <summary>
		/// Matches String.Empty or string.Empty resolving to System.String. Such pieces add no
		/// text, so they produce neither text nor an argument.
		/// </summary>
		private bool ElementIsStringEmpty(LanguageElement element)
		{
			if(element == null)
				return false;
			QualifiedElementReference reference = element as QualifiedElementReference;
			if(reference == null || reference.Name != STR_Empty)
				return false;

			Expression expression = reference.Qualifier;
			if(expression == null || (expression.Name != STR_String && expression.Name != STR_string))
				return false;

			IElement declaration = expression.GetDeclaration();
			if(declaration == null || declaration.FullName != STR_SystemString)
				return false;
			
			return true;
		}
		/// <summary>
		/// The format string comes first, followed by one argument per distinct non-literal piece
		/// in order of first appearance. That order matches the placeholder numbers. For example,
		/// [a, "-", b, "-", a] gives "{0}-{1}-{0}", a, b.
		/// </summary>
		private ExpressionCollection GetMethodCallArguments(ArrayList elements)
		{
			if(elements == null || elements.Count == 0)
				return new ExpressionCollection();

			bool verbatim = IsFirstStringVerbatim(elements);
			ExpressionCollection collection = new ExpressionCollection();
			Expression formatString = GetFormatStringExpression(elements, verbatim);
			collection.Add(formatString);

			for(int i = 0; i < elements.Count; i++)
			{
				LanguageElement element = elements[i] as LanguageElement;
				if(element != null && !ElementAlreadyUses(elements, i, element) 
					&& !ElementIsStringEmpty(element) 
					&& !(element is PrimitiveExpression))
				{
					string elementText = GetElementExpressionText(element);
					SnippetExpression expression = new SnippetExpression(elementText);
					collection.Add(expression);
				}
			}
			return collection;
		}
		private MethodCallExpression GetMethodInvokeExpression(ArrayList elements)
		{
			if(elements == null || elements.Count == 0)
				return null;

			ElementBuilder elementBuilder = SolriNex.Language.GetActiveElementBuilder();
			// The member access operator comes from the active language, so the call name is built
			// with that language's syntax.
			MethodCallExpression methodCallExpression = elementBuilder.BuildMethodCallExpression(string.Format("String{0}Format", SolriNex.Language.TypeAccessOperator));
			ExpressionCollection collection = GetMethodCallArguments(elements);

			methodCallExpression.Arguments.AddRange(collection);
			return methodCallExpression;
		}
		
		/// <summary>
		/// Spans from the first piece's start to the last piece's end, which relies on the list
		/// being in source order.
		/// </summary>
		private SourceRange GetSelectedElementsRange(ArrayList elements)
		{
			if(elements == null || elements.Count == 0)
				return SourceRange.Empty;

			int count = elements.Count;
			LanguageElement firstElement = elements[0] as LanguageElement;
			LanguageElement el = elements[count - 1] as LanguageElement;

			if(firstElement == null || el == null)
				return SourceRange.Empty;

			return new SourceRange(firstElement.Range.Start, el.Range.End);
		}
		private string GenerateStringFormatCall(ArrayList elements)
		{
			if(elements == null || elements.Count == 0)
				return string.Empty;

			MethodCallExpression methodExpression = GetMethodInvokeExpression(elements);
			return SolriNex.Language.GenerateElement(methodExpression);
		}
		/// <summary>
		/// Deletes the pieces and inserts the generated call at the same start position. The call
		/// is prefixed with the caret text command so the caret lands at the start of the inserted
		/// call.
		/// </summary>
		private void ReplaceSelectedElementsWithCall(SourceRange binaryExpressionRange, string stringFormatCall)
		{
			if(binaryExpressionRange == SourceRange.Empty || stringFormatCall == string.Empty)
				return;
			
			stringFormatCall = DevExpress.ZenmeRix.Constants.TextCommands.Caret + stringFormatCall;


			TextDocument.DeleteText(binaryExpressionRange);
			SolriNex.TextExpansions.Insert(TextDocument, binaryExpressionRange.Start, stringFormatCall, false, true);
		}
		/// <summary>
		/// Clears per-check state. The string-reference flag must be cleared, because validation
		/// only ever sets it. The document and resolver are re-fetched lazily afterwards.
		/// </summary>
		private void InitializeFields()
		{
			_ExpressionHasStringElementReferences = false;
			_TextDocument = null;
			_Resolver = null;
		}
		
		/// <summary>
		/// Repeats the availability pipeline without the type checks, using the context's
		/// selection. When only part of the chain is selected, only that part is replaced; for
		/// example, selecting n + "b" in "a" + n + "b" gives "a" + String.Format("{0}b", n).
		/// </summary>
		private string GetStringFormatCall(LanguageElement[] selectedNodes, LanguageElement element, RefactoringContext context, out SourceRange selectedElementsRange)
		{
			selectedElementsRange = SourceRange.Empty;
			if(element == null || context == null)
				return string.Empty;

			LanguageElement rootElement = GetActiveElement(selectedNodes, element);
			if(rootElement == null)
				return string.Empty;

			BinaryOperatorExpression topExpression = GetTopBinaryExpression(rootElement);
			if(topExpression == null)
				return string.Empty;

			ArrayList elements = new ArrayList();
			GetElementsFromBinaryExpression(elements, topExpression);
			if(elements == null || elements.Count == 0)
				return string.Empty;

			bool badSelection = false;
			ArrayList selectedElements = GetExactlySelectedElements(context.SelectionRange, elements, topExpression, ref badSelection);
			if(badSelection || selectedElements == null || selectedElements.Count == 0)
				return string.Empty;			

			selectedElementsRange = GetSelectedElementsRange(selectedElements);
			// Falls back to the raw selection when the pieces give no range.
			if(selectedElementsRange == SourceRange.Empty)
				selectedElementsRange = context.SelectionRange;

			return GenerateStringFormatCall(selectedElements);
		}
		private void ReplaceToStringFormatCall(ApplyRefactoringEventArgs ea, RefactoringContext context)
		{
			SourceRange range;
			string stringFormatCall = GetStringFormatCall(ea.SelectedNodes, ea.Element, context, out range);

			if(stringFormatCall == string.Empty)
				return;
			
			ReplaceSelectedElementsWithCall(range, stringFormatCall);
			// Declares a reference to the System namespace, which the generated String.Format call
			// relies on.
			SolriNex.Source.DeclareNamespaceReference("System");
		}
		#endregion
		#region Accessors
		/// <summary>
		/// Cached for the whole check or apply pass, so all text reads come from the same document.
		/// </summary>
		private TextDocument TextDocument
		{
			get
			{
				if(_TextDocument == null)
					_TextDocument = SolriNex.Documents.ActiveTextDocument;
				return _TextDocument;
			}
		}

		public SourceTreeResolver Resolver
		{
			get
			{
				if(_Resolver == null)
					_Resolver = new SourceTreeResolver();
				return _Resolver;
			}
		}

		#endregion
		#region EventHandlers
		/// <summary>
		/// State is reset first. Otherwise a string-reference flag left from an earlier check could
		/// pass a chain that is not assigned to a string.
		/// </summary>
		private void rpComposition_CheckAvailability(object sender, DevExpress.Refactor.Core.CheckAvailabilityEventArgs ea)
		{
			InitializeFields();
			ea.Available = GetAvailability(ea, new RefactoringContext(ea));
		}

		private void rpComposition_SetUp(object sender, SetUpRefactoringEventArgs ea)
		{
			InitializeFields();
		}

		private void rpComposition_TearDown(object sender, TearDownRefactoringEventArgs ea)
		{
			InitializeFields();
		}

		private void rpComposition_Apply(object sender, ApplyRefactoringEventArgs ea)
		{
			// Apply does not re-run validation; it relies on the preceding availability check.
			ReplaceToStringFormatCall(ea, new RefactoringContext(ea));
		}
		private void CreateCodePreviewWindow(PrepareRefactoringPreviewEventArgs ea)
		{
			SourceRange range;
			string stringFormatCall = GetStringFormatCall(ea.SelectedNodes, ea.Element, new RefactoringContext(ea), out range);

			if(stringFormatCall == string.Empty)
				return;

			// The preview opens at the top of the range the call will replace.
			_CodePreviewWindow = new CodePreviewWindow(ea.TextView, range.Top);
			_CodePreviewWindow.AddCode(stringFormatCall);
			_CodePreviewWindow.ShowPreview();	
		}
		
		/// <summary>
		/// Sets the range to mark before hooking paint. A real selection is used as is; otherwise
		/// the whole top chain is used, matching what a caret selects in
		/// GetExactlySelectedElements.
		/// </summary>
		private void rpComposition_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea)
		{
			if(ea.SelectionExists)
			{
				_SelectionRange = ea.SelectionRange;
			}
			else
			{
				LanguageElement rootElement = GetActiveElement(ea.SelectedNodes, ea.Element);
				BinaryOperatorExpression topExpression = GetTopBinaryExpression(rootElement);
				if(topExpression == null)
					return;
				_SelectionRange = topExpression.Range;
			}
			if(!_HandlingEditorForegroundPaint)
			{
				_HandlingEditorForegroundPaint = true;
				DevExpress.SolriNex.Core.EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			}
			// The old area is repainted before the preview window opens, so stale marks are
			// cleared.
			InvalidatePreviews(ea);
			CreateCodePreviewWindow(ea);
		}

		private void rpComposition_HidePreview(object sender, HideRefactoringPreviewEventArgs ea)
		{
			if(_CodePreviewWindow != null)
			{
				_CodePreviewWindow.HidePreview();
				_CodePreviewWindow = null;
			}
			if(_HandlingEditorForegroundPaint)
			{
				_HandlingEditorForegroundPaint = false;
				// Unsubscribing with a new delegate still works, because delegate removal matches
				// on target and method.
				DevExpress.SolriNex.Core.EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			}
			InvalidatePreviews(ea);
		}

		/// <summary>
		/// Repaints the marked range, grown by two space widths to each side and by one line height
		/// above and below. For example, with a space width of 7 and a line height of 16, the
		/// rectangle grows 14 pixels left and right and 16 pixels up and down.
		/// </summary>
		private void InvalidatePreviews(RefactoringPreviewEventArgs ea)
		{
			int horzInflate = ea.TextView.SpaceWidth * 2;
			int vertInflate = ea.TextView.LineHeight;

			System.Drawing.Rectangle r = ea.TextView.GetRectangleFromRange(_SelectionRange);
			r.Inflate(horzInflate, vertInflate);
			ea.TextView.Invalidate(r);
		}
		/// <summary>
		/// Draws the insert marker at the top of the range and strikes through the text to be
		/// replaced; each painter is disposed after drawing.
		/// </summary>
		private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea)
		{
			if(_SelectionRange.IsEmpty)
				return;
			
			using(InsertSymbol _InsertSymbol = new InsertSymbol())
			{
				_InsertSymbol.TextView = ea.TextView;
				_InsertSymbol.FillColor = RefactorColors.InsertSymbol;
				_InsertSymbol.Point = _SelectionRange.Top;
				_InsertSymbol.Paint(ea.Graphics);
			}

			using(StrikeThrough _StrikeThrough = new StrikeThrough())
			{
				_StrikeThrough.TextView = ea.TextView;
				_StrikeThrough.FillColor = RefactorColors.StrikeThrough;
				_StrikeThrough.Range = _SelectionRange;
				_StrikeThrough.Paint(ea.Graphics);
			}
		}
		#endregion

	}
}
