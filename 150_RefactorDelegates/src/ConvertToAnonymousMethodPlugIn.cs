/*
 * Offers a C#-only refactoring that rewrites a lambda expression as an equivalent anonymous
 * method. CheckAvailability drops the cached resolver and runs GetAvailability, which finds the
 * lambda around the current element, checks the caret or selection position, and rejects lambdas
 * bound to Expression<T> or whose parameters involve anonymous types. Apply and PreparePreview
 * both build the replacement text through ConvertToAnonymousMethod: parameters are copied with
 * implicit types made explicit, and the body becomes a return, a statement or the original nodes.
 * Apply deletes the lambda text and inserts the new code through text expansions. The preview
 * shows the code in a window and strikes through the old range via an editor paint subscription,
 * which HidePreview removes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix.Constants;
using DevExpress.Refactor.Core;
using DevExpress.SolriNex.Common;
using Diagnostics = DevExpress.Refactor.Diagnostics;
using DevExpress.SolriNex.UserControls;
using UI = DevExpress.Refactor.Core.UI;

namespace Refactor_Delegates {
	public partial class ConvertToAnonymousMethodPlugIn : StandardPlugIn {
		#region Instance Data

		/// <summary>
		/// Created in InitializeComponent, where its events are wired to the handlers below;
		/// LoadUserInterfaceText later replaces its designer text.
		/// </summary>
		private DevExpress.Refactor.Core.RefactoringProvider rpExpandLambda;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Cleared on every availability check and recreated lazily by the Resolver property.
		/// </summary>
		private SourceTreeResolver _Resolver = new SourceTreeResolver();

		// Preview
		private bool _HandlingEditorForegroundPaint;
		private CodePreviewWindow _PreviewWindow;
		/// <summary>
		/// Range of the lambda being previewed; when empty, both painting and invalidation do
		/// nothing.
		/// </summary>
		private SourceRange _PreviewRange;

		#endregion

		public ConvertToAnonymousMethodPlugIn() {
			InitializeComponent();
			// Must follow InitializeComponent, because it writes to rpExpandLambda and overrides
			// the "$"-prefixed designer strings.
			LoadUserInterfaceText();
		}

		#region User Interface Text

		public void LoadUserInterfaceText() {
			rpExpandLambda.DisplayName = UI.ConvertToAnonymousMethod.Name;
			rpExpandLambda.Description = UI.ConvertToAnonymousMethod.Description;
			rpExpandLambda.ActionHintText = UI.ConvertToAnonymousMethod.ActionHintText;
		}
		#endregion

		#region StandardPlugin Implementation

		public override void InitializePlugIn() {
			base.InitializePlugIn();
		}

		public override void FinalizePlugIn() {
			base.FinalizePlugIn();
		}

		#endregion // Boilerplate plugin support implementations

		#region Component Designer generated code
		/// <summary>
		/// Required by the Visual Studio Component Designer
		/// </summary>
		/// 
		/// <remarks>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </remarks>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.rpExpandLambda = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpExpandLambda)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpExpandLambda
			// 
			this.rpExpandLambda.ActionHintText = "$Expand Lambda";
			this.rpExpandLambda.AutoActivate = true;
			this.rpExpandLambda.AutoUndo = true;
			this.rpExpandLambda.Description = "$Converts a lambda expression to an equivalent anonymous method.";
			this.rpExpandLambda.ProviderName = "Expand Lambda Expression";
			this.rpExpandLambda.Register = true;
			this.rpExpandLambda.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpExpandLambda_CheckAvailability);
			this.rpExpandLambda.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpExpandLambda_PreparePreview);
			this.rpExpandLambda.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpExpandLambda_HidePreview);
			this.rpExpandLambda.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpExpandLambda_LanguageSupported);
			this.rpExpandLambda.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpExpandLambda_Apply);
			((System.ComponentModel.ISupportInitialize)(this.rpExpandLambda)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion // Component Designer Generated Code

		#region Class Helpers

		private bool IsAnonymousTypeExist(LambdaExpression lambda) {
			if (lambda == null)
				return false;

			foreach (Param param in lambda.Parameters) {
				// Clone the param to preserve the parent.
				Param copy = (Param)param.Clone();
				// Implicitly typed parameters carry no written type, so their resolved type is
				// checked instead; the copy's own type reference is checked afterwards as well.
				if (param is LambdaImplicitlyTypedParam) {
					TypeReferenceExpression typeReference = GetLambdaImplicitParamType(lambda.FileNode, param);
					if (SolriNex.Source.ContainsAnonymousType(typeReference))
						return true;
				}

				if (SolriNex.Source.ContainsAnonymousType(copy.MemberTypeReference))
					return true;
			}
			return false;
		}

		private bool IsAssignedToExpression(LambdaExpression lambda) {
			if (lambda == null)
				return false;

			TypeReferenceExpression delegateTypeRef = this.GetDelegateType(lambda);
			if (delegateTypeRef == null)
				return false;

			IElement declaration = delegateTypeRef.GetDeclaration();
			if (declaration == null)
				return false;

			// Matches System.Linq.Expressions.Expression<TDelegate> (arity 1); C# cannot convert
			// an anonymous method to an expression tree type, so such lambdas are rejected.
			return declaration.FullName == "System.Linq.Expressions.Expression`1";
		}

		private bool IsValidSelection(LambdaExpression lambda, SourcePoint caret, bool selectionExists, SourceRange selectionRange) {
			if (lambda == null)
				return false;

			// With a selection, the selection's logical range must cover exactly the lambda and
			// nothing more.
			if (selectionExists)
				return lambda.Range == selectionRange.LogicalRange;

			// Without a selection, the caret must lie between the lambda's start and the end of
			// its "=>", e.g. anywhere in "x =>" of "x => x * 2"; otherwise it may sit on the name
			// of a variable the lambda initializes.
			SourceRange lambdaOperator = new SourceRange(lambda.Range.Start, lambda.OperatorRange.End);
			if (lambdaOperator.Contains(caret))
				return true;

			InitializedVariable initializedVariable = lambda.Parent as InitializedVariable;
			if (initializedVariable != null)
				return initializedVariable.NameRange.Contains(caret);

			return false;
		}

		private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea) {
			if (ea == null)
				return RefactoringAvailability.None;

			LambdaExpression lambda = GetActiveLambdaExpression(ea.Element);
			if (lambda == null)
				return RefactoringAvailability.None;

			if (!IsValidSelection(lambda, ea.Caret, ea.SelectionExists, ea.SelectionRange))
				return RefactoringAvailability.None;

			if (this.IsAssignedToExpression(lambda))
				return RefactoringAvailability.None;

			if (IsAnonymousTypeExist(lambda))
				return RefactoringAvailability.None;

			return RefactoringAvailability.Available;
		}

		private void AddAnonymousMethodNodes(AnonymousMethodExpression method, LambdaExpression lambda) {
			if (method == null || lambda == null)
				return;

			NodeList nodeList = lambda.Nodes;
			// A block body, or any count other than one, copies every node unchanged; a single
			// node may be a bare expression that needs wrapping.
			if (nodeList.Count != 1) {
				AddAnonymousMethodAllNodes(method, nodeList);
				return;
			}

			AddAnonymousMethodSingleNode(method, lambda, (LanguageElement)nodeList[0]);
		}

		private void AddAnonymousMethodAllNodes(AnonymousMethodExpression method, NodeList nodes) {
			if (method == null || nodes == null)
				return;

			LanguageElementCollection copyNodes = new LanguageElementCollection();
			copyNodes.AddRange(nodes);
			method.AddNodes(copyNodes);
		}

		private void AddAnonymousMethodSingleExpressionNode(AnonymousMethodExpression method, LambdaExpression lambda, Expression exp) {
			if (method == null || lambda == null || exp == null)
				return;

			// A void delegate cannot return a value, so the expression's source text becomes a
			// statement, e.g. "x => Console.WriteLine(x)" yields "Console.WriteLine(x);". With no
			// active document the body stays empty.
			if (IsVoidDelegateDeclaration(lambda)) {
				DevExpress.SolriNex.Core.TextDocument document = SolriNex.Documents.ActiveTextDocument;
				if (document != null) {
					string expressionText = document.GetText(exp.Range);
					method.AddNode(new SnippetCodeStatement(expressionText, true));
				}
			}
			else {
				// A non-void delegate gets a return, e.g. "x => x * 2" yields "return x * 2;"; the
				// expression is cloned so the lambda's tree is left as it was.
				DevExpress.SolriNex.StructuralParser.Return ret = new Return();
				ret.Expression = (Expression)exp.Clone();
				method.AddNode(ret);
			}
		}

		private void AddAnonymousMethodSingleNode(AnonymousMethodExpression method, LambdaExpression lambda, LanguageElement node) {
			if (method == null || lambda == null || node == null)
				return;

			Expression exp = node as Expression;
			if (exp != null) {
				AddAnonymousMethodSingleExpressionNode(method, lambda, exp);
				return;
			}

			// A single non-expression node is added as it stands.
			method.AddNode(node);
		}

		private void AddAnonymousMethodParams(AnonymousMethodExpression method, LambdaExpression lambda) {
			if (method == null || lambda == null)
				return;

			foreach (Param param in lambda.Parameters) {
				Param copy = (Param)param.Clone();
				// An implicit parameter is rebuilt with its resolved type written out as code, so
				// "x" in "Func<int, int> f = x => x + 1" would become "int x" when int is
				// resolved.
				if (param is LambdaImplicitlyTypedParam) {
					TypeReferenceExpression typeReference = GetLambdaImplicitParamType(lambda.FileNode, param);
					string typeName = DevExpress.SolriNex.Core.SolriNex.Language.GenerateExpressionCode(typeReference);
					copy = new Param(typeName, copy.Name);
				}
				method.AddParameter(copy);
			}
		}

		private string GenerateElementCode(LanguageElement element) {
			return DevExpress.SolriNex.Core.SolriNex.Language.GenerateElement(element);
		}

		private LambdaExpression GetActiveLambdaExpression(LanguageElement element) {
			if (element == null)
				return null;

			LambdaExpression lambda = element as LambdaExpression;
			// Walks up to an enclosing lambda; failing that, a variable declaration yields its
			// initializer, which lets a caret on the variable name find the lambda.
			if (lambda == null)
				lambda = element.GetParent(LanguageElementType.LambdaExpression) as LambdaExpression;
			if (lambda == null && element is InitializedVariable)
				lambda = (element as InitializedVariable).Expression as LambdaExpression;

			return lambda;
		}

		/// <summary>
		/// Return null if method or event cannot be invoked 
		/// or lambda's type cannot be resolved
		/// </summary>
		private TypeReferenceExpression GetDelegateType(LambdaExpression lambda) {
			if (lambda == null)
				return null;

			// Sources are tried in order: the declared type of an initialized variable, the
			// declared type of an assignment target, then the parameter type in an enclosing call.
			InitializedVariable initVariable = lambda.GetParent(LanguageElementType.InitializedVariable) as InitializedVariable;
			// Requiring the initializer to be the lambda itself skips lambdas nested deeper inside
			// the initializer.
			if (initVariable != null && initVariable.Expression == lambda)
				return initVariable.MemberTypeReference;

			Assignment assignment = lambda.GetParent(LanguageElementType.Assignment) as Assignment;
			// Only an assignment whose whole right side is the lambda counts, and only when its
			// target resolves to a variable declaration with a type.
			if (assignment != null && assignment.Expression == lambda) {
				IVariableDeclarationStatement varDeclStmt = assignment.GetDeclaration() as IVariableDeclarationStatement;
				if (varDeclStmt != null && varDeclStmt.Type != null)
					return varDeclStmt.Type.ToLanguageElement() as TypeReferenceExpression;
			}

			TypeReferenceExpression methodCall = GetDelegateTypeFromMethodCall(lambda);
			if (methodCall != null)
				return methodCall;

			return null;
		}

		/// <summary>
		/// The type of the parameter that the lambda is passed as, in the call that holds it.
		/// </summary>
		private TypeReferenceExpression GetDelegateTypeFromMethodCall(LambdaExpression lambda) {
			LanguageElement call = lambda.Parent;
			IHasArguments hasArguments = call as IHasArguments;
			if (hasArguments == null)
				return null;
			IMethodElement method = call.GetDeclaration() as IMethodElement;
			// The argument's position picks the parameter at the same index; a missing lambda, an
			// unresolved method or an index past the parameter list gives null.
			int index = hasArguments.Arguments.IndexOf(lambda);
			if (method == null || index < 0 || method.Parameters.Count <= index || method.Parameters[index].Type == null)
				return null;
			return method.Parameters[index].Type.ToLanguageElement() as TypeReferenceExpression;
		}

		/// <summary>
		/// The delegate type the lambda converts to in its context.
		/// </summary>
		private IDelegateElement GetDelegateDeclaration(LambdaExpression lambda) {
			return MemberWithParametersSearcher.FindDelegateInContext(ParserServices.SourceTreeResolver, lambda);
		}

		/// <summary>
		/// Falls back from a resolved type element, to the type of a typed element, to object; the
		/// result is simplified against the given file.
		/// </summary>
		private TypeReferenceExpression GetLambdaImplicitParamType(SourceFile fileNode, Param param) {
			if (fileNode == null || param == null)
				return null;

			IElement element = this.Resolver.ResolveElementType(param);
			TypeReferenceExpression typeReference;
			if (element is ITypeElement) {
				typeReference = SourceModelUtils.CreateTypeReference((ITypeElement)element);
				typeReference.SetParent(param);
			}
			else if (element is IHasType && (element as IHasType).Type != null)
				typeReference = (element as IHasType).Type.ToLanguageElement() as TypeReferenceExpression;
			else
				typeReference = SolriNex.Language.GetObjectTypeReferenceExpression();

			return SourceModelUtils.SimplifyTypeReference(fileNode, typeReference);
		}

		private bool IsVoidDelegateDeclaration(LambdaExpression lambda) {
			if (lambda == null)
				return false;

			IDelegateElement delegateElement = this.GetDelegateDeclaration(lambda);
			if (delegateElement == null || delegateElement.Type == null)
				return false;

			// Both the CLR name and the C# keyword are compared, since either spelling may be
			// reported.
			string returnType = delegateElement.Type.Name;
			return returnType == "System.Void" || returnType == "void";
		}

		private string ConvertToAnonymousMethod(LambdaExpression lambda) {
			if (lambda == null)
				return String.Empty;

			AnonymousMethodExpression method = new AnonymousMethodExpression();
			AddAnonymousMethodParams(method, lambda);
			AddAnonymousMethodNodes(method, lambda);
			// The caret text command is prepended so the inserted expansion places the caret at
			// the start of the new code; the preview strips it out again.
			return TextCommands.Caret + this.GenerateElementCode(method);
		}

		private void ReplaceLambdaExprWithMethod(TextDocument document, LambdaExpression lambda, string methodCode) {
			if (document == null || lambda == null || SolriNex.StrUtil.IsNullOrEmpty(methodCode))
				return;

			// A copy of the range is taken before deletion, and the new code is inserted at its
			// start, where the lambda began.
			SourceRange range = lambda.Range.Clone();
			document.DeleteText(range);
			SolriNex.TextExpansions.Insert(document, range.Start, methodCode, false, true);
		}

		private void ApplyRefactoring(TextDocument document, LambdaExpression lambda) {
			if (document == null) {
				// A null input is logged with a stack trace and the change is skipped instead of
				// throwing.
				Diagnostics.Log.SendErrorWithStackTrace("Active TextDocument is null.");
				return;
			}
			if (lambda == null) {
				Diagnostics.Log.SendErrorWithStackTrace("Active LambdaExpression is null.");
				return;
			}

			string method = ConvertToAnonymousMethod(lambda);
			this.ReplaceLambdaExprWithMethod(document, lambda, method);
		}

		#endregion // Class Helpers

		#region Class Properties

		private SourceTreeResolver Resolver {
			get {
				// Null after each CheckAvailability, so every availability check resolves with a
				// fresh resolver.
				if (_Resolver == null)
					_Resolver = new SourceTreeResolver();
				return _Resolver;
			}
		}

		#endregion

		#region Action Handlers

		private void rpExpandLambda_LanguageSupported(LanguageSupportedEventArgs ea) {
			// Handled is true only for CSharp, which restricts the provider to C# documents.
			ea.Handled = ea.LanguageID == "CSharp";
		}

		private void rpExpandLambda_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
			// Dropping the resolver makes the next resolution start fresh instead of reusing state
			// from an earlier check.
			_Resolver = null;
			ea.Availability = GetAvailability(ea);
		}

		private void rpExpandLambda_Apply(object sender, ApplyRefactoringEventArgs ea) {
			LambdaExpression lambda = GetActiveLambdaExpression(ea.Element);
			this.ApplyRefactoring(ea.TextDocument, lambda);
		}

		private void CreatePreviewWindow(PrepareRefactoringPreviewEventArgs ea, string methodCode) {
			if (ea == null || SolriNex.StrUtil.IsNullOrEmpty(methodCode))
				return;

			// The caret command only matters for insertion, so the plain code is shown.
			methodCode = methodCode.Replace(TextCommands.Caret, String.Empty);
			// The window is placed at the top of _PreviewRange, which must therefore be set before
			// this call.
			_PreviewWindow = new CodePreviewWindow(ea.TextView, _PreviewRange.Top);
			_PreviewWindow.AddCode(methodCode);
			_PreviewWindow.ShowPreview();
		}

		private void rpExpandLambda_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea) {
			LambdaExpression lambda = GetActiveLambdaExpression(ea.Element);
			if (lambda == null)
				return;

			// Set before invalidation and window creation, since both of them read it.
			this._PreviewRange = lambda.Range;

			string methodCode = ConvertToAnonymousMethod(lambda);

			// The paint subscription draws the strike-through over the old lambda while the
			// preview is shown.
			if (!_HandlingEditorForegroundPaint) {
				_HandlingEditorForegroundPaint = true;
				EventNexus.EditorPaintForeground += EventNexus_EditorPaintForeground;
			}

			// Forces the area around the lambda to repaint so the strike-through appears.
			this.InvalidatePreviews(ea);
			CreatePreviewWindow(ea, methodCode);
		}

		private void rpExpandLambda_HidePreview(object sender, HideRefactoringPreviewEventArgs ea) {
			if (_PreviewWindow != null) {
				_PreviewWindow.HidePreview();
				_PreviewWindow = null;
			}

			if (_HandlingEditorForegroundPaint) {
				_HandlingEditorForegroundPaint = false;
				EventNexus.EditorPaintForeground -= EventNexus_EditorPaintForeground;
			}

			// Invalidates before the range is cleared, because InvalidatePreviews returns early on
			// an empty range.
			this.InvalidatePreviews(ea);
			_PreviewRange = SourceRange.Empty;
		}

		private void InvalidatePreviews(RefactoringPreviewEventArgs ea) {
			if (_PreviewRange.IsEmpty)
				return;

			// Widening by two space widths and one line height makes the repaint cover the
			// strike-through edges, e.g. 7-pixel spaces and 16-pixel lines grow the rectangle by
			// 14 and 16 pixels on each side.
			int hInflateAmount = ea.TextView.SpaceWidth * 2;
			int vInflateAmount = ea.TextView.LineHeight;
			Rectangle invalidateRectangle = ea.TextView.GetRectangleFromRange(_PreviewRange);
			invalidateRectangle.Inflate(hInflateAmount, vInflateAmount);

			ea.TextView.Invalidate(invalidateRectangle);
		}

		#endregion

		#region EventNexus Handlers

		void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea) {
			if (_PreviewRange.IsEmpty)
				return;

			// A new StrikeThrough is created for each paint and disposed straight after drawing.
			using (StrikeThrough strikethru = new StrikeThrough()) {
				strikethru.TextView = ea.TextView;
				strikethru.FillColor = RefactorColors.StrikeThrough;
				strikethru.Range = _PreviewRange;
				strikethru.Paint(ea.Graphics);
			}
		}

		#endregion

	}
}
