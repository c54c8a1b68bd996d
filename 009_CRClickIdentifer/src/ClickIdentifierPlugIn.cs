/*
 * Underlines the identifier under the mouse while Ctrl alone is held, shows a hint with its
 * declaration, and navigates to that declaration on Ctrl+left-click. The component timer ticks at
 * its default interval and calls InvalidateNameRangeIdNeeded, which hit-tests the cursor against
 * the last text view seen in EditorMouseMove and, when a new element with a resolvable declaration
 * is found, fills _ElementAtCursor and _Declaration, repaints the name and opens a
 * DeclarationViewHint. The paint handler draws the underline from that shared state, and the
 * mouse-down handler uses it to navigate. Key events, text changes, reparses and document closing
 * all lead to StopWorking, which repaints, hides the hint and clears the state.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Win32;

namespace CR_ClickIdentifer {
    public class ClickIdentifierPlugIn : StandardPlugIn {
        /// <summary>
        /// Default underline colour; ApplySettings overwrites it with the configured overlay
        /// colour.
        /// </summary>
        private Color _UnderlineColor = Color.FromArgb(129, 37, 233);
        /// <summary>
        /// Hint currently on screen, or null when none is shown.
        /// </summary>
        private DeclarationViewHint _Hint;
        /// <summary>
        /// Element whose name is underlined; set only by NeedInvalidation once its declaration has
        /// resolved, and cleared by ClearVariables.
        /// </summary>
        private LanguageElement _ElementAtCursor;
        /// <summary>
        /// Document of the hovered view; BeforeParse and DocumentClosing only react to events for
        /// this document.
        /// </summary>
        private TextDocument _DocumentWeAreMovingOver;
        /// <summary>
        /// Last view reported by EditorMouseMove; the timer hit-tests the cursor position against
        /// it.
        /// </summary>
        private TextView _TextViewWeAreMovingOver;
        private Rectangle _NameRect;
        /// <summary>
        /// Declaration resolved for _ElementAtCursor; a click navigates only while this is
        /// non-null.
        /// </summary>
        private IElement _Declaration;
        /// <summary>
        /// Ctrl state as reported by the key events rather than polled from the keyboard.
        /// </summary>
        private bool _ControlKeyPressed;
        /// <summary>
        /// Win32 virtual-key codes for right Ctrl, left Ctrl, Ctrl and the left mouse button, which
        /// AnotherKeyPressed ignores.
        /// </summary>
        private const uint VK_RCONTROL = 0xa3,
                           VK_LCONTROL = 0xa2,
                           VK_CONTROL = 0x11,
                           VK_LBUTTON = 0x1;


        #region InitializePlugIn/FinalizePlugIn

        /// <summary>
        /// The timer is already enabled by InitializeComponent; Start keeps it running once the key
        /// handlers are attached.
        /// </summary>
        public override void InitializePlugIn() {
            base.InitializePlugIn();
            EventNexus.KeyDown += new KeyDownEventHandler(EventNexus_KeyDown);
            EventNexus.KeyUp += new KeyUpEventHandler(EventNexus_KeyUp);
            tmrCheckControlKey.Start();
        }

        /// <summary>
        /// The timer is stopped before the key handlers are removed, so no tick runs after teardown
        /// begins.
        /// </summary>
        public override void FinalizePlugIn() {
            tmrCheckControlKey.Stop();
            EventNexus.KeyDown -= new KeyDownEventHandler(EventNexus_KeyDown);
            EventNexus.KeyUp -= new KeyUpEventHandler(EventNexus_KeyUp);
            base.FinalizePlugIn();
        }

        #endregion

        #region Privates

        /// <summary>
        /// Called from the constructor and from OptionsChanged, so the underline colour follows the
        /// saved options.
        /// </summary>
        private void ApplySettings() {
            ClickWordOptions.LoadSettings();
            _UnderlineColor = ClickWordOptions.OverlayColor;
        }

        /// <summary>
        /// Can be called repeatedly; with no hint it only leaves _Hint null.
        /// </summary>
        private void CloseHint() {
            if (_Hint != null)
                _Hint.HideHint();
            _Hint = null;
        }

        /// <summary>
        /// After in-solution navigation, starts the locator beacon at the caret's new line and
        /// offset in the active view.
        /// </summary>
        private void DropBeacon() {
            TextView tView = SolriNex.TextViews.Active;
            if (tView == null)
                return;
            int currentLine = tView.Caret.Line;
            int currentOffset = tView.Caret.Offset;
            int interval = 70;
            lbNavBeacon.Start(tView, currentLine, currentOffset, interval);
        }

        /// <summary>
        /// Drops a persistent bookmark at the start of the clicked name, marking where navigation
        /// started.
        /// </summary>
        private void DropMarker() {
            TextDocument tDocument = SolriNex.Documents.ActiveTextDocument;
            if (tDocument == null || _ElementAtCursor == null) {
                return;
            }

            SourcePoint pos = _ElementAtCursor.NameRange.Start;
            if (tDocument == null || pos.IsEmpty)
                return;
            SolriNex.Markers.Drop(tDocument, pos, MarkerStyle.PersistentBookmark, 0, false, true);
        }

        /// <summary>
        /// Hands declarations from referenced assemblies to IDE commands. For C++ it searches the
        /// object browser by full name and filters to the type; otherwise Edit.GoToDefinition acts
        /// at the caret, so the caret must first be moved onto the clicked name.
        /// </summary>
        private void PerformVSNavigation(IElement declaration) {
            if (SolriNex.Language.IsCPlusPlus) { // VS Doesn't route C++ to the Object Browser correctly
                SolriNex.Command.Execute("View.ObjectBrowserSearch", declaration.FullName);
                SolriNex.Command.Execute("View.ObjectBrowserFilterToType");
            } else { // This signals VS.NET to navigate
                SolriNex.Caret.MoveTo(_ElementAtCursor.NameRange.Start);
                SolriNex.Command.Execute("Edit.GoToDefinition");
            }
        }

        /// <summary>
        /// Clearing the Ctrl flag makes the next tick tear down the hover state. A same-named
        /// declaration in another project is preferred, but if it fails IsValidDeclaration the
        /// original element is kept. Referenced-assembly targets go to the IDE, and all others are
        /// navigated inside the source followed by a beacon.
        /// </summary>
        private void ExecuteNavigation(IElement element) {
            if (element == null)
                return;
            _ControlKeyPressed = false;
            IElement declaration = TryGetProjectDeclaration(element);
            if (!IsValidDeclaration(_ElementAtCursor, declaration))
                declaration = element;
            if (declaration.InReferencedAssembly) {
                DropMarker();
                PerformVSNavigation(declaration);
            } else {
                DropMarker();
                SolriNex.Navigation.Navigate(declaration, true);
                DropBeacon();
            }
        }

        /// <summary>
        /// Converts the client pixel to a line and column, then to a source point, and asks the
        /// parser for the node there.
        /// </summary>
        private LanguageElement GetElementUnderMouse(TextView textView, Point clientPosition) {
            if (textView == null)
                return null;

            int textLine,
                textColumn;
            textView.GetLineAndColumn(clientPosition, out textLine, out textColumn);
            SourcePoint p = textView.GetNonVirtualCoordinates(textLine, textColumn);

            LanguageElement elementUnderMouse = SolriNex.Source.GetNodeAt(p);

            return elementUnderMouse;
        }

        /// <summary>
        /// Invalidates only the name's rectangle so the paint handler redraws or erases the
        /// underline there.
        /// </summary>
        private void InvalidateNameRange(TextView textView, LanguageElement element) {
            if (element == null || element.NameRange.IsEmpty || textView == null)
                return;
            Rectangle r = textView.GetRectangleFromRange(element.NameRange);
           textView.Invalidate(r);
        }

        /// <summary>
        /// The feature must be enabled in the options and the editor must be in a suitable context.
        /// </summary>
        private static bool IsAvailable() {
            return ClickWordOptions.IsEnabled && ValidContext();
        }

        /// <summary>
        /// For a declaration from a referenced assembly, looks for the same full name in the other
        /// projects of the active solution and returns the first match in index order. With
        /// projects A (active), B and C, it searches B and then C. The input is returned unchanged
        /// when it is not from a referenced assembly, when there is no active solution or project,
        /// when there are fewer than two projects, or when nothing matches. Lookup exceptions count
        /// as no match.
        /// </summary>
        private IElement TryGetProjectDeclaration(IElement declaration) {
            if ((declaration == null)
            || (declaration.InReferencedAssembly == false))
                return declaration;

            IElement iActiveElement = null;
            SolutionElement iActiveSolution = SolriNex.Source.ActiveSolution;
            ProjectElement iActiveProject = SolriNex.Source.ActiveProject;

            if ((iActiveSolution == null)
            || (iActiveProject == null))
                return declaration;

            int projectCount = iActiveSolution.ProjectElements.Count;

            if (projectCount < 2)
                return declaration;

            for (int Index = 0; Index < projectCount; Index++) {
                ProjectElement projectElement = iActiveSolution.ProjectElements[Index] as ProjectElement;

                if ((projectElement != null)
                && (projectElement != iActiveProject)) {
                    try {
                        iActiveElement = projectElement.FindElementByFullName(declaration.FullName, false, true);
                    }
                    catch {
                        iActiveElement = null;
                    }

                    if (iActiveElement != null)
                        return iActiveElement;
                }
            }

            return declaration;
        }

        /// <summary>
        /// False when the declaration has no name ranges, when the element's name range is empty,
        /// or when the declaration's first name range contains the element's name start, meaning
        /// the mouse is on the declaration itself.
        /// </summary>
        private bool IsValidDeclaration(LanguageElement elementUnderMouse, IElement declaration) {
            if ((declaration.NameRanges == null) || (declaration.NameRanges.Count <= 0))
                return false;
            SourceRange elementNameRange = elementUnderMouse.NameRange;
            if (elementNameRange.IsEmpty)
                return false;
            if (declaration.NameRanges[0].Contains(elementNameRange.Start))
                return false;
            return true;
        }

        /// <summary>
        /// Rejects a failed lookup, a null declaration, an empty name and the name void in any
        /// case. In-source declarations must also pass IsValidDeclaration, while
        /// referenced-assembly ones skip that check. _Declaration is written only on success.
        /// </summary>
        private bool SetElementAtCursorDeclaration(LanguageElement elementUnderMouse) {
            if (elementUnderMouse == null)
                return false;
            IElement lDeclaration;
            try {
                lDeclaration = elementUnderMouse.GetDeclaration();
            }
            catch {
                return false;
            }
            if (lDeclaration == null)
                return false;
            if (String.IsNullOrEmpty(lDeclaration.Name))
                return false;
            if (lDeclaration.Name.ToLower().CompareTo("void") == 0)
                return false;
            if (!lDeclaration.InReferencedAssembly && !IsValidDeclaration(elementUnderMouse, lDeclaration))
                return false;
            _Declaration = lDeclaration;
            return true;
        }

        /// <summary>
        /// The hovered view and document are left as they are; only the element and its declaration
        /// are dropped.
        /// </summary>
        private void ClearVariables() {
            _ElementAtCursor = null;
            _Declaration = null;
        }


        /// <summary>
        /// Repaints while _ElementAtCursor is still set, so the old underline area is redrawn
        /// before the state is cleared.
        /// </summary>
        private void StopWorking() {
            InvalidateNameRange(_TextViewWeAreMovingOver, _ElementAtCursor);
            CloseHint();
            ClearVariables();
        }

        /// <summary>
        /// Any previous hint is closed first; exceptions from building or showing the hint are
        /// swallowed.
        /// </summary>
        private void ShowHint() {
            CloseHint();
            try {
                _Hint = new DeclarationViewHint(_Declaration, _ElementAtCursor.Range);
                if (_Hint != null)
                    _Hint.ShowHint();
            }
            catch { }
        }

        /// <summary>
        /// Returns true only after moving onto a new named element whose name lies under the
        /// pointer and whose declaration resolves; the shared state is updated only in that case.
        /// </summary>
        private bool NeedInvalidation() {
            TextView lTextView = _TextViewWeAreMovingOver;
            if (!IsAvailable() || lTextView == null)
                return false;
            Point p;
            try {
                // Cursor.Position is in screen coordinates and must be converted to the view's
                // client coordinates.
                p = lTextView.ToClientPoint(Cursor.Position);
            }
            catch {
                return false;
            }
            LanguageElement elementUnderMouse = GetElementUnderMouse(lTextView, p);

            if (elementUnderMouse == null || elementUnderMouse.NameRange.IsEmpty)
                return false;

            if (_ElementAtCursor == elementUnderMouse)
                return false;// nothing to do - mouse is hovering the same element

            // a new element to navigate to was found, stop/close/cleanup any previous hints
            StopWorking();

            _NameRect = lTextView.GetRectangleFromRange(elementUnderMouse.NameRange);
            // The node at the point can be larger than its name, so the pointer must be over the
            // name itself; by this point the old state has already been cleared.
            if (!_NameRect.Contains(p))
                return false;

            if (!SetElementAtCursorDeclaration(elementUnderMouse))
                return false;

            _ElementAtCursor = elementUnderMouse;
            // Recorded so that a reparse or close of this document clears the hover state.
            _DocumentWeAreMovingOver = _TextViewWeAreMovingOver.TextDocument;
            return true;
        }

        /// <summary>
        /// Runs on every tick: losing Ctrl or pressing any other key clears everything, otherwise a
        /// newly found element is repainted and hinted.
        /// </summary>
        private void InvalidateNameRangeIdNeeded() {
            if (!ControlKeyDown || AnotherKeyPressed()) {
                StopWorking();
                return;
            }

            if (!NeedInvalidation())
                return;
            InvalidateNameRange(_TextViewWeAreMovingOver, _ElementAtCursor);
            ShowHint();
        }

        #endregion

        #region Statics

        /// <summary>
        /// Each of the six context checks must return its expected value, so any other result for
        /// any of them disables the feature.
        /// </summary>
        private static bool ValidContext() {
            if ((SolriNex.Context.Satisfied("System\\Menu Active") != ContextResult.False)
            || (SolriNex.Context.Satisfied("Focus\\Documents\\Source\\Code Editor") != ContextResult.True)
            || (SolriNex.Context.Satisfied("System\\In Linked Identifier") != ContextResult.False)
            || (SolriNex.Context.Satisfied("System\\In Nav Field") != ContextResult.False)
            || (SolriNex.Context.Satisfied("System\\In Nav Link") != ContextResult.False)
            || (SolriNex.Context.Satisfied("System\\In TextField") != ContextResult.False))
                return false;
            return true;
        }

        #endregion


        /// <summary>
        /// Check if any other key pressed beside ControlKeyDown.
        /// </summary>
        private bool AnotherKeyPressed() {
            // GetKeyboardState fills one byte per virtual key, and a set high bit means the key is
            // down. Ctrl+Shift returns true because Shift's code is not ignored; if the call
            // fails, the result is false.
            byte[] vKeyboardState = new byte[256];
            if (NativeMethods.GetKeyboardState(vKeyboardState)) {
                for (uint Index = 0; Index < vKeyboardState.Length; Index++) {
                    if ((((byte)(vKeyboardState[Index] & 0x80)) != 0)
                        && (Index != VK_RCONTROL)
                        && (Index != VK_LCONTROL)
                        && (Index != VK_CONTROL)
                        && (Index != VK_LBUTTON))
                        return true;
                }
            }
            return false;
        }
        #region EditorPaintForeground

        /// <summary>
        /// Draws only while the element is set, Ctrl is held and no other key is down; the
        /// underline spans the name's length from its top position, and the name is overlaid in the
        /// same colour.
        /// </summary>
        private void ClickWordPlugIn_EditorPaintForeground(EditorPaintEventArgs ea) {
            if (_ElementAtCursor == null)
                return;

            if (!ControlKeyDown)
                return;

            if (ea == null)
                return;

            if (AnotherKeyPressed())
                return;

            SourcePoint startPoint = _ElementAtCursor.NameRange.Top;
            ea.DrawLine(startPoint.Line, startPoint.Offset, _ElementAtCursor.Name.Length, _UnderlineColor);
            ea.OverlayText(_ElementAtCursor.Name, startPoint.Line, startPoint.Offset, _UnderlineColor);
        }

        #endregion EditorPaintForeground

        #region EditorMouseMove

        private void ClickWordPlugIn_EditorMouseMove(EditorMouseEventArgs ea) {
            // Only records the view; the hit test itself happens in the timer.
            _TextViewWeAreMovingOver = ea.TextView;
        }

        #endregion EditorMouseMove

        #region BeforeParse

        /// <summary>
        /// A reparse of the hovered document clears the hover state, since _ElementAtCursor comes
        /// from the earlier parse.
        /// </summary>
        private void ClickWordPlugIn_BeforeParse(BeforeParseEventArgs ea) {
            if (ea.TextDocument != _DocumentWeAreMovingOver)
                return;
            if (!IsAvailable())
                return;
            StopWorking();
        }

        #endregion BeforeParse

        #region DocumentClosing

        /// <summary>
        /// Closing the hovered document clears the hover state if the feature is available.
        /// </summary>
        private void ClickWordPlugIn_DocumentClosing(DocumentEventArgs ea) {
            if (ea.Document != _DocumentWeAreMovingOver)
                return;
            if (!IsAvailable())
                return;
            StopWorking();
        }

        #endregion DocumentClosing

        #region TextChanged

        /// <summary>
        /// Text changes in any document clear the hover state.
        /// </summary>
        private void ClickWordPlugIn_TextChanged(TextChangedEventArgs ea) {
            StopWorking();
        }

        #endregion TextChanged

        private void tmrCheckControlKey_Tick(object sender, EventArgs e) {
            InvalidateNameRangeIdNeeded();
        }

        /// <summary>
        /// Navigates only with a resolved declaration, Ctrl held, the left button and no other key;
        /// Cancel keeps the editor from handling the click itself.
        /// </summary>
        private void ClickWordPlugIn_EditorMouseDown(EditorMouseEventArgs ea) {
            if (_Declaration == null)
                return;
            if (!ControlKeyDown)
                return;

            if (ea.Button != MouseButtons.Left)
                return;
            if (AnotherKeyPressed())
                return;
            ExecuteNavigation(_Declaration);
            ea.Cancel = true;
            StopWorking();
        }

        /// <summary>
        /// Any key release clears the flag, so releasing Shift while holding Ctrl also stops the
        /// underline until the next key-down.
        /// </summary>
        private void EventNexus_KeyUp(KeyUpEventArgs ea) {
            _ControlKeyPressed = false;
        }

        /// <summary>
        /// Each key-down resets the flag from its Ctrl state, so a key pressed without Ctrl clears
        /// it.
        /// </summary>
        private void EventNexus_KeyDown(KeyDownEventArgs ea) {
            _ControlKeyPressed = ea.CtrlKeyDown;
        }

        /// <summary>
        /// Reloads the settings once for each changed page whose full name matches this feature's
        /// page name exactly as written.
        /// </summary>
        private void ClickWordPlugIn_OptionsChanged(OptionsChangedEventArgs ea) {
            OptionsPageCollection pages = ea.OptionsPages;
            if (pages != null && pages.Count > 0) {
                foreach (OptionsPageType type in pages) {
                    if (type.FullName != "Editor\\Navigation\\Click  Identifier")
                        continue;
                    ApplySettings();
                }
            }
        }

        #region public properties

        public bool ControlKeyDown {
            get { return _ControlKeyPressed; }
        }

        /// <summary>
        /// InitializeComponent creates the timer and beacon and wires the editor events before the
        /// settings load.
        /// </summary>
        public ClickIdentifierPlugIn() {
            InitializeComponent();
            // On-Demand load of Click Identifier settings.
            ApplySettings();
        }

        #endregion

        private System.Windows.Forms.Timer tmrCheckControlKey;
        private DevExpress.SolriNex.PlugInCore.LocatorBeacon lbNavBeacon;
        private System.ComponentModel.IContainer components;



        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.tmrCheckControlKey = new System.Windows.Forms.Timer(this.components);
            this.lbNavBeacon = new DevExpress.SolriNex.PlugInCore.LocatorBeacon(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.lbNavBeacon)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // tmrCheckControlKey
            // 
            this.tmrCheckControlKey.Enabled = true;
            this.tmrCheckControlKey.Tick += new System.EventHandler(this.tmrCheckControlKey_Tick);
            // 
            // lbNavBeacon
            // 
            this.lbNavBeacon.Color = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
            // 
            // ClickIdentifierPlugIn
            // 
            this.EditorMouseDown += new DevExpress.SolriNex.Core.EditorMouseEventHandler(this.ClickWordPlugIn_EditorMouseDown);
            this.OptionsChanged += new DevExpress.SolriNex.Core.OptionsChangedEventHandler(this.ClickWordPlugIn_OptionsChanged);
            this.DocumentClosing += new DevExpress.SolriNex.Core.DocumentEventHandler(this.ClickWordPlugIn_DocumentClosing);
            this.EditorMouseMove += new DevExpress.SolriNex.Core.EditorMouseEventHandler(this.ClickWordPlugIn_EditorMouseMove);
            this.BeforeParse += new DevExpress.SolriNex.Core.BeforeParseEventHandler(this.ClickWordPlugIn_BeforeParse);
            this.EditorPaintForeground += new DevExpress.SolriNex.Core.EditorPaintEventHandler(this.ClickWordPlugIn_EditorPaintForeground);
            this.TextChanged += new DevExpress.SolriNex.Core.TextChangedEventHandler(this.ClickWordPlugIn_TextChanged);
            ((System.ComponentModel.ISupportInitialize)(this.lbNavBeacon)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion

        #region Dispose
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            // Disposing the container also disposes the timer and beacon created in
            // InitializeComponent.
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
