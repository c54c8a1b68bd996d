/*
 * Provides an interactive refactoring for XML-family documents that moves one attribute of a tag
 * left or right among its attributes. The refactoring is offered only when nothing is selected,
 * the caret is on the tag name or an attribute, the tag has at least two attributes, and no
 * attribute spans lines. Apply saves undo and screen state, creates a ReorderWorker and starts a
 * modal selector. Each selector move starts an animation that swaps attributes in the worker, then
 * writes the result under an undo unit. Commit rewinds to the saved undo position, applies the
 * final order once, and offers matching rewrites for sibling tags.
 */
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Core.Replacement;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Core.UI;
using DevExpress.SolriNex.Interop.OLE.Helpers;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.StructuralParser;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace Refactor_ReorderAttributes
{
    public class ReorderAttributesPlugIn : StandardPlugIn
    {
        #region Members
        /// <summary>
        /// Holds the state of the current session; it is replaced on every Apply and read by every
        /// selector handler, so those handlers assume Apply ran first.
        /// </summary>
        private ReorderWorker _Worker;
        private AttributeReorderAnimation _ReorderAnimation;
        private CodeReplacer _CodeReplacer;
        /// <summary>
        /// Created in PrepareForStart; StopRefactoring dereferences it, so stopping before any
        /// start would fail.
        /// </summary>
        private Persistence _Persistence;
        #endregion
        #region Properties
        /// <summary>
        /// Created lazily, and its AnimationStarted handler is attached only once, at creation; the
        /// getter never returns null.
        /// </summary>
        public AttributeReorderAnimation ReorderAnimation
        {
            get
            {
                if (_ReorderAnimation == null)
                {
                    _ReorderAnimation = new AttributeReorderAnimation(roSelector);
                    _ReorderAnimation.AnimationStarted += new AnimationEventHandler(ReorderAnimation_AnimationStarted);
                }
                return _ReorderAnimation;
            }
        }
        public ReorderWorker Worker
        {
            get { return _Worker; }
            set { _Worker = value; }
        }
        /// <summary>
        /// Collects the sibling-tag edits built on commit and hands them to the change representor.
        /// </summary>
        public CodeReplacer CodeReplacer
        {
            get
            {
                if (_CodeReplacer == null)
                    _CodeReplacer = new CodeReplacer();
                return _CodeReplacer;
            }
        }
        #endregion

        #region Component Designer generated code
        private IContainer components;
        private RefactoringProvider rpReorderAttributes;
        private ReorderSelector roSelector;
        private ShortcutsHint keyHntReordering;
        private InteractiveChangeRepresentor chrReplaceAttributes;

        public ReorderAttributesPlugIn()
        {
            InitializeComponent();
            LoadUserInterfaceText();
        }
        public void LoadUserInterfaceText()
        {
            rpReorderAttributes.Description = DevExpress.Refactor.Core.UI.ReorderAttributes.Description;
            rpReorderAttributes.DisplayName = DevExpress.Refactor.Core.UI.ReorderAttributes.Name;
            rpReorderAttributes.ActionHintText = DevExpress.Refactor.Core.UI.ReorderAttributes.ActionHintText;
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ReorderAttributesPlugIn));
            ShortcutsHintRow shortcutsHintRow1 = new ShortcutsHintRow();
            ShortcutsHintRow shortcutsHintRow2 = new ShortcutsHintRow();
            ShortcutsHintRow shortcutsHintRow3 = new ShortcutsHintRow();
            ShortcutsHintRow shortcutsHintRow4 = new ShortcutsHintRow();
            ShortcutsHintRow shortcutsHintRow5 = new ShortcutsHintRow();
            ShortcutsHintRow shortcutsHintRow6 = new ShortcutsHintRow();
            this.rpReorderAttributes = new RefactoringProvider(this.components);
            this.roSelector = new ReorderSelector(this.components);
            this.keyHntReordering = new ShortcutsHint(this.components);
            this.chrReplaceAttributes = new InteractiveChangeRepresentor();
            ((ISupportInitialize)(this.rpReorderAttributes)).BeginInit();
            ((ISupportInitialize)(this.roSelector)).BeginInit();
            ((ISupportInitialize)(this.chrReplaceAttributes)).BeginInit();
            ((ISupportInitialize)(this)).BeginInit();
            // 
            // rpReorderAttributes
            // 
            this.rpReorderAttributes.ActionHintText = "$ReorderAttributes";
            this.rpReorderAttributes.AutoActivate = true;
            this.rpReorderAttributes.AutoUndo = false;
            this.rpReorderAttributes.Description = "$Rearranges the order of attributes for the active tag.";
            this.rpReorderAttributes.Image = ((Bitmap)(resources.GetObject("rpReorderAttributes.Image")));
            this.rpReorderAttributes.NeedsSelection = false;
            this.rpReorderAttributes.ProviderName = "Reorder Attributes";
            this.rpReorderAttributes.Register = true;
            this.rpReorderAttributes.SupportsAsyncMode = false;
            this.rpReorderAttributes.LanguageSupported += new LanguageSupportedEventHandler(this.rpReorderAttributes_LanguageSupported);
            this.rpReorderAttributes.Apply += new ApplyRefactoringEventHandler(this.rpReorderAttributes_Apply);
            this.rpReorderAttributes.Cancelled += new RefactoringCancelledEventHandler(this.rpReorderAttributes_Cancelled);
            this.rpReorderAttributes.CheckAvailability += new CheckAvailabilityEventHandler(this.rpReorderAttributes_CheckAvailability);
            // 
            // roSelector
            // 
            this.roSelector.IsModalMode = false;
            this.roSelector.SelectedRange = ((SourceRange)(resources.GetObject("roSelector.SelectedRange")));
            this.roSelector.SelectorArrowType = SelectorArrowType.LeftRight;
            this.roSelector.SelectorPosition = SelectorPosition.Left;
            this.roSelector.ShowArrows = true;
            this.roSelector.BeforeMove += new SelectorMovedEventHandler(this.roSelector_BeforeMove);
            this.roSelector.SelectorChanged += new SelectorMovedEventHandler(this.roSelector_SelectorChanged);
            this.roSelector.SelectorMoved += new SelectorMovedEventHandler(this.roSelector_SelectorMoved);
            this.roSelector.Canceled += new EventHandler(this.roSelector_Canceled);
            this.roSelector.Commited += new EventHandler(this.roSelector_Commited);
            this.roSelector.AfterMove += new EventHandler(this.roSelector_AfterMove);
            // 
            // keyHntReordering
            // 
            this.keyHntReordering.AnimationSpeed = AnimationSpeed.Normal;
            this.keyHntReordering.Behavior = "Behavior";
            this.keyHntReordering.FeatureDetail = null;
            this.keyHntReordering.Key = "Key";
            shortcutsHintRow1.ActionName = "Refactor Target Move Left";
            shortcutsHintRow1.Behavior = "Move the attribute <b>left</b>.";
            shortcutsHintRow1.Icon = BehaviorIcon.Info;
            shortcutsHintRow1.RowName = "";
            shortcutsHintRow1.RowStyle = RowStyle.Normal;
            shortcutsHintRow2.ActionName = "Refactor Target Move Right";
            shortcutsHintRow2.Behavior = "Move the attribute <b>right</b>.";
            shortcutsHintRow2.Icon = BehaviorIcon.Info;
            shortcutsHintRow2.RowName = "";
            shortcutsHintRow2.RowStyle = RowStyle.EndOfSection;
            shortcutsHintRow3.ActionName = "Refactor Focus Next";
            shortcutsHintRow3.Behavior = "Select the <b>next</b> attribute.";
            shortcutsHintRow3.Icon = BehaviorIcon.Info;
            shortcutsHintRow3.RowName = "";
            shortcutsHintRow3.RowStyle = RowStyle.Normal;
            shortcutsHintRow4.ActionName = "Refactor Focus Previous";
            shortcutsHintRow4.Behavior = "Select the <b>previous</b> attribute.";
            shortcutsHintRow4.Icon = BehaviorIcon.Info;
            shortcutsHintRow4.RowName = "";
            shortcutsHintRow4.RowStyle = RowStyle.EndOfSection;
            shortcutsHintRow5.ActionName = "Refactor Accept";
            shortcutsHintRow5.Behavior = "<b>Commit</b> changes.";
            shortcutsHintRow5.Icon = BehaviorIcon.Ok;
            shortcutsHintRow5.RowName = "";
            shortcutsHintRow5.RowStyle = RowStyle.Normal;
            shortcutsHintRow6.ActionName = "Refactor Cancel";
            shortcutsHintRow6.Behavior = "<b>Cancel</b> changes.";
            shortcutsHintRow6.Icon = BehaviorIcon.Cancel;
            shortcutsHintRow6.RowName = "";
            shortcutsHintRow6.RowStyle = RowStyle.LastRow;
            this.keyHntReordering.Shortcuts.Add(shortcutsHintRow1);
            this.keyHntReordering.Shortcuts.Add(shortcutsHintRow2);
            this.keyHntReordering.Shortcuts.Add(shortcutsHintRow3);
            this.keyHntReordering.Shortcuts.Add(shortcutsHintRow4);
            this.keyHntReordering.Shortcuts.Add(shortcutsHintRow5);
            this.keyHntReordering.Shortcuts.Add(shortcutsHintRow6);
            this.keyHntReordering.Title = "Reorder Attributes";
            this.keyHntReordering.UserGuidePage = null;
            // 
            // chrReplaceAttributes
            // 
            this.chrReplaceAttributes.IsPaused = false;
            this.chrReplaceAttributes.LeaveMarkers = false;
            this.chrReplaceAttributes.PrepareForStart += new ChangeRepresentorPrepareEventHandler(this.chrReplaceAttributes_PrepareForStart);
            ((ISupportInitialize)(this.rpReorderAttributes)).EndInit();
            ((ISupportInitialize)(this.roSelector)).EndInit();
            ((ISupportInitialize)(this.chrReplaceAttributes)).EndInit();
            ((ISupportInitialize)(this)).EndInit();
        }
        #endregion

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }

        #region Helper methods
        /// <summary>
        /// Walks up from the active language element to the nearest HtmlElement, or returns null
        /// when none exists.
        /// </summary>
        private HtmlElement GetActiveHtmlElement(LanguageElement codeActive)
        {
            return AspHelper.GetHtmlElementOrParent(codeActive, typeof(HtmlElement)) as HtmlElement;
        }

        /// <summary>
        /// When the caret is on the tag name rather than an attribute, the first attribute becomes
        /// the start; this needs at least one attribute, which CheckAvailability guarantees.
        /// </summary>
        private static HtmlAttribute GetStartAttribute(LanguageElement codeActive, HtmlElement activeHtmlElement)
        {
            HtmlAttribute startAttribute = codeActive as HtmlAttribute;
            if (startAttribute == null)
                startAttribute = activeHtmlElement.Attributes[0];

            return startAttribute;
        }

        /// <summary>
        /// Gathers the tag name range and every attribute range, so the caret counts as inside the
        /// tag only on those parts and not on whitespace between them.
        /// </summary>
        private bool CheckCaretPosition(SourcePoint caret, HtmlElement activeElement)
        {
            SourceRangeCollection rangeCollection = new SourceRangeCollection();
            rangeCollection.Add(activeElement.NameRange);

            foreach (HtmlAttribute activeAttribute in activeElement.Attributes)
                rangeCollection.Add(activeAttribute.Range);

            return CheckCaretPosition(caret, rangeCollection);
        }
        private bool CheckCaretPosition(SourcePoint caret, SourceRangeCollection rangeCollection)
        {
            foreach (SourceRange range in rangeCollection)
            {
                if (range.Contains(caret))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Rejects a tag if any attribute starts and ends on different lines, so only single-line
        /// attributes are reordered.
        /// </summary>
        private bool ValidateAttributesRanges(HtmlAttributeCollection attributes)
        {
            foreach (HtmlAttribute attribute in attributes)
            {
                if (attribute.Range.Start.Line != attribute.Range.End.Line)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Scrolls the active view so that the active attribute's current range is visible; it does
        /// nothing if no view or worker exists.
        /// </summary>
        private void EnsureSpanIsVisible()
        {
            TextView tv = SolriNex.TextViews.Active;

            if (tv != null && Worker != null)
                tv.EnsureSpanIsVisible(Worker.ReorderingAttributeInfos[Worker.ActiveIndex].Range);
        }

        /// <summary>
        /// Runs when a move arrives while an animation is still playing: the animation is stopped,
        /// and a move in the other direction is dropped.
        /// </summary>
        private void ForceSelectorMotion(MoveDirection direction)
        {
            this.ReorderAnimation.Stop();
            if (direction != ReorderAnimation.Direction)
                return;
            // For a repeat in the same direction, the selector is moved two steps and the worker
            // reorders at once, so the pending animation is not replayed.
            roSelector.RefactorTargetMove(direction, 2);
            Worker.Reorder(direction);
        }

        /// <summary>
        /// Builds one text replacement per sibling tag whose attributes the worker changed, and
        /// returns true only if at least one valid change was collected.
        /// </summary>
        private bool InitSiblingElementAttributeReplacing()
        {
            // Reparses first, because the committed reorder has just changed the text the sibling
            // ranges come from.
            SolriNex.Source.ParseIfTextChanged(Worker.Document);

            this.CodeReplacer.ClearChangeElements();
            TextDocument document = Worker.Document;

            // Clearing the replacer first keeps edits from an earlier commit from being offered
            // again.
            foreach (KeyValuePair<HtmlElement, ReorderWorker> tagInfo in Worker.SiblingTags)
            {
                bool hasChanges = Worker.ReorderSibling(tagInfo.Key);

                if (hasChanges)
                {
                    DocChangeElement docChangeElement = new DocChangeElement(document);
                    SetTextChange setTextCahnge =
                        new SetTextChange(docChangeElement, tagInfo.Value.AttributesRange, tagInfo.Value.Buffer.Text);

                    docChangeElement.AddChange(setTextCahnge);
                    this.CodeReplacer.AddChangeElement(docChangeElement);
                }
            }
            return this.CodeReplacer.ValidDocChangeElements.Count > 0;
        }

        private void CloseHints()
        {
            SolriNex.Hints.HideShortcutsHint();
        }

        /// <summary>
        /// Saves the undo position and screen state before any edit, so that cancel or commit can
        /// rewind to this point.
        /// </summary>
        private void PrepareForStart()
        {
            CloseHints();
            _Persistence = new Persistence();
            _Persistence.SaveUndoPos();
            _Persistence.SaveScreenState();
            roSelector.IsModalMode = true;
            keyHntReordering.Show();
        }

        private void StopSelector()
        {
            roSelector.IsModalMode = false;
            if (ReorderAnimation != null && ReorderAnimation.IsActive)
                ReorderAnimation.Stop();
            if (roSelector.IsActive)
                roSelector.Stop();
        }

        /// <summary>
        /// Returns to the undo position saved at start and restores the caret, which discards the
        /// intermediate edits made during moves.
        /// </summary>
        private void StopRefactoring()
        {
            StopSelector();
            CloseHints();
            _Persistence.GoToUndoPos();
            _Persistence.RestoreCaretPos();
        }
        #endregion

        #region Event handling
        #region Refactoring provider events
        /// <summary>
        /// Availability starts false, and each early return leaves it false.
        /// </summary>
        private void rpReorderAttributes_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            ea.Available = false;
            if (ea.Selection.Exists)
                return;

            HtmlElement activeHtmlElement = GetActiveHtmlElement(ea.CodeActive);

            if (activeHtmlElement == null)
                return;
            if (activeHtmlElement.Attributes.Count < 2)
                return;

            SolriNex.Language.Parse(ea.TextDocument);
            if (!CheckCaretPosition(ea.Caret, activeHtmlElement))
                return;

            if (!ValidateAttributesRanges(activeHtmlElement.Attributes))
                return;

            ea.Available = true;
        }

        /// <summary>
        /// If setup fails after PrepareForStart, the catch stops the session so that the saved
        /// state is restored and the selector and hint are removed.
        /// </summary>
        private void rpReorderAttributes_Apply(object sender, ApplyContentEventArgs ea)
        {
            HtmlElement activeHtmlElement = GetActiveHtmlElement(ea.CodeActive);

            if (activeHtmlElement == null)
                return;

            PrepareForStart();

            try
            {
                HtmlAttribute startAttribute = GetStartAttribute(ea.CodeActive, activeHtmlElement);

                Worker = new ReorderWorker(ea.TextDocument, activeHtmlElement, startAttribute);
                
                roSelector.Start(ea.TextView,
                    Worker.ReorderingAttributeInfos[Worker.ActiveIndex].Range, Worker.ActivePosition);
            }
            catch
            {
                StopRefactoring();
            }            
        }

        private void rpReorderAttributes_Cancelled(object sender, ContentCancelledEventArgs ea)
        {
            StopRefactoring();
        }

        private void rpReorderAttributes_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            ea.Handled = AspHelper.IsXmlFamilyLanguage(ea.LanguageID);
        }
        #endregion
        #region Reorder selector events
        /// <summary>
        /// The first move plays an animation; a further move while one is active is handled at
        /// once. If either path throws, the selector still moves one step, without animation.
        /// </summary>
        private void roSelector_BeforeMove(object sender, SelectorMovedEventArgs ea)
        {
            try
            {
                if (this.ReorderAnimation.IsActive)
                    ForceSelectorMotion(ea.Direction);
                else
                    this.ReorderAnimation.Animate(ea.Direction);
            }
            catch (Exception)
            {
                roSelector.RefactorTargetMove(ea.Direction, 1);
            }
        }

        /// <summary>
        /// Swaps the active attribute in the worker, then describes each side of the swap for the
        /// animation: old text and range moving to the other attribute's start. If Reorder returns
        /// false, no descriptions are set.
        /// </summary>
        private void ReorderAnimation_AnimationStarted(object sender, AnimationEventArgs ea)
        {
            ReorderingAttributeInfo oldAttributeInfo = _Worker.ActiveAttribute;

            if (!Worker.Reorder(ea.MoveDirection))
                return;

            ReorderingAttributeInfo newAttributeInfo = _Worker.ActiveAttribute;

            ea.SrcDescription = new AnimationDescription(
                oldAttributeInfo.PreviousRange,
                oldAttributeInfo.PreviousText,
                newAttributeInfo.Range.Start);

            ea.DestDescription = new AnimationDescription(
                newAttributeInfo.PreviousRange,
                newAttributeInfo.PreviousText,
                oldAttributeInfo.Range.Start);

            ea.TextView = SolriNex.TextViews.Active;
        }

        /// <summary>
        /// Writes the worker's current order to the document as one undo unit, then points the
        /// selector at the active attribute's new range.
        /// </summary>
        private void roSelector_SelectorMoved(object sender, SelectorMovedEventArgs ea)
        {
            ParentUndoUnit undoUnit = SolriNex.UndoStack.OpenParentUnit("Attribute Reordering");
            try
            {
                Worker.SetReordering();
            }
            finally
            {
                if (undoUnit != null)
                    SolriNex.UndoStack.CommitParentUnit(undoUnit);
            }

            ea.NewRange = Worker.ReorderingAttributeInfos[Worker.ActiveIndex].Range;
            ea.SelectorPosition = Worker.ActivePosition;
        }

        private void roSelector_AfterMove(object sender, System.EventArgs e)
        {
            EnsureSpanIsVisible();
        }

        /// <summary>
        /// Moves only the focus between attributes; no text changes.
        /// </summary>
        private void roSelector_SelectorChanged(object sender, SelectorMovedEventArgs ea)
        {
            Worker.MoveActiveIndex(ea.Direction);
            EnsureSpanIsVisible();

            ea.NewRange = Worker.ReorderingAttributeInfos[Worker.ActiveIndex].Range;
            ea.SelectorPosition = Worker.ActivePosition;
        }

        /// <summary>
        /// StopRefactoring runs first to undo the step-by-step edits. ApplyReordering then writes
        /// the final order as a single undo unit, so one undo reverts the whole refactoring.
        /// </summary>
        private void roSelector_Commited(object sender, System.EventArgs e)
        {
            StopRefactoring();

            ParentUndoUnit undoUnit = SolriNex.UndoStack.OpenParentUnit("Apply Reorder Attributes refactoring");
            try
            {
                try
                {
                    Worker.ApplyReordering();
                    SolriNex.Caret.MoveTo(Worker.ActiveAttribute.Range.Start);
                }
                catch
                {
                    StopRefactoring();
                }
            }
            finally
            {
                if (undoUnit != null)
                    SolriNex.UndoStack.CommitParentUnit(undoUnit);

                if (InitSiblingElementAttributeReplacing())
                    this.chrReplaceAttributes.Start();
            }
        }

        private void roSelector_Canceled(object sender, System.EventArgs e)
        {
            StopRefactoring();
        }
        #endregion

        #region Attibutes replacing change representor events
        /// <summary>
        /// Supplies the replacer's valid changes when the change representor starts; the
        /// representor is started only after InitSiblingElementAttributeReplacing has filled them.
        /// </summary>
        private void chrReplaceAttributes_PrepareForStart(object sender, out IDocChangeElementCollection docChanges)
        {
            docChanges = null;
            docChanges = (IDocChangeElementCollection)CodeReplacer.ValidDocChangeElements;
        }
        #endregion
        #endregion
    }
}
