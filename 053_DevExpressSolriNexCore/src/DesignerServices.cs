/*
 * Activates, opens and switches to form designer views in the IDE. Every Activate overload ends in
 * the EnvDTE.Document version, with forceOpen defaulting to true, which activates the first of the
 * document's windows that is a designer. The view methods run the IDE's View.ViewCode and
 * View.ViewDesigner commands, choosing by whether the last active window is a designer.
 */
namespace DevExpress.SolriNex.Core
{
    #region DesignerServices
    public sealed class DesignerServices : DevExpress.SolriNex.Core.Service
    {
        internal DesignerServices() { }

        protected internal override void InitializeService(InitializeCause cause)
        {
        }

        protected internal override void FinalizeService(FinalizeCause cause)
        {
        }

        protected internal override string Name { get { return "Designer"; } }
        
        #region Activate
        public bool Activate(Document doc)
        {
            return Activate(doc.DocumentObject);
        }
        public bool Activate(EnvDTE.Document doc)
        {
            return Activate(doc, true);
        }

        public bool Activate(Document doc, bool forceOpen)
        {
            return Activate(doc.DocumentObject, forceOpen);
        }
        public bool Activate(EnvDTE.Document doc, bool forceOpen)
        {
            // Returns false for a null document. When no designer window exists and forceOpen is
            // true, the file is opened with the given view identifier. False is still returned in
            // that case, since no window was activated here.
            if (doc == null) return false;
            foreach (EnvDTE.Window window in doc.Windows)
            {
                if (SolriNex.Windows.IsDesigner(window))
                {
                    window.Activate();
                    return true;
                }
            }

            // Couldn't find the designer...
            if (forceOpen) // if caller says so, try to open the page in the Form Designer
                SolriNex.ApplicationObject.ItemOperations.OpenFile(doc.FullName, "{7651A702-06E5-11D1-8EBD-00A0C90F26EA}");
            return false;
        }
        #endregion

        #region ShowCodeView
        public void ShowCodeView()
        {
            SolriNex.ApplicationObject.ExecuteCommand("View.ViewCode", "");
        }
        #endregion

        #region ToggleCodeAndDesignerViews
        public void ToggleCodeAndDesignerViews()
        {
            // In a designer this shows the code; otherwise it shows the designer. Repeated calls
            // therefore alternate between the two views.
            if (IsActive)
                SolriNex.ApplicationObject.ExecuteCommand("View.ViewCode", "");
            else
                SolriNex.ApplicationObject.ExecuteCommand("View.ViewDesigner", "");
        }
        #endregion

        #region IsActive
        public bool IsActive
        {
            get
            {
                return SolriNex.Windows.IsDesigner(SolriNex.Windows.LastActive);
            }
        }
        #endregion
    }
    #endregion
}
