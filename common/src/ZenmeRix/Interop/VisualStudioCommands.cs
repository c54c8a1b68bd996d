using System;
using Microsoft.VisualStudio.Shell.Interop;

namespace DevExpress.ZenmeRix.Interop
{
  /// <summary>
  /// The names of the host's commands, from the host's command name mapping.
  /// </summary>
  public static class VisualStudioCommands
  {
    /// <summary>
    /// The command's name, such as "Edit.Copy"; empty when the host knows no name for it.
    /// </summary>
    public static string GetCommandName(Guid group, uint id)
    {
      IVsCmdNameMapping mapping = VisualStudioServices.Query<IVsCmdNameMapping>(typeof(SVsCmdNameMapping).GUID);
      string name;
      if (mapping == null || mapping.MapGUIDIDToName(ref group, id, VSCMDNAMEOPTS.CNO_GETENU, out name) < 0 || name == null)
        return string.Empty;
      return name;
    }
  }
}
