/*
 * Provides the options page for the Extract Style refactorings, where two radio buttons choose
 * qualified or universal style scopes. The page's storage is found by its category and page name.
 * The static LoadOptions reads the saved StyleScopesOptions from that storage for callers outside
 * the page. The page's events move the data: PreparePage copies stored options into the buttons,
 * RestoreDefaults shows StyleScopesOptions.Default, and CommitChanges builds options from the
 * buttons and saves them.
 */
using System;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Core.ASP;
using DevExpress.SolriNex.Core;
using System.Windows.Forms;

using System.Drawing;

using System.ComponentModel;

namespace Refactor_ExtractStyle
{
	public class OptExtractStyle : OptionsPage
	{
		public OptExtractStyle()
		{
			InitializeComponent();
		}

		protected override void Initialize()
		{
			base.Initialize();
		}

		public static string GetCategory()
		{
			return "Editor\\Refactoring";
		}

		public static string GetPageName()
		{
			return "Extract Style";
		}

		/// <summary>
		/// Each get fetches storage by category and page name, and the caller owns the result,
		/// which is why LoadOptions disposes it.
		/// </summary>
		public static DecoupledStorage Storage
		{
			get
			{
				return SolriNex.Options.GetStorage(OptExtractStyle.GetCategory(), OptExtractStyle.GetPageName());
			}
		}

		public override string Category
		{
			get
			{
				return GetCategory();
			}
		}

		public override string PageName
		{
			get
			{
				return GetPageName();
			}
		}

		/// <summary>
		/// Opens this page by running the Options command with the full path, here
		/// "Editor\Refactoring\Extract Style".
		/// </summary>
		public static void Show()
		{
			SolriNex.Command.Execute("Options", FullPath);
		}

		public static string FullPath
		{
			get
			{
				return GetCategory() + @"\" + GetPageName();
			}
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label2 = new System.Windows.Forms.Label();
			this.rbQualified = new System.Windows.Forms.RadioButton();
			this.rbUniversal = new System.Windows.Forms.RadioButton();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label2.Location = new System.Drawing.Point(16, 16);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(416, 23);
			this.label2.TabIndex = 0;
			this.label2.Text = "Extracted styles should be:";
			// 
			// rbQualified
			// 
			this.rbQualified.Checked = true;
			this.rbQualified.Location = new System.Drawing.Point(16, 48);
			this.rbQualified.Name = "rbQualified";
			this.rbQualified.Size = new System.Drawing.Size(408, 24);
			this.rbQualified.TabIndex = 2;
			this.rbQualified.TabStop = true;
			this.rbQualified.Text = "Qualified (e.g. div.divStyle1 and div#divStyle1)";
			// 
			// rbUniversal
			// 
			this.rbUniversal.Location = new System.Drawing.Point(16, 72);
			this.rbUniversal.Name = "rbUniversal";
			this.rbUniversal.Size = new System.Drawing.Size(408, 24);
			this.rbUniversal.TabIndex = 3;
			this.rbUniversal.Text = "Universal (e.g. .divStyle1 and #divStyle1)";
			// 
			// OptExtractStyle
			// 
			this.Controls.Add(this.rbUniversal);
			this.Controls.Add(this.rbQualified);
			this.Controls.Add(this.label2);
			this.Name = "OptExtractStyle";
			this.RestoreDefaults += new DevExpress.SolriNex.Core.OptionsPage.RestoreDefaultsEventHandler(OptExtractStyleBehind_RestoreDefaults);
			this.PreparePage += new DevExpress.SolriNex.Core.OptionsPage.PreparePageEventHandler(OptExtractStyleBehind_PreparePage);
			this.CommitChanges += new DevExpress.SolriNex.Core.OptionsPage.CommitChangesEventHandler(OptExtractStyle_CommitChanges);
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The designer container is disposed only on an explicit dispose; the base page then
		/// releases its own resources.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private System.ComponentModel.Container components = null;
        private RadioButton rbQualified;
        private RadioButton rbUniversal;
        private Label label2;

		#region private void TransferOptionsToUI(StyleScopesOptions options)
		/// <summary>
		/// Any scope other than Qualified selects the Universal button. The two radio buttons share
		/// one container, so checking one clears the other and only one needs setting.
		/// </summary>
		private void TransferOptionsToUI(StyleScopesOptions options)
		{
			if (options == null)
				throw new ArgumentNullException("options");

			if (options.StyleScope == StyleScopes.Qualified)
				rbQualified.Checked = true;
			else
				rbUniversal.Checked = true;

		}
		#endregion

		#region private StyleScopesOptions GetOptionsFromUI()
		/// <summary>
		/// A fresh options object is built on each call, and only its scope is set here before
		/// CommitChanges saves it.
		/// </summary>
		private StyleScopesOptions GetOptionsFromUI()
		{
			StyleScopesOptions options = new StyleScopesOptions();

			if (rbQualified.Checked)
				options.StyleScope = StyleScopes.Qualified;
			else
				options.StyleScope = StyleScopes.Universal;

			return options;
		}
		#endregion

		#region public static StyleScopesOptions LoadOptions()
		private static StyleScopesOptions LoadOptions(DecoupledStorage storage)
		{
			if (storage == null)
				throw new ArgumentNullException("storage");

			return StyleScopesOptions.LoadFrom(storage);
		}

		/// <summary>
		/// The storage is disposed as soon as the options have been read from it.
		/// </summary>
		public static StyleScopesOptions LoadOptions()
		{
			using (DecoupledStorage storage = OptExtractStyle.Storage)
				return LoadOptions(storage);
		}
		#endregion

		#region private void OptExtractStyleBehind_PreparePage(object sender, OptionsPageStorageEventArgs ea)
		private void OptExtractStyleBehind_PreparePage(object sender, OptionsPageStorageEventArgs ea)
		{
			TransferOptionsToUI(LoadOptions(ea.Storage));
		}
		#endregion

		#region private void OptExtractStyleBehind_RestoreDefaults(object sender, OptionsPageEventArgs ea)
		private void OptExtractStyleBehind_RestoreDefaults(object sender, OptionsPageEventArgs ea)
		{
			TransferOptionsToUI(StyleScopesOptions.Default);
		}
		#endregion

		#region private void OptExtractStyle_CommitChanges(object sender, OptionsPageStorageEventArgs ea)
		private void OptExtractStyle_CommitChanges(object sender, OptionsPageStorageEventArgs ea)
		{
			StyleScopesOptions options = GetOptionsFromUI();
			options.Save(ea.Storage);
		}
		#endregion

    }
}
