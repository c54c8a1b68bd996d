using System.IO;
using DevExpress.SolriNex.Interop.OLE.Helpers;

namespace Refactor_Files {
  /// <summary>
  /// DeletedDirectoryUndoUnit is a UndoUnit that creates a new directory during a redo operation.
  /// </summary>
  public class DeletedDirectoryUndoUnit : UndoUnit {
    #region Construction

    public DeletedDirectoryUndoUnit(string path) {
      _Path = path;
    }

    #endregion Construction
    #region Methods

    /// <summary>
    /// Creates the directory only when it is missing, so running it again has no effect.
    /// </summary>
    protected override void Execute() {
      if (!Directory.Exists(_Path)) {
        Directory.CreateDirectory(_Path);
      }
    }
    protected override UndoUnit ReverseUnit() {
      // Add a save point that when recalled will delete our created directory.
      return new CreatedDirectoryUndoUnit(_Path);
    }

    #endregion Methods
    #region Properties

    protected override string Description {
      get {
        // Shows the parent of _Path rather than the directory itself.
        return string.Format("Deleted {0}", Path.GetDirectoryName(_Path));
      }
    }

    #endregion Properties
    #region Data Members

    private string _Path;

    #endregion Data Members
  }
}
