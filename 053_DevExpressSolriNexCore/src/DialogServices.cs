/*
 * Offers list selection through a dialog engine loaded on demand. The first read of Engine while
 * it is null asks the loader to load Dialogs, then returns whatever _Engine holds, which may still
 * be null. SelectFromList returns null whenever no engine is available.
 */
namespace DevExpress.SolriNex.Core
{
	using System;
	using System.Collections;
	using System.Windows.Forms;
	using DevExpress.SolriNex.Common;

	#region DialogServices
	public sealed class DialogServices : DevExpress.SolriNex.Core.Service, IDialogEngine
	{
        private static IDialogEngine _Engine;
        internal static IDialogEngine Engine
        {
            get
            {
                if (_Engine == null)
                    SolriNex.LoaderEngine.Demand(DemandType.Load, "Dialogs");
                return _Engine;
            }
			set
			{
				// Replacing one engine with another throws. Clearing with null and then setting a
				// new engine is allowed.
				if (_Engine != null && value != null)
					throw new InvalidOperationException("DialogServices.Engine is already set.");
				_Engine = value;
			}
        }

        internal DialogServices() : base() { }

        protected internal override string Name { get { return "Dialogs"; } }

        public object SelectFromList(ICollection list, string prompt, string title)
        {
            return SelectFromList(list, prompt, title, false);
        }

        public object SelectFromList(ICollection list, string prompt, string title, bool allowNotInList)
        {
            if (Engine != null)
                return Engine.SelectFromList(list, prompt, title, allowNotInList);
            else
                return null;
        }
    }
    #endregion
}
