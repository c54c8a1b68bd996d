/*
 * Recognises Visual Studio web-site projects by whether the project's automation object is a
 * VSWebSite, and wraps them in WebProjectInfo90. It also forwards assembly reference additions and
 * removals to a listener as WebSiteReferenceInfo values.
 */
namespace DevExpress.ZenmeRix.WebProjectInfo {
    using EnvDTE;
    using VsWebSite;
    using System.Collections;

    public class WebProjectManager90: WebProjectManager {
        Hashtable _EventsHash = new Hashtable();
        IWebSiteProjectEngineEventsListener _Listener;
        VSWebSite GetWebSite(Project project) {
            if(project == null) {
                return null;
            }
            return project.Object as VSWebSite;
        }
        /// <summary>
        /// Goes from the project to its VSWebSite and then to that site's events object. It returns
        /// null when the project is null or is not a web site, so callers must check the result.
        /// </summary>
        AssemblyReferencesEvents GetAssemblyReferencesEvents(Project project) {
            VSWebSite webSite = GetWebSite(project);
            if(webSite == null) {
                return null;
            }
            VSWebSiteEvents events = webSite.VSWebSiteEvents;
            return events.AssemblyReferencesEvents;
        }
        public override WebProjectInfo CreateProjectInfo(Project project) {
            return new WebProjectInfo90(project);
        }
        public override bool IsWebProject(Project project) {
            return project.Object is VSWebSite;
        }
        /// <summary>
        /// Does nothing while no listener is set; otherwise it converts the reference before
        /// passing it on, and the removal handler below mirrors this.
        /// </summary>
        void ehAssemblyReferenceAdded(AssemblyReference reference) {
            if(_Listener == null) {
                return;
            }
            WebSiteReferenceInfo info = WebSiteReferenceHelper.GetWebSiteReferenceInfo(reference);
            _Listener.ReferenceAdded(info);
        }
        void ehAssemblyReferenceRemoved(AssemblyReference reference) {
            if(_Listener == null) {
                return;
            }
            WebSiteReferenceInfo info = WebSiteReferenceHelper.GetWebSiteReferenceInfo(reference);
            _Listener.ReferenceRemoved(info);
        }
    }
}
