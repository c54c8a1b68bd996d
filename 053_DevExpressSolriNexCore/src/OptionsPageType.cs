using System;
using System.Reflection;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// An options page class as it is registered, before any page of it is made: its category and
	/// page name come from the static GetCategory and GetPageName that every options page declares.
	/// </summary>
	public class OptionsPageType
	{
		Type _Type;
		string _Category;
		string _PageName;

		public OptionsPageType(Type type)
		{
			if (type == null)
				throw new ArgumentNullException("type");
			_Type = type;
			_Category = CallStatic(type, "GetCategory");
			_PageName = CallStatic(type, "GetPageName");
		}

		static string CallStatic(Type type, string methodName)
		{
			MethodInfo method = type.GetMethod(methodName, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase, null, Type.EmptyTypes, null);
			if (method == null)
				return string.Empty;
			return method.Invoke(null, null) as string ?? string.Empty;
		}

		public Type Type { get { return _Type; } }
		public string Category { get { return _Category; } }
		public string PageName { get { return _PageName; } }
		/// <summary>
		/// Category\PageName, as OptionsPage.FullName gives it; just the page name with no category.
		/// </summary>
		public string FullName
		{
			get
			{
				if (_Category != "")
					return _Category + "\\" + _PageName;
				return _PageName;
			}
		}
	}
}
