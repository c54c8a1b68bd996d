/*
 * Wraps a Visual Studio command-bar button so callers can use managed bitmaps, wrapper enums and a
 * managed Click event instead of the COM button. Face and mask images cross the boundary as OLE
 * pictures: setters convert a Bitmap through OleCreatePictureIndirect, and getters turn the
 * picture back into a Bitmap or null. Subscribing to Click hooks the COM click event, and
 * unsubscribing or deleting the control unhooks it. ehClick forwards only clicks on this exact
 * control instance. Down/up state writes that throw are retried by a 100 ms timer until one
 * succeeds.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.CommandBars;
using DevExpress.SolriNex.Win32;

namespace DevExpress.SolriNex.Menus
{
    public partial class MenuButton90 : MenuControl90, IMenuButton
    {
        // Events
        private bool _ClickHooked;
        /// <summary>
        /// Handler list behind the public Click event. It is null while nobody is subscribed, which
        /// is what ClickAssigned reports and what ehClick checks first.
        /// </summary>
        private MenuButtonClickEventHandler _Click;
        /// <summary>
        /// Created lazily by ClickArgs and reused for every click instead of allocating new args
        /// per event.
        /// </summary>
        private MenuButtonClickEventArgs _ClickArgs;

        Bitmap _ImageNormal;
        Bitmap _ImageDown;
        bool _IsDownButton = false;
        /// <summary>
        /// Last value requested through IsDown. The retry path applies this value, not the button's
        /// current state.
        /// </summary>
        bool _IsDown = false;
        /// <summary>
        /// Retry timer that runs only after a state write has thrown. It stops itself on each tick,
        /// so at most one retry is pending.
        /// </summary>
        System.Windows.Forms.Timer _SetStateByIsDownTimer;

        internal MenuButton90(CommandBarButton button)
            : base(button)
        {
            _SetStateByIsDownTimer = new System.Windows.Forms.Timer();
            _SetStateByIsDownTimer.Interval = 100;
            _SetStateByIsDownTimer.Tick += new EventHandler(SetStateByIsDownTimer_Tick);
        }

        private void ehClick(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            if (_Click == null) return;
            if (Ctrl == null) return;
            // Only clicks whose control has the same InstanceId as the wrapped control reach
            // subscribers. Other clicks are ignored, and CancelDefault keeps its incoming value.
            if (Ctrl.InstanceId != this.Control.InstanceId) return;
            MenuButtonClickEventArgs ea = this.ClickArgs;
            ea.SetValues(this);
            _Click(this, ea);
            // A handler sets CancelDefault on the args to suppress the button's default action.
            // The value is copied to the COM ref parameter before the shared args are cleared.
            CancelDefault = ea.CancelDefault;
            ea.ClearValues();
        }

        private void SetStateByIsDownTimer_Tick(object sender, EventArgs e)
        {
            // Stopped before retrying, so a repeated failure restarts the timer for one fresh 100
            // ms wait.
            _SetStateByIsDownTimer.Stop();
            SetStateByIsDown();
        }

        private void SetStateByIsDown()
        {
            try
            {
                // Writes msoButtonDown or msoButtonUp from _IsDown. The host can reject this write
                // with an exception.
                this.Button.State = (_IsDown) ? MsoButtonState.msoButtonDown : MsoButtonState.msoButtonUp;
            }
            catch
            {
                // Any exception schedules another attempt in 100 ms, so the write is repeated
                // until it succeeds.
                _SetStateByIsDownTimer.Start();
            }
        }

        Bitmap GetBitmapFromIPictureDisp( stdole.IPictureDisp pic )
        {
            Bitmap result = null;
            // PICTYPE_BITMAP pictures are rebuilt from the bitmap and palette handles and then
            // cloned. PICTYPE_ICON pictures go through an Icon. Any other picture type yields
            // null.
            if( pic.Type == Const.PICTYPE_BITMAP )
            {
                Bitmap Clone = Bitmap.FromHbitmap( new IntPtr( pic.Handle ), new IntPtr( pic.hPal ));
                result = Clone.Clone() as Bitmap;
            }
            else if( pic.Type == Const.PICTYPE_ICON)
            {
                Icon ic = Icon.FromHandle( new IntPtr( pic.Handle ) );
                result = ic.ToBitmap();
            }
            return result;
        }

        // Data
        MenuButtonClickEventArgs ClickArgs
        {
            get
            {
                if (_ClickArgs == null)
                    _ClickArgs = new MenuButtonClickEventArgs();
                return _ClickArgs;
            }
        }

        // Methods
        protected override void CleanUp()
        {
            // Cleanup only detaches the click hook and leaves the COM control in place.
            UnhookClickIfNeeded();
        }
        protected override void DeleteControl()
        {
            UnhookClickIfNeeded();
            base.DeleteControl();
        }
        /// <summary>
        /// Raises Click directly with caller-supplied args, skipping the InstanceId filter and
        /// CancelDefault copy that ehClick performs.
        /// </summary>
        internal void OnClick(MenuButtonClickEventArgs e)
        {
            if (_Click != null)
                _Click( this, e );
        }

        // Properties
        public CommandBarButton Button
        {
            // Every member below relies on the wrapped control being a CommandBarButton.
            get { return Control as CommandBarButton; }
        }
        internal bool ClickAssigned
        {
            get { return _Click != null; }
        }
        // Methods
        public void CopyFace()
        {
            this.Button.CopyFace();
        }

        public void PasteFace()
        {
            this.Button.PasteFace();
        }

        public void ResetFace()
        {
            this.Button.BuiltInFace = true;
        }

        public void SetFace( Bitmap bmp )
        {
            if( bmp == null )
                throw new ArgumentNullException( "bmp" );
            // Only the picture is replaced; the mask keeps whatever it held before.
            this.Button.Picture = NativeMethods.OleCreatePictureIndirect( bmp ) as stdole.StdPicture;
        }

        public void SetFace( Bitmap bmp, Bitmap mask )
        {
            if( bmp == null )
                throw new ArgumentNullException( "bmp" );
            if( mask == null )
                throw new ArgumentNullException( "mask" );
            this.Button.Picture = NativeMethods.OleCreatePictureIndirect( bmp ) as stdole.StdPicture;
            this.Button.Mask = NativeMethods.OleCreatePictureIndirect( mask ) as stdole.StdPicture;
        }

        // Properties
        public bool BuiltInFace
        {
            get { return this.Button.BuiltInFace; }
        }
        public Bitmap Face
        {
            get
            {
                stdole.IPictureDisp P = this.Button.Picture as stdole.IPictureDisp;
                return GetBitmapFromIPictureDisp(P);
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                this.Button.Picture = NativeMethods.OleCreatePictureIndirect(value) as stdole.StdPicture;
            }
        }
        public int FaceID
        {
            get { return this.Button.FaceId; }
            set { this.Button.FaceId = value; }
        }
        public ButtonHyperlinkType HyperlinkType
        {
            // EnumConverter maps between the wrapper enums and the Mso enums in both directions,
            // as State and Style also do.
            get { return EnumConverter.ToButtonHyperlinkType(this.Button.HyperlinkType); }
            set { this.Button.HyperlinkType = EnumConverter.ToMsoCommandBarButtonHyperlinkType(value); }
        }
        public Bitmap Mask
        {
            get
            {
                stdole.IPictureDisp P = this.Button.Mask as stdole.IPictureDisp;
                return GetBitmapFromIPictureDisp(P);
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                this.Button.Mask = NativeMethods.OleCreatePictureIndirect(value) as stdole.StdPicture;
            }
        }
        public string ShortcutText
        {
            get { return this.Button.ShortcutText; }
            set
            {
                this.Button.ShortcutText = value;
            }
        }
        public ButtonState State
        {
            get { return EnumConverter.ToButtonState(this.Button.State); }
            set { this.Button.State = EnumConverter.ToMsoButtonState(value); }
        }
        public ButtonStyle Style
        {
            get { return EnumConverter.ToButtonStyle(this.Button.Style); }
            set { this.Button.Style = EnumConverter.ToMsoButtonStyle(value); }
        }
        public bool IsDown
        {
            // The getter reads the button's live State, but the setter compares against _IsDown.
            // Setting a value equal to the last request therefore does nothing, even if the button
            // state has changed since.
            get { return this.State == ButtonState.Down; }
            set
            {
                if (_IsDown == value)
                    return;
                _IsDown = value;
                // If this write fails, the retry timer takes over, so State can lag IsDown by
                // multiples of 100 ms.
                SetStateByIsDown();
            }
        }

        // Events
        public event MenuButtonClickEventHandler Click
        {
            add
            {
                _Click += value;
                // The handler is added first, then HookClickIfNeeded is called. Remove mirrors
                // this with UnhookClickIfNeeded after removing.
                HookClickIfNeeded();
            }
            remove
            {
                _Click -= value;
                UnhookClickIfNeeded();
            }
        }
    }
}
