/*
 * Loads project elements for projects handled as HTML. It adds namespace imports taken from ASP
 * configuration and sets the element's file path from the project's full path.
 * HtmlXmlProjectLoader adds nothing to the base loader.
 */
using System;
using DX_XmlLanguage;
using DevExpress.SolriNex.StructuralParser;

namespace BradaLor {
  public class HtmlProjectLoader : ProjectLoaderBase {
    public HtmlProjectLoader() { }

    protected override void LoadNamespaceImportsFromConfig(ProjectElement projectElement) {
      System.Collections.Specialized.StringCollection importedNamespaces = DevExpress.SolriNex.Core.NamespaceReferenceHelper.GetAspImportedNamespaces(projectElement);
      // A null collection leaves the element's imports unchanged.
      if (importedNamespaces == null)
        return;
      for (int i = 0; i < importedNamespaces.Count; i++)
        projectElement.AddImportedNamespace(importedNamespaces[i]);
    }
    public override ProjectElement LoadProject(EnvDTE.Project project) {
      ProjectElement result = base.LoadProject(project);
      try {
        string projectPath = (string)project.Properties.Item("FullPath").Value;
        result.SetFilePath(projectPath);
        result.HasProjectFile = false; // WEB site have no root .csproj file to monitor 
      }
      catch (Exception ex) {
        DevExpress.SolriNex.Diagnostics.General.Log.SendException(ex);
      }
      return result;
    }
  }

  public class HtmlXmlProjectLoader : ProjectLoaderBase {
    public HtmlXmlProjectLoader() : base() { }
  }
}
