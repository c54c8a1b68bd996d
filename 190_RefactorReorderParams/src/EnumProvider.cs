/*
 * Declares four enums; ReturnParamOperation is the one XmlCommentRange reads to decide whether the
 * returns tag is removed, an empty one appended, or a param tag added.
 */
using DevExpress.SolriNex.Core;
using SP = DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Text;

namespace Refactor_ReorderParams
{
  #region enums
  public enum EventShiftMode
  {
    None,
    AllEvents,
    onlyPasteEvents,
    onlyRemoveEvents
  }
  public enum LinkRestoreMode
  {
    None,
    ChangeLinks,
    RefreshLinks
  }
  public enum ReturnParamOperation
  {
    None,
    TakeParameter,
    PutParameter,
    ChangeParameters,
    InnerChanging
  }
  public enum StatementType
  {
    Variable,
    InitializedVariable,
    Assignment
  }
  #endregion
}
