/*
 * Draws an icon after each flow-break statement that is visible in the editor, such as a break,
 * continue, return, goto, throw or yield. It registers the icon's area as a clickable tile.
 * Hovering over the icon animates an arrow to where control goes next, and a left click moves the
 * caret there, drops a marker at the icon and flashes a beacon. The paint handler builds a
 * FlowRect for each statement and attaches it to a tile, and the hover and click handlers read
 * that FlowRect back from the active or clicked tile. GetTargetCoordinates stores the resolved
 * target in shared fields; the foreground painter reads them to highlight the target, and the
 * arrow's Stopping handler clears them. Mouse down, scrolling, text edits and view deactivation
 * each stop a running arrow.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Menus;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.SolriNex.Win32;

namespace CR_FlowBreak
{
    /// <summary>
    /// Every editor and tile handler is subscribed in InitializeComponent, so the constructor must
    /// run before any event reaches an instance.
    /// </summary>
    public class FlowBreakEvaluatorPlugIn : StandardPlugIn
    {
        /// <summary>
        /// Element the current arrow points at. GetTargetCoordinates sets it, the foreground
        /// painter and hover handler read it, and arrow_Stopping resets it to null.
        /// </summary>
        private LanguageElement _TargetElement;
        /// <summary>
        /// True when the target is a method, accessor or anonymous method and the arrow aims at its
        /// end; such targets are not highlighted.
        /// </summary>
        private bool _TargetingEndOfElement;
        /// <summary>
        /// While true, EditorPaintForeground washes the target in the arrow's colors; hover sets it
        /// and arrow_Stopping clears it.
        /// </summary>
        private bool _ShowingTargetLocation;

        private LocatorBeacon targetBeacon;
        private IContainer components = null;
        private AnimatedArrow arrow;
        /// <summary>
        /// Icon side in pixels; GetTargetRect adds one pixel on every side, so each tile is 18 by
        /// 18.
        /// </summary>
        private static int INT_ImageWidth = 16;

        #region Constructor
        public FlowBreakEvaluatorPlugIn()
        {
            InitializeComponent();
        }
        #endregion
        #region InitializePlugIn
        /// <summary>
        /// InitializePlugIn should be overridden in descendant classes when
        /// additional plugin initialization is needed. In all cases,
        /// call base.InitializePlugIn first.
        /// </summary>
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
            // Settings are loaded before the button is made, because the button is created with
            // the current Settings.Enabled value.
            LoadSettings();
            CreateVisualizeButton();
        }
        #endregion

        /// <summary>
        /// Stays null when the host builds no Visualize toolbar or the toolbar returns no button;
        /// OptionsChanged checks for null before syncing it.
        /// </summary>
        private IMenuButton _VisualizeButton;

        #region InitializeComponent
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.arrow = new DevExpress.SolriNex.PlugInCore.AnimatedArrow(this.components);
            this.targetBeacon = new DevExpress.SolriNex.PlugInCore.LocatorBeacon(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.arrow)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.targetBeacon)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();

            // 
            // arrow
            // 
            this.arrow.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(9)))), ((int)(((byte)(188)))));
            this.arrow.BorderOpacity = 128;
            this.arrow.Duration = 1500;
            this.arrow.FillColor = System.Drawing.Color.FromArgb(((int)(((byte)(17)))), ((int)(((byte)(23)))), ((int)(((byte)(255)))));
            this.arrow.FillOpacity = 70;
            this.arrow.PixelsPerSecond = 200;
            this.arrow.StopAnimationOnOutOfBounds = true;
            this.arrow.Stopping += new DevExpress.SolriNex.PlugInCore.AnimationFrame.AnimationFrameEventHandler(this.arrow_Stopping);

            // 
            // targetBeacon
            // 
            this.targetBeacon.Color = System.Drawing.Color.LightSeaGreen;
            this.targetBeacon.Duration = 400;

            // 
            // FlowBreakEvaluatorPlugIn
            // 
            this.EditorMouseDown += new EditorMouseEventHandler(this.FlowBreakEvaluatorPlugIn_EditorMouseDown);
            this.TileMouseEnter += new TileEventHandler(this.FlowBreakEvaluatorPlugIn_TileMouseEnter);
            this.TileMouseDown += new TileMouseEventHandler(this.FlowBreakEvaluatorPlugIn_TileMouseDown);
            this.OptionsChanged += new OptionsChangedEventHandler(this.FlowBreakEvaluatorPlugIn_OptionsChanged);
            this.TileSetCursor += new TileSetCursorEventHandler(this.FlowBreakEvaluatorPlugIn_TileSetCursor);
            this.EditorMouseHover += new EditorEventHandler(this.FlowBreakEvaluatorPlugIn_EditorMouseHover);
            this.TextViewDeactivated += new TextViewHandler(this.FlowBreakEvaluatorPlugIn_TextViewDeactivated);
            this.EditorScrolled += new EditorScrolledEventHandler(this.FlowBreakEvaluatorPlugIn_EditorScrolled);
            this.EditorPaintForeground += new EditorPaintEventHandler(this.FlowBreakEvaluatorPlugIn_EditorPaintForeground);
            this.EditorPaintLanguageElement += new EditorPaintLanguageElementEventHandler(this.FlowBreakEvaluatorPlugIn_EditorPaintLanguageElement);
            this.TileMouseLeave += new TileEventHandler(this.FlowBreakEvaluatorPlugIn_TileMouseLeave);
            this.TextChanged += new TextChangedEventHandler(this.FlowBreakEvaluatorPlugIn_TextChanged);
            ((System.ComponentModel.ISupportInitialize)(this.arrow)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.targetBeacon)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion

        #region CreateVisualizeButton
        private void CreateVisualizeButton()
        {
            // Either may be null (a product that hides the menu builds no Visualize bar), and then
            // no button is made.
            if (SolriNex.Menus == null || SolriNex.Menus.VisualizeToolBar == null)
                return;

            _VisualizeButton = SolriNex.Menus.VisualizeToolBar.AddButton(VisualizeButtons.ShowFlowBreaks, Settings.Enabled);

            // When no button comes back, no click handler is attached, so VisualizeButton_Click
            // only ever runs with a button present.
            if (_VisualizeButton == null)
                return;

            _VisualizeButton.Click += new MenuButtonClickEventHandler(VisualizeButton_Click);
        }
        #endregion
        #region GetTargetRect
        /// <summary>
        /// The icon sits just after the last non-blank character on the element's end line. When
        /// the view cannot map that position to a point, the method returns false with an empty
        /// rectangle. Example: a point at (100, 40) gives a rectangle at (99, 39) that is 18 by 18.
        /// </summary>
        private bool GetTargetRect(EditorPaintEventArgs ea, LanguageElement aLanguageElement, out Rectangle rect)
        {
            int arrowEndLine;
            int arrowEndOffset;
            GetIconPosition(aLanguageElement, ea.TextDocument, out arrowEndLine, out arrowEndOffset);
            Point targetPoint;
            if (!ea.TextView.GetPoint(arrowEndLine, arrowEndOffset, out targetPoint))
            {
                rect = Rectangle.Empty;
                return false;
            }
            rect = new Rectangle(targetPoint.X - 1, targetPoint.Y - 1, INT_ImageWidth + 2, INT_ImageWidth + 2);
            return true;
        }
        #endregion
        #region NewFlowRect
        /// <summary>
        /// A false result with a null FlowRect tells the paint handler to draw nothing for this
        /// statement.
        /// </summary>
        bool NewFlowRect(EditorPaintEventArgs ea, FlowBreak flowBreak, out FlowRect rect)
        {
            Rectangle r;
            if (!GetTargetRect(ea, flowBreak, out r))
            {
                rect = null;
                return false;
            }
            rect = new FlowRect(flowBreak, r);
            return true;
        }
        #endregion
        #region GetFlowRect
        /// <summary>
        /// Yields a FlowRect only for tiles this plug-in created that carry one; a null tile,
        /// another plug-in's tile or another payload gives null.
        /// </summary>
        FlowRect GetFlowRect(Tile tile)
        {
            if (tile != null && this.TileIsOurs(tile) && tile.Object is FlowRect)
                return (FlowRect)tile.Object;
            return null;
        }
        #endregion
        #region StopArrow
        /// <summary>
        /// Every interrupting event calls this; the target highlight is cleared in the arrow's
        /// Stopping handler, not here.
        /// </summary>
        void StopArrow()
        {
            arrow.Stop();
        }
        #endregion
        #region GetIconPosition
        /// <summary>
        /// Finds the rightmost non-whitespace character on the end line of supplied element.
        /// Returned coordinates may overlay text, so we try to prevent that while
        /// remaining as close to the text as possible.
        /// The code is constructed to protect against "virtual" overlap -- typing in the
        /// arrow icon marker won't cause changes in the underlying text.
        /// </summary>
        /// <param name="element">Element used to derive endLine</param>
        /// <param name="document">TextDocument used to determint first printable character position</param>
        /// <param name="endLine">The desired endLine for this element.</param>
        /// <param name="endOffset">The position to the right of which there are no printable characters</param>
        private void GetIconPosition(LanguageElement element, TextDocument document, out int endLine, out int endOffset)
        {
            // Example: for the text "  return x;  " with a line length of 13, endOffset starts at
            // 14. The loop steps back over the two trailing spaces and stops at the semicolon,
            // leaving 12, the column just after it.
            endLine = element.EndLine;
            endOffset = document.GetLineLength(endLine) + 1;
            string currentLineText = document.GetLine(endLine);
            if (currentLineText != null && currentLineText.Length > 0)
            {
                for (int i = currentLineText.Length - 1; i >= 0; i--)
                {
                    if (!Char.IsWhiteSpace(currentLineText[i]))
                        break;
                    endOffset--;
                }
            }
            // Offsets are 1-based, so a blank line that counts down past the start is held at the
            // first column.
            if (endOffset < 1)
                endOffset = 1;
        }
        #endregion

        #region IsLoop
        /// <summary>
        /// Used to redirect an arrow whose target is an enclosing loop, so it points at the code
        /// run on the next pass instead of back at the loop header.
        /// </summary>
        bool IsLoop(LanguageElement element)
        {
            return element is Do || element is While || element is For || element is ForEach;
        }
        #endregion
        #region GetFirstCodeExecutedOnSecondPassOfLoop
        /// <summary>
        /// Do and While resume at their condition. For resumes at its first incrementor, or at its
        /// condition when it has none. ForEach is counted by IsLoop but gets null here, so the
        /// caller keeps the loop itself as the target.
        /// </summary>
        LanguageElement GetFirstCodeExecutedOnSecondPassOfLoop(LanguageElement element)
        {
            if (element is Do)
            {
                Do aDo = (Do)element;
                return aDo.Condition;
            }
            if (element is While)
            {
                While aWhile = (While)element;
                return aWhile.Condition;
            }
            if (element is For)
            {
                For aFor = (For)element;
                // The incrementors are the first code executed on the second pass of the loop
                if (aFor.Incrementors != null && aFor.Incrementors.Count > 0)
                    return aFor.Incrementors[0];
                // In cases where there's no incrementer targeting the first statement is
                // the same in the loop as it is target for the flowbreak.
                return aFor.Condition;
            }
            return null;
        }
        #endregion

        #region GetTargetCoordinates
        /// <summary>
        /// Returns false, with both coordinates at 0, for a null break or an unresolved target.
        /// Otherwise it stores the resolved element in _TargetElement, where the hover handler and
        /// painter read it.
        /// </summary>
        bool GetTargetCoordinates(FlowBreak flowBreak, out int targetLine, out int targetOffset)
        {
            targetLine = 0;
            targetOffset = 0;
            if (flowBreak == null)
                return false;
            // Both shared fields are reset first, so an unresolved lookup leaves no end-targeting
            // flag from an earlier hover.
            _TargetElement = null;
            _TargetingEndOfElement = false;
            _TargetElement = flowBreak.FindTarget();
            if (_TargetElement == null)
                return false;
            // To prevent showing arrow pointing backwards into the loop
            if (IsLoop(_TargetElement) && _TargetElement.StartsBefore(flowBreak))
            {
                // Example: a continue inside for (i = 0; i < n; i++) targets the For, which starts
                // before it. The target becomes i++, so the arrow points forward to the code run
                // next.
                LanguageElement firstStatementOnSecondPassOfLoop = GetFirstCodeExecutedOnSecondPassOfLoop(_TargetElement);
                if (firstStatementOnSecondPassOfLoop != null)
                    _TargetElement = firstStatementOnSecondPassOfLoop;
            }
            if (_TargetElement is PropertyAccessor || _TargetElement is Method || _TargetElement is AnonymousMethodExpression || _TargetElement is EventAccessor)
            {
                // Leaving a method, accessor or anonymous method goes to its end, so the end
                // position is used and the flag set here suppresses the highlight.
                targetLine = _TargetElement.EndLine;
                targetOffset = _TargetElement.EndOffset;
                _TargetingEndOfElement = true;
            }
            else
            {
                targetLine = _TargetElement.StartLine;
                targetOffset = _TargetElement.StartOffset;
            }
            return true;
        }
        #endregion
        #region EditorPaintLanguageElement
        /// <summary>
        /// If an I.O.paint occurs on a flow break, we need to render a tile and add it to our Tile collection.
        /// </summary>
        /// <param name="ea">EditorPaintLanguageElementEventArgs</param>
        private void FlowBreakEvaluatorPlugIn_EditorPaintLanguageElement(EditorPaintLanguageElementEventArgs ea)
        {
            // An icon is drawn only while the feature is on and only for a flow break whose end
            // line is on screen.
            if ((!Settings.Enabled) || 
                !(ea.LanguageElement is FlowBreak) || 
                !ea.PaintArgs.LineIsVisible(ea.LanguageElement.EndLine))
                return;
            FlowBreak flowBreak = (FlowBreak)ea.LanguageElement;
            FlowRect flowArrowRect;
            if (!NewFlowRect(ea.PaintArgs, flowBreak, out flowArrowRect))
                return;
            // Create a tile for the location of the LanguageElement
            Tile currentTile = ea.PaintArgs.TextView.TileCollection.GetIntersectedTile(flowArrowRect.EditRect);
            // If the icon would overlap an existing tile, it is moved once to start at that tile's
            // right edge.
            if (currentTile != null)
            {
                Rectangle tempRect = flowArrowRect.EditRect;
                tempRect.X = currentTile.Bounds.Right;
                flowArrowRect.EditRect = tempRect;
            }
            // A tile is added on every paint of the element, carrying the FlowRect so the hover
            // and click handlers can recover the flow break.
            ea.PaintArgs.TextView.AddTile(NewTile(flowArrowRect.EditRect, flowArrowRect));
            // Any non-null activeTile will have our same flowbreak (because we check for the below when we add each tile)
            FlowRect currentArrowRect = GetFlowRect(ea.PaintArgs.TextView.ActiveTile);
            // If tile is active/targeted
            if (flowArrowRect == currentArrowRect)
            {
                // Draw it with emphasis
                flowArrowRect.DrawSelected(ea.PaintArgs.Graphics);
                // The match above works because FlowRect equality compares only rectangles, so the
                // newly built rect equals the active tile's rect at the same spot; only the
                // emphasized icon is drawn.
                return;
            }
            int arrowEndLine;
            int arrowEndOffset;
            GetIconPosition(flowBreak, ea.PaintArgs.TextDocument, out arrowEndLine, out arrowEndOffset);
            // An icon inside the text selection is drawn highlighted against the selection
            // background; otherwise the normal draw is used.
            if (ea.PaintArgs.InSelection(arrowEndLine, arrowEndOffset))
            {
                flowArrowRect.HighlightDraw(ea.PaintArgs.Graphics, ea.PaintArgs.SelectedTextBackgroundColor);
                return;
            }
            flowArrowRect.Draw(ea.PaintArgs.Graphics, ea.PaintArgs.BackgroundColor);
        }
        #endregion

        #region EditorMouseHover
        private void FlowBreakEvaluatorPlugIn_EditorMouseHover(EditorEventArgs ea)
        {
            // Hover events are ignored while the arrow or beacon is already animating, so repeated
            // hovers don't restart it.
            if (arrow.IsActive || targetBeacon.IsActive)
                return;
            FlowRect flowRect = GetFlowRect(ea.TextView.ActiveTile);
            if (flowRect == null)
                return;
            FlowBreak flowBreak = flowRect.Element;
            if (flowBreak == null)
                return;
            int targetLine;
            int targetOffset;
            if (!GetTargetCoordinates(flowBreak, out targetLine, out targetOffset))
                return;
            int sourceLine;
            int sourceOffset;
            GetIconPosition(flowBreak, ea.TextView.TextDocument, out sourceLine, out sourceOffset);
            // Opacity, colors and speed are reapplied from Settings on each hover, so option
            // changes show on the next arrow.
            arrow.FillOpacity = Settings.FillOpacity;
            arrow.BorderOpacity = Settings.BorderOpacity;
            Color arrowColor;
            if (Settings.MatchFlowBreakIconColors)
            {
                // Each flow-break kind has a fixed base color, and any other kind falls back to
                // dark blue.
                switch (flowBreak.ElementType)
                {
                    case LanguageElementType.Break:
                        arrowColor = Color.FromArgb(215, 115, 75);
                        break;
                    case LanguageElementType.Continue:
                        arrowColor = Color.FromArgb(86, 102, 226);
                        break;
                    case LanguageElementType.Return:
                        arrowColor = Color.FromArgb(209, 19, 19);
                        break;
                    case LanguageElementType.Goto:
                        arrowColor = Color.FromArgb(128, 128, 128);
                        break;
                    case LanguageElementType.Throw:
                        arrowColor = Color.FromArgb(75, 207, 131);
                        break;
                    case LanguageElementType.Yield:
                        arrowColor = Color.FromArgb(206, 75, 75);
                        break;
                    default:
                        arrowColor = Color.DarkBlue;
                        break;
                }
            }
            else
            {
                arrowColor = Settings.CustomArrowColor;
            }
            // Fill and border come from one base color, with brightness adjusted by +50 for the
            // fill and −70 for the border.
            arrow.FillColor = SolriNex.Color.AdjustBrightness(arrowColor, 50);
            arrow.BorderColor = SolriNex.Color.AdjustBrightness(arrowColor, -70);
            arrow.PixelsPerSecond = Settings.ArrowSpeed;
            // The repaint lets EditorPaintForeground draw the wash on a start-of-element target
            // while the flag is set.
            if (_TargetElement != null && !_TargetingEndOfElement)
            {
                _ShowingTargetLocation = true;
                ea.TextView.Repaint(_TargetElement);
            }
            // For a single-line target the arrow aims at the middle of its span; offsets 5 and 25
            // give 15.
            if (_TargetElement.StartLine == _TargetElement.EndLine)
                targetOffset = (_TargetElement.StartOffset + _TargetElement.EndOffset) / 2;
            arrow.Start(ea.TextView, sourceLine, sourceOffset, targetLine, targetOffset);
        }
        #endregion
        #region EditorMouseDown
        private void FlowBreakEvaluatorPlugIn_EditorMouseDown(EditorMouseEventArgs ea)
        {
            StopArrow();
        }
        #endregion
        #region EditorScrolled
        private void FlowBreakEvaluatorPlugIn_EditorScrolled(EditorScrolledEventArgs ea)
        {
            StopArrow();
        }
        #endregion
        #region TextChanged
        private void FlowBreakEvaluatorPlugIn_TextChanged(TextChangedEventArgs ea)
        {
            StopArrow();
        }
        #endregion
        #region TextViewDeactivated
        private void FlowBreakEvaluatorPlugIn_TextViewDeactivated(TextViewEventArgs e)
        {
            StopArrow();
        }
        #endregion
        #region TileMouseDown
        private void FlowBreakEvaluatorPlugIn_TileMouseDown(object sender, TileMouseEventArgs ea)
        {
            // Any click stops a running arrow; only a left click on one of this plug-in's tiles
            // goes on to navigate.
            StopArrow();
            if (ea.MouseArgs.Button != MouseButtons.Left)
                return;
            FlowRect flowRect = GetFlowRect(ea.Tile);
            if (flowRect == null)
                return;
            // The mouse event is cancelled once the click is known to be on a flow-break tile.
            ea.MouseArgs.Cancel = true;
            int targetLine;
            int targetOffset;
            if (!GetTargetCoordinates(flowRect.Element, out targetLine, out targetOffset))
                return;
            int sourceLine;
            int sourceOffset;
            GetIconPosition(flowRect.Element, ea.MouseArgs.TextView.TextDocument, out sourceLine, out sourceOffset);
            // The caret is first placed at the icon so the marker drops there, leaving a way back
            // to the flow break before the caret moves to the target.
            ea.MouseArgs.TextView.Selection.Set(sourceLine, sourceOffset, sourceLine, sourceOffset);
            SourcePoint restorePoint = ea.MouseArgs.TextView.Caret.SourcePoint;
            SolriNex.Markers.Drop(restorePoint.Line, restorePoint.Offset, MarkerStyle.MarkerPlusSelection, 60);
            ea.MouseArgs.TextView.Selection.Set(targetLine, targetOffset, targetLine, targetOffset, true);
            Point targetPoint = ea.MouseArgs.TextView.GetPoint(targetLine, targetOffset);
            // The beacon centers on the middle of the target line; a size of 55 gives a 110 by 110
            // square around that point.
            targetPoint.Y += ea.MouseArgs.TextView.LineHeight / 2;
            int size = 55;
            targetBeacon.Start(ea.MouseArgs.TextView.Handle, new Rectangle(targetPoint.X - size, targetPoint.Y - size, size * 2, size * 2));
        }
        #endregion
        #region TileSetCursor
        private void FlowBreakEvaluatorPlugIn_TileSetCursor(object sender, TileSetCursorEventArgs ea)
        {
            // Shows a hand over the icon and cancels the default cursor choice.
            Cursor.Current = Cursors.Hand;
            ea.SetCursorArgs.Cancel = true;
        }
        #endregion
        #region TileMouseEnter
        private void FlowBreakEvaluatorPlugIn_TileMouseEnter(object sender, TileEventArgs ea)
        {
            // Invalidating the tile on enter and leave repaints the icon, so the paint handler can
            // switch between selected and normal drawing.
            ea.Tile.Invalidate();
        }
        #endregion
        #region TileMouseLeave
        private void FlowBreakEvaluatorPlugIn_TileMouseLeave(object sender, TileEventArgs ea)
        {
            ea.Tile.Invalidate();
        }
        #endregion
        #region VisualizeButton_Click
        private void VisualizeButton_Click(object sender, MenuButtonClickEventArgs e)
        {
            // Toggles and saves the Enabled flag, then syncs the button. LoadSettings reads the
            // saved value back and refreshes the views, so the icons appear or vanish.
            Settings.Enabled = !Settings.Enabled;
            using (DecoupledStorage storage = OptFlowBreak.Storage)
            {
                storage.WriteBoolean("Preferences", "Enabled", Settings.Enabled);
            }
            _VisualizeButton.IsDown = Settings.Enabled;
            LoadSettings();
        }
        #endregion
        #region EditorPaintForeground
        private void FlowBreakEvaluatorPlugIn_EditorPaintForeground(EditorPaintEventArgs ea)
        {
            // The target is washed in the arrow's current colors, with alpha 30 for the fill and
            // 75 for the border.
            if (_ShowingTargetLocation)
                ea.TextView.HighlightCode(_TargetElement, Color.Empty, Color.FromArgb(30, arrow.FillColor), Color.FromArgb(75, arrow.BorderColor));
        }
        #endregion
        #region Stopping
        private void arrow_Stopping(AnimationFrame animationFrame)
        {
            // When the arrow stops, the highlight flag is cleared and the target's area in the
            // active view is invalidated so the wash disappears.
            _ShowingTargetLocation = false;
            if (_TargetElement == null)
                return;
            TextView textView = SolriNex.TextViews.Active;

            if (textView != null)
                textView.Invalidate(_TargetElement);

            // Resetting the target also stops a later hover from reading a stale element.
            _TargetElement = null;
        }
        #endregion

        /// <summary>
        /// Each value falls back to its default when absent: enabled, speed 200, border opacity
        /// 128, fill opacity 70, matched icon colors, the window text color and icon opacity 90.
        /// </summary>
        void LoadSettings()
        {
            using (DecoupledStorage storage = OptFlowBreak.Storage)
            {
                Settings.Enabled = storage.ReadBoolean("Preferences", "Enabled", true);
                Settings.ArrowSpeed = storage.ReadInt32("Preferences", "ArrowSpeed", 200);
                Settings.BorderOpacity = storage.ReadInt32("Preferences", "BorderOpacity", 128);
                Settings.FillOpacity = storage.ReadInt32("Preferences", "FillOpacity", 70);
                Settings.MatchFlowBreakIconColors = storage.ReadBoolean("Preferences", "MatchIconColors", true);
                Settings.CustomArrowColor = storage.ReadColor("Preferences", "CustomColor", SystemColors.WindowText);
                Settings.IconOpacity = storage.ReadInt32("Preferences", "FlowBreakIconOpacity", 90);
            }
            // Repaint the IDE after settings change
            SolriNex.TextViews.Refresh();
        }

        /// <summary>
        /// Only a change that includes this plug-in's options page triggers a reload.
        /// </summary>
        private void FlowBreakEvaluatorPlugIn_OptionsChanged(OptionsChangedEventArgs ea)
        {
            // Process FFL options that were changed
            if(!ea.OptionsPages.Contains(typeof(OptFlowBreak)))
                return;
            // Reload the settings
            LoadSettings();
            // Keeps the toolbar button, where there is one, in step with an Enabled value changed on the options page.
            if (_VisualizeButton != null)
                _VisualizeButton.IsDown = Settings.Enabled;
        }

    }
}
