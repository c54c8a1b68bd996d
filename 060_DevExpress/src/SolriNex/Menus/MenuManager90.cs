/*
 * Builds and caches managed wrappers for the Visual Studio command-bar object model. Initialize
 * keeps the add-in, the DTE2 automation object and its CommandBars collection, which later members
 * need; ShutDown releases them. GetBar and GetControl first ask FindObject for a wrapper keyed by
 * the COM object's hash code and create one only on a miss. CreateControl chooses the wrapper
 * class from the control's MsoControlType.
 */
using System;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.CommandBars;
using _VSC = DevExpress.SolriNex.VSCore;

namespace DevExpress.SolriNex.Menus
{
    public class MenuManager90 : MenuManager
    {
        Microsoft.VisualStudio.CommandBars.CommandBars _CommandBars;
        MenuBars _Bars;

        AddIn _AddIn;
        DTE2 _DTE = null;

        internal Microsoft.VisualStudio.CommandBars.CommandBars CommandBars
        {
            get { return _CommandBars; }
        }
        internal DTE2 DTE
        {
            get { return _DTE; }
        }

        protected override void Initialize(AddIn addInInstance, DTE applicationObject)
        {
            if (addInInstance == null)
                throw new ArgumentNullException("addInInstance");
            if (applicationObject == null)
                throw new ArgumentNullException("applicationObject");
            _AddIn = addInInstance;
            // The cast throws InvalidCastException if the host's DTE does not implement DTE2.
            _DTE = (DTE2)applicationObject;
            _CommandBars = (Microsoft.VisualStudio.CommandBars.CommandBars)applicationObject.CommandBars;
        }
        protected override void ShutDown()
        {
            // The base shutdown runs before the references are dropped.
            base.ShutDown();
            _CommandBars = null;
            // Clearing _Bars lets Bars build a fresh MenuBars90 from whatever CommandBars the next
            // Initialize sets.
            _Bars = null;
            _DTE = null;
            _AddIn = null;
        }

        public override IMenuControl CreateControl(object ctrl)
        {
            if( ctrl == null )
                throw new ArgumentNullException( "ctrl" );
            CommandBarControl COM = ctrl as CommandBarControl;
            if( COM == null )
                throw new ArgumentException( "ctrl must implement Microsoft.VisualStudio.CommandBars.CommandBarControl", "ctrl" );

            // Button controls become MenuButton90, dropdown and combo box controls become
            // MenuComboBox90, the five popup kinds become MenuPopup90, and everything else becomes
            // the plain MenuControl90. Each cast matches the type of its case.
            switch (COM.Type)
            {
                case MsoControlType.msoControlButton:
                    return new MenuButton90((CommandBarButton)COM);
                case MsoControlType.msoControlDropdown:
                case MsoControlType.msoControlComboBox:
                    return new MenuComboBox90((CommandBarComboBox)COM);
                case MsoControlType.msoControlPopup:
                case MsoControlType.msoControlGraphicPopup:
                case MsoControlType.msoControlButtonPopup:
                case MsoControlType.msoControlSplitButtonPopup:
                case MsoControlType.msoControlSplitButtonMRUPopup:
                    return new MenuPopup90((CommandBarPopup)COM);
                default: 
                    return new MenuControl90(COM); 
            }
        }

        public override IMenuControl CreateControlForCommand(EnvDTE.Command command, MenuBar bar, int index)
        {
            // Callers pass zero-based positions, but Command.AddControl takes one-based ones, so
            // index 0 inserts at position 1.
            index = index + 1;
            // bar must be a MenuBar90. The new COM control is wrapped through GetControl, so a
            // cached wrapper is reused if FindObject has one.
            return GetControl(command.AddControl(((MenuBar90)bar).Bar, index));
        }

        public override MenuBar GetBar(object bar)
        {
            if (bar == null)
                throw new ArgumentNullException("bar");
            CommandBar COM = bar as CommandBar;
            if (COM == null)
                throw new ArgumentException("bar must implement Microsoft.VisualStudio.CommandBars.CommandBar", "bar");
            // Wrappers are matched by the COM object's GetHashCode value.
            MenuBar result = FindObject(COM.GetHashCode()) as MenuBar;
            if (result == null)
                result = new MenuBar90(COM);
            return result;
        }

        public override IMenuControl GetControl(object ctrl)
        {
            if (ctrl == null)
                throw new ArgumentNullException("ctrl");
            CommandBarControl COM = ctrl as CommandBarControl;
            if (COM == null)
                throw new ArgumentException("ctrl must implement Microsoft.VisualStudio.CommandBars.CommandBarControl", "ctrl");
            // Same cache lookup as GetBar; on a miss, CreateControl picks the wrapper type.
            IMenuControl result = FindObject(COM.GetHashCode()) as MenuControl;
            if (result == null)
                result = this.CreateControl(COM);
            return result;
        }

        public override MenuBarFinder GetMenuBarFinder()
        {
            // A new finder is built over the current CommandBars on each call.
            return new MenuBarFinder90(CommandBars);
        }

        public override MenuBars Bars
        {
            get
            {
                if (_Bars == null)
                    _Bars = new MenuBars90(_CommandBars);
                return _Bars;
            }
        }
    }
}
