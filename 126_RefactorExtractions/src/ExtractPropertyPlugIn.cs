/*
 * Offers an Extract Property refactoring: it checks that the editor selection is exactly one
 * extractable expression inside a method or accessor, then builds a private property whose getter
 * returns that expression's text, and replaces the selection with the new name. Control runs
 * through the refactoring provider's events. CheckAvailability decides whether the refactoring is
 * offered, and PreparePreview and HidePreview draw and remove a preview. Apply either starts the
 * target picker or, for ASP files outside a code block, inserts the property inside a script block
 * at once; the picker's TargetSelected then does the edit under one undo unit. The view, target
 * member and selection range are shared fields filled by StoreActiveTextView, InitializeTarget and
 * StoreSelection; Refactor fills any still empty, and the cleanup methods clear them.
 */
using System;
using System.Drawing;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Core;
using System.ComponentModel;
using DevExpress.Refactor.Diagnostics;
using System.Text;
using DevExpress.ZenmeRix.Constants;
using DevExpress.SolriNex.UserControls;
using EditPoint = EnvDTE.EditPoint;

namespace Refactor_Extractions
{
	public class ExtractPropertyPlugIn : StandardPlugIn
	{
		// ZenmeRix-generated code...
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

		public ExtractPropertyPlugIn()
		{
			InitializeComponent();
			// Must run after InitializeComponent, because it writes to components that
			// InitializeComponent creates; before that these fields are still null.
			LoadUserInterfaceText();
		}
		public void LoadUserInterfaceText()
		{
			rpExtractProperty.Description = DevExpress.Refactor.Core.UI.ExtractProperty.Description;
			rpExtractProperty.DisplayName = DevExpress.Refactor.Core.UI.ExtractProperty.Name;

			actExtractProperty.Feature = SharedText.Refactoring;
			actExtractProperty.Text = DevExpress.Refactor.Core.UI.ExtractProperty.Name;

			// Each first argument equals the ActionName of one of the four shortcut rows added in
			// InitializeComponent, so these calls set the localized text for those rows.
			keyHntExtractProperty.ChangeBehaviorDescription("Refactor Target Move Up", SharedText.MoveTargetPickerUp);
			keyHntExtractProperty.ChangeBehaviorDescription("Refactor Target Move Down", SharedText.MoveTargetPickerDown);
			keyHntExtractProperty.ChangeBehaviorDescription("Refactor Accept", DevExpress.Refactor.Core.UI.ExtractProperty.DeclareAtTarget);
			keyHntExtractProperty.ChangeBehaviorDescription("Refactor Cancel", SharedText.CancelThisRefactoring);
			keyHntExtractProperty.Key = DevExpress.Refactor.Core.UI.ShortCutHint.Key;
			keyHntExtractProperty.Behavior = DevExpress.Refactor.Core.UI.ShortCutHint.Behavior;
			keyHntExtractProperty.UndefinedText = DevExpress.Refactor.Core.UI.ShortCutHint.UndefinedText;
			keyHntExtractProperty.OrText = DevExpress.Refactor.Core.UI.ShortCutHint.OrText;
			keyHntExtractProperty.Title = DevExpress.Refactor.Core.UI.ExtractProperty.TargetingTitle;
		}

		#region Fields
		/// <summary>
		/// Base name for every new property; SuggestPropertyName turns it into a name not yet used
		/// in the enclosing type.
		/// </summary>
		const string STR_DefaultName = "MyProperty";
		private BlockTargetPicker tpPicker;
		private ActionHint actExtractProperty;
		private RefactoringProvider rpExtractProperty;
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Loaded on first read of Options and replaced when the plug-in's options change.
		/// </summary>
		private ExtractPropertyOptions _Options;
		/// <summary>
		/// The target, selection and view fields are shared between the preview, execute and picker
		/// handlers, and are reset by the CleanUp methods.
		/// </summary>
		private LanguageElement _TargetCodeBlock;
		private SourceRange _SelectionRange;
		private DevExpress.SolriNex.Core.BigFeedback fdBkExtractPropertyCancelled;
		private DevExpress.SolriNex.Core.ShortcutsHint keyHntExtractProperty;
		TextView _ActiveView;

		/// <summary>
		/// Records whether EventNexus_EditorPaintForeground is subscribed, so PreparePreview adds
		/// the handler only once and HidePreview removes it only once.
		/// </summary>
		private bool _HandlingEditorForegroundPaint = false;
		private CodePreviewWindow _CodePreviewWindow;
		#endregion

		#region Properties

		ExtractPropertyOptions Options
		{
			get
			{
				if (_Options == null)
					_Options = LoadOptions();

				return _Options;
			}
		}
		TextView ActiveView
		{
			get { return _ActiveView; }
		}
		LanguageElement TargetCodeBlock
		{
			get { return _TargetCodeBlock; }
		}
		SourceRange SelectionRange
		{
			get { return _SelectionRange; }
		}
		#endregion
		#region Utility Functions
		/// <summary>
		/// A null expression gets the plain default name with no collision check; otherwise
		/// NameCollision picks a unique variant within the expression's parent type.
		/// </summary>
		string SuggestPropertyName(Expression expression)
		{
			if (expression == null)
				return STR_DefaultName;

			return NameCollision.GetUniqueNameInsideScope(expression.GetParentTypeDeclaration(), STR_DefaultName);
		}
		string GetExpressionType(Expression expression)
		{
			return SourceUtils.GetExpressionTypeName(expression);
		}
		/// <summary>
		/// Yields an empty string when the element is null or its document is not a TextDocument;
		/// the range is read from the document as given and is not checked against the element.
		/// </summary>
		string GetElementCode(LanguageElement element, SourceRange range)
		{
			if (element == null)
				return string.Empty;

			if (element.Document as TextDocument == null)
				return string.Empty;

			TextDocument document = (TextDocument)element.Document;
			return document.GetText(range);
		}
		/// <summary>
		/// Only the static and unsafe flags are set. A target that is not a Member gives a
		/// non-static default. The result is unsafe if the member is unsafe or the selection start
		/// lies in an unsafe context inside it.
		/// </summary>
		AccessSpecifiers GetAccessSpecifiers()
		{
			AccessSpecifiers result = new AccessSpecifiers();
			result.IsStatic = false;

			if (TargetCodeBlock == null)
				return result;

			if (!(TargetCodeBlock is Member))
				return result;

			Member member = (Member)TargetCodeBlock;
			result.IsStatic = member.IsStatic;
			result.IsUnsafe = member.IsUnsafe;
			bool selectionIsUnsafe = SourceModelUtils.IsInsideUnsafe(member, SelectionRange.Start);
			if (selectionIsUnsafe)
				result.IsUnsafe = true;
			return result;
		}
		MemberVisibility GetMemberVisibility()
		{
			return MemberVisibility.Private;
		}
		/// <summary>
		/// The property comes in two shapes. With an expression, the getter holds a return of the
		/// expression's source text; without one, the raw text of the range inside the target
		/// becomes a snippet statement. Visibility is always private.
		/// </summary>
		Property BuildProperty(LanguageElement target, Expression expression, SourceRange range)
		{
			ElementBuilder elementBuilder = SolriNex.Language.GetActiveElementBuilder();

			string name = SuggestPropertyName(expression);
			string type = GetExpressionType(expression);

			string element = string.Empty;
			if (expression != null)
				element = GetElementCode(expression, expression.Range);
			else
				element = GetElementCode(target, range);
			// Parentheses are added only around expressions; for example, selected text a + b
			// becomes the snippet (a + b) inside the return.
			if (Options.EmbedInParens && expression != null)
				element = String.Format("({0})", element);

			Statement snippetStatement = null;

			if (expression != null)
			{
				Expression snippetExpression = elementBuilder.BuildSnippetExpression(element);
				snippetStatement = elementBuilder.BuildReturn(snippetExpression);
			}
			else
				snippetStatement = elementBuilder.BuildSnippetStatement(element);
			Get getter = null;
			if (snippetStatement != null)
			{
				getter = new Get();
				getter.AddNode(snippetStatement);
			}
			Property result = elementBuilder.AddProperty(null, type, name, getter, null);

			result.Visibility = GetMemberVisibility();
			result.AccessSpecifiers = GetAccessSpecifiers();

			// The type reference is built from the type-name string with an empty range, since the
			// new property is not yet part of any document.
			result.MemberTypeReference = new TypeReferenceExpression(type, SourceRange.Empty);
			return result;
		}

		string BuildExpansion(TargetPickerLocation location, LanguageElement target, SourceRange range)
		{
			return BuildExpansion(location, target, range, false);
		}

		/// <summary>
		/// Builds one text-expansion string in two parts. The first is the replacement for the
		/// selection, between BeginFormat and EndFormat. Then comes GotoInsertionPoint followed by
		/// the formatted property declaration. The name is wrapped by TextCommands.Link, and the
		/// declared name is also wrapped in Caret and BlockAnchor.
		/// </summary>
		string BuildExpansion(TargetPickerLocation location, LanguageElement target, SourceRange range, bool isScript)
		{
			Expression selectedExpression = SourceUtils.GetSelectedExpression(target, range);
			// The selected expression is attached to the source tree while the property is built,
			// and the finally block detaches it again even if building throws; it may be null when
			// the selection is not an expression.
			SourceUtils.AttachToSourceTree(selectedExpression);
			try
			{
				StringBuilder sb = new StringBuilder(string.Empty);
				Property property = BuildProperty(target, selectedExpression, range);
				string propertyName = TextCommands.Link(property.Name);
				property.Name = TextCommands.Caret + propertyName + TextCommands.BlockAnchor;

				sb.Append(TextCommands.BeginFormat);
				sb.Append(TextCommands.Marker);

				// An expression selection is replaced by the bare name. Any other selection is
				// replaced by a statement that the active language generates from the name.
				if (selectedExpression != null)
					sb.Append(propertyName);
				else
				{
					Statement callPropertyStatement = new SnippetCodeStatement(propertyName);
					sb.Append(SolriNex.Language.GenerateElement(callPropertyStatement));
				}

				sb.Append(TextCommands.EndFormat);
				sb.Append(TextCommands.GotoInsertionPoint);
				sb.Append(TextCommands.BeginFormat);

				string propertyExpansion = SolriNex.Language.GenerateElement(property);
				// The trailing line terminator is dropped, and a non-null picker location may then
				// adjust the text for where it will be dropped.
				propertyExpansion = SolriNex.StrUtil.RemoveLastLineTerminator(propertyExpansion);
				if (location != null)
					propertyExpansion = location.AdjustExpansion(propertyExpansion);

				// In script mode the declaration is wrapped in a server-side script element, and
				// the final EndFormat is issued through TextCommands.Format with two "true"
				// arguments instead of the plain command.
				if (isScript)
					sb.Append("<script runat=\"server\">\r\n");
				sb.Append(propertyExpansion);
				if (isScript)
				{
					sb.Append("</script>\r\n");
					sb.Append(SolriNex.TextCommands.Format("EndFormat", "true", "true"));
				}
				else
					sb.Append(TextCommands.EndFormat);

				return sb.ToString();
			}
			finally
			{
				SourceUtils.DetachFromSourceTree(selectedExpression);
			}

		}
		void StoreActiveTextView()
		{
			TextView textView = SolriNex.TextViews.Active;
			if (textView == null)
				return;
			_ActiveView = textView;
		}
		void CleanUpActiveTextView()
		{
			_ActiveView = null;
		}
		/// <summary>
		/// Returns without change when there is no active code, but throws when the active code has
		/// no enclosing method, property or event; rpExtractProperty_Execute catches and logs that
		/// exception.
		/// </summary>
		void InitializeTarget()
		{
			LanguageElement target = SolriNex.Source.CodeActive;
			if (target == null)
				return;

			target = target.GetParentMethodOrPropertyOrEvent();
			if (target == null)
				throw new Exception("Active method or property accessor is null!");

			_TargetCodeBlock = target;
		}
		void CleanUpTarget()
		{
			_TargetCodeBlock = null;
		}
		void StoreSelection()
		{
			if (ActiveView == null)
				return;

			// The logical range is captured now because Refactor later deletes exactly this range,
			// after the picker may have moved the caret.
			_SelectionRange = ActiveView.Selection.LogicalRange;
		}
		void RestoreSelection()
		{
			if (ActiveView == null)
				return;
			ActiveView.Selection.Set(_SelectionRange, true);
		}
		ExtractPropertyOptions LoadOptions()
		{
			ExtractPropertyOptions result = new ExtractPropertyOptions();
			result.Load(OptExtractProperty.Storage);
			return result;
		}
		/// <summary>
		/// Clears the iteration mode and constraint range before cancelling. Any exception is
		/// logged and not rethrown, so the provider's Cancelled handler never propagates it.
		/// </summary>
		void CancelTargetPicker()
		{
			try
			{
				if (tpPicker != null && tpPicker.IsActive)
				{
					tpPicker.IterationMode = IterationMode.None;
					tpPicker.ConstraintRange = SourceRange.Empty;
					tpPicker.Cancel();
				}
			}
			catch (Exception ex)
			{
				Log.SendException(ex);
			}
		}
		/// <summary>
		/// The provider is deactivated in the finally block even if restoring the selection fails.
		/// </summary>
		void CancelRefactoring()
		{
			try
			{
				RestoreSelection();
				CleanUpTarget();
				CleanUpActiveTextView();
			}
			finally
			{
				rpExtractProperty.Deactivate();
			}
		}
		#endregion

		private bool IsNativeType(TypeDeclaration parentType)
		{
			return SolriNex.Language.IsNativeType(parentType);
		}

		private void Refactor(TargetPickerLocation location)
		{
			Refactor(location, false);
		}

		/// <summary>
		/// Fills the target, view and selection only where they are still empty, then returns
		/// silently if the target or view is still missing. The stored selection is deleted and the
		/// expansion inserted between BeginUpdate and EndUpdate; EndUpdate and the
		/// linked-identifier refresh run even when the insertion throws.
		/// </summary>
		private void Refactor(TargetPickerLocation location, bool isScript)
		{
			if (TargetCodeBlock == null)
				InitializeTarget();

			if (ActiveView == null)
			{
				StoreActiveTextView();
				StoreSelection();
			}

			if (TargetCodeBlock == null || ActiveView == null)
				return;

			Log.SendMsg("Target:{0} {1}", TargetCodeBlock.Name, TargetCodeBlock.Range.ToString());

			string expansion = BuildExpansion(location, TargetCodeBlock, SelectionRange, isScript);
			if (expansion == string.Empty)
				return;

			TextDocument textDocument = SolriNex.Documents.ActiveTextDocument;
			// The stored range is selected again before deletion, because the target picker may
			// have changed the selection.
			ActiveView.Selection.Set(SelectionRange);

			SolriNex.Source.BeginUpdate();
			try
			{
				textDocument.DeleteText(SelectionRange);
				SolriNex.TextExpansions.Insert(expansion);
			}
			finally
			{
				SolriNex.Source.EndUpdate();

				// Refresh.
				TextDocument textDocument2 = SolriNex.Documents.ActiveTextDocument;
				SolriNex.LinkedIdentifiers.Invalidate(textDocument2);
			}
		}

		/// <summary>
		/// Opens a parent undo unit so that the deletion and insertion undo as one step. The target
		/// is always cleared, and a failure is logged rather than propagated. Log.Enter and
		/// Log.Exit stay paired on every path.
		/// </summary>
		private void ApplyRefactoring(TargetPickerLocation location)
		{
			Log.Enter("Extract Property Refactoring");
			try
			{
				try
				{
					DevExpress.SolriNex.Interop.OLE.Helpers.ParentUndoUnit parentUndoUnit = SolriNex.UndoStack.OpenParentUnit("Extract Property", true);
					try
					{
						Refactor(location);
					}
					finally
					{
						CleanUpTarget();
						if (parentUndoUnit != null)
							SolriNex.UndoStack.CloseParentUnit(parentUndoUnit, true, true);
					}
				}
				catch (Exception ex)
				{
					Log.SendException("Extract Property refactoring has failed!", ex);
				}
			}
			finally
			{
				Log.Exit();
			}
		}
		/// <summary>
		/// Offers the refactoring only for a non-empty selection inside a method or accessor of a
		/// non-native type, where the selection is exactly one extractable expression. Unlike
		/// InitializeTarget, this check looks up GetParentMethodOrAccessor.
		/// </summary>
		bool CheckAvailabilityForExpression(CheckAvailabilityEventArgs ea)
		{
			if (ea.TextView == null || ea.CodeActive == null)
				return false;

			if (ea.TextView.Selection.Exists == false)
				return false;

			LanguageElement targetMember = ea.CodeActive.GetParentMethodOrAccessor();
			if (targetMember == null)
				return false;

			TypeDeclaration targetType = targetMember.GetParentTypeDeclaration() as TypeDeclaration;
			if (targetType == null)
				return false;

			if (IsNativeType(targetType))
				return false;

			SourceRange range = ea.TextView.Selection.Range.LogicalRange;
			Expression expression = SourceUtils.GetSelectedExpression(targetMember, range);
			if (expression == null)
				return false;

			SourceUtils.AttachToSourceTree(expression);
			try
			{
				// Partial selections fail here: in x + y, selecting "x +" finds an expression
				// whose range differs from the selection.
				if (expression.Range != range)
					return false;

				if (ExtractionUtils.ExpressionCanBeExtracted(expression) == false)
					return false;

				if (ExtractionUtils.IsEnclosedInWith(expression, range))
					return false;

				LanguageElement parentStatementExpressionOrVariable = expression.GetParentStatementOrVariable();
				if (parentStatementExpressionOrVariable == null)
					return false;

				// A selection equal to or inside the left side of an assignment is rejected, for
				// example a or a.b in a.b = 1; the right side remains eligible.
				if (parentStatementExpressionOrVariable is Assignment)
				{
					Assignment parentAssignment = (Assignment)parentStatementExpressionOrVariable;
					Expression assignmentLeftSide = parentAssignment.LeftSide;
					if (assignmentLeftSide == null)
						return false;

					// Selecting assignment left side
					if (assignmentLeftSide == expression || assignmentLeftSide.Parents(expression))
						return false;
				}

				// Expressions that use locals of the member are refused, since the new property's
				// getter is a separate member.
				if (ParametersHelper.ContainsLocalReferences(targetMember, expression.Range))
					return false;

				// This property is built only to test for pin pointers and anonymous types; it is
				// thrown away and never inserted.
				Property newProperty = BuildProperty(targetMember, expression, range);
				if (ParametersHelper.HasPinPtrPointers(newProperty))
					return false;

				if (SolriNex.Source.ContainsAnonymousType(newProperty))
					return false;

				return true;
			}
			finally
			{
				SourceUtils.DetachFromSourceTree(expression);
			}
		}

		#region Event Handlers
		private void rpExtractProperty_Cancel(object sender, RefactoringCancelledEventArgs e)
		{
			CancelTargetPicker();
		}
		private void rpExtractProperty_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
		{
			// Availability starts as None so that every early rejection leaves the refactoring
			// unavailable.
			ea.Availability = RefactoringAvailability.None;
			if (CheckAvailabilityForExpression(ea) == false)
				return;
			ea.Availability = RefactoringAvailability.Full;
		}
		/// <summary>
		/// Activates the provider and captures the view, target and selection. ASP code outside a
		/// code block skips the picker and is inserted at once. Otherwise the picker is constrained
		/// around the target and started, and the work continues in tpPicker_TargetSelected or
		/// tpPicker_Canceled. Any exception is logged and the provider is deactivated.
		/// </summary>
		private void rpExtractProperty_Execute(object sender, ApplyRefactoringEventArgs ea)
		{
			try
			{
				rpExtractProperty.Activate();
				StoreActiveTextView();
				InitializeTarget();
				StoreSelection();
				TextView activeView = SolriNex.TextViews.Active;

				if (NeedToAddScript(_TargetCodeBlock))
				{
					InsertAspScriptCode();
					rpExtractProperty.Deactivate();
				}
				else
				{
					InsertCode insertCodeOption = SourceUtils.GetInsertCodeOption(Options.InsertCode);
					InsertCode force = insertCodeOption;
					force = insertCodeOption;
					SourceUtils.SetConstraintRange(tpPicker, TargetCodeBlock, _SelectionRange);
					tpPicker.Start(activeView, TargetCodeBlock, force);
				}
			}
			catch (Exception ex)
			{
				Log.SendException(ex);
				rpExtractProperty.Deactivate();
			}
		}

		private bool NeedToAddScript(LanguageElement node)
		{
			if (node == null || node.FileNode == null)
				return false;
			SourceFile sourceFile = node.FileNode;
			// True only for an element in an ASP file that has no BlockOfCode ancestor.
			return sourceFile != null && sourceFile.IsAspFile && node.GetParent(LanguageElementType.BlockOfCode) == null;
		}

		/// <summary>
		/// Same undo, logging and cleanup pattern as ApplyRefactoring, but with no picker step.
		/// </summary>
		private void InsertAspScriptCode()
		{
			Log.Enter("Extract Property Refactoring");
			try
			{
				try
				{
					DevExpress.SolriNex.Interop.OLE.Helpers.ParentUndoUnit parentUndoUnit = SolriNex.UndoStack.OpenParentUnit("Extract Property", true);
					try
					{
						DevExpress.SolriNex.Core.TextDocument document = SolriNex.Documents.ActiveTextDocument;

						LanguageElement anchor = SolriNex.Source.Active;
						// An HTML element anchor is replaced by its parent before the drop point
						// is computed.
						if (anchor is HtmlElement)
							anchor = anchor.Parent;

						TargetPickerOptions options = new TargetPickerOptions();
						TargetPickerLocation location = new TargetPickerLocation(anchor, options);
						EditPoint editPoint = location.DropTargetEditPoint(document);
						// The stored insertion point is where the GotoInsertionPoint command in
						// the expansion places the declaration.
						SolriNex.Refactoring.StoreInsertionPoint(editPoint);
						Refactor(location, true);
					}
					finally
					{
						CleanUpTarget();
						if (parentUndoUnit != null)
							SolriNex.UndoStack.CloseParentUnit(parentUndoUnit, true, true);
					}
				}
				catch (Exception ex)
				{
					Log.SendException("Extract Property refactoring has failed!", ex);
				}
			}
			finally
			{
				Log.Exit();
			}
		}

		/// <summary>
		/// Hides the shortcut hint, applies the refactoring at the chosen location, and deactivates
		/// the provider in every case.
		/// </summary>
		private void tpPicker_TargetSelected(object sender, TargetSelectedEventArgs ea)
		{
			try
			{
				SolriNex.Hints.HideShortcutsHint();

				ApplyRefactoring(ea.Location);
			}
			finally
			{
				rpExtractProperty.Deactivate();
			}


		}

		private void tpPicker_Canceled(object sender, EventArgs e)
		{
			CancelRefactoring();
		}

		private void ExtractPropertyPlugIn_OptionsChanged(OptionsChangedEventArgs ea)
		{
			_Options = LoadOptions();
		}

		/// <summary>
		/// Shows the suggested property name at the top of the selection; nothing is shown without
		/// a target or with an empty selection.
		/// </summary>
		private void CreateCodePreviewWindow(PrepareRefactoringPreviewEventArgs ea)
		{
			if (TargetCodeBlock == null || SelectionRange == SourceRange.Empty)
				return;

			Expression expression = SourceUtils.GetSelectedExpression(TargetCodeBlock, SelectionRange);

			string propertyName = SuggestPropertyName(expression);

			_CodePreviewWindow = new CodePreviewWindow(ea.TextView, SelectionRange.Top);
			_CodePreviewWindow.AddHighlightedCode(propertyName);
			_CodePreviewWindow.ShowPreview();
		}

		/// <summary>
		/// Captures the same state as Execute but does not activate the provider; the paint handler
		/// is subscribed at most once.
		/// </summary>
		private void rpExtractProperty_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea)
		{
			InitializeTarget();
			StoreActiveTextView();
			StoreSelection();

			if (!_HandlingEditorForegroundPaint)
			{
				_HandlingEditorForegroundPaint = true;
				EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			}

			InvalidatePreviews(ea);
			CreateCodePreviewWindow(ea);
		}

		/// <summary>
		/// Undoes what PreparePreview set up, including clearing the view and target, so that a
		/// later Refactor or preview captures them again.
		/// </summary>
		private void rpExtractProperty_HidePreview(object sender, HideRefactoringPreviewEventArgs ea)
		{
			if (_CodePreviewWindow != null)
			{
				_CodePreviewWindow.HidePreview();
				_CodePreviewWindow = null;
			}

			if (_HandlingEditorForegroundPaint)
			{
				_HandlingEditorForegroundPaint = false;
				EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			}

			InvalidatePreviews(ea);
			CleanUpActiveTextView();
			CleanUpTarget();
		}

		/// <summary>
		/// Repaints the selection's rectangle grown by two space widths left and right and one line
		/// height above and below, so marks drawn just outside the selection are cleared; with a
		/// space width of 7 and a line height of 16, each side grows by 14 and 16 pixels.
		/// </summary>
		private void InvalidatePreviews(RefactoringPreviewEventArgs ea)
		{
			if (SelectionRange == SourceRange.Empty)
				return;

			int horizontalInflation = ea.TextView.SpaceWidth * 2;
			int verticalInflation = ea.TextView.LineHeight;

			Rectangle rect = ea.TextView.GetRectangleFromRange(SelectionRange);
			rect.Inflate(horizontalInflation, verticalInflation);
			ea.TextView.Invalidate(rect);
		}

		/// <summary>
		/// Draws an insert symbol at the top of the selection and a strike-through across it,
		/// marking the text that the property reference will replace; with an empty selection
		/// nothing is drawn.
		/// </summary>
		private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea)
		{
			if (SelectionRange == SourceRange.Empty)
				return;

			InsertSymbol celPreviewInsertSymbol = new InsertSymbol();
			celPreviewInsertSymbol.TextView = ea.TextView;
			celPreviewInsertSymbol.FillColor = RefactorColors.InsertSymbol;

			StrikeThrough celPreviewStrikeThrough = new StrikeThrough();
			celPreviewStrikeThrough.TextView = ea.TextView;
			celPreviewStrikeThrough.FillColor = RefactorColors.StrikeThrough;

			celPreviewInsertSymbol.Point = SelectionRange.Top;
			celPreviewInsertSymbol.Paint(ea.Graphics);

			celPreviewStrikeThrough.Range = SelectionRange;
			celPreviewStrikeThrough.Paint(ea.Graphics);
		}
		#endregion
		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow1 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
			DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow2 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
			DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow3 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
			DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow4 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
			this.actExtractProperty = new DevExpress.SolriNex.PlugInCore.ActionHint(this.components);
			this.tpPicker = new DevExpress.SolriNex.PlugInCore.BlockTargetPicker(this.components);
			this.keyHntExtractProperty = new DevExpress.SolriNex.Core.ShortcutsHint(this.components);
			this.rpExtractProperty = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			this.fdBkExtractPropertyCancelled = new DevExpress.SolriNex.Core.BigFeedback(this.components);
			((System.ComponentModel.ISupportInitialize)(this.actExtractProperty)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.tpPicker)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rpExtractProperty)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// actExtractProperty
			// 
			this.actExtractProperty.Color = System.Drawing.Color.Red;
			this.actExtractProperty.Feature = "$Refactoring";
			this.actExtractProperty.OptionsPath = null;
			this.actExtractProperty.ResetDisplayCountOnStartup = false;
			this.actExtractProperty.Text = "$Extract Property";
			// 
			// tpPicker
			// 
			this.tpPicker.AcceptOnAlphaChar = true;
			this.tpPicker.BigHint = null;
			this.tpPicker.IsModalMode = true;
			this.tpPicker.ShortcutsHint = this.keyHntExtractProperty;
			this.tpPicker.ShowHint = true;
			this.tpPicker.TargetSelected += new DevExpress.SolriNex.PlugInCore.TargetSelectedEventHandler(this.tpPicker_TargetSelected);
			this.tpPicker.Canceled += new System.EventHandler(this.tpPicker_Canceled);
			// 
			// keyHntExtractProperty
			// 
			this.keyHntExtractProperty.AnimationSpeed = DevExpress.SolriNex.Core.AnimationSpeed.Zero;
			this.keyHntExtractProperty.Behavior = "Behavior";
			this.keyHntExtractProperty.FeatureDetail = null;
			this.keyHntExtractProperty.Key = "Key";
			shortcutsHintRow1.ActionName = "Refactor Target Move Up";
			shortcutsHintRow1.Behavior = "$Move the target picker <b>up</b>.";
			shortcutsHintRow1.Icon = DevExpress.SolriNex.Core.BehaviorIcon.None;
			shortcutsHintRow1.RowName = "";
			shortcutsHintRow1.RowStyle = DevExpress.SolriNex.Core.RowStyle.OddRow;
			shortcutsHintRow2.ActionName = "Refactor Target Move Down";
			shortcutsHintRow2.Behavior = "$Move the target picker <b>down</b>.";
			shortcutsHintRow2.Icon = DevExpress.SolriNex.Core.BehaviorIcon.None;
			shortcutsHintRow2.RowName = "";
			shortcutsHintRow2.RowStyle = DevExpress.SolriNex.Core.RowStyle.Emphasis;
			shortcutsHintRow3.ActionName = "Refactor Accept";
			shortcutsHintRow3.Behavior = "$<b>Declare the new property</b> at the target location.";
			shortcutsHintRow3.Icon = DevExpress.SolriNex.Core.BehaviorIcon.Check;
			shortcutsHintRow3.RowName = "";
			shortcutsHintRow3.RowStyle = DevExpress.SolriNex.Core.RowStyle.OddRow;
			shortcutsHintRow4.ActionName = "Refactor Cancel";
			shortcutsHintRow4.Behavior = "$<b>Cancel</b> this refactoring.";
			shortcutsHintRow4.Icon = DevExpress.SolriNex.Core.BehaviorIcon.Close_NoCheck;
			shortcutsHintRow4.RowName = "";
			shortcutsHintRow4.RowStyle = DevExpress.SolriNex.Core.RowStyle.Footer;
			this.keyHntExtractProperty.Shortcuts.Add(shortcutsHintRow1);
			this.keyHntExtractProperty.Shortcuts.Add(shortcutsHintRow2);
			this.keyHntExtractProperty.Shortcuts.Add(shortcutsHintRow3);
			this.keyHntExtractProperty.Shortcuts.Add(shortcutsHintRow4);
			this.keyHntExtractProperty.Title = "$Extract Property - Targeting";
			this.keyHntExtractProperty.UserGuidePage = null;
			// 
			// rpExtractProperty
			// 
			this.rpExtractProperty.ActionHintText = "";
			this.rpExtractProperty.AutoActivate = true;
			this.rpExtractProperty.AutoUndo = false;
			this.rpExtractProperty.Description = "$Creates a new property from the selected code block. The selection is replaced " +
				"with appropriate code to reference the newly-declared property.";
			this.rpExtractProperty.ProviderName = "Extract Property";
			this.rpExtractProperty.Register = true;
			this.rpExtractProperty.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpExtractProperty_CheckAvailability);
			this.rpExtractProperty.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpExtractProperty_PreparePreview);
			this.rpExtractProperty.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpExtractProperty_HidePreview);
			this.rpExtractProperty.Cancelled += new DevExpress.Refactor.Core.RefactoringCancelledEventHandler(this.rpExtractProperty_Cancel);
			this.rpExtractProperty.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpExtractProperty_Execute);
			// 
			// fdBkExtractPropertyCancelled
			// 
			this.fdBkExtractPropertyCancelled.Text = "$Extract Property\r\nCancelled";
			// 
			// ExtractPropertyPlugIn
			// 
			this.OptionsChanged += new DevExpress.SolriNex.Core.OptionsChangedEventHandler(this.ExtractPropertyPlugIn_OptionsChanged);
			((System.ComponentModel.ISupportInitialize)(this.actExtractProperty)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.tpPicker)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rpExtractProperty)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion
	}
}
