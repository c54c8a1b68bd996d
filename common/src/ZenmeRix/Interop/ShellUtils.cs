using System;
using Microsoft.VisualStudio.Shell.Interop;

namespace DevExpress.ZenmeRix.Interop
{
  /// <summary>
  /// What the host's shell tells of itself.
  /// </summary>
  public static class ShellUtils
  {
    /// <summary>
    /// The host's registry root under the local machine (as "Software\...\9.0"); empty when the
    /// host has no shell service to ask.
    /// </summary>
    public static string GetRegistryRoot()
    {
      IVsShell shell = VisualStudioServices.Query<SVsShell, IVsShell>();
      object root;
      if (shell == null || shell.GetProperty((int)__VSSPROPID.VSSPROPID_VirtualRegistryRoot, out root) < 0)
        return String.Empty;
      return root as string ?? String.Empty;
    }
  }
}
