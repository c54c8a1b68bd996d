/*
 * Registers one action named RunExpressionLab; the constructor builds it with image, back color
 * and Execute handler, and invoking it opens the expression lab window.
 */
using System;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using System.ComponentModel;

namespace DX_ExpressionLab
{
    public class RunExpressionLab : StandardPlugIn
    {
        private DevExpress.SolriNex.Core.Action actRunExprLab;

        // ZenmeRix-generated code...
        #region InitializePlugIn

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }
        #endregion

        #region FinalizePlugIn

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }

        private System.ComponentModel.IContainer components;
        public RunExpressionLab() { InitializeComponent();}
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(RunExpressionLab));
            this.actRunExprLab = new DevExpress.SolriNex.Core.Action(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.actRunExprLab)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // actRunExprLab
            // 
            this.actRunExprLab.ActionName = "RunExpressionLab";
            this.actRunExprLab.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
            this.actRunExprLab.Image = ((System.Drawing.Bitmap)(resources.GetObject("actRunExprLab.Image")));
            this.actRunExprLab.ImageBackColor = System.Drawing.Color.FromArgb(((int)(0)), ((int)(254)), ((int)(0)));
            this.actRunExprLab.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actRunExprLab_Execute);
            ((System.ComponentModel.ISupportInitialize)(this.actRunExprLab)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }

        /// <summary>
        /// Runs when the action executes, ignoring the event arguments and calling
        /// ExpressionLabWindow.ShowWindow.
        /// </summary>
        private void actRunExprLab_Execute(ExecuteEventArgs ea)
        {
            ExpressionLabWindow.ShowWindow();
        }

        #endregion


    }
}
