using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;

namespace TorsaTix
{
    // Note: The base class is declared in MemoryManagerPlugIn.cs
    public partial class MemoryManagerPlugIn
    {
        // Fields...
        private IContainer components = null;
        private Timer timer1;

        // Methods...
        public MemoryManagerPlugIn()
        {
            //
            // Required for Designer support - do not remove!
            //
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.timer1.Interval = 60000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
    }
}
