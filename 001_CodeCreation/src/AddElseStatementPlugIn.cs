using System;
using System.ComponentModel;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Core.Replacement;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using Constants = DevExpress.ZenmeRix.Constants;
using DevExpress.Refactor.Core;
using DevExpress.ZenmeRix;
using DevExpress.SolriNex.Diagnostics.General;

namespace Code_Creation {
    public class AddElseStatementPlugIn : StandardPlugIn {
        private IContainer components;
        private CodeProvider cpAddElse;

        public override void InitializePlugIn() {
            base.InitializePlugIn();
        }
        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }

        bool IsValidSelection(If activeIf, TextViewSelection selection, SourcePoint caret) {
            if (activeIf == null || activeIf.Expression == null || selection == null) return false;
            if (selection.Exists)
                return selection.LogicalRange == activeIf.Range;

            if (caret == activeIf.Range.End) return true;
            SourcePoint expressionEnd = new SourcePoint(activeIf.Expression.Range.Start);
            SourceRange activeRange = new SourceRange(activeIf.Range.Start, expressionEnd);
            if (activeRange.Contains(caret) && caret != expressionEnd) return true;
            return !activeIf.HasDelimitedBlock && activeIf.NodeCount == 1 && caret == ((LanguageElement)activeIf.Nodes[0]).Range.End;
        }
        string AddElseStatement(If activeIf) {
            if (activeIf == null) return null;
            ElementBuilder eb = SolriNex.Language.GetActiveElementBuilder();
            if (eb == null) return null;

            If newIf = (If)(activeIf.Clone());
            newIf.IsOneLine = false;
            eb.AddNode(null, newIf);

            Else newElse = eb.AddElse(null);
            newElse.AddNode(new SnippetCodeElement(Constants.TextCommands.Caret + "\r\n"));
            return SolriNex.StrUtil.RemoveLastLineTerminator(eb.GenerateCode());
        }
        If GetActiveIfStatement(LanguageElement element) {
            if (element == null) return null;
            If result = element as If;
            if (result == null)
                result = element.Parent as If;
            return result;
        }
        void cpAddElse_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
            If activeIf = GetActiveIfStatement(ea.Element);
            if (activeIf == null) return;
            if (activeIf.HasElseStatement) return;
            if (!IsValidSelection(activeIf, ea.TextView.Selection, ea.Caret)) return;
            ea.Available = true;
        }
        void cpAddElse_Apply(object sender, ApplyContentEventArgs ea) {
            TextDocument textDocument = ea.TextDocument;
            if (textDocument == null) {
                Log.SendErrorWithStackTrace("Active TextDocument is null.");
                return;
            }
            If activeIf = GetActiveIfStatement(ea.Element);
            if (activeIf == null) {
                Log.SendErrorWithStackTrace("Active \"if\" statement is null.");
                return;
            }
            string newText = AddElseStatement(activeIf);
            SourceRange newRange = activeIf.Range;
            textDocument.DeleteText(newRange);
            SolriNex.TextExpansions.Insert(textDocument, newRange.Start, newText, false, true);
        }

        #region IContainer
        public AddElseStatementPlugIn() {
            InitializeComponent();
        }
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }
        #endregion

        #region Auto-generated code: Do not edit!

        void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.cpAddElse = new DevExpress.SolriNex.Core.CodeProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.cpAddElse)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // cpAddElse
            // 
            this.cpAddElse.ActionHintText = "";
            this.cpAddElse.AutoActivate = true;
            this.cpAddElse.AutoUndo = true;
            this.cpAddElse.Description = "Adds an else statement to this conditional statement.";
            this.cpAddElse.ProviderName = "Add Else Statement";
            this.cpAddElse.Register = true;
            this.cpAddElse.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpAddElse_Apply);
            this.cpAddElse.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpAddElse_CheckAvailability);
            ((System.ComponentModel.ISupportInitialize)(this.cpAddElse)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }

        #endregion
    }
}
