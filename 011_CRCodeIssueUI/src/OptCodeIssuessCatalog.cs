/*
 * An options page that lists code issues for enabling or disabling, filed under "Editor\Code
 * Analysis" as "Catalog". Its overrides fill the list from ProvidersListOptions with the storage
 * passed in. They look up each entry's description in SolriNex.Issues and hand edits back to
 * ProvidersListOptions to set and save. Static members build the storage location and the command
 * path from the same two strings.
 */
using System;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using System.Collections.Generic;
using System.Linq;
namespace CR_CodeIssueUI {
    [UserLevel(UserLevel.NewUser)]
    public class OptCodeIssuessCatalog : OptProviderCatalogBase {
        const string STR_Description = "This page lists all available code issues and allows you to enable/disable availability of the specified code issue.";
        private System.ComponentModel.IContainer components;
        protected override void Initialize() {
            base.Initialize();
        }
        protected override int NameColumnWidthPercent {
            get {
                return 40;
            }
        }
        protected override string GetPageDescription() {
            // Puts the current node count on a new line after the fixed text, so twelve nodes end
            // the text with "Total code issues count: 12.".
            return string.Format("{0}{2}Total code issues count: {1}.", STR_Description, tlstProvidersList.Nodes.Count, Environment.NewLine);
        }
        protected override List<ProvidersListItem> GetPrividersHash(DecoupledStorage storage) {
            return ProvidersListOptions.GetCodeIssuesList(storage);
        }
        protected override string GetProviderDescription(string providerName) {
            PlugInExtension provider = SolriNex.Issues.Get(providerName);
            // An unknown name gives an empty description rather than null.
            if (provider == null) {
                return string.Empty;
            }
            return provider.Description;
        }
        protected override void SetProvidersList(List<ProvidersListItem> providers) {
            ProvidersListOptions.SetCodeIssuesList(providers);
        }
        protected override void SaveProvidersListOptrions(DecoupledStorage storage) {
            ProvidersListOptions.SaveCodeIssues(storage);
        }

        /// <summary>
        /// Category and page name feed Storage, FullPath and the overridden properties, so changing
        /// either moves stored options and the open path together.
        /// </summary>
        public static string GetCategory() {
            return "Editor\\Code Analysis";
        }

        public static string GetPageName() {
            return "Catalog";
        }
        public OptCodeIssuessCatalog() {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing) {
            // Components are released only on an explicit dispose and when the container exists.
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            components = new System.ComponentModel.Container();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }

        public static DecoupledStorage Storage { get { return SolriNex.Options.GetStorage(GetCategory(), GetPageName()); } }

        public override string Category {
            get { return GetCategory(); }
        }
        public override string PageName {
            get { return GetPageName(); }
        }
        public static string FullPath {
            // Joins with one backslash, giving "Editor\Code Analysis\Catalog".
            get { return GetCategory() + @"\" + GetPageName(); }
        }
        public static void Show() {
            // Runs the "Options" command with this page's full path as its argument.
            SolriNex.Command.Execute("Options", FullPath);
        }
    }
}
