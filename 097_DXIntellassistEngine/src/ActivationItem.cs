/*
 * Holds one extension's entry for a list. Its names and description are fixed at construction,
 * while the three activation counts can be edited in place. ToString gives the display name, so
 * list controls show that text.
 */
using System;

namespace DX_IntellassistEngine
{
	/// <summary>
	/// An Intellassist extension in the Activation page's list, with the minimum lengths that
	/// activate it in code, strings and comments (0: the page's default).
	/// </summary>
	public class ActivationItem
	{
		private string _ExtensionName;
		private string _DisplayName;
		private string _Description;
		private int _CodeActivationCount;
		private int _StringActivationCount;
		private int _CommentActivationCount;

		/// <summary>
		/// All values are taken as given; nothing here checks the range of the counts.
		/// </summary>
		public ActivationItem(string extensionName, string displayName, string description, int codeActivationCount, int stringActivationCount, int commentActivationCount)
		{
			_ExtensionName = extensionName;
			_DisplayName = displayName;
			_Description = description;
			_CodeActivationCount = codeActivationCount;
			_StringActivationCount = stringActivationCount;
			_CommentActivationCount = commentActivationCount;
		}

		public override string ToString()
		{
			return _DisplayName;
		}

		public string ExtensionName { get { return _ExtensionName; } }
		public string DisplayName { get { return _DisplayName; } }
		public string Description { get { return _Description; } }
		/// <summary>
		/// Only the counts have setters, so the page can change them while the item keeps its
		/// identity.
		/// </summary>
		public int CodeActivationCount { get { return _CodeActivationCount; } set { _CodeActivationCount = value; } }
		public int StringActivationCount { get { return _StringActivationCount; } set { _StringActivationCount = value; } }
		public int CommentActivationCount { get { return _CommentActivationCount; } set { _CommentActivationCount = value; } }
	}
}
