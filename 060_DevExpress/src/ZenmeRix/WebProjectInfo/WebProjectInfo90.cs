/*
 * Lists a web site project's assembly references through the VsWebSite automation model.
 * GetWebSiteAssemblyReferences reads them into WebSiteReferenceInfo records, and the other members
 * key those records by path or strong name in a NameValueCollection.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using VSWebSite = VsWebSite;
using DevExpress.SolriNex.Common;

namespace DevExpress.ZenmeRix.WebProjectInfo
{
	public class WebProjectInfo90 : WebProjectInfo
	{
		public WebProjectInfo90(EnvDTE.Project project) : base(project)
		{
		}
		/// <summary>
		/// Keys each reference by its full path, or by its strong name when the path is empty;
		/// references with neither are dropped. The value is the referenced project's FullName, or
		/// empty for a plain assembly, and a reference whose project name cannot be read is left
		/// out. NameValueCollection.Add joins values under a repeated key, so a duplicated
		/// reference still appears once in AllKeys.
		/// </summary>
		NameValueCollection GetAssemblyReferencesNameValueCollection()
		{
			NameValueCollection result = new NameValueCollection();

			WebSiteReferenceInfo[] references = GetWebSiteAssemblyReferences();
			foreach (WebSiteReferenceInfo reference in references)
			{
				string fullPath = reference.FullPath;
				string strongName = reference.StrongName;
				string key = null;
				if (fullPath != null && fullPath.Length > 0)
					key = fullPath;
				else if (strongName != null && strongName.Length > 0)
					key = strongName;
				if (key != null)
				{
					if (reference.ReferencedProject != null)
					{
						try
						{
							result.Add(key, reference.ReferencedProject.FullName);
						}
						catch (Exception)
						{
						}
					}
					else
					{
						result.Add(key, string.Empty);
					}
				}
			}
			return result;
		}
		WebSiteReferenceInfo[] GetWebSiteAssemblyReferences()
		{
			ArrayList result = new ArrayList();

			try 
			{
				VSWebSite.VSWebSite webSite = Project.Object as VSWebSite.VSWebSite;
				if (webSite != null) 
				{
					VSWebSite.AssemblyReferences references = webSite.References;
					int count = references.Count;
					// The automation collection is indexed from 1 through Count.
					for (int i = 1; i <= count; i++) 
					{
						VSWebSite.AssemblyReference reference = references.Item(i);
						if (reference != null) 
						{
							WebSiteReferenceInfo info = WebSiteReferenceHelper.GetWebSiteReferenceInfo(reference);
							result.Add(info);
						}
					}
				}
			} 
			catch (Exception ) 
			{
				// Any failure discards the references gathered so far, so callers get an empty
				// array rather than a partial list.
				result = null;
			}

			if (result == null) 
			{
				return new WebSiteReferenceInfo[0];
			} 
			else 
			{
				return (WebSiteReferenceInfo[])result.ToArray(typeof(WebSiteReferenceInfo));
			}
		}
		public override WebSiteReferenceInfo[] GetAssemblyReferences()
		{
			return GetWebSiteAssemblyReferences();
		}
		public override NameValueCollection GetReferences()
		{
			return GetAssemblyReferencesNameValueCollection();
		}
		public override string[] AssemblyReferences
		{
			get
			{
				NameValueCollection nvc = GetAssemblyReferencesNameValueCollection();
				if (nvc == null)
					return new string[0];

				return nvc.AllKeys;
			}
		}
	}
}
