/*
 * Adds camel-case caret navigation, selection and deletion to the editor as six plug-in actions,
 * each wired in InitializeComponent to an Execute handler and, for all but the two Extend actions,
 * to a shared availability check. Each handler calls CamelCaseLeftExecute or
 * CamelCaseRightExecute, which scan the caret's line text for a hump boundary and shift the caret
 * by the counted characters. When the caret is not next to an identifier character, the scan falls
 * back to an ordinary word move and sets shouldReturn, so the handler skips its follow-up step.
 * That follow-up is either reporting the feature use or deleting the selection the move created.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Menus;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.ZenmeRix.Localization;

namespace CR_CamelCaseNav
{

	public class CamelCaseNavPlugIn : StandardPlugIn
	{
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

        /// <summary>
        /// The six actions are created inside the components container, so disposing that container
        /// in Dispose also disposes them.
        /// </summary>
        DevExpress.SolriNex.Core.Action actCamelCaseLeft;
        DevExpress.SolriNex.Core.Action actCamelCaseRight;
        DevExpress.SolriNex.Core.Action actCamelCaseDeleteLeft;
        DevExpress.SolriNex.Core.Action actCamelCaseDeleteRight;
        DevExpress.SolriNex.Core.Action actCamelCaseLeftExtend;
        DevExpress.SolriNex.Core.Action actCamelCaseRightExtend;
        private System.ComponentModel.IContainer components;

        #region Constructor, Dispose
        public CamelCaseNavPlugIn()
		{
			// This call is required by the Designer.
            InitializeComponent();
            // Must run after InitializeComponent, because the actions do not exist until then and
            // setting Description earlier would dereference null.
            LoadUserInterfaceText();
        }
        private void LoadUserInterfaceText() {
            // The designer text becomes the fallback string if the localization lookup for this id
            // has no entry.
            actCamelCaseLeft.Description = Loc.GetString(429, "Moves the caret to the next lower case to upper case transition, to the left of the caret.");
            actCamelCaseRight.Description = Loc.GetString(430, "Moves the caret to the next lower case to upper case transition, to the right of the caret.");
        }


        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() { 
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager __resources = new System.ComponentModel.ComponentResourceManager(typeof(CamelCaseNavPlugIn));
            this.actCamelCaseLeft = new DevExpress.SolriNex.Core.Action(this.components);
            this.actCamelCaseRight = new DevExpress.SolriNex.Core.Action(this.components);
            this.actCamelCaseDeleteLeft = new DevExpress.SolriNex.Core.Action(this.components);
            this.actCamelCaseDeleteRight = new DevExpress.SolriNex.Core.Action(this.components);
            this.actCamelCaseLeftExtend = new DevExpress.SolriNex.Core.Action(this.components);
            this.actCamelCaseRightExtend = new DevExpress.SolriNex.Core.Action(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.actCamelCaseLeft)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actCamelCaseRight)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actCamelCaseDeleteLeft)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actCamelCaseDeleteRight)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actCamelCaseLeftExtend)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actCamelCaseRightExtend)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // actCamelCaseLeft
            // 
            this.actCamelCaseLeft.ActionName = "CamelCaseLeft";
            this.actCamelCaseLeft.ButtonText = "CamelCaseLeft";
            this.actCamelCaseLeft.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
            this.actCamelCaseLeft.Description = "Moves the caret to the next lower case to upper case transition, to the left of " +
                "the caret.";
            this.actCamelCaseLeft.Image = ((System.Drawing.Bitmap)(__resources.GetObject("actCamelCaseLeft.Image")));
            this.actCamelCaseLeft.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.actCamelCaseLeft.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actCamelCaseLeft_Execute);
            this.actCamelCaseLeft.CheckAvailability += new DevExpress.SolriNex.Core.CheckActionAvailabilityEventHandler(this.actCamelCase_CheckAvailability);
            // 
            // actCamelCaseRight
            // 
            this.actCamelCaseRight.ActionName = "CamelCaseRight";
            this.actCamelCaseRight.ButtonText = "CamelCaseRight";
            this.actCamelCaseRight.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
            this.actCamelCaseRight.Description = "Moves the caret to the next lower case to upper case transition, to the right of" +
                " the caret.";
            this.actCamelCaseRight.Image = ((System.Drawing.Bitmap)(__resources.GetObject("actCamelCaseRight.Image")));
            this.actCamelCaseRight.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.actCamelCaseRight.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actCamelCaseRight_Execute);
            this.actCamelCaseRight.CheckAvailability += new DevExpress.SolriNex.Core.CheckActionAvailabilityEventHandler(this.actCamelCase_CheckAvailability);
            // 
            // actCamelCaseDeleteLeft
            // 
            this.actCamelCaseDeleteLeft.ActionName = "CamelCaseDeleteLeft";
            this.actCamelCaseDeleteLeft.ButtonText = "CamelCaseDeleteLeft";
            this.actCamelCaseDeleteLeft.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
            this.actCamelCaseDeleteLeft.Description = "Deletes the camel-case word to the left of the caret.";
            this.actCamelCaseDeleteLeft.Image = ((System.Drawing.Bitmap)(__resources.GetObject("actCamelCaseDeleteLeft.Image")));
            this.actCamelCaseDeleteLeft.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.actCamelCaseDeleteLeft.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actCamelCaseDeleteLeft_Execute);
            this.actCamelCaseDeleteLeft.CheckAvailability += new DevExpress.SolriNex.Core.CheckActionAvailabilityEventHandler(this.actCamelCase_CheckAvailability);
            // 
            // actCamelCaseDeleteRight
            // 
            this.actCamelCaseDeleteRight.ActionName = "CamelCaseDeleteRight";
            this.actCamelCaseDeleteRight.ButtonText = "CamelCaseDeleteRight";
            this.actCamelCaseDeleteRight.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
            this.actCamelCaseDeleteRight.Description = "Deletes the camel-case word to the right of the caret.";
            this.actCamelCaseDeleteRight.Image = ((System.Drawing.Bitmap)(__resources.GetObject("actCamelCaseDeleteRight.Image")));
            this.actCamelCaseDeleteRight.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.actCamelCaseDeleteRight.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actCamelCaseDeleteRight_Execute);
            this.actCamelCaseDeleteRight.CheckAvailability += new DevExpress.SolriNex.Core.CheckActionAvailabilityEventHandler(this.actCamelCase_CheckAvailability);
            // 
            // actCamelCaseLeftExtend
            // 
            this.actCamelCaseLeftExtend.ActionName = "CamelCaseLeftExtend";
            this.actCamelCaseLeftExtend.ButtonText = "CamelCaseLeftExtend";
            this.actCamelCaseLeftExtend.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
            this.actCamelCaseLeftExtend.Description = "Extends to the selection to the next lower case to upper case transition, to the" +
                " left of the caret.";
            this.actCamelCaseLeftExtend.Image = ((System.Drawing.Bitmap)(__resources.GetObject("actCamelCaseLeftExtend.Image")));
            this.actCamelCaseLeftExtend.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.actCamelCaseLeftExtend.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actCamelCaseLeftExtend_Execute);
            // 
            // actCamelCaseRightExtend
            // 
            this.actCamelCaseRightExtend.ActionName = "CamelCaseRightExtend";
            this.actCamelCaseRightExtend.ButtonText = "CamelCaseRightExtend";
            this.actCamelCaseRightExtend.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
            this.actCamelCaseRightExtend.Description = "Extends to the selection to the next lower case to upper case transition, to the" +
                " right of the caret.";
            this.actCamelCaseRightExtend.Image = ((System.Drawing.Bitmap)(__resources.GetObject("actCamelCaseRightExtend.Image")));
            this.actCamelCaseRightExtend.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.actCamelCaseRightExtend.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actCamelCaseRightExtend_Execute);
            ((System.ComponentModel.ISupportInitialize)(this.actCamelCaseLeft)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actCamelCaseRight)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actCamelCaseDeleteLeft)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actCamelCaseDeleteRight)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actCamelCaseLeftExtend)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actCamelCaseRightExtend)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion

        protected override void Dispose(bool aDisposing)
        {
            // The container owns every action created in InitializeComponent.
            if (aDisposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(aDisposing);
        }
        #endregion        
        #region Routines

        private bool ShiftKeyDown {
            get { 
                // Reads the live keyboard state at call time, so holding Shift during a plain Left
                // or Right action turns it into an extending move.
                return (System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Shift) == System.Windows.Forms.Keys.Shift;
            }
        }

        /// <summary>
        /// Moves only along the current line, by delta columns, extending the selection when Shift
        /// is held or forceSelect is true.
        /// </summary>
        private void MoveCaret(int delta, bool forceSelect)
        {
            if (delta == 0)
                return;
            bool select = ShiftKeyDown ? true : forceSelect;
            if (select)
            {
                TextViewSelection selection = SolriNex.TextViews.Active.Selection;
                // A stream selection that already spans lines stays Stream; any other selection,
                // including a new one, is set to Box mode before the caret moves.
                if (selection.Exists && selection.Mode == TextSelectionMode.Stream && selection.StartLine != selection.EndLine)
                    selection.Mode = TextSelectionMode.Stream;
                else
                    selection.Mode = TextSelectionMode.Box;
            }
            SolriNex.Caret.MoveTo(SolriNex.Caret.Line, SolriNex.Caret.Offset + delta, select);
            return;
        }

        private void SetSelectionMode(bool changedActiveLine)
        {
            // If we just changed lines with a standard SolriNex.Selection.Active.WordLeft() or SolriNex.Selection.Active.WordRight, we must 
            // set the mode to Stream mode if the selection spans lines
            TextViewSelection selection = SolriNex.TextViews.Active.Selection;
            // Changes the mode only when the word move crossed to another line: Box for a
            // single-line selection, Stream when it spans lines.
            if (changedActiveLine)
                selection.Mode = selection.StartLine == selection.EndLine ? TextSelectionMode.Box : TextSelectionMode.Stream;
        }

        private void WordLeft()
        {
            bool select = ShiftKeyDown;
            TextSelection selection = SolriNex.Selection.Active;
            // The line is captured before the move so SetSelectionMode can tell whether the caret
            // changed lines.
            int startLine = SolriNex.Caret.Line;
            if (selection != null)
                selection.WordLeft(select);
            SetSelectionMode(startLine != SolriNex.Caret.Line);
        }

        private void WordRight()
        {
            bool select = ShiftKeyDown;
            TextSelection selection = SolriNex.Selection.Active;
            int startLine = SolriNex.Caret.Line;
            if (selection != null)
                selection.WordRight(select);
            SetSelectionMode(startLine != SolriNex.Caret.Line);
        }

        /// <summary>
        /// Counts leftward over identifier characters until a lower, digit or underscore character
        /// sits just before an upper one. For "fooBar" the scan stops with xDelta -3, leaving the
        /// caret before 'B'.
        /// </summary>
        private void CamelCaseLeftExecute(bool forceSelect, out bool shouldReturn)
        {
            shouldReturn = false;
            string leftText = SolriNex.Caret.LeftText;
            int xDelta = 0;
            int i = leftText.Length - 1;
            // A left text of zero or one character, or one ending in a non-identifier character,
            // falls back to a normal word move.
            if (i <= 0 || !SolriNex.Language.IsTrailingIdentifierChar(leftText[i]))
            {
                WordLeft();
                shouldReturn = true;
                return;
            }
            while (i > 0)
            {
                --xDelta;
                if (IsDigitUnderscoreOrLower(leftText[i - 1]))
                {
                    if (char.IsUpper(leftText[i]))
                        break;
                }
                else if (!SolriNex.Language.IsTrailingIdentifierChar(leftText[i - 1]))
                    break;
                --i;
            }
            // The loop never counts index 0, so reaching it adds one step. For "ab" the loop gives
            // -1 and this makes -2, reaching the line start.
            if (i == 0)
                --xDelta;
            MoveCaret(xDelta, forceSelect);
        }

        /// <summary>
        /// Counts rightward over identifier characters, stopping at the end of the text, before a
        /// non-identifier character, or before an upper character that follows a lower, digit or
        /// underscore. For "fooBar" xDelta ends at 3, before 'B'; an all-capital run such as "ABC"
        /// is crossed whole.
        /// </summary>
        private void CamelCaseRightExecute(bool forceSelect, out bool shouldReturn)
        {
            shouldReturn = false;
            string rightText = SolriNex.Caret.RightText;
            int xDelta = 0;
            int i = 0;
            if (rightText.Length == 0 || !SolriNex.Language.IsTrailingIdentifierChar(rightText[i]))
            {
                WordRight();
                shouldReturn = true;
                return;
            }
            while (i < rightText.Length)
            {
                ++xDelta;
                int next = i + 1;
                if (next >= rightText.Length || !SolriNex.Language.IsTrailingIdentifierChar(rightText[next]) || IsDigitUnderscoreOrLower(rightText[i]) && char.IsUpper(rightText[next]))
                    break;
                i = next;
            }
            MoveCaret(xDelta, forceSelect);
        }

        private void OnFeatureInvoked(string camelCaseDirection)
        {
            OnFeatureInvoked(camelCaseDirection, ShiftKeyDown);
        }

        /// <summary>
        /// Builds a name such as "Camel Case Nav / Extend Left" when extending, otherwise "Camel
        /// Case Nav / Left", and reports it under the Navigation category.
        /// </summary>
        private void OnFeatureInvoked(string camelCaseDirection, bool forceExtend)
        {
            string featureName;
            if (forceExtend)
                featureName = String.Format( @"Camel Case Nav / Extend {0}", camelCaseDirection );
            else
                featureName = String.Format(@"Camel Case Nav / {0}", camelCaseDirection);
            EventNexus.OnFeatureInvoked("Navigation", featureName);
        }

        private static void DeleteSelection()
        {
            TextView activeView = SolriNex.TextViews.Active;
            if (activeView != null && activeView.Selection.Exists )
                activeView.Selection.Delete();
        }

        /// <summary>
        /// These characters can end a hump; an upper-case letter right after one starts a new hump.
        /// </summary>
        private bool IsDigitUnderscoreOrLower(char aChar)
        {
            return char.IsLower(aChar) || aChar == '_' || char.IsDigit(aChar);
        }
        #endregion        
        #region Event Handlers
        private void actCamelCaseLeft_Execute(ExecuteEventArgs ea)
        {
            bool shouldReturn;
            CamelCaseLeftExecute(false, out shouldReturn);
            if (shouldReturn) return;
            OnFeatureInvoked("Left");
        }
        private void actCamelCaseRight_Execute(ExecuteEventArgs ea)
        {
            bool shouldReturn;
            CamelCaseRightExecute(false, out shouldReturn);
            if (shouldReturn) return;
            OnFeatureInvoked("Right");
        }
        /// <summary>
        /// The move runs with forceSelect true, so the caret selects the hump it passes and
        /// DeleteSelection then removes it; on the word-move fallback nothing is deleted.
        /// </summary>
        private void actCamelCaseDeleteLeft_Execute(ExecuteEventArgs ea)
        {
            bool shouldReturn;
            CamelCaseLeftExecute(true, out shouldReturn);
            if (shouldReturn) return;
            DeleteSelection();
        }
        private void actCamelCaseDeleteRight_Execute(ExecuteEventArgs ea)
        {
            bool shouldReturn;
            CamelCaseRightExecute(true, out shouldReturn);
            if (shouldReturn) return;
            DeleteSelection();
        }

        /// <summary>
        /// Only the move and delete actions use this check, and each is enabled only when the
        /// active language is supported.
        /// </summary>
        private void actCamelCase_CheckAvailability(CheckActionAvailabilityEventArgs ea) {
            ea.Available = DevExpress.SolriNex.Common.ProductManager.SupportsLanguage(SolriNex.Language.Active);
        }

        private void actCamelCaseRightExtend_Execute(ExecuteEventArgs ea)
        {
            bool shouldReturn;
            CamelCaseRightExecute(true, out shouldReturn);
            if (shouldReturn) return;
            OnFeatureInvoked("Right", true);
        }

        /// <summary>
        /// Always selects, whatever the Shift state, and reports the feature under its Extend name.
        /// </summary>
        private void actCamelCaseLeftExtend_Execute(ExecuteEventArgs ea)
        {
            bool shouldReturn;
            CamelCaseLeftExecute(true, out shouldReturn);
            if (shouldReturn) return;
            OnFeatureInvoked("Left", true);
        }
        #endregion
    }

}
