namespace Code_Declare
{
	partial class DeclareFieldWithInitializerPlugIn
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeclareFieldWithInitializerPlugIn));
			this.cpDeclareFieldInitializer = new DevExpress.SolriNex.Core.CodeProvider(this.components);
			this.cpDeclareFieldsInitializers = new DevExpress.SolriNex.Core.CodeProvider(this.components);
			this.cpDeclarePropertyInitializer = new DevExpress.SolriNex.Core.CodeProvider(this.components);
			this.cpDeclarePropertiesInitializers = new DevExpress.SolriNex.Core.CodeProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.cpDeclareFieldInitializer)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cpDeclareFieldsInitializers)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cpDeclarePropertyInitializer)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cpDeclarePropertiesInitializers)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// cpDeclareFieldInitializer
			// 
			this.cpDeclareFieldInitializer.ActionHintText = "Declare Field";
			this.cpDeclareFieldInitializer.AutoActivate = true;
			this.cpDeclareFieldInitializer.AutoUndo = true;
			this.cpDeclareFieldInitializer.Description = "Adds a field and initializes it to the parameter under the caret.";
			this.cpDeclareFieldInitializer.Image = ((System.Drawing.Bitmap)(resources.GetObject("cpDeclareFieldInitializer.Image")));
			this.cpDeclareFieldInitializer.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
			this.cpDeclareFieldInitializer.NeedsSelection = false;
			this.cpDeclareFieldInitializer.ProviderName = "Declare Field with Initializer";
			this.cpDeclareFieldInitializer.Register = true;
			this.cpDeclareFieldInitializer.SupportsAsyncMode = false;
			this.cpDeclareFieldInitializer.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpDeclareFieldInitializer_Apply);
			this.cpDeclareFieldInitializer.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpDeclareFieldInitializer_CheckAvailability);
			this.cpDeclareFieldInitializer.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.cpDeclareFieldInitializer_PreparePreview);
			// 
			// cpDeclareFieldsInitializers
			// 
			this.cpDeclareFieldsInitializers.ActionHintText = "Declare Field";
			this.cpDeclareFieldsInitializers.AutoActivate = true;
			this.cpDeclareFieldsInitializers.AutoUndo = true;
			this.cpDeclareFieldsInitializers.Description = "Adds fields and initializes it to each parameter of this constructor.";
			this.cpDeclareFieldsInitializers.Image = ((System.Drawing.Bitmap)(resources.GetObject("cpDeclareFieldsInitializers.Image")));
			this.cpDeclareFieldsInitializers.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
			this.cpDeclareFieldsInitializers.NeedsSelection = false;
			this.cpDeclareFieldsInitializers.ProviderName = "Declare Fields with Initializers";
			this.cpDeclareFieldsInitializers.Register = true;
			this.cpDeclareFieldsInitializers.SupportsAsyncMode = false;
			this.cpDeclareFieldsInitializers.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpDeclareFieldsInitializers_Apply);
			this.cpDeclareFieldsInitializers.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpDeclareFieldsInitializers_CheckAvailability);
			this.cpDeclareFieldsInitializers.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.cpDeclareFieldsInitializers_PreparePreview);
			// 
			// cpDeclarePropertyInitializer
			// 
			this.cpDeclarePropertyInitializer.ActionHintText = "Declare Property";
			this.cpDeclarePropertyInitializer.AutoActivate = true;
			this.cpDeclarePropertyInitializer.AutoUndo = true;
			this.cpDeclarePropertyInitializer.Description = "Adds an auto-implemented property and initializes it to the parameter under the c" +
				"aret.";
			this.cpDeclarePropertyInitializer.Image = ((System.Drawing.Bitmap)(resources.GetObject("cpDeclarePropertyInitializer.Image")));
			this.cpDeclarePropertyInitializer.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
			this.cpDeclarePropertyInitializer.NeedsSelection = false;
			this.cpDeclarePropertyInitializer.ProviderName = "Declare Property with Initializer";
			this.cpDeclarePropertyInitializer.Register = true;
			this.cpDeclarePropertyInitializer.SupportsAsyncMode = false;
			this.cpDeclarePropertyInitializer.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.cpDeclarePropertyInitializer_LanguageSupported);
			this.cpDeclarePropertyInitializer.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpDeclarePropertyInitializer_Apply);
			this.cpDeclarePropertyInitializer.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpDeclarePropertyInitializer_CheckAvailability);
			this.cpDeclarePropertyInitializer.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.cpDeclarePropertyInitializer_PreparePreview);
			// 
			// cpDeclarePropertiesInitializers
			// 
			this.cpDeclarePropertiesInitializers.ActionHintText = "Declare Properties";
			this.cpDeclarePropertiesInitializers.AutoActivate = true;
			this.cpDeclarePropertiesInitializers.AutoUndo = true;
			this.cpDeclarePropertiesInitializers.Description = "Adds auto-implemented properties and initializes them to each parameter of this c" +
				"onstructor.";
			this.cpDeclarePropertiesInitializers.Image = ((System.Drawing.Bitmap)(resources.GetObject("cpDeclarePropertiesInitializers.Image")));
			this.cpDeclarePropertiesInitializers.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
			this.cpDeclarePropertiesInitializers.NeedsSelection = false;
			this.cpDeclarePropertiesInitializers.ProviderName = "Declare Properties with Initializers";
			this.cpDeclarePropertiesInitializers.Register = true;
			this.cpDeclarePropertiesInitializers.SupportsAsyncMode = false;
			this.cpDeclarePropertiesInitializers.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.cpDeclarePropertiesInitializers_LanguageSupported);
			this.cpDeclarePropertiesInitializers.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpDeclarePropertiesInitializers_Apply);
			this.cpDeclarePropertiesInitializers.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpDeclarePropertiesInitializers_CheckAvailability);
			this.cpDeclarePropertiesInitializers.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.cpDeclarePropertiesInitializers_PreparePreview);
			((System.ComponentModel.ISupportInitialize)(this.cpDeclareFieldInitializer)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cpDeclareFieldsInitializers)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cpDeclarePropertyInitializer)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cpDeclarePropertiesInitializers)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}

		#endregion
	}
}
