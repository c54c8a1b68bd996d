/*
 * Holds editor-wide state as a named service: one slot for the active selector and one optional
 * text-selector helper. ActivateSelector and DeactivateSelector must be called in pairs with the
 * same instance. Activating while the slot is filled throws, and so does deactivating any other
 * selector. The TextSelectorHelper property throws until a helper has been registered, so callers
 * can check HasTextSelectorHelper first.
 */
using System;
using DevExpress.SolriNex.Core;

namespace DevExpress.SolriNex.Core
{
    /// <summary>
    /// Use this very thin layer for registering/unregistering CodeEditorUtils ZenmeRix Service.
    /// </summary>
    public class CodeEditorServices : Service
    {
        public const string ExtensionName = "CodeEditorUtils";
        private SelectorBase _ActiveSelector;
        private ITextSelectorHelper _TextSelectorHelper;

        //--------------------------------------------------------------------
        public CodeEditorServices()
        {
            _ActiveSelector = null;
        }

        //--------------------------------------------------------------------
        private void ValidateTextSelectorHelper()
        {
            if (!HasTextSelectorHelper)
                throw new Exception("CodeEditorServices: TextSelectorHelper must be registered before calling.");
        }

        //--------------------------------------------------------------------
        public void ActivateSelector(SelectorBase selector)
        {
            if (selector == null)
                throw new ArgumentNullException("selector");
            // The check looks only at whether the field is null, so a second activation throws
            // even when the stored selector reports IsActive false.
            if (_ActiveSelector != null)
            {
                string message = string.Format("Can't activate two selectors at the same time.");
                throw new Exception(message);
            }
            _ActiveSelector = selector;
        }

        //--------------------------------------------------------------------
        public void DeactivateSelector(SelectorBase selector)
        {
            // The slot is cleared only for the selector stored in it, compared with ==. Any other
            // selector causes an exception that names both selectors.
            if ((_ActiveSelector != null) && (_ActiveSelector == selector))
            {
                _ActiveSelector = null;
                return;
            }
            string message = string.Format("Can't deactivate {0} selector while {1} is active.", selector.ToString(), _ActiveSelector.ToString());
            throw new Exception(message);
        }

        //--------------------------------------------------------------------
        public void RegisterTextSelectorHelper(ITextSelectorHelper service)
        {
            if (service == null)
                throw new ArgumentNullException("service");

            // A new registration silently replaces any helper registered earlier.
            this._TextSelectorHelper = service;
        }

        //--------------------------------------------------------------------
        public void UnRegisterTextSelectorHelper()
        {
            this._TextSelectorHelper = null;
        }                

        //--------------------------------------------------------------------
        protected internal override string Name
        {
            get { return "CodeEditor"; }
        }

        //--------------------------------------------------------------------
        public bool HasTextSelectorHelper
        {
            get { return this._TextSelectorHelper != null; }
        }

        //--------------------------------------------------------------------
        public SelectorBase ActiveSelector
        {
            get { return _ActiveSelector; }
        }
        //--------------------------------------------------------------------
        public bool SelectorIsActive
        {
            get
            {
                // This is stricter than testing ActiveSelector for null. A selector can sit in the
                // slot while reporting IsActive false, and in that case this property returns
                // false.
                return ((ActiveSelector != null) && (ActiveSelector.IsActive == true));
            }
        }
        //--------------------------------------------------------------------
        public ITextSelectorHelper TextSelectorHelper
        {
            get
            {
                // The getter throws instead of returning null, so code that may run before
                // registration should test HasTextSelectorHelper first.
                ValidateTextSelectorHelper();
                return _TextSelectorHelper;
            }
        }
    }
}
