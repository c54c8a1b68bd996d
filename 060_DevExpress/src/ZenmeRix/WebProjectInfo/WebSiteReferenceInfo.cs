namespace DevExpress.ZenmeRix.WebProjectInfo {
    /// <summary>
    /// What a web site's assembly reference tells: its name, path and strong name, the project
    /// that holds it and the project it refers to, if any.
    /// </summary>
    public class WebSiteReferenceInfo {
        public EnvDTE.Project Project { get; set; }
        public EnvDTE.Project ReferencedProject { get; set; }
        public string StrongName { get; set; }
        public string Name { get; set; }
        public string FullPath { get; set; }
    }
}
