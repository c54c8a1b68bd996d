/*
 * Offers a refactoring that rewrites a selected relational comparison such as a == b into a
 * String.Compare call compared against 0 with the same operator. The availability check finds the
 * relational operation from the element under the caret. It requires the selection to cover that
 * operation with only whitespace beyond it, and it records the operation's range in
 * _OperationRange. The preview handlers use that range to paint insert and strikethrough marks and
 * to show a preview window, and Apply regenerates the call text and replaces the selection with
 * it. Char operands are turned into ToString() calls, and the editor foreground-paint event is
 * subscribed only while a preview is shown.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.UserControls;
using DevExpress.Refactor.Core;

namespace Refactor_Strings
{
	public class UseStringCompare : StandardPlugIn
	{
		/// <summary>
		/// Its text is passed as a primitive expression that becomes the third String.Compare
		/// argument.
		/// </summary>
		private const string STR_IgnoreCase = "false";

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

		public UseStringCompare()
		{
			// * Required for Windows.Forms Class Composition Designer support
			InitializeComponent();

			// Runs after InitializeComponent, so these values overwrite the "$"-prefixed texts set
			// there.
			LoadUserInterfaceText();
		}

		public void LoadUserInterfaceText()
		{
			// Localize the UI text from our resource file
			rpUseStringCompare.ActionHintText = DevExpress.Refactor.Core.UI.UseStringCompare.Name;
			rpUseStringCompare.Description = DevExpress.Refactor.Core.UI.UseStringCompare.Description;
			rpUseStringCompare.DisplayName = DevExpress.Refactor.Core.UI.UseStringCompare.Name;
			rpUseStringCompare.CodeIssueMessage = "String.Compare can be used";
			// GetAvailability also rejects requests where no selection exists.
			rpUseStringCompare.NeedsSelection = true;
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.rpUseStringCompare = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpUseStringCompare)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpUseStringCompare
			// 
			this.rpUseStringCompare.ActionHintText = "$Use StringCompare";
			this.rpUseStringCompare.AutoActivate = true;
			this.rpUseStringCompare.AutoUndo = true;
			this.rpUseStringCompare.Description = "$Makes strings comparisan case-insensitive.";
			this.rpUseStringCompare.ProviderName = "Use String.Compare";
			this.rpUseStringCompare.Register = true;
			this.rpUseStringCompare.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpUseStringCompare_CheckAvailability);
			this.rpUseStringCompare.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpUseStringCompare_PreparePreview);
			this.rpUseStringCompare.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpUseStringCompare_HidePreview);
			this.rpUseStringCompare.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpUseStringCompare_Apply);
			((System.ComponentModel.ISupportInitialize)(this.rpUseStringCompare)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}

		/// <summary>
		/// Checks whether the parts of the selection outside the expression contain only whitespace
		/// </summary>
		private bool AreValidSelectionRanges(TextDocument document, SourceRange selectionRange, SourceRange operationRange)
		{
			// A missing document or an empty range counts as invalid, so nothing outside the
			// expression is accepted.
			if (document == null || selectionRange == SourceRange.Empty || operationRange == SourceRange.Empty)
				return false;

			// Leading text is checked only when the selection starts earlier; selecting "  a == b"
			// passes because the extra text trims to empty, while "x = a == b" fails.
			if (selectionRange.Start < operationRange.Start)
			{
				SourceRange startSourceRange = new SourceRange(selectionRange.Start, operationRange.Start);
				string beginning = document.GetText(startSourceRange);
				if (beginning.Trim() != string.Empty)
					return false;
			}
			if (selectionRange.End > operationRange.End)
			{
				SourceRange endSourceRange = new SourceRange(operationRange.End, selectionRange.End);
				string ending = document.GetText(endSourceRange);
				if (ending.Trim() != string.Empty)
					return false;
			}

			return true;
		}

		/// <summary>
		/// Checks whether ranges of selection and operations are valid
		/// </summary>
		private bool IsValidSelection(TextDocument document, RelationalOperation operation, SourceRange selectionRange)
		{
			if (document == null || operation == null)
				return false;

			SourceRange selectionLogicalRange = selectionRange.LogicalRange;
			SourceRange operationLogicalRange = operation.Range.LogicalRange;

			// The selection must enclose the whole operation; selecting only "a ==" of "a == b" is
			// rejected before the whitespace check.
			if (selectionLogicalRange.Start > operationLogicalRange.Start ||
				selectionLogicalRange.End < operationLogicalRange.End)
			{
				return false;
			}

			return AreValidSelectionRanges(document, selectionLogicalRange, operationLogicalRange);
		}

		
		/// <summary>
		/// Looks only at direct detail nodes, without recursion, and returns the first
		/// RelationalOperation found.
		/// </summary>
		private RelationalOperation GetRelationalOperationFromNodes(LanguageElement element)
		{
			if (element == null)
				return null;

			for (int i = 0; i < element.DetailNodeCount; i++)
			{
				LanguageElement tmpElement = element.DetailNodes[i] as LanguageElement;
				if (tmpElement != null && tmpElement is RelationalOperation)
					return tmpElement as RelationalOperation;
			}

			return null;
		}

		/// <summary>
		/// Search order is the element itself, then its nearest RelationalOperation ancestor, then
		/// its detail nodes; with the caret on a inside a == b, the ancestor is returned.
		/// </summary>
		private RelationalOperation GetRelationalOperation(LanguageElement element)
		{
			if (element == null)
				return null;

			if (element is RelationalOperation)
				return element as RelationalOperation;

			LanguageElement parent = element.GetParent(LanguageElementType.RelationalOperation);
			if (parent != null)
				return parent as RelationalOperation;

			return GetRelationalOperationFromNodes(element);
		}

		private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea)
		{
			if (!ea.SelectionExists)
				return RefactoringAvailability.NotAvailable;

			RelationalOperation operation = GetRelationalOperation(ea.Element);
			if (operation == null)
				return RefactoringAvailability.NotAvailable;

			if (!IsValidSelection(ea.TextDocument, operation, ea.SelectionRange))
				return RefactoringAvailability.NotAvailable;

			// _OperationRange is set only here, so a failed check leaves the previous range for
			// painting and invalidation.
			if (SolriNex.Content.IsAvailable(rpUseStringCompare, operation))
			{
				_OperationRange = operation.Range;
				return RefactoringAvailability.Available;
			}

			return RefactoringAvailability.NotAvailable;
		}

		/// <summary>
		/// True for a char literal, or for an expression that resolves to a declaration whose full
		/// name is System.Char.
		/// </summary>
		private bool IsCharDeclarationType(IExpression exp)
		{
			if (exp == null)
				return false;
			if (IsCharPrimitiveType(exp))
				return true;
			IElement el = exp.Resolve(ParserServices.SourceTreeResolver);
			if (el == null)
				return false;
			return el.FullName == "System.Char";
		}

		private bool IsCharPrimitiveType(IElement element)
		{
			if (element == null)
				return false;
			IPrimitiveExpression primitiveExpression = element as IPrimitiveExpression;
			if (primitiveExpression != null)
				return primitiveExpression.PrimitiveType == PrimitiveType.Char;
			// Non-literal elements are mapped through PrimitiveTypeUtils instead.
			return PrimitiveTypeUtils.ToPrimitiveType(element) == PrimitiveType.Char;
		}

		private Expression GetExpression(Expression expression, bool isCharType)
		{
			if (expression == null)
				return null;

			Expression clonedExpression = expression.Clone() as Expression;
			if (isCharType)
			{
				string leftSideExpName = SolriNex.Language.GenerateExpressionCode(clonedExpression);
				string accessOperator = SolriNex.Language.TypeAccessOperator;
				// Where the access operator is ".", a char operand c becomes the snippet
				// c.ToString().
				return new SnippetExpression(leftSideExpName + accessOperator + "ToString()");
			}
			else
				return clonedExpression;
		}

		private string GetStringCompareCall(ElementBuilder builder, RelationalOperation operation)
		{
			if (operation == null)
				return string.Empty;

			// If either side is a char, both sides get ToString(), so a string compared with a
			// char still passes two strings.
			bool isCharType = IsCharDeclarationType(operation.LeftSide) || IsCharDeclarationType(operation.RightSide);

			string methodCallName = "String" + SolriNex.Language.TypeAccessOperator + "Compare";
			// * Create method call expression...
			MethodCallExpression methodCall = builder.BuildMethodCallExpression(methodCallName);
			methodCall.Arguments.Add(GetExpression(operation.LeftSide, isCharType));
			methodCall.Arguments.Add(GetExpression(operation.RightSide, isCharType));
			methodCall.Arguments.Add(new PrimitiveExpression(STR_IgnoreCase));
			// * Add method call to expression node structure...
			RelationalOperation op = builder.Op(methodCall, operation.RelationalOperator, 0);

			// The generated text begins with the same "String" + operator + "Compare" prefix that
			// CreateCodePreviewWindow strips with Substring.
			return SolriNex.Language.GenerateElement(op);
		}

		private void ReplaceSelectionWithStringCompare(TextDocument document, SourceRange selectionRange, string stringCompare)
		{
			if (document == null || stringCompare == null)
				return;

			// The start point is captured before deleting, and the new text is inserted at that
			// same point.
			SourcePoint startPoint = selectionRange.Start;
			document.DeleteText(selectionRange);
			SourceRange stringCompareRange = document.InsertText(startPoint, stringCompare);
			SolriNex.Caret.MoveTo(stringCompareRange.Start);
			document.Format(stringCompareRange);

			// * Add "System" reference needed for String class...
			SolriNex.Source.DeclareNamespaceReference("System");
		}

		private void rpUseStringCompare_CheckAvailability(object sender, DevExpress.Refactor.Core.CheckAvailabilityEventArgs ea)
		{
			ea.Availability = GetAvailability(ea);
		}

		private void rpUseStringCompare_Apply(object sender, ApplyRefactoringEventArgs ea)
		{
			// Apply repeats the lookup instead of reading _OperationRange. It replaces the full
			// selection range, so whitespace accepted around the operation is removed too.
			RelationalOperation operation = GetRelationalOperation(ea.Element);
			if (operation == null)
				return;

			string stringCompareCall = GetStringCompareCall(ea.NewElementBuilder(), operation);
			if (stringCompareCall == null || stringCompareCall == string.Empty)
				return;

			ReplaceSelectionWithStringCompare(ea.TextDocument, ea.SelectionRange, stringCompareCall);
		}

		/// <summary>
		/// Creates CodePreviewWindow instance.
		/// </summary>
		private void CreateCodePreviewWindow(DevExpress.Refactor.Core.PrepareRefactoringPreviewEventArgs ea)
		{
			RelationalOperation operation = GetRelationalOperation(ea.Element);
			if (operation == null)
				return;

			string stringCompareCall = GetStringCompareCall(ea.NewElementBuilder(), operation);
			if (stringCompareCall == null || stringCompareCall == string.Empty)
				return;

			// The prefix is shown plainly and the rest highlighted, for example "String.Compare"
			// followed by "(a, b, false) == 0".
			string methodCallName = "String" + SolriNex.Language.TypeAccessOperator + "Compare";

			// Any window still shown is hidden before it is replaced.
			if (_CodePreviewWindow != null)
				_CodePreviewWindow.HidePreview();
			_CodePreviewWindow = new CodePreviewWindow(ea.TextView, operation.Range.Top);
			_CodePreviewWindow.AddCode(methodCallName);
			_CodePreviewWindow.AddHighlightedCode(stringCompareCall.Substring(methodCallName.Length));
			_CodePreviewWindow.ShowPreview();
		}

		private SourceRange _OperationRange;
		private CodePreviewWindow _CodePreviewWindow;

		private void rpUseStringCompare_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea)
		{
			// The flag keeps repeated PreparePreview calls from subscribing the paint handler more
			// than once.
			if (!_HandlingEditorForegroundPaint)
			{
				_HandlingEditorForegroundPaint = true;
				EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			}

			// Invalidating first makes the editor repaint the marks around the recorded range.
			InvalidatePreviews(ea);
			CreateCodePreviewWindow(ea);
		}

		private void rpUseStringCompare_HidePreview(object sender, HideRefactoringPreviewEventArgs ea)
		{
			if (_CodePreviewWindow != null)
			{
				_CodePreviewWindow.HidePreview();
				_CodePreviewWindow = null;
			}

			if (_HandlingEditorForegroundPaint)
			{
				_HandlingEditorForegroundPaint = false;
				// A new delegate for the same target and method is equal to the subscribed one, so
				// this removes it.
				EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			}

			// Runs after unsubscribing, so the area repaints without the marks.
			InvalidatePreviews(ea);
		}

		private void InvalidatePreviews(RefactoringPreviewEventArgs ea)
		{
			if (_OperationRange == SourceRange.Empty)
				return;

			// The area grows by two space widths on each side and by one line above and below;
			// with a space width of 7 and a line height of 16, that adds 14 pixels left and right
			// and 16 pixels at the top and bottom.
			int offsetOneSideX = ea.TextView.SpaceWidth * 2;
			int offsetOneSideY = ea.TextView.LineHeight;

			Rectangle rect = ea.TextView.GetRectangleFromRange(_OperationRange);
			rect.Inflate(offsetOneSideX, offsetOneSideY);
			ea.TextView.Invalidate(rect);
		}

		private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea)
		{
			if (_OperationRange == SourceRange.Empty)
				return;

			// Setup "insert paths...
			InsertSymbol insertSymbol = new InsertSymbol();
			insertSymbol.TextView = ea.TextView;
			insertSymbol.FillColor = RefactorColors.InsertSymbol;

			// Setup "strikethrough" paths...
			StrikeThrough strikeThrough = new StrikeThrough();
			strikeThrough.TextView = ea.TextView;
			strikeThrough.FillColor = RefactorColors.StrikeThrough;

			// The insert symbol is drawn at the top of the range and the strikethrough across the
			// whole range.
			insertSymbol.Point = _OperationRange.Top;
			insertSymbol.Paint(ea.Graphics);

			strikeThrough.Range = _OperationRange;
			strikeThrough.Paint(ea.Graphics);
		}

		private IContainer components;
		private RefactoringProvider rpUseStringCompare;
		private bool _HandlingEditorForegroundPaint;
	}
}
