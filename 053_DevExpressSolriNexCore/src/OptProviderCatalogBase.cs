/*
 * Lays out an options page with a two-column tree list of providers and a description label docked
 * below it. When the page is prepared, the list is refilled from the derived page's provider list.
 * When a row is focused, the label shows that provider's description; with no row focused, it
 * shows the page description. On commit, the rows are read back into a new list, handed to the
 * derived page, and then saved to the page's storage.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The catalog options page of one kind of provider (navigations, code modifications, code
	/// issues, refactorings): each provider a row with its name and whether it is enabled, the
	/// focused one's description and the page's below. The kind's page gives the list, the
	/// descriptions, and keeps and saves the list as edited.
	/// </summary>
	public abstract class OptProviderCatalogBase : OptionsPage
	{
		/// <summary>
		/// Each root node holds the provider name in the colName cell and the enabled flag in the
		/// colEnabled cell, and the other handlers read those cells back.
		/// </summary>
		protected TreeList tlstProvidersList;
		TreeListColumn colName;
		TreeListColumn colEnabled;
		Label lblDescription;

		protected OptProviderCatalogBase()
		{
			InitializeComponent();
		}

		void InitializeComponent()
		{
			tlstProvidersList = new TreeList();
			lblDescription = new Label();
			((System.ComponentModel.ISupportInitialize)(tlstProvidersList)).BeginInit();
			SuspendLayout();
			colName = tlstProvidersList.Columns.Add();
			colName.Caption = "Name";
			colName.VisibleIndex = 0;
			colEnabled = tlstProvidersList.Columns.Add();
			colEnabled.Caption = "Enabled";
			colEnabled.ColumnEdit = new RepositoryItemCheckEdit();
			colEnabled.VisibleIndex = 1;
			tlstProvidersList.Dock = DockStyle.Fill;
			tlstProvidersList.Name = "tlstProvidersList";
			tlstProvidersList.FocusedNodeChanged += new FocusedNodeChangedEventHandler(tlstProvidersList_FocusedNodeChanged);
			lblDescription.Dock = DockStyle.Bottom;
			lblDescription.Height = 64;
			lblDescription.Name = "lblDescription";
			Controls.Add(tlstProvidersList);
			Controls.Add(lblDescription);
			PreparePage += new PreparePageEventHandler(OptProviderCatalogBase_PreparePage);
			CommitChanges += new CommitChangesEventHandler(OptProviderCatalogBase_CommitChanges);
			((System.ComponentModel.ISupportInitialize)(tlstProvidersList)).EndInit();
			ResumeLayout(false);
		}

		/// <summary>
		/// The part of the list's width the name column takes.
		/// </summary>
		protected abstract int NameColumnWidthPercent { get; }
		protected abstract string GetPageDescription();
		protected abstract List<ProvidersListItem> GetPrividersHash(DecoupledStorage storage);
		protected abstract string GetProviderDescription(string providerName);
		protected abstract void SetProvidersList(List<ProvidersListItem> providers);
		protected abstract void SaveProvidersListOptrions(DecoupledStorage storage);

		void OptProviderCatalogBase_PreparePage(object sender, OptionsPageStorageEventArgs ea)
		{
			// Clearing first keeps repeated page preparations from duplicating rows.
			tlstProvidersList.Nodes.Clear();
			List<ProvidersListItem> providers = GetPrividersHash(ea.Storage);
			// A null list leaves the page with no rows.
			if (providers != null)
				foreach (ProvidersListItem provider in providers)
					tlstProvidersList.AppendNode(new object[] { provider.Name, provider.Enabled }, null);
			// Integer arithmetic on the list's current width: a 400-pixel list at 60 percent gives
			// 240, and fractions are truncated.
			colName.Width = tlstProvidersList.Width * NameColumnWidthPercent / 100;
			lblDescription.Text = GetPageDescription();
		}

		void OptProviderCatalogBase_CommitChanges(object sender, OptionsPageStorageEventArgs ea)
		{
			List<ProvidersListItem> providers = new List<ProvidersListItem>();
			foreach (TreeListNode node in tlstProvidersList.Nodes)
				providers.Add(new ProvidersListItem((string)node.GetValue(colName), true.Equals(node.GetValue(colEnabled))));
			// The edited list is handed over before saving, so the save sees these edits.
			SetProvidersList(providers);
			SaveProvidersListOptrions(ea.Storage);
		}

		void tlstProvidersList_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
		{
			// Losing focus, for example after the rows are cleared, falls back to the page
			// description.
			lblDescription.Text = e.Node == null ? GetPageDescription() : GetProviderDescription((string)e.Node.GetValue(colName));
		}
	}
}
