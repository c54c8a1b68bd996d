/*
 * Component form of a smart tag provider that places it in the SmartTags extension category and
 * lets a handler limit it to certain programming languages.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.SolriNex.Core
{
    public class SmartTagProvider : SmartTagProviderBase
    {
        private System.ComponentModel.Container components = null;

        protected internal override string ExtensionCategory { get { return "SmartTags"; } }

        public SmartTagProvider()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Adding itself to the container lets that container dispose it along with the rest of its
        /// components.
        /// </summary>
        public SmartTagProvider(System.ComponentModel.IContainer container)
        {			
            ///
            /// Required for Windows.Forms Class Composition Designer support
            ///
            container.Add(this);
            InitializeComponent();			
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
        
        /// <summary>
        /// Disposes the internal components container before the base cleanup runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Events
        [Category("Refactoring"), Description("Handle this optional event if you want to restrict your smart tag to one or more programming languages. If you do not handle this event, your smart tag will be available in all programming languages.")]
        public event LanguageSupportedEventHandler LanguageSupported;
        #endregion

        /// <summary>
        /// Handled starts as true, so with no LanguageSupported handler every language is
        /// supported; a handler rejects a language by setting Handled to false.
        /// </summary>
        public override bool IsLanguageSupported(string languageID)
        {
            LanguageSupportedEventArgs args = GetLanguageSupportedArgs(languageID);
            args.Handled = true;
            if (LanguageSupported != null)
                LanguageSupported(args);
            return args.Handled;
        }
    }
}
