/*
 * Menu manager for the Visual Studio automation model. It keeps the add-in and DTE2 objects passed
 * to Initialize, fetches the CommandBars collection from DTE2 on demand, and maps raw command bar
 * objects to wrapper types. GetControl and GetBar first look for an existing wrapper through
 * FindObject, keyed by the COM object's hash code, and create a new one only on a miss;
 * CreateControl picks the wrapper class from the control type. When CommandBars cannot be
 * obtained, the bar and control entry points log a message and return a Default placeholder
 * instead of throwing.
 */
using System;
using EnvDTE80;
using EnvDTE;
using Microsoft.VisualStudio.CommandBars;
using CommandBar = Microsoft.VisualStudio.CommandBars.CommandBar;

namespace DevExpress.SolriNex.Menus
{
    public class MenuManager80 : MenuManager
    {
        private AddIn           _AddIn;
        private DTE2            _DTE;
        private CommandBars     _CommandBars; // VsCommandBars
        private MenuBars        _Bars;

        /// <summary>
        /// Both arguments are checked before any field is set, so a failed call leaves the earlier
        /// values in place. The DTE must also be a DTE2, or the cast throws InvalidCastException.
        /// </summary>
        protected override void Initialize(AddIn addInInstance, EnvDTE.DTE applicationObject)
        {
            if (addInInstance == null)
                throw new ArgumentNullException("addInInstance");
            if (applicationObject == null)
                throw new ArgumentNullException("applicationObject");
            _AddIn = addInInstance;
            _DTE = (DTE2)applicationObject;
        }
        /// <summary>
        /// Calls the base shutdown and then drops every cached COM reference, so a later Initialize
        /// starts without stale objects.
        /// </summary>
        protected override void ShutDown()
        {
            base.ShutDown();
            _CommandBars = null;
            _Bars = null;
            _DTE = null;
            _AddIn = null;
        }
        #region CommandBars
        /// <summary>
        /// An exception from DTE2.CommandBars is logged and yields null. Because a null result is
        /// not kept, the next access tries again.
        /// </summary>
        internal CommandBars CommandBars
        {
            get
            {
                if (_CommandBars == null)
                {
                    try
                    {
                        _CommandBars = _DTE.CommandBars as CommandBars;
                    }
                    catch (Exception ex)
                    {
                        DevExpress.SolriNex.Diagnostics.Menus.Log.SendException("Exception raised while accessing DTE2.CommandBars.", ex);
                        _CommandBars = null;
                    }
                }
                return _CommandBars;
            }
        }
        #endregion
        #region DTE
        internal DTE2 DTE
        {
            get { return _DTE; }
        }
        #endregion
        #region CreateControl
        public override DevExpress.SolriNex.Menus.IMenuControl CreateControl(object ctrl)
        {
            // The availability check comes before argument validation, so when there are no
            // command bars even a null ctrl returns a placeholder instead of throwing.
            if (CommandBars == null)
            {
                DevExpress.SolriNex.Diagnostics.Menus.Log.SendMsg("Cannot create control.");
                return new DefaultMenuControl();
            }
            if (ctrl == null)
                throw new ArgumentNullException("ctrl");
            CommandBarControl controlInstance = ctrl as CommandBarControl;
            if (controlInstance == null)
                throw new ArgumentException("ctrl must implement Microsoft.VisualStudio.CommandBars.CommandBarControl", "ctrl");

            // Plain buttons get MenuButton80, combo boxes and drop-downs get MenuComboBox80, and
            // the five popup kinds get MenuPopup80. Every other type, such as an edit box, gets
            // the generic MenuControl80.
            switch (controlInstance.Type)
            {
                case MsoControlType.msoControlButton:
                    return new MenuButton80(controlInstance as CommandBarButton);
                case MsoControlType.msoControlComboBox:
                case MsoControlType.msoControlDropdown:
                    return new MenuComboBox80(controlInstance as CommandBarComboBox);
                case MsoControlType.msoControlPopup:
                case MsoControlType.msoControlGraphicPopup:
                case MsoControlType.msoControlButtonPopup:
                case MsoControlType.msoControlSplitButtonPopup:
                case MsoControlType.msoControlSplitButtonMRUPopup:
                    return new MenuPopup80(controlInstance as CommandBarPopup);
                default:
                    return new MenuControl80(controlInstance);
            }
        }
        #endregion CreateControl

        #region CreateControlForCommand
        public override DevExpress.SolriNex.Menus.IMenuControl CreateControlForCommand(EnvDTE.Command command, DevExpress.SolriNex.Menus.MenuBar bar, int index)
        {
            if (CommandBars == null)
            {
                DevExpress.SolriNex.Diagnostics.Menus.Log.SendMsg("Cannot create control for command.");
                return new DefaultMenuControl();
            }
            // Shifts the zero-based index to the host's one-based position, so 0 becomes 1. The
            // new control goes through GetControl, which returns a cached wrapper if one exists.
            index++;
            return GetControl(command.AddControl((bar as MenuBar80).Bar, index));
        }
        #endregion CreateControl

        #region GetBar
        public override MenuBar GetBar(object bar)
        {
            if (CommandBars == null)
            {
                DevExpress.SolriNex.Diagnostics.Menus.Log.SendMsg("Cannot get bar.");
                return new DefaultMenuBar();
            }

            if (bar == null)
                throw new ArgumentNullException("bar");
            CommandBar barInstance = bar as CommandBar;
            if (barInstance == null)
                throw new ArgumentException("bar must implement Microsoft.VisualStudio.CommandBars.CommandBar", "bar");

            // Looks up an existing wrapper by the bar's GetHashCode; on a miss a new MenuBar80 is
            // created here.
            MenuBar mmBar = FindObject(barInstance.GetHashCode()) as MenuBar;
            if (mmBar == null)
                mmBar = new MenuBar80(barInstance);
            return mmBar;
        }
        #endregion
        #region GetControl
        public override IMenuControl GetControl(object ctrl)
        {
            if (CommandBars == null)
            {
                DevExpress.SolriNex.Diagnostics.Menus.Log.SendMsg("Cannot get control.");
                return new DefaultMenuControl();
            }

            if (ctrl == null)
                throw new ArgumentNullException("ctrl");
            CommandBarControl controlInstance = ctrl as CommandBarControl;
            if (controlInstance == null)
                throw new ArgumentException("ctrl must implement Microsoft.VisualStudio.CommandBars.CommandBarControl", "ctrl");
            // Returns a cached wrapper when one is found; otherwise CreateControl chooses the
            // wrapper class.
            IMenuControl control = FindObject(controlInstance.GetHashCode()) as MenuControl;
            if (control == null)
                control = CreateControl(controlInstance);
            return control;
        }
        #endregion

        #region GetMenuBarFinder
        /// <summary>
        /// A new finder is built on each call, and nothing is cached.
        /// </summary>
        public override MenuBarFinder GetMenuBarFinder()
        {
            CommandBars mmCommandBars = CommandBars;
            if (mmCommandBars != null)
                return new MenuBarFinder80(mmCommandBars);
            return new DefaultMenuBarFinder();
        }
        #endregion
        #region Bars
        /// <summary>
        /// Only a real MenuBars80 is cached. The placeholder returned while CommandBars is
        /// unavailable is new on each read, so a later read can still pick up the real collection.
        /// </summary>
        public override MenuBars Bars
        {
            get
            {
                if (_Bars == null)
                {
                    CommandBars mmCommandBars = CommandBars;
                    if (mmCommandBars != null)
                        _Bars = new MenuBars80(mmCommandBars);
                    else
                    {
                        return new DefaultMenuBars();
                    }
                }
                return _Bars;
            }
        }
        #endregion
    }
}
