/*
 * Provides a refactoring that rewrites an explicitly typed local declaration in C# or Basic into
 * an implicitly typed one, and shows a preview before it is applied. The availability check runs a
 * chain of filters on the active variable, each of which can veto the offer. Apply rebuilds the
 * declaration from the variable's name and a possibly rewritten initializer, so that the inferred
 * type matches the old declared type. PreparePreview and HidePreview share the preview range, the
 * preview window and the paint-subscription flag, and they must be called in pairs so that the
 * strike-through painting is attached once and later removed.
 */
using System;
using System.ComponentModel;
using System.Drawing;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.UserControls;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Diagnostics;

namespace Refactor_AnonymousTypes {
    public class MakeImplicitPlugIn : StandardPlugIn {
        private DevExpress.Refactor.Core.RefactoringProvider rpMakeImplicit;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// True while EventNexus_EditorPaintForeground is attached, so repeated previews subscribe
        /// only once and HidePreview unsubscribes only what was added.
        /// </summary>
        private bool _HandlingEditorForegroundPaint;
        private CodePreviewWindow _PreviewWindow;
        /// <summary>
        /// Span of the declared type that is struck through during preview; empty means no preview,
        /// and both painting and invalidation then do nothing.
        /// </summary>
        private SourceRange _PreviewRange;

        // ZenmeRix-generated code...
        public MakeImplicitPlugIn() {
            InitializeComponent();
            // Runs after InitializeComponent, so these values replace the display name,
            // description and hint text assigned there.
            LoadUserInterfaceText();
        }
        #region LoadUserInterfaceText
        public void LoadUserInterfaceText() {
            rpMakeImplicit.DisplayName = DevExpress.Refactor.Core.UI.MakeImplicit.Name;
            rpMakeImplicit.Description = DevExpress.Refactor.Core.UI.MakeImplicit.Description;
            rpMakeImplicit.ActionHintText = DevExpress.Refactor.Core.UI.MakeImplicit.Name;
        }
        #endregion
        #region InitializePlugIn
        public override void InitializePlugIn() {
            base.InitializePlugIn();
        }
        #endregion
        #region FinalizePlugIn
        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }
        #endregion

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.rpMakeImplicit = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpMakeImplicit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.rpMakeImplicit.ActionHintText = "$Make Implicit";
            this.rpMakeImplicit.AutoActivate = true;
            this.rpMakeImplicit.AutoUndo = true;
            this.rpMakeImplicit.Description = "$Converts an explicitly-typed variable declaration to an implicit one.";
            this.rpMakeImplicit.ProviderName = "Make Implicit";
            this.rpMakeImplicit.Register = true;
            this.rpMakeImplicit.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpMakeImplicit_CheckAvailability);
            this.rpMakeImplicit.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpMakeImplicit_PreparePreview);
            this.rpMakeImplicit.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpMakeImplicit_HidePreview);
            this.rpMakeImplicit.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpMakeImplicit_LanguageSupported);
            this.rpMakeImplicit.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpMakeImplicit_Apply);
            ((System.ComponentModel.ISupportInitialize)(this.rpMakeImplicit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }

        #region Helper functions
        /// <summary>
        /// Plain variables, such as foreach iterators, pass. Initializers are rejected when they
        /// are missing, lambdas, anonymous methods or AddressOf, because none of these has a type
        /// of its own to infer. An object creation whose range contains the type range is also
        /// rejected.
        /// </summary>
        private bool IsValidVariableExpression(Variable variable) {
            if (variable == null)
                return false;

            // Is proper expression...
            if (variable != null && !(variable is InitializedVariable))
                return true;

            Expression varExp = ((variable as InitializedVariable).Expression);
            if (varExp == null) return false;
            if (varExp is LambdaExpression) return false;
            if (varExp is AnonymousMethodExpression) return false;
            if (varExp is AddressOfExpression) return false;
            if (varExp is ObjectCreationExpression)
                if (varExp.Range.Contains(variable.TypeRange)) return false;
            return true;
        }
        /// <summary>
        /// Rejects a variable declared in the details of a fixed statement, and any variable in a
        /// using statement that declares more than one initializer.
        /// </summary>
        private bool IsValidVariableParent(LanguageElement variable) {
            if (variable == null) return false;

            LanguageElement parent = variable.Parent;
            if (parent == null) return false;

            // Fixed...
            if (parent is Fixed) {
                if (parent.HasInDetails(variable)) {
                    return false;
                }
            }

            // using...
            if (parent is UsingStatement) {
                LanguageElementCollection initializers = ((UsingStatement)parent).Initializers;
                if (initializers != null && initializers.Count > 1) {
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// Only initialized variables, or uninitialized ones whose parent is a foreach, can become
        /// implicit.
        /// </summary>
        private bool IsValidVariableType(Variable variable) {
            if (variable == null)
                return false;
            if (variable.ElementType == LanguageElementType.InitializedVariable)
                return true;
            return (variable.ElementType == LanguageElementType.Variable && variable.Parent is ForEach);
        }
        /// <summary>
        /// Only Basic is restricted. With Option Infer Off the refactoring is never offered. With
        /// Option Strict Off it is refused for an InitializedValue that has no expression. A
        /// variable with no file node passes.
        /// </summary>
        private bool AreValidCompilerOptions(Variable variable) {
            if (!SolriNex.Language.IsBasic) return true;

            bool bOptionInfer = false;
            bool bOptionStrict = false;
            SourceFile file = variable.FileNode;
            if (file != null) {
                bOptionInfer = file.OptionInfer == OptionInfer.Off;
                bOptionStrict = file.OptionStrict == OptionStrict.Off;
            }
            if (bOptionInfer) return false;
            if (bOptionStrict && variable is InitializedValue && (variable as InitializedValue).Expression == null) return false;
            return true;
        }

        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea) {
            // Requires the host version reported by VSSettings to be at least the listed one,
            // before any syntax is examined.
            if (!SolriNex.VSSettings.VersionAtLeast(VisualStudioVersion.VS2008))
                return RefactoringAvailability.NotAvailable;

            Variable variable = VariableHelper.GetActiveVariable(ea.Element);
            if (variable == null)
                return RefactoringAvailability.NotAvailable;

            // Variable...
            if (!IsValidVariableType(variable))
                return RefactoringAvailability.NotAvailable;

            // Field...
            if (variable.IsField)
                return RefactoringAvailability.NotAvailable;

            // InDeclarationList (C#)...
            if (variable.IsInDeclarationList)
                return RefactoringAvailability.NotAvailable;

            // The checks run cheapest first; the selection and caret must lie where VariableHelper
            // accepts them before the initializer and parent are examined.
            if (!VariableHelper.IsValidSelection(variable, ea.TextView.Selection, ea.Caret))
                return RefactoringAvailability.NotAvailable;

            // Value...
            if (!IsValidVariableExpression(variable))
                return RefactoringAvailability.NotAvailable;

            // Parent...
            if (!IsValidVariableParent(variable))
                return RefactoringAvailability.NotAvailable;

            if (!AreValidCompilerOptions(variable))
                return RefactoringAvailability.NotAvailable;

            return RefactoringAvailability.Available;
        }

        /// <summary>
        /// Returns true with a replacement when the initializer alone would infer a different type
        /// than the declared one. Otherwise it returns false and hands back the original
        /// expression, and the caller then reuses the source text.
        /// </summary>
        private bool CorrectExpression(Expression expression, TypeReferenceExpression varType, out Expression result) {
            result = null;

            if (expression == null || varType == null) return false;

            PrimitiveExpression primitive = expression as PrimitiveExpression;
            // A literal is retyped to the resolved primitive type of the declaration, unless the
            // declaration uses a type character.
            if (primitive != null && primitive.PrimitiveType != PrimitiveType.Void && !varType.IsTypeCharacter) {
                string exprName = primitive.Name;
                if (exprName != null) {
                    IElement resolvedType = varType.Resolve(ParserServices.SourceTreeResolver);
                    if (resolvedType != null && PrimitiveTypeUtils.IsPrimitiveType(resolvedType.FullName)) {
                        PrimitiveExpression newPrimitive = (PrimitiveExpression)primitive.Clone();
                        newPrimitive.PrimitiveType = PrimitiveTypeUtils.ToPrimitiveType(resolvedType.FullName);

                        // Clearing the name of a literal that ends in a digit makes the code
                        // generator emit the literal from its new primitive type instead of
                        // reusing the old text.
                        if (char.IsDigit(exprName[exprName.Length - 1]))
                            newPrimitive.Name = null;

                        // A one-character string literal retyped as Char keeps only its first
                        // character as the value.
                        if (newPrimitive.PrimitiveType == PrimitiveType.Char && newPrimitive.PrimitiveValue is string) {
                            newPrimitive.PrimitiveValue = ((string)newPrimitive.PrimitiveValue)[0];
                        }

                        string prefix = SolriNex.Language.GenerateExpressionCode(newPrimitive);
                        // The retyped literal is used only when its generated text differs from
                        // the original name; otherwise this falls through to the cast check.
                        if (prefix != primitive.Name) {
                            result = newPrimitive;
                            return true;
                        }
                    }
                }
            }

            if (IsTypeCastNeeded(varType, expression)) {
                // The type reference is a clone from GetVariableExpr, so clearing the
                // type-character flag changes only the cast being built.
                varType.IsTypeCharacter = false;
                result = new TypeCastExpression(varType, expression);
                return true;
            }

            // A bare array initializer has no type of its own, so it is wrapped as an array
            // creation of the declared type with no size arguments.
            if (expression is ArrayInitializerExpression) {
                result = new ArrayCreateExpression(varType, new ExpressionCollection(), (ArrayInitializerExpression)expression);
                return true;
            }

            if (IsDelegateInstantiation(varType, expression)) {
                ExpressionCollection args = new ExpressionCollection();
                args.Add(expression);
                result = new ObjectCreationExpression(varType, args);
                return true;
            }
            
            result = expression;
            return false;
        }
        private string GetVariableName(Variable variable) {
            return VariableHelper.GetVariableName(variable);
        }
        /// <summary>
        /// Works on clones of the initializer and type reference, so CorrectExpression can change
        /// them without touching the parsed tree. If no correction applies, the initializer's exact
        /// source text is used as a snippet.
        /// </summary>
        private Expression GetVariableExpr(TextDocument document, InitializedVariable variable) {
            if (document == null) return null;

            if (!VariableHelper.IsValidVariable(variable)) return null;

            Expression varExp = (Expression)variable.Expression.Clone();
            TypeReferenceExpression varType = (TypeReferenceExpression)variable.MemberTypeReference.Clone();

            Expression result;
            if (!CorrectExpression(varExp, varType, out result)) {
                result = new SnippetExpression(document.GetText(variable.Expression.Range));
            }
            return result;
        }
        /// <summary>
        /// Func&lt;int&gt; f = GetValue, for example, has an element reference as its initializer.
        /// When the declared type's Name is exactly Func, it is wrapped as new
        /// Func&lt;int&gt;(GetValue) so the delegate type can still be inferred.
        /// </summary>
        private bool IsDelegateInstantiation(TypeReferenceExpression varType, Expression varExp) {
            if (varType == null || varExp == null) return false;
            if (!(varExp is ElementReferenceExpression)) return false;
            if (varType.Name == "Func") return true;
            return false;
        }
        private bool IsTypeCastNeeded(TypeReferenceExpression varType, Expression varExp) {
            if (varType == null || varExp == null) return false;
            PrimitiveExpression primitive = varExp as PrimitiveExpression;
            if (primitive == null) return false;

            // A literal of primitive type Void always gets a cast to the declared type.
            if (primitive.PrimitiveType == PrimitiveType.Void)
                return true;

            // e.g. (byte)123 or (Foo)1
            IElement type = ParserServices.SourceTreeResolver.ResolveType(varType);
            // Declared byte with literal 123: the resolved type is System.Byte, not System.Int32,
            // and the literal's own type name differs, so a cast is produced.
            if (primitive.IsNumberLiteral && type != null && type.FullName != "System.Int32")
                return TypesAreEqual(type, primitive);

            // e.g. (Foo)'c'
            if (primitive.IsStringLiteral && type != null && type.FullName != "System.String")
                return TypesAreEqual(type, primitive);

            return false;
        }
        private bool IsValidVariable(InitializedVariable variable) {
            if (variable == null) return false;
            if (variable.Expression == null) return false;
            if (variable.MemberTypeReference == null) return false;
            return true;
        }
        /// <summary>
        /// Despite its name, this returns true when the literal's full type name differs from the
        /// declaration's, which is the case in which IsTypeCastNeeded asks for a cast.
        /// </summary>
        private bool TypesAreEqual(IElement declaration, PrimitiveExpression expression) {
            if (declaration == null || expression == null) return false;

            string fullName = PrimitiveTypeUtils.GetFullTypeName(expression.PrimitiveType);

            return fullName != declaration.FullName; // negative results actually improve usability!
        }

        private string MakeImplicit(TextDocument document, Variable variable) {
            if (document == null || variable == null)
                return string.Empty;

            string name = GetVariableName(variable);
            // For a variable without an initializer, the as-cast passes null and GetVariableExpr
            // returns null, so the new variable gets no expression.
            Expression expression = GetVariableExpr(document, variable as InitializedVariable);

            ImplicitVariable implicitVariable = new ImplicitVariable(name);
            if (variable is InitializedVariable)
                implicitVariable.Expression = expression;

            // In a C# for-loop header the new declaration keeps its default detail-node flag
            // rather than copying the original one.
            bool isSpecialCaseForLoop = variable.Parent is For && SolriNex.Language.IsCSharp;
            if (!isSpecialCaseForLoop)
                implicitVariable.IsDetailNode = variable.IsDetailNode;

            return VariableHelper.GetVariableCode(implicitVariable);
        }

        private void ApplyRefactoring(TextDocument document, Variable variable) {
            if (document == null) {
                Log.SendErrorWithStackTrace("Active TextDocument is null.");
                return;
            }

            if (variable == null) {
                Log.SendErrorWithStackTrace("Active Variable is null.");
                return;
            }

            string varNew = MakeImplicit(document, variable);
            // Variables without an initializer, such as foreach iterators, may still be emitted
            // with a trailing " = ". For example, "var x = " is cut by three characters to "var
            // x".
            if (variable != null && !(variable is InitializedVariable) && varNew.EndsWith(" = "))
                varNew = varNew.Substring(0, varNew.Length - 3);

            VariableHelper.ReplaceDeclaration(document, variable, varNew);
        }
        #endregion

        private void rpMakeImplicit_LanguageSupported(LanguageSupportedEventArgs ea) {
            // Only the language IDs CSharp and Basic are marked handled.
            ea.Handled = ea.LanguageID == "CSharp" || ea.LanguageID == "Basic";
        }
        private void rpMakeImplicit_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
            ea.Availability = GetAvailability(ea);
        }
        private void rpMakeImplicit_Apply(object sender, ApplyRefactoringEventArgs ea) {
            Variable variable = VariableHelper.GetActiveVariable(ea.Element);
            ApplyRefactoring(ea.TextDocument, variable);
        }

        private void CreatePreviewWindow(PrepareRefactoringPreviewEventArgs ea, Variable variable) {
            if (ea == null || variable == null) return;
            // Basic gets no preview window, only the strike-through over the type.
            if (SolriNex.Language.IsBasic) {
                return;
            }

            string varCode = "var";

            // Positioned at the top of _PreviewRange, so that range must already be set, as
            // rpMakeImplicit_PreparePreview does before calling this.
            _PreviewWindow = new CodePreviewWindow(ea.TextView, _PreviewRange.Top);
            _PreviewWindow.AddCode(varCode);

            _PreviewWindow.ShowPreview();
        }

        #region rpMakeImplicit_PreparePreview
        private void rpMakeImplicit_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea) {
            Variable variable = VariableHelper.GetActiveVariable(ea.Element);
            if (variable == null) return;

            SourceRange typeRange = variable.TypeRange;
            if (SolriNex.Language.IsBasic) {
                // In Basic the range runs from the end of the name to the end of the type, which
                // covers the As clause rather than only the type name.
                typeRange = new SourceRange(variable.NameRange.End, typeRange.End);
            }

            // If there is no type span, the first word of the variable is struck through instead.
            if (typeRange.IsEmpty)
                typeRange = SolriNex.Source.GetStartWordRange(variable);

            _PreviewRange = typeRange.Clone();

            if (!_HandlingEditorForegroundPaint) {
                _HandlingEditorForegroundPaint = true;
                EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            }

            // Invalidation comes after _PreviewRange is set, so the newly struck area is
            // repainted.
            InvalidatePreviews(ea);

            CreatePreviewWindow(ea, variable);
        }
        #endregion

        #region rpMakeImplicit_HidePreview
        private void rpMakeImplicit_HidePreview(object sender, HideRefactoringPreviewEventArgs ea) {
            if (_PreviewWindow != null) {
                _PreviewWindow.HidePreview();
                _PreviewWindow = null;
            }

            if (_HandlingEditorForegroundPaint) {
                _HandlingEditorForegroundPaint = false;
                EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            }

            // Invalidation must precede clearing the range: InvalidatePreviews returns early on an
            // empty range, and the strike-through would stay on screen.
            InvalidatePreviews(ea);
            _PreviewRange = SourceRange.Empty;
        }
        private void InvalidatePreviews(RefactoringPreviewEventArgs ea) {
            if (_PreviewRange.IsEmpty) return;

            // The repaint rectangle is widened by two space widths on each side and one line
            // height above and below, so the whole strike-through mark is redrawn.
            int fudgeX = ea.TextView.SpaceWidth * 2;
            int fudgeY = ea.TextView.LineHeight;
            Rectangle r = ea.TextView.GetRectangleFromRange(_PreviewRange);
            r.Inflate(fudgeX, fudgeY);
            ea.TextView.Invalidate(r);
        }
        /// <summary>
        /// Called on every foreground paint while subscribed; it draws the strike-through over
        /// _PreviewRange in the refactoring colour and disposes the painter afterwards.
        /// </summary>
        private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea) {
            if (_PreviewRange.IsEmpty) return;
            using (StrikeThrough st = new StrikeThrough()) {
                st.TextView = ea.TextView;
                st.FillColor = RefactorColors.StrikeThrough;
                st.Range = _PreviewRange;
                st.Paint(ea.Graphics);
            }
        }
        #endregion
    }
}
