/*
 * Adds a refactoring that rewrites a lock statement as an explicit Monitor.Enter call followed by
 * a try/finally that calls Monitor.Exit. The provider's CheckAvailability event offers it only
 * when there is no selection and the caret sits in the statement header before the locked
 * expression. Apply first builds the replacement text from the lock's expression and the body text
 * read from the active document. It then deletes the lock, inserts the text at the same start
 * point, formats it and moves the caret there. The text has to be built before the delete, because
 * the body is read from the document.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using SolriNex = DevExpress.SolriNex.Core.SolriNex;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Core.UI;

namespace Refactor_Statements
{
    public class LockToTryFinallyPlugIn : StandardPlugIn
    {
        /// <summary>
        /// Created and wired to both event handlers in InitializeComponent, so every other member
        /// relies on that having run first.
        /// </summary>
        RefactoringProvider rpLockToTryFinally;
        private IContainer components = null;

        public LockToTryFinallyPlugIn()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates the provider; it replaces the
            // "$"-prefixed placeholder texts set there with the UI resource strings.
            LoadUserInterfaceText();
        }

        private void LoadUserInterfaceText()
        {
            rpLockToTryFinally.Description = DevExpress.Refactor.Core.UI.LockToTryFinally.Description;
            rpLockToTryFinally.DisplayName = DevExpress.Refactor.Core.UI.LockToTryFinally.Name;
            rpLockToTryFinally.ActionHintText = DevExpress.Refactor.Core.UI.LockToTryFinally.Name;
        }

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }
        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }

        /// <summary>
        /// Designer-style setup: the provider is owned by the components container, and its
        /// properties and handlers are set between BeginInit and EndInit.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.rpLockToTryFinally = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpLockToTryFinally)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpLockToTryFinally
            // 
            this.rpLockToTryFinally.ActionHintText = "$Lock to Try/Finally";
            this.rpLockToTryFinally.AutoActivate = true;
            this.rpLockToTryFinally.AutoUndo = true;
            this.rpLockToTryFinally.Description = "$Converts Lock to Try/Finally";
            this.rpLockToTryFinally.ProviderName = "Lock to Try/Finally";
            this.rpLockToTryFinally.Register = true;
            this.rpLockToTryFinally.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpLockToTryFinally_CheckAvailability);
            this.rpLockToTryFinally.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpLockToTryFinally_Apply);
            ((System.ComponentModel.ISupportInitialize)(this.rpLockToTryFinally)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }

        /// <summary>
        /// Only null is rejected, so any lock statement passes.
        /// </summary>
        private bool IsValidLock(Lock activeLock)
        {
            if (activeLock == null)
                return false;
            return true;
        }

        /// <summary>
        /// True only when nothing is selected and the caret lies from the lock keyword up to, but
        /// not on, the first character of the locked expression. For example, with `lock (sync)`
        /// starting at column 1 and `sync` at column 7, columns 1–6 pass and column 7 fails whether
        /// or not Contains includes its end point.
        /// </summary>
        private bool IsValidSelection(TextViewSelection selection, SourcePoint caretPos, Lock activeLock)
        {
            if (selection == null || caretPos == SourcePoint.Empty || activeLock == null || activeLock.Expression == null)
                return false;

            if (selection.Exists)
                return false;

            if (activeLock.Expression == null)
                return false;

            SourceRange expressionCodeRange = new SourceRange(activeLock.Range.Start, activeLock.Expression.Range.Start);
            if (!expressionCodeRange.Contains(caretPos) || (caretPos == activeLock.Expression.Range.Start))
                return false;

            return true;
        }

        /// <summary>
        /// Each guard returns None, so the refactoring is offered only for a Lock element with a
        /// valid caret position.
        /// </summary>
        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea)
        {
            if (ea == null)
                return RefactoringAvailability.None;

            Lock activeLock = ea.Element as Lock;
            if (activeLock == null)
                return RefactoringAvailability.None;

            if (!IsValidLock(activeLock))
                return RefactoringAvailability.None;

            if (!IsValidSelection(ea.TextView.Selection, ea.Caret, activeLock))
                return RefactoringAvailability.None;

            return RefactoringAvailability.Available;
        }

        /// <summary>
        /// Reads from the IDE's active document, not from a passed document, and returns an empty
        /// string when none is open. A CRLF is appended so the body ends on its own line inside the
        /// try block.
        /// </summary>
        private string GetLockCode(Lock activeLock)
        {
            TextDocument document = SolriNex.Documents.ActiveTextDocument;
            if (document == null)
                return string.Empty;

            return document.GetText(activeLock.BlockCodeRange) + "\r\n";
        }

        /// <summary>
        /// Builds `System.Threading.Monitor.Enter(expression)`; with a null builder or expression
        /// it returns a bare, empty MethodCall.
        /// </summary>
        private MethodCall GetEnterCall(ElementBuilder elementBuilder, Expression expression)
        {
            MethodCall methodCall = new MethodCall();

            if (elementBuilder == null || expression == null)
                return methodCall;

            string enterFuncName = "System.Threading.Monitor.Enter";
            methodCall = elementBuilder.BuildMethodCall(enterFuncName);

            methodCall.Arguments.Add(expression);

            return methodCall;
        }

        private void AddTryNodes(Try tryBlock, Lock activeLock)
        {
            if (tryBlock == null || activeLock == null)
                return;

            // Leading whitespace is trimmed because the inserted range is reformatted later in
            // LockToTryFinally.
            string lockCode = GetLockCode(activeLock).TrimStart();

            tryBlock.AddNode(new SnippetCodeElement(lockCode));
        }

        /// <summary>
        /// Monitor.Exit receives the same expression object that was passed to Monitor.Enter, so
        /// both calls name the same lock target.
        /// </summary>
        private void AddFinallyNodes(ElementBuilder elementBuilder, Finally finallyBlock, Lock activeLock, Expression expression)
        {
            if (elementBuilder == null || finallyBlock == null || activeLock == null || expression == null)
                return;

            string exitFuncName = "System.Threading.Monitor.Exit";
            MethodCall methodCall = elementBuilder.AddMethodCall(finallyBlock, exitFuncName);

            methodCall.Arguments.Add(expression);
        }

        /// <summary>
        /// Returns the Enter call text followed directly by the try/finally text. For example,
        /// `lock (sync) { Work(); }` becomes a `System.Threading.Monitor.Enter(sync)` statement,
        /// then try containing the body and finally containing
        /// `System.Threading.Monitor.Exit(sync)`. Returns empty when the document or expression is
        /// missing.
        /// </summary>
        private string GenerateTryFinally(TextDocument document, Lock activeLock)
        {
            if (document == null || activeLock == null)
                return string.Empty;

            Expression expression = activeLock.Expression;
            if (expression == null)
                return string.Empty;

            ElementBuilder elementBuilder = SolriNex.Language.GetActiveElementBuilder();
            MethodCall enter = GetEnterCall(elementBuilder, expression);

            // Try and Finally are added at the builder's top level (null parent) in this order,
            // which is the order GenerateCode emits them.
            Try tryBlock = elementBuilder.AddTry(null);

            AddTryNodes(tryBlock, activeLock);

            Finally finallyBlock = elementBuilder.AddFinally(null);
            AddFinallyNodes(elementBuilder, finallyBlock, activeLock, expression);

            string enterCode = SolriNex.Language.GenerateElement(enter);
            // The final line terminator is stripped so the inserted text ends where the deleted
            // statement ended.
            string tryFinallyCode = SolriNex.StrUtil.RemoveLastLineTerminator(elementBuilder.GenerateCode());
            return enterCode + tryFinallyCode;
        }

        private void LockToTryFinally(TextDocument document, Lock activeLock, string tryFinallyCode)
        {
            if (document == null || activeLock == null || tryFinallyCode == null)
                return;

            // Captured before DeleteText, since the insertion goes at the place where the lock
            // statement began.
            SourcePoint insertAtPoint = activeLock.Range.Start;

            document.DeleteText(activeLock.Range);

            SourceRange insertedCodeRange = document.InsertText(insertAtPoint, tryFinallyCode);

            // Formatting re-indents the trimmed body and the generated blocks; the caret then goes
            // to the start of the formatted range.
            SourceRange formattedCodeRange = document.Format(insertedCodeRange);

            SolriNex.Caret.MoveTo(formattedCodeRange.Start);
        }

        private void rpLockToTryFinally_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            ea.Availability = GetAvailability(ea);
        }

        private void rpLockToTryFinally_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            Lock activeLock = ea.Element as Lock;
            if (activeLock == null)
                return;
            // Generation must come before the deletion inside LockToTryFinally, because the body
            // text is read from the live document.
            string tryFinallyCode = GenerateTryFinally(ea.TextDocument, activeLock);
            LockToTryFinally(ea.TextDocument, activeLock, tryFinallyCode);
        }
    }
}
