/*
 * Wraps one user-guide item, which comes either from a tutorial page provider or from a guide
 * entry, together with a hint and a sort order.
 */
using DevExpress.SolriNex.Extensions;

namespace BriteLio
{
	public class UserGuideWrapper
	{
		private TutorialPageProvider _Provider = null;
		private UserGuideEntry _Entry = null;
		private string _Hint = null;
		/// <summary>
		/// Stays -1 unless the order-taking constructor is used, since there is no setter.
		/// </summary>
		private int _Order = -1;

		public UserGuideWrapper(TutorialPageProvider aProvider)
		{
			_Provider = aProvider;
		}

		public UserGuideWrapper(UserGuideEntry aEntry)
		{
			_Entry = aEntry;
		}

		public UserGuideWrapper(UserGuideEntry aEntry, int order)
		{
			_Entry = aEntry;
			_Order = order;
		}

		public TutorialPageProvider Provider
		{
			get
			{
				return _Provider;
			}

			set
			{
				_Provider = value;
			}
		}

		public UserGuideEntry Entry
		{
			get
			{
				return _Entry;
			}

			set
			{
				_Entry = value;
			}
		}

		public int Order
		{
			get
			{
				return _Order;
			}
		}

		public string Hint
		{
			get
			{
				return _Hint;
			}

			set
			{
				_Hint = value;
			}
		}

		public string HtmlFile
		{
			get
			{
				// The provider's file wins when both are set; with neither, the result is an empty
				// string.
				if (_Provider != null)
					return _Provider.HtmlFile;
				if (_Entry != null)
					return _Entry.File;

				return string.Empty;
			}
		}
	}
}
