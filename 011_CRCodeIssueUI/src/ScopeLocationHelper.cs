/*
 * Builds a ScopeLocation for a source file from the EnvDTE automation model. It finds the file's
 * ProjectItem in the active solution, then climbs through parent ProjectItems and Projects,
 * inserting each one at the front. The solution goes first and the file last, and each object is
 * mapped to a solution, project, directory or file scope node. Automation calls are wrapped so
 * that failures are logged or swallowed and yield null or false, which drops a level or ends the
 * climb instead of aborting.
 */
using System.Collections;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Diagnostics.Messages;
using DevExpress.SolriNex.StructuralParser;
using System;
using EnvDTE;
using Property = EnvDTE.Property;

namespace CR_CodeIssueUI {
  internal sealed class ScopeLocationHelper {
    #region GetProperty
    /// <summary>
    /// Returns default(T) when the collection is null, the property is missing, reading it fails or
    /// the value cannot be cast to T; for a string that means null.
    /// </summary>
    T GetProperty<T>(EnvDTE.Properties properties, string name) {
      if (properties == null)
        return default(T);
      try {
        Property property = properties.Item(name);
        return (T)property.Value;
      } catch { } //ignore
      return default(T);
    }
    #endregion
    #region GetParents
    /// <summary>
    /// The recursive overloads put ancestors before the item's immediate parent, and the solution
    /// is inserted at index 0 afterwards. The list therefore runs from the solution down to the
    /// immediate parent; the item itself is not included.
    /// </summary>
    ArrayList GetParents(EnvDTE.Solution solution, ProjectItem item) {
      if (solution == null || item == null)
        return null;
      ArrayList parents = new ArrayList();
      GetParents(parents, item);
      parents.Insert(0, solution);
      return parents;
    }
    #endregion
    #region GetItemsParent
    /// <summary>
    /// The parent may be a ProjectItem or a Project. An exception is logged and turned into null,
    /// which stops the climb.
    /// </summary>
    object GetItemsParent(ProjectItems items) {
      if (items == null)
        return null;
      object result = null;
      try {
        result = items.Parent;
      } catch (Exception e) {
        Log.SendException("Exception inside EnvDTE.ProjectItems.Parent", e);
      }
      return result;
    }
    #endregion
    #region GetParentCollection
    /// <summary>
    /// The name is read only to label the log message; if Collection itself throws, the message
    /// shows an empty name.
    /// </summary>
    ProjectItems GetParentCollection(ProjectItem item) {
      if (item == null)
        return null;
      string name = string.Empty;
      ProjectItems result = null;
      try {
        result = item.Collection;
        name = item.Name;
        if (string.IsNullOrEmpty(name))
          name = "UNKNOWN";
      } catch (Exception e) {
        string message = string.Format("Exception inside EnvDTE.ProjectItem.Collection, item.Name = {0}", name);
        Log.SendException(message, e);
      }
      return result;
    }
    #endregion

    #region GetParents
    /// <summary>
    /// Climbs one level per call, inserting each ancestor at the front. Example: for Foo.cs in
    /// folder Src of project P, Src is inserted, then P before it, and the climb continues from P
    /// through its ParentProjectItem. Any exception is logged and ends the climb with what was
    /// gathered so far.
    /// </summary>
    void GetParents(ArrayList parents, ProjectItem item) {
      if (item == null)
        return;

      try {
        ProjectItems projectItems = GetParentCollection(item);
        if (projectItems == null)
          return;

        ProjectItem parentProjectItem = GetItemsParent(projectItems) as ProjectItem;
        if (parentProjectItem != null) {
          parents.Insert(0, parentProjectItem);
          GetParents(parents, parentProjectItem);
          return;
        }
        // This second Parent call is reached only when the parent is not a ProjectItem.
        Project project = GetItemsParent(projectItems) as Project;
        if (project != null) {
          parents.Insert(0, project);
          GetParents(parents, project);
          return;
        }
      } catch (Exception e) {
        Log.SendException("Exception inside GetParents", e);
      }
    }
    /// <summary>
    /// Continues above a project only when it has a parent project item; a project without one ends
    /// the climb.
    /// </summary>
    void GetParents(ArrayList parents, Project project) {
      if (project == null)
        return;
      ProjectItem projectItem = project.ParentProjectItem;
      if (projectItem != null) {
        parents.Insert(0, projectItem);
        GetParents(parents, projectItem);
      }

    }
    #endregion

    #region GetSolutionScopeNode
    ScopeNode GetSolutionScopeNode(EnvDTE.Solution solution) {
      if (solution == null)
        return null;
      SolutionScopeNode result = new SolutionScopeNode();
      string name = GetProperty<string>(solution.Properties, "Name");
      result.Name = name;
      return result;
    }
    #endregion
    #region GetProjectScopeNode
    ScopeNode GetProjectScopeNode(Project project) {
      if (project == null)
        return null;
      ProjectScopeNode result = new ProjectScopeNode();
      result.Name = project.Name;
      return result;
    }
    #endregion
    #region GetDirectoryScopeNode
    ScopeNode GetDirectoryScopeNode(ProjectItem projectItem) {
      if (projectItem == null)
        return null;
      DirectoryScopeNode result = new DirectoryScopeNode();
      result.Name = projectItem.Name;
      return result;
    }
    #endregion
    #region GetFileScopeNode
    ScopeNode GetFileScopeNode(ProjectItem projectItem) {
      if (projectItem == null)
        return null;
      FileScopeNode result = new FileScopeNode();
      result.Name = projectItem.Name;
      return result;
    }
    #endregion
    #region IsDirectoryItem
    /// <summary>
    /// Physical and virtual folders both count as directories; any exception from the checks is
    /// treated as not a directory.
    /// </summary>
    bool IsDirectoryItem(ProjectItem projectItem) {
      try {
        return EnvDTEUtils.IsPhysicalFolder(projectItem) || EnvDTEUtils.IsVirtualFolder(projectItem);
      } catch (Exception) {
        return false;
      }
    }
    #endregion
    #region IsFileItem
    bool IsFileItem(ProjectItem projectItem) {
      try {
        return EnvDTEUtils.IsPhysicalFile(projectItem);
      } catch (Exception) {
        return false;
      }
    }
    #endregion
    #region GetProjectItemScopeNode
    /// <summary>
    /// Directory is tested before file. An item that is neither yields null and is left out of the
    /// location.
    /// </summary>
    ScopeNode GetProjectItemScopeNode(ProjectItem projectItem) {
      if (projectItem == null)
        return null;
      if (IsDirectoryItem(projectItem))
        return GetDirectoryScopeNode(projectItem);
      if (IsFileItem(projectItem))
        return GetFileScopeNode(projectItem);
      return null;
    }
    #endregion
    #region GetScopeLocationNode
    /// <summary>
    /// Dispatches on the automation object's runtime type; anything other than a solution, project
    /// or project item yields null.
    /// </summary>
    ScopeNode GetScopeLocationNode(object item) {
      EnvDTE.Solution solution = item as EnvDTE.Solution;
      if (solution != null)
        return GetSolutionScopeNode(solution);
      Project project = item as Project;
      if (project != null)
        return GetProjectScopeNode(project);
      ProjectItem projectItem = item as ProjectItem;
      if (projectItem != null)
        return GetProjectItemScopeNode(projectItem);
      return null;
    }
    #endregion
    #region GetFileLocation
    /// <summary>
    /// Returns null when there is no active solution or the file's name is not found in it.
    /// Continuing the example, the list becomes solution, P, Src, Foo.cs, mapped to
    /// SolutionScopeNode, ProjectScopeNode, DirectoryScopeNode and FileScopeNode. Levels that map
    /// to null are skipped, so the chain can be shorter than the parent list.
    /// </summary>
    public ScopeLocation GetFileLocation(ISourceFile fileNode) {
      EnvDTE.Solution solution = SolriNex.Solution.Active;
      if (solution == null)
        return null;
      ProjectItem projectItem = solution.FindProjectItem(fileNode.Name);
      if (projectItem == null)
        return null;
      ArrayList parents = GetParents(solution, projectItem);
      if (parents == null)
        return null;
      parents.Add(projectItem);
      ScopeLocation result = new ScopeLocation();
      ScopeNode item;
      foreach (object parent in parents) {
        item = GetScopeLocationNode(parent);
        if (item != null)
          result.Add(item);

      }
      return result;
    }
    #endregion
  }
}
