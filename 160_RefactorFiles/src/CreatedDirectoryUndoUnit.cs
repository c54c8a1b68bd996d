using System.IO;
using DevExpress.SolriNex.Interop.OLE.Helpers;

namespace Refactor_Files {
  /// <summary>
  /// CreatedDirectoryUndoUnit is a UndoUnit that deletes a directory during a redo operation.
  /// </summary>
  public class CreatedDirectoryUndoUnit : UndoUnit {
    #region Construction

    public CreatedDirectoryUndoUnit(string path) {
      _Path = path;
    }

    #endregion Construction
    #region Methods

    /// <summary>
    /// Removes the directory only if it is still there; Directory.Delete without recursion throws
    /// when the directory is not empty.
    /// </summary>
    protected override void Execute() {
      if (Directory.Exists(_Path)) {
        Directory.Delete(_Path);
      }
    }
    protected override UndoUnit ReverseUnit() {
      // Add a save point that when recalled will replace our deleted directory.
      return new DeletedDirectoryUndoUnit(_Path);
    }

    #endregion Methods
    #region Properties

    protected override string Description {
      get {
        // Shows the parent of _Path rather than the directory itself.
        return string.Format("Created {0}", Path.GetDirectoryName(_Path));
      }
    }

    #endregion Properties
    #region Data Members

    private string _Path;

    #endregion Data Members
  }
}
