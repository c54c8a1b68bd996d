/*
 * Implements a small borderless popup that draws a row of six image buttons above a progress area
 * and turns mouse activity into events. The designer buttons stay hidden and only give positions
 * and sizes; painting draws each button's image from its ImageList, using the button's state
 * number as the image index. Mouse handlers share the per-button state array: a press marks a
 * button down, moving the mouse can cancel that, and releasing fires the matching event only if
 * the button is still down. Pressing in the progress area drags the window instead. Hovering shows
 * a hint, and any movement of more than two pixels hides it.
 */
namespace DevExpress.SolriNex.PlugInCore
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;

    using DevExpress.SolriNex.Core;
    using DevExpress.SolriNex.UserControls;
    using DevExpress.SolriNex.Win32;

    using DevExpress.ZenmeRix.Controls.Utils;
    using DevExpress.ZenmeRix.Controls.Utils.Win;
    using DevExpress.ZenmeRix.Controls.XtraEditors;
    using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
    
    using RECT = DevExpress.SolriNex.Win32.RECT;
    
    /// <summary>
    /// Shaped popup panel whose window region is rebuilt on each Show from the current progress bar
    /// size. The button IDs and state numbers below index the hint and state arrays and the button
    /// image lists.
    /// </summary>
    public class TextChangeControlPanel : MessageHintBase
    {
        /// <summary>
        /// Win32 extended window styles for a window that does not take activation and acts as a
        /// tool window.
        /// </summary>
        private const int WS_EX_NOACTIVATE  = 0x08000000;
   	    private const int WS_EX_TOOLWINDOW  = 0x00000080;

        /// <summary>
        /// Button IDs index _ButtonHints and _ButtonStates. The public SetButtonState casts
        /// ControlButton straight to one of these IDs, so the enum values must match them.
        /// </summary>
        private const int  INT_ButtonIDNone       = -1;
        private const int  INT_ButtonIDReplace    = 0;
        private const int  INT_ButtonIDPrevCall   = 1;
        private const int  INT_ButtonIDNextCall   = 2;
        private const int  INT_ButtonIDSuspend    = 3;
        private const int  INT_ButtonIDStop       = 4;
        private const int  INT_ButtonIDReplaceAll = 5;

        /// <summary>
        /// State numbers double as image indexes in each button's ImageList (see DrawButtonState),
        /// so every button image list needs the normal, hover, down and disabled images in this
        /// order.
        /// </summary>
        private const int  INT_StateNormal        = 0;
        private const int  INT_StateHover         = 1;
        private const int  INT_StateDown          = 2;
        private const int  INT_StateDisabled      = 3;

        private const int  INT_HintShowMinDelay   = 1000;
        private const int  INT_HintShowMaxDelay  = 10000;

        private const int  INT_HintMinDisplayTime = 1000;
        private const int  INT_HintMaxDisplayTime = 5000;
        
        /// <summary>
        /// 131 is the sum of the designer button widths (22 + 20 + 21 + 20 + 20 + 28) and is the
        /// narrowest the progress area may become.
        /// </summary>
        private const int  INT_ButtonsCount       = 6;
        private const int  INT_ButtonsHeight      = 19;
        private const int  INT_AllButtonsWidth    = 131;
        
        /// <summary>
        /// SetProgressBarWidth clamps the width requested by the progress bar to the range from
        /// INT_AllButtonsWidth up to this value.
        /// </summary>
        private const int  INT_MaxProgressBarWidth     = 222;
        private const int  INT_DefaultProgressBarHeight = 15;

        private const int  INT_HintOffset          = 10;
        private const int  INT_HintWidth           = 200;
        private const int  INT_HintDisplayTime     = 6000;

        private const int  INT_DefaultWidth        = 135;
        private const int  INT_DefaultHeight       = 41;

        /// <summary>
        /// Layout of the two window parts in client pixels. The progress area starts 22 pixels
        /// down, below the 19-pixel button row plus a gap.
        /// </summary>
        private int        _ButtonBarVertOffset;
        private int        _ProgressBarHorzOffset;
        private int        _ProgressBarVertOffset;
        private int        _ProgressBarWidth;
        private int        _ProgressBarHeight;

        /// <summary>
        /// Holds the display-time setting read by HintDisplayTime. The hint window that is actually
        /// shown is _Hint.
        /// </summary>
        private DescriptionHint _DescriptionHint;
        private Rectangle    _ButtonBarBounds;
        private int          _HintDisplayTime;
        
        private String[]   _ButtonHints;
        /// <summary>
        /// One state number per button ID. ResetButtonStates clears hover and down back to normal
        /// but keeps disabled.
        /// </summary>
        private int[]      _ButtonStates;
        private int        _DisableIconState;
        /// <summary>
        /// Set only by a left press in the progress area. While it is set and no button is down,
        /// MouseMove moves the window.
        /// </summary>
        private bool       _LeftMouseButtonPushed;
        /// <summary>
        /// Negated client point of the press, added to the screen cursor position to keep the grab
        /// point under the cursor while dragging.
        /// </summary>
        private Point      _MouseOffset;
        private HintProgressBar  _ProgressBar;
        
        private bool       _AutoChangeProgressBar;
        private bool       _HintIsShown;
        /// <summary>
        /// Cleared whenever a hint is closed, so hovering does not reopen it. MouseMove sets it
        /// again once the cursor moves onto a different button or onto the locked-file icon.
        /// </summary>
        private bool       _CanActivateHint;
        /// <summary>
        /// Button that was under the cursor when the hint was last closed. It is compared in
        /// MouseMove to decide whether a new hint may appear.
        /// </summary>
        private int        _ButtonUnderMouseAtHide;

        /// <summary>
        /// The value (-1, -1) marks that no mouse position has been recorded yet.
        /// </summary>
        private Point      _CursorPos;
        private TRACKMOUSEEVENT _TrackMouseEventRequestArgs;

        /// <summary>
        /// Hint window created on demand by the Hint property and released by HideHint.
        /// </summary>
        private DescriptionHint _Hint;

		private System.Windows.Forms.ImageList ilButtonsReplace;
        private ImageList ilButtonsPrevCall;
		private System.Windows.Forms.ImageList ilButtonsNextCall;
		private System.Windows.Forms.ImageList ilButtonsSuspend;
		private System.Windows.Forms.ImageList ilButtonsReplaceAll;
		private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnReplace;
		private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnPrevCall;
		private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnNextCall;
		private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnSuspend;
  		private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnReplaceAll;
		private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnStop;

		private ImageList ilButtonsStop;
        private ImageList imOtherIcons;

        private TextChangePanelState _State;

        private Color    _ProgressBarBorderColor;
        private Color    _ProgressBarBackColor;
        private Color    _BarPanelBorderColor;
        private Color    _BarPanelBackColor;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        protected string _ReplaceButtonText;
        protected string _PreviousButtonText;
        protected string _NextButton;
        protected string _SuspendButtonText;
        protected string _StopButtonText;
        protected string _ReplaceAllButtonText;
        protected string _LockedFileShortInformation;

        /// <summary>
        /// The order of calls matters. The image lists and buttons must exist before anything reads
        /// their sizes. The texts must be loaded before InitializeHint copies them into
        /// _ButtonHints. The arrays are allocated in InitializeVariables before InitializeHint and
        /// SetDefaultButtonStates use them.
        /// </summary>
        public TextChangeControlPanel()
        {
            InitializeComponent();
            
            LoadUserInterfaceText();
            
            InitializeVariables();
            
            InitializeHint();
            
            SetDefaultButtonStates();
    
            EnableDoubleBuffering();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Only managed components such as the image lists are disposed here, and only when
            // called from Dispose rather than from a finalizer.
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
		
        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TextChangeControlPanel));
            this.btnReplace = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.ilButtonsReplace = new System.Windows.Forms.ImageList(this.components);
            this.ilButtonsPrevCall = new System.Windows.Forms.ImageList(this.components);
            this.ilButtonsNextCall = new System.Windows.Forms.ImageList(this.components);
            this.ilButtonsSuspend = new System.Windows.Forms.ImageList(this.components);
            this.ilButtonsReplaceAll = new System.Windows.Forms.ImageList(this.components);
            this.btnPrevCall = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.btnNextCall = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.btnSuspend = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.btnReplaceAll = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.btnStop = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.ilButtonsStop = new System.Windows.Forms.ImageList(this.components);
            this.imOtherIcons = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // btnReplace
            // 
            this.btnReplace.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
            this.btnReplace.ImageAlignment = DevExpress.ZenmeRix.Controls.Utils.HorzAlignment.Center;
            this.btnReplace.ImageIndex = 0;
            this.btnReplace.ImageList = this.ilButtonsReplace;
            this.btnReplace.Location = new System.Drawing.Point(0, 0);
            this.btnReplace.Name = "btnReplace";
            this.btnReplace.Size = new System.Drawing.Size(22, 19);
            this.btnReplace.TabIndex = 0;
            this.btnReplace.Visible = false;
            // 
            // ilButtonsReplace
            // 
            this.ilButtonsReplace.ColorDepth = System.Windows.Forms.ColorDepth.Depth16Bit;
            this.ilButtonsReplace.ImageSize = new System.Drawing.Size(22, 19);
            this.ilButtonsReplace.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilButtonsReplace.ImageStream")));
            this.ilButtonsReplace.TransparentColor = System.Drawing.Color.Black;
            // 
            // ilButtonsPrevCall
            // 
            this.ilButtonsPrevCall.ColorDepth = System.Windows.Forms.ColorDepth.Depth16Bit;
            this.ilButtonsPrevCall.ImageSize = new System.Drawing.Size(20, 19);
            this.ilButtonsPrevCall.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilButtonsPrevCall.ImageStream")));
            this.ilButtonsPrevCall.TransparentColor = System.Drawing.Color.Black;
            // 
            // ilButtonsNextCall
            // 
            this.ilButtonsNextCall.ColorDepth = System.Windows.Forms.ColorDepth.Depth16Bit;
            this.ilButtonsNextCall.ImageSize = new System.Drawing.Size(21, 19);
            this.ilButtonsNextCall.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilButtonsNextCall.ImageStream")));
            this.ilButtonsNextCall.TransparentColor = System.Drawing.Color.Black;
            // 
            // ilButtonsSuspend
            // 
            this.ilButtonsSuspend.ColorDepth = System.Windows.Forms.ColorDepth.Depth16Bit;
            this.ilButtonsSuspend.ImageSize = new System.Drawing.Size(20, 19);
            this.ilButtonsSuspend.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilButtonsSuspend.ImageStream")));
            this.ilButtonsSuspend.TransparentColor = System.Drawing.Color.Black;
            // 
            // ilButtonsReplaceAll
            // 
            this.ilButtonsReplaceAll.ColorDepth = System.Windows.Forms.ColorDepth.Depth16Bit;
            this.ilButtonsReplaceAll.ImageSize = new System.Drawing.Size(28, 19);
            this.ilButtonsReplaceAll.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilButtonsReplaceAll.ImageStream")));
            this.ilButtonsReplaceAll.TransparentColor = System.Drawing.Color.Black;
            // 
            // btnPrevCall
            // 
            this.btnPrevCall.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
            this.btnPrevCall.ImageAlignment = DevExpress.ZenmeRix.Controls.Utils.HorzAlignment.Center;
            this.btnPrevCall.ImageIndex = 0;
            this.btnPrevCall.ImageList = this.ilButtonsPrevCall;
            this.btnPrevCall.Location = new System.Drawing.Point(22, 0);
            this.btnPrevCall.Name = "btnPrevCall";
            this.btnPrevCall.Size = new System.Drawing.Size(20, 19);
            this.btnPrevCall.TabIndex = 1;
            this.btnPrevCall.Visible = false;
            // 
            // btnNextCall
            // 
            this.btnNextCall.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
            this.btnNextCall.ImageAlignment = DevExpress.ZenmeRix.Controls.Utils.HorzAlignment.Center;
            this.btnNextCall.ImageIndex = 0;
            this.btnNextCall.ImageList = this.ilButtonsNextCall;
            this.btnNextCall.Location = new System.Drawing.Point(42, 0);
            this.btnNextCall.Name = "btnNextCall";
            this.btnNextCall.Size = new System.Drawing.Size(21, 19);
            this.btnNextCall.TabIndex = 2;
            this.btnNextCall.Visible = false;
            // 
            // btnSuspend
            // 
            this.btnSuspend.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
            this.btnSuspend.ImageAlignment = DevExpress.ZenmeRix.Controls.Utils.HorzAlignment.Center;
            this.btnSuspend.ImageIndex = 0;
            this.btnSuspend.ImageList = this.ilButtonsSuspend;
            this.btnSuspend.Location = new System.Drawing.Point(63, 0);
            this.btnSuspend.Name = "btnSuspend";
            this.btnSuspend.Size = new System.Drawing.Size(20, 19);
            this.btnSuspend.TabIndex = 3;
            this.btnSuspend.Visible = false;
            // 
            // btnReplaceAll
            // 
            this.btnReplaceAll.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
            this.btnReplaceAll.ImageAlignment = DevExpress.ZenmeRix.Controls.Utils.HorzAlignment.Center;
            this.btnReplaceAll.ImageIndex = 0;
            this.btnReplaceAll.ImageList = this.ilButtonsReplaceAll;
            this.btnReplaceAll.Location = new System.Drawing.Point(103, 0);
            this.btnReplaceAll.Name = "btnReplaceAll";
            this.btnReplaceAll.Size = new System.Drawing.Size(28, 19);
            this.btnReplaceAll.TabIndex = 4;
            this.btnReplaceAll.Visible = false;
            // 
            // btnStop
            // 
            this.btnStop.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
            this.btnStop.ImageAlignment = DevExpress.ZenmeRix.Controls.Utils.HorzAlignment.Center;
            this.btnStop.ImageIndex = 0;
            this.btnStop.ImageList = this.ilButtonsStop;
            this.btnStop.Location = new System.Drawing.Point(83, 0);
            this.btnStop.Name = "btnStop";
            this.btnStop.Size = new System.Drawing.Size(20, 19);
            this.btnStop.TabIndex = 5;
            this.btnStop.Visible = false;
            // 
            // ilButtonsStop
            // 
            this.ilButtonsStop.ColorDepth = System.Windows.Forms.ColorDepth.Depth16Bit;
            this.ilButtonsStop.ImageSize = new System.Drawing.Size(20, 19);
            this.ilButtonsStop.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilButtonsStop.ImageStream")));
            this.ilButtonsStop.TransparentColor = System.Drawing.Color.Black;
            // 
            // imOtherIcons
            // 
            this.imOtherIcons.ColorDepth = System.Windows.Forms.ColorDepth.Depth16Bit;
            this.imOtherIcons.ImageSize = new System.Drawing.Size(16, 16);
            this.imOtherIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imOtherIcons.ImageStream")));
            this.imOtherIcons.TransparentColor = System.Drawing.Color.Lime;
            // 
            // TextChangeControlPanel
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(247)), ((System.Byte)(247)), ((System.Byte)(255)));
            this.BorderColor = System.Drawing.Color.Empty;
            this.ClientSize = new System.Drawing.Size(134, 41);
            this.Controls.Add(this.btnStop);
            this.Controls.Add(this.btnReplaceAll);
            this.Controls.Add(this.btnSuspend);
            this.Controls.Add(this.btnNextCall);
            this.Controls.Add(this.btnPrevCall);
            this.Controls.Add(this.btnReplace);
            this.HasBorder = false;
            this.HasShadow = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TextChangeControlPanel";
            this.ShadowSize = 2;
            this.MouseDown+=new MouseEventHandler(MouseDownEventHandler);
            this.Closing += new System.ComponentModel.CancelEventHandler(TextChangeControlPanel_Closing);
            this.MouseUp+=new MouseEventHandler(MouseUpEventHandler);
            this.MouseHover+=new EventHandler(MouseHoverEventHandler);
            this.Move+=new EventHandler(TextChangeControlPanel_Move);
            this.Paint+=new PaintEventHandler(ReplaceControlPanelPaint);
            this.MouseMove+=new MouseEventHandler(MouseMoveEventHandler);
            this.MouseLeave+=new EventHandler(MouseLeaveEventHandler);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Virtual so a subclass can supply other texts. Because it runs from the base constructor,
        /// an override executes before the derived constructor body and cannot rely on fields set
        /// there.
        /// </summary>
        protected virtual void LoadUserInterfaceText()
        {
            _ReplaceButtonText       = "Replace this call.";
            _PreviousButtonText      = "Show previous call.";
            _NextButton              = "Show next call.";
            _SuspendButtonText       = "Suspend replace.";
            _StopButtonText          = "Stop replace.";
            _ReplaceAllButtonText    = "Replace all calls.";
            _LockedFileShortInformation = "This file is locked (click icon for more information)";
        }

        /// <summary>
        /// Factory hook, called during construction with the full button-row width and the default
        /// height of 15.
        /// </summary>
        protected virtual HintProgressBar CreateProgressBar(int width, int height)
        {
            return new HintProgressBar(width, height);
        }

        private void InitializeVariables()
        {
            _ButtonBarVertOffset = 0;
            _ProgressBarHorzOffset = 0;
            _ProgressBarVertOffset = 22;
            _ProgressBarWidth = INT_AllButtonsWidth;
            _ProgressBarHeight = 32;

            _DescriptionHint = new DescriptionHint();

            // The third and fourth arguments are edge coordinates (offset plus size), giving a
            // button-bar rectangle from (0, 0) to (131, 19).
            _ButtonBarBounds = (Rectangle) new RECT(_ProgressBarHorzOffset, _ButtonBarVertOffset, _ProgressBarHorzOffset + INT_AllButtonsWidth, _ButtonBarVertOffset + INT_ButtonsHeight);
            _HintDisplayTime = INT_HintMaxDisplayTime;
            
            _ButtonHints = new String[INT_ButtonsCount];
            _ButtonStates = new int[INT_ButtonsCount];
            
            _DisableIconState = INT_StateNormal;
            _LeftMouseButtonPushed = false;
            _AutoChangeProgressBar = true;

            _HintIsShown = false;
            _CanActivateHint = true;
            _ButtonUnderMouseAtHide = INT_ButtonIDNone;

            // Sentinel value, so the first MouseMove only records a position and does not hide a
            // hint.
            _CursorPos = new Point(-1, -1);
            _TrackMouseEventRequestArgs = new TRACKMOUSEEVENT();
            _TrackMouseEventRequestArgs.Initialize();

            // The bar starts as wide as the button row. SetValues later resizes the panel from the
            // bar's optimal size.
            _ProgressBar = CreateProgressBar(INT_AllButtonsWidth, INT_DefaultProgressBarHeight);

            _State = TextChangePanelState.Normal;
            // Colors are set once here; the PanelState setter recolors on later state changes.
            SetBarColors(_State);
        }

        private void InitializeHint()
        {
            _DescriptionHint.DisplayTime = _HintDisplayTime;
            // Hint texts are stored at each button ID, so MouseHoverEventHandler can look them up
            // by the ID of the button under the cursor.
            _ButtonHints[INT_ButtonIDReplace] = _ReplaceButtonText;
            _ButtonHints[INT_ButtonIDPrevCall] = _PreviousButtonText;
            _ButtonHints[INT_ButtonIDNextCall] = _NextButton;
            _ButtonHints[INT_ButtonIDSuspend] = _SuspendButtonText;
            _ButtonHints[INT_ButtonIDStop] = _StopButtonText;
            _ButtonHints[INT_ButtonIDReplaceAll] = _ReplaceAllButtonText;
        }
 
        private void SetDefaultButtonStates()
        {
            for (int ci = 0; ci < INT_ButtonsCount; ++ci)
                _ButtonStates[ci] = INT_StateNormal;
        }

        private void EnableDoubleBuffering()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            UpdateStyles();
        }

        /// <summary>
        /// Normal gets the blue scheme; every other state falls through to the red scheme.
        /// DrawProgressBar reads these fields on every paint.
        /// </summary>
        private void SetBarColors(TextChangePanelState state)
        {
            if (state == TextChangePanelState.Normal)
            {
                _ProgressBarBorderColor = Color.Blue;
                _ProgressBarBackColor = Color.CornflowerBlue;
                _BarPanelBorderColor = Color.FromArgb(206, 214, 230);
                _BarPanelBackColor = Color.FromArgb(247, 247, 255);
                return;
            }
            _ProgressBarBorderColor = Color.FromArgb(189, 000, 000);
            _ProgressBarBackColor = Color.FromArgb(240, 090, 090);
            _BarPanelBorderColor = Color.FromArgb(239, 206, 206);
            _BarPanelBackColor = Color.FromArgb(255, 247, 247);
        }
        
        /// <summary>
        /// Lazily creates a new hint when there is none or the previous one was disposed. This
        /// allows HideHint to close and drop the window freely.
        /// </summary>
        private DescriptionHint Hint
        {
            get
            {
                if (!HintIsValid())
                    _Hint = RequestNewHint();
                return _Hint;
            }
        }

        private DescriptionHint RequestNewHint()
        {
            return new DescriptionHint();
        }

        private bool HintIsValid()
        {
            return (_Hint != null && !_Hint.IsDisposed);
        }

        private void PrepareHintForText(String text)
        {
            if (text == null)
                text = "";
            Hint.Hint = text;
        }

        /// <summary>
        /// Places the hint 10 pixels below and to the right of the cursor, then shifts it left if
        /// it would cross the screen's right edge. For example, with a screen right edge of 1920,
        /// cursor x of 1800 and hint width of 200, the x goes from 1810 to 1720. The bottom edge is
        /// not adjusted.
        /// </summary>
        private Point GetBestHintLocation()
        {
            // start offset
            Point hintLocation = new Point(System.Windows.Forms.Cursor.Position.X + INT_HintOffset,
                                           System.Windows.Forms.Cursor.Position.Y + INT_HintOffset);

            Screen screen = Screen.FromPoint(hintLocation);
            if (screen == null)
                return hintLocation;

            Rectangle screenBounds = screen.Bounds;
            if (screenBounds.Right < hintLocation.X + Hint.Width)
                hintLocation.Offset(screenBounds.Right - (hintLocation.X + Hint.Width), 0);

            return hintLocation;
        }

        /// <summary>
        /// Always clears the shown flag. If a hint window exists, it records which button is under
        /// the cursor, blocks reactivation until the mouse moves elsewhere, and closes the window.
        /// Otherwise it forgets the remembered button.
        /// </summary>
        private void HideHint()
        {
            _HintIsShown = false;
            if (HintIsValid())
            {
                // Cursor.Position is in screen coordinates, while GetButtonIDByCoord expects
                // client coordinates.
                Point mousePositionLocal = (Point) NativeMethods.ScreenToClient((HWND) Handle, (POINT) System.Windows.Forms.Cursor.Position);
                _ButtonUnderMouseAtHide = GetButtonIDByCoord(mousePositionLocal.X, mousePositionLocal.Y);
                _CanActivateHint = false;
                _Hint.Close();
                _Hint = null;
            }
            else
                _ButtonUnderMouseAtHide = INT_ButtonIDNone;
        }

        /// <summary>
        /// Null or empty text shows nothing. The text is set before the location because
        /// GetBestHintLocation uses the hint's width.
        /// </summary>
        private void DisplayHint(String text)
        {
            if (text == null || text.Length == 0)
                return;
            PrepareHintForText(text);
            Hint.Location = GetBestHintLocation();
            Hint.DisplayTime = _HintDisplayTime;
            _HintIsShown = true;
            // Widens the hint by 2 pixels just before showing it.
            Hint.Width += 2;
            Hint.Show();
        }

        private void InitiateHint(String text)
        {
            DisplayHint(text);
        }

        /// <summary>
        /// Clamps to the range 131 to 222. For example, a request of 300 becomes 222, and a request
        /// of 100 becomes 131.
        /// </summary>
        private void SetProgressBarWidth(int value)
        {
            _ProgressBarWidth = value;
            if (_ProgressBarWidth < INT_AllButtonsWidth)
                _ProgressBarWidth = INT_AllButtonsWidth;
            else
            if (_ProgressBarWidth > INT_MaxProgressBarWidth)
                _ProgressBarWidth = INT_MaxProgressBarWidth;
        }

        private void SetProgressBarHeight(int value)
        {
            _ProgressBarHeight = value;
        }

        private void SetHintShowDelay(int interval)
        {
            int i = interval;
            if (interval < INT_HintShowMinDelay)
                i = INT_HintShowMinDelay;
            if (i > INT_HintShowMaxDelay)
                i = INT_HintShowMaxDelay;
        }

        /// <summary>
        /// Clamps to the range 1000 to 5000 ms (8000 becomes 5000, 200 becomes 1000) and stores the
        /// result on _DescriptionHint, where the HintDisplayTime getter reads it.
        /// </summary>
        private void SetHintDisplayTime(int time)
        {
            int t = time;
            if (time < INT_HintMinDisplayTime)
                t = INT_HintMinDisplayTime;
            if (t > INT_HintMaxDisplayTime)
                t = INT_HintMaxDisplayTime;
            _DescriptionHint.DisplayTime = t; 
        }
        
        /// <summary>
        /// Resets every other non-disabled button first, so at most one button holds hover or down
        /// at a time. This also cancels a pending press on another button.
        /// </summary>
        private void SetButtonState(int button, int state)
        {
            ResetButtonStates();
            _ButtonStates[button] = state;
            Invalidate();
        }

        /// <summary>
        /// GetButtonStateByEnum maps only Normal and Disabled, so this public path can enable or
        /// disable a button but never sets hover or down. The cast enum value is used as an index
        /// without a range check.
        /// </summary>
        public void SetButtonState (ControlButton button, ButtonState state)
        {
            ResetButtonStates();
            int controlButton = GetButtonIDByEnum(button);
            int stateOfButton = GetButtonStateByEnum(state);
            _ButtonStates[controlButton] = stateOfButton;
            Invalidate();
        }

        private void SetDisableIconState(int state)
        {
            ResetButtonStates();
            _DisableIconState = state;
            Invalidate();
        }

        private bool CheckArrayBounds(int button)
        {
            if (button >= 0 && button < INT_ButtonsCount)
                return true;
            return false;
        }

        /// <summary>
        /// MouseMove uses this to stop dragging while a button is held.
        /// </summary>
        private bool AnyButtonIsDown()
        {
            for (int ci = 0; ci < _ButtonStates.Length; ci++)
                if (_ButtonStates[ci] == INT_StateDown)
                    return true;
            return false;
        }

        private void AddRectangleToPath(GraphicsPath graphicsPath, int xPos, int yPos, int width, int height)
        {
            graphicsPath.AddRectangle(new Rectangle(xPos, yPos, width, height));
        }

        /// <summary>
        /// Builds the button row's outline. The top and bottom rows are per-button one-pixel strips
        /// with one-pixel notches between buttons and at the ends, while rows 1 to 17 span the full
        /// 131-pixel width.
        /// </summary>
        private void AddButtonBarRegion(GraphicsPath path)
        {
            AddRectangleToPath(path, 1, 0, 20, 1);
            AddRectangleToPath(path, 23, 0, 18, 1);
            AddRectangleToPath(path, 43, 0, 19, 1);
            AddRectangleToPath(path, 64, 0, 18, 1);
            AddRectangleToPath(path, 84, 0, 18, 1);
            AddRectangleToPath(path, 104, 0, 26, 1);

            AddRectangleToPath(path, 1, 18, 20, 1);
            AddRectangleToPath(path, 23, 18, 18, 1);
            AddRectangleToPath(path, 43, 18, 19, 1);
            AddRectangleToPath(path, 64, 18, 18, 1);
            AddRectangleToPath(path, 84, 18, 18, 1);
            AddRectangleToPath(path, 104, 18, 26, 1);

            AddRectangleToPath(path, 0, 1, INT_AllButtonsWidth, 17);
            AddRectangleToPath(path, 2, 18, 1, 1);
        }
        
        /// <summary>
        /// The progress area is a rectangle with its four corner pixels left out: the first and
        /// last rows are two pixels narrower and shifted in by one pixel.
        /// </summary>
        private void AddProgressBarRegion(GraphicsPath path)
        {
            AddRectangleToPath(path, _ProgressBarHorzOffset + 1, _ProgressBarVertOffset, _ProgressBarWidth - 2, 1);
            AddRectangleToPath(path, _ProgressBarHorzOffset + 1, _ProgressBarVertOffset + _ProgressBarHeight - 1, _ProgressBarWidth - 2, 1);
            AddRectangleToPath(path, _ProgressBarHorzOffset, _ProgressBarVertOffset + 1, _ProgressBarWidth, _ProgressBarHeight - 2);
        }

        /// <summary>
        /// The region is assigned in finally, so the window gets a region from whatever shapes were
        /// added even if adding one throws.
        /// </summary>
        private void PrepareForm()
        {
            GraphicsPath graphicsPath = new GraphicsPath();
            try
            {
                AddButtonBarRegion(graphicsPath);
                AddProgressBarRegion(graphicsPath);
            }
            finally
            {
                Region = new Region(graphicsPath);
            }
        }

        /// <summary>
        /// Brings the window to the top at the given screen position without activating it or
        /// changing its size.
        /// </summary>
        private void ShowWindow(IWin32Window window, Point position)
        {
            NativeMethods.SetWindowPos(window, Constants.HWND_TOP, position.X, position.Y, 0, 0, WindowPosFlags.SWP_NOACTIVATE | WindowPosFlags.SWP_NOSIZE | WindowPosFlags.SWP_SHOWWINDOW);
        }

        /// <summary>
        /// Screen-space rectangles for the two parts, one pixel smaller to match the drawn
        /// outlines. MultiRectShadow uses them so the shadow follows the shaped window rather than
        /// its full bounding box.
        /// </summary>
        private ArrayList GetShadowRects()
        {
            ArrayList shadowRects = new ArrayList();
            shadowRects.Add(new Rectangle(Left, Top, INT_AllButtonsWidth - 1, INT_ButtonsHeight - 1)); // add button bar rect
            shadowRects.Add(new Rectangle(Left, Top + _ProgressBarVertOffset - 1, _ProgressBarWidth - 1, _ProgressBarHeight));
            return shadowRects;
        }

        /// <summary>
        /// A 16x16 icon inset 2 pixels from the top-right corner of the progress area. With the
        /// default width of 131, it sits at (113, 24).
        /// </summary>
        private Rectangle GetDisableIconBounds()
        {
            Rectangle progressBarBounds = new Rectangle(_ProgressBarHorzOffset, _ProgressBarVertOffset, _ProgressBarWidth, _ProgressBarHeight);
            int iconOffset = 2;
            return new Rectangle(progressBarBounds.Right - imOtherIcons.ImageSize.Width - iconOffset,
                                 progressBarBounds.Top + iconOffset,
                                 imOtherIcons.ImageSize.Width,
                                 imOtherIcons.ImageSize.Height);
        }

        /// <summary>
        /// The state number is passed as the image index, and the image is drawn at the hidden
        /// designer button's location and size.
        /// </summary>
        private void DrawButtonState (SimpleButton button, Graphics graphics, int state)
        {
            if (button == null)
                return;

            ImageList imageList = GetImageListForButton(button);
            imageList.Draw (graphics, button.Location.X, button.Location.Y, button.Width, button.Height, state);
        }

        /// <summary>
        /// The icon appears only in the ErrorWithIcon state: image 1 while hovered, image 0
        /// otherwise.
        /// </summary>
        private void DrawDisableIcon(Graphics graphics)
        {
            if (_State != TextChangePanelState.ErrorWithIcon)
                return;

            Rectangle disableIconBounds = GetDisableIconBounds();
            switch (_DisableIconState)
            {
                case INT_StateHover:
                    imOtherIcons.Draw(graphics, disableIconBounds.Left, disableIconBounds.Top, 1);
                    break;
                default:
                    imOtherIcons.Draw(graphics, disableIconBounds.Left, disableIconBounds.Top, 0);
                    break;
            }
        }

        private void DrawProgressBar(Graphics graphics)
        {
            if (graphics == null)
                return;

            Rectangle progressBarBounds = new Rectangle(_ProgressBarHorzOffset, _ProgressBarVertOffset, _ProgressBarWidth, _ProgressBarHeight);
            // One pixel smaller because DrawRectangle covers width + 1 by height + 1 pixels, which
            // would otherwise put the border outside the fill.
            Rectangle progressBarOuterBounds = new Rectangle(progressBarBounds.Left, progressBarBounds.Top, progressBarBounds.Width - 1, progressBarBounds.Height - 1);

            graphics.FillRectangle(new SolidBrush(_BarPanelBackColor), progressBarBounds);
            graphics.DrawRectangle(new Pen(_BarPanelBorderColor, 1), progressBarOuterBounds);
            // The colors are pushed to the bar on every paint, so a PanelState change appears
            // after the next Invalidate.
            _ProgressBar.BorderColor = _ProgressBarBorderColor;
            _ProgressBar.FillColor = _ProgressBarBackColor;
            _ProgressBar.Draw(graphics, progressBarBounds);

            DrawDisableIcon(graphics);
        }
        
        /// <summary>
        /// Also clears the icon hover. Disabled buttons stay disabled, so enabling or disabling
        /// only happens through SetButtonState.
        /// </summary>
        private void ResetButtonStates()
        {
            _DisableIconState = INT_StateNormal;
            for (int ci = 0; ci < INT_ButtonsCount; ci++)
                if (_ButtonStates[ci] != INT_StateDisabled)
                    _ButtonStates[ci] = INT_StateNormal;
        }

        private void ResetButtonStates(bool needToInvalidate)
        {
            ResetButtonStates();
            if (needToInvalidate)
                Invalidate();
        }

        /// <summary>
        /// Returns None above or below the bar (y outside 0 to 19). Otherwise it walks the buttons
        /// left to right in their designer layout order. The first range includes x = 0 and x = 22,
        /// and the others exclude their left edge, so the ranges are [0, 22], (22, 42], (42, 63],
        /// (63, 83], (83, 103] for Stop and (103, 131]. For example, x = 50 gives NextCall. The
        /// hard-coded offsets repeat the designer widths and must change with them.
        /// </summary>
        private int GetButtonIDByCoord (int x, int y)
        {
            int result = INT_ButtonIDNone;
            if (y < _ButtonBarBounds.Top || y > _ButtonBarBounds.Bottom)
                return result;

            int xOffset = _ButtonBarBounds.Left;
            if (x >= xOffset && x <= xOffset + btnReplace.Width)          // 0
                result = INT_ButtonIDReplace;
            else
                if (x > xOffset + 22 && x <= xOffset + 22 + btnPrevCall.Width) // 1
                    result = INT_ButtonIDPrevCall;
                else
                    if (x > xOffset + 22 + 20 && x <= xOffset + 22 + 20 + btnNextCall.Width)     // 2
                        result = INT_ButtonIDNextCall;
                    else
                        if (x > xOffset + 22 + 20 + 21 && x <= xOffset + 22 + 20 + 21 + btnSuspend.Width) // 3
                            result = INT_ButtonIDSuspend;
                        else
                            if (x > xOffset + 22 + 20 + 21 + 20 && x <= xOffset + 22 + 20 + 21 + 20 + btnStop.Width)     // 4
                                result = INT_ButtonIDStop;
                            else
                                if (x > xOffset + 22 + 20 + 21 + 20 + 20 && x <= xOffset + 22 + 20 + 21 + 20 + 20 + btnReplaceAll.Width) // 5
                                    result = INT_ButtonIDReplaceAll;
            return result;
        }

        public int GetButtonIDByEnum (ControlButton button)
        {
            return (int) button;
        }

        /// <summary>
        /// Any state other than Normal or Disabled also becomes Normal.
        /// </summary>
        private int GetButtonStateByEnum (ButtonState state)
        {
            if (state == ButtonState.Normal)
                return INT_StateNormal;
            if (state == ButtonState.Disabled)
                return INT_StateDisabled;
            return INT_StateNormal;
        }

        private ImageList GetImageListForButton (SimpleButton button)
        {
            if (button == null)
                return null;
            if (button == btnReplace)
                return ilButtonsReplace;
            if (button == btnPrevCall)
                return ilButtonsPrevCall;
            if (button == btnNextCall)
                return ilButtonsNextCall;
            if (button == btnSuspend)
                return ilButtonsSuspend;
            if (button == btnStop)
                return ilButtonsStop;
            if (button == btnReplaceAll)
                return ilButtonsReplaceAll;
            return null;
        }

        /// <summary>
        /// The hit test runs only in ErrorWithIcon, matching when the icon is drawn.
        /// </summary>
        private bool MouseInDisableIcon(int x, int y)
        {
            if (_State != TextChangePanelState.ErrorWithIcon)
                return false;

            Rectangle disableIconBounds = GetDisableIconBounds();
            return !disableIconBounds.IsEmpty && disableIconBounds.Contains(x, y);
        }

        /// <summary>
        /// Leaving the bar clears hover and down states and repaints, which also cancels a pressed
        /// button. The mouse-up will then not fire it.
        /// </summary>
        private bool CheckButtonBarBounds(int x, int y)
        {
            if (x < _ButtonBarBounds.Left || x > _ButtonBarBounds.Right || y < _ButtonBarBounds.Top || y > _ButtonBarBounds.Bottom)
            {
                ResetButtonStates(true);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The icon hover takes priority over button hover. A button that is down or disabled keeps
        /// its state, so moving within a pressed button does not cancel the press.
        /// </summary>
        private void DrawHoverButtonState(int x, int y)
        {
            if (MouseInDisableIcon(x, y))
            {
                SetDisableIconState(INT_StateHover);
                return;
            }
            if (!CheckButtonBarBounds(x, y))
                return;
            // Check if any button is in hover state

            int buttonID = GetButtonIDByCoord(x, y);
            if (buttonID == INT_ButtonIDNone)
                return;
            if (_ButtonStates[buttonID] != INT_StateDisabled && _ButtonStates[buttonID] != INT_StateDown)
                SetButtonState(buttonID, INT_StateHover);
        }

        protected void OnReplaceButtonClick()
        {
            if (Commited != null)
            {
                EventArgs e = new EventArgs();
                Commited(this, e);
            }
        }

        /// <summary>
        /// The progress bar is stepped before handlers run, so they see the updated value. Next
        /// works the same way with +1.
        /// </summary>
        protected void OnPreviousButtonClick()
        {
            Step(-1);
            if (FocusPreviousCall != null)
            {
                EventArgs e = new EventArgs();
                FocusPreviousCall(this, e);
            }
        }

        protected void OnNextButtonClick()
        {
            Step(1);
            if (FocusNextCall != null)
            {
                EventArgs e = new EventArgs();
                FocusNextCall(this, e);
            }
        }

        protected void OnSuspendButtonClick()
        {
            if (Suspended != null)
            {
                EventArgs e = new EventArgs();
                Suspended(this, e);
            }
        }

        protected void OnStopButtonClick()
        {
            if (Stopped != null)
            {
                EventArgs e = new EventArgs();
                Stopped(this, e);
            }
        }

        protected void OnReplaceAllButtonClick()
        {
            if (AllCommited != null)
            {
                EventArgs e = new EventArgs();
                AllCommited(this, e);
            }
        }

        /// <summary>
        /// Only fires if the button under the release is still in the down state. A press that
        /// moved onto another button, or off the bar, has been reset by then and fires nothing.
        /// </summary>
        private void ProcessButtonClick(int buttonID)
        {
            if (buttonID == INT_ButtonIDNone)
                return;
            if (_ButtonStates[buttonID] != INT_StateDown)
                return;

            switch (buttonID)
            {
                case INT_ButtonIDReplace: // 0
                    OnReplaceButtonClick();
                    break;
                case INT_ButtonIDPrevCall: // 1
                    OnPreviousButtonClick();
                    break;
                case INT_ButtonIDNextCall: // 2
                    OnNextButtonClick();
                    break;
                case INT_ButtonIDSuspend: // 3
                    OnSuspendButtonClick();
                    break;
                case INT_ButtonIDStop: // 4
                    OnStopButtonClick();
                    break;
                case INT_ButtonIDReplaceAll: // 5
                    OnReplaceAllButtonClick();
                    break;
            }
        }

        protected void OnLockFileHintActivated()
        {
            if (LockFileHintActivated != null)
            {
                EventArgs e = new EventArgs();
                LockFileHintActivated(this, e);
            }
        }

        #region Shadows
        /// <summary>
        /// Not done in design mode. A window parked at X = -10000 is treated as hidden and gets its
        /// shadows hidden instead of rebuilt.
        /// </summary>
        protected override void UpdateShadows()
        {
            if (DesignMode)
                return;

            bool visible = Visible && (Bounds.X != -10000);
            if (visible)
            {
                ArrayList shadowRects = GetShadowRects();
                MultiRectShadow.CreateMultiRectShadows(Shadows, ShadowSize, HasShadow, this, shadowRects);
            }
            else
                Shadow.HideShadows(Shadows);
        }
        #endregion

        /// <summary>
        /// The region is rebuilt here from the current progress bar size, so SetValues must run
        /// before Show for the shape to match the new size.
        /// </summary>
        public override void Show()
        {
            PrepareForm();
            base.Show();
        }

        /// <summary>
        /// Adds the delta to the bar's value and repaints; any clamping is left to HintProgressBar.
        /// </summary>
        public void Step(int value)
        {
            _ProgressBar.Value = _ProgressBar.Value + value;
            Invalidate();
        }

        /// <summary>
        /// Clamps the current value to 1 through MaxValue. If MaxValue is below 1, the second check
        /// wins, so MaxValue 0 gives a value of 0. The panel is then sized to the bar's clamped
        /// optimal size plus the 22-pixel top offset. For example, an optimal size of 180x30 gives
        /// a 180x52 window.
        /// </summary>
        public void SetValues(int MaxValue, int currentValue)
        {
            if (currentValue < 1) currentValue = 1;
            if (currentValue > MaxValue) currentValue = MaxValue;

            _ProgressBar.MaxValue = MaxValue;
            _ProgressBar.Value = currentValue;
            Size progressBarOptimizedSize = _ProgressBar.GetOptimalSize(this.CreateGraphics());
            SetProgressBarWidth(progressBarOptimizedSize.Width);
            SetProgressBarHeight(progressBarOptimizedSize.Height);
            Size = new Size(_ProgressBarHorzOffset + _ProgressBarWidth, _ProgressBarVertOffset + _ProgressBarHeight);
        }

        public static int DefaultWidth 
        {
            get { return INT_DefaultWidth; }
        }

        public static int DefaultHeight
        { 
            get { return INT_DefaultHeight; } 
        }

        public TextChangePanelState PanelState
        {
            get { return _State; }
            // Recolors from the new state and repaints. The state also decides whether the
            // locked-file icon is drawn and hit-tested.
            set 
            { 
                _State = value;
                SetBarColors(_State);
                Invalidate();
            }
        }


        #region AutoShowEvents
        public event EventHandler FocusNextCall;
        public event EventHandler FocusPreviousCall;
        public event EventHandler Commited;
        public event EventHandler AllCommited;
        public event EventHandler Stopped;
        public event EventHandler Suspended;
        public event EventHandler LockFileHintActivated;
        #endregion

        #region Events
        /// <summary>
        /// Buttons are drawn first and the progress area last, each from the shared state array.
        /// </summary>
        private void ReplaceControlPanelPaint(object sender, PaintEventArgs e)
        {
            DrawButtonState (btnReplace, e.Graphics, _ButtonStates[INT_ButtonIDReplace]);
            DrawButtonState (btnPrevCall, e.Graphics, _ButtonStates[INT_ButtonIDPrevCall]);
            DrawButtonState (btnNextCall, e.Graphics, _ButtonStates[INT_ButtonIDNextCall]);
            DrawButtonState (btnSuspend, e.Graphics, _ButtonStates[INT_ButtonIDSuspend]);
            DrawButtonState (btnStop, e.Graphics, _ButtonStates[INT_ButtonIDStop]);
            DrawButtonState (btnReplaceAll, e.Graphics, _ButtonStates[INT_ButtonIDReplaceAll]);

            DrawProgressBar (e.Graphics);
        }

        private void MouseMoveEventHandler(object sender, MouseEventArgs e)
        {
            // Re-issues the TrackMouseEvent request for this window on each move, using the
            // structure prepared in InitializeVariables.
            _TrackMouseEventRequestArgs.Window = (HWND) Handle; 
            NativeMethods.TrackMouseEvent(ref _TrackMouseEventRequestArgs);

            // Small jitter is ignored. Only a move of more than 2 pixels on either axis, for
            // example from (10, 5) to (14, 5), hides the hint and may allow a new one.
            if (_CursorPos.X == -1 && _CursorPos.Y == -1)
                _CursorPos = new Point(e.X, e.Y);
            else
            if (Math.Abs(e.X - _CursorPos.X) > 2 || Math.Abs(e.Y - _CursorPos.Y) > 2)
            {
                HideHint();
                int buttonID = GetButtonIDByCoord(e.X, e.Y);
                if (
                    (buttonID != INT_ButtonIDNone && buttonID != _ButtonUnderMouseAtHide) || 
                    MouseInDisableIcon(e.X, e.Y)
                    )
                _CanActivateHint = true;

                _CursorPos = new Point(e.X, e.Y);
            }
            
            // Drag step: with a grab at client point (30, 25) and the cursor at screen point (500,
            // 400), the window moves to (470, 375).
            if (_LeftMouseButtonPushed && !AnyButtonIsDown())
            {
                Point newPos = System.Windows.Forms.Control.MousePosition;
                newPos.Offset(_MouseOffset.X, _MouseOffset.Y);
                Location = newPos;
            }
   
            // Runs after any drag so hover and reset reflect the current position.
            DrawHoverButtonState(e.X, e.Y);
        }

        private void MouseHoverEventHandler(object sender, EventArgs e)
        {
            // No hint while one is already shown, while activation is blocked after a hide, or
            // while dragging.
            if (_HintIsShown || !_CanActivateHint || _LeftMouseButtonPushed)
                return;

            Point cursorScreenPos = System.Windows.Forms.Cursor.Position;
            Point cursorPos = new Point(cursorScreenPos.X, System.Windows.Forms.Cursor.Position.Y);
            // Hover carries no position, so the cursor is read and converted to client coordinates
            // for the hit tests.
            Point zeroPoint = (Point) NativeMethods.ScreenToClient((HWND) Handle, (POINT) cursorPos);

            if (MouseInDisableIcon(zeroPoint.X, zeroPoint.Y))
                InitiateHint(_LockedFileShortInformation);
            else
            {
                int buttonID = GetButtonIDByCoord(zeroPoint.X, zeroPoint.Y);
                if (buttonID == INT_ButtonIDNone)
                    return;
                InitiateHint(_ButtonHints[buttonID]);
            }
        }

        /// <summary>
        /// Leaving the window ends any drag and clears button states, so a press followed by a
        /// release outside fires nothing.
        /// </summary>
        private void MouseLeaveEventHandler(object sender, EventArgs e)
        {
            HideHint();
            _LeftMouseButtonPushed = false;
            ResetButtonStates(true);
        }

        /// <summary>
        /// Only the left button counts. The finally block clears the drag flag and button states
        /// even if an event handler throws.
        /// </summary>
        private void MouseUpEventHandler(object sender, MouseEventArgs e)
        {
           if (e.Button != MouseButtons.Left)
				return;

            try
            {
                if (MouseInDisableIcon(e.X, e.Y))
                    OnLockFileHintActivated();
                else
                {
                    int buttonID = GetButtonIDByCoord(e.X, e.Y);
                    ProcessButtonClick(buttonID);
                }
            } 
            finally
            {
                _LeftMouseButtonPushed = false;
                ResetButtonStates(true);
            }
        }

        private void MouseDownEventHandler(object sender, MouseEventArgs e)
        {
			// Any mouse button hides the hint, before the left-button check.
			HideHint(); 
			if (e.Button != MouseButtons.Left)
                return;

            // A press at or below the progress area's top starts a drag; the button row is not
            // checked.
            if (e.Y >= _ProgressBarVertOffset)
            {
                if (e.Button == MouseButtons.Left)
                {
                    _LeftMouseButtonPushed = true;
                    _MouseOffset = new Point(-e.X, -e.Y);
                }
                return;
            }
            
			// Presses between the bar bottom (19) and the progress area (22) return None and do
			// nothing.
			int buttonID = GetButtonIDByCoord(e.X, e.Y);
            if (buttonID == INT_ButtonIDNone)
                return; // Click is not on any button
            // A disabled button ignores the press. Otherwise it becomes the single down button,
            // waiting for the mouse-up to fire it.
            if (_ButtonStates[buttonID] != INT_StateDisabled)
            {
                SetButtonState(buttonID, INT_StateDown);
                HideHint();
            }
        }

        private void TextChangeControlPanel_Move(object sender, EventArgs e)
        {
            HideHint();
        }

        private void TextChangeControlPanel_Closing(object sender, CancelEventArgs e)
        {
            HideHint();
        }
        #endregion

        #region Test
        #region HintDisplayTime
        /// <summary>
        /// Returns 0 if _DescriptionHint has not been created. The setter clamps through
        /// SetHintDisplayTime.
        /// </summary>
        public int HintDisplayTime
        { 
            get 
            { 
                if(_DescriptionHint == null)
                    return 0;
                return _DescriptionHint.DisplayTime;
            } 
            set 
            { 
                SetHintDisplayTime(value);
            } 
        }
        #endregion

        #region AutoChangeProgressBar
        public bool AutoChangeProgressBar
        { 
            get { return _AutoChangeProgressBar; } 
            set { _AutoChangeProgressBar = value; } 
        }
        #endregion
        #endregion
    }
}
