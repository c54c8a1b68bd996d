/*
 * Serves as the base for plug-ins that act as test fixtures: when the plug-in initializes, it
 * creates a TestProvider named after TestFixtureName, registers it and points it at the fixture
 * itself. The provider is created in the fixture's components container, which the constructor
 * creates through InitializeComponent.
 */
#pragma warning restore 1591
#pragma warning disable 1591
using System.ComponentModel;

using DevExpress.SolriNex.Extensions;

namespace DevExpress.SolriNex.PlugInCore {
  public abstract class TestFixture : DevExpress.SolriNex.PlugInCore.StandardPlugIn {

    private System.ComponentModel.Container components;
    private TestProvider _TestProvider;

    public abstract string TestFixtureName { get; }

    public TestFixture()
      : base() {
      InitializeComponent();
    }

    /// <summary>
    /// The provider's properties are set between BeginInit and EndInit, so it receives them as one
    /// initialization batch.
    /// </summary>
    private void CreateTestProvider(string fixtureName) {
      _TestProvider = new TestProvider(components);
      ((System.ComponentModel.ISupportInitialize)(_TestProvider)).BeginInit();
      _TestProvider.ProviderName = fixtureName;
      _TestProvider.Register = true;
      _TestProvider.Target = this;
      ((System.ComponentModel.ISupportInitialize)(_TestProvider)).EndInit();
    }

    public override void InitializePlugIn() {
      CreateTestProvider(TestFixtureName);
      base.InitializePlugIn();
    }

    public override void FinalizePlugIn() {
      base.FinalizePlugIn();
    }

    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      // 
      // TestFixture
      // 
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

    }

    public TestProvider TestProvider { get { return _TestProvider; } }

  }

}
