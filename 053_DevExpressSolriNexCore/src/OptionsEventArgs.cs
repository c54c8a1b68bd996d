using System;
using System.Collections;
using System.Collections.Specialized;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Raised for an options page; Page is the page.
	/// </summary>
	public class OptionsPageEventArgs : EventArgs
	{
		private readonly OptionsPage _Page;

		public OptionsPageEventArgs(OptionsPage page)
		{
			_Page = page;
		}

		public OptionsPage Page
		{
			get { return _Page; }
		}
	}

	/// <summary>
	/// Raised when an options page loads or saves its settings: Storage holds them, for the
	/// language the page shows. The page writes them back with UpdateStorage after the handler.
	/// </summary>
	public class OptionsPageStorageEventArgs : OptionsPageEventArgs
	{
		private DecoupledStorage _Storage;

		public OptionsPageStorageEventArgs(OptionsPage page)
			: base(page)
		{
		}

		/// <summary>
		/// Writes what the handler changed to the page's file.
		/// </summary>
		public void UpdateStorage()
		{
			if (_Storage == null)
				return;
			_Storage.Dispose();
			_Storage = null;
		}

		/// <summary>
		/// The page's settings, read on first use.
		/// </summary>
		public DecoupledStorage Storage
		{
			get
			{
				if (_Storage == null)
				{
					_Storage = Page.GetStorage();
					_Storage.LanguageID = Page.LanguageID;
				}
				return _Storage;
			}
		}
	}

	/// <summary>
	/// Raised when the options are committed; a handler may keep the dialog open.
	/// </summary>
	public class CommitChangesEventArgs : OptionsPageStorageEventArgs
	{
		private bool _CloseAfterCommitChanges = true;

		public CommitChangesEventArgs(OptionsPage page)
			: base(page)
		{
		}

		public bool CloseAfterCommitChanges
		{
			get { return _CloseAfterCommitChanges; }
			set { _CloseAfterCommitChanges = value; }
		}
	}

	public class CustomInitializationEventArgs : EventArgs
	{
		private readonly string _InitStr;

		public CustomInitializationEventArgs(string initStr)
		{
			_InitStr = initStr;
		}

		public string InitStr
		{
			get { return _InitStr; }
		}
	}

	public class LanguageChangedEventArgs : EventArgs
	{
		private readonly string _LanguageID;
		private readonly string _OldLanguageID;

		public LanguageChangedEventArgs(string languageID, string oldLanguageID)
		{
			_LanguageID = languageID;
			_OldLanguageID = oldLanguageID;
		}

		public string LanguageID
		{
			get { return _LanguageID; }
		}
		public string OldLanguageID
		{
			get { return _OldLanguageID; }
		}
	}

	public class ShowHintsEventArgs : EventArgs
	{
		private readonly bool _HintsEnabled;

		public ShowHintsEventArgs(bool hintsEnabled)
		{
			_HintsEnabled = hintsEnabled;
		}

		public bool HintsEnabled
		{
			get { return _HintsEnabled; }
		}
	}

	/// <summary>
	/// Asks a page for the steps that reproduce its settings, for a support request.
	/// </summary>
	public class GetTechSupportTextEventArgs : EventArgs
	{
		private readonly StringCollection _Steps = new StringCollection();

		/// <summary>
		/// The steps that repeat the problem, one a line.
		/// </summary>
		public StringCollection Steps
		{
			get { return _Steps; }
		}
	}

	/// <summary>
	/// The types of the options pages whose settings were committed.
	/// </summary>
	public class OptionsPageCollection : CollectionBase
	{
		public void Add(OptionsPageType pageType)
		{
			InnerList.Add(pageType);
		}

		/// <summary>
		/// Whether a page of that class is among them.
		/// </summary>
		public bool Contains(Type pageType)
		{
			foreach (OptionsPageType page in InnerList)
				if (page.Type == pageType)
					return true;
			return false;
		}

		/// <summary>
		/// Whether a page of that full name (Category\PageName) is among them.
		/// </summary>
		public bool Contains(string fullName)
		{
			foreach (OptionsPageType page in InnerList)
				if (string.Compare(page.FullName, fullName, StringComparison.OrdinalIgnoreCase) == 0)
					return true;
			return false;
		}

		public OptionsPageType this[int index]
		{
			get { return (OptionsPageType)InnerList[index]; }
		}
	}

	/// <summary>
	/// Raised after options are committed, with the pages that were.
	/// </summary>
	public class OptionsChangedEventArgs : EventArgs
	{
		private readonly OptionsPageCollection _OptionsPages;

		public OptionsChangedEventArgs(OptionsPageCollection optionsPages)
		{
			_OptionsPages = optionsPages != null ? optionsPages : new OptionsPageCollection();
		}

		public OptionsPageCollection OptionsPages
		{
			get { return _OptionsPages; }
		}
	}
}
