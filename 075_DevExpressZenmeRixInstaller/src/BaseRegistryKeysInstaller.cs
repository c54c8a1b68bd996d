/*
 * Writes and removes the registry entries described by the RegistryKeysDocuments a subclass
 * supplies, as the "RegistryKeys" feature of the base installer. Install, uninstall and rollback
 * each walk every document in order and run its ProcessProperties. They then handle each entry:
 * the key path, item names and item values get ReplaceProperties expansion, and the key is created
 * or opened under HKLM or HKCR. Uninstall and rollback delete the listed values and drop the key
 * once it is empty. An entry with CheckSiblingVersions is kept when ProductMainVersion is not
 * marked active and another installed version still needs it; that check reads versions, products,
 * install folders and properties behind registry and file permission demands, mostly trying HKCU
 * before HKLM.
 */
using System.Collections.Generic;
using System.Configuration.Install;
using System.IO;
using Microsoft.Win32;
using System.Security;
using System.Security.Permissions;
using System;

namespace DevExpress.ZenmeRix.Installer {
    /// <summary>
    /// A base implementation of an installer that saves the specified registry keys to the <b>LocalMachine</b> registry on install and removes KeyNames on uninstall.
    /// </summary>
    public abstract class BaseRegistryKeysInstaller : BaseZenmeRixInstaller {
        #region Local Enumerations
        /// <summary>
        /// Result of a registry permission demand; Invalid stands only for a SecurityException
        /// thrown by Demand.
        /// </summary>
        private enum PermissionResult {
            Valid,
            Invalid
        }
        /// <summary>
        /// Result of reading a key, a value or a folder. Callers only compare against OK, so the
        /// failure kinds are not told apart; a missing key, a missing value and a value of the
        /// wrong type all come back as NullKey.
        /// </summary>
        private enum ReadKeyResult {
            OK,
            NullKey,
            NullInstallPath,
            InvalidPathReadPermissions,
            PathDoesNotExist
        }
        #endregion
        /// <summary>
        /// Turns a hive-relative path into the absolute form RegistryPermission needs, e.g.
        /// "Software\A" becomes "HKEY_LOCAL_MACHINE\Software\A"; the actual opens still use the
        /// relative path against Registry.LocalMachine.
        /// </summary>
        const string STR_LocalMachine = @"HKEY_LOCAL_MACHINE\{0}";
        /// <summary>
        /// The base of all Registry Keys for ZenmeRix
        /// </summary>
        const string STR_RegistryRootBase = @"Software\DorreNex\SolriNex for VS";
        /// <summary>
        /// HKCU counterpart of STR_LocalMachine, used only to build permission demands.
        /// </summary>
        const string STR_CurrentUser = @"HKEY_CURRENT_USER\{0}";
        /// <summary>
        /// The format string of the version specifier
        /// </summary>
        const string STR_VersionSpecifier = @"\{0}.{1}";
        /// <summary>
        /// Subkey of a version root; each of its subkeys is a product name, and each product key
        /// can hold its own InstallFolder value.
        /// </summary>
        const string STR_InstalledProducts = "InstalledProducts";
        /// <summary>
        /// Name of the string value holding an install folder, read both at a version root and at
        /// each product key.
        /// </summary>
        const string STR_InstallFolder = "InstallFolder";

        /// <summary>
        /// Gets an array of <see cref="RegistryKeysDocument" /> to install
        /// </summary>
        protected abstract RegistryKeysDocument[] RegistryKeysDocuments { get; }

        /// <summary>
        /// Gets a list of ProductVersionIDs
        /// </summary>
        protected abstract string[] RelatedProducts { get; }
        /// <summary>
        /// Gets the feature name to install
        /// </summary>
        protected override string FeatureName {
            get { return "RegistryKeys"; }
        }
        /// <summary>
        /// When true, any other installed version with a valid install folder is enough to keep
        /// CheckSiblingVersions entries on uninstall, without consulting RelatedProducts.
        /// </summary>
        protected virtual bool IsZenmeRix {
            get { return false; }
        }

        #region Support functions
        /// <summary>
        /// gets the value as an interface object based on its type
        /// </summary>
        /// <param name="val"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        protected object ConvertKeyType(string val, RegistryItemKind type) {
            // Bool goes through bool.Parse ("true" or "False" in any case, other text throws
            // FormatException) and Integer through Convert.ToInt32 ("42" gives 42, text throws),
            // both inside InstallRegistryEntry's try. SetValue stores the boxed int as a DWORD and
            // the bool as the string "True" or "False"; any kind other than the three handled
            // yields null.
            switch (type) {
                case RegistryItemKind.Bool:
                    return bool.Parse(val);
                case RegistryItemKind.Integer:
                    return Convert.ToInt32(val);
                case RegistryItemKind.String:
                    return val;
                default:
                    return null;
            }
        }
        /// <summary>
        /// removes the backslash from the front of the string
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private string RemoveTrailingBackSlash(string input) {
            // Strips exactly one leading backslash so the path is relative to the hive:
            // "\Software\A" becomes "Software\A", while "\\A" keeps one backslash.
            if (input.StartsWith(@"\"))
                return input.Substring(1);
            else
                return input;
        }
        /// <summary>
        /// Short and long names are both accepted for HKLM and HKCR; any other RootKey, including
        /// null or an HKCU name, falls back to LocalMachine.
        /// </summary>
        private RegistryKey GetRegistryRoot(RegistryEntry entry) {
            switch (entry.RootKey) {
                case "HKLM":
                case "HKEY_LOCAL_MACHINE":
                    return Microsoft.Win32.Registry.LocalMachine;
                case "HKCR":
                case "HKEY_CLASSES_ROOT":
                    return Microsoft.Win32.Registry.ClassesRoot;
            }
            return Microsoft.Win32.Registry.LocalMachine;
        }
        #endregion
        /// <summary>
        /// Installs the registry entry and its values on demand.
        /// </summary>
        /// <param name="entry"></param>
        protected void InstallRegistryEntry(RegistryEntry entry) {
            string key = "";
            // Expansion happens before the backslash is stripped, so a property that expands to a
            // leading backslash is handled as well.
            key = ReplaceProperties(entry.Key);
            key = RemoveTrailingBackSlash(key);
            try {
                // The whole write sits in the try, so a bad entry (conversion error, access
                // denied) is only logged with its expanded key, and the document loop carries on
                // with the next entry.
                RegistryKey registryRoot = GetRegistryRoot(entry);
                // CreateSubKey opens an existing key instead of failing, so reinstalling
                // overwrites values in place.
                RegistryKey reg = registryRoot.CreateSubKey(key);
                if (entry.RegistryItems != null) {
                    foreach (RegistryItem item in entry.RegistryItems) {
                        // The value text is expanded first and then converted by item.Type, so a
                        // property can supply a number or a boolean.
                        reg.SetValue(ReplaceProperties(item.Name), ConvertKeyType(ReplaceProperties(item.Value), item.Type));
                    }
                }
                reg.Close();
            } catch (System.Exception e) {
                LogMessage(e.Message + "\nKey=" + key);
            }
        }
        #region ReadParts
        /// <summary>
        /// The full-path forms below are used only to build RegistryPermission demands.
        /// </summary>
        private string GetLocalMachineSubKeyName(string registryRoot) {
            return string.Format(STR_LocalMachine, registryRoot);
        }
        private string GetCurrentUserSubKeyName(string registryRoot) {
            return string.Format(STR_CurrentUser, registryRoot);
        }

        private PermissionResult CheckRegistryPermission(string keyName) {
            return CheckRegistryPermission(RegistryPermissionAccess.Read, keyName);
        }
        /// <summary>
        /// Demand raises SecurityException when code-access policy denies the access; that maps to
        /// Invalid, while any other exception propagates to the caller.
        /// </summary>
        private PermissionResult CheckRegistryPermission(RegistryPermissionAccess permission, string keyName) {
            try {
                new RegistryPermission(permission, keyName).Demand();
            } catch (SecurityException) {
                return PermissionResult.Invalid;
            }
            return PermissionResult.Valid;
        }
        /// <summary>
        /// Gets the installed DX core registry roots.
        /// </summary>
        /// <returns></returns>
        private string[] GetInstalledZenmeRixVersions() {
            // Versions are taken from HKLM first; HKCU is read only when the HKLM demand is denied
            // or the key is missing or has no subkeys. When neither hive yields any, an empty
            // array comes back, so callers can iterate without null checks.
            if (CheckRegistryPermission(GetLocalMachineSubKeyName(STR_RegistryRootBase)) == PermissionResult.Valid) {
                RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(STR_RegistryRootBase);
                var versions = key != null ? key.GetSubKeyNames() : null;
                if (versions != null && versions.Length > 0) {
                    return versions;
                }
            }
            if (CheckRegistryPermission(GetCurrentUserSubKeyName(STR_RegistryRootBase)) == PermissionResult.Valid) {
                RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(STR_RegistryRootBase);
                var versions = key != null ? key.GetSubKeyNames() : null;
                if (versions != null && versions.Length > 0) {
                    return versions;
                }
            }
            return new string[]{};
        }

        /// <summary>
        /// For (8, 2) the result is the root base plus "\8.2".
        /// </summary>
        private string GetRegistryRoot(int majorVersion, int minorVersion) {
            return STR_RegistryRootBase + string.Format(STR_VersionSpecifier, majorVersion, minorVersion);
        }
        private string GetInstalledProductsKey(string registryRoot) {
            return registryRoot + @"\" + STR_InstalledProducts;
        }
        /// <summary>
        /// keys is reset to an empty array before the null test, so callers always get a non-null
        /// array.
        /// </summary>
        private ReadKeyResult ReadSubKeys(RegistryKey key, out string[] keys) {
            keys = new string[0];
            if (key == null) {
                return ReadKeyResult.NullKey;
            }
            keys = key.GetSubKeyNames();
            return ReadKeyResult.OK;
        }
        /// <summary>
        /// A missing or non-string value (a DWORD, for example) sets value to null rather than
        /// empty and reports NullKey; callers test the result with string.IsNullOrEmpty.
        /// </summary>
        private ReadKeyResult ReadKeyValue(RegistryKey key, string name, out string value) {
            value = string.Empty;
            if (key == null)
                return ReadKeyResult.NullKey;
            value = key.GetValue(name) as string;
            if (value == null) {
                return ReadKeyResult.NullKey;
            }
            return ReadKeyResult.OK;
        }
        /// <summary>
        /// Gets the installed DX core product names.
        /// </summary>
        /// <returns></returns>
        private string[] ReadInstalledProducts(string registryRoot) {
            string[] installedProducts = new string[0];
            string productsRoot = GetInstalledProductsKey(registryRoot);
            // The HKLM fallback sits inside the HKCU permission check: a granted HKCU demand with
            // no products key leads on to HKLM, while a denied HKCU demand returns the empty array
            // without reading HKLM.
            if (CheckRegistryPermission(GetCurrentUserSubKeyName(productsRoot)) == PermissionResult.Valid) {
                RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(productsRoot);
                if (ReadSubKeys(key, out installedProducts) != ReadKeyResult.OK) {
                    if (CheckRegistryPermission(GetLocalMachineSubKeyName(productsRoot)) == PermissionResult.Valid) {
                        key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(productsRoot);
                        if (ReadSubKeys(key, out installedProducts) != ReadKeyResult.OK) {
                            installedProducts = new string[0];
                        }
                    }
                }
            }
            return installedProducts;
        }
        /// <summary>
        /// Read permission on the folder is demanded before checking that it exists. A
        /// SecurityException maps to InvalidPathReadPermissions; any other exception, such as one
        /// for a malformed path, maps to PathDoesNotExist.
        /// </summary>
        private static ReadKeyResult CheckDirectoryPath(string path) {
            try {
                new FileIOPermission(FileIOPermissionAccess.Read, path).Demand();
                if (!Directory.Exists(path)) {
                    return ReadKeyResult.PathDoesNotExist;
                }
            } catch (System.Exception e) {
                if (e is SecurityException) {
                    return ReadKeyResult.InvalidPathReadPermissions;
                } else
                    return ReadKeyResult.PathDoesNotExist;
            }
            return ReadKeyResult.OK;
        }
        /// <summary>
        /// A path counts only when the value is a string and names an existing, readable folder, so
        /// a value left behind for a deleted folder reads as not installed.
        /// </summary>
        private ReadKeyResult ReadInstallPathFromKey(RegistryKey key, out string keyValue) {
            ReadKeyResult result = ReadKeyValue(key, STR_InstallFolder, out keyValue);
            if (result != ReadKeyResult.OK)
                return result;
            return CheckDirectoryPath(keyValue);
        }
        /// <summary>
        /// reads the base installation folder for the current version of DevExpress SolriNex dll from the registry.
        /// </summary>
        /// <returns></returns>
        private string ReadInstallPathFromRegistry(string registryRoot) {
            string keyValue = string.Empty;
            if (CheckRegistryPermission(GetCurrentUserSubKeyName(registryRoot)) == PermissionResult.Valid) {
                RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(registryRoot);
                // HKLM is tried when the HKCU value is missing or its folder fails the check; if
                // HKLM also fails, the result is reset to empty.
                if (ReadInstallPathFromKey(key, out keyValue) != ReadKeyResult.OK) {
                    if (CheckRegistryPermission(GetLocalMachineSubKeyName(registryRoot)) == PermissionResult.Valid) {
                        key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(registryRoot);
                        if (ReadInstallPathFromKey(key, out keyValue) != ReadKeyResult.OK) {
                            keyValue = string.Empty;
                        }
                    }
                }
            }
            return keyValue;
        }
        #endregion

        /// <summary>
        /// System.Version needs at least major.minor: "8.2" and "8.2.1" both map to the 8.2 root,
        /// while "8" or null throws.
        /// </summary>
        private string[] GetInstalledProducts(string version) {
            System.Version vers = new System.Version(version);
            string registryRoot = GetRegistryRoot(vers.Major, vers.Minor);
            return ReadInstalledProducts(registryRoot);
        }

        private string GetZenmeRixInstallPath(string versionString) {
            System.Version vers = new System.Version(versionString);
            return GetZenmeRixInstallPath(vers.Major, vers.Minor);
        }
        private string GetZenmeRixInstallPath(int majorVersion, int minorVersion) {
            string root = GetRegistryRoot(majorVersion, minorVersion);
            return ReadInstallPathFromRegistry(root);
        }

        /// <summary>
        /// Example: installed versions "8.1" and "8.2" with current "8.2" give just "8.1". The
        /// match is on the whole string, ignoring case, so a current "8.2.0" would not exclude
        /// "8.2".
        /// </summary>
        private string[] GetSiblingVersions(string currentVersion) {
            List<string> versions = new List<string>(GetInstalledZenmeRixVersions());
            List<string> siblings = new List<string>();
            foreach (string version in versions) {
                if (string.Compare(version, currentVersion, StringComparison.OrdinalIgnoreCase) != 0) {
                    siblings.Add(version);
                }
            }
            return siblings.ToArray();
        }

        /// <summary>
        /// A product is counted only if InstalledProducts\&lt;product&gt; under that version's root
        /// has an InstallFolder naming an existing folder.
        /// </summary>
        private bool CheckProductInstallPath(string product, string version) {
            System.Version vers = new System.Version(version);
            string root = GetRegistryRoot(vers.Major, vers.Minor);
            string productsRoot = GetInstalledProductsKey(root);
            string productRoot = productsRoot + @"\" + product;
            string path = ReadInstallPathFromRegistry(productRoot);
            return !string.IsNullOrEmpty(path);
        }

        private string[] GetSiblingInstalledProducts(string version) {
            string[] products = GetInstalledProducts(version);
            List<string> installedProducts = new List<string>();
            foreach (string product in products) {
                if (CheckProductInstallPath(product, version)) {
                    installedProducts.Add(product);
                }
            }
            return installedProducts.ToArray();
        }

        /// <summary>
        /// Exact, case-sensitive match; returns true at the first related product found, and false
        /// when RelatedProducts is empty.
        /// </summary>
        private bool CheckRelatedProducts(string[] installedProducts) {
            foreach (string related in RelatedProducts) {
                foreach (string installed in installedProducts) {
                    if (string.Compare(related, installed, StringComparison.Ordinal) == 0) {
                        return true;
                    }
                }
            }
            return false;
        }

        private bool CheckZenmeRix(string version) {
            string path = GetZenmeRixInstallPath(version);
            return !string.IsNullOrEmpty(path);
        }

        /// <summary>
        /// A sibling counts only if its own root has a valid install folder. For such a sibling
        /// IsZenmeRix alone is enough; otherwise one of its verified products must appear in
        /// RelatedProducts. Example: sibling "8.1" with a valid folder and products A and B, with
        /// RelatedProducts {B}, returns true.
        /// </summary>
        private bool IsSiblingRelatedProductIsInstalled(string[] siblingVersions) {
            foreach (string sibling in siblingVersions) {
                if (CheckZenmeRix(sibling)) {
                    if (IsZenmeRix)
                        return true;
                    var products = GetSiblingInstalledProducts(sibling);
                    if (products.Length > 0) {
                        if (CheckRelatedProducts(products)) {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// An active version is always uninstalled normally; otherwise the entry is skipped while
        /// some other installed version still needs it.
        /// </summary>
        bool SkipUninstall() {
            string version = Parameters["ProductMainVersion"] as string;
            if (IsVersionActive(version)) {
                return false;
            }
            string[] siblingVersions = GetSiblingVersions(version);
            return IsSiblingRelatedProductIsInstalled(siblingVersions);
        }
        /// <summary>
        /// IsActive must be a string value: "True" or "true" gives true, while a missing value, a
        /// DWORD (not a string, so ReadKeyValue rejects it) or unparsable text leaves TryParse at
        /// false.
        /// </summary>
        private bool IsVersionActive(string version) {
            System.Version vers = new System.Version(version);
            string registryRoot = GetRegistryRoot(vers.Major, vers.Minor);
            bool result;
            bool.TryParse(ReadZenmeRixProperty<string>(registryRoot, "IsActive"), out result);
            return result;
        }

        /// <summary>
        /// Same HKCU-then-HKLM order and nesting as ReadInstallPathFromRegistry; yields default(T)
        /// when neither hive has a value of type T.
        /// </summary>
        private T ReadZenmeRixProperty<T>(string registryRoot, string propertyName) {
            T result = default(T);
            if (CheckRegistryPermission(GetCurrentUserSubKeyName(registryRoot)) == PermissionResult.Valid) {
                RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(registryRoot);
                if (ReadKeyValue<T>(key, propertyName, out result) != ReadKeyResult.OK) {
                    if (CheckRegistryPermission(GetLocalMachineSubKeyName(registryRoot)) == PermissionResult.Valid) {
                        key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(registryRoot);
                        if (ReadKeyValue<T>(key, propertyName, out result) != ReadKeyResult.OK) {
                            result = default(T);
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// No conversion is done: the boxed registry value must already be a T, so a REG_SZ only
        /// matches string and a REG_DWORD only matches int.
        /// </summary>
        private ReadKeyResult ReadKeyValue<T>(RegistryKey key, string name, out T value) {
            value = default(T);
            if (key == null) {
                return ReadKeyResult.NullKey;
            }
            object val = key.GetValue(name);
            if (val == null) {
                return ReadKeyResult.NullKey;
            }
            if (val is T) {
                value = (T)val;
            } else {
                return ReadKeyResult.NullKey;
            }
            return ReadKeyResult.OK;
        }

        /// <summary>
        /// Uninstalls the registry entry and its values on demand.
        /// </summary>
        /// <param name="entry"></param>
        protected void UnInstallRegistryEntry(RegistryEntry entry) {
            if (entry == null)
                return;
            // The sibling check runs before the try, so a missing or unparsable ProductMainVersion
            // parameter throws out of this method rather than being logged.
            if (entry.CheckSiblingVersions && SkipUninstall())
                return;
            string key = "";
            key = ReplaceProperties(entry.Key);
            key = RemoveTrailingBackSlash(key);
            try {
                RegistryKey registryRoot = GetRegistryRoot(entry);
                RegistryKey reg = registryRoot.OpenSubKey(key, true);
                if (entry.RegistryItems != null) {
                    foreach (RegistryItem item in entry.RegistryItems) {
                        // Passing false to DeleteValue skips values that are already gone, so
                        // repeated uninstalls, or a rollback after a partial install, go through.
                        reg.DeleteValue(ReplaceProperties(item.Name), false);
                    }
                }
                // The key is removed only when nothing is left in it, so values or subkeys added
                // by others keep it alive. It is closed before DeleteSubKey, and empty parent keys
                // that CreateSubKey made on install stay in place.
                if (reg.SubKeyCount == 0 && reg.ValueCount == 0) {
                    reg.Close();
                    registryRoot.DeleteSubKey(key);
                } else {
                    reg.Close();
                }
            } catch (System.Exception e) {
                // The logged key is the entry's raw key, before property expansion.
                this.LogMessage(e.Message + "\nKey=" + entry.Key);
            }
        }

        protected void InstallRegistryDocument(RegistryKeysDocument doc) {
            // Called on every install and uninstall pass before the entries are read.
            doc.ProcessProperties();
            foreach (RegistryEntry re in doc.RegistryKeys) {
                InstallRegistryEntry(re);
            }
        }

        protected void UnInstallRegistryDocument(RegistryKeysDocument doc) {
            doc.ProcessProperties();
            foreach (RegistryEntry re in doc.RegistryKeys) {
                UnInstallRegistryEntry(re);
            }
        }



        public void InstallRegistryDocuments() {
            // The abstract property is read on each call, and the documents are handled in array
            // order.
            foreach (RegistryKeysDocument doc in RegistryKeysDocuments) {
                InstallRegistryDocument(doc);
            }
        }

        public void UnInstallRegistryDocuments() {
            foreach (RegistryKeysDocument doc in RegistryKeysDocuments) {
                this.UnInstallRegistryDocument(doc);
            }
        }
        /// <summary>
        /// Installs the registry keys
        /// </summary>
        /// <param name="cfg"></param>
        /// <param name="stateSaver"></param>
        protected override void InstallFeature(VSConfiguration cfg, System.Collections.IDictionary stateSaver) {
            // The finally pairs LogExit with LogEntry even when a document throws.
            LogEntry();
            try {
                LogMessage("Installing registry keys!");
                InstallRegistryDocuments();
            } finally {
                LogExit();
            }
        }
        /// <summary>
        /// Uninstalls the registry keys
        /// </summary>
        /// <param name="cfg"></param>
        /// <param name="stateSaver"></param>
        protected override void UninstallFeature(VSConfiguration cfg, System.Collections.IDictionary stateSaver) {
            LogEntry();
            try {
                LogMessage("Uninstalling registry keys!");
                this.UnInstallRegistryDocuments();
            } finally {
                this.LogExit();
            }
        }
        /// <summary>
        /// Rolls back the registry keys
        /// </summary>
        /// <param name="cfg"></param>
        /// <param name="stateSaver"></param>
        protected override void RollbackFeature(VSConfiguration cfg, System.Collections.IDictionary stateSaver) {
            LogEntry();
            try {
                LogMessage("Rolling back  registry keys installation!");
                // Rollback removes exactly what uninstall removes, and because absent values are
                // ignored it also suits an install that stopped partway.
                this.UnInstallRegistryDocuments();
            } finally {
                LogExit();
            }
        }
    }
}
