using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Win32;
using Microsoft.VisualStudio.Shell.Interop;

namespace DevExpress.SolriNex.PlugInCore {
  /// <summary>
  /// A plug-in that is a tool window of the host. The loader registers it by its Title and Guid
  /// attributes; the core creates it in the host's window the first time the window is shown and
  /// sets it up with that window and its frame, which initializes the plug-in. WindowShow and
  /// WindowHide are raised as the window is shown and hidden.
  /// </summary>
  [ToolboxItem(false)]
  public class ToolWindowPlugIn : UserControl, IToolWindowPlugIn, IToolWindowPlugInSetUp, ISupportInitialize {
    EnvDTE.Window _Window;
    Bitmap _Image;
    Color _ImageBackColor = Color.FromArgb(0, 254, 0);
    string _Title = String.Empty;

    public event EventHandler WindowShow;
    public event EventHandler WindowHide;

    public virtual void InitializePlugIn() { }
    public virtual void FinalizePlugIn() { }

    // A window's designer brackets its setup with these. The plug-in is initialized when the core
    // sets it up in its host window (IToolWindowPlugInSetUp.Initialize), not here.
    void ISupportInitialize.BeginInit() { }
    void ISupportInitialize.EndInit() { }

    public void Show() {
      if (_Window != null)
        _Window.Visible = true;
    }
    public void Hide() {
      if (_Window != null)
        _Window.Visible = false;
    }

    protected override void OnVisibleChanged(EventArgs e) {
      base.OnVisibleChanged(e);
      EventHandler handler = Visible ? WindowShow : WindowHide;
      if (handler != null)
        handler(this, EventArgs.Empty);
    }

    void IToolWindowPlugInSetUp.Initialize(EnvDTE.Window window, IVsWindowFrame frame) {
      _Window = window;
      if (_Title.Length > 0)
        _Window.Caption = _Title;
      InitializePlugIn();
    }
    /// <summary>
    /// The plug-in's own image, its back colour made transparent, is the tab picture; without one
    /// the core sets the picture of the plug-in's type.
    /// </summary>
    bool IToolWindowPlugInSetUp.SetTabPicture(EnvDTE.Window window) {
      if (_Image == null)
        return false;
      using (Bitmap picture = new Bitmap(_Image)) {
        picture.MakeTransparent(_ImageBackColor);
        window.SetTabPicture(NativeMethods.OleCreatePictureIndirect(picture));
      }
      return true;
    }

    [Browsable(false)]
    public UserControl PlugInControl {
      get { return this; }
    }
    [Browsable(false)]
    public EnvDTE.Window Window {
      get { return _Window; }
    }
    /// <summary>
    /// The caption of the tool window.
    /// </summary>
    [Category("SolriNex"), Description("The caption of the tool window.")]
    public string Title {
      get { return _Title; }
      set {
        _Title = value ?? String.Empty;
        if (_Window != null)
          _Window.Caption = _Title;
      }
    }
    [Category("SolriNex"), Description("The image of the tool window's tab.")]
    public Bitmap Image {
      get { return _Image; }
      set { _Image = value; }
    }
    [Category("SolriNex"), Description("The colour of the image that shows as transparent.")]
    public Color ImageBackColor {
      get { return _ImageBackColor; }
      set { _ImageBackColor = value; }
    }
  }
}
