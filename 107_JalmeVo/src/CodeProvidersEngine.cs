/*
 * Backs the code-provider smart tag set up in the designer part of this plug-in. It claims every
 * language, lists each available code provider as a menu item and supplies the menu colors.
 * Availability checks, synchronous and asynchronous, are passed to CodeMod.
 */
using System;
using System.Collections.Generic;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.VSCore;
using DevExpress.SolriNex.Core;
using System.Collections;
using System.ComponentModel.Design;
using System.Windows.Forms;

namespace JalmeVo
{
	public partial class CodeProvidersEngine : StandardPlugIn
	{
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }

        /// <summary>
        /// Handled is set on every call, so the smart tag is offered for any language.
        /// </summary>
        private void stpCodeProviders_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            ea.Handled = true;
        }

        private void stpCodeProviders_GetSmartTagItems(object sender, GetSmartTagItemsEventArgs ea)
        {
            IEnumerable<CodeProvider> codeProviders = SolriNex.CodeMod.AvailableCodeProviders;
            if (codeProviders == null)
                return;

            // Each provider gets this smart tag provider as its owner before it is added to the
            // menu.
            foreach (CodeProvider item in codeProviders)
            {
                ISmartTagItem smartTagItem = item;
                smartTagItem.Provider = stpCodeProviders;
                ea.Add(smartTagItem);
            }
        }
 
        private void stpCodeProviders_GetSmartTagItemColors(object sender, GetSmartTagItemColorsEventArgs ea)
        {
            ea.PopupMenuColors = new CodePopupMenuColors();
        }

        private bool stpCodeProviders_CheckSmartTagAvailability(object sender, EventArgs ea)
        {
            return SolriNex.CodeMod.CanShowSmartTag;
        }

		private bool stpCodeProviders_CheckSmartTagAvailabilityAsync(object sender, AsyncAvailabilityEventArgs ea)
		{
			return SolriNex.CodeMod.CanShowSmartTagAsync(ea);
		}

		private void stpCodeProviders_ItemExecute(object sender, EventArgs e)
		{
		}
 	}
}
