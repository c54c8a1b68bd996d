/*
 * Lists the navigation modes, from all, first, last, next and previous to end, command and
 * Default.
 */
using DevExpress.SolriNex.Core;
using System.Drawing.Design;

namespace CR_Navigation {
  public enum NavigationType {
    NavigateAll,
    NavigateFirst,
    NavigateLast,
    NavigateNext,
    NavigatePrev,
    NavigateEnd,
    NavigateCommand,
    Default
  }
}
