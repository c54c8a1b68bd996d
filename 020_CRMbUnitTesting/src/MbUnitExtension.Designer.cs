using System.ComponentModel;

using DevExpress.SolriNex.Core.Testing;

namespace CR_MbUnitTesting {
	partial class MbUnitExtension {
		private IContainer components;
		private UnitTestProvider mbUnitProvider;

		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.mbUnitProvider = new UnitTestProvider();
			((ISupportInitialize)(this.mbUnitProvider)).BeginInit();
			((ISupportInitialize)(this)).BeginInit();
			// 
			// mbUnitProvider
			// 
			this.mbUnitProvider.Description = "";
			this.mbUnitProvider.ProviderName = "MbUnit";
			this.mbUnitProvider.Register = true;
			this.mbUnitProvider.IsProjectSupported += new UnitTestProvider.IsProjectSupportedEventHandler(this.mbUnitProvider_IsProjectSupported);
			this.mbUnitProvider.IsTestFixture += new UnitTestProvider.IsTestFixtureEventHandler(this.mbUnitProvider_IsTestFixture);
			this.mbUnitProvider.CheckTestMethod += new UnitTestProvider.CheckTestMethodEventHandler(this.mbUnitProvider_CheckTestMethod);
			((ISupportInitialize)(this.mbUnitProvider)).EndInit();
			((ISupportInitialize)(this)).EndInit();
		}
	}
}
