using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using System .Text ;
using DevExpress.SolriNex.Common;

namespace QuaneRo
{
	public class FrmEvaluation : System.Windows.Forms.Form
	{
		#region Defaults
		private const EvaluationWindow EVAL_DefaultWindow = EvaluationWindow.Welcome;
		#endregion

		#region Controls
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Label lblCopyrightText;
		private System.Windows.Forms.Label lblValidDates;
		private System.Windows.Forms.Label lblRights;
		private System.Windows.Forms.Label lblProductVersion;
		private System.Windows.Forms.Label lblCompany;
		private System.Windows.Forms.TextBox tbDesciprion;
		private System.Windows.Forms.Label lblDXCode;
		private System.Windows.Forms.Label lblZenmeRixExpiration;
		private System.Windows.Forms.Label lblPlugins;
		private DevExpress.ZenmeRix.Controls.XtraEditors.ListBoxControl lstInstalledModules;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.PictureBox pbProductImage;
		private System.Windows.Forms.Panel pnlInstalledModules;
		private System.Windows.Forms.Panel pnlDescription;
		private System.Windows.Forms.Button btnOrderSolriNex;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.CheckBox chkShowNextTime;
		private System.Windows.Forms.Panel panel4;
		private System.Windows.Forms.Panel panel5;

		#endregion

		#region Fields
		private System.Windows.Forms.Panel panel6;
		/// <summary>
		/// Screen kind the layout and saved option depend on. Once it is Update,
		/// SetMainWindowCaptions and GetWindowByProduct keep it Update for later selections.
		/// </summary>
		private EvaluationWindow  _EvaluationWindow;
		private System.Windows.Forms.Button btnUpdate;
		/// <summary>
		/// Name of the product being shown, compared case-insensitively against list entries. An
		/// empty string makes SelectProduct fall back to the first entry.
		/// </summary>
		private string _ProductName;
		#endregion

		#region Constructor
		public FrmEvaluation()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Runs after InitializeComponent, so the fields start as an empty name and the Welcome
			// screen.
			InitializeFields ();
		}
		#endregion

		#region Methods
		void InitializeFields ()
		{
			_ProductName = string.Empty;
			_EvaluationWindow = EvaluationWindow.Welcome;
		}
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
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(typeof(FrmEvaluation));
			this.btnOK = new System.Windows.Forms.Button();
			this.lblRights = new System.Windows.Forms.Label();
			this.lblProductVersion = new System.Windows.Forms.Label();
			this.lblCopyrightText = new System.Windows.Forms.Label();
			this.lblCompany = new System.Windows.Forms.Label();
			this.pbProductImage = new System.Windows.Forms.PictureBox();
			this.tbDesciprion = new System.Windows.Forms.TextBox();
			this.lblDXCode = new System.Windows.Forms.Label();
			this.lblZenmeRixExpiration = new System.Windows.Forms.Label();
			this.lblValidDates = new System.Windows.Forms.Label();
			this.lblPlugins = new System.Windows.Forms.Label();
			this.chkShowNextTime = new System.Windows.Forms.CheckBox();
			this.lstInstalledModules = new DevExpress.ZenmeRix.Controls.XtraEditors.ListBoxControl();
			this.pnlInstalledModules = new System.Windows.Forms.Panel();
			this.pnlDescription = new System.Windows.Forms.Panel();
			this.btnOrderSolriNex = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.panel4 = new System.Windows.Forms.Panel();
			this.panel5 = new System.Windows.Forms.Panel();
			this.btnUpdate = new System.Windows.Forms.Button();
			this.panel6 = new System.Windows.Forms.Panel();
			((System.ComponentModel.ISupportInitialize)(this.pbProductImage)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.lstInstalledModules)).BeginInit();
			this.pnlInstalledModules.SuspendLayout();
			this.pnlDescription.SuspendLayout();
			this.panel4.SuspendLayout();
			this.panel5.SuspendLayout();
			this.panel6.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnOK
			// 
			this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOK.BackColor = System.Drawing.SystemColors.Control;
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnOK.Location = new System.Drawing.Point(452, 96);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 25);
			this.btnOK.TabIndex = 0;
			this.btnOK.Text = "OK";
			this.btnOK.UseVisualStyleBackColor = false;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// lblRights
			// 
			this.lblRights.AutoSize = true;
			this.lblRights.BackColor = System.Drawing.Color.Transparent;
			this.lblRights.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblRights.Location = new System.Drawing.Point(3, 71);
			this.lblRights.Name = "lblRights";
			this.lblRights.Size = new System.Drawing.Size(93, 13);
			this.lblRights.TabIndex = 4;
			this.lblRights.Text = "All rights reserved.";
			// 
			// lblProductVersion
			// 
			this.lblProductVersion.AutoSize = true;
			this.lblProductVersion.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(21)), ((System.Byte)(24)), ((System.Byte)(52)));
			this.lblProductVersion.ForeColor = System.Drawing.Color.White;
			this.lblProductVersion.Location = new System.Drawing.Point(457, 27);
			this.lblProductVersion.Name = "lblProductVersion";
			this.lblProductVersion.Size = new System.Drawing.Size(60, 13);
			this.lblProductVersion.TabIndex = 2;
			this.lblProductVersion.Text = "Version 1.0";
			this.lblProductVersion.Click += new System.EventHandler(this.pbProductImage_Click);
			// 
			// lblCopyrightText
			// 
			this.lblCopyrightText.BackColor = System.Drawing.Color.Transparent;
			this.lblCopyrightText.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblCopyrightText.Location = new System.Drawing.Point(3, 3);
			this.lblCopyrightText.Name = "lblCopyrightText";
			this.lblCopyrightText.Size = new System.Drawing.Size(521, 46);
			this.lblCopyrightText.TabIndex = 12;
			this.lblCopyrightText.Text = resources.GetString("lblCopyrightText.Text");
			this.lblCopyrightText.Click += new System.EventHandler(this.pbProductImage_Click);
			// 
			// lblCompany
			// 
			this.lblCompany.AutoSize = true;
			this.lblCompany.BackColor = System.Drawing.Color.Transparent;
			this.lblCompany.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblCompany.Location = new System.Drawing.Point(3, 55);
			this.lblCompany.Name = "lblCompany";
			this.lblCompany.Size = new System.Drawing.Size(230, 13);
			this.lblCompany.TabIndex = 3;
			this.lblCompany.Text = "Copyright © 2003-2008 DorreNex, Inc";
			this.lblCompany.Click += new System.EventHandler(this.pbProductImage_Click);
			// 
			// pbProductImage
			// 
			this.pbProductImage.Dock = System.Windows.Forms.DockStyle.Top;
			this.pbProductImage.ErrorImage = null;
			this.pbProductImage.Location = new System.Drawing.Point(0, 0);
			this.pbProductImage.Name = "pbProductImage";
			this.pbProductImage.Size = new System.Drawing.Size(532, 156);
			this.pbProductImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pbProductImage.TabIndex = 10;
			this.pbProductImage.TabStop = false;
			this.pbProductImage.Click += new System.EventHandler(this.pbProductImage_Click);
			// 
			// tbDesciprion
			// 
			this.tbDesciprion.BackColor = System.Drawing.SystemColors.Control;
			this.tbDesciprion.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tbDesciprion.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tbDesciprion.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.tbDesciprion.ForeColor = System.Drawing.SystemColors.ControlText;
			this.tbDesciprion.Location = new System.Drawing.Point(0, 0);
			this.tbDesciprion.Multiline = true;
			this.tbDesciprion.Name = "tbDesciprion";
			this.tbDesciprion.ReadOnly = true;
			this.tbDesciprion.Size = new System.Drawing.Size(310, 117);
			this.tbDesciprion.TabIndex = 10;
			this.tbDesciprion.TabStop = false;
			this.tbDesciprion.Text = resources.GetString("tbDesciprion.Text");
			// 
			// lblDXCode
			// 
			this.lblDXCode.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.lblDXCode.AutoSize = true;
			this.lblDXCode.BackColor = System.Drawing.Color.Transparent;
			this.lblDXCode.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblDXCode.Location = new System.Drawing.Point(9, 7);
			this.lblDXCode.Name = "lblDXCode";
			this.lblDXCode.Size = new System.Drawing.Size(85, 13);
			this.lblDXCode.TabIndex = 5;
			this.lblDXCode.Text = "SolriNex Core:";
			// 
			// lblZenmeRixExpiration
			// 
			this.lblZenmeRixExpiration.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.lblZenmeRixExpiration.AutoSize = true;
			this.lblZenmeRixExpiration.BackColor = System.Drawing.Color.Transparent;
			this.lblZenmeRixExpiration.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblZenmeRixExpiration.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblZenmeRixExpiration.Location = new System.Drawing.Point(128, 7);
			this.lblZenmeRixExpiration.Name = "lblZenmeRixExpiration";
			this.lblZenmeRixExpiration.Size = new System.Drawing.Size(146, 13);
			this.lblZenmeRixExpiration.TabIndex = 6;
			this.lblZenmeRixExpiration.Text = "Fully functional, never expires";
			// 
			// lblValidDates
			// 
			this.lblValidDates.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.lblValidDates.AutoSize = true;
			this.lblValidDates.BackColor = System.Drawing.Color.Transparent;
			this.lblValidDates.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblValidDates.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblValidDates.Location = new System.Drawing.Point(128, 30);
			this.lblValidDates.Name = "lblValidDates";
			this.lblValidDates.Size = new System.Drawing.Size(151, 13);
			this.lblValidDates.TabIndex = 8;
			this.lblValidDates.Text = "Valid from Xxxx until Xxxx";
			// 
			// lblPlugins
			// 
			this.lblPlugins.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.lblPlugins.AutoSize = true;
			this.lblPlugins.BackColor = System.Drawing.Color.Transparent;
			this.lblPlugins.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblPlugins.Location = new System.Drawing.Point(9, 30);
			this.lblPlugins.Name = "lblPlugins";
			this.lblPlugins.Size = new System.Drawing.Size(100, 13);
			this.lblPlugins.TabIndex = 7;
			this.lblPlugins.Text = "Evaluation Plug-ins:";
			this.lblPlugins.Click += new System.EventHandler(this.pbProductImage_Click);
			// 
			// chkShowNextTime
			// 
			this.chkShowNextTime.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.chkShowNextTime.Checked = true;
			this.chkShowNextTime.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkShowNextTime.ForeColor = System.Drawing.SystemColors.ControlText;
			this.chkShowNextTime.Location = new System.Drawing.Point(6, 96);
			this.chkShowNextTime.Name = "chkShowNextTime";
			this.chkShowNextTime.Size = new System.Drawing.Size(209, 24);
			this.chkShowNextTime.TabIndex = 43;
			this.chkShowNextTime.Text = "Show this welcome screen on startup";
			// 
			// lstInstalledModules
			// 
			this.lstInstalledModules.Appearance.BackColor = System.Drawing.SystemColors.Control;
			this.lstInstalledModules.Appearance.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lstInstalledModules.Appearance.Options.UseBackColor = true;
			this.lstInstalledModules.Appearance.Options.UseForeColor = true;
			this.lstInstalledModules.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.Simple;
			this.lstInstalledModules.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lstInstalledModules.ItemHeight = 15;
			this.lstInstalledModules.Location = new System.Drawing.Point(0, 0);
			this.lstInstalledModules.Name = "lstInstalledModules";
			this.lstInstalledModules.Size = new System.Drawing.Size(200, 117);
			this.lstInstalledModules.TabIndex = 28;
			this.lstInstalledModules.SelectedIndexChanged += new System.EventHandler(this.lstInstalledModules_SelectedIndexChanged);
			// 
			// pnlInstalledModules
			// 
			this.pnlInstalledModules.Controls.Add(this.lstInstalledModules);
			this.pnlInstalledModules.Location = new System.Drawing.Point(6, 9);
			this.pnlInstalledModules.Name = "pnlInstalledModules";
			this.pnlInstalledModules.Size = new System.Drawing.Size(200, 117);
			this.pnlInstalledModules.TabIndex = 30;
			this.pnlInstalledModules.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlInstalledModules_Paint);
			// 
			// pnlDescription
			// 
			this.pnlDescription.Controls.Add(this.tbDesciprion);
			this.pnlDescription.Location = new System.Drawing.Point(217, 9);
			this.pnlDescription.Name = "pnlDescription";
			this.pnlDescription.Size = new System.Drawing.Size(310, 117);
			this.pnlDescription.TabIndex = 31;
			this.pnlDescription.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlDescription_Paint);
			// 
			// btnOrderSolriNex
			// 
			this.btnOrderSolriNex.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.btnOrderSolriNex.BackColor = System.Drawing.SystemColors.Control;
			this.btnOrderSolriNex.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOrderSolriNex.Location = new System.Drawing.Point(312, 65);
			this.btnOrderSolriNex.Name = "btnOrderSolriNex";
			this.btnOrderSolriNex.Size = new System.Drawing.Size(215, 25);
			this.btnOrderSolriNex.TabIndex = 41;
			this.btnOrderSolriNex.Text = "Get SolriNex!";
			this.btnOrderSolriNex.UseVisualStyleBackColor = false;
			this.btnOrderSolriNex.Visible = false;
			this.btnOrderSolriNex.Click += new System.EventHandler(this.btnOrderSolriNex_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.btnCancel.BackColor = System.Drawing.SystemColors.Control;
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.ForeColor = System.Drawing.SystemColors.ControlText;
			this.btnCancel.Location = new System.Drawing.Point(232, 65);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(74, 25);
			this.btnCancel.TabIndex = 40;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = false;
			this.btnCancel.Visible = false;
			this.btnCancel.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// panel4
			// 
			this.panel4.Controls.Add(this.lblValidDates);
			this.panel4.Controls.Add(this.lblPlugins);
			this.panel4.Controls.Add(this.lblDXCode);
			this.panel4.Controls.Add(this.lblZenmeRixExpiration);
			this.panel4.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel4.Location = new System.Drawing.Point(0, 156);
			this.panel4.Name = "panel4";
			this.panel4.Size = new System.Drawing.Size(532, 53);
			this.panel4.TabIndex = 35;
			// 
			// panel5
			// 
			this.panel5.Controls.Add(this.lblRights);
			this.panel5.Controls.Add(this.btnUpdate);
			this.panel5.Controls.Add(this.lblCompany);
			this.panel5.Controls.Add(this.chkShowNextTime);
			this.panel5.Controls.Add(this.btnOK);
			this.panel5.Controls.Add(this.btnOrderSolriNex);
			this.panel5.Controls.Add(this.btnCancel);
			this.panel5.Controls.Add(this.lblCopyrightText);
			this.panel5.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel5.Location = new System.Drawing.Point(0, 342);
			this.panel5.Name = "panel5";
			this.panel5.Size = new System.Drawing.Size(532, 135);
			this.panel5.TabIndex = 36;
			// 
			// btnUpdate
			// 
			this.btnUpdate.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.btnUpdate.BackColor = System.Drawing.SystemColors.Control;
			this.btnUpdate.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnUpdate.Location = new System.Drawing.Point(312, 96);
			this.btnUpdate.Name = "btnUpdate";
			this.btnUpdate.Size = new System.Drawing.Size(215, 25);
			this.btnUpdate.TabIndex = 42;
			this.btnUpdate.Text = "Update";
			this.btnUpdate.UseVisualStyleBackColor = false;
			this.btnUpdate.Visible = false;
			this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
			// 
			// panel6
			// 
			this.panel6.Controls.Add(this.pnlInstalledModules);
			this.panel6.Controls.Add(this.pnlDescription);
			this.panel6.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel6.Location = new System.Drawing.Point(0, 209);
			this.panel6.Name = "panel6";
			this.panel6.Size = new System.Drawing.Size(532, 133);
			this.panel6.TabIndex = 37;
			// 
			// FrmEvaluation
			// 
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(532, 475);
			this.ControlBox = false;
			this.Controls.Add(this.panel5);
			this.Controls.Add(this.panel6);
			this.Controls.Add(this.lblProductVersion);
			this.Controls.Add(this.panel4);
			this.Controls.Add(this.pbProductImage);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "FrmEvaluation";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Welcome to the ZenmeRix";
			((System.ComponentModel.ISupportInitialize)(this.pbProductImage)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.lstInstalledModules)).EndInit();
			this.pnlInstalledModules.ResumeLayout(false);
			this.pnlDescription.ResumeLayout(false);
			this.pnlDescription.PerformLayout();
			this.panel4.ResumeLayout(false);
			this.panel4.PerformLayout();
			this.panel5.ResumeLayout(false);
			this.panel5.PerformLayout();
			this.panel6.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Fills the list from the sorted product array. In Update mode every product is added;
		/// otherwise only products whose Expires is true are added.
		/// </summary>
		void EnumerateProducts()
		{
			ZenmeRixProduct[] sl = ProductManager.Products;
			Array.Sort(sl, new ZenmeRixProductComparer());
			lstInstalledModules.Items.Clear();
			for (int i = 0; i < sl.Length; i++)
			{
				ZenmeRixProduct prod = sl[i];
				if (_EvaluationWindow == EvaluationWindow.Update)
					lstInstalledModules.Items.Add(prod);
				else if (prod.Expires)
					lstInstalledModules.Items.Add(prod);
			}
		}

		/// <summary>
		/// When the name is not in the list but the list has entries, the first entry is selected
		/// and the name and screen kind are taken from it. ShowMainWindow then lays out that
		/// product and not an empty name.
		/// </summary>
		void SelectProduct(string product, EvaluationWindow window)
		{
			int index = GetProductIndex(product);
			if (index != -1)
				lstInstalledModules.SelectedIndex = index;
			else if (lstInstalledModules.ItemCount > 0)
			{
				lstInstalledModules.SelectedIndex = 0;
				if (lstInstalledModules.ItemCount > 0)
				{
					ZenmeRixProduct prod = lstInstalledModules.Items[0] as ZenmeRixProduct;
					_ProductName = prod.Name;
					_EvaluationWindow = GetWindowByProduct(_ProductName);
				}
			}
			lstInstalledModules.Select();
		}

		/// <summary>
		/// Returns the position of the first entry whose name matches ignoring case, skipping
		/// entries that are not ZenmeRixProduct, or -1 when none matches.
		/// </summary>
		int GetProductIndex(string product)
		{
			int iProducts = lstInstalledModules.ItemCount;
			for (int i = 0; i < iProducts; i++)
			{
				ZenmeRixProduct oProduct = lstInstalledModules.Items[i] as ZenmeRixProduct;
				if (oProduct == null)
					continue;
				if (oProduct.Name.ToLower() == product.ToLower())
					return i;
			}
			return -1;
		}

		/// <summary>
		/// Same case-insensitive search as GetProductIndex, but returns the entry itself or null.
		/// </summary>
		ZenmeRixProduct GetProductFromList( string product )
		{
			int iProducts = lstInstalledModules.ItemCount;
			for (int i = 0; i < iProducts; i++)
			{
				ZenmeRixProduct oProduct = lstInstalledModules.Items[i] as ZenmeRixProduct;
				if (oProduct == null)
					continue;
				if (oProduct.Name.ToLower() == product.ToLower())
					return oProduct;
			}
			return null;
		}

		/// <summary>
		/// Looks the name up in the sorted product array and maps its status: NotStarted to
		/// Welcome, Expired to ThankYou, WrongPersonality to Oops. Any other status, or a name not
		/// found, gives Welcome, so a never-expiring product also yields Welcome here.
		/// </summary>
		private EvaluationWindow GetWindowByProduct(string product)
		{
			if (_EvaluationWindow == EvaluationWindow.Update)
				return EvaluationWindow.Update;

			ZenmeRixProduct[] sl = ProductManager.Products;
			Array.Sort(sl, new ZenmeRixProductComparer());
			for (int i = 0; i < sl.Length; i++)
			{
				ZenmeRixProduct prod = sl[i];
				if (prod.Name.ToLower() == product.ToLower())
				{
					EvaluationStatus status = GetEvaluationStatus(prod);
					if (status == EvaluationStatus.NotStarted)
						return EvaluationWindow.Welcome;
					else if (status == EvaluationStatus.Expired)
						return EvaluationWindow.ThankYou;
					else if (status == EvaluationStatus.WrongPersonality)
						return EvaluationWindow.Oops;
				}
			}
			return EvaluationWindow.Welcome;
		}

		/// <summary>
		/// Picks the screen from the first product in the sorted order only. An empty array or a
		/// null first entry gives Welcome.
		/// </summary>
		private EvaluationWindow GetProductWindow()
		{
			ZenmeRixProduct[] sl = ProductManager.Products;
			Array.Sort(sl, new ZenmeRixProductComparer());
			if (sl.Length > 0)
			{
				ZenmeRixProduct prod = sl[0];
				if (prod == null)
					return EvaluationWindow.Welcome;
				EvaluationStatus status = GetEvaluationStatus(prod);
				if (status == EvaluationStatus.NotStarted)
					return EvaluationWindow.Welcome;
				else if (status == EvaluationStatus.Expired)
					return EvaluationWindow.ThankYou;
				else if (status == EvaluationStatus.WrongPersonality)
					return EvaluationWindow.Oops;
			}
			return EvaluationWindow.Welcome;
		}

		/// <summary>
		/// Tests against DateTime.Now in this order. A product with Expires false is NeverExpires.
		/// Inside StartDate..ExpirationDate (both ends included) the result is NotStarted, after
		/// ExpirationDate it is Expired, and before StartDate it is WrongPersonality.
		/// </summary>
		EvaluationStatus GetEvaluationStatus( ZenmeRixProduct product )
		{
			if (! product.Expires)
				return EvaluationStatus.NeverExpires;
			DateTime current = DateTime.Now;
			if (current >= product.StartDate && current <= product.ExpirationDate)
				return EvaluationStatus.NotStarted;
			if( current > product.ExpirationDate)
				return EvaluationStatus.Expired;
			if (current < product.StartDate)
				return EvaluationStatus.WrongPersonality;
			return EvaluationStatus.Unknown;
		}

		/// <summary>
		/// Sets the form caption and the dates label. It changes the screen kind only while it is
		/// not already Update, so Update sticks once reached.
		/// </summary>
		public void SetMainWindowCaptions(string caption, string dates, EvaluationWindow window)
		{
			this.Text = caption;
			lblValidDates.Text = dates;
			if (_EvaluationWindow != EvaluationWindow.Update)
			_EvaluationWindow = window;
		}

		/// <summary>
		/// Strips one trailing "!" because callers add their own; "SolriNex!" becomes "SolriNex",
		/// then "Get SolriNex!".
		/// </summary>
		string ProcessProductName()
		{
			if (_ProductName == string.Empty)
				return string.Empty;
			if (_ProductName.EndsWith("!"))
				return _ProductName.Substring(0, _ProductName.Length - 1);
			else
				return _ProductName;
		}

		/// <summary>
		/// Fills the image, version and description, then sets the caption and dates from the
		/// status. Example: a never-expiring product shown under Welcome passes Update to
		/// SetMainWindowCaptions, so _EvaluationWindow becomes Update from here on.
		/// </summary>
		private void LoadProductInfo(ZenmeRixProduct product)
		{
			if (product == null)
				return;
			pbProductImage.Image = product.GetImage();
			lblProductVersion.Text = "Version " + product.Version.ToString();
			tbDesciprion.Text = product.Description;
			EvaluationStatus status = GetEvaluationStatus(product);
			if (status == EvaluationStatus.NeverExpires)
			{
				string id = "Welcome to the ZenmeRix";
				string dates = "Never expires.";
				SetMainWindowCaptions(id, dates, EvaluationWindow.Update);
			}
			else if ( status == EvaluationStatus.NotStarted)
			{
				string id = "Welcome to the ZenmeRix";
				string dates = string.Format("Valid from {0} to {1}", product.StartDate.ToShortDateString(), product.ExpirationDate.ToShortDateString());
				SetMainWindowCaptions(id, dates, EvaluationWindow.Welcome);
			}
			else if( status == EvaluationStatus.Expired)
			{
				string sProductName = ProcessProductName();
				string id = string.Format("Thank You for Trying {0}!", sProductName);
				string dates = "Expired.";
				SetMainWindowCaptions(id, dates, EvaluationWindow.ThankYou);
			}
			else if (status == EvaluationStatus.WrongPersonality )
			{
				string id = "Evaluation Plug-ins Will Not Load";
				string dates = string.Format("Valid from {0} to {1}", product.StartDate.ToShortDateString(), product.ExpirationDate.ToShortDateString());
				SetMainWindowCaptions(id, dates, EvaluationWindow.Oops);
			}
			// Forces the welcome caption whenever the form is in Update mode, even when an earlier
			// branch set a different caption.
			if (_EvaluationWindow == EvaluationWindow.Update )
				Text = "Welcome to the ZenmeRix";
		}

		private void LoadProductWelcomeScreen(ZenmeRixProduct product)
		{
			this.Height = 540;
			btnOK.Visible = true;
			btnCancel.Visible = false;
			btnOrderSolriNex.Visible = false;
			lblCopyrightText.Visible = true;			
			chkShowNextTime.Top = btnUpdate.Top;
			chkShowNextTime.Text = "Show this message in future sessions.";
		}

		private void LoadProductThankYouScreen(ZenmeRixProduct product)
		{
			this.Height = 480;
			string sProductName = ProcessProductName();
			btnOrderSolriNex.Text = string.Format("Get {0}!", sProductName);
			lblCompany.Top = lblCopyrightText.Top;
			lblRights.Top = lblCompany.Bottom;
			chkShowNextTime.Top = lblRights.Bottom + 5;
			chkShowNextTime.Text = "Show this message in future sessions.";
			btnOK.Visible = false;			
			lblCopyrightText.Visible = false;
			btnCancel.Visible = true;
			btnOrderSolriNex.Visible = true;
			btnCancel.Top = chkShowNextTime.Top;
			btnOrderSolriNex.Top = chkShowNextTime.Top;
		}

		/// <summary>
		/// The Oops screen uses exactly the ThankYou layout; only the caption set later in
		/// LoadProductInfo differs.
		/// </summary>
		private void LoadProductOopsScreen(ZenmeRixProduct product)
		{
			LoadProductThankYouScreen(product);
		}

		/// <summary>
		/// Shows Cancel on the Update button's row and hides the check box. The button reads
		/// "Purchase X!" for expiring products and "Update X!" otherwise, with X from
		/// ProcessProductName.
		/// </summary>
		public void LoadProductUpdateScreen(ZenmeRixProduct product)
		{
			Height = 540;
			btnOK.Visible = false;
			btnCancel.Top = btnUpdate.Top;
			btnCancel.Visible = true;
			btnOrderSolriNex.Visible = false;
			lblCopyrightText.Visible = true;
			chkShowNextTime.Visible = false;
			string sProductName = ProcessProductName();
			if (product.Expires)
				btnUpdate.Text = string.Format("Purchase {0}!", sProductName);
			else
				btnUpdate.Text = string.Format("Update {0}!", sProductName);
			btnUpdate.Visible = true;
			btnUpdate.Refresh();
		}

		/// <summary>
		/// Does nothing if the name is not in the list. The layout is chosen from the given window
		/// before LoadProductInfo runs, and LoadProductInfo can then change _EvaluationWindow.
		/// </summary>
		private void LoadProductScreen(string product, EvaluationWindow window)
		{
			ZenmeRixProduct prod = GetProductFromList(product);
			if (prod == null)
				return;
			switch (window)
			{
				case EvaluationWindow.Welcome:
					LoadProductWelcomeScreen(prod);
					break;
				case EvaluationWindow.ThankYou:
					LoadProductThankYouScreen(prod);
					break;
				case EvaluationWindow.Oops:
					LoadProductOopsScreen(prod);
					break;
				case EvaluationWindow.Update:
					LoadProductUpdateScreen(prod);
					break;
			}
			LoadProductInfo(prod);
		}

		private void ShowProductURL()
		{
			ZenmeRixProduct prod = GetProductFromList(_ProductName);
			ShowProductURL(prod);
		}
		/// <summary>
		/// Opens the purchase address for expiring products and the update address for the rest; a
		/// null product opens nothing.
		/// </summary>
		private void ShowProductURL(ZenmeRixProduct product)
		{
			if (product == null)
				return;
			if( product.Expires )
				DevExpress.SolriNex.Core.SolriNex.ShowURL(STR_PurchaseURL);
			else
				DevExpress.SolriNex.Core.SolriNex.ShowURL(STR_UpdateURL);
		}
		#endregion

		/// <summary>
		/// Writes only when the box is unchecked and the form is not in Update mode. For the
		/// current screen kind it stores false under the startup key and true under the shown-once
		/// key.
		/// </summary>
		private void PersistShowNextOption()
		{
			if (_EvaluationWindow == EvaluationWindow.Update)
				return;
			if (!chkShowNextTime.Checked)
			{
				using (DevExpress.SolriNex.Core.DecoupledStorage storage = OptEval.Storage)
				{
					switch (_EvaluationWindow)
					{
						case EvaluationWindow.Welcome:
							storage.WriteBoolean(OptEval.STR_Startup, OptEval.STR_ShowWelcome, false);
							storage.WriteBoolean(OptEval.STR_ShownOnce, OptEval.STR_ShowWelcome, true);
							break;
						case EvaluationWindow.ThankYou:
							storage.WriteBoolean(OptEval.STR_Startup, OptEval.STR_ShowThankYou, false);
							storage.WriteBoolean(OptEval.STR_ShownOnce, OptEval.STR_ShowThankYou, true);
							break;
						case EvaluationWindow.Oops:
							storage.WriteBoolean(OptEval.STR_Startup, OptEval.STR_ShowOopsScreen, false);
							storage.WriteBoolean(OptEval.STR_ShownOnce, OptEval.STR_ShowOopsScreen, true);
							break;
					}
				}
			}
		}

		public void SetupFields(string product, EvaluationWindow window)
		{
			_ProductName = product;
			_EvaluationWindow = window;
		}

		/// <summary>
		/// Order matters: the list must be filled before selection, and selection can change the
		/// name and screen kind that LoadProductScreen uses. With an empty list the form is never
		/// shown.
		/// </summary>
		public void ShowMainWindow()
		{
			EnumerateProducts();
			SelectProduct(_ProductName, _EvaluationWindow);
			LoadProductScreen(_ProductName, _EvaluationWindow);
			if (lstInstalledModules.ItemCount == 0)
				return;
			Show();
		}

		public void Show(string product, EvaluationWindow window)
		{
			SetupFields(product, window);
			ShowMainWindow();
		}

		/// <summary>
		/// Works out the screen kind from the product's dates before showing.
		/// </summary>
		public void Show(string product)
		{
			EvaluationWindow window = GetWindowByProduct(product);
			SetupFields(product, window);
			ShowMainWindow();
		}

		/// <summary>
		/// An empty name makes SelectProduct fall back to the first listed product.
		/// </summary>
		public void Show(EvaluationWindow window)
		{
			string product = string.Empty;
			SetupFields(product, window);
			ShowMainWindow();
		}

		/// <summary>
		/// Shows the evaluation dialog properly, based on the prevailing conditions.
		/// </summary>
		public void ShowEvaluationDialog()
		{
			string product = string.Empty;
			// The screen kind comes from the first product in the sorted order, and the name is
			// left empty so the first list entry is selected.
			EvaluationWindow window = GetProductWindow();
			SetupFields(product, window);
			ShowMainWindow();
		}

		private void lstInstalledModules_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (lstInstalledModules.SelectedIndex < 0)
				return;
			ZenmeRixProduct oProduct = lstInstalledModules.Items[lstInstalledModules.SelectedIndex] as ZenmeRixProduct;
			if (oProduct == null)
				return;
			_ProductName = oProduct.Name;
			lblCompany.Text = oProduct.Copyright1;
			lblRights.Text = oProduct.Copyright2;
			_EvaluationWindow = GetWindowByProduct(oProduct.Name);
			LoadProductScreen(oProduct.Name, _EvaluationWindow );
		}

		private void pbProductImage_Click(object sender, System.EventArgs e)
		{
			ShowProductURL();
		}

		/// <summary>
		/// Saves the start-up option before closing, because closing ends the dialog.
		/// </summary>
		private void btnOrderSolriNex_Click(object sender, System.EventArgs e)
		{
			PersistShowNextOption();
			ShowProductURL();
			Close();
		}

		private void pnlInstalledModules_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{

		}

		private void pnlDescription_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
		
		}

		const string STR_PurchaseURL = "https://purchase.example/order?tid=2";
		const string STR_UpdateURL = "http://updates.example/support/Versions.xml";	

		/// <summary>
		/// Handles both OK and Cancel.
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			PersistShowNextOption();
			Close();
		}

		/// <summary>
		/// Opens the address for the current product but leaves the form open.
		/// </summary>
		private void btnUpdate_Click(object sender, System.EventArgs e)
		{
			ZenmeRixProduct oProduct = GetProductFromList(_ProductName);
			if (oProduct != null)
				ShowProductURL(oProduct);
		}
	}
}
