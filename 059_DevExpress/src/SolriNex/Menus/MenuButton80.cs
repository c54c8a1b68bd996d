/*
 * Wraps a Visual Studio command bar button as an IMenuButton and forwards face, style, state,
 * shortcut and hyperlink properties to the underlying CommandBarButton. It converts between host
 * and wrapper enums, and between Bitmap and OLE picture objects. Click handlers are collected in
 * one delegate, and adding or removing one also calls the hook or unhook helper. ehClick turns a
 * host click into a MenuButtonClickEventArgs call and copies the cancel flag back. The pressed
 * state requested through IsDown is kept in _IsDown and pushed to the host, and a 100 ms timer
 * retries the push whenever the host rejects it.
 */
using System;
using Microsoft.VisualStudio.CommandBars;
using System.Drawing;
using DevExpress.SolriNex.VSCore;

namespace DevExpress.SolriNex.Menus
{
    public partial class MenuButton80 : MenuControl80, IMenuButton
    {
        private bool _ClickHooked;
        /// <summary>
        /// Multicast delegate of all subscribers; null means no handler is attached, which ehClick,
        /// OnClick and ClickAssigned all test.
        /// </summary>
        private MenuButtonClickEventHandler _Click;
        /// <summary>
        /// Created on first use by ClickArgs and then reused for every click instead of being
        /// allocated per event.
        /// </summary>
        private MenuButtonClickEventArgs _ClickArgs;

        private Bitmap _ImageNormal;
        private Bitmap _ImageDown;

        private bool _IsDownButton;
        private bool _IsDown;
        /// <summary>
        /// One-shot retry timer that is started only when assigning Button.State throws, and
        /// stopped again on its first tick.
        /// </summary>
        private System.Windows.Forms.Timer _SetStateByIsDownTimer;

        internal MenuButton80(CommandBarButton button) : base(button)
        {
            // A Windows Forms timer raises Tick through the UI thread's message loop, so the retry
            // runs on that thread.
            _SetStateByIsDownTimer = new System.Windows.Forms.Timer();
            _SetStateByIsDownTimer.Interval = 100;
            _SetStateByIsDownTimer.Tick += new EventHandler(SetStateByIsDownTimer_Tick);
        }

        /// <summary>
        /// Host click callback that returns early when there are no handlers or the control is
        /// null. It also returns when the clicked control's InstanceId differs from this wrapper's
        /// control, so only clicks on this exact button reach _Click.
        /// </summary>
        private void ehClick(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            if (_Click == null)
                return;
            if (Ctrl == null)
                return;
            if (Ctrl.InstanceId != Control.InstanceId)
                return;

            // The cached args are filled with this button and passed to the handlers. Their
            // CancelDefault is copied to the host's ref parameter before ClearValues runs, because
            // the same object serves the next click.
            MenuButtonClickEventArgs eventArgs = ClickArgs;
            eventArgs.SetValues(this as IMenuButton);
            _Click(this, eventArgs);
            CancelDefault = eventArgs.CancelDefault;
            eventArgs.ClearValues();
        }

        /// <summary>
        /// Stopping first means each failure schedules exactly one further attempt; if
        /// SetStateByIsDown fails again, it restarts the timer itself.
        /// </summary>
        private void SetStateByIsDownTimer_Tick(object sender, EventArgs e)
        {
            _SetStateByIsDownTimer.Stop();
            SetStateByIsDown();
        }

        /// <summary>
        /// Pushes _IsDown to the host as msoButtonDown or msoButtonUp. Any exception is swallowed
        /// and a retry is scheduled, so the push repeats every 100 ms until the host accepts it.
        /// </summary>
        private void SetStateByIsDown()
        {
            try
            {
                Button.State = _IsDown ? MsoButtonState.msoButtonDown : MsoButtonState.msoButtonUp;
            }
            catch
            {
                _SetStateByIsDownTimer.Start(); // try again in 100 ms
            }
        }

        /// <summary>
        /// Converts an OLE picture by its Type: type 1 is built from the handle and palette and
        /// then cloned, and type 3 is built from the icon handle. Any other type yields null, so
        /// Face and Mask can return null.
        /// </summary>
        private Bitmap GetBitmapFromIPictureDisp(stdole.IPictureDisp pic)
        {
            Bitmap bmp = null;

            if (pic.Type == 1) //Bitmap
            {
                Bitmap tmp = Bitmap.FromHbitmap(new System.IntPtr(pic.Handle), new System.IntPtr(pic.hPal)) as Bitmap;
                bmp = tmp.Clone() as Bitmap;
            }
            else if (pic.Type == 3) //Icon
            {
                Icon ico = Icon.FromHandle(new System.IntPtr(pic.Handle));
                bmp = ico.ToBitmap();
            }
            return bmp;

        }

        #region Event: Click
        /// <summary>
        /// Each accessor updates _Click first and only then calls the hook or unhook helper, so the
        /// helper sees the new delegate.
        /// </summary>
        public event MenuButtonClickEventHandler Click { add { _Click += value; HookClickIfNeeded(); } remove { _Click -= value; UnhookClickIfNeeded(); } }
        #endregion

        #region ClickArgs
        private MenuButtonClickEventArgs ClickArgs
        {
            get
            {
                if (_ClickArgs == null)
                    _ClickArgs = new MenuButtonClickEventArgs();
                return _ClickArgs;
            }
        }
        #endregion

        #region CleanUp
        protected override void CleanUp()
        {
            UnhookClickIfNeeded();
        }
        #endregion
        #region DeleteControl
        protected override void DeleteControl()
        {
            // The unhook step runs before base.DeleteControl removes the control.
            UnhookClickIfNeeded();
            base.DeleteControl();
        }
        #endregion
        #region OnClick
        /// <summary>
        /// Raises Click with caller-supplied args, skipping ehClick's InstanceId filter and the
        /// cached args; does nothing when no handler is attached.
        /// </summary>
        internal void OnClick(MenuButtonClickEventArgs e)
        {
            if (_Click != null)
                _Click(this, e);
        }
        #endregion
        #region Button
        public CommandBarButton Button { get { return Control as CommandBarButton; } }
        #endregion
        #region ClickAssigned
        internal bool ClickAssigned { get { return _Click != null; } }
        #endregion
        #region CopyFace
        public void CopyFace()
        {
            Button.CopyFace();
        }
        #endregion
        #region PasteFace
        public void PasteFace()
        {
            Button.PasteFace();
        }
        #endregion
        #region ResetFace
        /// <summary>
        /// Resets by turning BuiltInFace back on rather than by clearing Picture.
        /// </summary>
        public void ResetFace()
        {
            Button.BuiltInFace = true;
        }
        #endregion
        #region SetFace(Bitmap)
        /// <summary>
        /// A null bitmap throws before the host is touched; otherwise the bitmap is converted to an
        /// OLE picture by OleCreatePictureIndirect.
        /// </summary>
        public void SetFace(Bitmap bmp)
        {
            if (bmp == null)
                throw new ArgumentNullException("bmp");
            Button.Picture = DevExpress.SolriNex.Win32.NativeMethods.OleCreatePictureIndirect(bmp) as stdole.StdPicture;
        }
        #endregion
        #region SetFace(Bitmap,Bitmap)
        /// <summary>
        /// Both arguments are checked before either is assigned, so a null mask leaves the current
        /// picture unchanged.
        /// </summary>
        public void SetFace(Bitmap bmp, Bitmap mask)
        {
            if (bmp == null)
                throw new ArgumentNullException("bmp");
            if (mask == null)
                throw new ArgumentNullException("mask");
            Button.Picture = DevExpress.SolriNex.Win32.NativeMethods.OleCreatePictureIndirect(bmp) as stdole.StdPicture;
            Button.Mask = DevExpress.SolriNex.Win32.NativeMethods.OleCreatePictureIndirect(mask) as stdole.StdPicture;
        }
        #endregion
        #region BuiltInFace
        public bool BuiltInFace
        {
            get { return Button.BuiltInFace; }
        }
        #endregion
        #region Face
        public Bitmap Face
        {
            get
            {
                return GetBitmapFromIPictureDisp(Button.Picture as stdole.IPictureDisp);
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                Button.Picture = DevExpress.SolriNex.Win32.NativeMethods.OleCreatePictureIndirect(value) as stdole.StdPicture;
            }
        }
        #endregion
        #region FaceID
        public int FaceID
        {
            get { return Button.FaceId; }
            set { Button.FaceId = value; }
        }
        #endregion
        #region HyperlinkType
        public ButtonHyperlinkType HyperlinkType
        {
            get { return EnumConverter.ToButtonHyperlinkType(Button.HyperlinkType); }
            set { Button.HyperlinkType = EnumConverter.ToMsoCommandBarButtonHyperlinkType(value); }
        }
        #endregion
        #region Mask
        public Bitmap Mask
        {
            get
            {
                return GetBitmapFromIPictureDisp(Button.Mask as stdole.IPictureDisp);
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                Button.Mask = DevExpress.SolriNex.Win32.NativeMethods.OleCreatePictureIndirect(value) as stdole.StdPicture;
            }
        }
        #endregion
        #region ShortcutText
        public string ShortcutText
        {
            get { return Button.ShortcutText; }
            set { Button.ShortcutText = value; }
        }
        #endregion
        #region State
        public ButtonState State
        {
            get { return EnumConverter.ToButtonState(Button.State); }
            set { Button.State = EnumConverter.ToMsoButtonState(value); }
        }
        #endregion
        #region Style
        public ButtonStyle Style
        {
            get { return EnumConverter.ToButtonStyle(Button.Style); }
            set { Button.Style = EnumConverter.ToMsoButtonStyle(value); }
        }
        #endregion
        #region IsDown
        /// <summary>
        /// The getter reads the live host state, but the setter compares against _IsDown, the last
        /// requested value. For example, IsDown = true stores true and pushes msoButtonDown, and a
        /// second IsDown = true returns at once even if the host state was changed elsewhere.
        /// </summary>
        public bool IsDown
        {
            get { return this.State == ButtonState.Down; }
            set
            {
                if (_IsDown == value)
                    return;
                _IsDown = value;
                SetStateByIsDown();
            }
        }
        #endregion
    }
}
