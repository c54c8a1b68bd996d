/*
 * Wraps one editor view (IVsTextView) and its window so the rest of the program can read its
 * geometry, convert between one-based line/offset positions and client pixels, draw over the text,
 * and react to input. A window subclasser calls the pre- and post-window-proc handlers around the
 * editor's own message handling. The pre handlers raise editor events through tiles and EventNexus
 * and may stop the editor from seeing a message. The post handlers paint over the editor's output
 * and report typed characters. Fonts, measurements, scroll coordinates, the gutter and the top and
 * bottom buffer lines are cached behind validity flags that InvalidateAllData, InvalidateSizeData,
 * InvalidateTopAndBottomLines, scroll notifications and size changes clear, and the cached
 * properties recompute lazily on their next read. Calls from other threads are queued and replayed
 * on the window's thread through a registered window message, which is how ISynchronizeInvoke is
 * met.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Diagnostics;
using DevExpress.SolriNex.Win32;
using EnvDTE;
using TextPoint = EnvDTE.TextPoint;
using Microsoft.VisualStudio.TextManager.Interop;
using DevExpress.ZenmeRix.Interop;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using DevExpress.ZenmeRix.Win32;
using DevExpress.ZenmeRix.Common;
using POINT = Microsoft.VisualStudio.OLE.Interop.POINT;
using SIZE = Microsoft.VisualStudio.OLE.Interop.SIZE;
using RECT = DevExpress.SolriNex.Win32.RECT;
using TextViews = DevExpress.SolriNex.Diagnostics.TextViews;

namespace DevExpress.SolriNex.Core
{
    /// <summary>
    /// Disposable view wrapper that is also the IWin32Window handed to native helpers that take
    /// this object, and the ISynchronizeInvoke target for cross-thread calls; it is constructed
    /// only internally, from an IVsTextView and the subclasser whose message events it hooks.
    /// </summary>
    public class TextView : DisposableObject, ITextView, IWin32Window, ISynchronizeInvoke
    {
        /// <summary>
        /// Code issue under the mouse, recomputed on each WM_SETCURSOR by SetActiveIssue and
        /// cleared when the view scrolls or the mouse leaves.
        /// </summary>
        private CodeIssue _ActiveIssue;
        public CodeIssue ActiveIssue { get { return _ActiveIssue; } }
        /// <summary>
        /// Registered by name once per process, so every instance shares the same message ID;
        /// posting it to the view's window makes that window's thread drain the marshalled-callback
        /// queue in the pre-window-proc handler.
        /// </summary>
        private static readonly WindowMessage WM_INVOKE = (WindowMessage)Win32.NativeMethods.RegisterWindowMessage("ZenmeRix.TextView.Invoke");
        /// <summary>
        /// HRESULT that GetPointOfLineColumn can return; LogGetPointErrors reports it as a hidden
        /// location, and the obsolete bool GetPointFromLineAndOffset answers false for it instead
        /// of throwing.
        /// </summary>
        private const int E_POINTTEXTLINE = unchecked((int)0x80042005);
        private IVsTextView _VsTextView;
        private IVsWindowFrame _VsWindowFrame;
        private IVsCodeWindow _VsCodeWindow;
        private TextViewEventSink _TextViewEvents;
        private TextEditPaneSubClasser _SubClass;
        /// <summary>
        /// Nesting depth of LockPainter calls; only the step from 0 to 1 and the step back to 0
        /// reach the painter.
        /// </summary>
        private int _PainterLockCount;
        /// <summary>
        /// Last client size seen on WM_WINDOWPOSCHANGED, so a move that keeps the size does not
        /// invalidate any cache.
        /// </summary>
        private int _OldHeight;
        private int _OldWidth;
        /// <summary>
        /// Editor window captured at construction; it may be empty, which Invalidate and Repaint
        /// check before calling Win32.
        /// </summary>
        private HWND _Handle;
        /// <summary>
        /// TrackMouseEvent requests are one-shot, so this reused request is re-submitted with the
        /// current handle on every distinct mouse move to keep hover and leave messages coming.
        /// </summary>
        private TRACKMOUSEEVENT _TrackMouseEventRequestArgs;
        /// <summary>
        /// Last reported mouse position; ResetMouseMoveCoordinates sets both to -99999, a sentinel
        /// no real position is expected to match, so the next move always counts as new.
        /// </summary>
        private int _LastMouseMoveX;
        private int _LastMouseMoveY;
        /// <summary>
        /// True until the first mouse move after construction or after a leave; that first move
        /// raises OnMouseEnter.
        /// </summary>
        private bool _MouseIsOutsideWindow;
        #region Caches
        /// <summary>
        /// Each Valid flag guards the fields that follow it; a false flag makes the matching
        /// property run its Calc method on the next read.
        /// </summary>
        private bool _FontsValid;
        private IntPtr _BoldFont;
        private IntPtr _RegularFont;
        /// <summary>
        /// tmAveCharWidth of the regular font, used to turn horizontal scroll columns into pixels.
        /// </summary>
        private int _AverageCharWidth;
        private bool _MeasurementsValid;
        /// <summary>
        /// Pixels per display line as reported by the editor.
        /// </summary>
        private int _LineHeight;
        /// <summary>
        /// Measured width of one space; ColumnWidth returns it, so every column is treated as one
        /// space wide.
        /// </summary>
        private int _SpaceWidth;
        private bool _TopAndBottomLinesValid;
        private bool _GutterValid;
        /// <summary>
        /// Area from the client's top-left corner to the left edge of the text, full client height;
        /// built by CalcGutterRect.
        /// </summary>
        private Rectangle _GutterRect;
        private bool _CoordinatesValid;
        /// <summary>
        /// Zero-based first visible column and display line as the scroll bars report them;
        /// DisplayLeftColumn and DisplayTopLine add one.
        /// </summary>
        private int _DisplayLeftColumn;
        private int _DisplayTopLine;
        /// <summary>
        /// Page sizes of the two scroll bars, in display lines and columns.
        /// </summary>
        private int _VisibleLineCount;
        private int _VisibleColumnCount;
        #endregion
        #region Event Args Objects
        /// <summary>
        /// Argument objects are reused across events to avoid allocation; each handler fills one
        /// with SetValues, raises the event, then clears it, so a subscriber must not keep a
        /// reference past the call.
        /// </summary>
        private EditorCharacterTypingEventArgs _EditorCharacterTypingArgs;
        private EditorCharacterTypedEventArgs _EditorCharacterTypedArgs;
        /// <summary>
        /// The mouse argument objects are created lazily by their properties; the typing, typed,
        /// scrolled and set-cursor objects are created in the constructor.
        /// </summary>
        private EditorMouseEventArgs _EditorMouseDownArgs;
        private EditorMouseEventArgs _EditorMouseDoubleClickArgs;
        private EditorEventArgs _EditorMouseEnterArgs;
        private EditorEventArgs _EditorMouseHoverArgs;
        private EditorEventArgs _EditorMouseLeaveArgs;
        private EditorMouseEventArgs _EditorMouseMoveArgs;
        private EditorMouseEventArgs _EditorMouseUpArgs;
        private EditorMouseEventArgs _EditorMouseWheelArgs;
        private EditorSetCursorEventArgs _EditorSetCursorArgs;
        private EditorScrolledEventArgs _EditorScrolledArgs;
        #endregion
        /// <summary>
        /// Helper objects are created lazily by their properties and disposed with the view.
        /// </summary>
        private TextViewCaret _Caret;
        private TextViewIntellisense _Intellisense;
        private TextViewLines _Lines;
        private TextViewPainter _Painter;
        private TextViewSelection _Selection;
        /// <summary>
        /// Named-object storage behind AttachObject, GetObject and RemoveObject, created on first
        /// use and disposed with the view.
        /// </summary>
        private DocumentStorage _Storage;
        /// <summary>
        /// Update regions pushed by the pre-paint handler and popped by the post-paint one; a stack
        /// lets a nested WM_PAINT pair with its own region.
        /// </summary>
        private Stack _PaintRegionStack;
        /// <summary>
        /// One-based buffer lines at the top and bottom of the view, or -1 when no text layer is
        /// available; guarded by _TopAndBottomLinesValid.
        /// </summary>
        private int _TopLine;
        private int _BottomLine;
        /// <summary>
        /// Overlay areas hit-tested by mouse-down, double-click and set-cursor handling.
        /// </summary>
        internal TileCollection _TileCollection;
        /// <summary>
        /// Tile under the mouse as of the last WM_SETCURSOR; SetActiveTile gives it enter and leave
        /// callbacks.
        /// </summary>
        private Tile _ActiveTile;
        /// <summary>
        /// Mirror of the editor's focus state, so repeated focus notifications raise the activation
        /// events only once per change.
        /// </summary>
        private bool _HasFocus;
        /// <summary>
        /// Nesting depth of BeginViewChange; the compound action opens when it reaches 1 and closes
        /// when it returns to 0.
        /// </summary>
        private int _ViewChangeCount;
        /// <summary>
        /// Pixel distance of the last vertical scroll; ChangeScrollInfo resets it to 0 on each
        /// notification, and it is reset again after each post-paint.
        /// </summary>
        internal int _LastVertPixelsScrolled;
        /// <summary>
        /// Enabling the subclasser is the last step, after every reused argument object exists,
        /// because the message handlers dereference those objects as soon as messages arrive.
        /// </summary>
        internal TextView(IVsTextView view, TextEditPaneSubClasser subClass)
        {
            _PaintRegionStack = new Stack();
            // -1 marks the top and bottom lines as unknown until CalcTopAndBottomLines succeeds.
            _TopLine = -1;
            _BottomLine = -1;
            if (view == null)
                throw new ArgumentNullException("view");
            if (subClass == null)
                throw new ArgumentNullException("subClass");
            _VsTextView = view;
            _SubClass = subClass;
            _Handle = (HWND)view.GetWindowHandle();
            // _HasFocus starts true only if this window already holds focus, so the first SetFocus
            // notification is neither missed nor doubled.
            _HasFocus = !_Handle.IsEmpty && Win32.NativeMethods.GetFocus() == _Handle;
            _SubClass.PreWindowProc += new PreWindowProcEventHandler(ehSubClass_PreWindowProc);
            _SubClass.PostWindowProc += new PostWindowProcEventHandler(ehSubClass_PostWindowProc);
            StartTextViewEvents();
            // All cache flags start false, so every cached value is computed on its first read.
            InvalidateAllData();
            _TileCollection = new TileCollection();
            _EditorCharacterTypingArgs = new EditorCharacterTypingEventArgs();
            _EditorCharacterTypedArgs = new EditorCharacterTypedEventArgs();
            _EditorScrolledArgs = new EditorScrolledEventArgs();
            _EditorSetCursorArgs = new EditorSetCursorEventArgs();
            ResetMouseMoveCoordinates();
            _TrackMouseEventRequestArgs = new TRACKMOUSEEVENT();
            _TrackMouseEventRequestArgs.Initialize();
            _SubClass.Enable();
        }
        /// <summary>
        /// Teardown runs in reverse: subclassing is disabled before the handlers are removed so no
        /// message arrives half torn down, then the COM event sink is unadvised, the helpers are
        /// disposed and the COM references dropped. After this the VsTextView property throws
        /// ObjectDisposedException.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _SubClass.Disable();
                _SubClass.PreWindowProc -= new PreWindowProcEventHandler(ehSubClass_PreWindowProc);
                _SubClass.PostWindowProc -= new PostWindowProcEventHandler(ehSubClass_PostWindowProc);
                _SubClass = null;
                StopTextViewEvents();
                if (null != _Storage)
                {
                    _Storage.Dispose();
                    _Storage = null;
                }
                if (_Caret != null)
                    ((IDisposable)_Caret).Dispose();
                if (_Intellisense != null)
                    ((IDisposable)_Intellisense).Dispose();
                if (_Lines != null)
                    _Lines.Dispose();
                if (_Painter != null)
                    ((IDisposable)_Painter).Dispose();
                if (_Selection != null)
                    ((IDisposable)_Selection).Dispose();
                if (_TileCollection != null)
                {
                    _TileCollection.Clear();
                    _TileCollection = null;
                }
                _ActiveTile = null;
                _ActiveIssue = null;
                _VsCodeWindow = null;
                _VsTextView = null;
                _VsWindowFrame = null;
            }
        }
        #region Message Handlers
        /// <summary>
        /// Runs before the editor's window procedure; setting cancelDefault keeps the editor from
        /// seeing the message. Each input case maps its handler's MessageHandlingResult onto that
        /// flag.
        /// </summary>
        private void ehSubClass_PreWindowProc(IntPtr handle, WindowMessage message, IntPtr wparam, IntPtr lparam, ref IntPtr lresult, ref bool cancelDefault)
        {
            RECT rect;
            switch (message)
            {
                // Captures and pre-validates the update region; the paired painting step runs in
                // the post-window-proc handler.
                case WindowMessage.Paint:
                    HandlePreWMPaint();
                    break;
                case WindowMessage.SetCursor:
                    if (HandleWMSetCursor(lparam) == MessageHandlingResult.CancelDefault)
                        cancelDefault = true;
                    break;
                case WindowMessage.MouseMove:
                    if (HandleWMMouseMove(wparam, lparam) == MessageHandlingResult.CancelDefault)
                        cancelDefault = true;
                    break;
                case WindowMessage.ImeStartComposition:
                    // Only records whether IME composition is active; the message still reaches
                    // the editor.
                    SolriNex.TextViews.SetImeCompositionActive(true);
                    break;
                case WindowMessage.ImeEndComposition:
                    SolriNex.TextViews.SetImeCompositionActive(false);
                    break;
                // SysKeyDown is routed the same way, so Alt combinations reach the key handlers
                // too.
                case WindowMessage.KeyDown:
                case WindowMessage.SysKeyDown:
                    if (HandleWMKeyDown(wparam, lparam) == MessageHandlingResult.CancelDefault)
                        cancelDefault = true;
                    break;
                case WindowMessage.Char:
                    if (HandlePreWMChar(wparam) == MessageHandlingResult.CancelDefault)
                        cancelDefault = true;
                    break;
                case WindowMessage.LeftButtonDown:
                case WindowMessage.MiddleButtonDown:
                case WindowMessage.RightButtonDown:
                case WindowMessage.XButtonDown:
                    if (HandleWMButtonDown(wparam, lparam) == MessageHandlingResult.CancelDefault)
                        cancelDefault = true;
                    break;
                case WindowMessage.LeftButtonDoubleClick:
                case WindowMessage.MiddleButtonDoubleClick:
                case WindowMessage.RightButtonDoubleClick:
                case WindowMessage.XButtonDoubleClick:
                    if (HandleWMButtonDoubleClick(wparam, lparam) == MessageHandlingResult.CancelDefault)
                        cancelDefault = true;
                    break;
                case WindowMessage.LeftButtonUp:
                case WindowMessage.MiddleButtonUp:
                case WindowMessage.RightButtonUp:
                case WindowMessage.XButtonUp:
                    if (HandleWMButtonUp(wparam, lparam) == MessageHandlingResult.CancelDefault)
                        cancelDefault = true;
                    break;
                case WindowMessage.MouseWheel:
                    if (HandleWMMouseWheel(wparam, lparam) == MessageHandlingResult.CancelDefault)
                        cancelDefault = true;
                    break;
                // Only a change in client size invalidates the size-dependent caches and the
                // painter; a pure move keeps them.
                case WindowMessage.WindowPosChanged:
                    rect = Win32.NativeMethods.GetClientRect(_Handle);
                    if ((_OldHeight != rect.Height) || (_OldWidth != rect.Width))
                    {
                        _OldHeight = rect.Height;
                        _OldWidth = rect.Width;
                        InvalidateSizeData();
                        Painter.InvalidateData();
                    }
                    break;
                // WM_MOUSEHOVER and WM_MOUSELEAVE arrive because OnMouseMove keeps re-arming
                // TrackMouseEvent.
                case WindowMessage.MouseHover:
                    if (HandleWMMouseHover() == MessageHandlingResult.CancelDefault)
                        cancelDefault = true;
                    break;
                case WindowMessage.ImeChar:
                    if (HandlePreWMImeChar(wparam) == MessageHandlingResult.CancelDefault)
                        cancelDefault = true;
                    break;
                case WindowMessage.MouseLeave:
                    HandleWMMouseLeave();
                    break;
            }
            // WM_INVOKE is a registered value held in a static readonly field, not a constant, so
            // it cannot be a case label and is tested after the switch; the message is always
            // consumed here.
            if (message == WM_INVOKE)
            {
                InvokeMarshalledCallbacks();
                cancelDefault = true;
            }
        }
        /// <summary>
        /// Runs after the editor has handled the message: overlays are painted on top of what the
        /// editor drew, and characters are reported once the editor's own WM_CHAR or WM_IME_CHAR
        /// handling has returned.
        /// </summary>
        private void ehSubClass_PostWindowProc(IntPtr handle, WindowMessage message, IntPtr wparam, IntPtr lparam, ref IntPtr lresult)
        {
            switch (message)
            {
                case WindowMessage.Paint:
                    HandlePostWMPaint();
                    break;
                case WindowMessage.Char:
                    HandlePostWMChar(wparam);
                    break;
                case WindowMessage.ImeChar:
                    HandlePostWMImeChar(wparam);
                    break;
            }
        }
        /// <summary>
        /// Walks up the parent chain to the first window whose class name is DockingView; returns
        /// IntPtr.Zero when none is found, including when the start handle is already zero.
        /// </summary>
        private IntPtr GetDockingView(IntPtr handle)
        {
            while (handle != IntPtr.Zero)
            {
                if (Win32.NativeMethods.GetClassName(handle) == "DockingView")
                    break;
                handle = Win32.NativeMethods.GetParent(handle);
            }
            return handle;
        }
        /// <summary>
        /// Treats the view as hidden when it has no DockingView ancestor, or when windows above
        /// that ancestor in its parent's z-order cut its rectangle down to nothing. Example: a
        /// sibling above it with exactly the same rectangle subtracts to an empty rect, so the view
        /// counts as hidden and painting is skipped.
        /// </summary>
        private bool IsHidden()
        {
            var dockingView = GetDockingView(Handle);
            if (dockingView == IntPtr.Zero)
                return true;
            var rLeft = Win32.NativeMethods.GetWindowRect(dockingView);
            // The z-order walk starts at the topmost child of the docking view's parent and stops
            // on reaching the docking view, so only windows above it are subtracted.
            IntPtr parent = new IntPtr(Win32.NativeMethods.GetWindowLong(dockingView, WindowFieldOffset.Parent));
            IntPtr childWindow = Win32.NativeMethods.GetTopWindow(parent);
            for (; childWindow != dockingView && childWindow != IntPtr.Zero; childWindow = Win32.NativeMethods.GetWindow(childWindow, WindowRelationship.Next))
            {
                RECT rRight = RECT.Empty;
                // SubtractRect only trims when the remainder is still a rectangle, so a sibling
                // that overlaps just a corner leaves the rectangle unchanged; windows whose rect
                // cannot be read are skipped.
                if (Win32.NativeMethods.GetWindowRect(childWindow, ref rRight))
                {
                    rLeft = Win32.NativeMethods.SubtractRect(rLeft, rRight);
                    if (Win32.NativeMethods.IsRectEmpty(ref rLeft))
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Pushes the update region before the editor paints, lets the painter adjust a copy of it,
        /// then validates everything in the client area outside that copy, so the editor repaints
        /// only the part the painter kept.
        /// </summary>
        private void HandlePreWMPaint()
        {
            // The pairing with HandlePostWMPaint depends on both making the same IsHidden check,
            // so a push is matched by a pop.
            if (IsHidden())
                return;
            // Re-entrant painting is only logged; processing continues and the stack keeps each
            // nested region separate.
            if (Painter.IsValidatingClipRegion || Painter.IsPainting)
                TextViews.Log.SendStackTrace(TextViews.ImageType.Warning, "A WM_PAINT message has been fired for a text view while it was already " +
                    "handling a previous WM_PAINT message.");
            // The original update region stays on the stack for the post-paint step, which deletes
            // it.
            HRGN region = Win32.NativeMethods.GetUpdateRgn(this);
            _PaintRegionStack.Push(region);
            HRGN clip = HRGN.CreateEmpty();
            // Combining with an empty region in Copy mode duplicates the region, so the painter
            // can change clip without touching the saved one.
            Win32.NativeMethods.CombineRgn(clip, region, HRGN.Empty, RegionCombineMode.Copy);
            HRGN wideExcludeRgn = Win32.NativeMethods.CreateRectRgn(_Handle.ClientRect);
            try
            {
                try
                {
                    // A painter exception is logged and validation still runs with whatever clip
                    // holds.
                    Painter.DoValidateClipRegion(clip);
                }
                catch (Exception ex)
                {
                    TextViews.Log.SendException("Exception in call to Painter.DoValidateClipRegion(...);", ex);
                }
                // XOR with the whole client rect turns the kept area into its complement. Example:
                // if the painter keeps region B inside the client, the result is client minus B,
                // and validating that leaves only B for the editor to repaint.
                Win32.NativeMethods.CombineRgn(clip, clip, wideExcludeRgn, RegionCombineMode.Xor);
                Win32.NativeMethods.ValidateRgn(this, clip);
            }
            finally
            {
                // Only the temporary regions are freed here; the pushed region is owned by the
                // post-paint step.
                Win32.NativeMethods.DeleteObject(clip);
                Win32.NativeMethods.DeleteObject(wideExcludeRgn);
            }
        }
        /// <summary>
        /// Pops the region pushed by the matching pre-paint and lets the painter draw over the
        /// editor's output inside it, deleting the region whatever happens. The early returns skip
        /// the reset of _LastVertPixelsScrolled.
        /// </summary>
        private void HandlePostWMPaint()
        {
            if (IsHidden())
                return;
            // An empty stack means no matching pre-paint push; it is logged and nothing is
            // painted.
            if (_PaintRegionStack.Count == 0)
            {
                TextViews.Log.SendError("PaintRegionStack is empty.");
                return;
            }
            HRGN region = (HRGN)_PaintRegionStack.Pop();
            try
            {
                try
                {
                    Painter.DoPaint(region);
                }
                catch (Exception ex)
                {
                    TextViews.Log.SendException("Exception in call to Painter.DoPaint(...);", ex);
                }
            }
            finally
            {
                Win32.NativeMethods.DeleteObject(region);
            }
            _LastVertPixelsScrolled = 0;
        }
        /// <summary>
        /// Converts a character that arrived as a single ANSI byte to UTF-16 using the code page of
        /// the calling thread's keyboard layout. A value with any bit set in its high byte is taken
        /// as already wide and returned unchanged: 0x00E9 goes through the conversion, 0x0416 does
        /// not. On any exception the input is returned as is.
        /// </summary>
        private char GetUnicodeChar(char ch)
        {
            if ((ch & 0xff00) != 0)
                return ch;
            try
            {
                byte[] cbuf = { (byte)ch, 0 };
                StringBuilder dest = new StringBuilder();
                IntPtr hkb = Win32.NativeMethods.GetKeyboardLayout(0);
                // LOW WORD IS THE KEYBOARD LAYOUT, HI WORD = HANDLE
                int tmp = hkb.ToInt32();
                ushort kbl = (ushort)((uint)tmp & 0xffff);
                // USE IT TO GET A LOCALE ID (LCID)
                uint locale = Win32.NativeMethods.MAKELCID(kbl, (ushort)NlsSortingMethod.Default);
                StringBuilder codePage = new StringBuilder();
                // The default ANSI code page comes back as decimal digits in a buffer of at most 6
                // characters; Convert.ToUInt32 parses it and throws into the catch if the text is
                // not numeric.
                Win32.NativeMethods.GetLocaleInfo(locale, (uint)LocaleInformation.DefaultAnsiCodePage, codePage, 6);
                uint cp = Convert.ToUInt32(codePage.ToString());
                // Converts exactly one source byte into at most one UTF-16 unit, which is then
                // read from dest[0].
                Win32.NativeMethods.MultiByteToWideChar(cp, 0, cbuf, 1, dest, 1);
                ch = dest[0];
            }
            catch (Exception ex)
            {
                TextViews.Log.SendException(ex);
            }
            return ch;
        }
        /// <summary>
        /// The editor never receives a character that a subscriber cancels, and a separate
        /// cancelled event is raised for it. The IME variant below cancels without raising that
        /// event.
        /// </summary>
        /// <summary>
        /// A key pressed in the editor, with the modifiers held down, goes to the key handlers
        /// (the shortcut engine); a key they eat never reaches the editor.
        /// </summary>
        private MessageHandlingResult HandleWMKeyDown(IntPtr wparam, IntPtr lparam)
        {
            // Modifiers come from Control.ModifierKeys, the live keyboard state at this moment,
            // not from the message; lparam (repeat count and scan flags) is cut to its low 32
            // bits.
            KeyPressedEventArgs ea = new KeyPressedEventArgs((System.Windows.Forms.Keys)wparam.ToInt32() | System.Windows.Forms.Control.ModifierKeys, unchecked((int)lparam.ToInt64()));
            EventNexus.OnKeyPressed(ea);
            return ea.Eaten ? MessageHandlingResult.CancelDefault : MessageHandlingResult.DoDefault;
        }
        private MessageHandlingResult HandlePreWMChar(IntPtr wparam)
        {
            // The cast keeps only the low 16 bits of wparam as the character code.
            char ch = (char)wparam.ToInt32();
            ch = GetUnicodeChar(ch);
            if (OnCharacterTyping(ch))
            {
                EventNexus.OnEditorCharacterCancelled(new EditorCharacterCancelledEventArgs(this));
                return MessageHandlingResult.CancelDefault;
            }
            return MessageHandlingResult.DoDefault;
        }
        /// <summary>
        /// Reports the character through OnCharacterTyped once the editor's WM_CHAR handling has
        /// returned.
        /// </summary>
        private void HandlePostWMChar(IntPtr wparam)
        {
            char ch = (char)wparam.ToInt32();
            ch = GetUnicodeChar(ch);
            OnCharacterTyped(ch);
        }
        private MessageHandlingResult HandlePreWMImeChar(IntPtr wparam)
        {
            char ch = (char)wparam.ToInt32();
            ch = GetUnicodeChar(ch);
            if (OnCharacterTyping(ch))
            {
                return MessageHandlingResult.CancelDefault;
            }
            return MessageHandlingResult.DoDefault;
        }
        private void HandlePostWMImeChar(IntPtr wparam)
        {
            char ch = (char)wparam.ToInt32();
            ch = GetUnicodeChar(ch);
            OnCharacterTyped(ch);
        }
        private void HandleWMMouseLeave()
        {
            OnMouseLeave();
        }
        private MessageHandlingResult HandleWMMouseHover()
        {
            if (OnMouseHover())
                return MessageHandlingResult.CancelDefault;
            return MessageHandlingResult.DoDefault;
        }
        /// <summary>
        /// Client x and y are the low and high words of lparam; clicks is fixed at 1 and delta at 0
        /// for ordinary mouse messages, and the same mapping is used for button down, up and
        /// double-click.
        /// </summary>
        private MessageHandlingResult HandleWMMouseMove(IntPtr wparam, IntPtr lparam)
        {
            if (OnMouseMove(Win32.NativeMethods.TranslateMouseButtons(wparam), 1, 0, Logic.LO(lparam.ToInt32()), Logic.HI(lparam.ToInt32())))
                return MessageHandlingResult.CancelDefault;
            return MessageHandlingResult.DoDefault;
        }
        private MessageHandlingResult HandleWMButtonDoubleClick(IntPtr wparam, IntPtr lparam)
        {
            if (OnDoubleClick(Win32.NativeMethods.TranslateMouseButtons(wparam), 1, 0, Logic.LO(lparam.ToInt32()), Logic.HI(lparam.ToInt32())))
                return MessageHandlingResult.CancelDefault;
            return MessageHandlingResult.DoDefault;
        }
        private MessageHandlingResult HandleWMButtonDown(IntPtr wparam, IntPtr lparam)
        {
            if (OnMouseDown(Win32.NativeMethods.TranslateMouseButtons(wparam), 1, 0, Logic.LO(lparam.ToInt32()), Logic.HI(lparam.ToInt32())))
                return MessageHandlingResult.CancelDefault;
            return MessageHandlingResult.DoDefault;
        }
        private MessageHandlingResult HandleWMButtonUp(IntPtr wparam, IntPtr lparam)
        {
            if (OnMouseUp(Win32.NativeMethods.TranslateMouseButtons(wparam), 1, 0, Logic.LO(lparam.ToInt32()), Logic.HI(lparam.ToInt32())))
                return MessageHandlingResult.CancelDefault;
            return MessageHandlingResult.DoDefault;
        }
        /// <summary>
        /// The wheel delta is the high word of wparam and the button state comes from wparam as
        /// well; for WM_MOUSEWHEEL lparam holds screen coordinates, so the x and y passed on here
        /// are screen, not client, values.
        /// </summary>
        private MessageHandlingResult HandleWMMouseWheel(IntPtr wparam, IntPtr lparam)
        {
            if (OnMouseWheel(Win32.NativeMethods.TranslateMouseButtons(wparam), 1, Logic.HI(wparam.ToInt32()), Logic.LO(lparam.ToInt32()), Logic.HI(lparam.ToInt32())))
                return MessageHandlingResult.CancelDefault;
            return MessageHandlingResult.DoDefault;
        }
        /// <summary>
        /// For WM_SETCURSOR the low word of lparam is the hit-test code and the high word the mouse
        /// message that triggered it.
        /// </summary>
        private MessageHandlingResult HandleWMSetCursor(IntPtr lparam)
        {
            Win32.HitTestCode code = (Win32.HitTestCode)Logic.LO(lparam.ToInt32());
            Win32.WindowMessage message = (Win32.WindowMessage)Logic.HI(lparam.ToInt32());
            if (OnSetCursor(code, message))
                return MessageHandlingResult.CancelDefault;
            return MessageHandlingResult.DoDefault;
        }
        #endregion
        #region VsTextView Handlers
        private void ehTextViewEvents_ChangeScrollInfo(IVsTextView view, ScrollBarConstants bar, int minUnit, int maxUnits, int visibleUnits, int firstVisibleUnit)
        {
            // Notifications during font propagation are ignored entirely and leave all caches as
            // they are.
            if (SolriNex.VSSettings.FontsPropogating)
                return;
            _LastVertPixelsScrolled = 0;
            int amount = 0;
            switch (bar)
            {
                case ScrollBarConstants.Horizontal:
                    // An unchanged position on the bar means there is nothing to report.
                    if (firstVisibleUnit == _DisplayLeftColumn)
                        return;
                    amount = AverageCharWidth * (firstVisibleUnit - _DisplayLeftColumn);
                    break;
                case ScrollBarConstants.Vertical:
                    if (firstVisibleUnit == _DisplayTopLine)
                        return;
                    // A vertical scroll changes which buffer lines are shown, so top and bottom
                    // lines and the gutter are invalidated; a horizontal scroll leaves them alone.
                    InvalidateTopAndBottomLines();
                    amount = LineHeight * (firstVisibleUnit - _DisplayTopLine);
                    _LastVertPixelsScrolled = amount;
                    break;
            }
            // A bar value matching neither case still reaches here and is reported with an amount
            // of 0.
            _CoordinatesValid = false;
            OnScrolled(bar, amount);
        }
        /// <summary>
        /// The _HasFocus guard drops repeated kill-focus notifications; the view is deactivated
        /// before its document.
        /// </summary>
        private void ehTextViewEvents_KillFocus(IVsTextView view)
        {
            if (!_HasFocus)
                return;
            _HasFocus = false;
            EventNexus.OnTextViewDeactivated(this);
            EventNexus.OnTextDocumentDeactivated(TextDocument);
        }
        /// <summary>
        /// Same guard on gaining focus; the view is activated before its document.
        /// </summary>
        private void ehTextViewEvents_SetFocus(IVsTextView view)
        {
            if (_HasFocus)
                return;
            _HasFocus = true;
            EventNexus.OnTextViewActivated(this);
            EventNexus.OnTextDocumentActivated(TextDocument);
        }
        #endregion
        #region Marshalled Invoke
        /// <summary>
        /// One queued cross-thread call and its IAsyncResult. The wait handle exists only once
        /// someone asks for it, and Complete and the handle getter share a lock, so a handle
        /// created after completion starts signalled.
        /// </summary>
        private class InvokeCallbackEntry : IAsyncResult
        {
            private bool m_IsCompleted;
            /// <summary>
            /// Created lazily by AsyncWaitHandle and closed by the finalizer.
            /// </summary>
            private ManualResetEvent m_ResetEvent;
            /// <summary>
            /// A copy of the caller's argument array, so later changes to the caller's array do not
            /// reach the queued call.
            /// </summary>
            internal object[] m_Args;
            internal Exception m_Exception;
            internal Delegate m_Method;
            internal TextView m_Owner;
            internal object m_ReturnValue;
            /// <summary>
            /// True for Invoke and false for BeginInvoke; it decides whether an exception is also
            /// reported through Application.OnThreadException.
            /// </summary>
            internal bool m_Synchronous;
            public InvokeCallbackEntry(TextView owner, Delegate method, object[] args, bool synchronous)
            {
                m_Owner = owner;
                m_Method = method;
                m_Args = args;
                m_Synchronous = synchronous;
            }
            ~InvokeCallbackEntry()
            {
                if (m_ResetEvent != null)
                    m_ResetEvent.Close();
            }
            /// <summary>
            /// Setting the flag and signalling happen under the same lock as AsyncWaitHandle, so a
            /// waiter cannot create an unsignalled handle between the two and wait forever.
            /// </summary>
            public void Complete()
            {
                lock (this)
                {
                    m_IsCompleted = true;
                    if (m_ResetEvent != null)
                        m_ResetEvent.Set();
                }
            }
            #region IAsyncResult Members
            public object AsyncState
            {
                get { return null; }
            }
            public bool CompletedSynchronously
            {
                // True only for completed synchronous calls, even when a synchronous call ran on
                // the view thread on behalf of another thread.
                get { return m_IsCompleted && m_Synchronous; }
            }
            public WaitHandle AsyncWaitHandle
            {
                get
                {
                    lock (this)
                    {
                        if (m_ResetEvent == null)
                        {
                            m_ResetEvent = new System.Threading.ManualResetEvent(false);
                            if (m_IsCompleted)
                                m_ResetEvent.Set();
                        }
                        return m_ResetEvent;
                    }
                }
            }
            public bool IsCompleted
            {
                get { return m_IsCompleted; }
            }
            #endregion
        }
        /// <summary>
        /// Compares the thread that owns the editor window with the calling thread; InvokeRequired
        /// is its negation.
        /// </summary>
        private bool OnTextViewThread()
        {
            uint processID;
            uint remoteThreadID = Win32.NativeMethods.GetWindowThreadProcessId(_Handle, out processID);
            uint localThreadID = Win32.NativeMethods.GetCurrentThreadId();
            return remoteThreadID == localThreadID;
        }
        /// <summary>
        /// Drains the whole queue: each entry is dequeued under the lock but run outside it, so
        /// other threads can enqueue while a callback runs, and entries added meanwhile run in the
        /// same pass.
        /// </summary>
        private void InvokeMarshalledCallbacks()
        {
            InvokeCallbackEntry entry = null;
            lock (m_InvokeCallbackList)
            {
                if (m_InvokeCallbackList.Count > 0)
                    entry = (InvokeCallbackEntry)m_InvokeCallbackList.Dequeue();
            }
            while (entry != null)
            {
                // An entry with no delegate is dequeued without running.
                if (entry.m_Method != null)
                {
                    try
                    {
                        try
                        {
                            // EventHandler and MethodInvoker are called directly without
                            // reflection; an EventHandler gets this view as sender and
                            // EventArgs.Empty, ignoring any args, and other delegate types go
                            // through DynamicInvoke with the copied arguments.
                            if (entry.m_Method is System.EventHandler)
                            {
                                ((EventHandler)entry.m_Method)(entry.m_Owner, EventArgs.Empty);
                            }
                            else if (entry.m_Method is System.Windows.Forms.MethodInvoker)
                            {
                                ((MethodInvoker)entry.m_Method)();
                            }
                            else
                            {
                                entry.m_ReturnValue = entry.m_Method.DynamicInvoke(entry.m_Args);
                            }
                        }
                        catch (Exception ex)
                        {
                            // GetBaseException unwraps the TargetInvocationException that
                            // DynamicInvoke adds, so the caller sees the original error.
                            entry.m_Exception = ex.GetBaseException();
                        }
                    }
                    finally
                    {
                        // Completion is signalled before any error is reported, so a waiter is
                        // released first; an asynchronous call's error is reported through
                        // Application.OnThreadException here and rethrown again by EndInvoke.
                        entry.Complete();
                        if (entry.m_Exception != null && !entry.m_Synchronous)
                            Application.OnThreadException(entry.m_Exception);
                    }
                }
                lock (m_InvokeCallbackList)
                {
                    if (m_InvokeCallbackList.Count > 0)
                        entry = (InvokeCallbackEntry)m_InvokeCallbackList.Dequeue();
                    else
                        entry = null;
                }
            }
        }
        /// <summary>
        /// Queues the call, then either runs the queue now or posts WM_INVOKE so the view's thread
        /// runs it. Only a synchronous call made on the view's thread runs inline; a synchronous
        /// call from another thread blocks on the wait handle until the view thread has run it,
        /// then rethrows a stored exception or returns the result. Asynchronous calls return the
        /// entry itself as the IAsyncResult.
        /// </summary>
        private object MarshalledInvoke(Delegate method, object[] args, bool synchronous)
        {
            bool callbackNow = false;
            if (OnTextViewThread())
            {
                // If we're invoking synchronously on the dev-env's message pump,
                // then just call the callback inline...
                if (synchronous)
                    callbackNow = true;
                // Hmm, not sure how to handle async case here. If we callback now, then
                // we'll be messing up the async contract. If we don't callback now,
                // then we'll end up processing the message (and by consequence the callback)
                // on the control's thread, which is also wrong.
            }
            object[] argsCopy = null;
            if (args != null)
            {
                // Copies the array, so the caller may reuse it as soon as BeginInvoke returns.
                argsCopy = new object[args.Length];
                args.CopyTo(argsCopy, 0);
            }
            InvokeCallbackEntry entry = new InvokeCallbackEntry(this, method, argsCopy, synchronous);
            lock (m_InvokeCallbackList)
                m_InvokeCallbackList.Enqueue(entry);
            if (callbackNow)
            {
                // Runs every queued entry in order, so work posted earlier executes before this
                // one.
                InvokeMarshalledCallbacks();
            }
            else
            {
                // PostMessage returns at once; the callback runs when the view's message loop
                // dispatches WM_INVOKE to the subclassed window procedure.
                Win32.NativeMethods.PostMessage(_Handle, WM_INVOKE, IntPtr.Zero, IntPtr.Zero);
            }
            if (!synchronous)
                return entry;
            // IsCompleted is checked first, so an inline call never creates a wait handle.
            if (!entry.IsCompleted)
                entry.AsyncWaitHandle.WaitOne();
            if (entry.m_Exception != null)
                throw entry.m_Exception;
            return entry.m_ReturnValue;
        }
        /// <summary>
        /// FIFO of pending InvokeCallbackEntry objects shared by all threads; every access takes
        /// its lock.
        /// </summary>
        private Queue m_InvokeCallbackList = new Queue();
        #endregion
        /// <summary>
        /// Creating the sink advises the view's IVsTextViewEvents connection point, which routes
        /// scroll and focus notifications back here; the null check makes a repeat call a no-op.
        /// </summary>
        private void StartTextViewEvents()
        {
            if (_TextViewEvents != null)
                return;
            _TextViewEvents = new TextViewEventSink(this);
        }

        /// <summary>
        /// Disposing the sink unadvises it from the view.
        /// </summary>
        private void StopTextViewEvents()
        {
            if (_TextViewEvents == null)
                return;
            _TextViewEvents.Dispose();
            _TextViewEvents = null;
        }
        #region Cache Validators
        /// <summary>
        /// Takes both font handles from the shared settings, selects the regular one into the
        /// painter's DC just long enough to read its TEXTMETRIC, and restores the previous font. If
        /// GetTextMetrics fails the flag stays false, so the next font property read tries again,
        /// and EditorFontUpdated is not raised.
        /// </summary>
        private void CalcFonts()
        {
            lock (this)
            {
                _RegularFont = SolriNex.VSSettings.RegularFontHandle;
                _BoldFont = SolriNex.VSSettings.BoldFontHandle;
                TEXTMETRIC tm;
                var svHDC = Painter.HDC;
                IntPtr oldFont = svHDC.SelectObject(_RegularFont);
                try
                {
                    var hdc = Painter.HDC;
                    if (!Win32.NativeMethods.GetTextMetrics(hdc.Handle, out tm))
                    {
                        TextViews.Log.SendWin32Error(true);
                        return;
                    }
                    _AverageCharWidth = tm.tmAveCharWidth;
                }
                finally
                {
                    Painter.HDC.SelectObject(oldFont);
                }
                _FontsValid = true;
                // Listeners are notified only after a successful recalculation, while the lock is
                // still held.
                SolriNex.TextViews.EditorFontUpdated();
            }
        }
        /// <summary>
        /// The gutter runs from x 0 to the computed width over the full client height; e.g. text
        /// starting at x 40 gives a width of 39 and a rect of 0,0,39,height. An exception while
        /// building the rect yields Rectangle.Empty, and the flag is set either way, so that value
        /// stays until the next invalidation.
        /// </summary>
        private void CalcGutterRect()
        {
            int gutterWidth = GetGutterWidth();
            RECT clientRect = _Handle.ClientRect;
            try
            {
                _GutterRect = new Rectangle(0,  // always at the far left 
                    0,                          // always at the top
                    gutterWidth,
                    clientRect.Bottom);
            }
            catch
            {
                // Prevents frequent exceptions on startup
                TextViews.Log.SendError("Problem calculating gutter size. Top line = {0}", TopLine);
                _GutterRect = Rectangle.Empty;
            }
            _GutterValid = true;
        }
        /// <summary>
        /// Line height comes from the editor; the space width is measured with the regular or bold
        /// font as the plain-text setting says, through GetTextExtent(string).
        /// </summary>
        private void CalcMeasurements()
        {
            lock (this)
            {
                VsTextView.GetLineHeight(out _LineHeight);
                _SpaceWidth = GetTextExtent(" ").Width;
                _MeasurementsValid = true;
            }
        }
        /// <summary>
        /// Calculates line and column coordinates of text-view
        /// </summary>
        private void CalcCoordinates()
        {
            lock (this)
            {
                int dummy1;
                int dummy2;
                // NOTE: These functions call SCROLLINFO's "uPage" value "visible unit count." Normally (using Win32 API),
                //       these functions would be called SB_THUMBSIZE and Visible Unit Count, respectively. Both functions are
                //       designed to return "Column Count" when called by a horizontal scrollbar, "Line Count" when
                //       accessed from a vertical scroll bar.                
                _VsTextView.GetScrollInfo((int)ScrollBarConstants.Vertical, out dummy1, out dummy2, out _VisibleLineCount, out _DisplayTopLine);   // Lines
                // The horizontal first visible unit is a zero-based column; DisplayLeftColumn adds
                // one.
                _VsTextView.GetScrollInfo((int)ScrollBarConstants.Horizontal, out dummy1, out dummy2, out _VisibleColumnCount, out _DisplayLeftColumn);    // Columns
                _CoordinatesValid = true;
            }
        }
        private void CalcTopAndBottomLines()
        {
            Option<IVsTextLayer> layer = TextViewUtils.GetTopLayer(_VsTextView);
            // With no layer there is nothing to map; both lines become -1 and the flag stays
            // false.
            if (layer.IsNone)
            {
                _TopLine = -1;
                _BottomLine = -1;
                return;
            }

            IVsTextLayer topLayer = layer.Value;

            // The coordinates must be current because _DisplayTopLine and _VisibleLineCount are
            // read raw below.
            if (!_CoordinatesValid)
                CalcCoordinates();
            try
            {
                // Get the number of lines (in lineCount):
                int lineCount;
                int hr = topLayer.GetLineCount(out lineCount);
                if (HResult.Failed(hr))
                {
                    Diagnostics.TextViews.Log.SendStackTrace(TextViews.ImageType.Error, "Error raised while getting the number of display lines from the TextView.");
                    return;
                }

                // Correct for DisplayTopLine being possibly larger than lineCount.
                // (Happens when text is initially laid out with longer lines).
                // If we don't do this, VSPackage's LocalLineIndexToBase call, just below,
                // will raise an exception.
                if (_DisplayTopLine > lineCount)
                    _DisplayTopLine = lineCount - 1;

                // The clamp above writes into the cached _DisplayTopLine itself, so DisplayTopLine
                // reports the clamped value until the coordinates are recalculated.
                int baseLine;
                int dummy;
                hr = topLayer.LocalLineIndexToBase(_DisplayTopLine, 0, out baseLine, out dummy);
                if (HResult.Failed(hr))
                {
                    Diagnostics.TextViews.Log.SendStackTrace(TextViews.ImageType.Error, "Error raised while converting the top display line to a buffer line. Display line={0}, Display line count={1}", _DisplayTopLine, lineCount);
                    return;
                }
                _TopLine = baseLine + 1; // Convert from 0-Based result to 1-Based result 

                // Calculate the actual max line number (so we don't get an invalid _BottomLine):
                _BottomLine = _DisplayTopLine + _VisibleLineCount;
                // The visible count can reach past the last display line near the end of the text;
                // clamping keeps the index inside the layer.
                if (lineCount <= _BottomLine)
                    _BottomLine = lineCount - 1;

                // Get the buffer line for the display line (in _BottomLine):
                hr = topLayer.LocalLineIndexToBase(_BottomLine, 0, out baseLine, out dummy);
                if (HResult.Failed(hr))
                {
                    Diagnostics.TextViews.Log.SendStackTrace(TextViews.ImageType.Error, "Error raised while converting the bottom display line to a buffer line. Display line={0}, Display line count={1}", _BottomLine, lineCount);
                    return;
                }
                _BottomLine = baseLine + 1; // Convert from 0-Based result to 1-Based result 

                // Set only when both conversions succeeded.
                _TopAndBottomLinesValid = true;

            }
            catch (Exception e)
            {
                TextViews.Log.SendException("Exception raised while calculating the top and bottom buffer lines in view.", e);
            }
        }
        #endregion
        #region Private Helpers
        /// <summary>
        /// Takes the first line between the cached top and bottom lines that is not in a collapsed
        /// region and returns one less than the x where text at the left display column starts.
        /// Virtual space is added in whole columns: if display column 5 converts to an offset that
        /// maps back to column 3, then 2 times ColumnWidth pixels are added. Returns 0 with a
        /// warning when there is no document or no such line.
        /// </summary>
        private int GetGutterWidth()
        {
            if (TextDocument == null)
            {
                TextViews.Log.SendWarning("Call to GetGutterWidth with TextView having a null value for TextDocument (shut down?).");
                return 0;
            }
            int topLine, bottomLine;
            GetTopAndBottomLines(out topLine, out bottomLine);
            for (int i = topLine; i <= bottomLine; i++)
            {
                if (!Lines.InCollapsedRegion(i))
                {
                    //Calculate start point to support Virtual Space
                    int leftColumn = DisplayLeftColumn;
                    int offsetAtLeftDisplayColumn = TextDocument.TabColumnToOffset(i, leftColumn);
                    int columnAtLeftOffset = TextDocument.OffsetToTabColumn(i, offsetAtLeftDisplayColumn);
                    int virtualExtraColumns = leftColumn - columnAtLeftOffset;
                    int extraPixels = (virtualExtraColumns * ColumnWidth);
                    return GetPoint(i, offsetAtLeftDisplayColumn).X + extraPixels - 1;
                }
            }
            TextViews.Log.SendWarning("Improperly calculated gutter width");
            return 0;
        }
        private int GetLineWithMostCharacters(int startLine, int endLine, out int longestLineLength)
        {
            return GetLineWithMostCharacters(startLine, endLine, true, out longestLineLength);
        }
        /// <summary>
        /// Returns the line with the most characters from startLine to endLine inclusive, counting
        /// buffer characters without tab expansion and skipping hidden lines when visibleOnly is
        /// set. Ties keep the earliest line. Collapsed and empty lines count as length 0 and become
        /// the result only if nothing was chosen yet, so with all lines empty the first one wins;
        /// an empty range returns 0.
        /// </summary>
        private int GetLineWithMostCharacters(int startLine, int endLine, bool visibleOnly, out int longestLineLength)
        {
            longestLineLength = 0;
            int result = 0;
            for (int i = startLine; i <= endLine; i++)
            {
                if ((!visibleOnly) || (Lines.IsVisible(i)))
                {
                    if (Lines.InCollapsedRegion(i))
                    {
                        if (result == 0)
                            result = i;
                    }
                    else
                    {
                        int iLength = LengthOfLine(i);
                        if (iLength > longestLineLength)
                        {
                            longestLineLength = iLength;
                            result = i;
                        }
                        else if ((iLength == 0) && (result == 0))
                            result = i;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Depth-first search by command ID (NativeMethods.MenuCommand: the non-public "MenuID" where
        /// Windows Forms numbers the items), because TrackPopupMenuEx reports only the ID that was chosen.
        /// </summary>
        private MenuItem GetMenuItem(MenuItem menuItem, int id)
        {
            int menuId = Win32.NativeMethods.MenuCommand(menuItem);
            // An item that matches is returned before its children are searched, and the first
            // match in menu order wins.
            if (menuId == id)
                return menuItem;
            if (menuItem.MenuItems != null)
            {
                foreach (MenuItem subItem in menuItem.MenuItems)
                {
                    MenuItem matchedItem = GetMenuItem(subItem, id);
                    if (matchedItem != null)
                        return matchedItem;
                }
            }
            return null;
        }
        /// <summary>
        /// Same selection rules as GetLineWithMostCharacters, but each line is measured by the
        /// tab-expanded column reached at the end of its text, so tabs count by their expanded
        /// width; null, empty and collapsed lines become the result only if nothing was chosen yet.
        /// </summary>
        private int GetWidestLine(int startLine, int endLine, bool visibleOnly, out int longestLineLength)
        {
            int result = 0;
            longestLineLength = 0;
            for (int i = startLine; i <= endLine; i++)
            {
                if ((!visibleOnly) || (Lines.IsVisible(i)))
                {
                    string lineText = TextDocument.GetLine(i);
                    if ((lineText == null) || (lineText.Length == 0) || (Lines.InCollapsedRegion(i)))
                    {
                        if (result == 0)
                            result = i;
                    }
                    else
                    {
                        int lineWidth = TextDocument.OffsetToTabColumn(lineText, lineText.Length);
                        if (lineWidth > longestLineLength)
                        {
                            longestLineLength = lineWidth;
                            result = i;
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Asks the window frame for its IVsCodeWindow view interface and wraps the returned
        /// pointer as a managed reference; on failure the field stays null and VsCodeWindow tries
        /// again on its next read.
        /// </summary>
        private bool InitVsCodeWindow()
        {
            Guid guid = typeof(IVsCodeWindow).GUID;
            IntPtr ptrUnknown;
            int hr = VsWindowFrame.QueryViewInterface(ref guid, out ptrUnknown);
            if (HResult.Failed(hr))
                return false;
            _VsCodeWindow = MarshalEx.GetObjectForIUnknownAndRelease<IVsCodeWindow>(ptrUnknown);
            return _VsCodeWindow != null;
        }
        /// <summary>
        /// The frame comes from IVsTextViewEx.GetWindowFrame; on failure the field stays null, so
        /// the next VsWindowFrame read retries.
        /// </summary>
        private bool InitVsWindowFrame()
        {
            IVsTextViewEx viewEx = _VsTextView as IVsTextViewEx;
            object pWindow;
            int hr = viewEx.GetWindowFrame(out pWindow);
            if (HResult.Failed(hr))
                return false;
            _VsWindowFrame = pWindow as IVsWindowFrame;
            return _VsWindowFrame != null;
        }
        /// <summary>
        /// Asks the top layer, if it is a hiding layer, to expand whatever hides the zero-based
        /// span; a failure is logged with the span shown one-based.
        /// </summary>
        private void MakeSpanVisible(TextSpan span)
        {
            IVsTextHidingLayerModule module = GetTextHidingLayerModule();
            if (module == null)
                return;
            int hr = module.MakeBaseSpanVisible(new TextSpan[] { span });
            if (HResult.Failed(hr))
                TextViews.Log.SendErrorWithStackTrace("Could not make span visible: {0,1}->{2,3}.", span.iStartLine + 1, span.iStartIndex + 1, span.iEndLine + 1, span.iEndIndex + 1);
        }
        /// <summary>
        /// Dispose sets _VsTextView to null, so null here means the view has been disposed.
        /// </summary>
        private void ValidateVsTextView()
        {
            if (_VsTextView == null)
                throw new ObjectDisposedException("_VsTextView");
        }
        private void ResetMouseMoveCoordinates()
        {
            _MouseIsOutsideWindow = true;
            _LastMouseMoveX = -99999;
            _LastMouseMoveY = -99999;
        }
        /// <summary>
        /// Reads the text inside a zero-based span from the view's buffer; returns null, after
        /// logging, if either COM call fails.
        /// </summary>
        private string TextFromSpan(TextSpan span)
        {
            IVsTextLines lines;
            int hr = _VsTextView.GetBuffer(out lines);
            if (HResult.Failed(hr))
            {
                TextViews.Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned from IVsTextView.GetBuffer().", hr);
                return null;
            }
            string textResult;
            hr = lines.GetLineText(span.iStartLine, span.iStartIndex,
                span.iEndLine, span.iEndIndex, out textResult);
            if (HResult.Failed(hr))
            {
                TextViews.Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned from IVsTextLines.GetLineText().", hr);
                textResult = null;
            }
            return textResult;
        }
        /// <summary>
        /// Turns a zero-based span into the one-based SourceRange used elsewhere; e.g. span
        /// (0,4)-(0,9) becomes (1,5)-(1,10).
        /// </summary>
        private SourceRange SourceRangeFromSpan(TextSpan span)
        {
            return new SourceRange(
                span.iStartLine + 1,
                span.iStartIndex + 1,
                span.iEndLine + 1,
                span.iEndIndex + 1);
        }
        /// <summary>
        /// Fetches the property category with the fixed GUID from the view; returns null after
        /// logging when the view lacks the category container interface or the lookup fails.
        /// </summary>
        private IVsTextEditorPropertyContainer GetPropertyContainer()
        {
            IVsTextEditorPropertyCategoryContainer container = VsTextView as IVsTextEditorPropertyCategoryContainer;
            if (container == null)
            {
                TextViews.Log.SendError("Could not get IVsTextEditorPropertyCategoryContainer from text view.");
                return null;
            }
            Guid guidMasterSetting = new Guid("D1756E7C-B7FD-49a8-B48E-87B14A55655A");
            IVsTextEditorPropertyContainer properties;
            int result = container.GetPropertyCategory(ref guidMasterSetting, out properties);
            if (HResult.Failed(result))
            {
                TextViews.Log.SendError("Could not get master settings IVsTextEditorPropertyContainer from text view.");
                return null;
            }
            return properties;
        }
        /// <summary>
        /// Falls back to defaultValue when the container is missing or the read fails; a successful
        /// read is cast directly to bool.
        /// </summary>
        private bool GetBooleanProperty(VSEDITPROPID id, bool defaultValue)
        {
            IVsTextEditorPropertyContainer props = GetPropertyContainer();
            if (props == null)
                return defaultValue;
            object objID;
            int hr = props.GetProperty(id, out objID);
            if (!HRESULT.Succeeded(hr))
            {
                TextViews.Log.SendError("Problem getting property value on text view.");
                return defaultValue;
            }
            return (bool)objID;
        }
        /// <summary>
        /// Failures are only logged; the caller is not told.
        /// </summary>
        private void SetBooleanProperty(VSEDITPROPID id, bool value)
        {
            IVsTextEditorPropertyContainer props = GetPropertyContainer();
            if (props == null)
                return;
            int hr = props.SetProperty(id, value);
            if (!HRESULT.Succeeded(hr))
                TextViews.Log.SendError("Problem setting property value on text view.");
        }
        /// <summary>
        /// Builds the closed outline used by HighlightCode. With forceRectangle it is the box from
        /// firstRect's top-left to secondRect's bottom-right. Otherwise it is an eight-point shape
        /// for a multi-line range: from the start of the first line right to the editor edge, down
        /// to the top of the last line, left to the end of that line, down to its bottom, left to
        /// the gutter edge, up to the bottom of the first line, and back to the start.
        /// </summary>
        private GraphicsPath BuildHighlightPath(Rectangle firstRect, Rectangle secondRect, bool forceRectangle)
        {
            Point[] points;
            if (forceRectangle)
            {
                points = new Point[4];
                points[0] = new Point(firstRect.Left, firstRect.Top);
                points[1] = new Point(secondRect.Right - 1, firstRect.Top);
                points[2] = new Point(secondRect.Right - 1, secondRect.Bottom - 1);
                points[3] = new Point(firstRect.Left, secondRect.Bottom - 1);
            }
            else
            {
                int gutterWidth = GutterWidth; // This caches the results. Don't cache points produced by calling other methods between now and when we use them.
                int editorWidth = Width;
                int lineHeight = LineHeight;
                // Despite its name this is a y value, the top of the last line; e.g. a last-line
                // rect bottom of 200 with line height 16 gives 184.
                int secondRight = secondRect.Bottom - lineHeight;
                int firstTop = firstRect.Top + lineHeight;
                points = new Point[8];
                points[0] = new Point(firstRect.Left, firstRect.Top);
                points[1] = new Point(editorWidth - 1, firstRect.Top);
                points[2] = new Point(editorWidth - 1, secondRight);
                points[3] = new Point(secondRect.Right, secondRight);
                points[4] = new Point(secondRect.Right, secondRect.Bottom - 1);
                points[5] = new Point(gutterWidth, secondRect.Bottom - 1);
                points[6] = new Point(gutterWidth, firstTop);
                points[7] = new Point(firstRect.Left, firstTop);
            }
            byte[] types = GetPointTypes(points);
            return new GraphicsPath(points, types);
        }
        /// <summary>
        /// The first point starts the figure, middle ones are line segments and the last also
        /// closes the subpath, so four points give Start, Line, Line, Line with CloseSubpath; a
        /// single point gets only Start.
        /// </summary>
        private byte[] GetPointTypes(Point[] points)
        {
            byte[] types = new byte[points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                if (i == 0)
                    types[i] = (byte)PathPointType.Start;
                else if (i == (points.Length - 1))
                    types[i] = (byte)(PathPointType.Line | PathPointType.CloseSubpath);
                else
                    types[i] = (byte)PathPointType.Line;
            }
            return types;
        }
        /// <summary>
        /// Normalizes two text positions into a rectangle and adds one line height at the bottom so
        /// the lower line's own height is included. Example: (100,48) and (40,16) with LineHeight
        /// 16 give x 40, y 16, width 60, height 48.
        /// </summary>
        private Rectangle PointsToRect(Point point1, Point point2)
        {
            int left = Math.Min(point1.X, point2.X);
            int top = Math.Min(point1.Y, point2.Y);
            int right = Math.Max(point1.X, point2.X);
            int bottom = Math.Max(point1.Y, point2.Y) + LineHeight;
            return new Rectangle(
                left,
                top,
                right - left,
                bottom - top);
        }
        #endregion
        #region Event Args Objects
        /// <summary>
        /// Each of these lazily creates its reusable argument object; the handlers call the
        /// property once and then use the backing field directly, which is non-null from then on.
        /// </summary>
        protected internal EditorMouseEventArgs EditorMouseDoubleClickArgs
        {
            get
            {
                if (_EditorMouseDoubleClickArgs == null)
                    _EditorMouseDoubleClickArgs = new EditorMouseEventArgs();
                return _EditorMouseDoubleClickArgs;
            }
        }
        protected internal EditorMouseEventArgs EditorMouseDownArgs
        {
            get
            {
                if (_EditorMouseDownArgs == null)
                    _EditorMouseDownArgs = new EditorMouseEventArgs();
                return _EditorMouseDownArgs;
            }
        }
        protected internal EditorEventArgs EditorMouseEnterArgs
        {
            get
            {
                if (_EditorMouseEnterArgs == null)
                    _EditorMouseEnterArgs = new EditorEventArgs();
                return _EditorMouseEnterArgs;
            }
        }
        protected internal EditorEventArgs EditorMouseHoverArgs
        {
            get
            {
                if (_EditorMouseHoverArgs == null)
                    _EditorMouseHoverArgs = new EditorEventArgs();
                return _EditorMouseHoverArgs;
            }
        }
        protected internal EditorEventArgs EditorMouseLeaveArgs
        {
            get
            {
                if (_EditorMouseLeaveArgs == null)
                    _EditorMouseLeaveArgs = new EditorEventArgs();
                return _EditorMouseLeaveArgs;
            }
        }
        protected internal EditorMouseEventArgs EditorMouseMoveArgs
        {
            get
            {
                if (_EditorMouseMoveArgs == null)
                    _EditorMouseMoveArgs = new EditorMouseEventArgs();
                return _EditorMouseMoveArgs;
            }
        }
        protected internal EditorMouseEventArgs EditorMouseUpArgs
        {
            get
            {
                if (_EditorMouseUpArgs == null)
                    _EditorMouseUpArgs = new EditorMouseEventArgs();
                return _EditorMouseUpArgs;
            }
        }
        protected internal EditorMouseEventArgs EditorMouseWheelArgs
        {
            get
            {
                if (_EditorMouseWheelArgs == null)
                    _EditorMouseWheelArgs = new EditorMouseEventArgs();
                return _EditorMouseWheelArgs;
            }
        }
        #endregion
        #region Cached State
        /// <summary>
        /// All three font properties share CalcFonts, so reading any one of them refreshes all
        /// three.
        /// </summary>
        protected internal int AverageCharWidth
        {
            get
            {
                if (!_FontsValid)
                    CalcFonts();
                return _AverageCharWidth;
            }
        }
        protected internal IntPtr BoldFont
        {
            get
            {
                if (!_FontsValid)
                    CalcFonts();
                return _BoldFont;
            }
        }
        protected internal IntPtr RegularFont
        {
            get
            {
                if (!_FontsValid)
                    CalcFonts();
                return _RegularFont;
            }
        }
        protected internal Rectangle GutterRect
        {
            get
            {
                if (!_GutterValid)
                    CalcGutterRect();
                return _GutterRect;
            }
        }
        #endregion
        #region Internal Use
        /// <summary>
        /// A font change affects every cached value, including line height and the gutter.
        /// </summary>
        internal void FontChanged()
        {
            InvalidateAllData();
        }
        /// <summary>
        /// Only clears flags; values are recomputed by the next property read, so calling this
        /// often is cheap.
        /// </summary>
        internal void InvalidateAllData()
        {
            _CoordinatesValid = false;
            _MeasurementsValid = false;
            _FontsValid = false;
            _GutterValid = false;
            _TopAndBottomLinesValid = false;
        }
        /// <summary>
        /// Fonts and measurements survive a resize; scroll coordinates, the gutter and the top and
        /// bottom lines do not.
        /// </summary>
        internal void InvalidateSizeData()
        {
            _CoordinatesValid = false;
            _GutterValid = false;
            _TopAndBottomLinesValid = false;
        }
        /// <summary>
        /// The gutter is invalidated with the lines because GetGutterWidth measures from the top
        /// visible lines.
        /// </summary>
        internal void InvalidateTopAndBottomLines()
        {
            _TopAndBottomLinesValid = false;
            _GutterValid = false;
        }
        /// <summary>
        /// Counted lock: only the first nested call locks the painter, and the matching last
        /// UnlockPainter unlocks it; e.g. Lock, Lock, Unlock leaves the painter locked with a count
        /// of 1.
        /// </summary>
        internal void LockPainter()
        {
            _PainterLockCount++;
            if (_PainterLockCount == 1)
                Painter.Lock();
        }
        internal void UnlockPainter()
        {
            UnlockPainter(true);
        }
        /// <summary>
        /// On the final unlock every cache is invalidated before the painter resumes, so it works
        /// from freshly computed values.
        /// </summary>
        internal void UnlockPainter(bool invalidate)
        {
            _PainterLockCount--;
            if (_PainterLockCount == 0)
            {
                InvalidateAllData();
                Painter.Unlock(invalidate);
            }
        }
        #endregion
        #region Event Handlers
        /// <summary>
        /// Fills the shared arguments, raises the typing event, reads Cancel, and calls
        /// SetValues(null) on the shared object before returning the cancel flag.
        /// </summary>
        private bool OnCharacterTyping(char character)
        {
            _EditorCharacterTypingArgs.SetValues(this, character);
            EventNexus.OnEditorCharacterTyping(_EditorCharacterTypingArgs);
            bool cancel = _EditorCharacterTypingArgs.Cancel;
            _EditorCharacterTypingArgs.SetValues(null);
            return cancel;
        }
        private void OnCharacterTyped(char character)
        {
            _EditorCharacterTypedArgs.SetValues(this, character);
            EventNexus.OnEditorCharacterTyped(_EditorCharacterTypedArgs);
            _EditorCharacterTypedArgs.SetValues(null);
        }
        /// <summary>
        /// A tile under the point gets the event first; if it cancels, true is returned at once
        /// without raising the EventNexus event and without clearing the arguments. Otherwise
        /// subscribers see it too, and their Cancel decides the result.
        /// </summary>
        internal bool OnDoubleClick(MouseButtons button, int clicks, int delta, int x, int y)
        {
            EditorMouseDoubleClickArgs.SetValues(this, button, clicks, delta, x, y);
            Tile tile = GetTileAt(_EditorMouseDoubleClickArgs.X, _EditorMouseDoubleClickArgs.Y);
            if (tile != null)
            {
                tile.OnDoubleClick(_EditorMouseDoubleClickArgs);
                if (_EditorMouseDoubleClickArgs.Cancel)
                    return true;
            }
            EventNexus.OnEditorMouseDoubleClick(_EditorMouseDoubleClickArgs);
            bool result = _EditorMouseDoubleClickArgs.Cancel;
            _EditorMouseDoubleClickArgs.ClearValues();
            return result;
        }
        /// <summary>
        /// Returns the first issue in the view whose on-screen rectangle contains the point, using
        /// GetRectangleFromRange, which widens multi-line ranges to the full text width; null when
        /// there is no issue service or no hit.
        /// </summary>
        private CodeIssue GetIssueAt(int x, int y)
        {
            if (SolriNex.Issues == null)
                return null;
            Point controlPoint = new Point(x, y);
            foreach (CodeIssue issue in SolriNex.Issues.GetIssuesInView(this))
            {
                Rectangle underlineRectangle = GetRectangleFromRange(issue.Range);
                if (underlineRectangle.Contains(controlPoint))
                    return issue;
            }
            return null;
        }
        private void SetActiveIssue(int x, int y)
        {
            _ActiveIssue = GetIssueAt(x, y);
        }
        /// <summary>
        /// Tiles see every set-cursor message first, and the active tile and issue are updated even
        /// when a tile cancels; only an uncancelled message reaches EventNexus subscribers.
        /// </summary>
        internal bool OnSetCursor(Win32.HitTestCode code, Win32.WindowMessage message)
        {
            _EditorSetCursorArgs.SetValues(this, code, message);
            TileSetCursor(_EditorSetCursorArgs);   // Needs to know about all mouse positions...
            SetActiveIssue(_EditorSetCursorArgs.X, _EditorSetCursorArgs.Y);
            bool cancel = _EditorSetCursorArgs.Cancel;
            if (!cancel)
            {
                EventNexus.OnEditorSetCursor(_EditorSetCursorArgs);
                cancel = _EditorSetCursorArgs.Cancel;
            }
            _EditorSetCursorArgs.SetValues(null);
            return cancel;
        }
        /// <summary>
        /// Scrolling moves content under the mouse, so the active tile is dropped with a full
        /// invalidate and the active issue cleared before subscribers get the pixel amount.
        /// </summary>
        internal void OnScrolled(Win32.ScrollBarConstants bar, int pixels)
        {
            _EditorScrolledArgs.SetValues(this, bar, pixels);
            if (_ActiveTile != null)
            {
                Invalidate();
                _ActiveTile = null;
            }
            _ActiveIssue = null;
            EventNexus.OnEditorScrolled(_EditorScrolledArgs);
            _EditorScrolledArgs.ClearValues();
        }
        /// <summary>
        /// Subscriber exceptions are logged rather than allowed back into the window procedure.
        /// </summary>
        internal void OnMouseEnter()
        {
            try
            {
                EditorMouseEnterArgs.SetValues(this);
                EventNexus.OnEditorMouseEnter(EditorMouseEnterArgs);
                EditorMouseEnterArgs.ClearValues();
            }
            catch (Exception ex)
            {
                TextViews.Log.SendException("Exception thrown in call to OnMouseEnter.", ex);
            }
        }
        /// <summary>
        /// Resetting the sentinel makes the next move raise OnMouseEnter; only the leaving tile's
        /// bounds are invalidated.
        /// </summary>
        internal void OnMouseLeave()
        {
            ResetMouseMoveCoordinates();
            EditorMouseLeaveArgs.SetValues(this);
            EventNexus.OnEditorMouseLeave(EditorMouseLeaveArgs);
            EditorMouseLeaveArgs.ClearValues();
            if (_ActiveTile != null)
            {
                Invalidate(_ActiveTile.Bounds);
                _ActiveTile = null;
            }
            _ActiveIssue = null;
        }
        /// <summary>
        /// Set by hover subscribers through CancelMouseHover; OnMouseHover clears it before raising
        /// and returns its value, which cancels the editor's WM_MOUSEHOVER handling.
        /// </summary>
        private bool _CancelMouseHover;
        [Browsable(false)]
        public bool CancelMouseHover
        {
            get { return _CancelMouseHover; }
            set { _CancelMouseHover = value; }
        }
        internal bool OnMouseHover()
        {
            _CancelMouseHover = false;
            EditorMouseHoverArgs.SetValues(this);
            EventNexus.OnEditorMouseHover(EditorMouseHoverArgs);
            EditorMouseHoverArgs.ClearValues();
            return _CancelMouseHover;
        }
        /// <summary>
        /// Records whether the last button-down that got past the tiles was the right button, so
        /// the next button-up raises the context-menu-showing event.
        /// </summary>
        private bool _RightMouseButtonDown;
        internal bool OnMouseDown(MouseButtons button, int clicks, int delta, int x, int y)
        {
            EditorMouseDownArgs.SetValues(this, button, clicks, delta, x, y);
            Tile tile = GetTileAt(_EditorMouseDownArgs.X, _EditorMouseDownArgs.Y);
            if (tile != null)
            {
                tile.OnMouseDown(_EditorMouseDownArgs);
                if (_EditorMouseDownArgs.Cancel)
                    return true;
            }
            EventNexus.OnEditorMouseDown(EditorMouseDownArgs);
            bool result = _EditorMouseDownArgs.Cancel;
            _EditorMouseDownArgs.ClearValues();
            _RightMouseButtonDown = button == MouseButtons.Right;
            return result;
        }
        /// <summary>
        /// A move to the same coordinates returns true, which cancels the editor's handling; e.g.
        /// two WM_MOUSEMOVE messages at (120,40) in a row raise the event once. The first move
        /// after a leave raises OnMouseEnter before the move event, and every new position re-arms
        /// TrackMouseEvent.
        /// </summary>
        internal bool OnMouseMove(MouseButtons button, int clicks, int delta, int x, int y)
        {
            if (x == _LastMouseMoveX && y == _LastMouseMoveY)
                return true;
            _LastMouseMoveX = x;
            _LastMouseMoveY = y;
            if (_MouseIsOutsideWindow)
            {
                _MouseIsOutsideWindow = false;
                OnMouseEnter();
            }
            EditorMouseMoveArgs.SetValues(this, button, clicks, delta, x, y);
            EventNexus.OnEditorMouseMove(EditorMouseMoveArgs);
            bool result = _EditorMouseMoveArgs.Cancel;
            _EditorMouseMoveArgs.ClearValues();
            _TrackMouseEventRequestArgs.Window = _Handle;
            Win32.NativeMethods.TrackMouseEvent(ref _TrackMouseEventRequestArgs);
            return result;
        }
        /// <summary>
        /// The wheel is not routed to tiles; only EventNexus subscribers can cancel it.
        /// </summary>
        internal bool OnMouseWheel(MouseButtons button, int clicks, int delta, int x, int y)
        {
            EditorMouseWheelArgs.SetValues(this, button, clicks, delta, x, y);
            EventNexus.OnEditorMouseWheel(EditorMouseWheelArgs);
            bool result = _EditorMouseWheelArgs.Cancel;
            _EditorMouseWheelArgs.ClearValues();
            return result;
        }
        /// <summary>
        /// The context-menu-showing event follows the mouse-up of any button when the preceding
        /// down was the right button, and fires whether or not a subscriber cancelled the up.
        /// </summary>
        internal bool OnMouseUp(MouseButtons button, int clicks, int delta, int x, int y)
        {
            EditorMouseUpArgs.SetValues(this, button, clicks, delta, x, y);
            EventNexus.OnEditorMouseUp(EditorMouseUpArgs);
            bool result = _EditorMouseUpArgs.Cancel;
            _EditorMouseUpArgs.ClearValues();
            if (_RightMouseButtonDown)
            {
                EventNexus.OnEditorContextMenuShowing(new EditorContextMenuShowingEventArgs(this));
                _RightMouseButtonDown = false;
            }
            return result;
        }
        #endregion
        #region Tiles
        /// <summary>
        /// Hit-tests the tiles at the cursor point, switches the active tile (raising leave and
        /// enter), then lets the new tile handle the cursor.
        /// </summary>
        private void TileSetCursor(EditorSetCursorEventArgs ea)
        {
            Tile tile = GetTileAt(ea.X, ea.Y);
            SetActiveTile(tile);
            if (tile != null)
                tile.OnSetCursor(ea);
        }
        /// <summary>
        /// A no-op when the tile is unchanged, so enter and leave fire only on a real change; the
        /// old tile leaves before the new one enters.
        /// </summary>
        internal void SetActiveTile(Tile newTile)
        {
            if (_ActiveTile == newTile)
                return;
            if (_ActiveTile != null)
                _ActiveTile.OnMouseLeave();
            if (newTile != null)
                newTile.OnMouseEnter();
            _ActiveTile = newTile;
        }
        public Tile ActiveTile
        {
            get { return _ActiveTile; }
        }
        /// <summary>
        /// Null is ignored; the tile is bound to this view before it joins the collection.
        /// </summary>
        public void AddTile(Tile tile)
        {
            if (tile != null)
            {
                tile.SetTextView(this);
                _TileCollection.Add(tile);
            }
        }
        /// <summary>
        /// Takes client coordinates, as the mouse handlers supply.
        /// </summary>
        public Tile GetTileAt(int x, int y)
        {
            return _TileCollection.Find(x, y);
        }
        #endregion Tiles
        #region Internal Use: Miscellaneous
        /// <summary>
        /// Null when there is no top layer or that layer does not support hiding text.
        /// </summary>
        internal IVsTextHidingLayerModule GetTextHidingLayerModule()
        {
            Option<IVsTextLayer> layer = TextViewUtils.GetTopLayer(_VsTextView);
            if (layer.IsNone)
                return null;
            return layer.Value as IVsTextHidingLayerModule;
        }
        internal void EnableSubClass()
        {
            if (_SubClass == null)
                return;
            _SubClass.Enable();
        }
        internal void DisableSubClass()
        {
            if (_SubClass == null)
                return;
            _SubClass.Disable();
        }
        #endregion Internal Use: Miscellaneous
        #region Internal Use: Properties
        /// <summary>
        /// Throws ObjectDisposedException after Dispose and returns null when the view has no
        /// buffer.
        /// </summary>
        internal IVsTextLines Buffer
        {
            get
            {
                ValidateVsTextView();
                Option<IVsTextLines> lines = TextViewUtils.GetBuffer(_VsTextView);
                if (lines.IsNone)
                    return null;
                return lines.Value;
            }
        }
        internal TextViewPainter Painter
        {
            get
            {
                if (_Painter == null)
                    _Painter = new TextViewPainter(this);
                return _Painter;
            }
        }
        /// <summary>
        /// True while any LockPainter call is still outstanding.
        /// </summary>
        internal bool IsSubclassLocked
        {
            get
            {
                return _PainterLockCount > 0;
            }
        }
        /// <summary>
        /// Resolved through the window frame on the first successful read; a failed lookup is
        /// retried on later reads.
        /// </summary>
        internal IVsCodeWindow VsCodeWindow
        {
            get
            {
                if (_VsCodeWindow == null)
                    InitVsCodeWindow();
                return _VsCodeWindow;
            }
        }
        /// <summary>
        /// Plain COM casts that yield null when the view does not implement the interface.
        /// </summary>
        internal IVsCompoundAction VsCompoundAction
        {
            get { return _VsTextView as IVsCompoundAction; }
        }
        internal IVsFindTarget VsFindTarget
        {
            get { return _VsTextView as IVsFindTarget; }
        }
        public IVsLayeredTextView VsLayeredTextView
        {
            get { return _VsTextView as IVsLayeredTextView; }
        }
        internal IVsTextView VsTextView
        {
            get
            {
                ValidateVsTextView();
                return _VsTextView;
            }
        }
        internal IVsWindowFrame VsWindowFrame
        {
            get
            {
                if (_VsWindowFrame == null)
                    InitVsWindowFrame();
                return _VsWindowFrame;
            }
        }
        #endregion
        #region IWin32Window Interface implementation
        /// <summary>
        /// Raw window handle for IWin32Window; the native helpers that take this object use it.
        /// </summary>
        public IntPtr Handle
        {
            get { return _Handle.Handle; }
        }
        public static TextView Active { get { return SolriNex.TextViews.Active; } }
        public static TextView FromHandle(Win32.HWND aHandle) { return SolriNex.TextViews.FromHandle(aHandle); }
        /// <summary>
        /// A window counts as an edit view when its immediate parent's class name is VsEditPane;
        /// the comparison is case-sensitive.
        /// </summary>
        public static bool IsValidEditView(Win32.HWND aHandle)
        {
            Win32.HWND parentHandle = aHandle.ParentHandle;
            if (parentHandle.IsEmpty)
                return false;
            return string.Compare(parentHandle.ClassName, "VsEditPane", false) == 0;
        }
        #endregion
        #region Properties
        /// <summary>
        /// Read under the lock so a concurrent reader never sees a half-updated pair; recomputed on
        /// demand, and -1 when there is no text layer.
        /// </summary>
        public int BottomLine
        {
            get
            {
                lock (this)
                {
                    if (!_TopAndBottomLinesValid)
                        CalcTopAndBottomLines();
                    return _BottomLine;
                }
            }
        }
        /// <summary>
        /// Queried from the window on every read, not cached.
        /// </summary>
        public Rectangle Bounds { get { return (Rectangle)Win32.NativeMethods.GetClientRect(this); } }
        public TextViewCaret Caret
        {
            get
            {
                if (_Caret == null)
                {
                    _Caret = new TextViewCaret(this);
                }
                return _Caret;
            }
        }
        public int ColumnWidth { get { return SpaceWidth; } }
        /// <summary>
        /// One-based bottom display line computed as zero-based top plus visible count plus one and
        /// not clamped to the line count; e.g. top 10 with 40 visible lines gives 51.
        /// </summary>
        internal int DisplayBottomLine
        {
            get
            {
                if (!_CoordinatesValid)
                    CalcCoordinates();
                return _DisplayTopLine + _VisibleLineCount + 1;
            }
        }
        /// <summary>
        /// One-based, so a zero-based scroll column of 0 reads as 1.
        /// </summary>
        public int DisplayLeftColumn
        {
            get
            {
                if (!_CoordinatesValid)
                    CalcCoordinates();
                return _DisplayLeftColumn + 1;
            }
        }
        internal int DisplayTopLine
        {
            get
            {
                if (!_CoordinatesValid)
                    CalcCoordinates();
                return _DisplayTopLine + 1;
            }
        }
        public LanguageElement FileNode
        {
            get { return SolriNex.Source.GetFileNode(TextDocument); }
        }
        public Graphics Graphics { get { return Painter.Graphics; } }
        /// <summary>
        /// Width of the cached gutter rect, recomputed when the gutter flag has been cleared.
        /// </summary>
        public int GutterWidth { get { return GutterRect.Width; } }
        /// <summary>
        /// Read live from the editor on every call and zero-based, unlike the cached, one-based
        /// DisplayLeftColumn.
        /// </summary>
        public int HorizontalScrollPosition
        {
            get
            {
                int minUnit;
                int maxUnits;
                int visibleColumnCount;
                int displayLeftColumn;
                VsTextView.GetScrollInfo((int)ScrollBarConstants.Horizontal, out minUnit, out maxUnits, out visibleColumnCount, out displayLeftColumn);
                return displayLeftColumn;
            }
            set
            {
                VsTextView.SetScrollPosition((int)ScrollBarConstants.Horizontal, value);
            }
        }
        public int Height { get { return _Handle.ClientRect.Height; } }
        public TextViewIntellisense Intellisense
        {
            get
            {
                if (_Intellisense == null)
                    _Intellisense = new TextViewIntellisense(this);
                return _Intellisense;
            }
        }
        /// <summary>
        /// IsFocused also requires that the editor window holds keyboard focus at this moment.
        /// </summary>
        public bool IsActive { get { return SolriNex.TextViews.Active == this; } }
        public bool IsFocused { get { return SolriNex.TextViews.Active == this && Win32.NativeMethods.GetFocus() == _Handle; } }
        /// <summary>
        /// With no code window the view counts as primary; a failing GetPrimaryView throws through
        /// ThrowOnError.
        /// </summary>
        public bool IsPrimaryView
        {
            get
            {
                IVsCodeWindow window = VsCodeWindow;
                if (window == null)
                    return true;
                IVsTextView primary;
                ((HRESULT)window.GetPrimaryView(out primary)).ThrowOnError();
                return primary == _VsTextView;
            }
        }
        /// <summary>
        /// Errors here return false instead of throwing.
        /// </summary>
        public bool IsSecondaryView
        {
            get
            {
                IVsCodeWindow window = VsCodeWindow;
                if (window == null)
                    return false;
                IVsTextView primary;
                if (((HRESULT)window.GetSecondaryView(out primary)).IsError)
                    return false;
                return primary == _VsTextView;
            }
        }
        /// <summary>
        /// A view is split when its code window reports a secondary view.
        /// </summary>
        public bool IsSplit
        {
            get
            {
                IVsCodeWindow window = VsCodeWindow;
                if (window == null)
                    return false;
                IVsTextView secondary;
                return ((HRESULT)window.GetSecondaryView(out secondary)).IsOK && (secondary != null);
            }
        }
        public int LineHeight
        {
            get
            {
                if (!_MeasurementsValid)
                    CalcMeasurements();
                return _LineHeight;
            }
        }
        public TextViewLines Lines
        {
            get
            {
                if (_Lines == null)
                    _Lines = new TextViewLines(this);
                return _Lines;
            }
        }
        public Rectangle ScreenBounds { get { return (Rectangle)Win32.NativeMethods.GetWindowRect(this); } }
        public TextViewSelection Selection
        {
            get
            {
                if (_Selection == null)
                    _Selection = new TextViewSelection(this);
                return _Selection;
            }
        }
        public int SpaceWidth
        {
            get
            {
                if (!_MeasurementsValid)
                    CalcMeasurements();
                return _SpaceWidth;
            }
        }
        public DocumentStorage Storage
        {
            get
            {
                if (_Storage == null)
                    _Storage = new DocumentStorage();
                return _Storage;
            }
        }
        /// <summary>
        /// Tab size for the buffer's language service; -1 when there is no buffer or its language
        /// GUID cannot be read.
        /// </summary>
        public int TabSize
        {
            get
            {
                Option<IVsTextLines> bufferLines = TextViewUtils.GetBuffer(this.VsTextView);
                if (bufferLines.IsNone)
                    return -1;
                IVsTextBuffer textBuffer = bufferLines.Value;
                Guid langServiceID;
                int hr = textBuffer.GetLanguageServiceID(out langServiceID);
                if (HResult.Failed(hr))
                    return -1;
                return SolriNex.VSSettings.GetTabSize(langServiceID);
            }
        }
        /// <summary>
        /// Resolved from the buffer on every read, not cached; null when there is no buffer or no
        /// matching document.
        /// </summary>
        public TextDocument TextDocument
        {
            get
            {
                Option<IVsTextLines> bufferLines = TextViewUtils.GetBuffer(this.VsTextView);
                if (bufferLines.IsNone)
                    return null;
                IVsTextBuffer textBuffer = bufferLines.Value;
                return SolriNex.Documents.FindTextDocument(textBuffer);
            }
        }

        public TileCollection TileCollection
        {
            get { return _TileCollection; }
        }
        public int TopLine
        {
            get
            {
                lock (this)
                {
                    if (!_TopAndBottomLinesValid)
                        CalcTopAndBottomLines();
                    return _TopLine;
                }
            }
        }
        /// <summary>
        /// Live zero-based first visible display line; the setter scrolls the editor directly.
        /// </summary>
        public int VerticalScrollPosition
        {
            get
            {
                int minUnit;
                int maxUnits;
                int visibleLineCount;
                int displayTopLine;
                VsTextView.GetScrollInfo((int)ScrollBarConstants.Vertical, out minUnit, out maxUnits, out visibleLineCount, out displayTopLine);
                return displayTopLine;
            }
            set
            {
                VsTextView.SetScrollPosition((int)ScrollBarConstants.Vertical, value);
            }
        }
        public int VisibleColumnCount
        {
            get
            {
                if (!_CoordinatesValid)
                    CalcCoordinates();
                return _VisibleColumnCount;
            }
        }
        public int VisibleLineCount
        {
            get
            {
                if (!_CoordinatesValid)
                    CalcCoordinates();
                return _VisibleLineCount;
            }
        }
        public int Width { get { return _Handle.ClientRect.Width; } }
        /// <summary>
        /// Read and written through the view's property container; a read returns false when the
        /// container or value is unavailable.
        /// </summary>
        public bool VirtualSpace
        {
            get { return GetBooleanProperty(VSEDITPROPID.VSEDITPROPID_ViewLangOpt_VirtualSpace, false); }
            set { SetBooleanProperty(VSEDITPROPID.VSEDITPROPID_ViewLangOpt_VirtualSpace, value); }
        }
        public bool WordWrap
        {
            get { return GetBooleanProperty(VSEDITPROPID.VSEDITPROPID_ViewLangOpt_WordWrap, false); }
            set { SetBooleanProperty(VSEDITPROPID.VSEDITPROPID_ViewLangOpt_WordWrap, value); }
        }
        #endregion
        #region Methods
        public void AttachObject(string name, object value)
        {
            Storage.AttachObject(name, value);
        }
        /// <summary>
        /// Converts the one-based line to zero-based and centres one line; any result other than
        /// S_OK, including a success code such as S_FALSE, is logged.
        /// </summary>
        public void CenterLine(int line)
        {
            int hr = VsTextView.CenterLines(line - 1, 1);
            if (hr != DevExpress.SolriNex.Win32.HRESULT.S_OK)
                TextViews.Log.SendError("Could not center line in this TextView.");
        }
        public void CenterLines(int startLine, int lineCount)
        {
            int hr = VsTextView.CenterLines(startLine - 1, lineCount);
            if (hr != DevExpress.SolriNex.Win32.HRESULT.S_OK)
                TextViews.Log.SendError("Could not center lines in this TextView.");
        }
        /// <summary>
        /// Draws with whatever font and colors are already selected into hdc through the editor's
        /// text-out service; the text is passed as UTF-16 code units, and null text passes an empty
        /// array.
        /// </summary>
        public int DrawString(HDC hdc, string text, Point point)
        {
            ushort[] wtext;
            if (text != null)
                wtext = Array.ConvertAll<char, ushort>(text.ToCharArray(), Convert.ToUInt16);
            else
                wtext = new ushort[0];
            Microsoft.VisualStudio.OLE.Interop.RECT[] cliprect = new Microsoft.VisualStudio.OLE.Interop.RECT[1];
            return VisualStudioServices.VsTextOut.VsTextOut(hdc.Handle, wtext.Length, wtext, 0, point.X, point.Y, cliprect);
        }
        /// <summary>
        /// Selects hfont, switches to a transparent background and the given color, draws, then
        /// restores mode and color; on a failed HRESULT it returns false before restoring them, and
        /// only the font is restored in every case.
        /// </summary>
        public bool DrawString(HDC hdc, string text, Point point, IntPtr hfont, Color color)
        {
            IntPtr oldFont = hdc.SelectObject(hfont);	// use the font
            try
            {
                DevExpress.SolriNex.Win32.BackgroundMode bgMode = hdc.BackgroundMode;
                Color foreColor = hdc.TextColor;
                hdc.BackgroundMode = DevExpress.SolriNex.Win32.BackgroundMode.Transparent;
                hdc.TextColor = color;
                int hr = DrawString(hdc, text, point);
                if (HResult.Failed(hr))
                {
                    TextViews.Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) value returned from IVsTextOut.VsTextOut().", hr);
                    return false;
                }
                hdc.BackgroundMode = bgMode;
                hdc.TextColor = foreColor;
                return true;
            }
            finally
            {
                hdc.SelectObject(oldFont);	// replace the original font
            }
        }
        /// <summary>
        /// Copies the Graphics clip into the HDC so GDI drawing honours it; the region handle can
        /// be deleted right after SelectClipRgn because the DC keeps its own copy.
        /// </summary>
        public void DrawString(Graphics graphics, string text, Point point, IntPtr hfont, Color color)
        {
            Region saveClip = graphics.Clip;
            HRGN hrgn = (HRGN)saveClip.GetHrgn(graphics);
            HDC hdc = (HDC)graphics.GetHdc();
            try
            {
                Win32.NativeMethods.SelectClipRgn(hdc, hrgn);
                Win32.NativeMethods.DeleteObject(hrgn);
                DrawString(hdc, text, point, hfont, color);
            }
            finally
            {
                graphics.ReleaseHdc(hdc);
            }
        }
        /// <summary>
        /// Creates a GDI font from the managed Font for this one call and deletes it afterwards.
        /// </summary>
        public void DrawString(Graphics graphics, string text, Point point, Font font, Color color)
        {
            IntPtr hfont = font.ToHfont();
            try
            {
                DrawString(graphics, text, point, hfont, color);
            }
            finally
            {
                Win32.NativeMethods.DeleteObject(hfont);
            }
        }
        public void DrawString(string text, Point point, Font font, Color color)
        {
            IntPtr hfont = font.ToHfont();
            try
            {
                DrawString(text, point, hfont, color);
            }
            finally
            {
                Win32.NativeMethods.DeleteObject(hfont);
            }
        }
        /// <summary>
        /// Draws on the painter's cached DC; if that fails, the painter's data is invalidated and
        /// the draw retried once on a fresh DC.
        /// </summary>
        public void DrawString(string text, Point point, IntPtr hfont, Color color)
        {
            if (!DrawString(Painter.HDC, text, point, hfont, color))
            {
                TextViews.Log.SendWarning("A problem occurred while calling TextView.DrawString. Trying again with a new HDC...");
                Painter.InvalidateData();
                DrawString(Painter.HDC, text, point, hfont, color);
            }
        }
        public void EnsureLineOffsetIsVisible(int line, int offset)
        {
            EnsureSpanIsVisible(line, offset, line, offset);
        }
        public void EnsureLineOffsetsVisible(SourcePoint point)
        {
            EnsureLineOffsetIsVisible(point.Line, point.Offset);
        }
        /// <summary>
        /// Scrolls the editor until the one-based span is shown; unlike MakeVisible it does not
        /// expand hidden text first.
        /// </summary>
        public void EnsureSpanIsVisible(int startLine, int startOffset, int endLine, int endOffset)
        {
            TextSpan span = new TextSpan();
            span.iStartLine = startLine - 1;
            span.iStartIndex = startOffset - 1;
            span.iEndLine = endLine - 1;
            span.iEndIndex = endOffset - 1;
            VsTextView.EnsureSpanVisible(span);
        }
        public void EnsureSpanIsVisible(SourcePoint startPoint, SourcePoint endPoint)
        {
            EnsureSpanIsVisible(startPoint.Line, startPoint.Offset, endPoint.Line, endPoint.Offset);
        }
        public void EnsureSpanIsVisible(SourceRange sourceRange)
        {
            EnsureSpanIsVisible(sourceRange.Top.Line, sourceRange.Top.Offset, sourceRange.Bottom.Line, sourceRange.Bottom.Offset);
        }
        /// <summary>
        /// Compares against the cached buffer top and bottom lines; when those are -1 (no layer),
        /// any positive line counts as offscreen.
        /// </summary>
        public bool IsOffscreen(int line)
        {
            return ((line < TopLine) || (line > BottomLine));
        }
        public bool IsOnScreen(int line)
        {
            return ((line >= TopLine) && (line <= BottomLine));
        }
        /// <summary>
        /// Sets only Win32 keyboard focus; SetExplicitFocus goes through the editor instead.
        /// </summary>
        public void SetFocus()
        {
            Win32.NativeMethods.SetFocus(Handle);
        }
        public void SetExplicitFocus()
        {
            VsTextView.SendExplicitFocus();
        }


        /// <summary>
        /// Same mapping as the bottom half of CalcTopAndBottomLines, computed fresh without
        /// touching the cached _BottomLine; -1 on any failure.
        /// </summary>
        public int GetBottomLine()
        {
            Option<IVsTextLayer> layer = TextViewUtils.GetTopLayer(_VsTextView);
            if (layer.IsNone)
                return -1;
            IVsTextLayer topLayer = layer.Value;
            if (topLayer == null)
                return -1;

            if (!_CoordinatesValid)
                CalcCoordinates();

            // Get the number of lines (in lineCount):
            Option<int> lineCountOption = TextLayerUtils.GetLineCount(topLayer);
            if (lineCountOption.IsNone)
                return -1;

            int lineCount = lineCountOption.Value;

            // Calculate the actual max line number (so we don't get an invalid _BottomLine):
            int displayBottomLine = _DisplayTopLine + _VisibleLineCount;
            if (lineCount <= displayBottomLine)
                displayBottomLine = lineCount - 1;

            // Get the buffer line for the display line (in _BottomLine):
            Option<DevExpress.ZenmeRix.Common.Tuple<int, int>> baseLineResult = TextLayerUtils.LocalLineIndexToBase(topLayer, displayBottomLine, 0);
            if (baseLineResult.IsNone)
                return -1;

            int baseLine = baseLineResult.Value.Value1;
            return baseLine + 1; // Convert from 0-Based result to 1-Based result 
        }

        /// <summary>
        /// Returns the Eol type for the specified line
        /// </summary>
        /// <param name="lineNumber">line number (one based)</param>
        public EolType GetEolType(int lineNumber)
        {
            // The buffer takes zero-based lines; a known result is cast by number, so the two EOL
            // enums must keep matching values.
            Option<EOLTYPE> eolTypeOption = TextBufferUtils.GetEolType(this.Buffer, lineNumber - 1);
            if (eolTypeOption.IsNone)
                return EolType.Unknown;

            return (EolType)eolTypeOption.Value;
        }

        public int LineOffsetToLineNumber(int displayLineOffset)
        {
            int result = -1;
            Option<IVsTextLayer> layer = TextViewUtils.GetTopLayer(_VsTextView);
            if (layer.IsNone)
                return result;
            IVsTextLayer topLayer = layer.Value;
            if (topLayer == null)
                return result;
            int topDisplayLine = DisplayTopLine + displayLineOffset;
            topDisplayLine--; // Convert to 0-based...

            if (displayLineOffset > 0)
            {
                Option<int> lineCountOption = TextLayerUtils.GetLineCount(topLayer);
                if (lineCountOption.IsNone)
                    return -1;

                int lineCount = lineCountOption.Value; // (in lineCount):
                                                       // Calculate the actual min / max line number (so we don't get an invalid index):
                if (lineCount <= topDisplayLine)
                    topDisplayLine = lineCount - 1;
            }
            else if (topDisplayLine < 0)
                topDisplayLine = 0;

            Option<DevExpress.ZenmeRix.Common.Tuple<int, int>> baseLineResult = TextLayerUtils.LocalLineIndexToBase(topLayer, topDisplayLine, 0);
            if (baseLineResult.IsNone)
                return -1;

            int baseLine = baseLineResult.Value.Value1;
            return baseLine + 1; // Convert from 0-Based result to 1-Based result 
        }

        public void SetTopLine(int lineNumber)
        {
            VsTextView.SetTopLine(lineNumber - 1);
        }
        public void GetVerticalScrollInfo(int bar, out int minUnit, out int maxUnit, out int visibleLineCount, out int firstVisibleUnit)
        {
            VsTextView.GetScrollInfo((int)ScrollBarConstants.Vertical, out minUnit, out maxUnit, out visibleLineCount, out firstVisibleUnit);
        }
        public void GetHorizontalScrollInfo(int bar, out int minUnit, out int maxUnit, out int visibleLineCount, out int firstVisibleUnit)
        {
            VsTextView.GetScrollInfo((int)ScrollBarConstants.Horizontal, out minUnit, out maxUnit, out visibleLineCount, out firstVisibleUnit);
        }
        public Bitmap GetImage(Rectangle rect)
        {
            return SolriNex.Graphics.GetImageFromWindow(Handle, rect);
        }
        /// <summary>
        /// Returns the x of column 1 on the first line between top and bottom whose position the
        /// editor can report, or 0 if none; errors are not logged because the silent bool GetPoint
        /// overload is used.
        /// </summary>
        public int GetLeftMarginOffset()
        {
            for (int i = TopLine; i <= BottomLine; i++)
            {
                Point p;
                if (GetPoint(i, 1, out p))
                    return p.X;
            }
            return 0;
        }
        /// <summary>
        /// Conversts a client pixel location to line/column position.
        /// </summary>
        public void GetLineAndColumn(Point clientPoint, out int lineNumber, out int column)
        {
            // Integer division turns the y pixel into display lines below the top; e.g. y 50 with
            // line height 16 is offset 3.
            lineNumber = LineOffsetToLineNumber(clientPoint.Y / LineHeight);
            // x minus the left margin over the column width, plus one, is a one-based tab column,
            // converted to an offset next; e.g. x 95, margin 25 and width 7 give column 11.
            int tmpColumn = (((clientPoint.X - GetLeftMarginOffset()) / ColumnWidth)) + 1;
            column = TextDocument.TabColumnToOffset(lineNumber, tmpColumn);
        }
        public void GetLineAndColumnUnderMouse(out int lineNumber, out int column)
        {
            // Cursor.Position is in screen coordinates, so it is converted to client coordinates
            // first.
            Point mousePosition = Cursor.Position;
            Point clientPosition = ToClientPoint(mousePosition);
            GetLineAndColumn(clientPosition, out lineNumber, out column);
        }
        public SourcePoint GetSourcePointUnderMouse()
        {
            int line;
            int offset;
            GetLineAndColumnUnderMouse(out line, out offset);
            return new SourcePoint(line, offset);
        }
        public LanguageElement GetLanguageElementUnderMouse()
        {
            int line;
            int offset;
            GetLineAndColumnUnderMouse(out line, out offset);
            return SolriNex.Source.GetNodeAt(line, offset);
        }
        #region GetLongestLine
        public int GetLongestLine(int startLine, int endLine)
        {
            return GetLongestLine(startLine, endLine, false);
        }
        public int GetLongestLine(int startLine, int endLine, bool expandTabs)
        {
            int dummy;
            return GetLongestLine(startLine, endLine, expandTabs, out dummy);
        }
        public int GetLongestLine(int startLine, int endLine, out int longestLineLength)
        {
            return GetLongestLine(startLine, endLine, false, out longestLineLength);
        }
        public int GetLongestLine(int startLine, int endLine, bool expandTabs, out int longestLineLength)
        {
            return GetLongestLine(startLine, endLine, expandTabs, true, out longestLineLength);
        }
        /// <summary>
        /// expandTabs chooses tab-expanded widths (GetWidestLine) or raw character counts; the
        /// shorter overloads default to no expansion and to visible lines only.
        /// </summary>
        public int GetLongestLine(int startLine, int endLine, bool expandTabs, bool visibleOnly, out int longestLineLength)
        {
            if (expandTabs)
                return GetWidestLine(startLine, endLine, visibleOnly, out longestLineLength);
            else
                return GetLineWithMostCharacters(startLine, endLine, visibleOnly, out longestLineLength);
        }
        public int GetLongestLine(SourceRange range)
        {
            return GetLongestLine(range, false);
        }
        public int GetLongestLine(SourceRange range, bool expandTabs)
        {
            int longestLineLength;
            return GetLongestLine(range, expandTabs, out longestLineLength);
        }
        public int GetLongestLine(SourceRange range, out int longestLineLength)
        {
            return GetLongestLine(range, false, out longestLineLength);
        }
        public int GetLongestLine(SourceRange range, bool expandTabs, out int longestLineLength)
        {
            return GetLongestLine(range, expandTabs, true, out longestLineLength);
        }
        public int GetLongestLine(SourceRange range, bool expandTabs, bool visibleOnly, out int longestLineLength)
        {
            // Only the range's line numbers are used; its offsets are ignored.
            return GetLongestLine(range.Top.Line, range.Bottom.Line, expandTabs, visibleOnly, out longestLineLength);
        }
        #endregion GetLongestLine
        public object GetObject(string name)
        {
            return Storage.GetObject(name);
        }
        /// <summary>
        /// Convert text coordinates in a view within virtual space into the non-virtual values,
        /// i.e. when offset is past the actual end of the line
        /// </summary>
        public void ConvertToNonVirtualCoordinates(ref int line, ref int virtualOffset)
        {
            ValidateVsTextView();
            int nearestLine;
            int nearestOffset;
            // GetNearestPosition yields a buffer position and a virtual-space count;
            // GetLineAndColumn turns that position back into a line and real column, which drops
            // the virtual part, and both results are then made one-based.
            _VsTextView.GetNearestPosition(line - 1, virtualOffset - 1, out nearestLine, out nearestOffset);
            _VsTextView.GetLineAndColumn(nearestLine, out line, out virtualOffset);
            line = line + 1;
            virtualOffset = virtualOffset + 1;
        }
        public SourcePoint GetNonVirtualCoordinates(int line, int virtualOffset)
        {
            int _line = line;
            int _virtualOffset = virtualOffset;
            ConvertToNonVirtualCoordinates(ref _line, ref _virtualOffset);
            return new SourcePoint(_line, _virtualOffset);
        }
        public SourcePoint GetNonVirtualCoordinates(SourcePoint point)
        {
            return GetNonVirtualCoordinates(point.Line, point.Offset);
        }
        /// <summary>
        /// Equivalent of GetNearestPosition
        /// </summary>
        public SourcePoint GetNearestVisibleSourcePoint(SourcePoint point)
        {
            return GetNearestVisibleSourcePoint(point.Line, point.Offset);
        }
        /// <summary>
        /// Equivalent of GetNearestPosition
        /// </summary>
        public SourcePoint GetNearestVisibleSourcePoint(int line, int offset)
        {
            // If the point is already visible it is returned as is. Otherwise virtual positions
            // are pulled back to real text, the buffer position is mapped into the top layer with
            // DLI_CLOSEST so a hidden point snaps to the nearest shown one, and that is mapped
            // back to a one-based buffer point; SourcePoint.Empty on any failure.
            ValidateVsTextView();
            if (LineOffsetIsVisible(line, offset))
                return new SourcePoint(line, offset);

            Option<IVsTextLines> bufferLines = TextViewUtils.GetBuffer(_VsTextView);
            if (bufferLines.IsNone)
                return SourcePoint.Empty;

            IVsTextLayer bufferLayer = bufferLines.Value as IVsTextLayer;
            if (bufferLayer == null)
            {
                TextViews.Log.SendError("Could not QI buffer for IVsTextLayer");
                return SourcePoint.Empty;
            }

            if (InVirtualSpace(line, offset))
                // MakeVisible expects line offsets not positions
                ConvertToNonVirtualCoordinates(ref line, ref offset);

            Option<IVsTextLayer> layer = TextViewUtils.GetTopLayer(_VsTextView);
            if (layer.IsNone)
                return SourcePoint.Empty;

            IVsTextLayer topLayer = layer.Value;
            int localLine = line - 1;
            int localOffset = offset - 1;
            Option<DevExpress.ZenmeRix.Common.Tuple<int, int>> layerLineResult = TextLayerUtils.DeeperLayerLineIndexToLocal(topLayer, DeeperLayerLineIndexToLocalFlags.DLI_CLOSEST, bufferLayer, localLine, localOffset);
            if (layerLineResult.IsNone)
                return SourcePoint.Empty;

            int topLayerLine, topLayerOffset;
            layerLineResult.Value.GetValues(out topLayerLine, out topLayerOffset);

            Option<DevExpress.ZenmeRix.Common.Tuple<int, int>> baseLineResults = TextLayerUtils.LocalLineIndexToBase(topLayer, topLayerLine, topLayerOffset);
            if (baseLineResults.IsNone)
                return SourcePoint.Empty;

            int globalLine, globalOffset;
            baseLineResults.Value.GetValues(out globalLine, out globalOffset);

            return new SourcePoint(globalLine + 1, globalOffset + 1);
        }
        /// <summary>
        /// Returns the other pane of a split: the secondary view when this is not it, otherwise the
        /// primary; null when not split or a lookup fails. The result comes from the shared
        /// registry by window handle.
        /// </summary>
        public TextView GetOtherView()
        {
            IVsCodeWindow window = VsCodeWindow;
            if (window == null)
                return null;
            IVsTextView secondary;
            HRESULT hr = (HRESULT)window.GetSecondaryView(out secondary);
            if (hr.IsError || (secondary == null))
                return null;
            if (secondary != _VsTextView)
                return SolriNex.TextViews[(HWND)secondary.GetWindowHandle()];
            hr = (HRESULT)window.GetPrimaryView(out secondary);
            if (hr.IsError || (secondary == null))
                return null;
            return SolriNex.TextViews[(HWND)secondary.GetWindowHandle()];
        }
        private static void LogGetPointErrors(int hRetVal, int line, int virtualOffset)
        {
            switch (hRetVal)
            {
                case E_POINTTEXTLINE:
                    TextViews.Log.SendErrorWithStackTrace("TextView.GetPoint(): Could not retrieve client-point of text location {0},{1} because it is hidden.", line, virtualOffset);
                    break;
                case unchecked(DevExpress.ZenmeRix.Win32.HResult.E_INVALIDARG):
                    TextViews.Log.SendErrorWithStackTrace("TextView.GetPoint(): Could not retrieve client-point of text location {0},{1} because one or both of coordinates is invalid.", line, virtualOffset);
                    break;
                default:
                    TextViews.Log.SendErrorWithStackTrace("TextView.GetPoint(): Could not retrieve client-point of text location {0},{1}. An HRESULT of {2} was returned.", line, virtualOffset, DevExpress.ZenmeRix.Win32.HResult.GetDisplayName(hRetVal));
                    break;
            }
        }
        public Option<Point> GetPointSafe(int line, int virtualOffset)
        {
            return TextViewUtils.GetPointOfLineColumn(VsTextView, line - 1, virtualOffset - 1);
        }
        /// <summary>
        /// Failure is logged and returns GraphicServices.InvalidPoint, which callers such as
        /// GetScreenPoint compare against.
        /// </summary>
        public Point GetPoint(int line, int virtualOffset)
        {
            // line, virtualOffset are one-based
            POINT[] points = new POINT[1];
            int hRetVal = VsTextView.GetPointOfLineColumn(line - 1, virtualOffset - 1, points);
            // hresult can be a coordinate invalid or hidden, happens when parameters are past end of line
            if (HResult.Failed(hRetVal))
            {
                LogGetPointErrors(hRetVal, line, virtualOffset);
                return GraphicServices.InvalidPoint;
            }
            POINT result = points[0];
            return new Point(result.x, result.y);
        }
        public bool GetPoint(int line, int virtualOffset, out Point point)
        {
            return GetPoint(line, virtualOffset, false, out point);
        }
        /// <summary>
        /// Same lookup with failure reported through the return value; logging is opt-in, so the
        /// overload without logErrors stays silent.
        /// </summary>
        public bool GetPoint(int line, int virtualOffset, bool logErrors, out Point point)
        {
            // line, virtualOffset are one-based
            POINT[] points = new POINT[1];
            int hRetVal = VsTextView.GetPointOfLineColumn(line - 1, virtualOffset - 1, points);
            if (HResult.Succeeded(hRetVal))
            {
                POINT result = points[0];
                point = new Point(result.x, result.y);
                return true;
            }
            point = GraphicServices.InvalidPoint;
            if (logErrors)
                LogGetPointErrors(hRetVal, line, virtualOffset);
            return false;
        }
        public Point GetPoint(SourcePoint point)
        {
            return GetPoint(point.Line, point.Offset);
        }
        public bool GetPoint(SourcePoint point, out Point result)
        {
            return GetPoint(point.Line, point.Offset, out result);
        }
        public Point GetPoint(TextPoint point)
        {
            if (point == null)
                throw new ArgumentNullException("point");
            return GetPoint(point.Line, point.LineCharOffset);
        }
        public bool GetPoint(TextPoint point, out Point result)
        {
            return GetPoint(point.Line, point.LineCharOffset, out result);
        }
        public Point GetPoint(DocPoint docPoint)
        {
            Point basePoint;
            if (GetPoint(docPoint, out basePoint))
                return basePoint;
            return Point.Empty;
        }
        /// <summary>
        /// Adds the fractional cell position to the cell's corner: 0.5 of a column width of 8 adds
        /// 4 pixels, and 0.25 of a line height of 16 adds 4.
        /// </summary>
        public bool GetPoint(DocPoint point, out Point result)
        {
            Point basePoint = Point.Empty;
            if (!GetPointFromLineAndColumn(point.Row, point.Column, out basePoint))
            {
                result = Point.Empty;
                return false;
            }
            result = new Point(
                basePoint.X + (int)(point.PercentageOfColumnWidth * ColumnWidth),
                basePoint.Y + (int)(point.PercentageOfRowHeight * LineHeight));
            return true;
        }
        /// <summary>
        /// This method determines which line in range is the longest, then caluculates and 
        /// returns the client point of the range's first line, located at the end the range.
        /// </summary>
        public Point GetPointAtEndOfLongestLine(SourceRange sourceRange)
        {
            int lineNumber;
            return GetPointAtEndOfLongestLine(sourceRange, out lineNumber);
        }
        /// <summary>
        /// This method determines which line in range is the longest, then caluculates and 
        /// returns the client point of the range's first line, located at the end the range.
        /// </summary>
        /// <param name="lLineNumber">Line containing the longest line in range.</param>
        public Point GetPointAtEndOfLongestLine(SourceRange sourceRange, out int lLineNumber)
        {
            int column;
            // The longest line is measured with tabs expanded over all lines, visible or not; the
            // returned length is a tab column, which locates the end of that line.
            lLineNumber = GetLongestLine(sourceRange, true, false, out column);
            return GetPointFromLineAndColumn(lLineNumber, column);
        }
        /// <summary>
        /// Converts the tab column to an offset on that line before asking for the pixel point.
        /// </summary>
        public Point GetPointFromLineAndColumn(int lineNumber, int column)
        {
            return GetPoint(lineNumber, TextDocument.TabColumnToOffset(lineNumber, column));
        }
        public bool GetPointFromLineAndColumn(int lineNumber, int column, out Point point)
        {
            return GetPoint(lineNumber, TextDocument.TabColumnToOffset(lineNumber, column), out point);
        }
        public Point GetNearestVisiblePoint(int line, int offset)
        {
            SourcePoint nearest = GetNearestVisibleSourcePoint(line, offset);
            if (nearest == SourcePoint.Empty)
                return Point.Empty;
            return GetPoint(nearest);
        }
        public Point GetScreenPoint(TextPoint point)
        {
            if (point == null)
                throw new ArgumentNullException("point");
            return GetScreenPoint(point.Line, point.LineCharOffset);
        }
        public Point GetScreenPoint(SourcePoint point)
        {
            return GetScreenPoint(point.Line, point.Offset);
        }
        /// <summary>
        /// An invalid client point is passed back unchanged rather than translated to the screen.
        /// </summary>
        public Point GetScreenPoint(int line, int offset)
        {
            Point result = GetPoint(line, offset);
            if (result == GraphicServices.InvalidPoint)
                return result;
            return (Point)((Win32.POINT)result).ClientToScreen(this);
        }
        public bool GetScreenPoint(int line, int offset, out Point result)
        {
            if (!GetPoint(line, offset, out result))
                return false;
            result = (Point)((Win32.POINT)result).ClientToScreen(this);
            return true;
        }
        /// <summary>
        /// This method calls <see cref="GetPointAtEndOfLongestLine" /> To get the first 
        /// line of the supplied range, then ensures the point returned is moved to the bottom
        /// edge of the bottom line of the range.
        /// </summary>
        /// <returns>The bottom, right corner of the <paramref name="range"/></returns>
        public Point GetBottomRightPoint(SourceRange range)
        {
            int longestLineNumber;
            Point result = GetPointAtEndOfLongestLine(range, out longestLineNumber);
            // Keeps the x of the longest line's end but takes y from the bottom line, then adds
            // one line height to reach its lower edge; e.g. a bottom-line top of 160 with height
            // 16 gives 176.
            if (longestLineNumber != range.Bottom.Line)
            {
                Point bottomLinePoint = GetPoint(range.Bottom);
                result.Y = bottomLinePoint.Y;
            }
            result.Y += LineHeight;
            return result;
        }
        /// <summary>
        /// This method calls <see cref="GetPointAtEndOfLongestLine" /> To get the first 
        /// line of the supplied range, then ensures the point returned is moved to the top
        /// of the top line of the range.
        /// </summary>
        /// <returns>The top, right corner of the <paramref name="range"/></returns>
        public Point GetTopRightPoint(SourceRange range)
        {
            // Keeps the x of the longest line's end but takes y from the top line of the range.
            int longestLineNumber;
            Point result = GetPointAtEndOfLongestLine(range, out longestLineNumber);
            if (longestLineNumber != range.Top.Line)
            {
                Point topLinePoint = GetPoint(range.Top);
                result.Y = topLinePoint.Y;
            }
            return result;
        }
        public ViewPosition GetPosition()
        {
            return new ViewPosition(this);
        }
        public Rectangle GetRectangleFromLanguageElement(LanguageElement element)
        {
            if (element == null)
                return Rectangle.Empty;
            return GetRectangleFromRange(element.StartLine, element.StartOffset, element.EndLine, element.EndOffset);
        }
        public Rectangle GetRectangleFromRangeOnLine(int lineNumber, int startOffset, int endOffset)
        {
            return GetRectangleFromRange(lineNumber, startOffset, lineNumber, endOffset);
        }
        public Rectangle GetRectangleFromRange(int startLineNumber, int startOffset, int endLineNumber, int endOffset)
        {
            Point firstPoint = GetNearestVisiblePoint(startLineNumber, startOffset);
            Point secondPoint = GetNearestVisiblePoint(endLineNumber, endOffset);
            Rectangle result = PointsToRect(firstPoint, secondPoint);
            if (startLineNumber != endLineNumber)
            {
                result.X = GutterWidth;
                result.Width = Width - result.X;
            }
            return result;
        }
        public Rectangle GetRectangleFromRange(SourceRange range)
        {
            return this.GetRectangleFromRange(range.Start.Line, range.Start.Offset, range.End.Line, range.End.Offset);
        }
        /// <summary>
        /// Fractional edges are truncated to whole pixels before the lookup.
        /// </summary>
        public SourceRange GetRangeFromRectangle(RectangleF rect)
        {
            Point topLeft = new Point((int)rect.Left, (int)rect.Top);
            Point bottomRight = new Point((int)rect.Right, (int)rect.Bottom);
            int row;
            int column;
            GetLineAndColumn(topLeft, out row, out column);

            int endRow;
            int endColumn;
            GetLineAndColumn(bottomRight, out endRow, out endColumn);

            return new SourceRange(row, column, endRow, endColumn);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void GetRowColumnCoordinates(Point clientPoint, out int row, out float percentageOfRowHeight, out int column, out float percentageOfColumnWidth)
        {
            // The fractions say how far the point lies past the cell's corner in cell units; e.g.
            // 6 pixels below a line top with height 16 gives 0.375. Both are 0 when the cell's
            // point cannot be found.
            GetLineAndColumn(clientPoint, out row, out column);
            Point basePoint;
            if (!GetPointFromLineAndColumn(row, column, out basePoint))
            {
                percentageOfRowHeight = 0;
                percentageOfColumnWidth = 0;
                return;
            }
            percentageOfRowHeight = (float)(clientPoint.Y - basePoint.Y) / (float)LineHeight;
            percentageOfColumnWidth = (float)(clientPoint.X - basePoint.X) / (float)ColumnWidth;
        }
        /// <summary>
        /// Measures with whatever font is selected into hdc through the editor's text-out service;
        /// on failure it logs the text and returns false with Size.Empty.
        /// </summary>
        private bool GetTextExtent(HDC hdc, string text, out Size size)
        {
            size = Size.Empty;
            ushort[] wtext;
            if (text != null)
                wtext = Array.ConvertAll(text.ToCharArray(), new Converter<char, ushort>(Convert.ToUInt16));
            else
                wtext = new ushort[0];
            SIZE[] sizeResult = new SIZE[1];
            int hr = VisualStudioServices.VsTextOut.VsGetTextExtent(hdc.Handle, wtext.Length, wtext, sizeResult);
            if (HResult.Failed(hr))
            {
                TextViews.Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) value returned from IVsTextOut.VsGetTextExtent() for text, '{1}'.", hr, text);
                return false;
            }
            size = new Size(sizeResult[0].cx, sizeResult[0].cy);

            return true;
        }
        private bool GetTextExtent(HDC hdc, string text, IntPtr hfont, out Size size)
        {
            IntPtr oldFont = hdc.SelectObject(hfont);  // use the font
            try
            {
                return GetTextExtent(hdc, text, out size);
            }
            finally
            {
                hdc.SelectObject(oldFont); // replace the original font
            }
        }
        /// <summary>
        /// Failure is ignored here, so the result is then Size.Empty.
        /// </summary>
        public Size GetTextExtent(HDC hdc, string text)
        {
            Size result;
            GetTextExtent(hdc, text, out result);
            return result;
        }
        public Size GetTextExtent(HDC hdc, string text, IntPtr hfont)
        {
            IntPtr oldFont = hdc.SelectObject(hfont);  // use the font
            try
            {
                return GetTextExtent(hdc, text);
            }
            finally
            {
                hdc.SelectObject(oldFont); // replace the original font
            }
        }
        public Size GetTextExtent(HDC hdc, string text, Font font)
        {
            if (font == null)
                throw new ArgumentNullException("font");
            IntPtr hfont = font.ToHfont();
            try
            {
                return GetTextExtent(hdc, text, hfont);
            }
            finally
            {
                Win32.NativeMethods.DeleteObject(hfont);
            }
        }
        public Size GetTextExtent(Graphics graphics, string text)
        {
            return GetTextExtent(graphics, text, SolriNex.VSSettings.PlainText.IsBold);
        }
        /// <summary>
        /// Borrows the Graphics' HDC for the measurement and releases it in finally; the font
        /// handles are the cached ones and are not deleted here.
        /// </summary>
        public Size GetTextExtent(Graphics graphics, string text, bool bold)
        {
            HDC hdc = (HDC)graphics.GetHdc();
            try
            {
                IntPtr hfont;
                if (!bold)
                    hfont = RegularFont;
                else
                    hfont = BoldFont;
                return GetTextExtent(hdc, text, hfont);
            }
            finally
            {
                graphics.ReleaseHdc(hdc);
            }
        }
        public Size GetTextExtent(string text)
        {
            return GetTextExtent(text, SolriNex.VSSettings.PlainText.IsBold);
        }
        public Size GetTextExtent(string text, bool bold)
        {
            // Without a device context the editor's font is measured by the framework.
            if (Painter.HDC.IsEmpty)
                using (Font font = new Font(SolriNex.VSSettings.Font, bold ? FontStyle.Bold : FontStyle.Regular))
                    return TextRenderer.MeasureText(text, font, Size.Empty, TextFormatFlags.NoPadding);
            // With a DC, the cached handle is used, and a failed measurement is retried once after
            // the painter's DC is rebuilt; a second failure returns Size.Empty.
            IntPtr hfont;
            if (!bold)
                hfont = RegularFont;
            else
                hfont = BoldFont;
            Size size;
            if (!GetTextExtent(Painter.HDC, text, hfont, out size))
            {
                TextViews.Log.SendWarning("A problem occurred while calling TextView.GetTextExtent. Trying again with a new HDC...");
                Painter.InvalidateData();
                GetTextExtent(Painter.HDC, text, hfont, out size);
            }
            return size;
        }
        public bool GetTextRectangle(string text, int lineNumber, int offset, out Rectangle rectangle)
        {
            bool bold = SolriNex.VSSettings.PlainText.IsBold;
            return GetTextRectangle(text, lineNumber, offset, bold, out rectangle);
        }
        /// <summary>
        /// Even when the position is not visible a rectangle of the text's size at 0,0 is produced;
        /// the return value tells whether its position is real.
        /// </summary>
        public bool GetTextRectangle(string text, int lineNumber, int offset, bool bold, out Rectangle rectangle)
        {
            Point clientPoint;
            bool result = true;
            if (!GetPoint(lineNumber, offset, out clientPoint))
            {
                TextViews.Log.SendErrorWithStackTrace("TextView.GetTextRectangle failed because {{{0},{1}}} is not visible.", lineNumber, offset);
                clientPoint = Point.Empty;
                result = false;
            }
            Size size = GetTextExtent(text, bold);
            rectangle = new Rectangle(clientPoint, size);
            return result;
        }
        public void GetTopAndBottomLines(out int topLine, out int bottomLine)
        {
            topLine = TopLine;
            bottomLine = BottomLine;
        }
        /// <summary>
        /// Number of virtual-space columns the editor reports for the one-based position, past the
        /// end of the line's text; 0 when the lookup fails.
        /// </summary>
        public int GetVirtualSpaces(int line, int column)
        {
            Option<DevExpress.ZenmeRix.Common.Tuple<int, int>> nearestPos = TextViewUtils.GetNearestPosition(_VsTextView, line - 1, column - 1);
            if (nearestPos.IsNone)
                return 0;
            return nearestPos.Value.Value2;
        }
        public bool InVirtualSpace(int line, int column)
        {
            return GetVirtualSpaces(line, column) > 0;
        }
        /// <summary>
        /// Marks the area for repaint without forcing it now; the Repaint variants add UpdateNow.
        /// </summary>
        public void Invalidate()
        {
            if (_Handle.IsEmpty)
                return;
            Win32.NativeMethods.RedrawWindow(this, RedrawWindowFlags.Invalidate);
        }
        public void Invalidate(Rectangle rect)
        {
            if (_Handle.IsEmpty || rect == Rectangle.Empty)
                return;
            Win32.NativeMethods.RedrawWindow(_Handle, rect, RedrawWindowFlags.Invalidate);
        }
        public void Invalidate(Region rgn)
        {
            if (_Handle.IsEmpty)
                return;
            IntPtr hrgn = rgn.GetHrgn(Graphics);
            Win32.NativeMethods.RedrawWindow(_Handle, IntPtr.Zero, (HRGN)hrgn, RedrawWindowFlags.Invalidate);
        }
        public void Invalidate(SourceRange range)
        {
            if (range == SourceRange.Empty)
                return;
            Invalidate(GetRectangleFromRange(range));
        }
        public void Invalidate(LanguageElement element)
        {
            if (_Handle.IsEmpty || element == null)
                return;
            Invalidate(GetRectangleFromLanguageElement(element));
        }
        public void Invalidate(TextPoint textPoint, int width, int height)
        {
            if (textPoint == null)
                return;
            Invalidate(textPoint.Line, textPoint.LineCharOffset, width, height);
        }
        /// <summary>
        /// Invalidates a width-by-height box centred on the middle of the character's line and on
        /// its left edge; nothing happens if the position is not visible. Example: point (100,32),
        /// line height 16 and a 20 by 10 box give 90,35,20,10.
        /// </summary>
        public void Invalidate(int lineNumber, int offset, int width, int height)
        {
            if (!LineOffsetIsVisible(lineNumber, offset))
                return;
            Point clientPoint = GetPoint(lineNumber, offset);
            clientPoint.Y += LineHeight / 2;
            Invalidate(new Rectangle(
                clientPoint.X - (width / 2),
                clientPoint.Y - (height / 2),
                width,
                height));
        }
        /// <summary>
        /// Takes a one-based line and throws on a failed HRESULT.
        /// </summary>
        public int LengthOfLine(int lineNumber)
        {
            int length;
            int hr = Buffer.GetLengthOfLine(lineNumber - 1, out length);
            if (!HRESULT.Succeeded(hr))
                HRESULT.ThrowOnError(hr);
            return length;
        }
        public bool LineOffsetIsVisible(SourcePoint point)
        {
            return LineOffsetIsVisible(point.Line, point.Offset);
        }

        /// <summary>
        /// A position is visible when its line lies between the cached top and bottom lines and the
        /// top layer shows that zero-based position.
        /// </summary>
        public bool LineOffsetIsVisible(int line, int offset)
        {
            int topLine;
            int bottomLine;
            GetTopAndBottomLines(out topLine, out bottomLine);
            if ((topLine > line) || (line > bottomLine))
                return false;

            Option<IVsTextLayer> layer = TextViewUtils.GetTopLayer(_VsTextView);
            if (layer.IsNone)
                return true;

            return TextLayerUtils.IsVisibleInLayer(layer.Value, line - 1, offset - 1);
        }
        public void MakeVisible(LanguageElement element)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            MakeVisible(element.Range);
        }
        public void MakeVisible(int line, int offset)
        {
            MakeVisible(line, offset, line, offset);
        }
        public void MakeVisible(SourcePoint point)
        {
            MakeVisible(point.Line, point.Offset, point.Line, point.Offset);
        }
        /// <summary>
        /// Expands any hidden text over the span first, then scrolls the editor to it.
        /// </summary>
        public void MakeVisible(int startLine, int startOffset, int endLine, int endOffset)
        {
            TextSpan span = new TextSpan();
            span.iStartLine = startLine - 1;
            span.iStartIndex = startOffset - 1;
            span.iEndLine = endLine - 1;
            span.iEndIndex = endOffset - 1;
            MakeSpanVisible(span);
            VsTextView.EnsureSpanVisible(span);
        }
        public void MakeVisible(SourceRange range)
        {
            SourcePoint start = range.Top;
            SourcePoint end = range.Bottom;
            MakeVisible(start.Line, start.Offset, end.Line, end.Offset);
        }
        public void ShowText(int line)
        {
            ShowText(line, 1);
        }
        /// <summary>
        /// Like MakeVisible but centres the line rather than only scrolling it into view.
        /// </summary>
        public void ShowText(int line, int offset)
        {
            int _line = line - 1;
            int _offset = offset - 1;
            TextSpan span = new TextSpan();
            span.iStartLine = _line;
            span.iStartIndex = _offset;
            span.iEndLine = _line;
            span.iEndIndex = _offset;
            MakeSpanVisible(span);
            CenterLine(line);
        }
        public void ShowText(int startLine, int startOffset, int endLine, int endOffset)
        {
            int _startLine = startLine - 1;
            int _startOffset = startOffset - 1;
            int _endLine = endLine - 1;
            int _endOffset = endOffset - 1;
            TextSpan span = new TextSpan();
            span.iStartLine = _startLine;
            span.iStartIndex = _startOffset;
            span.iEndLine = _endLine;
            span.iEndIndex = _endOffset;
            MakeSpanVisible(span);
            int count = endLine - startLine;
            if (count == 0)
                count = 1;
            CenterLines(startLine, count);
        }
        public void ShowText(SourcePoint point)
        {
            int _line = point.Line - 1;
            int _offset = point.Offset - 1;
            TextSpan span = new TextSpan();
            span.iStartLine = _line;
            span.iStartIndex = _offset;
            span.iEndLine = _line;
            span.iEndIndex = _offset;
            MakeSpanVisible(span);
            CenterLine(point.Line);
        }
        public void ShowText(SourceRange range)
        {
            int _startLine = range.Start.Line - 1;
            int _startOffset = range.Start.Offset - 1;
            int _endLine = range.End.Line - 1;
            int _endOffset = range.End.Offset - 1;
            TextSpan span = new TextSpan();
            span.iStartLine = _startLine;
            span.iStartIndex = _startOffset;
            span.iEndLine = _endLine;
            span.iEndIndex = _endOffset;
            MakeSpanVisible(span);
            CenterLines(range.Start.Line, range.Height);
        }
        public void OverlayText(Graphics graphics, string text, int lineNumber, int offset, Color textColor)
        {
            OverlayText(graphics, text, lineNumber, offset, textColor, SolriNex.VSSettings.PlainText.IsBold);
        }
        /// <summary>
        /// Draws the text at the character's client point with the cached regular or bold font;
        /// logs and draws nothing when the position is not visible.
        /// </summary>
        public void OverlayText(Graphics graphics, string text, int lineNumber, int offset, Color textColor, bool bold)
        {
            Point clientPoint;
            if (!GetPoint(lineNumber, offset, out clientPoint))
            {
                TextViews.Log.SendErrorWithStackTrace("TextView.OverlayText failed because {{{0},{1}}} is not visible.", lineNumber, offset);
                return;
            }
            if (!bold)
                DrawString(graphics, text, clientPoint, RegularFont, textColor);
            else
                DrawString(graphics, text, clientPoint, BoldFont, textColor);
        }
        public void OverlayText(string text, int lineNumber, int offset, Color textColor)
        {
            OverlayText(text, lineNumber, offset, textColor, SolriNex.VSSettings.PlainText.IsBold);
        }

        public void OverlayText(string text, int lineNumber, int offset, Color textColor, bool bold)
        {
            Point clientPoint;
            if (!GetPoint(lineNumber, offset, out clientPoint))
            {
                TextViews.Log.SendErrorWithStackTrace("TextView.OverlayText failed because {{{0},{1}}} is not visible.", lineNumber, offset);
                return;
            }
            if (!bold)
                DrawString(text, clientPoint, RegularFont, textColor);
            else
                DrawString(text, clientPoint, BoldFont, textColor);
        }

        public DocPoint NewDocPoint(Point clientPoint)
        {
            int row;
            int column;
            float percentageOfRowHeight;
            float percentageOfColumnWidth;
            GetRowColumnCoordinates(clientPoint, out row, out percentageOfRowHeight, out column, out percentageOfColumnWidth);
            return new DocPoint(row, percentageOfRowHeight, column, percentageOfColumnWidth);
        }

        public DocPoint NewDocPoint(int x, int y)
        {
            return NewDocPoint(new Point(x, y));
        }
        public void Repaint()
        {
            Painter.Repaint();
        }
        /// <summary>
        /// UpdateNow makes the window paint before this call returns.
        /// </summary>
        public void Repaint(Rectangle rect)
        {
            if (_Handle.IsEmpty)
                return;
            Win32.NativeMethods.RedrawWindow(_Handle, rect, RedrawWindowFlags.Invalidate | RedrawWindowFlags.UpdateNow);
        }
        public void Repaint(SourceRange range)
        {
            if (range == SourceRange.Empty)
                return;
            Repaint(GetRectangleFromRange(range));
        }
        public void Repaint(LanguageElement element)
        {
            if (_Handle.IsEmpty || element == null)
                return;
            Repaint(GetRectangleFromLanguageElement(element));
        }
        public void Repaint(TextPoint textPoint, int width, int height)
        {
            if (textPoint == null)
                return;
            Point clientPoint = GetPoint(textPoint);
            clientPoint.Y += LineHeight / 2;
            Repaint(new Rectangle(clientPoint.X - width / 2, clientPoint.Y - height / 2, width, height));
        }
        public void RemoveObject(string name)
        {
            Storage.RemoveObject(name);
        }
        /// <summary>
        /// Shows a Windows Forms ContextMenu through native TrackPopupMenuEx at a client point. The
        /// menu's non-public OnPopup and OnCollapse run by reflection around the native call, and
        /// the caret is hidden meanwhile and shown again in finally. With ReturnCmd the chosen
        /// command ID is returned instead of posted, so the matching item is found by ID and
        /// clicked; 0 means nothing was chosen.
        /// </summary>
        public void ShowMenu(ContextMenu menu, int clientX, int clientY)
        {
            if (menu == null)
                return;
            Point screenPoint = (Point)Win32.NativeMethods.ClientToScreen(this, (Win32.POINT)new Point(clientX, clientY));
            menu.GetType().InvokeMember("OnPopup",
                System.Reflection.BindingFlags.Instance |
                System.Reflection.BindingFlags.InvokeMethod |
                System.Reflection.BindingFlags.NonPublic,
                null, menu, new object[] { EventArgs.Empty });
            Win32.NativeMethods.HideCaret(this);
            int idCommand = 0;
            try
            {
                idCommand = Win32.NativeMethods.TrackPopupMenuEx(menu,
                    TrackPopupMenuConstants.Vertical | TrackPopupMenuConstants.ReturnCmd,
                    screenPoint.X, screenPoint.Y, this);
            }
            finally
            {
                menu.GetType().InvokeMember("OnCollapse",
                    System.Reflection.BindingFlags.Instance |
                    System.Reflection.BindingFlags.InvokeMethod |
                    System.Reflection.BindingFlags.NonPublic,
                    null, menu, new object[] { EventArgs.Empty });
                Win32.NativeMethods.ShowCaret(this);
            }
            if (idCommand != 0)
            {
                foreach (MenuItem subItem in menu.MenuItems)
                {
                    MenuItem clickItem = GetMenuItem(subItem, idCommand);
                    if (clickItem != null)
                    {
                        clickItem.PerformClick();
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Opens below the tile's bottom-left corner; a null tile shows nothing.
        /// </summary>
        public void ShowMenu(ContextMenu menu, Tile tile)
        {
            if (tile != null)
                ShowMenu(menu, tile.Bounds.Left, tile.Bounds.Bottom);
        }
        /// <summary>
        /// The same Window.Split command both splits and unsplits, so it is only issued when the
        /// state must change.
        /// </summary>
        public void RemoveSplit()
        {
            if (IsSplit)
                SolriNex.Command.Execute("Window.Split");
        }
        public TextView Split()
        {
            if (!IsSplit)
                SolriNex.Command.Execute("Window.Split");
            // Returns the other pane, or null if the view is still not split.
            return GetOtherView();
        }
        /// <summary>
        /// Produces e.g. {View = Program.cs, Top Line = 1, Bottom Line = 40}, with ? when there is
        /// no document.
        /// </summary>
        public override string ToString()
        {
            string viewFileName = "?";
            TextDocument document = TextDocument;
            if (document != null)
                viewFileName = document.Name;
            int topLine;
            int bottomLine;
            GetTopAndBottomLines(out topLine, out bottomLine);
            return "{" + String.Format("View = {0}, Top Line = {1}, Bottom Line = {2}", viewFileName, topLine, bottomLine) + "}";
        }
        /// <summary>
        /// Passes each offset as both ends of its edge, so the first line's rectangle runs from
        /// startOffset to startOffset; a single-line range replaces it with startOffset to
        /// endOffset.
        /// </summary>
        public void HighlightCode(int startLine, int startOffset, int endLine, int endOffset, Color codeEdgeLineColor, Color fillColor, Color whiteSpaceBorderColor)
        {
            HighlightCode(startLine, startOffset, startOffset, endLine, endOffset, endOffset, codeEdgeLineColor, fillColor, whiteSpaceBorderColor);
        }
        public void HighlightCode(LanguageElement element, Color codeEdgeLineColor, Color fillColor, Color whiteSpaceBorderColor)
        {
            HighlightCode(element.StartLine, element.StartOffset, element.EndLine, element.EndOffset, codeEdgeLineColor, fillColor, whiteSpaceBorderColor);
        }
        public void HighlightCode(SourceRange range, Color codeEdgeLineColor, Color fillColor, Color whiteSpaceBorderColor)
        {
            HighlightCode(range.Start.Line, range.Start.Offset, range.End.Line, range.End.Offset, codeEdgeLineColor, fillColor, whiteSpaceBorderColor);
        }
        /// <summary>
        /// Draws directly on the painter's Graphics, and nothing is drawn if either end line is
        /// collapsed. A single-line range is a plain box; a multi-line one uses the stepped outline
        /// from BuildHighlightPath. The code-edge color draws a 2-pixel outline on the box, or
        /// separate strokes along the top and left of the first line and the bottom and right of
        /// the last.
        /// </summary>
        public void HighlightCode(int startLine, int firstStartOffset, int firstEndOffset, int endLine, int endLineStartOffset, int endLineEndOffset, Color codeEdgeLineColor, Color fillColor, Color whiteSpaceBorderColor)
        {
            if (Lines.InCollapsedRegion(startLine) || Lines.InCollapsedRegion(endLine))
                return;
            Rectangle firstRect = GetRectangleFromRangeOnLine(startLine, firstStartOffset, firstEndOffset);
            Rectangle secondRect;
            bool rectangularSelection = startLine == endLine;
            if (rectangularSelection)
            {
                firstRect = GetRectangleFromRangeOnLine(startLine, firstStartOffset, endLineEndOffset);
                secondRect = firstRect;
            }
            else
                secondRect = GetRectangleFromRangeOnLine(endLine, endLineStartOffset, endLineEndOffset);
            if ((whiteSpaceBorderColor != Color.Empty) || (fillColor != Color.Empty))
            {
                GraphicsPath path = BuildHighlightPath(firstRect, secondRect, rectangularSelection);
                if (fillColor != Color.Empty)
                {
                    SolidBrush brush = new SolidBrush(fillColor);
                    Graphics.FillPath(brush, path);
                }
                Pen pen = null;
                if (whiteSpaceBorderColor != Color.Empty)
                    pen = new Pen(whiteSpaceBorderColor, 1);
                // On a single line the code-edge pen replaces the whitespace-border pen, so only
                // one outline is drawn.
                if (rectangularSelection && (codeEdgeLineColor != Color.Empty))
                    pen = new Pen(codeEdgeLineColor, 2);
                if (pen != null)
                    Graphics.DrawPath(pen, path);
            }
            if (!rectangularSelection && (codeEdgeLineColor != Color.Empty))
            {
                int lineHeight = LineHeight;
                int secondRight = secondRect.Bottom - lineHeight;
                int firstTop = firstRect.Top + lineHeight;
                Pen pen = new Pen(codeEdgeLineColor, 2);
                // A zero-width first-line rect skips the top stroke but keeps the short vertical
                // one.
                if (firstRect.Left != firstRect.Right)
                    Graphics.DrawLine(pen, firstRect.Left, firstRect.Top + 2, firstRect.Right - 1, firstRect.Top + 2);
                Graphics.DrawLine(pen, firstRect.Left, firstRect.Top + 2, firstRect.Left + 1, firstTop + 2);
                if (secondRect.Left != secondRect.Right)
                    Graphics.DrawLine(pen, secondRect.Left, secondRect.Bottom - 2, secondRect.Right - 1, secondRect.Bottom - 2);
                // The right edge runs from the last line's bottom up to 4 pixels above its top.
                Graphics.DrawLine(pen, secondRect.Right - 1, secondRect.Bottom - 2, secondRect.Right - 1, secondRight - 4);
            }
        }
        /// <summary>
        /// Aborts the open compound action and resets the count to 0 whatever the nesting depth.
        /// </summary>
        public void AbortViewChange()
        {
            VsCompoundAction.AbortCompoundAction();
            _ViewChangeCount = 0;
        }
        /// <summary>
        /// Nested pairs merge into one compound action: Begin, Begin, End, End opens it once and
        /// closes it once.
        /// </summary>
        public void BeginViewChange(string description)
        {
            _ViewChangeCount++;
            if (_ViewChangeCount == 1)
                VsCompoundAction.OpenCompoundAction(description);
        }
        /// <summary>
        /// Navigation is checked only once the outermost change has closed.
        /// </summary>
        public void EndViewChange()
        {
            _ViewChangeCount--;
            if (_ViewChangeCount == 0)
            {
                VsCompoundAction.CloseCompoundAction();
                SolriNex.NavigationMonitor.CheckNavigation();
            }
        }
        /// <summary>
        /// During a text expansion the caret is moved to the helper's insertion point before
        /// pending edit actions are flushed.
        /// </summary>
        public void FlushViewChanges()
        {
            if (SolriNex.TextExpansions.IsExpanding)
            {
                var helper = SolriNex.TextExpansions.CurrentHelper;
                if (helper != null)
                    Caret.MoveTo(helper.InsertionPoint.ToSourcePoint());
            }
            VsCompoundAction.FlushEditActions();
        }
        internal bool ViewChangeOpen
        {
            get { return _ViewChangeCount > 0; }
        }
        #endregion
        #region Point Translation
        /// <summary>
        /// All conversions go through the editor window; rectangle conversions move only the
        /// location and keep the size.
        /// </summary>
        public Point ToClientPoint(Point screenPoint)
        {
            return (Point)Win32.NativeMethods.ScreenToClient(_Handle, (Win32.POINT)screenPoint);
        }

        public Point[] ToClientPoints(Point[] screenPoints)
        {
            if (screenPoints == null)
                throw new ArgumentNullException("screenPoints");
            Point[] clientPoints = new Point[screenPoints.Length];
            for (int i = 0; i < screenPoints.Length; i++)
                clientPoints[i] = ToClientPoint(screenPoints[i]);
            return clientPoints;
        }
        public Rectangle ToClientRect(Rectangle screenRect)
        {
            Point upperLeft = (Point)Win32.NativeMethods.ScreenToClient(_Handle, (Win32.POINT)screenRect.Location);
            return new Rectangle(upperLeft, screenRect.Size);
        }
        public Rectangle[] ToClientRects(Rectangle[] screenRects)
        {
            if (screenRects == null)
                throw new ArgumentNullException("screenRects");
            Rectangle[] clientRects = new Rectangle[screenRects.Length];
            for (int i = 0; i < screenRects.Length; i++)
                clientRects[i] = ToClientRect(screenRects[i]);
            return clientRects;
        }
        public Point ToScreenPoint(Point clientPoint)
        {
            return (Point)Win32.NativeMethods.ClientToScreen(_Handle, (Win32.POINT)clientPoint);
        }
        public Point[] ToScreenPoints(Point[] clientPoints)
        {
            if (clientPoints == null)
                throw new ArgumentNullException("clientPoints");
            Point[] screenPoints = new Point[clientPoints.Length];
            for (int i = 0; i < clientPoints.Length; i++)
                screenPoints[i] = ToScreenPoint(clientPoints[i]);
            return screenPoints;
        }
        public Rectangle ToScreenRect(Rectangle clientRect)
        {
            Point topLeft = (Point)Win32.NativeMethods.ClientToScreen(_Handle, (Win32.POINT)clientRect.Location);
            return new Rectangle(topLeft, clientRect.Size);
        }
        public Rectangle[] ToScreenRects(Rectangle[] clientRects)
        {
            if (clientRects == null)
                throw new ArgumentNullException("clientRects");
            Rectangle[] screenRects = new Rectangle[clientRects.Length];
            for (int i = 0; i < clientRects.Length; i++)
                screenRects[i] = ToScreenRect(clientRects[i]);
            return screenRects;
        }
        #endregion
        #region Word extent logic
        /// <summary>
        /// Offsets more than one past the end of the line are rejected before asking the editor: on
        /// a 10-character line offset 11 is allowed and 12 gives BeyondEndOfLine. Any nonzero
        /// HRESULT, including success codes other than S_OK, counts as failure, and the word's
        /// range is one-based.
        /// </summary>
        public GetWordResult GetWordAt(int line, int virtualOffset, out Word word)
        {
            word = Word.Empty;
            if (virtualOffset > LengthOfLine(line) + 1)
                return GetWordResult.BeyondEndOfLine;
            TextSpan[] span = new TextSpan[1];
            int hr = _VsTextView.GetWordExtent(line - 1, virtualOffset - 1, 0, span);
            if (hr != 0)
                return GetWordResult.Failure;
            string textResult = TextFromSpan(span[0]);
            if (textResult == null)
                return GetWordResult.Failure;
            word = new Word(textResult, SourceRangeFromSpan(span[0]));
            return GetWordResult.Success;
        }
        public GetWordResult GetWordAt(SourcePoint point, out Word word)
        {
            return GetWordAt(point.Line, point.Offset, out word);
        }
        #endregion Word extent logic
        #region Backwards Compatibility
        #region ISynchronizeInvoke members
        /// <summary>
        /// Returns the queued entry as the IAsyncResult; pass it to EndInvoke for the result or the
        /// exception.
        /// </summary>
        public IAsyncResult BeginInvoke(Delegate method, params object[] args)
        {
            return (IAsyncResult)MarshalledInvoke(method, args, false);
        }
        public IAsyncResult BeginInvoke(Delegate method)
        {
            return this.BeginInvoke(method, null);
        }
        /// <summary>
        /// Only entries created by this view are accepted. If the call has not run yet and
        /// EndInvoke is on the view's thread, the queue is drained inline instead of waiting,
        /// because waiting there would block the very loop that must run it.
        /// </summary>
        public object EndInvoke(IAsyncResult result)
        {
            if (result == null)
                throw new ArgumentNullException("result");
            InvokeCallbackEntry entry = result as InvokeCallbackEntry;
            if ((entry == null) || (entry.m_Owner != this))
                throw new ArgumentException("IAsyncResult instance did not originate from this TextView.", "result");
            if (!entry.IsCompleted)
            {
                if (OnTextViewThread())
                    InvokeMarshalledCallbacks();
                else
                    entry.AsyncWaitHandle.WaitOne();
            }
            if (entry.m_Exception != null)
                throw entry.m_Exception;
            return entry.m_ReturnValue;
        }
        public object Invoke(Delegate method, params object[] args)
        {
            return MarshalledInvoke(method, args, true);
        }
        public object Invoke(Delegate method)
        {
            return this.Invoke(method, null);
        }
        public bool InvokeRequired
        {
            get { return !OnTextViewThread(); }
        }
        #endregion
        /// <summary>
        /// The obsolete members below forward to newer ones and are hidden from IntelliSense by
        /// EditorBrowsable(Never).
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use TextView.Caret")]
        public void GetCaretPos(out int lineNumber, out int offset)
        {
            Caret.Get(out lineNumber, out offset);
        }
        [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use TextView.Caret")]
        public SourcePoint GetCaretPos()
        {
            int line;
            int offset;
            GetCaretPos(out line, out offset);
            return new SourcePoint(line, offset);
        }
        [EditorBrowsable(EditorBrowsableState.Never), Obsolete("GetPointFromLineAndOffset is obsolete. Use GetPoint instead.")]
        public Point GetPointFromLineAndOffset(int lineNumber, int offset)
        {
            // lineInt, offsetInt are one-based
            POINT[] points = new POINT[1];
            // Unlike GetPoint, any failing HRESULT throws as an exception through
            // ThrowExceptionForHR.
            int hRetVal = VsTextView.GetPointOfLineColumn(lineNumber - 1, offset - 1, points);
            // hresult can be a coordinate invalid or hidden, happens when parameters are past end of line
            System.Runtime.InteropServices.Marshal.ThrowExceptionForHR(hRetVal);
            return new Point(points[0].x, points[0].y);
        }
        [EditorBrowsable(EditorBrowsableState.Never), Obsolete("GetPointFromLineAndOffset is obsolete. Use GetPoint instead.")]
        public bool GetPointFromLineAndOffset(int lineNumber, int offset, out Point point)
        {
            // lineInt, offsetInt are one-based
            POINT[] points = new POINT[1];
            int hRetVal = VsTextView.GetPointOfLineColumn(lineNumber - 1, offset - 1, points);
            if (HRESULT.Succeeded(hRetVal))
            {
                point = new Point(points[0].x, points[0].y);
                return true;
            }
            else
            {
                // A hidden position returns false with Point.Empty; any other failure throws.
                if (hRetVal != E_POINTTEXTLINE)
                    System.Runtime.InteropServices.Marshal.ThrowExceptionForHR(hRetVal);
            }
            point = Point.Empty;
            return false;
        }
        [EditorBrowsable(EditorBrowsableState.Never), Obsolete("GetPointFromSourcePoint is obsolete. Use GetPoint instead.")]
        public Point GetPointFromSourcePoint(SourcePoint sourcePoint)
        {
            return GetPointFromLineAndOffset(sourcePoint.Line, sourcePoint.Offset);
        }
        [EditorBrowsable(EditorBrowsableState.Never), Obsolete("GetPointFromSourcePoint is obsolete. Use GetPoint instead.")]
        public bool GetPointFromSourcePoint(SourcePoint sourcePoint, out Point point)
        {
            return GetPointFromLineAndOffset(sourcePoint.Line, sourcePoint.Offset, out point);
        }
        [EditorBrowsable(EditorBrowsableState.Never), Obsolete("GetPointFromTextPoint is obsolete. Use GetPoint instead.")]
        public Point GetPointFromTextPoint(TextPoint textPoint)
        {
            return GetPointFromLineAndOffset(textPoint.Line, textPoint.LineCharOffset);
        }
        [EditorBrowsable(EditorBrowsableState.Never), Obsolete("GetPointFromTextPoint is obsolete. Use GetPoint instead.")]
        public bool GetPointFromTextPoint(TextPoint textPoint, out Point point)
        {
            return GetPointFromLineAndOffset(textPoint.Line, textPoint.LineCharOffset, out point);
        }
        [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use TextView.Selection")]
        public void GetSelection(out int anchorLine, out int anchorOffset, out int activeLine, out int activeOffset)
        {
            // Converts the editor's zero-based selection to one-based values and throws on
            // failure.
            int hr = VsTextView.GetSelection(out anchorLine, out anchorOffset, out activeLine, out activeOffset);
            System.Runtime.InteropServices.Marshal.ThrowExceptionForHR(hr);
            anchorLine++;
            anchorOffset++;
            activeLine++;
            activeOffset++;
        }
        [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use TextView.Selection")]
        public void GetSelection(out SourcePoint anchorPoint, out SourcePoint activePoint)
        {
            int anchorLine;
            int anchorOffset;
            int activeLine;
            int activeOffset;
            GetSelection(out anchorLine, out anchorOffset, out activeLine, out activeOffset);
            anchorPoint = new SourcePoint(anchorLine, anchorOffset);
            activePoint = new SourcePoint(activeLine, activeOffset);
        }
        [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use TextView.Selection")]
        public void GetSelection(out SourceRange range)
        {
            int startLine;
            int startOffset;
            int endLine;
            int endOffset;
            GetSelection(out startLine, out startOffset, out endLine, out endOffset);
            range = new SourceRange(startLine, startOffset, endLine, endOffset);
        }
        [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use TextView.TopLine")]
        public int GetTopLine()
        {
            return TopLine;
        }
        [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use TextView.Selection.Contains")]
        public bool InsideSelection(int lineNumber, int offset)
        {
            // An empty selection, whose start equals its end, never contains a point.
            SourceRange selectionRange = Selection.Range;
            if (selectionRange.Start == selectionRange.End)
                return false;
            return selectionRange.Contains(lineNumber, offset);
        }
        [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use TextView.Lines.Count")]
        public int LineCount
        {
            get
            {
                int count;
                ((HRESULT)Buffer.GetLineCount(out count)).ThrowOnError();
                return count;
            }
        }
        [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use TextView.Lines.InCollapsedRegion")]
        public bool LineInCollapsedRegion(int lineNumber)
        {
            return Lines.InCollapsedRegion(lineNumber);
        }
        [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use TextView.Lines.InView")]
        public bool LineInView(int lineNumber)
        {
            return Lines.InView(lineNumber);
        }
        [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use TextView.Lines.IsVisible")]
        public bool LineIsVisible(int lineNumber)
        {
            return Lines.IsVisible(lineNumber);
        }
        [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use TextView.Caret")]
        public void SetCaretPos(int lineNumber, int offset)
        {
            VsTextView.SetCaretPos(lineNumber - 1, offset - 1);
        }
        [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use TextView.Caret")]
        public void SetCaretPos(SourcePoint point)
        {
            VsTextView.SetCaretPos(point.Line - 1, point.Offset - 1);
        }
        [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use TextView.Selection")]
        public void SetSelection(int anchorLine, int anchorOffset, int activeLine, int activeOffset)
        {
            SetSelection(anchorLine, anchorOffset, activeLine, activeOffset, false);
        }
        [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use TextView.Selection")]
        public void SetSelection(int anchorLine, int anchorOffset, int activeLine, int activeOffset, bool ensureVisible)
        {
            // The values become zero-based in place, so the same numbers feed SetSelection and the
            // optional EnsureSpanVisible.
            anchorLine--;
            anchorOffset--;
            activeLine--;
            activeOffset--;
            VsTextView.SetSelection(anchorLine, anchorOffset, activeLine, activeOffset);
            if (ensureVisible)
            {
                TextSpan span = new TextSpan();
                span.iStartLine = anchorLine;
                span.iStartIndex = anchorOffset;
                span.iEndLine = activeLine;
                span.iEndIndex = activeOffset;
                VsTextView.EnsureSpanVisible(span);
            }
        }
        [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use TextView.Selection")]
        public void SetSelection(SourcePoint startPoint, SourcePoint endPoint)
        {
            SetSelection(startPoint.Line, startPoint.Offset, endPoint.Line, endPoint.Offset);
        }
        [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use TextView.Selection")]
        public void SetSelection(SourcePoint startPoint, SourcePoint endPoint, bool ensureVisible)
        {
            SetSelection(startPoint.Line, startPoint.Offset, endPoint.Line, endPoint.Offset, ensureVisible);
        }
        [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use TextView.Selection")]
        public void SetSelection(SourceRange range)
        {
            SetSelection(range.Start.Line, range.Start.Offset, range.End.Line, range.End.Offset, false);
        }
        [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use TextView.Selection")]
        public void SetSelection(SourceRange range, bool ensureVisible)
        {
            SetSelection(range.Start.Line, range.Start.Offset, range.End.Line, range.End.Offset, ensureVisible);
        }
        [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use TextDocument.TabColumnToOffset")]
        public int ColumnToOffset(int lineNumber, int column)
        {
            return TextDocument.TabColumnToOffset(lineNumber, column);
        }
        [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use TextDocument.TabColumnToOffset")]
        public int ColumnToOffset(string lineText, int column)
        {
            return TextDocument.TabColumnToOffset(lineText, column);
        }
        [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use SolriNex.StrUtil.TabColumnToOffset")]
        public int ColumnToOffset(string lineText, int tabSize, int column)
        {
            return SolriNex.StrUtil.TabColumnToOffset(lineText, tabSize, column);
        }
        [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use TextDocument.OffsetToTabColumn")]
        public int OffsetToColumn(int lineNumber, int offset)
        {
            return TextDocument.OffsetToTabColumn(lineNumber, offset);
        }
        [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use TextDocument.OffsetTTaboColumn")]
        public int OffsetToColumn(string lineText, int offset)
        {
            return TextDocument.OffsetToTabColumn(lineText, offset);
        }
        [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use SolriNex.StrUtil.OffsetToTabColumn")]
        public int OffsetToColumn(string lineText, int tabSize, int offset)
        {
            return SolriNex.StrUtil.OffsetToTabColumn(lineText, tabSize, offset);
        }
        [Obsolete("Use TextView.SetExplicitFocus")]
        public void Focus()
        {
            VsTextView.SendExplicitFocus();
        }
        [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use TextView.GetNearestVisibleSourcePoint")]
        public bool GetNearestPointFromLineAndOffset(int lineNumber, int offset, out Point point)
        {
            LanguageElement targetElement = null;
            if (GetPoint(lineNumber, offset, out point))
                return true;
            if (!Lines.InCollapsedRegion(lineNumber))
                return false;
            // Walk up the collapsed regions until we find an expanded treeNode
            targetElement = SolriNex.Source.GetRegionAt(lineNumber, offset);
            while (SolriNex.Source.RegionNodeIsValid(targetElement))
            {
                lineNumber = targetElement.StartLine;
                offset = targetElement.StartOffset;
                if (GetPoint(lineNumber, offset, out point))
                    return true;
                targetElement = targetElement.Parent;
            }
            return false;
        }
        [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use GetNearestVisibleSourcePoint instead.")]
        public SourcePoint GetNearestVisiblePosition(SourcePoint point)
        {
            return GetNearestVisibleSourcePoint(point);
        }
        [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use GetNearestVisibleSourcePoint instead.")]
        public SourcePoint GetNearestVisiblePosition(int line, int offset)
        {
            return GetNearestVisibleSourcePoint(line, offset);
        }
        [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use ConvertToNonVirtualCoordinates")]
        public void GetNearestPosition(ref int lineNumber, ref int column)
        {
            ConvertToNonVirtualCoordinates(ref lineNumber, ref column);
        }
        [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use GetNonVirtualCoordinates")]
        public SourcePoint GetNearestPosition(int lineNumber, int column)
        {
            return GetNonVirtualCoordinates(lineNumber, column);
        }
        #endregion
        #region Text View Events
        /// <summary>
        /// Connects to the view's IVsTextViewEvents connection point at construction and
        /// disconnects on dispose, forwarding scroll and focus callbacks to the owning view;
        /// caret-line and buffer changes are ignored.
        /// </summary>
        private class TextViewEventSink : DisposableObject, IVsTextViewEvents
        {
            private TextView _TextView;
            private IComConnectionPoint _EventSink;
            public TextViewEventSink(TextView textView)
            {
                _TextView = textView;
                _EventSink = ComUtilities.GetConnectionPoint<IVsTextViewEvents>(textView.VsTextView);
                _EventSink.Advise(this);
            }
            protected override void Dispose(bool disposing)
            {
                if (disposing)
                    _EventSink.Unadvise();
            }
            void IVsTextViewEvents.OnChangeCaretLine(IVsTextView pView, int iNewLine, int iOldLine)
            {
            }
            void IVsTextViewEvents.OnChangeScrollInfo(IVsTextView pView, int iBar, int iMinUnit, int iMaxUnits, int iVisibleUnits, int iFirstVisibleUnit)
            {
                // The bar arrives as a raw int and is cast to ScrollBarConstants for the handler.
                _TextView.ehTextViewEvents_ChangeScrollInfo(pView, (ScrollBarConstants)iBar, iMinUnit, iMaxUnits, iVisibleUnits, iFirstVisibleUnit);
            }
            void IVsTextViewEvents.OnKillFocus(IVsTextView pView)
            {
                _TextView.ehTextViewEvents_KillFocus(pView);
            }
            void IVsTextViewEvents.OnSetBuffer(IVsTextView pView, IVsTextLines pBuffer)
            {
            }
            void IVsTextViewEvents.OnSetFocus(IVsTextView pView)
            {
                _TextView.ehTextViewEvents_SetFocus(pView);
            }
        }
        #endregion
        private enum CheckHandleResult
        {
            ValidHandleFound,
            InvalidHandleFound,
            NoHandleFound
        }
        /// <summary>
        /// Result of a pre-window-proc handler; CancelDefault keeps the message from reaching the
        /// editor.
        /// </summary>
        private enum MessageHandlingResult
        {
            DoDefault,
            CancelDefault
        }
    }
}
