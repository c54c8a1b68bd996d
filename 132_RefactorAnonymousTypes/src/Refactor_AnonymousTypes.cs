/*
 * Adds a "Make Explicit" refactoring for C# and Basic that rewrites an implicitly typed local
 * declaration so that it names its type. The refactoring provider's events drive the flow:
 * CheckAvailability runs a chain of checks that ends in resolving the type, and PreparePreview
 * records the range to strike through, hooks editor painting and shows the resolved type in a
 * preview window. HidePreview reverses those steps, and Apply builds the new declaration text and
 * replaces the old one. The type comes from the initializer expression or, for a foreach loop
 * variable, from the element type of the enumerated collection. AnonymousHelper separately maps
 * each member of an object initializer to a simple type name.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel; // Component, IContainer
using System.Drawing; // Rectangle
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.UserControls; // CodePreviewWindow
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Diagnostics;
using UI = DevExpress.Refactor.Core.UI;

namespace Refactor_AnonymousTypes {
    /// <summary>
    /// Static helper only; the private constructor prevents instances.
    /// </summary>
    public sealed class AnonymousHelper {
        private AnonymousHelper() { }
        
        /// <summary>
        /// Picks the expression whose type describes a member: a bare reference stands for itself,
        /// and a named initializer contributes its assigned value. Any other detail kind yields
        /// null.
        /// </summary>
        private static Expression GetDetailExpression(Expression detail) {
            Expression detailExpression = null;
            if (detail is ElementReferenceExpression) {
                detailExpression = detail;
            } else if (detail is MemberInitializerExpression) {
                var memberInit = detail as MemberInitializerExpression;
                detailExpression = memberInit.Value;
            }
            return detailExpression;
        }
        /// <summary>
        /// A null initializer returns null rather than an empty collection. Detail nodes that are
        /// not expressions are skipped, so the result can hold fewer entries than DetailNodeCount.
        /// </summary>
        public static NameValueCollection GetTypeArguments(ObjectInitializerExpression exp) {
            NameValueCollection typeArgs = new NameValueCollection();
            if (exp == null)
                return null;
            for (int i = 0; i < exp.DetailNodeCount; i++) {
                Expression detail = exp.DetailNodes[i] as Expression;
                if (detail != null) {
                    Expression detailExpression = GetDetailExpression(detail);
                    string type = SolriNex.Refactoring.GetExpressionTypeName(detailExpression);
                    // NameValueCollection.Add appends, so a repeated member name would gather
                    // several values under one key instead of replacing the first.
                    typeArgs.Add(detail.Name, SolriNex.Language.GetSimpleTypeName(type));
                }
            }
            return typeArgs;
        }
    }

    public class MakeExplicitPlugIn : StandardPlugIn {
        /// <summary>
        /// Designer-created provider that carries every event handler below; it must exist before
        /// LoadUserInterfaceText runs.
        /// </summary>
        private RefactoringProvider rpMakeExplicit;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Ensures the paint handler is subscribed at most once across repeated PreparePreview
        /// calls, and removed only when it was added.
        /// </summary>
        private bool _HandlingEditorForegroundPaint;

        private CodePreviewWindow _PreviewWindow;
        /// <summary>
        /// An empty range means no preview is active, so painting and invalidation both do nothing.
        /// </summary>
        private SourceRange _PreviewRange;

        public MakeExplicitPlugIn() {
            // Must run first: LoadUserInterfaceText writes to rpMakeExplicit, which is null until
            // InitializeComponent creates it.
            InitializeComponent();
            LoadUserInterfaceText();
        }

        /// <summary>
        /// Overwrites the literal texts set in InitializeComponent with the strings from the UI
        /// resources.
        /// </summary>
        public void LoadUserInterfaceText() {
            this.rpMakeExplicit.DisplayName = UI.MakeExplicit.Name;
            this.rpMakeExplicit.Description = UI.MakeExplicit.Description;
            this.rpMakeExplicit.ActionHintText = UI.MakeExplicit.Name;
        }
        public override void InitializePlugIn() {
            base.InitializePlugIn();
        }
        public override void FinalizePlugIn() {
           base.FinalizePlugIn();
        }

        /// <summary>
        /// BeginInit and EndInit bracket the property setup, and the five handlers are wired here.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.rpMakeExplicit = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpMakeExplicit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.rpMakeExplicit.ActionHintText = "$Make Explicit";
            this.rpMakeExplicit.AutoActivate = true;
            this.rpMakeExplicit.AutoUndo = true;
            this.rpMakeExplicit.Description = "$Converts the implicitly-typed local variable to a variable with an explicit typ" +
    "e.";
            this.rpMakeExplicit.ProviderName = "Make Explicit";
            this.rpMakeExplicit.Register = true;
            this.rpMakeExplicit.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpMakeExplicit_CheckAvailability);
            this.rpMakeExplicit.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpMakeExplicit_PreparePreview);
            this.rpMakeExplicit.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpMakeExplicit_HidePreview);
            this.rpMakeExplicit.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpMakeExplicit_LanguageSupported);
            this.rpMakeExplicit.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpMakeExplicit_Apply);
            ((System.ComponentModel.ISupportInitialize)(this.rpMakeExplicit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }

        /// <summary>
        /// A variable with an initializer passes unless the initializer is a lambda. A variable
        /// without one passes only as a foreach loop variable, whose type is then taken from the
        /// collection.
        /// </summary>
        private bool IsValidExpression(ImplicitVariable variable) {
            if (variable == null)
                return false;
            Expression expr = variable.Expression;
            if (expr == null) {
                if (variable.Parent is ForEach)
                    return true;
                else
                    return false;
           } else {//check expression
                if(expr is LambdaExpression) //var f = (p) => true;
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Rejects only null; any other element passes.
        /// </summary>
        private bool IsValidParent(LanguageElement variable) {
            if (variable == null)
                return false;
            return true;
        }
        /// <summary>
        /// Any failed check yields None, so the action is offered only when every check passes.
        /// Visual Studio must be at least the Orcas version.
        /// </summary>
        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea) {
            if (ea == null)
                return RefactoringAvailability.None;
            if (!SolriNex.VSSettings.VersionAtLeast(VisualStudioVersion.Orcas))
                return RefactoringAvailability.None;

            ImplicitVariable variable = VariableHelper.GetImplicitVariable(ea.Element);
            if (variable == null)
                return RefactoringAvailability.None;
            if (!VariableHelper.IsValidSelection(variable, ea.TextView.Selection, ea.Caret))
                return RefactoringAvailability.None;
            if (!IsValidParent(variable))
                return RefactoringAvailability.None;
            if (!IsValidExpression(variable))
                return RefactoringAvailability.None;

            // A variable declared in a list is accepted only inside a using statement.
            if (variable.IsInDeclarationList) {
                if (!(variable.Parent is UsingStatement))
                    return RefactoringAvailability.None;
            }
            TypeReferenceExpression typeExpression = GetVariableType(variable);
            if (typeExpression == null)
                return RefactoringAvailability.None;
            // An anonymous type has no name that could be written in the declaration, so the
            // action is withheld.
            if (SolriNex.Source.ContainsAnonymousType(typeExpression))
                return RefactoringAvailability.None;
            return RefactoringAvailability.Available;
        }
        private string GetVariableName(InitializedVariable variable) {
            return VariableHelper.GetVariableName(variable);
        }
        /// <summary>
        /// Takes the initializer's type name, strips its namespace and passes it through
        /// GetBaseTypeName. Without an initializer, the element type of the foreach collection is
        /// used instead.
        /// </summary>
        private TypeReferenceExpression GetVariableType(InitializedVariable variable) {
            if (variable == null)
                return null;
            Expression expr = variable.Expression;
            if (expr == null)
                return GetVariableTypeFromForEach(variable);
            string typeExprString = SolriNex.Refactoring.GetExpressionTypeName(expr);
            typeExprString = SolriNex.Source.StripNamespace(typeExprString);
            typeExprString = SolriNex.Language.GetBaseTypeName(typeExprString);
            return new TypeReferenceExpression(typeExprString);
        }
        /// <summary>
        /// Resolves the collection expression's type and derives the element type from it; an
        /// unresolved type or one containing an anonymous type gives null.
        /// </summary>
        private TypeReferenceExpression GetVariableTypeFromForEach(InitializedVariable variable) {
            if (variable == null)
                return null;
            ForEach forEach = variable.Parent as ForEach;
            if (forEach == null)
                return null;
            Expression expr = forEach.Expression;
            IElement eType = SolriNex.Refactoring.GetExpressionType(expr);
            if (eType == null || SolriNex.Source.ContainsAnonymousType(eType))
                return null;
            TypeReferenceExpression typeNameExp = SourceModelUtils.CreateTypeReferenceExpression(eType);
            if(typeNameExp == null)
                return null;

            // A generic collection with type arguments yields its element type from those
            // arguments.
            if(typeNameExp.IsGeneric && typeNameExp.TypeArguments != null)
                return GetTypeFromGenericExpression(variable, forEach, typeNameExp);

            // When the collection expression has a Source, a generic qualifier of the resolved
            // type supplies the type arguments instead.
            if (expr is IWithSource && ((expr as IWithSource).Source != null)) {
                if (typeNameExp != null) {
                	TypeReferenceExpression qualifier = typeNameExp.Qualifier as TypeReferenceExpression;
                    if(qualifier!= null && qualifier.IsGeneric && qualifier.TypeArguments != null)
                        return GetTypeFromGenericExpression(variable, forEach, qualifier);
                }

            }

            typeNameExp.SetParent(forEach);
            // For an array the element type is its base type, so int[] gives int.
            if (typeNameExp.IsArrayType) {
                typeNameExp = typeNameExp.BaseType;
                return SourceModelUtils.SimplifyTypeReference(variable.FileNode, typeNameExp);
            } else {
                // Otherwise the generated type text is formatted through the EnumerableType
                // string. A non-empty result is used with its namespace stripped, and an empty one
                // falls through to the simplified type itself.
                string genericType = SolriNex.Strings.Get("EnumerableType", SolriNex.Language.GenerateExpressionCode(typeNameExp));
                if (!SolriNex.StrUtil.IsNullOrEmpty(genericType))
                    return new TypeReferenceExpression(SolriNex.Source.StripNamespace(genericType));
            }
            return SourceModelUtils.SimplifyTypeReference(variable.FileNode, typeNameExp);
        }
        /// <summary>
        /// With no type arguments the result is null.
        /// </summary>
        private static TypeReferenceExpression GetTypeFromGenericExpression(InitializedVariable variable, ForEach forEach, TypeReferenceExpression typeNameExp) {
            int count = typeNameExp.TypeArguments.Count;
            if (count > 0) {
                // A single type argument is taken as the element type. With more, as in
                // Dictionary<string, int>, the resolver gives it: KeyValuePair<string, int>.
                TypeReferenceExpression lastTypeArg = count == 1 ? typeNameExp.TypeArguments[count - 1].Clone() as TypeReferenceExpression
                    : SourceModelUtils.CreateTypeReferenceExpression(ParserServices.SourceTreeResolver.ResolveElementType(variable));
                if (lastTypeArg != null) {
                    lastTypeArg.SetParent(forEach);
                    lastTypeArg = SourceModelUtils.SimplifyTypeReference(variable.FileNode, lastTypeArg);
                    string typeString = SolriNex.Source.StripNamespace(SolriNex.Language.GenerateExpressionCode(lastTypeArg));
                    return new TypeReferenceExpression(typeString);
    }
            }
            return null;
        }
        /// <summary>
        /// Returns the initializer's source text as a snippet. A cast is dropped, keeping only its
        /// target, unless Option Strict is on. IsOptionStrictOn is false outside Basic, so in C#
        /// the cast is always dropped.
        /// </summary>
        private Expression GetVariableExpr(TextDocument document, InitializedVariable variable) {
            if (document == null || variable == null)
                return null;
            Expression expr = variable.Expression;
            if (expr == null)
                return null;
            if (expr is TypeCastExpression && !IsOptionStrictOn(variable))
                expr = (expr as TypeCastExpression).Target;
            // The text is copied verbatim from the document, so the initializer keeps its original
            // spelling and formatting.
            string exprAsString = document.GetText(expr.Range);
            return new SnippetExpression(exprAsString);
        }
        /// <summary>
        /// Applies to Basic only. The project setting is checked before the file setting, and
        /// either one being On is enough.
        /// </summary>
        private bool IsOptionStrictOn(InitializedVariable variable) {
            if (variable == null)
                return false;
            if (SolriNex.Language.IsBasic) {
                ProjectElement project = variable.Project;
                if ((project != null) && (project.OptionStrict == OptionStrict.On))
                    return true;
                SourceFile fileNode = variable.FileNode;
                if ((fileNode != null) && (fileNode.OptionStrict == OptionStrict.On))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Null inputs give an empty string. Otherwise name, type and initializer are assembled by
        /// VariableHelper.
        /// </summary>
        private string MakeExplicit(TextDocument document, ImplicitVariable variable) {
            if (document == null || variable == null)
                return String.Empty;
            string name = GetVariableName(variable);
            TypeReferenceExpression type = GetVariableType(variable);
            Expression expr = GetVariableExpr(document, variable);
            return VariableHelper.MakeExplicit(variable, name, type, expr);
        }
        /// <summary>
        /// Null inputs are logged with a stack trace and no edit is made.
        /// </summary>
        private void ApplyRefactoring(TextDocument document, ImplicitVariable variable) {
            if (document == null) {
                Log.SendErrorWithStackTrace("Active TextDocument is null.");
                return;
            }
            if (variable == null) {
                Log.SendErrorWithStackTrace("Active ImplicitVariable is null.");
                return;
            }
            string replaceWith = MakeExplicit(document, variable);
            VariableHelper.ReplaceDeclaration(document, variable, replaceWith);
        }
        private void rpMakeExplicit_LanguageSupported(DevExpress.SolriNex.Core.LanguageSupportedEventArgs ea) {
            // The provider is marked handled for exactly two language IDs, CSharp and Basic.
            ea.Handled = (ea.LanguageID == "CSharp") || (ea.LanguageID == "Basic");
        }
        private void rpMakeExplicit_CheckAvailability(object sender, DevExpress.Refactor.Core.CheckAvailabilityEventArgs ea) {
            ea.Availability = GetAvailability(ea);
        }
        private void rpMakeExplicit_Apply(object sender, DevExpress.Refactor.Core.ApplyRefactoringEventArgs ea) {
            ImplicitVariable variable = VariableHelper.GetImplicitVariable(ea.Element);
            ApplyRefactoring(ea.TextDocument, variable);
        }
        
        /// <summary>
        /// The preview window is anchored at the top of _PreviewRange, so PreparePreview must set
        /// that range before calling this.
        /// </summary>
        private void CreatePreviewWindow(PrepareRefactoringPreviewEventArgs ea, ImplicitVariable variable) {
            if (ea == null || variable == null)
                return;

            TypeReferenceExpression type = GetVariableType(variable);
			string typeAsString = SolriNex.Language.GenerateElement(type);
			typeAsString = SolriNex.StrUtil.RemoveLastLineTerminator(typeAsString);
			// Basic writes its type after the name, so the preview shows an As clause.
			if (SolriNex.Language.IsBasic)
				typeAsString = "As " + typeAsString;
            _PreviewWindow = new CodePreviewWindow(ea.TextView, _PreviewRange.Top);
            _PreviewWindow.AddCode(typeAsString);
            _PreviewWindow.ShowPreview();
        }
        private void rpMakeExplicit_PreparePreview(object sender, DevExpress.Refactor.Core.PrepareRefactoringPreviewEventArgs ea) {
            ImplicitVariable variable = VariableHelper.GetImplicitVariable(ea.Element);
            if (variable == null)
                return;
            // In Basic the range is a zero-width point one column past the end of the name, where
            // the As clause would go. An empty range falls back to the first word of the
            // declaration.
            SourceRange titleRange = variable.TypeRange;
            if (SolriNex.Language.IsBasic) {
                var range = variable.NameRange.End;
                SourcePoint insertPoint = new SourcePoint(range.Line, range.Offset + 1);
                titleRange = new SourceRange(insertPoint, insertPoint);
            }
            if (titleRange.IsEmpty)
                titleRange = SolriNex.Source.GetStartWordRange(variable);

            _PreviewRange = titleRange.Clone();
            if (!_HandlingEditorForegroundPaint) {
                _HandlingEditorForegroundPaint = true;
                EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            }
            // Repaints the area around the new range before the preview window opens.
            InvalidatePreviews(ea);
            CreatePreviewWindow(ea, variable);
        }
        private void rpMakeExplicit_HidePreview(object sender, DevExpress.Refactor.Core.HideRefactoringPreviewEventArgs ea) {
            if (_PreviewWindow != null) {
                _PreviewWindow.HidePreview();
                _PreviewWindow = null;
            }
            if (_HandlingEditorForegroundPaint) {
                _HandlingEditorForegroundPaint = false;
                // Removal with a new delegate still works because delegates compare equal when
                // their target and method match.
                EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            }
            InvalidatePreviews(ea);
            // The range is cleared only after InvalidatePreviews, which needs it to find the area
            // to repaint.
            _PreviewRange = SourceRange.Empty;
        }
        /// <summary>
        /// Rectangle.Inflate grows each side by the given amounts. With a SpaceWidth of 7 and a
        /// LineHeight of 16, the rectangle grows 14 pixels left and right and 16 pixels up and
        /// down.
        /// </summary>
        private void InvalidatePreviews(RefactoringPreviewEventArgs ea) {
            if (_PreviewRange.IsEmpty)
                return;
            int width = (ea.TextView.SpaceWidth * 2);
            int height = (ea.TextView.LineHeight);
            Rectangle rect = ea.TextView.GetRectangleFromRange(_PreviewRange);
            rect.Inflate(width, height);
            ea.TextView.Invalidate(rect);
        }

        /// <summary>
        /// Runs on every foreground paint while the preview is active, striking through the
        /// recorded range; the using block disposes the painter after each pass.
        /// </summary>
        private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea) {
            if (_PreviewRange.IsEmpty)
                return;
            using (StrikeThrough strikeThrough = new StrikeThrough()) {
                strikeThrough.TextView = ea.TextView;
                strikeThrough.FillColor = RefactorColors.StrikeThrough;
                strikeThrough.Range = _PreviewRange;
                strikeThrough.Paint(ea.Graphics);
            }
        }
    }
}
