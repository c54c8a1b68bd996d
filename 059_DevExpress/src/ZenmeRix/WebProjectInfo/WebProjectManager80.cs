/*
 * Recognizes web site projects by checking whether a project's automation object is a VSWebSite,
 * and creates WebProjectInfo80 for them. It also turns web site assembly references into
 * WebSiteReferenceInfo records. The reference handlers pass those records to the listener in
 * _Listener when one is set.
 */
using System;
using System.Collections;

using EnvDTE;
using EnvDTE80;
using VsWebSite;

namespace DevExpress.ZenmeRix.WebProjectInfo
{
	public class WebProjectManager80 : WebProjectManager
	{
		#region VS2005 Helpers
		/// <summary>
		/// Returns null both for a null project and for a project whose Object is not a VSWebSite,
		/// because the as-cast yields null.
		/// </summary>
		private VSWebSite GetWebSite(Project project)
		{
			if (project == null)
				return null;

			return project.Object
                as VSWebSite;
		}

        /// <summary>
        /// Yields null for non-web-site projects, so callers must check before subscribing to the
        /// returned events object.
        /// </summary>
        private AssemblyReferencesEvents GetAssemblyReferencesEvents(Project project)
        {
            VSWebSite site = GetWebSite(project);
            
            if (site == null)
				return null;

            VSWebSiteEvents siteEvents = site.VSWebSiteEvents;
            return siteEvents.AssemblyReferencesEvents;
        }
        #endregion
		#region Overrides
		public override WebProjectInfo CreateProjectInfo(Project project)
		{
			return new WebProjectInfo80(project);
		}
		public override bool IsWebProject(Project project)
		{
            return project.Object is VSWebSite;
        }
		#endregion
		#region IWebSiteProjectEngineEventsListener Members
		private IWebSiteProjectEngineEventsListener _Listener;

		private Hashtable _EventsHash = new Hashtable();

        /// <summary>
        /// Does nothing while no listener is set; otherwise it converts the reference and reports
        /// it as added.
        /// </summary>
        private void ehAssemblyReferenceAdded(AssemblyReference reference)
        {
            if (_Listener == null)
                return;

            WebSiteReferenceInfo referenceInfo = WebSiteReferenceHelper.GetWebSiteReferenceInfo(reference);
            _Listener.ReferenceAdded(referenceInfo);
        }

        /// <summary>
        /// Mirrors the added handler but reports the converted reference as removed.
        /// </summary>
        private void ehAssemblyReferenceRemoved(AssemblyReference reference)
        {
            if (_Listener == null)
                return;
            
            WebSiteReferenceInfo referenceInfo = WebSiteReferenceHelper.GetWebSiteReferenceInfo(reference);
            _Listener.ReferenceRemoved(referenceInfo);
        }

        #endregion
		public WebProjectManager80()
		{
        }
	}
	public static class WebSiteReferenceHelper
    {
        public static WebSiteReferenceInfo GetWebSiteReferenceInfo(AssemblyReference reference)
        {
            WebSiteReferenceInfo referenceInfo = new WebSiteReferenceInfo();
            referenceInfo.Project = reference.ContainingProject;
            referenceInfo.ReferencedProject = reference.ReferencedProject;
            string strongName = String.Empty;
            // Reading StrongName can throw, so the exception is swallowed and the strong name
            // stays empty while the other fields are still filled.
            try
            {
                strongName = reference.StrongName;
            }
            catch (Exception)
            {
            }
            referenceInfo.StrongName = strongName;
            referenceInfo.Name = reference.Name;
            referenceInfo.FullPath = reference.FullPath;
            return referenceInfo;
        }
    }

}
