/*
 * Copies the fields of a VsWebSite AssemblyReference into a new WebSiteReferenceInfo.
 */
namespace DevExpress.ZenmeRix.WebProjectInfo {
    using VsWebSite;

    public static class WebSiteReferenceHelper {
        public static WebSiteReferenceInfo GetWebSiteReferenceInfo(AssemblyReference reference) {
            WebSiteReferenceInfo info = new WebSiteReferenceInfo();
            info.Project = reference.ContainingProject;
            info.ReferencedProject = reference.ReferencedProject;
            // Starting from empty means a throwing StrongName read leaves the info with an empty
            // strong name while the other fields are still copied.
            string strongName = string.Empty;
            try {
                strongName = reference.StrongName;
            }
            catch(System.Exception) { // It's a known problem that StrongName calls can fail
            }
            info.StrongName = strongName;
            info.Name = reference.Name;
            info.FullPath = reference.FullPath;
            return info;
        }
    }
}
