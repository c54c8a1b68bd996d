/*
 * Options page listing code modifications with a switch to enable or disable each, built by
 * overriding hooks of a base catalog page. The list is read from a storage through
 * ProvidersListOptions, handed back with SetCodeModsList and saved with SaveCodeMods, while
 * descriptions come from looking up each modification by name. The static category and page name
 * combine into the path used both to fetch this page's storage and to open the page through the
 * Options command.
 */
using System.ComponentModel;
using DevExpress.SolriNex.Core;
using System.Collections.Generic;

namespace SyleLio
{
	[ UserLevel( UserLevel.NewUser ) ]
	public class OptCodeModificationsCatalog : OptProviderCatalogBase
	{
		const string STR_Description = "This page lists all available code modifications and allows you to enable/disable availability of the specified code modification.";

		private IContainer components;

		protected override void Initialize()
		{
			base.Initialize();
		}

		protected override int NameColumnWidthPercent
		{
			get { return 30; }
		}

		/// <summary>
		/// The count is read from the tree's nodes when called, so 12 shown nodes give "Total code
		/// modifications count: 12." on the second line.
		/// </summary>
		protected override string GetPageDescription()
		{
			return STR_Description +
				"\r\n" + "Total code modifications count: " + tlstProvidersList.Nodes.Count + ".";
		}

		protected override List<ProvidersListItem> GetPrividersHash( DecoupledStorage storage )
		{
			return ProvidersListOptions.GetCodeModsList( storage );
		}

		protected override string GetProviderDescription( string providerName )
		{
			RefactoringProviderBase providerBase = SolriNex.CodeMod.Get( providerName );
			// An unknown name yields an empty description instead of null.
			if( providerBase == null )
				return string.Empty;
			return providerBase.Description;
		}

		protected override void SetProvidersList( List<ProvidersListItem> providers )
		{
			ProvidersListOptions.SetCodeModsList( providers );
		}

		protected override void SaveProvidersListOptrions( DecoupledStorage storage )
		{
			ProvidersListOptions.SaveCodeMods( storage );
		}

		public static string GetCategory()
		{
			return @"Editor\Code Modification";
		}

		public static string GetPageName()
		{
			return "Catalog";
		}

		public OptCodeModificationsCatalog()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
				components.Dispose();
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			components = new Container();
			((ISupportInitialize)this).BeginInit();
			((ISupportInitialize)this).EndInit();
		}

		public static DecoupledStorage Storage
		{
			// Looked up by the same category and page name the instance reports, so static callers
			// reach this page's settings without an instance.
			get { return SolriNex.Options.GetStorage( GetCategory(), GetPageName() ); }
		}

		public override string Category
		{
			get { return OptCodeModificationsCatalog.GetCategory(); }
		}

		public override string PageName
		{
			get { return OptCodeModificationsCatalog.GetPageName(); }
		}

		public static string FullPath
		{
			// Joins with a backslash, giving "Editor\Code Modification\Catalog".
			get { return GetCategory() + @"\" + GetPageName(); }
		}

		public static void Show()
		{
			SolriNex.Command.Execute( "Options", FullPath );
		}
	}
}
