/*
 * Registers an "xUnit" unit test provider and its execution tasks with the host. A project is
 * supported when it references an assembly named "xUnit". A method is a test when it has Xunit's
 * Fact or Xunit.Extensions' Theory attribute. A type is a test fixture as soon as one of its
 * methods passes both the provider's QualifiesAsTestMethod check and that attribute check. The
 * provider object is created in InitializeComponent and filled with tasks in InitializePlugIn.
 */
using System;
using System.ComponentModel;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Core.Testing;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;

namespace CR_xUnitTesting {
    public class xUnitExtension : StandardPlugIn {
        private IContainer components;

        #region Component Designer generated code
        
        private DevExpress.SolriNex.Core.Testing.UnitTestProvider xUnitProvider;

        /// <summary>
        /// Creates the provider, names it "xUnit", and attaches the three event handlers that
        /// answer the provider's project, fixture and test-method questions.
        /// </summary>
        private void InitializeComponent() {
            this.xUnitProvider = new DevExpress.SolriNex.Core.Testing.UnitTestProvider();
            ((System.ComponentModel.ISupportInitialize)(this.xUnitProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // xUnitProvider
            // 
            this.xUnitProvider.Description = "";
            this.xUnitProvider.ProviderName = "xUnit";
            this.xUnitProvider.Register = true;
            this.xUnitProvider.IsProjectSupported += new DevExpress.SolriNex.Core.Testing.UnitTestProvider.IsProjectSupportedEventHandler(this.xUnitProvider_IsProjectSupported);
            this.xUnitProvider.IsTestFixture += new DevExpress.SolriNex.Core.Testing.UnitTestProvider.IsTestFixtureEventHandler(this.xUnitProvider_IsTestFixture);
            this.xUnitProvider.CheckTestMethod += new DevExpress.SolriNex.Core.Testing.UnitTestProvider.CheckTestMethodEventHandler(this.xUnitProvider_CheckTestMethod);
            ((System.ComponentModel.ISupportInitialize)(this.xUnitProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion


        public override void InitializePlugIn() {
            base.InitializePlugIn();
            // Each task is added as a single instance, so the same task objects are used for every
            // test the provider handles.
            xUnitProvider.AvailableTasks.Add(new xIgnoreTask());
            xUnitProvider.AvailableTasks.Add(new xSetupTearDownTasks());
            xUnitProvider.AvailableTasks.Add(new xExpectedExceptionTask());
            xUnitProvider.AvailableTasks.Add(new xRowTestTask());
            xUnitProvider.AvailableTasks.Add(new xTimeoutTask());
        }

        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }

        /// <summary>
        /// The name check applies only when checkByName is set; neither check sets it, so a method
        /// counts as a test only with a Fact or Theory attribute.
        /// </summary>
        private bool IsTestMethod(IMethodElement method, UnitTestEventArgs ea, bool checkByName)
        {
            if (method == null) return false;
            if (checkByName && method.Name != null && method.Name.StartsWith("Fact"))
                return true;
            if (ea.GetAttribute("Xunit", "Fact", method) != null) return true;
            if (ea.GetAttribute("Xunit.Extensions", "Theory", method) != null) return true;
            return false;
            
        }
        #region Event Handlers
        private void xUnitProvider_CheckTestMethod(object sender, CheckTestMethodEventArgs ea) {
            if (IsTestMethod(ea.Method, ea, false))
                ea.IsTestMethod = true;
                
        }

        private void xUnitProvider_IsTestFixture(object sender, IsTestFixtureEventArgs ea) {
            ElementTypeFilter filter = new ElementTypeFilter(LanguageElementType.Method);
            // Only method elements of the type are enumerated, and the loop stops at the first
            // method found to be a test.
            foreach (IMethodElement method in SourceModelUtils.GetElementEnumerator(ea.Type, filter)) {
                // The provider's general check must pass before the xUnit attribute check is
                // applied.
                if (xUnitProvider.QualifiesAsTestMethod(method)) {
                    if (IsTestMethod(method, ea, false))
                    {
                        ea.TypeIsTestFixture = true;
                        break;
                    }
                    
                    
                }
            }

        }

        private void xUnitProvider_IsProjectSupported(object sender, IsProjectSupportedEventArgs ea) {
            // The assembly is matched by the name "xUnit"; a project without that reference is
            // left unsupported rather than being marked false.
            if (ea.ReferencesAssembly("xUnit"))
                ea.Supported = true;
        }

        #endregion

        public xUnitExtension() {

            // This must run before InitializePlugIn, because xUnitProvider is null until
            // InitializeComponent creates it.
            InitializeComponent();
        }



        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
