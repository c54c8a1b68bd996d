/*
 * Shows a tool window with the managed heap size and the collection count for each
 * garbage-collector generation, and lets the user force a collection of one chosen generation or
 * of all of them. A timer refreshes the display every three seconds. Showing the window refreshes
 * it at once and starts the timer, and hiding it stops the timer so nothing polls while it is
 * hidden.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.ZenmeRix.PlugInCore;
using EnvDTE;

namespace DX_MemoryLab
{
	/// <summary>
	/// The static ShowWindow and HideWindow methods find this window through this Guid, read via
	/// typeof(MemoryLabWindow).GUID.
	/// </summary>
	[Title("Memory Lab"), SubMenu("&Diagnostics"), Guid("395eab78-ba8b-4dd5-8c30-4993af8235b8")]
	public class MemoryLabWindow : ToolWindowPlugIn
	{
		/// <summary>
		/// Binary units serve both as size thresholds and as divisors; for example, 1,572,864 bytes
		/// falls between MEGABYTE and GIGABYTE and displays as "1.5 MB".
		/// </summary>
		const int KILOBYTE = 1024;
		const int MEGABYTE = 1048576;
		const int GIGABYTE = 1073741824;

		private ZenmeRixEvents events;
		private Timer tmrCheckMemory;
		private Label lblTotalMemory;
		private Label lblTotalMemorySize;
		private GroupBox grpGarbageCollection;
		private RadioButton rbtnGen0;
		private RadioButton rbtnGen1;
		private RadioButton rbtnGen2;
		private Button btnForceGC;
		private RadioButton rbnAllGens;
		private Label lblGeneration0;
		private Label lblCollectionCount;
		private Label lblGeneration1;
		private Label lblGeneration2;
		private System.ComponentModel.IContainer components;
	
		public MemoryLabWindow()
		{
			InitializeComponent();
		}

		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
		}

		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}

		public static EnvDTE.Window ShowWindow()
		{
			return SolriNex.ToolWindows.Show(typeof(MemoryLabWindow).GUID);
		}

		public static EnvDTE.Window HideWindow()
		{
			return SolriNex.ToolWindows.Hide(typeof(MemoryLabWindow).GUID);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MemoryLabWindow));
			this.events = new DevExpress.ZenmeRix.PlugInCore.ZenmeRixEvents(this.components);
			this.tmrCheckMemory = new System.Windows.Forms.Timer(this.components);
			this.lblTotalMemory = new System.Windows.Forms.Label();
			this.lblTotalMemorySize = new System.Windows.Forms.Label();
			this.grpGarbageCollection = new System.Windows.Forms.GroupBox();
			this.rbnAllGens = new System.Windows.Forms.RadioButton();
			this.btnForceGC = new System.Windows.Forms.Button();
			this.rbtnGen2 = new System.Windows.Forms.RadioButton();
			this.rbtnGen1 = new System.Windows.Forms.RadioButton();
			this.rbtnGen0 = new System.Windows.Forms.RadioButton();
			this.lblGeneration0 = new System.Windows.Forms.Label();
			this.lblCollectionCount = new System.Windows.Forms.Label();
			this.lblGeneration1 = new System.Windows.Forms.Label();
			this.lblGeneration2 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.events)).BeginInit();
			this.grpGarbageCollection.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// tmrCheckMemory
			// 
			this.tmrCheckMemory.Enabled = true;
			this.tmrCheckMemory.Interval = 3000;
			this.tmrCheckMemory.Tick += new System.EventHandler(this.tmrCheckMemory_Tick);
			// 
			// lblTotalMemory
			// 
			this.lblTotalMemory.AutoSize = true;
			this.lblTotalMemory.BackColor = System.Drawing.Color.Transparent;
			this.lblTotalMemory.Location = new System.Drawing.Point(8, 8);
			this.lblTotalMemory.Name = "lblTotalMemory";
			this.lblTotalMemory.Size = new System.Drawing.Size(74, 13);
			this.lblTotalMemory.TabIndex = 0;
			this.lblTotalMemory.Text = "Total Memory:";
			// 
			// lblTotalMemorySize
			// 
			this.lblTotalMemorySize.AutoSize = true;
			this.lblTotalMemorySize.BackColor = System.Drawing.Color.Transparent;
			this.lblTotalMemorySize.Location = new System.Drawing.Point(96, 8);
			this.lblTotalMemorySize.Name = "lblTotalMemorySize";
			this.lblTotalMemorySize.Size = new System.Drawing.Size(14, 13);
			this.lblTotalMemorySize.TabIndex = 1;
			this.lblTotalMemorySize.Text = "#";
			// 
			// grpGarbageCollection
			// 
			this.grpGarbageCollection.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.grpGarbageCollection.BackColor = System.Drawing.Color.Transparent;
			this.grpGarbageCollection.Controls.Add(this.rbnAllGens);
			this.grpGarbageCollection.Controls.Add(this.btnForceGC);
			this.grpGarbageCollection.Controls.Add(this.rbtnGen2);
			this.grpGarbageCollection.Controls.Add(this.rbtnGen1);
			this.grpGarbageCollection.Controls.Add(this.rbtnGen0);
			this.grpGarbageCollection.Location = new System.Drawing.Point(3, 110);
			this.grpGarbageCollection.Name = "grpGarbageCollection";
			this.grpGarbageCollection.Size = new System.Drawing.Size(234, 156);
			this.grpGarbageCollection.TabIndex = 2;
			this.grpGarbageCollection.TabStop = false;
			this.grpGarbageCollection.Text = "Garbage Collection";
			// 
			// rbnAllGens
			// 
			this.rbnAllGens.Checked = true;
			this.rbnAllGens.Location = new System.Drawing.Point(8, 88);
			this.rbnAllGens.Name = "rbnAllGens";
			this.rbnAllGens.Size = new System.Drawing.Size(104, 24);
			this.rbnAllGens.TabIndex = 4;
			this.rbnAllGens.TabStop = true;
			this.rbnAllGens.Tag = "";
			this.rbnAllGens.Text = "All Generations";
			// 
			// btnForceGC
			// 
			this.btnForceGC.Location = new System.Drawing.Point(8, 124);
			this.btnForceGC.Name = "btnForceGC";
			this.btnForceGC.Size = new System.Drawing.Size(75, 23);
			this.btnForceGC.TabIndex = 3;
			this.btnForceGC.Text = "Force GC";
			this.btnForceGC.Click += new System.EventHandler(this.btnForceGC_Click);
			// 
			// rbtnGen2
			// 
			this.rbtnGen2.Location = new System.Drawing.Point(8, 64);
			this.rbtnGen2.Name = "rbtnGen2";
			this.rbtnGen2.Size = new System.Drawing.Size(104, 24);
			this.rbtnGen2.TabIndex = 2;
			this.rbtnGen2.Tag = "";
			this.rbtnGen2.Text = "Generation 2";
			// 
			// rbtnGen1
			// 
			this.rbtnGen1.Location = new System.Drawing.Point(8, 40);
			this.rbtnGen1.Name = "rbtnGen1";
			this.rbtnGen1.Size = new System.Drawing.Size(104, 24);
			this.rbtnGen1.TabIndex = 1;
			this.rbtnGen1.Tag = "";
			this.rbtnGen1.Text = "Generation 1";
			// 
			// rbtnGen0
			// 
			this.rbtnGen0.Location = new System.Drawing.Point(8, 16);
			this.rbtnGen0.Name = "rbtnGen0";
			this.rbtnGen0.Size = new System.Drawing.Size(104, 24);
			this.rbtnGen0.TabIndex = 0;
			this.rbtnGen0.Text = "Generation 0";
			// 
			// lblGeneration0
			// 
			this.lblGeneration0.AutoSize = true;
			this.lblGeneration0.BackColor = System.Drawing.Color.Transparent;
			this.lblGeneration0.Location = new System.Drawing.Point(96, 32);
			this.lblGeneration0.Name = "lblGeneration0";
			this.lblGeneration0.Size = new System.Drawing.Size(14, 13);
			this.lblGeneration0.TabIndex = 4;
			this.lblGeneration0.Text = "#";
			// 
			// lblCollectionCount
			// 
			this.lblCollectionCount.AutoSize = true;
			this.lblCollectionCount.BackColor = System.Drawing.Color.Transparent;
			this.lblCollectionCount.Location = new System.Drawing.Point(8, 32);
			this.lblCollectionCount.Name = "lblCollectionCount";
			this.lblCollectionCount.Size = new System.Drawing.Size(87, 13);
			this.lblCollectionCount.TabIndex = 3;
			this.lblCollectionCount.Text = "Collection Count:";
			// 
			// lblGeneration1
			// 
			this.lblGeneration1.AutoSize = true;
			this.lblGeneration1.BackColor = System.Drawing.Color.Transparent;
			this.lblGeneration1.Location = new System.Drawing.Point(96, 45);
			this.lblGeneration1.Name = "lblGeneration1";
			this.lblGeneration1.Size = new System.Drawing.Size(14, 13);
			this.lblGeneration1.TabIndex = 5;
			this.lblGeneration1.Text = "#";
			// 
			// lblGeneration2
			// 
			this.lblGeneration2.AutoSize = true;
			this.lblGeneration2.BackColor = System.Drawing.Color.Transparent;
			this.lblGeneration2.Location = new System.Drawing.Point(96, 58);
			this.lblGeneration2.Name = "lblGeneration2";
			this.lblGeneration2.Size = new System.Drawing.Size(14, 13);
			this.lblGeneration2.TabIndex = 6;
			this.lblGeneration2.Text = "#";
			// 
			// MemoryLabWindow
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.Transparent;
			this.Controls.Add(this.lblGeneration2);
			this.Controls.Add(this.lblGeneration1);
			this.Controls.Add(this.lblGeneration0);
			this.Controls.Add(this.lblCollectionCount);
			this.Controls.Add(this.grpGarbageCollection);
			this.Controls.Add(this.lblTotalMemorySize);
			this.Controls.Add(this.lblTotalMemory);
			this.Image = ((System.Drawing.Bitmap)(resources.GetObject("$this.Image")));
			this.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
			this.Name = "MemoryLabWindow";
			this.Size = new System.Drawing.Size(240, 269);
			this.WindowHide += new System.EventHandler(this.MemoryLabWindow_WindowHide);
			this.WindowShow += new System.EventHandler(this.MemoryLabWindow_WindowShow);
			((System.ComponentModel.ISupportInitialize)(this.events)).EndInit();
			this.grpGarbageCollection.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void btnForceGC_Click(object sender, System.EventArgs e)
		{
			if (rbnAllGens.Checked == true)
				System.GC.Collect();
			else
			{
				// Stays at 0 unless Generation 1 or 2 is checked, which is how the Generation 0
				// button is handled.
				int iGeneration = 0;

				if (rbtnGen1.Checked == true)
					iGeneration = 1;
				else if (rbtnGen2.Checked == true)
					iGeneration = 2;

				System.GC.Collect(iGeneration);
			}
		}

		private void MemoryLabWindow_WindowShow(object sender, System.EventArgs e)
		{
			RefreshTotalMemory();
			// The designer enables the timer at construction, and this line re-enables it after an
			// earlier hide.
			tmrCheckMemory.Enabled = true;
		}

		private void MemoryLabWindow_WindowHide(object sender, System.EventArgs e)
		{
			tmrCheckMemory.Enabled = false;
		}

		private void tmrCheckMemory_Tick(object sender, System.EventArgs e)
		{
			RefreshTotalMemory();
		}

    private void RefreshTotalMemory()
		{
      // Passing false returns the figure without waiting for a collection, so it can still include
      // unreachable objects.
      long lCurrentMemory = System.GC.GetTotalMemory(false);

			// Below one kilobyte the "#,0" format is used, so zero shows as "0 bytes" rather than
			// an empty number.
			if (lCurrentMemory < KILOBYTE)
				lblTotalMemorySize.Text = string.Format("{0:#,0} bytes", lCurrentMemory);
			else if (lCurrentMemory < MEGABYTE)
				lblTotalMemorySize.Text = string.Format("{0:#,#.#} KB", (float)lCurrentMemory / KILOBYTE);
			else if (lCurrentMemory < GIGABYTE)
				lblTotalMemorySize.Text = string.Format("{0:#,#.#} MB", (float)lCurrentMemory / MEGABYTE);
			else
				lblTotalMemorySize.Text = string.Format("{0:#,#.#} GB", (float)lCurrentMemory / GIGABYTE);

			// Collection counts are cumulative, and forcing a collection of all generations raises
			// all three.
			lblGeneration0.Text = string.Format("generation 0 - {0:#,0}", System.GC.CollectionCount(0));
			lblGeneration1.Text = string.Format("generation 1 - {0:#,0}", System.GC.CollectionCount(1));
			lblGeneration2.Text = string.Format("generation 2 - {0:#,0}", System.GC.CollectionCount(2));
		}
	}
}
