/*
 * Adds a refactoring that rewrites a using statement as variable declarations followed by
 * try/finally, where the finally disposes each resource that is not empty. Availability follows
 * the lock refactoring: no selection, and the caret in the header before the first detail. On
 * Apply, GenerateTryFinally builds the declarations text first and fills a shared ElementList with
 * deferred assignments. AddTryNodes then places those assignments ahead of the original body text
 * inside try. AddFinallyNodes adds one guarded Dispose call for each non-null initializer. The
 * result, prefixed with a caret text command, replaces the statement through a text expansion, and
 * a reference to the System namespace is declared.
 */
using System;
using System.ComponentModel;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using SolriNex = DevExpress.SolriNex.Core.SolriNex;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Core.UI;

namespace Refactor_Statements
{
    public class UsingToTryFinallyPlugIn : StandardPlugIn
    {
        /// <summary>
        /// Created and wired to both handlers in InitializeComponent, which must run before
        /// LoadUserInterfaceText.
        /// </summary>
        RefactoringProvider rpUsingToTryFinally;
        private IContainer components = null;

        public UsingToTryFinallyPlugIn()
        {
            InitializeComponent();
            LoadUserInterfaceText();
        }

        private void LoadUserInterfaceText()
        {
            this.rpUsingToTryFinally.Description = DevExpress.Refactor.Core.UI.UsingToTryFinally.Description;
            this.rpUsingToTryFinally.DisplayName = DevExpress.Refactor.Core.UI.UsingToTryFinally.Name;
            this.rpUsingToTryFinally.ActionHintText = DevExpress.Refactor.Core.UI.UsingToTryFinally.Name;
        }

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }
        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.rpUsingToTryFinally = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpUsingToTryFinally)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpUsingToTryFinally
            // 
            this.rpUsingToTryFinally.ActionHintText = "$Using to Try/Finally";
            this.rpUsingToTryFinally.AutoActivate = true;
            this.rpUsingToTryFinally.AutoUndo = true;
            this.rpUsingToTryFinally.Description = "$Converts Using to Try/Finally";
            this.rpUsingToTryFinally.ProviderName = "Using to Try/Finally";
            this.rpUsingToTryFinally.Register = true;
            this.rpUsingToTryFinally.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpUsingToTryFinally_CheckAvailability);
            this.rpUsingToTryFinally.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpUsingToTryFinally_Apply);
            ((System.ComponentModel.ISupportInitialize)(this.rpUsingToTryFinally)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }

        /// <summary>
        /// True only with no selection and the caret from the using keyword up to, but not on, the
        /// start of the first detail. The explicit equality test excludes that start position
        /// regardless of whether Contains includes its end point.
        /// </summary>
        private bool IsValidSelection(TextViewSelection selection, SourcePoint caretPos, UsingStatement activeUsing)
        {
            if (selection == null || caretPos == SourcePoint.Empty || activeUsing == null)
                return false;

            if (selection.Exists)
                return false;

            if (activeUsing.FirstDetail == null)
                return false;

            SourceRange expressionCodeRange = new SourceRange(activeUsing.Range.Start, activeUsing.FirstDetail.Range.Start);
            if (!expressionCodeRange.Contains(caretPos) || (caretPos == activeUsing.FirstDetail.Range.Start))
                return false;

            return true;
        }

        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea)
        {
            if (ea == null)
                return RefactoringAvailability.None;

            UsingStatement activeUsing = ea.Element as UsingStatement;
            if (activeUsing == null)
                return RefactoringAvailability.None;

            // No separate element check is needed here; IsValidSelection already rejects a null
            // statement or missing first detail.
            if (!IsValidSelection(ea.TextView.Selection, ea.Caret, activeUsing))
                return RefactoringAvailability.None;

            return RefactoringAvailability.Available;
        }

        /// <summary>
        /// Reads the active IDE document, not a passed one, returning empty when none is open; the
        /// appended CRLF puts the body on its own line.
        /// </summary>
        private string GetUsingCode(UsingStatement activeUsing)
        {
            TextDocument document = SolriNex.Documents.ActiveTextDocument;
            if (document == null)
                return string.Empty;

            return document.GetText(activeUsing.BlockCodeRange) + "\r\n";
        }

        /// <summary>
        /// Deferred assignments go first so that resources are created inside try, before the body
        /// text runs.
        /// </summary>
        private void AddTryNodes(Try tryBlock, UsingStatement activeUsing, ElementList initializations)
        {
            if (tryBlock == null || activeUsing == null)
                return;

            if (initializations != null)
            {
                foreach (LanguageElement node in initializations.Nodes)
                    tryBlock.AddNode(node);
            }

            string usingCode = GetUsingCode(activeUsing).TrimStart();
            tryBlock.AddNode(new SnippetCodeElement(usingCode));
        }

        /// <summary>
        /// Adds `if (&lt;not empty&gt;) name.Dispose()` to the finally block. The empty check from
        /// GetEmptyCheck is wrapped in a LogicalInversion and simplified to give the "not empty"
        /// condition. For an assignment initializer the disposed name is its left side; otherwise
        /// it is the element's own name.
        /// </summary>
        private void AddSingleDisposeCall(ElementBuilder elementBuilder, Finally finallyBlock, Expression nullExpression, LanguageElement initializer)
        {
            if (elementBuilder == null || finallyBlock == null || nullExpression == null || initializer == null)
                return;

            Expression notEqualsExpression = GetEmptyCheck(initializer);
            LogicalInversion logicalInversion = new LogicalInversion(notEqualsExpression);
            notEqualsExpression = logicalInversion.Simplify();
            If ifElement = elementBuilder.AddIf(finallyBlock, notEqualsExpression);

            string initializerName = string.Empty;
            if (initializer is AssignmentExpression)
            {
                AssignmentExpression initializerAssignment = (AssignmentExpression)initializer;
                initializerName = initializerAssignment.LeftSide.Name;
            }
            else
            {
                initializerName = initializer.Name;
            }
            // Joins the name and Dispose with the active language's member access operator, so the
            // call is generated for whichever language is active.
            string functionName = initializerName + SolriNex.Language.TypeAccessOperator + "Dispose";
            elementBuilder.AddMethodCall(ifElement, functionName);
        }

        /// <summary>
        /// Adds one guarded Dispose per non-null initializer, in declaration order; null entries
        /// are skipped.
        /// </summary>
        private void AddFinallyNodes(ElementBuilder elementBuilder, UsingStatement activeUsing, Finally finallyBlock)
        {
            if (elementBuilder == null || activeUsing == null || finallyBlock == null)
                return;

            Expression nullExpression = SolriNex.Language.GetNullReferenceExpression();

            for (int index = 0; index < activeUsing.Initializers.Count; index++)
            {
                LanguageElement initializer = activeUsing.Initializers[index];
                if (initializer == null)
                    continue;

                AddSingleDisposeCall(elementBuilder, finallyBlock, nullExpression, initializer);
            }
        }

        /// <summary>
        /// Takes the type from a Variable's declared type, or from the inferred type of an
        /// assignment's right side, and in that case also takes the name from the left side. Other
        /// element kinds pass a null type reference with the element's own name.
        /// </summary>
        private Expression GetEmptyCheck(LanguageElement initializer)
        {
            string initializerName = initializer.Name;
            TypeReferenceExpression typeReference = null;
            if (initializer is Variable)
            {
                typeReference = ((Variable)initializer).MemberTypeReference;
            }
            else if (initializer is AssignmentExpression)
            {
                IElement initializerType = SolriNex.Refactoring.GetExpressionType(((AssignmentExpression)initializer).RightSide);
                typeReference = SourceModelUtils.CreateTypeReferenceExpression(initializerType);
                initializerName = ((AssignmentExpression)initializer).LeftSide.Name;
            }

            return DevExpress.SolriNex.StructuralParser.CodeAnalysis.DefaultValueGenerator.GetEmptyExpressionCheck(initializerName, typeReference);

        }

        /// <summary>
        /// With one initializer, the declaration keeps its original value and is emitted before
        /// try. With several, each declaration is initialized to null and the real assignment is
        /// added to initializations, which AddTryNodes places inside try. For example, `using (A a
        /// = new A(), b = new A())` declares a and b as null, then assigns both inside try. If
        /// creating b throws, a is already set and disposed, while b stays null and fails its empty
        /// check.
        /// </summary>
        private string GetInitializerCode(ElementBuilder elementBuilder, LanguageElement initializer, ElementList initializations, bool multiInitializer)
        {
            if (elementBuilder == null || initializer == null)
                return string.Empty;

            if (initializer is ImplicitVariable)
            {
                ImplicitVariable implicitVar = (ImplicitVariable)initializer;
                ImplicitVariable newInitializer = null;
                if (multiInitializer)
                {
                    newInitializer = new ImplicitVariable(implicitVar.Name, SolriNex.Language.GetNullReferenceExpression());
                    initializations.AddNode(elementBuilder.BuildAssignment(implicitVar.Name, implicitVar.Expression));
                }
                else
                {
                    newInitializer = new ImplicitVariable(implicitVar.Name, implicitVar.Expression);
                }

                return SolriNex.Language.GenerateElement(newInitializer);
            }
            else if (initializer is InitializedVariable)
            {
                InitializedVariable withInitializedValue = (InitializedVariable)initializer;
                InitializedVariable newInitializer = elementBuilder.BuildInitializedVariable(withInitializedValue.MemberType, withInitializedValue.Name, withInitializedValue.Expression);
                if (multiInitializer)
                {
                    newInitializer = elementBuilder.BuildInitializedVariable(withInitializedValue.MemberType, withInitializedValue.Name, SolriNex.Language.GetNullReferenceExpression());
                    initializations.AddNode(elementBuilder.BuildAssignment(withInitializedValue.Name, withInitializedValue.Expression));
                }
                else
                {
                    newInitializer = elementBuilder.BuildInitializedVariable(withInitializedValue.MemberType, withInitializedValue.Name, withInitializedValue.Expression);
                }

                return SolriNex.Language.GenerateElement(newInitializer);
            }
            else if (initializer is AssignmentExpression)
            {
                AssignmentExpression variableAssignment = (AssignmentExpression)initializer;
                Assignment assignment = elementBuilder.BuildAssignment(variableAssignment.LeftSide, variableAssignment.RightSide);
                return SolriNex.Language.GenerateElement(assignment);
            }

            // Any other initializer kind contributes no declaration text.
            return string.Empty;
        }

        /// <summary>
        /// Concatenates the declaration text of every non-null initializer. The multi flag counts
        /// null entries too, so two entries with one null still select the deferred-assignment
        /// form.
        /// </summary>
        private string GetDeclarationsCode(ElementBuilder elementBuilder, UsingStatement activeUsing, ElementList initializations)
        {
            string declarationsCode = string.Empty;

            if (elementBuilder == null || activeUsing == null)
                return declarationsCode;

            bool multiInitializers = (activeUsing.Initializers.Count > 1);

            for (int index = 0; index < activeUsing.Initializers.Count; index++)
            {
                LanguageElement initializer = activeUsing.Initializers[index];
                if (initializer == null)
                    continue;

                // An initializer that is a bare reference to an existing element makes the whole
                // declarations text empty, discarding any text gathered before it.
                if (initializer is ElementReferenceExpression)
                    return string.Empty;

                declarationsCode += GetInitializerCode(elementBuilder, initializer, initializations, multiInitializers);
            }

            return declarationsCode;
        }

        private string GenerateTryFinally(TextDocument document, UsingStatement activeUsing)
        {
            if (document == null || activeUsing == null)
                return string.Empty;

            ElementList initializations = new ElementList();
            ElementBuilder elementBuilder = SolriNex.Language.GetActiveElementBuilder();

            // Must run before AddTryNodes, because it fills the initializations list that
            // AddTryNodes consumes.
            string declarations = GetDeclarationsCode(elementBuilder, activeUsing, initializations);

            Try tryBlock = elementBuilder.AddTry(null);

            AddTryNodes(tryBlock, activeUsing, initializations);

            Finally finallyBlock = elementBuilder.AddFinally(null);

            AddFinallyNodes(elementBuilder, activeUsing, finallyBlock);

            // The last line terminator is removed so the text ends where the using statement
            // ended.
            return declarations + SolriNex.StrUtil.RemoveLastLineTerminator(elementBuilder.GenerateCode());
        }

        private void UsingToTryFinally(TextDocument document, UsingStatement activeUsing, string tryFinallyCode)
        {
            if (document == null || activeUsing == null || tryFinallyCode == null)
                return;

            // Captured before the delete, because the replacement goes where the using statement
            // began.
            SourcePoint insertAtPoint = activeUsing.Range.Start;

            document.DeleteText(activeUsing.Range);

            // Inserted as a text expansion rather than plain text, so the caret command at the
            // front of the string is processed and not inserted literally.
            SolriNex.TextExpansions.Insert(document, insertAtPoint, tryFinallyCode, false, true);

            SolriNex.Source.DeclareNamespaceReference("System");
        }

        private void rpUsingToTryFinally_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            ea.Availability = GetAvailability(ea);
        }

        private void rpUsingToTryFinally_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            UsingStatement activeUsing = ea.Element as UsingStatement;
            if (activeUsing == null)
            {
                // A non-using element only logs an error with a stack trace; the document is left
                // unchanged.
                DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("Active using statement is null.");
                return;
            }
            string tryFinallyCode = GenerateTryFinally(ea.TextDocument, activeUsing);
            // Putting the caret command first places the caret at the start of the generated code
            // once the expansion is inserted.
            string caretTextCommand = DevExpress.ZenmeRix.Constants.TextCommands.Caret + tryFinallyCode;
            UsingToTryFinally(ea.TextDocument, activeUsing, caretTextCommand);
        }
    }
}
