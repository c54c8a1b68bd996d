/*
 * Hooks NUnit into the test runner by registering a UnitTestProvider named "NUnit" and answering
 * its three events. A project is supported when it references NUnit.Framework, a type is a fixture
 * when it has TestFixture, and a method is a test when it has Test, TestCase or RowTest.
 * InitializePlugIn then attaches the seven execution tasks that carry out NUnit attribute
 * behaviour while tests run.
 */
using System;
using System.ComponentModel;
using DevExpress.SolriNex.Core.Testing;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_NUnitTesting {
    /// <summary>
    /// Plug-in that provides NUnit support for the unit test runner.
    /// </summary>
    public class NUnitExtension : StandardPlugIn {
        public NUnitExtension() {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        #region Component Designer generated code
		/// <summary>
		/// Required by the Component Designer
		/// </summary>
		private IContainer components;

        private UnitTestProvider nUnitProvider;

        /// <summary>
        /// The provider's settings and event handlers are applied between BeginInit and EndInit, so
        /// both components finish initialization as one batch.
        /// </summary>
        private void InitializeComponent() {
            this.nUnitProvider = new UnitTestProvider();
            ((ISupportInitialize)(this.nUnitProvider)).BeginInit();
            ((ISupportInitialize)(this)).BeginInit();
            this.nUnitProvider.Description = "";
            this.nUnitProvider.ProviderName = "NUnit";
            this.nUnitProvider.Register = true;
            this.nUnitProvider.IsProjectSupported += new UnitTestProvider.IsProjectSupportedEventHandler(this.nUnitProvider_IsProjectSupported);
            this.nUnitProvider.IsTestFixture += new UnitTestProvider.IsTestFixtureEventHandler(this.nUnitProvider_IsTestFixture);
            this.nUnitProvider.CheckTestMethod += new UnitTestProvider.CheckTestMethodEventHandler(this.nUnitProvider_CheckTestMethod);
            ((ISupportInitialize)(this.nUnitProvider)).EndInit();
            ((ISupportInitialize)(this)).EndInit();
        }
        #endregion

        #region InitializePlugIn
        public override void InitializePlugIn() {
            base.InitializePlugIn();

            nUnitProvider.AvailableTasks.Add(new NUnitIgnoreTask());
            nUnitProvider.AvailableTasks.Add(new NUnitSetupTearDownTasks());
            nUnitProvider.AvailableTasks.Add(new NUnitExpectedExceptionTask());
            nUnitProvider.AvailableTasks.Add(new NUnitValuesTask());
            nUnitProvider.AvailableTasks.Add(new NUnitRowTestTask());
            nUnitProvider.AvailableTasks.Add(new NUnitTimeoutTask());
            nUnitProvider.AvailableTasks.Add(new NUnitExplicitTask());
        }
        #endregion
        #region FinalizePlugIn
        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }
        #endregion

        private void nUnitProvider_CheckTestMethod(object sender, CheckTestMethodEventArgs ea) {
            IMethodElement methodElement = ea.Method;
            // RowTest is looked up in NUnit.Framework.Extensions and the others in
            // NUnit.Framework. Description and category are filled in only for methods recognized
            // as tests.
            if (ea.GetAttribute("NUnit.Framework", "Test", methodElement) != null ||
                ea.GetAttribute("NUnit.Framework", "TestCase", methodElement) != null ||
                ea.GetAttribute("NUnit.Framework.Extensions", "RowTest", methodElement) != null) {
                ea.IsTestMethod = true;
                ea.Description = ea.GetAttributeText("NUnit.Framework", "Description", methodElement);
                ea.Category = ea.GetAttributeText("NUnit.Framework", "Category", methodElement);
            }
        }

        private void nUnitProvider_IsTestFixture(object sender, IsTestFixtureEventArgs ea) {
            ea.TypeIsTestFixture = ea.TypeHasAttribute(ea.Type, "NUnit.Framework", "TestFixture", true);
        }
        private void nUnitProvider_IsProjectSupported(object sender, IsProjectSupportedEventArgs ea) {
            // Supported is only ever set to true here, so when the reference is missing the value
            // is left as it was.
            if (ea.ReferencesAssembly("NUnit.Framework"))
                ea.Supported = true;
        }
    }
}
