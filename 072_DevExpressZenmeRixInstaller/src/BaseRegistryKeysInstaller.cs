/*
 * Writes and removes registry keys described by deserialized documents, acting as the registry
 * feature whose install, uninstall and rollback hooks are defined here. Each entry's key, value
 * names and values go through ReplaceProperties, and values are converted from text before being
 * set under HKLM or HKCR. Removal deletes the listed values, then deletes the key if it is empty.
 * An entry flagged CheckSiblingVersions is kept when the current version is not active and another
 * installed version still has an existing install folder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration.Install;
using System.Security;
using System.Security.Permissions;
using System.IO;
using Microsoft.Win32;

namespace DevExpress.ZenmeRix.Installer {
  public abstract class BaseRegistryKeysInstaller : BaseZenmeRixInstaller {
    const string STR_LocalMachine = @"HKEY_LOCAL_MACHINE\{0}";
    /// <summary>
    /// Base key under which each product version has its own subkey, such as base\3.1; the version
    /// list and every per-version read start here.
    /// </summary>
    const string STR_RegistryRootBase = @"Software\Developer Express\SolriNex for VS";
    const string STR_CurrentUser = @"HKEY_CURRENT_USER\{0}";
    const string STR_VersionSpecifier = @"\{0}.{1}";
    const string STR_InstalledProducts = "InstalledProducts";
    const string STR_InstallFolder = "InstallFolder";

    /// <summary>
    /// Supplied by subclasses; every document is processed in order on install, uninstall and
    /// rollback.
    /// </summary>
    protected abstract RegistryKeysDocument[] RegistryKeysDocuments { get; }
    /// <summary>
    /// Names compared ordinally and case-sensitively with the subkeys of a sibling version's
    /// InstalledProducts key.
    /// </summary>
    protected abstract string[] RelatedProducts { get; }

    public BaseRegistryKeysInstaller() {
    }

    protected override string FeatureName {
      get { return "RegistryKeys"; }
    }
    /// <summary>
    /// When true, a sibling version with an existing install folder is enough to skip a flagged
    /// uninstall, and related products are not checked.
    /// </summary>
    protected virtual bool IsZenmeRix {
      get { return false; }
    }
    /// <summary>
    /// Converts document text into the value SetValue stores. Bool uses Boolean.Parse, so only
    /// "true" or "false" in any case is accepted. Integer uses Convert.ToInt32, so "42" becomes 42.
    /// A parse error throws and is logged by InstallRegistryEntry. An unknown kind gives null.
    /// </summary>
    protected object ConvertKeyType(string val, RegistryItemKind type) {
      switch (type) {
        case RegistryItemKind.Bool: return Boolean.Parse(val);
        case RegistryItemKind.Integer: return Convert.ToInt32(val);
        case RegistryItemKind.String: return val;
      }
      return null;
    }
    /// <summary>
    /// Drops one leading backslash so the path is relative to the hive; for example, "\Software\X"
    /// becomes "Software\X", and only the first backslash is removed.
    /// </summary>
    string RemoveTrailingBackSlash(string input) {
      if (input.StartsWith(@"\"))
        return input.Substring(1);
      return input;
    }
    /// <summary>
    /// Only the HKLM and HKCR spellings are recognised; any other root name, including an empty one
    /// or a CurrentUser name, maps to LocalMachine.
    /// </summary>
    RegistryKey GetRegistryRoot(RegistryEntry entry) {
      switch (entry.RootKey) {
        case "HKLM":
        case "HKEY_LOCAL_MACHINE":
          return Registry.LocalMachine;
        case "HKCR":
        case "HKEY_CLASSES_ROOT":
          return Registry.ClassesRoot;
      }
      return Registry.LocalMachine;
    }
    /// <summary>
    /// Creates or opens the key, then writes every item. A failure at any step is logged with the
    /// expanded key and not rethrown, so later entries still run. Items after the failing one in
    /// this entry are not written.
    /// </summary>
    protected void InstallRegistryEntry(RegistryEntry entry) {
      RegistryKey subKey;
      string expKey = "";
      expKey = ReplaceProperties(entry.Key);
      expKey = RemoveTrailingBackSlash(expKey);
      try {
        RegistryKey key = GetRegistryRoot(entry);
        subKey = key.CreateSubKey(expKey);
        if (entry.RegistryItems != null) {
          foreach (RegistryItem reg in entry.RegistryItems) {
            subKey.SetValue(ReplaceProperties(reg.Name), ConvertKeyType(ReplaceProperties(reg.Value), reg.Type));
          }
        }
        subKey.Close();
      } catch (Exception e) {
        LogMessage(e.Message + "\nKey=" + expKey);
      }
    }

    #region Permissions
    string GetLocalMachineSubKeyName(string registryRoot) {
      return string.Format(STR_LocalMachine, registryRoot);
    }
    string GetCurrentUserSubKeyName(string registryRoot) {
      return string.Format(STR_CurrentUser, registryRoot);
    }
    enum PermissionResult {
      Valid,
      Invalid,
    }
    PermissionResult CheckRegistryPermission(string keyName) {
      return CheckRegistryPermission(System.Security.Permissions.RegistryPermissionAccess.Read, keyName);
    }
    /// <summary>
    /// Turns a security demand into a result value so callers can branch on it; only
    /// SecurityException maps to Invalid, and other exceptions propagate.
    /// </summary>
    PermissionResult CheckRegistryPermission(RegistryPermissionAccess permission, string keyName) {
      RegistryPermission registryPermission = new RegistryPermission(permission, keyName);
      try {
        registryPermission.Demand();
      } catch (SecurityException) {
        return PermissionResult.Invalid;
      }
      return PermissionResult.Valid;
    }
    #endregion Permissions

    #region Read Installed Versions Dir

    /// <summary>
    /// Takes version subkey names from LocalMachine first, and from CurrentUser only when
    /// LocalMachine yields none. If neither yields any, an empty array is returned, never null.
    /// </summary>
    string[] GetInstalledZenmeRixVersions() {
      // try get values from localmachine root
      if (CheckRegistryPermission(GetLocalMachineSubKeyName(STR_RegistryRootBase)) == PermissionResult.Valid) {
        RegistryKey key = Registry.LocalMachine.OpenSubKey(STR_RegistryRootBase);
        string[] versions = key != null ? key.GetSubKeyNames() : null;
        if (versions != null && versions.Length > 0) {
          return versions;
        }
      }

      // try get values from currentuser root
      if (CheckRegistryPermission(GetCurrentUserSubKeyName(STR_RegistryRootBase)) == PermissionResult.Valid) {
        RegistryKey key = Registry.CurrentUser.OpenSubKey(STR_RegistryRootBase);
        string[] versions = key != null ? key.GetSubKeyNames() : null;
        if (versions != null && versions.Length > 0) {
          return versions;
        }

      }
      return new string[0];
    }

    #endregion Read Installed Versions Dir

    #region Read Installed Products

    /// <summary>
    /// For example, 3 and 1 give the base path followed by \3.1.
    /// </summary>
    string GetRegistryRoot(int majorVersion, int minorVersion) {
      return String.Format(STR_RegistryRootBase + STR_VersionSpecifier, majorVersion, minorVersion);
    }
    string GetInstalledProductsKey(string registryRoot) {
      return registryRoot + @"\" + STR_InstalledProducts;
    }
    enum ReadKeyResult {
      OK,
      NullKey,
      NullInstallPath,
      InvalidPathReadPermissions,
      PathDoesNotExist,
    }
    /// <summary>
    /// A missing key and a missing value are both reported as NullKey; callers only test for OK.
    /// </summary>
    ReadKeyResult ReadSubKeys(RegistryKey key, out string[] keys) {
      keys = new string[0];
      if (key == null)
        return ReadKeyResult.NullKey;
      keys = key.GetSubKeyNames();
      return ReadKeyResult.OK;
    }
    ReadKeyResult ReadKeyValue(RegistryKey key, string name, out string value) {
      value = string.Empty;
      if (key == null)
        return ReadKeyResult.NullKey;

      // The as cast makes a value stored as anything other than a string, such as a DWORD, behave
      // like a missing value.
      value = key.GetValue(name) as string;
      if (value == null)
        return ReadKeyResult.NullKey;
      return ReadKeyResult.OK;
    }

    /// <summary>
    /// Reads product subkey names under the version's InstalledProducts key from CurrentUser.
    /// LocalMachine is tried only when the CurrentUser permission demand passes and that key is
    /// absent. Otherwise the result stays an empty array.
    /// </summary>
    string[] ReadInstalledProducts(string registryRoot) {
      string[] products = new string[0];
      string productsKey = GetInstalledProductsKey(registryRoot);
      // try get values from currentuser root
      if (CheckRegistryPermission(GetCurrentUserSubKeyName(productsKey)) == PermissionResult.Valid) {
        RegistryKey key = Registry.CurrentUser.OpenSubKey(productsKey);
        if (ReadSubKeys(key, out products) != ReadKeyResult.OK) {
          if (CheckRegistryPermission(GetLocalMachineSubKeyName(productsKey)) == PermissionResult.Valid) {
            key = Registry.LocalMachine.OpenSubKey(productsKey);
            if (ReadSubKeys(key, out products) != ReadKeyResult.OK)
              products = new string[0];
          }
        }
      }
      return products;
    }
    #endregion Read Installed Products

    #region Read Install Path from Product
    /// <summary>
    /// A path passes only if read access can be demanded and the directory exists. A
    /// SecurityException gives InvalidPathReadPermissions. Any other exception, such as one from a
    /// malformed path, is reported as PathDoesNotExist.
    /// </summary>
    static ReadKeyResult CheckDirectoryPath(string path) {
      try {
        FileIOPermission permission = new FileIOPermission(FileIOPermissionAccess.Read, path);
        permission.Demand();
        if (!Directory.Exists(path))
          return ReadKeyResult.PathDoesNotExist;
      } catch (Exception e) {
        if (e is SecurityException)
          return ReadKeyResult.InvalidPathReadPermissions;
        return ReadKeyResult.PathDoesNotExist;
      }
      return ReadKeyResult.OK;
    }
    /// <summary>
    /// Requires a string InstallFolder value that names an existing, readable directory; any
    /// failure gives a non-OK result.
    /// </summary>
    ReadKeyResult ReadInstallPathFromKey(RegistryKey key, out string keyValue) {
      ReadKeyResult result = ReadKeyValue(key, STR_InstallFolder, out keyValue);
      if (result != ReadKeyResult.OK)
        return result;

      return CheckDirectoryPath(keyValue);
    }

    /// <summary>
    /// Uses the same CurrentUser-then-LocalMachine order as ReadInstalledProducts; an empty string
    /// means no InstallFolder passed the checks.
    /// </summary>
    string ReadInstallPathFromRegistry(string registryRoot) {
      string installDir = string.Empty;
      // try get values from currentuser root
      if (CheckRegistryPermission(GetCurrentUserSubKeyName(registryRoot)) == PermissionResult.Valid) {
        RegistryKey key = Registry.CurrentUser.OpenSubKey(registryRoot);
        if (ReadInstallPathFromKey(key, out installDir) != ReadKeyResult.OK) {
          if (CheckRegistryPermission(GetLocalMachineSubKeyName(registryRoot)) == PermissionResult.Valid) {
            key = Registry.LocalMachine.OpenSubKey(registryRoot);
            if (ReadInstallPathFromKey(key, out installDir) != ReadKeyResult.OK)
              installDir = string.Empty;
          }
        }
      }
      return installDir;
    }
    #endregion Read Installed Product Version

    #region Uninstall Steps

    string[] GetInstalledProducts(string version) {
      // new Version throws on text without at least a major and a minor part, such as "3". For
      // "3.1.5", only 3 and 1 are used.
      Version ver = new Version(version);
      string registryRoot = GetRegistryRoot(ver.Major, ver.Minor);
      return ReadInstalledProducts(registryRoot);
    }
    string GetZenmeRixInstallPath(string versionString) {
      Version version = new Version(versionString);
      return GetZenmeRixInstallPath(version.Major, version.Minor);
    }
    string GetZenmeRixInstallPath(int majorVersion, int minorVersion) {
      return ReadInstallPathFromRegistry(GetRegistryRoot(majorVersion, minorVersion));
    }
    /// <summary>
    /// Keeps every listed version except the current one, compared ignoring case; a null current
    /// version keeps them all.
    /// </summary>
    string[] GetSiblingVersions(string currentVersion) {
      List<string> versionList = new List<string>(GetInstalledZenmeRixVersions());
      List<string> siblingVersions = new List<string>();
      foreach (string version in versionList) {
        if (string.Compare(version, currentVersion, StringComparison.OrdinalIgnoreCase) != 0)
          siblingVersions.Add(version);
      }
      return siblingVersions.ToArray();
    }
    /// <summary>
    /// For product P and version 3.1, reads InstallFolder under base\3.1\InstalledProducts\P and
    /// requires that directory to exist.
    /// </summary>
    bool CheckProductInstallPath(string product, string version) {
      Version ver = new Version(version);
      string rootKey = GetRegistryRoot(ver.Major, ver.Minor);
      string installPath = GetInstalledProductsKey(rootKey);
      string keyName = installPath + "\\" + product;
      string installDir = ReadInstallPathFromRegistry(keyName);
      return !string.IsNullOrEmpty(installDir);
    }
    string[] GetSiblingInstalledProducts(string version) {
      string[] products = GetInstalledProducts(version);
      List<string> installedProducts = new List<string>();
      foreach (string product in products) {
        if (CheckProductInstallPath(product, version))
          installedProducts.Add(product);
      }
      return installedProducts.ToArray();
    }

    bool CheckRelatedProducts(string[] installedProducts) {
      foreach (string product in RelatedProducts) {
        foreach (string installedProduct in installedProducts) {
          if (string.Compare(product, installedProduct, StringComparison.Ordinal) == 0)
            return true;
        }
      }
      return false;
    }
    bool CheckZenmeRix(string version) {
      string path = GetZenmeRixInstallPath(version);
      return !string.IsNullOrEmpty(path);
    }

    /// <summary>
    /// Returns true at the first sibling version with a passing install folder when IsZenmeRix is
    /// set. Otherwise, that sibling must also list a related product whose own install folder
    /// exists.
    /// </summary>
    bool IsSiblingRelatedProductIsInstalled(string[] siblingVersions) {
      foreach (string version in siblingVersions) {
        if (CheckZenmeRix(version)) {
          if (IsZenmeRix)
            return true;
          else {
            string[] installedProducts = GetSiblingInstalledProducts(version);
            if (installedProducts.Length > 0)
              if (CheckRelatedProducts(installedProducts))
                return true;
          }
        }
      }
      return false;
    }
    /// <summary>
    /// An active current version is always uninstalled; for an inactive one, the uninstall is
    /// skipped if any sibling version still qualifies.
    /// </summary>
    bool SkipUninstall() {
      string currentVersion = Parameters["ProductMainVersion"] as string;
      if (IsVersionActive(currentVersion))
        return false;
      string[] versions = GetSiblingVersions(currentVersion);
      return IsSiblingRelatedProductIsInstalled(versions);
    }
    /// <summary>
    /// IsActive must be stored as a string. TryParse leaves false for a missing, non-string or
    /// unparsable value, so "True" gives true but a DWORD 1 gives false.
    /// </summary>
    bool IsVersionActive(string version) {
      Version ver = new Version(version);
      string registryRoot = GetRegistryRoot(ver.Major, ver.Minor);
      bool isActive;
      bool.TryParse(ReadZenmeRixProperty<string>(registryRoot, "IsActive"), out isActive);
      return isActive;
    }

    /// <summary>
    /// Tries CurrentUser first and falls back to LocalMachine when that read fails; default(T) is
    /// returned when both fail or CurrentUser access is denied.
    /// </summary>
    T ReadZenmeRixProperty<T>(string registryRoot, string propertyName) {
      T result = default(T);
      // try get values from currentuser root
      if (CheckRegistryPermission(GetCurrentUserSubKeyName(registryRoot)) == PermissionResult.Valid) {
        RegistryKey key = Registry.CurrentUser.OpenSubKey(registryRoot);
        if (ReadKeyValue(key, propertyName, out result) != ReadKeyResult.OK) {
          if (CheckRegistryPermission(GetLocalMachineSubKeyName(registryRoot)) == PermissionResult.Valid) {
            key = Registry.LocalMachine.OpenSubKey(registryRoot);
            if (ReadKeyValue(key, propertyName, out result) != ReadKeyResult.OK)
              result = default(T);
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Accepts the stored value only when its runtime type is T; otherwise it reports NullKey and
    /// leaves default(T).
    /// </summary>
    ReadKeyResult ReadKeyValue<T>(RegistryKey key, string name, out T value) {
      value = default(T);
      if (key == null)
        return ReadKeyResult.NullKey;

      object result = key.GetValue(name);
      if (result == null)
        return ReadKeyResult.NullKey;

      if (result is T)
        value = (T)result;
      else return ReadKeyResult.NullKey;

      return ReadKeyResult.OK;
    }
    #endregion Uninstall Steps

    /// <summary>
    /// A null entry is ignored. An entry flagged CheckSiblingVersions is left in place when
    /// SkipUninstall finds another installed version.
    /// </summary>
    protected void UnInstallRegistryEntry(RegistryEntry entry) {
      if (entry == null)
        return;
      if (entry.CheckSiblingVersions && SkipUninstall())
        return;

      RegistryKey subKey;
      string expKey = "";
      expKey = ReplaceProperties(entry.Key);
      expKey = RemoveTrailingBackSlash(expKey);
      try {
        RegistryKey key = GetRegistryRoot(entry);
        // Opened writable so that values can be deleted. A missing key leaves subKey null, and the
        // resulting exception is caught by the log handler below.
        subKey = key.OpenSubKey(expKey, true);
        if (entry.RegistryItems != null) {
          foreach (RegistryItem reg in entry.RegistryItems) {
            // throwOnMissingValue is false, so values that are already gone are ignored.
            subKey.DeleteValue(ReplaceProperties(reg.Name), false);
          }
        }
        // The key is deleted only when it has no values or subkeys left, so keys still holding
        // other data survive; the handle is closed before the delete.
        if (subKey.SubKeyCount == 0 && subKey.ValueCount == 0) {
          subKey.Close();
          key.DeleteSubKey(expKey);
        } else
          subKey.Close();
      } catch (Exception e) {
        // Logs the key as written in the entry, before property replacement.
        LogMessage(e.Message + "\nKey=" + entry.Key);
      }
    }

    protected void InstallRegistryDocument(RegistryKeysDocument doc) {
      doc.ProcessProperties();
      foreach (RegistryEntry entry in doc.RegistryKeys) {
        InstallRegistryEntry(entry);
      }
    }
    protected void UnInstallRegistryDocument(RegistryKeysDocument doc) {
      doc.ProcessProperties();
      foreach (RegistryEntry entry in doc.RegistryKeys) {
        UnInstallRegistryEntry(entry);
      }
    }

    public void InstallRegistryDocuments() {
      foreach (RegistryKeysDocument doc in RegistryKeysDocuments) {
        InstallRegistryDocument(doc);
      }
    }
    public void UnInstallRegistryDocuments() {
      foreach (RegistryKeysDocument doc in RegistryKeysDocuments) {
        UnInstallRegistryDocument(doc);
      }
    }
    protected override void InstallFeature(VSConfiguration cfg, IDictionary stateSaver) {
      LogEntry();
      try {
        LogMessage("Installing registry keys!");
        InstallRegistryDocuments();
      } finally {
        LogExit();
      }
    }
    protected override void UninstallFeature(VSConfiguration cfg, IDictionary stateSaver) {
      LogEntry();
      try {
        LogMessage("Uninstalling registry keys!");
        UnInstallRegistryDocuments();
      } finally {
        LogExit();
      }
    }
    /// <summary>
    /// Rollback removes keys exactly as uninstall does, including the sibling-version check for
    /// flagged entries.
    /// </summary>
    protected override void RollbackFeature(VSConfiguration cfg, IDictionary stateSaver) {
      LogEntry();
      try {
        LogMessage("Rolling back  registry keys installation!");
        UnInstallRegistryDocuments();
      } finally {
        LogExit();
      }
    }
  }
}
