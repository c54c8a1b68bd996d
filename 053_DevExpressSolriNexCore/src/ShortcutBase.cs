/*
 * Models a keyboard shortcut as four modifier flags (Alt, Shift, Ctrl, Extended) plus an integer
 * key code and key state. Changed is raised whenever one of them takes a new value. Each setter
 * compares first and returns early on an equal value, so listeners hear only real changes. The
 * fields are protected, so subclasses can write them directly without raising Changed.
 */
using System;

namespace DevExpress.SolriNex.Core
{
	public class ShortcutBase
	{
		protected bool _Alt;
		protected bool _Shift;
		protected bool _Ctrl;
		protected bool _Extended;
		protected int _KeyState;
		protected int _KeyCode;

        public ShortcutBase() {}
        public event System.EventHandler Changed;
        /// <summary>
        /// Virtual so subclasses can hook changes. The null check skips raising when nobody has
        /// subscribed. Handlers receive this object as the sender and EventArgs.Empty.
        /// </summary>
        protected virtual void OnChanged()
        {
            if (Changed != null)
                Changed(this, System.EventArgs.Empty);
        }
        public bool Alt
        {
            get{return _Alt;}
            set
            {
                if (_Alt == value)
                    return;
                _Alt = value;
                OnChanged();
            }
        }

        public bool Shift
        {
            get{return _Shift;}
            set
            {
                if (_Shift == value)
                    return;
                _Shift = value;
                OnChanged();
            }
        }
		
		public bool Ctrl
        {
            get{return _Ctrl;}
            set
            {
                if (_Ctrl == value)
                    return;
                _Ctrl = value;
                OnChanged();
            }
        }

        public bool Extended
        {
            get{return _Extended;}
            set
            {
                if (_Extended == value)
                    return;
                _Extended = value;
                OnChanged();
            }
        }
        /// <summary>
        /// The value is stored and compared as a plain integer. Its meaning is not interpreted
        /// here.
        /// </summary>
        public int KeyState
        {
            get {return _KeyState;}
            set
            {
                if (_KeyState == value)
                    return;
                _KeyState = value;
                OnChanged();
            }
        }
        public int KeyCode
        {
            get {return _KeyCode;}
            set
            {
                if (_KeyCode == value)
                    return;
                _KeyCode = value;
                OnChanged();
            }
        }
    }
}
