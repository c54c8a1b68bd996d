/*
 * Registers one action, OpenFilesWindowToggle, on the standard command bar. Each time the action
 * executes, it shows or hides the tool window keyed by the GUID of the OpenFilePickerWindow type.
 * A static flag records which of the two was done last.
 */
namespace CR_OpenFilePicker
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using DevExpress.SolriNex.Core;
    using DevExpress.SolriNex.PlugInCore;
    using EnvDTE;
    
    public class CR_OpenFilePickerPlugIn : StandardPlugIn
    {
        private DevExpress.SolriNex.Core.Action actOpenFilesWindowToggle;
        private System.ComponentModel.IContainer components;

        public CR_OpenFilePickerPlugIn()
        {
            // The constructor isn't used to initialize a plugin. Use it, instead, to initialize class instances.
            InitializeComponent();
        }

        //Called once, when plugin is loaded
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        // Called once, when plugin is unloaded
        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }



        #region SolriNex generated code
        /// <summary>
        /// Property setup of the action and of the plug-in sits between BeginInit/EndInit pairs so
        /// the settings are applied together.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CR_OpenFilePickerPlugIn));
            this.actOpenFilesWindowToggle = new DevExpress.SolriNex.Core.Action(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.actOpenFilesWindowToggle)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // actOpenFilesWindowToggle
            // 
            this.actOpenFilesWindowToggle.ActionName = "OpenFilesWindowToggle";
            this.actOpenFilesWindowToggle.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.Standard;
            this.actOpenFilesWindowToggle.Image = ((System.Drawing.Bitmap)(resources.GetObject("actOpenFilesWindowToggle.Image")));
            this.actOpenFilesWindowToggle.ImageBackColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(254)), ((System.Byte)(0)));
            this.actOpenFilesWindowToggle.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actOpenFilesWindowToggle_Execute);
            ((System.ComponentModel.ISupportInitialize)(this.actOpenFilesWindowToggle)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion

    /// <summary>
    /// Starts false, so the first execution shows the window and the next hides it; being static,
    /// it is shared by every plug-in instance.
    /// </summary>
    private static bool _WindowVisible = false;
    public static EnvDTE.Window ShowWindow()
    {
      return DevExpress.SolriNex.Core.SolriNex.ToolWindows.Show( typeof( OpenFilePickerWindow ).GUID );
    }
    public static EnvDTE.Window HideWindow()
    {
      return DevExpress.SolriNex.Core.SolriNex.ToolWindows.Hide( typeof( OpenFilePickerWindow ).GUID );
    }

    private void actOpenFilesWindowToggle_Execute(DevExpress.SolriNex.Core.ExecuteEventArgs ea)
    {
      _WindowVisible = !_WindowVisible;
      if ( _WindowVisible )
        ShowWindow();
      else
        HideWindow();
    }
  }
}
