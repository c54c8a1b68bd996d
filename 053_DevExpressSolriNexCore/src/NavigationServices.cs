/*
 * Service named Navigation that finds navigation providers among the plug-in extensions, runs them
 * by name, and moves the editor to a code element. Providers is rebuilt from the extension list on
 * every read, and name lookup, availability filtering and the smart-tag check all go through it.
 * Navigate opens the element's first source file before placing the caret or selection.
 */
using System;
using System.ComponentModel;
using System.Collections;
using DevExpress.SolriNex.StructuralParser;
using System.Windows.Forms;

namespace DevExpress.SolriNex.Core
{
	public class NavigationServices : Service
	{
		public const string ExtensionName = "Navigation";
		internal NavigationServices()
		{
		}
		protected internal override void InitializeService(InitializeCause cause)
		{
		}
		protected internal override void FinalizeService(FinalizeCause cause)
		{
		}
		protected internal override string Name
		{
			get { return ExtensionName; }
		}

		/// <summary>
		/// Keeps only providers whose IsAvailable is true, in their Providers order, and returns
		/// them as a typed array.
		/// </summary>
		NavigationProviderBase[] GetAvailableNavigations()
		{
			ArrayList availableList = new ArrayList();
			NavigationProviderBase[] providers = Providers;
			foreach(NavigationProviderBase navigation in providers)
				if(navigation.IsAvailable)
					availableList.Add(navigation);
			return (NavigationProviderBase[])availableList.ToArray(typeof(NavigationProviderBase));
		}

		/// <summary>
		/// Case-sensitive match on ProviderName; the first match wins for duplicates, and a null
		/// array or no match gives null.
		/// </summary>
		NavigationProviderBase FindNavigation(NavigationProviderBase[] providers, string name)
		{
			if (providers == null)
				return null;
			foreach (NavigationProviderBase provider in providers)
				if (String.Compare(provider.ProviderName, name, false) == 0)
					return provider;
			return null;
		}
	
		/// <summary>
		/// Yields null unless the element's first file is a SourceFile with a non-empty path;
		/// otherwise it activates that file and returns the active document cast to TextDocument.
		/// </summary>
		private static TextDocument GetTextDocument(IElement element)
		{
			if(element == null)
				return null;
			if(element.Files == null || element.Files.Count == 0)
				return null;
			SourceFile file = element.Files[0] as SourceFile;
			if(file == null)
				return null;
			if(file.FilePath == null || file.FilePath.Length == 0)
				return null;
			SolriNex.File.Activate(file.FilePath);
			return SolriNex.Documents.Active as TextDocument;
		}

		#region Public API
		public NavigationProviderBase Get(string name)
		{
			return FindNavigation(Providers, name);
		}
		/// <summary>
		/// Executes a specific NavigationProvider
		/// </summary>
		public void Execute(string name)
		{
			// Runs the provider without checking IsAvailable; unknown names are ignored.
			NavigationProviderBase provider = Get(name);
			if(provider != null)
				provider.Execute();
		}

		public void ExecuteIfAvailable(string name)
		{
			NavigationProviderBase provider = Get(name);
			if (provider != null && provider.IsAvailable)
				provider.Execute();
		}
		/// <summary>
		/// Navigate to the specified element
		/// </summary>
		public void Navigate(IElement element)
		{
			Navigate(element, false);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Navigate(IElement element, bool selectName)
		{
			TextDocument document = GetTextDocument(element);
			if (document == null)			
				return;
			TextView textView = document.ActiveView;
			if(textView == null)
				textView = SolriNex.Documents.ActiveTextView;
			// An empty name range sends the caret to the start of the element's first range and
			// leaves elementStart Empty.
			SourceRange nameRange = (SourceRange)element.NameRanges[0];
			SourcePoint elementStart = SourcePoint.Empty;
			if (nameRange.IsEmpty)
				textView.Caret.MoveTo(((SourceRange)element.Ranges[0]).Start);
			else
			{
				elementStart = nameRange.Start;
				if (selectName)				
					textView.Selection.Set(nameRange.LogicalRange.End, nameRange.LogicalRange.Start);
				else
					textView.Caret.MoveTo(nameRange.Start);
			}
			if (!textView.LineOffsetIsVisible(elementStart))
				textView.MakeVisible(elementStart);
		}
		#endregion

		#region Public properties
		public NavigationProviderBase[] Providers
		{
			get
			{
				// Copying casts each extension, so everything registered under this extension name
				// must be a NavigationProviderBase.
				PlugInExtension[] plugIns = SolriNex.PlugInExtensions[ExtensionName];
				NavigationProviderBase[] providers = new NavigationProviderBase[plugIns.Length];
				plugIns.CopyTo(providers, 0);
				return providers;
			}
		}

		public bool CanShowSmartTag
		{
			get
			{
				foreach (NavigationProviderBase navigation in Providers)
					if (navigation.IsAvailable)
						return true;
				return false;
			}
		}

		public NavigationProviderBase[] AvailableProviders
		{
			get { return GetAvailableNavigations(); }
		}

		#endregion
	}
}
