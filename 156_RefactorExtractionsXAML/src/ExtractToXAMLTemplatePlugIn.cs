/*
 * Builds the plug-in and its single refactoring provider, and wires the provider's language,
 * availability and apply events to handlers in the other half of the partial class.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.Refactor.Core;
using System.ComponentModel;
namespace Refactor_ExtractionsXAML {
    public partial class ExtractToXAMLTemplatePlugIn : StandardPlugIn {
        public ExtractToXAMLTemplatePlugIn() {
            InitializeComponent();
        }
        protected override void Dispose(bool disposing) {
            if(disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }
        /// <summary>
        /// BeginInit and EndInit bracket the property setup so all settings are applied together.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.rpExtractToXAMLTemplate = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpExtractToXAMLTemplate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.rpExtractToXAMLTemplate.ActionHintText = "";
            this.rpExtractToXAMLTemplate.AutoActivate = true;
            this.rpExtractToXAMLTemplate.AutoUndo = false;
            this.rpExtractToXAMLTemplate.Description = "";
            this.rpExtractToXAMLTemplate.ProviderName = "Extract to XAML Template";
            this.rpExtractToXAMLTemplate.Register = true;
            this.rpExtractToXAMLTemplate.SupportsAsyncMode = false;
            this.rpExtractToXAMLTemplate.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpExtractToXAMLTemplate_LanguageSupported);
            this.rpExtractToXAMLTemplate.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpExtractToXAMLTemplate_CheckAvailability);
            this.rpExtractToXAMLTemplate.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpExtractToXAMLTemplate_Apply);
            ((System.ComponentModel.ISupportInitialize)(this.rpExtractToXAMLTemplate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }

        private DevExpress.Refactor.Core.RefactoringProvider rpExtractToXAMLTemplate;
        private IContainer components;
    }
} // Refactor_ExtractionsXAML
