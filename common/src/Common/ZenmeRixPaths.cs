using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;

namespace DevExpress.SolriNex.Common
{
  /// <summary>
  /// The folders the product reads from and writes to. The install folder, the installed
  /// products and versions are read from the registry keys the installer writes
  /// (RegistryRoot, current user first, then local machine); without an install folder there,
  /// the folder of this assembly is the install folder. Plug-ins are read from PlugIns, System and
  /// ProductModules under it, and from the community folder's PlugIns and System. Settings, logs
  /// and caches live under the user folder (UserOverridePath when set).
  /// </summary>
  public class ZenmeRixPaths
  {
    const string STR_RegistryRootBase = @"Software\DorreNex\SolriNex for VS";
    const string STR_InstalledProducts = "InstalledProducts";
    const string STR_InstallFolder = "InstallFolder";
    const string STR_IsActive = "IsActive";
    const string STR_LoadManually = "LoadManually";
    const string STR_UserPath = "UserPath";
    const string STR_CommunityPath = "CommunityPath";
    const string STR_ProductName = "SolriNex";
    const string STR_PlugIns = "PlugIns";
    const string STR_System = "System";
    const string STR_ProductModules = "ProductModules";
    const string STR_Settings = "Settings";
    const string STR_Log = "Log";
    const string STR_Cache = "Cache";
    const string STR_Community = "Community";
    const string STR_Xpress = "Xpress";

    static ZenmeRixPaths _Instance;

    readonly string _SeanceCommunityPath;

    /// <summary>
    /// The community folder is taken once here: the Seance paths keep it for the session even
    /// when SetCommunityPath changes it.
    /// </summary>
    public ZenmeRixPaths()
    {
      _SeanceCommunityPath = CommunityPath;
    }

    public static ZenmeRixPaths GetInstance()
    {
      if (_Instance == null)
        _Instance = new ZenmeRixPaths();
      return _Instance;
    }

    #region Registry
    static string GetVersionRoot(string version)
    {
      return STR_RegistryRootBase + @"\" + version;
    }
    static string GetMajorMinor(string version)
    {
      System.Version v = new System.Version(version);
      return String.Format("{0}.{1}", v.Major, v.Minor);
    }
    /// <summary>
    /// The value from the current user's key, else from the local machine's; null when neither
    /// holds it.
    /// </summary>
    static object ReadValue(string keyName, string valueName)
    {
      foreach (RegistryKey root in new RegistryKey[] { Registry.CurrentUser, Registry.LocalMachine })
      {
        using (RegistryKey key = root.OpenSubKey(keyName))
        {
          object value = key == null ? null : key.GetValue(valueName);
          if (value != null)
            return value;
        }
      }
      return null;
    }
    static string ReadString(string keyName, string valueName)
    {
      object value = ReadValue(keyName, valueName);
      return value == null ? String.Empty : value.ToString();
    }
    void WriteUserValue(string valueName, object value)
    {
      using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RegistryRoot))
        key.SetValue(valueName, value);
    }
    static string[] ReadSubKeyNames(string keyName)
    {
      List<string> result = new List<string>();
      foreach (RegistryKey root in new RegistryKey[] { Registry.CurrentUser, Registry.LocalMachine })
      {
        using (RegistryKey key = root.OpenSubKey(keyName))
        {
          if (key == null)
            continue;
          foreach (string name in key.GetSubKeyNames())
            if (!result.Contains(name))
              result.Add(name);
        }
      }
      return result.ToArray();
    }
    static string CreateDirectory(string path)
    {
      if (!String.IsNullOrEmpty(path) && !Directory.Exists(path))
        Directory.CreateDirectory(path);
      return path;
    }
    #endregion

    #region Versions and products
    public string[] GetInstalledZenmeRixVersions()
    {
      return ReadSubKeyNames(STR_RegistryRootBase);
    }
    public string GetZenmeRixInstallPath(string version)
    {
      return ReadString(GetVersionRoot(GetMajorMinor(version)), STR_InstallFolder);
    }
    public bool IsVersionActive(string version)
    {
      bool result;
      bool.TryParse(ReadString(GetVersionRoot(GetMajorMinor(version)), STR_IsActive), out result);
      return result;
    }
    public string[] GetInstalledProducts()
    {
      return ReadSubKeyNames(RegistryRoot + @"\" + STR_InstalledProducts);
    }
    /// <summary>
    /// The folder a product was installed to; empty when it has none.
    /// </summary>
    public string GetInstallPath(string product)
    {
      return ReadString(RegistryRoot + @"\" + STR_InstalledProducts + @"\" + product, STR_InstallFolder);
    }
    public string GetPlugInsPath(string product)
    {
      string installPath = GetInstallPath(product);
      if (String.IsNullOrEmpty(installPath))
        return PlugInsPath;
      return Path.Combine(installPath, STR_PlugIns);
    }
    /// <summary>
    /// True when a product other than an Xpress edition is installed.
    /// </summary>
    public bool IsFullProductsInstalled()
    {
      foreach (string product in GetInstalledProducts())
        if (!product.EndsWith(STR_Xpress, StringComparison.OrdinalIgnoreCase) && GetInstallPath(product).Length > 0)
          return true;
      return false;
    }
    #endregion

    #region Load manually
    public bool LoadManually
    {
      get
      {
        object value = ReadValue(RegistryRoot, STR_LoadManually);
        return value is int && (int)value == 1;
      }
    }
    public void SetLoadManuallyValue(bool value)
    {
      WriteUserValue(STR_LoadManually, value ? 1 : 0);
    }
    #endregion

    #region User and settings folders
    public string GetUserDefaultPath()
    {
      return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), STR_ProductName);
    }
    public string UserOverridePath
    {
      get
      {
        using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RegistryRoot))
        {
          object value = key == null ? null : key.GetValue(STR_UserPath);
          return value == null ? String.Empty : value.ToString();
        }
      }
    }
    /// <summary>
    /// Sets the user folder; an empty path goes back to the default one.
    /// </summary>
    public void UpdateUserPath(string path)
    {
      WriteUserValue(STR_UserPath, path ?? String.Empty);
    }
    public string UserPath
    {
      get
      {
        string path = UserOverridePath;
        return String.IsNullOrEmpty(path) ? GetUserDefaultPath() : path;
      }
    }
    /// <summary>
    /// The settings folder under UserOverridePath; empty when no override is set.
    /// </summary>
    public string SettingsOverridePath
    {
      get
      {
        string path = UserOverridePath;
        return String.IsNullOrEmpty(path) ? String.Empty : Path.Combine(path, STR_Settings);
      }
    }
    public string SettingsPreferredPath
    {
      get { return Path.Combine(UserPath, STR_Settings); }
    }
    public string SettingsInstallPath
    {
      get { return Path.Combine(InstallPath, STR_Settings); }
    }
    /// <summary>
    /// The user's copy of a settings file when there is one, else the installed one.
    /// </summary>
    public string GetSettingsReadPath(string fileName)
    {
      string path = Path.Combine(SettingsPreferredPath, fileName);
      if (File.Exists(path))
        return path;
      return GetInstalledFilePath(fileName);
    }
    /// <summary>
    /// Where a settings file is written: under SettingsPreferredPath, its folder made if missing.
    /// </summary>
    public string GetSettingsWritePath(string fileName)
    {
      string path = Path.Combine(SettingsPreferredPath, fileName);
      CreateDirectory(Path.GetDirectoryName(path));
      return path;
    }
    public string GetInstalledFilePath(string fileName)
    {
      return Path.Combine(SettingsInstallPath, fileName);
    }
    public string CacheStorageRoot
    {
      get { return Path.Combine(UserPath, STR_Cache); }
    }
    #endregion

    #region Log
    public string LogPath
    {
      get { return Path.Combine(UserPath, STR_Log); }
    }
    public string GetLogFilePath(string baseFileName)
    {
      return Path.Combine(LogPath, baseFileName + ".xml");
    }
    /// <summary>
    /// Makes the log folder and moves the last log of that name aside (to "name.old.xml"), so a
    /// new one can be written.
    /// </summary>
    public void PrepareLogFile(string baseFileName)
    {
      CreateDirectory(LogPath);
      string path = GetLogFilePath(baseFileName);
      if (!File.Exists(path))
        return;
      string oldPath = Path.Combine(LogPath, baseFileName + ".old.xml");
      if (File.Exists(oldPath))
        File.Delete(oldPath);
      File.Move(path, oldPath);
    }
    #endregion

    #region Community
    /// <summary>
    /// The community folder that was set; empty when none was.
    /// </summary>
    public string GetCommunityPath()
    {
      object value = ReadValue(RegistryRoot, STR_CommunityPath);
      return value == null ? String.Empty : value.ToString();
    }
    public string GetDefaultCommunityPath()
    {
      return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), STR_ProductName), STR_Community);
    }
    public void SetCommunityPath(string path)
    {
      WriteUserValue(STR_CommunityPath, path ?? String.Empty);
    }
    public string CommunityPath
    {
      get
      {
        string path = GetCommunityPath();
        return String.IsNullOrEmpty(path) ? GetDefaultCommunityPath() : path;
      }
    }
    public string CommunityPlugInsPath
    {
      get { return Path.Combine(CommunityPath, STR_PlugIns); }
    }
    public string CommunitySystemPath
    {
      get { return Path.Combine(CommunityPath, STR_System); }
    }
    public string SeanceCommunityPlugInsPath
    {
      get { return Path.Combine(_SeanceCommunityPath, STR_PlugIns); }
    }
    public string SeanceCommunitySystemPath
    {
      get { return Path.Combine(_SeanceCommunityPath, STR_System); }
    }
    #endregion

    #region Install folders
    public string RegistryRoot
    {
      get { return GetVersionRoot(GetMajorMinor(DevExpress.ZenmeRix.AssemblyInfo.Version)); }
    }
    public string InstallPath
    {
      get
      {
        string path = ReadString(RegistryRoot, STR_InstallFolder);
        if (String.IsNullOrEmpty(path))
          path = Path.GetDirectoryName(typeof(ZenmeRixPaths).Assembly.Location);
        return path;
      }
    }
    public string PlugInsPath
    {
      get { return Path.Combine(InstallPath, STR_PlugIns); }
    }
    public string SystemPlugInsPath
    {
      get { return Path.Combine(InstallPath, STR_System); }
    }
    public string ProductModulePlugInsPath
    {
      get { return Path.Combine(InstallPath, STR_ProductModules); }
    }
    #endregion
  }
}
