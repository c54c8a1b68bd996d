using System;
using System.Windows.Forms;
using System.ComponentModel;
using Microsoft.CSharp;
using System.Drawing;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix.PlugInCore;
using DevExpress.SolriNex.UserControls;

namespace CR_Training
{
    partial class TrainingWindow
    {
        private DevExpress.ZenmeRix.PlugInCore.ZenmeRixEvents events;
        private DevExpress.SolriNex.UserControls.CRWebBrowser Browser;
        private System.Windows.Forms.Panel pnlFilterStatus;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lblFilter;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.ComponentModel.IContainer components;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TrainingWindow));
            this.events = new DevExpress.ZenmeRix.PlugInCore.ZenmeRixEvents(this.components);
            this.Browser = new DevExpress.SolriNex.UserControls.CRWebBrowser();
            this.pnlFilterStatus = new System.Windows.Forms.Panel();
            this.lblFilter = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.events)).BeginInit();
            this.pnlFilterStatus.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // events
            // 
            this.events.EditorFontChanged += new DevExpress.SolriNex.Core.SimpleEventHandler(this.events_EditorFontChanged);
            this.events.TextChanged += new DevExpress.SolriNex.Core.TextChangedEventHandler(this.events_TextChanged);
            this.events.BeginShutdown += new DevExpress.SolriNex.Core.DefaultHandler(this.events_BeginShutdown);
            this.events.LanguageElementActivated += new DevExpress.SolriNex.Core.LanguageElementActivatedEventHandler(this.events_LanguageElementActivated);
            this.events.EditorIdle += new DevExpress.SolriNex.Core.EditorIdleEventHandler(this.events_EditorIdle);
            this.events.CaretMoved += new DevExpress.SolriNex.Core.CaretMovedEventHandler(this.events_CaretMoved);
            this.events.ReferenceAdded += new DevExpress.SolriNex.Core.ReferenceEventHandler(this.events_ReferenceChanged);
            this.events.ReferenceRemoved += new DevExpress.SolriNex.Core.ReferenceEventHandler(this.events_ReferenceChanged);
            this.events.ReferenceChanged += new DevExpress.SolriNex.Core.ReferenceEventHandler(this.events_ReferenceChanged);
            this.events.TextDocumentActivated += new DevExpress.SolriNex.Core.TextDocumentEventHandler(this.events_TextDocumentActivated);
            // 
            // Browser
            // 
            this.Browser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Browser.HTML = "undefined";
            this.Browser.Location = new System.Drawing.Point(0, 0);
            this.Browser.Name = "Browser";
            this.Browser.Size = new System.Drawing.Size(266, 507);
            this.Browser.TabIndex = 0;
            // 
            // pnlFilterStatus
            // 
            this.pnlFilterStatus.Controls.Add(this.lblFilter);
            this.pnlFilterStatus.Controls.Add(this.label1);
            this.pnlFilterStatus.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlFilterStatus.Location = new System.Drawing.Point(0, 507);
            this.pnlFilterStatus.Name = "pnlFilterStatus";
            this.pnlFilterStatus.Size = new System.Drawing.Size(266, 22);
            this.pnlFilterStatus.TabIndex = 1;
            // 
            // lblFilter
            // 
            this.lblFilter.AutoSize = true;
            this.lblFilter.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblFilter.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFilter.ForeColor = System.Drawing.Color.Blue;
            this.lblFilter.Location = new System.Drawing.Point(40, 4);
            this.lblFilter.Name = "lblFilter";
            this.lblFilter.Size = new System.Drawing.Size(17, 16);
            this.lblFilter.TabIndex = 1;
            this.lblFilter.Text = "off";
            this.lblFilter.Click += new System.EventHandler(this.lblFilter_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(2, 4);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(33, 16);
            this.label1.TabIndex = 0;
            this.label1.Text = "Filter:";
            // 
            // TrainingWindow
            // 
            this.Controls.Add(this.Browser);
            this.Controls.Add(this.pnlFilterStatus);
            this.Image = ((System.Drawing.Bitmap)(resources.GetObject("$this.Image")));
            this.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
            this.Name = "TrainingWindow";
            this.Size = new System.Drawing.Size(266, 529);
            this.Load += new System.EventHandler(this.TrainingWindow_Load);
            ((System.ComponentModel.ISupportInitialize)(this.events)).EndInit();
            this.pnlFilterStatus.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
