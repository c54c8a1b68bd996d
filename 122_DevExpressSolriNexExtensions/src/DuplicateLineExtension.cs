using System.ComponentModel;
using System.Runtime.CompilerServices;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Extensions {
  /// <summary>
  /// Raises GetDuplicateLine when asked to. It does no duplicate detection of its own.
  /// </summary>
  public class DuplicateLineExtension : ExtensionBase {
    /// <summary>
    /// DuplicateLineExtension constructor. Automatically creates a duplicate line extension.
    /// </summary>
    public DuplicateLineExtension(IContainer container) {
      container.Add(this);
      InitializeComponent();
    }

    /// <summary>
    /// DuplicateLineExtension constructor. Automatically creates a duplicate line extension.
    /// </summary>
    public DuplicateLineExtension() : base() {
      InitializeComponent();
    }

    /// <summary>
    /// The designer container is disposed only on explicit disposal, never from the finalizer path.
    /// The base class then does its own cleanup.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if(disposing && components != null) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    protected internal override string ExtensionCategory {
      get { return "DuplicateLine"; }
    }

    #region GetDuplicateLine

    /// <summary>
    /// Handle this event if you want to perform your own actions when duplicated statements are detected. You can choose to perform your own actions at this time.
    /// </summary>
    public event GetDuplicateLineEventHandler GetDuplicateLine;

    /// <summary>
    /// With no handler attached, this does nothing and ea keeps its initial values.
    /// </summary>
    public void TriggerGetDuplicateLineEvent(DuplicateLineEventArgs ea) {
      if(GetDuplicateLine != null) {
        GetDuplicateLine(this, ea);
      }
    }

    #endregion

    #region Component Designer generated code

    /// <summary>
    /// Both constructors call InitializeComponent, so components is set before Dispose can reach
    /// it.
    /// </summary>
    private System.ComponentModel.Container components;

    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
    }
    #endregion
  }
}
