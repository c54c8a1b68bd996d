/*
 * Copies wizard files into template folders on install and removes them on uninstall or rollback.
 * Subclasses supply the file list, the item and project template roots for a project GUID, and how
 * each file is extracted. Every hook runs only when the InstallWizards property is exactly "1".
 * Each file is handled in its own try block, so one failure is logged without stopping the rest.
 */
using System;
using System.Collections;
using System.IO;

namespace DevExpress.ZenmeRix.Installer {
  public abstract class BaseZenmeRixWizardsInstaller : BaseZenmeRixInstaller {
    #region Abstract definitions
    protected abstract WizardFileInfo[] WizardFiles {get;}
    protected abstract string GetItemTemplatesPath(string projectGUID);
    protected abstract string GetProjectsTemplatesPath(string projectGUID);
    protected abstract void ExtractWizardFile(WizardFileInfo wfi, string path);
    #endregion Abstract definitions

    public BaseZenmeRixWizardsInstaller() {
    }

    #region Implementation
    protected override string FeatureName {
      get { return "SharedWizardsCount"; }
    }
    /// <summary>
    /// Uses the item templates root when Location is exactly "$(ItemTemplatesDir)" and the project
    /// templates root otherwise, then appends RelativePath and FileName. For example, root C:\T
    /// with Web and A.zip gives C:\T\Web\A.zip. It returns null when the chosen root is empty and
    /// an empty string after an exception; callers skip on both.
    /// </summary>
    protected virtual string GetTargetFileName(WizardFileInfo wfi) {
      LogEntry();
      string itemTemplatesPath, projectTemplatesPath, result;
      try {
        itemTemplatesPath = GetItemTemplatesPath(wfi.ProjectGUID);
        projectTemplatesPath = GetProjectsTemplatesPath(wfi.ProjectGUID);

        if (itemTemplatesPath == null)
          itemTemplatesPath = string.Empty;
        if (projectTemplatesPath == null)
          projectTemplatesPath = string.Empty;

        LogMessage("Vs item templates path is {0}.", itemTemplatesPath);
        LogMessage("Vs project templates path is {0}.", projectTemplatesPath);

        result = wfi.Location == "$(ItemTemplatesDir)" ? itemTemplatesPath : projectTemplatesPath;
        if (result == null || result.Length == 0) {
          LogMessage("Wizard destination file name is empty.");
          return null;
        }
        result = Path.Combine(result, wfi.RelativePath);
        result = Path.Combine(result, wfi.FileName);
        LogMessage("Wizard destination file name is {0}.", result);
        return result;
      } catch (Exception e) {
        LogException(e);
      } finally {
        LogExit();
      }
      return string.Empty;
    }
    protected virtual void CopyWizardFile(WizardFileInfo wfi) {
      try {
        string wizardDestinationFileName = GetTargetFileName(wfi);
        if (wizardDestinationFileName == null || wizardDestinationFileName.Length == 0)
          return;

        // The target folder is created if absent before ExtractWizardFile is handed the full file
        // name.
        string destinationFilePath = Path.GetDirectoryName(wizardDestinationFileName);
        if (!Directory.Exists(destinationFilePath))
          Directory.CreateDirectory(destinationFilePath);

        ExtractWizardFile(wfi, wizardDestinationFileName);
      } catch (Exception e) {
        LogException(e);
      }
    }
    protected virtual void DeleteWizardFile(WizardFileInfo wfi) {
      try {
        string wizardDestinationFileName = GetTargetFileName(wfi);
        if (wizardDestinationFileName == null || wizardDestinationFileName.Length == 0)
          return;

        string destinationFilePath = Path.GetDirectoryName(wizardDestinationFileName);
        if (File.Exists(wizardDestinationFileName))
          File.Delete(wizardDestinationFileName);

        string vsItemTemplatesPath = GetItemTemplatesPath(wfi.ProjectGUID);
        string vsProjectTemplatesPath = GetProjectsTemplatesPath(wfi.ProjectGUID);

        // A template root itself is not removed; the comparison ignores case, so C:\T and c:\t
        // match.
        if ((destinationFilePath.ToLower() == vsItemTemplatesPath.ToLower()) ||
          (destinationFilePath.ToLower() == vsProjectTemplatesPath.ToLower()))
          return;

        // Only the file's own folder is removed, and only when it holds no files or subfolders;
        // parent folders created for a deeper RelativePath stay.
        DirectoryInfo dir = new DirectoryInfo(destinationFilePath);
        FileInfo[] files = dir.GetFiles();
        DirectoryInfo[] dirs = dir.GetDirectories();
        if ((files == null) || (files.Length == 0)) {
          if ((dirs == null) || (dirs.Length == 0))
            Directory.Delete(destinationFilePath);
        }
      } catch (Exception e) {
        LogException(e);
      }
    }
    protected void CopyWizardFiles() {
      foreach (WizardFileInfo wfi in WizardFiles)
        CopyWizardFile(wfi);
    }
    protected void DeleteWizardFiles() {
      foreach (WizardFileInfo wfi in WizardFiles)
        DeleteWizardFile(wfi);
    }

    protected override void InstallFeature(VSConfiguration cfg, IDictionary stateSaver) {
      LogEntry();
      try {
        // Install, uninstall and rollback each read InstallWizards again, and any value other than
        // "1" makes them only log.
        string installWizards = GetPropertyValue("InstallWizards");
        if (installWizards == "1") {
          LogMessage("Installing wizards!");
          CopyWizardFiles();
        } else {
          LogMessage("Wizards installation is disabled!");
        }
      } finally {
        LogExit();
      }
    }
    protected override void UninstallFeature(VSConfiguration cfg, IDictionary stateSaver) {
      LogEntry();
      try {
        string installWizards = GetPropertyValue("InstallWizards");
        if (installWizards == "1") {
          LogMessage("Uninstalling wizards!");
          DeleteWizardFiles();
        } else {
          LogMessage("Wizards are not installed!");
        }
      } finally {
        LogExit();
      }
    }
    protected override void RollbackFeature(VSConfiguration cfg, IDictionary stateSaver) {
      LogEntry();
      try {
        string installWizards = GetPropertyValue("InstallWizards");
        if (installWizards == "1") {
          LogMessage("Rolling back wizards installation!");
          DeleteWizardFiles();
        } else {
          LogMessage("Wizards are not installed!");
        }
      } finally {
        LogExit();
      }
    }
    #endregion Implementation
  }
}
