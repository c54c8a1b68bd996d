/*
 * Declares an animation event delegate and three enums for path priority, path shape and vertical
 * direction, with Top signed -1.
 */
using System.Drawing;

namespace Refactor_ReorderParams
{
  public delegate void AnimationEventHandler(object sender, AnimationEventArgs ea);
  #region enums
  public enum PathPriority
  {
    Low = 1,
    Medium = 2,
    High = 3
  }
  public enum AnimationPathType
  {
    Line,
    Rectangle
  }
  public enum AnimationDirection
  {
    Top = -1,
    Bottom = 1
  }
  #endregion
}
