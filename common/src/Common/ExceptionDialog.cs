using System;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.SolriNex.Common
{
  /// <summary>
  /// Shows the user an error the add-in could not recover from: the message and the exception's
  /// full text, in a window over the host's main window (DTE). The window does not hold up the
  /// caller, which goes on to log and rethrow.
  /// </summary>
  public static class ExceptionDialog
  {
    static object _DTE;

    public static object DTE
    {
      get { return _DTE; }
      set { _DTE = value; }
    }

    class HostWindow : IWin32Window
    {
      readonly IntPtr _Handle;

      public HostWindow(IntPtr handle)
      {
        _Handle = handle;
      }

      public IntPtr Handle { get { return _Handle; } }
    }

    /// <summary>
    /// The host's main window; null when there is no host or it cannot give its window.
    /// </summary>
    static IWin32Window GetOwner()
    {
      EnvDTE._DTE dte = _DTE as EnvDTE._DTE;
      if (dte == null)
        return null;
      try
      {
        return new HostWindow(dte.MainWindow.HWnd);
      }
      catch (Exception)
      {
        return null;
      }
    }

    public static void Show(string message, Exception exception)
    {
      Form form = new Form();
      form.Text = message;
      form.StartPosition = FormStartPosition.CenterScreen;
      form.Size = new Size(640, 400);
      TextBox details = new TextBox();
      details.Multiline = true;
      details.ReadOnly = true;
      details.ScrollBars = ScrollBars.Both;
      details.Dock = DockStyle.Fill;
      details.Text = message + Environment.NewLine + Environment.NewLine + exception;
      form.Controls.Add(details);
      IWin32Window owner = GetOwner();
      if (owner == null)
        form.Show();
      else
        form.Show(owner);
    }
  }
}
