using System;
using System.Reflection;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The ASP.NET Ajax extensions as the running framework holds them, for the pages and web.config
	/// entries that register them.
	/// </summary>
	public sealed partial class SourceModelServices
	{
		/// <summary>
		/// The full name of the Ajax extensions' assembly (System.Web.Extensions, else its earlier
		/// name Microsoft.Web.Extensions); empty when neither is installed.
		/// </summary>
		public string GetAjaxAssemblyName()
		{
			foreach (string name in new string[] { "System.Web.Extensions", "Microsoft.Web.Extensions" })
			{
				string path = FrameworkHelper.GetAssemblyPath(name);
				if (path != null)
					return AssemblyName.GetAssemblyName(path).FullName;
			}
			return string.Empty;
		}
		public bool IsAjaxInstalled
		{
			get { return GetAjaxAssemblyName().Length > 0; }
		}
	}
}
