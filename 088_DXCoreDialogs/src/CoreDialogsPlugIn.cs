/*
 * A plug-in that registers itself as the host's dialog engine when initialized and unregisters
 * when finalized. Its one engine method, SelectFromList, checks and normalizes its arguments,
 * copies the collection into an IFilterable array and shows a modal filter form, returning the
 * chosen item or null.
 */
using DevExpress.SolriNex.Core;
using System.ComponentModel;
using System;

namespace DX_CoreDialogs
{
    public class CoreDialogsPlugIn : DevExpress.SolriNex.PlugInCore.StandardPlugIn, DevExpress.SolriNex.Core.IDialogEngine
    {
        private System.ComponentModel.Container components;
        public CoreDialogsPlugIn()
        {
            InitializeComponent();
        }

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
            // Registration follows base initialization, so callers can reach the engine only after
            // the plug-in is set up.
            DevExpress.SolriNex.Core.SolriNex.Interfaces.RegisterDialogEngine((IDialogEngine) this);
        }

        public override void FinalizePlugIn()
        {
            // Unregistering comes before base finalization, the reverse of the order in
            // InitializePlugIn.
            DevExpress.SolriNex.Core.SolriNex.Interfaces.UnregisterDialogEngine();
            base.FinalizePlugIn();
        }

        protected override void Dispose(bool aDisposing)
        {
            if (aDisposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(aDisposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Designer Support - Do not modify the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ((System.ComponentModel.ISupportInitialize) (this)).BeginInit();
            ((System.ComponentModel.ISupportInitialize) (this)).EndInit();
        }
        #endregion

        private object ShowFilterBox(IFilterable[] items, string title, string prompt, int selectedIndex, bool allowNotInList)
        {
            using (FilterBoxForm form = new FilterBoxForm(items, title, prompt, selectedIndex, allowNotInList))
            {
                // Any result other than OK, such as Cancel or closing the form, gives null, so
                // null covers both cancelling and declining a choice.
                if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    return form.SelectedItem;
                else
                    return null;
            }
        }

        #region IDialogEngine Members
        public object SelectFromList(System.Collections.ICollection list,
            string prompt,
            string title,
            bool allowNotInList)
        {
            if (list == null)
                throw new ArgumentNullException("list");

            // An empty list returns null without showing a form, the same result as a cancel.
            if (list.Count == 0)
                return null;

            if(prompt == null)
                prompt = string.Empty;
            if(title == null)
                title = string.Empty;

            // CopyTo throws unless every element of the list is IFilterable.
            IFilterable[] items = new IFilterable[list.Count];
            list.CopyTo(items, 0);

            // The argument order here is title, then prompt, the reverse of SelectFromList's own
            // parameters; -1 means nothing is preselected.
            return ShowFilterBox(items, title, prompt, -1, allowNotInList);
        }
        #endregion
    }
}
