/*
 * Offers a refactoring that replaces a selected literal with the name of a constant whose
 * initializer has the same source text, or replaces an empty string literal with the language's
 * String Empty member. The availability check finds the literal and searches for a matching
 * constant in three places: the enclosing method, property or event, then the enclosing type, then
 * public constants of every type in the project. It records the literal's range, the chosen name
 * and two flags in fields. The preview and apply handlers read those fields, so they depend on a
 * prior availability check. Preview paints a strike-through and an insert mark over the literal
 * and opens a window showing the new name. Apply deletes the literal and inserts the name.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.UserControls;
using DevExpress.Refactor.Core;
using DevExpress.ZenmeRix.TextBuffers;

namespace Refactor_Replacement
{
	/// <summary>
	/// The designer-built provider raises the availability, preview, hide and apply events, and
	/// each event is routed to one handler below.
	/// </summary>
	public class ReplaceWithConstantPlugIn : StandardPlugIn
	{
		private DevExpress.Refactor.Core.RefactoringProvider rpReplaceWithConstant;
		private System.ComponentModel.IContainer components;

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
		#region Component Designer generated code
		/// <summary>
		/// Required method for DevExpress Refactoring Designer support -- 
		/// do not modify the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.rpReplaceWithConstant = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpReplaceWithConstant)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpReplaceWithConstant
			// 
			this.rpReplaceWithConstant.ActionHintText = "$Replace with Constant";
			this.rpReplaceWithConstant.AutoActivate = true;
			this.rpReplaceWithConstant.AutoUndo = true;
			this.rpReplaceWithConstant.Description = "$Replaces this expression with a constant.";
			this.rpReplaceWithConstant.ProviderName = "Replace with Constant";
			this.rpReplaceWithConstant.Register = true;
			this.rpReplaceWithConstant.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpReplaceWithConstant_CheckAvailability);
			this.rpReplaceWithConstant.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpReplaceWithConstant_ShowPreview);
			this.rpReplaceWithConstant.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpReplaceWithConstant_HidePreview);
			this.rpReplaceWithConstant.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpReplaceWithConstant_Apply);
			((System.ComponentModel.ISupportInitialize)(this.rpReplaceWithConstant)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#endregion

		/// <summary>
		/// InitializeComponent must run first, because LoadUserInterfaceText writes to the provider
		/// it creates and replaces the designer's placeholder texts with the values from the UI
		/// resource class.
		/// </summary>
		public ReplaceWithConstantPlugIn()
		{
			InitializeComponent();
			LoadUserInterfaceText();
		}
		public void LoadUserInterfaceText()
		{
			rpReplaceWithConstant.ActionHintText = DevExpress.Refactor.Core.UI.ReplaceWithConstant.Name;
			rpReplaceWithConstant.Description = DevExpress.Refactor.Core.UI.ReplaceWithConstant.Description;
			rpReplaceWithConstant.DisplayName = DevExpress.Refactor.Core.UI.ReplaceWithConstant.Name;
		}

		/// <summary>
		/// Logical range of the literal found by the last availability check, which is read by the
		/// preview, invalidation and paint code; each of these returns early while it is Empty.
		/// </summary>
		private SourceRange _ActiveElementRange = SourceRange.Empty;
		/// <summary>
		/// Name shown in the preview window, which is set only when an availability check succeeds.
		/// </summary>
		private string _ConstName = string.Empty;
		/// <summary>
		/// Guards the paint subscription so that repeated preview events attach the handler only
		/// once and hide detaches it only once.
		/// </summary>
		private bool _HandlingEditorForegroundPaint;
		/// <summary>
		/// Set when the selected literal is exactly "", which tells Apply to insert the String
		/// Empty text instead of looking up a declaration.
		/// </summary>
		private bool _ReplaceWithStringEmpty;
		/// <summary>
		/// Set only by the project-wide search, and it makes GetConstantName return Location
		/// instead of Name.
		/// </summary>
		private bool _IsPublicGlobalConstant;
		private CodePreviewWindow _CodePreviewWindow;

		private bool IsConstInitializedVariable(InitializedVariable variable)
		{
			if (variable == null)
				return false;
			TypeReferenceExpression type = variable.MemberTypeReference;
			if (type == null)
				return false;

			return type.IsConst;
		}
		/// <summary>
		/// The match is on source text, not value: with const int Max = 10; a selected 10 matches,
		/// but 0x0A or 10.0 does not. The caller passes checkVisibility as true only for the
		/// project-wide search, so local and type-level constants may have any visibility.
		/// </summary>
		private bool IsValidConstant(IFieldElement field, string activeText, bool checkVisibility)
		{
			if (field == null || activeText == string.Empty)
				return false;
			SourceFile sourceFile = (SourceFile)field.FirstFile;
			if (sourceFile == null)
				return false;
			if (!field.IsConst)
				return false;
			if (checkVisibility && (field.Visibility != MemberVisibility.Public))
				return false;
			if (field.Expression == null)
				return false;
			// The initializer text is read from a buffer of the field's own file, since the
			// constant may live in a document other than the one being edited.
			ITextBuffer textBuffer = SolriNex.TextBuffers.Open(sourceFile.Name);
			if (textBuffer == null)
				return false;
			SourceRange expressionRange = field.Expression.FirstRange;
			// When the initializer has no range of its own, its name range is used instead.
			if (expressionRange.IsEmpty)
				expressionRange = field.Expression.FirstNameRange;
			string originalExpressionText = textBuffer.GetText(expressionRange);
			if (originalExpressionText == activeText)
				return true;
			return false;
		}
		private void SetupDisplayName(LanguageElement constant, CheckAvailabilityEventArgs ea)
		{
			if (constant == null)
				throw new ArgumentNullException("constant");
			string constantName = GetConstantName(constant);
			// The caption has the form "<refactoring name>: <constant name>" and is used for both
			// the menu and the hint.
			string caption = string.Format("{0}: {1}", DevExpress.Refactor.Core.UI.ReplaceWithConstant.Name, constantName);
			ea.MenuCaption = caption;
			ea.HintCaption = caption;
		}
		private void SetupDisplayName(string caption, CheckAvailabilityEventArgs ea)
		{
			// A null or empty caption leaves the default menu and hint captions unchanged.
			if (caption == null || caption == string.Empty)
				return;
			string localizedCaption = string.Format("{0}: {1}", DevExpress.Refactor.Core.UI.ReplaceWithConstant.Name, caption);
			ea.MenuCaption = localizedCaption;
			ea.HintCaption = localizedCaption;
		}
		private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea)
		{
			if (ea == null || ea.TextDocument == null)
				return RefactoringAvailability.NotAvailable;
			LanguageElement active = GetActiveElement(ea.Element);
			if (active == null)
				return RefactoringAvailability.NotAvailable;

			if (!ConstantsHelper.IsValidSelection(new RefactoringContext(ea)))
				return RefactoringAvailability.NotAvailable;

			if (!ConstantsHelper.IsValidParentElement(active))
				return RefactoringAvailability.NotAvailable;

			// A literal anywhere inside an indexer expression is rejected, even when a matching
			// constant exists.
			if (active.GetParent(LanguageElementType.IndexerExpression) != null)
				return RefactoringAvailability.NotAvailable;

			// The range is stored before the branch so that the preview works for both the String
			// Empty case and the declared-constant case.
			_ActiveElementRange = active.Range.LogicalRange;
			string activeText = ea.TextDocument.GetText(active.Range);
			// The text being compared is two double-quote characters, so this branch handles only
			// the empty string literal.
			if (activeText == "\"\"")
			{
				if (SolriNex.Language.IsCPlusPlus)
				{
					ProjectElement project = SolriNex.Source.ActiveProject;
					// In C++, the String Empty branch is offered only when the active project is
					// missing or has no native compile options.
					if (project != null && project.HasNativeCompileOptions)
						return RefactoringAvailability.NotAvailable;
				}
				_ConstName = GetStringEmpty();
				_ReplaceWithStringEmpty = true;
				SetupDisplayName(_ConstName, ea);
				return RefactoringAvailability.Available;
			}
			LanguageElement declaration = GetConstantDeclaration(ea.TextDocument, active);
			if (declaration == null)
				return RefactoringAvailability.NotAvailable;
			_ConstName = GetConstantName(declaration);
			SetupDisplayName(declaration, ea);
			return RefactoringAvailability.Available;
		}
		/// <summary>
		/// A unary expression such as -1 is taken as a whole, but a logical inversion such as !flag
		/// is not. Primitive literals are accepted, and elements with no parent are always
		/// rejected.
		/// </summary>
		private LanguageElement GetActiveElement(LanguageElement element)
		{
			if (element == null)
				return null;
			LanguageElement parent = element.Parent;
			if (parent == null)
				return null;
			if ((element is UnaryOperatorExpression) && !(element is LogicalInversion))
				return element;

			if (element is PrimitiveExpression)
				return element;
			return null;
		}
		private string GetStringEmpty()
		{
			// The member access uses the current language's type access operator, so with "." the
			// result is String.Empty.
			return string.Format("String{0}Empty", SolriNex.Language.TypeAccessOperator);
		}
		private string GetConstantName(LanguageElement constant)
		{
			if (constant == null)
				return string.Empty;
			if (_IsPublicGlobalConstant)
				return constant.Location;
			return constant.Name;
		}
		private SourceRange GetConstantNameRange(LanguageElement constant)
		{
			if (constant == null)
				return SourceRange.Empty;
			SourceRange range = SourceRange.Empty;
			if (constant is Const)
				range = ((Const)constant).NameRange;
			else
			if (constant is InitializedVariable)
				range = ((InitializedVariable)constant).NameRange;
			return range;
		}
		private Expression GetConstantExpression(LanguageElement constant)
		{
			if (constant == null)
				return null;
			if (constant is Const)
				return ((Const)constant).Value;
			if (constant is InitializedVariable)
				return ((InitializedVariable)constant).Expression;
			return null;
		}
		/// <summary>
		/// Only the direct child nodes of the scope are examined, so constants in nested blocks are
		/// not found. A null scope returns null, which sends the caller on to the next, wider
		/// scope.
		/// </summary>
		private LanguageElement GetConstantDeclarationInScope(LanguageElement scope, string activeElementText)
		{
			if (scope == null || SolriNex.StrUtil.IsNullOrEmpty(activeElementText))
				return null;
			for (int i = 0; i < scope.NodeCount; i++)
			{
				LanguageElement item = scope.Nodes[i] as LanguageElement;
				if (item != null && IsValidConstant(item as IFieldElement, activeElementText, false))
					return item;
			}
			return null;
		}
		private LanguageElement FindPublicConstantInProject(LanguageElement active, string activeElementText)
		{
			if (active == null || SolriNex.StrUtil.IsNullOrEmpty(activeElementText))
				return null;
			ProjectElement project = active.Project;
			if (project == null)
				return null;
			IElementCollection types = project.SourceModel.GetAllTypes();
			if (types == null)
				return null;
			foreach (ITypeElement type in types)
				foreach (IMemberElement memberElement in type.Members)
				{
					if (IsValidConstant(memberElement as IFieldElement, activeElementText, true))
					{
						_IsPublicGlobalConstant = true;
						return memberElement.ToLanguageElement();
					}
				}

			return null;
		}
		/// <summary>
		/// The first match wins in the order method, property or event, then type, then project. As
		/// a result, a local constant takes precedence over a type constant with the same
		/// initializer text.
		/// </summary>
		private LanguageElement GetConstantDeclaration(TextDocument document, LanguageElement active)
		{
			if (document == null || active == null)
				return null;
			string activeElementText = document.GetText(active.Range);
			LanguageElement methodPropertyOrEventParent = active.GetParentMethodOrPropertyOrEvent();
			LanguageElement result = GetConstantDeclarationInScope(methodPropertyOrEventParent, activeElementText);
			if (result != null)
				return result;
			LanguageElement typeParent = active.GetParentClassInterfaceStructOrModule();
			LanguageElement constant = GetConstantDeclarationInScope(typeParent, activeElementText);
			if (constant != null)
				return constant;
			return FindPublicConstantInProject(active, activeElementText);
		}
		/// <summary>
		/// The text is deleted and then inserted at the literal's original start. The returned
		/// range covers the inserted name, and Apply selects that range.
		/// </summary>
		private SourceRange ReplaceWithConstant(LanguageElement constant, LanguageElement active, TextDocument document)
		{
			if (constant == null || active == null || document == null)
				return SourceRange.Empty;
			SourceRange activeRange = active.Range.Clone();
			string constantName = GetConstantName(constant);
			document.DeleteText(activeRange);
			return document.InsertText(activeRange.Start, constantName);
		}
		private SourceRange ReplaceWithConstant(string constant, LanguageElement active, TextDocument document)
		{
			if (constant == null || active == null || document == null)
				return SourceRange.Empty;
			SourceRange activeRange = active.Range;
			document.DeleteText(activeRange);
			return document.InsertText(activeRange.Start, constant);
		}
		private void ClearExistingLinkedIdentifierList(SourceRange nameRange, TextDocument document)
		{
			if (nameRange == SourceRange.Empty || document == null)
				return;
			ILinkedIdentifier[] existingLinkedIdentifiers = SolriNex.LinkedIdentifiers.Find(document, nameRange);
			if (existingLinkedIdentifiers.Length < 1)
				return;
			ILinkedIdentifierList oldLinkedIdentifierList = existingLinkedIdentifiers[0].List;
			if (oldLinkedIdentifierList != null)
				oldLinkedIdentifierList.Clear();
		}
		private void FillLinkedIdentifierList(LanguageElementCollection references, SourceRange nameRange, SourceRange replacedRange)
		{
			if (references == null || nameRange == SourceRange.Empty || replacedRange == SourceRange.Empty)
				return;
			ILinkedIdentifierList linkedIdentifierList = SolriNex.LinkedIdentifiers.ActiveStorage.NewList();
			linkedIdentifierList.Add(nameRange);

			bool replacedFound = false;
			for (int i = 0; i < references.Count; i++)
			{
				LanguageElement reference = references[i];
				if (reference == null)
					continue;
				SourceRange referenceRange = reference.Range;

				if (referenceRange.Start > replacedRange.End && !replacedFound)
				{
					replacedFound = true;
					linkedIdentifierList.Add(replacedRange);
				}
				linkedIdentifierList.Add(referenceRange);
			}

			if (!replacedFound)
				linkedIdentifierList.Add(replacedRange);
			linkedIdentifierList.Invalidate();
		}
		private void CreateNewLinkedIdentifierList(LanguageElement constant, SourceRange nameRange, SourceRange replacedRange)
		{
			if (constant == null || nameRange == SourceRange.Empty || replacedRange == SourceRange.Empty)
				return;

			LanguageElement typeParent = constant.GetParentClassInterfaceStructOrModule();

			ReferenceSearcher rs = new ReferenceSearcher();
			LanguageElementCollection references = rs.FindReferences(typeParent, constant);

			FillLinkedIdentifierList(references, nameRange, replacedRange);
		}
		private void LinkReplacedConstant(LanguageElement constant, TextDocument document, SourceRange replacedRange)
		{
			if (constant == null || document == null || replacedRange == SourceRange.Empty)
				return;
			SourceRange nameRange = GetConstantNameRange(constant);
			if (nameRange == SourceRange.Empty)
				return;
			ClearExistingLinkedIdentifierList(nameRange, document);
			CreateNewLinkedIdentifierList(constant, nameRange, replacedRange);
		}
		/// <summary>
		/// Called at the start of each availability check so that flags from an earlier check
		/// cannot leak into this one.
		/// </summary>
		private void InitializeFields()
		{
			_ReplaceWithStringEmpty = false;
			_IsPublicGlobalConstant = false;
		}

		private void rpReplaceWithConstant_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
		{
			InitializeFields();
			ea.Availability = GetAvailability(ea);
		}
		/// <summary>
		/// The declaration is searched for again here rather than cached. It still relies on both
		/// flags from the last availability check, because _IsPublicGlobalConstant decides whether
		/// Name or Location is inserted.
		/// </summary>
		private void rpReplaceWithConstant_Apply(object sender, ApplyRefactoringEventArgs ea)
		{
			LanguageElement active = GetActiveElement(ea.Element);
			if (active == null)
				return;
			SourceRange replacedRange = SourceRange.Empty;
			if (_ReplaceWithStringEmpty)
			{
				string constant = GetStringEmpty();
				replacedRange = ReplaceWithConstant(constant, active, ea.TextDocument);
			}
			else
			{
				LanguageElement constant = GetConstantDeclaration(ea.TextDocument, active);
				if (constant == null)
					return;
				replacedRange = ReplaceWithConstant(constant, active, ea.TextDocument);
			}
			// Passing End before Start selects the inserted name.
			ea.TextView.Selection.Set(replacedRange.End, replacedRange.Start);
			// The System namespace reference is declared after either kind of replacement.
			SolriNex.Source.DeclareNamespaceReference("System");
		}

		private void CreateCodePreviewWindow(PrepareRefactoringPreviewEventArgs ea)
		{
			// The window is anchored at the top line of the literal and shows the name that will
			// replace it.
			_CodePreviewWindow = new CodePreviewWindow(ea.TextView, _ActiveElementRange.Top);
			_CodePreviewWindow.AddHighlightedCode(_ConstName);
			_CodePreviewWindow.ShowPreview();
		}
		private void rpReplaceWithConstant_ShowPreview(object sender, PrepareRefactoringPreviewEventArgs ea)
		{
			if (_ActiveElementRange == SourceRange.Empty)
				return;
			if (!_HandlingEditorForegroundPaint)
			{
				_HandlingEditorForegroundPaint = true;
				EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			}

			// The old area is invalidated before the window is created, so the editor repaints it
			// with the strike-through from the paint handler.
			InvalidatePreviews(ea);
			CreateCodePreviewWindow(ea);
		}
		private void rpReplaceWithConstant_HidePreview(object sender, HideRefactoringPreviewEventArgs ea)
		{
			if (_CodePreviewWindow != null)
			{
				_CodePreviewWindow.HidePreview();
				_CodePreviewWindow = null;
			}
			if (_HandlingEditorForegroundPaint)
			{
				_HandlingEditorForegroundPaint = false;
				// Unsubscribing with a new delegate instance works because delegates with the same
				// target and method compare equal.
				EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			}
			InvalidatePreviews(ea);
		}
		private void InvalidatePreviews(RefactoringPreviewEventArgs ea)
		{
			if (_ActiveElementRange == SourceRange.Empty)
				return;
			// The rectangle grows on each side by two space widths horizontally and one line
			// height vertically, so marks drawn past the text are repainted too. With SpaceWidth 7
			// and LineHeight 16, the rectangle grows 14 pixels left and right and 16 pixels top
			// and bottom.
			int spaceWidth = ea.TextView.SpaceWidth * 2;
			int lineHeight = ea.TextView.LineHeight;
			Rectangle r = ea.TextView.GetRectangleFromRange(_ActiveElementRange);
			r.Inflate(spaceWidth, lineHeight);
			ea.TextView.Invalidate(r);
		}
		/// <summary>
		/// Called on every editor foreground paint while a preview is shown. It strikes through the
		/// literal's range and draws the insert mark at its start.
		/// </summary>
		private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea)
		{
			if (_ActiveElementRange == SourceRange.Empty)
				return;
			StrikeThrough strikeThrough = new StrikeThrough();
			strikeThrough.TextView = ea.TextView;
			strikeThrough.FillColor = RefactorColors.StrikeThrough;
			InsertSymbol insertSymbol = new InsertSymbol();
			insertSymbol.TextView = ea.TextView;
			insertSymbol.FillColor = RefactorColors.InsertSymbol;
			strikeThrough.Range = _ActiveElementRange;
			strikeThrough.Paint(ea.Graphics);
			insertSymbol.Point = _ActiveElementRange.Start;
			insertSymbol.Paint(ea.Graphics);
		}
	}
}
