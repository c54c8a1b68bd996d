using System;
using System.ComponentModel;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;

namespace JalmeVo
{
    partial class CodeProvidersEngine 
    {
        private IContainer components = null;
        
        public CodeProvidersEngine()
        {
            InitializeComponent();
        }
        
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for DeveloperExpress.SolriNex.PlugInCore support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private SmartTagProvider stpCodeProviders;
        private void InitializeComponent()
        {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CodeProvidersEngine));
			this.stpCodeProviders = new DevExpress.SolriNex.Core.SmartTagProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.stpCodeProviders)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.stpCodeProviders.Description = "";
			this.stpCodeProviders.Image = ((System.Drawing.Bitmap)(resources.GetObject("stpCodeProviders.Image")));
			this.stpCodeProviders.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
			this.stpCodeProviders.MenuOrder = 1;
			this.stpCodeProviders.ProviderName = "Code!";
			this.stpCodeProviders.Register = true;
			this.stpCodeProviders.ShowInContextMenu = true;
			this.stpCodeProviders.ShowInPopupMenu = true;
			this.stpCodeProviders.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.stpCodeProviders_LanguageSupported);
			this.stpCodeProviders.GetSmartTagItemColors += new DevExpress.SolriNex.Core.GetSmartTagItemColorsEventHandler(this.stpCodeProviders_GetSmartTagItemColors);
			this.stpCodeProviders.CheckSmartTagAvailability += new DevExpress.SolriNex.Core.CheckSmartTagAvailabilityEventHandler(this.stpCodeProviders_CheckSmartTagAvailability);
			this.stpCodeProviders.GetSmartTagItems += new DevExpress.SolriNex.Core.GetSmartTagItemsEventHandler(this.stpCodeProviders_GetSmartTagItems);
			this.stpCodeProviders.ItemExecute += new System.EventHandler(this.stpCodeProviders_ItemExecute);
			this.stpCodeProviders.CheckSmartTagAvailabilityAsync += new DevExpress.SolriNex.Core.CheckSmartTagAvailabilityAsyncEventHandler(this.stpCodeProviders_CheckSmartTagAvailabilityAsync);
			((System.ComponentModel.ISupportInitialize)(this.stpCodeProviders)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
        #endregion
    }
}
