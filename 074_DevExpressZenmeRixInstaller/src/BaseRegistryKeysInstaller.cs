/*
 * Writes and removes registry keys described by the RegistryKeysDocuments that a subclass
 * supplies, acting as the "RegistryKeys" feature. Install, uninstall and rollback each walk every
 * document, let it substitute its properties, then create or clean up one key per RegistryEntry,
 * logging each entry's failure instead of throwing it. On removal, an entry flagged
 * CheckSiblingVersions is left in place when the current version is not marked active and another
 * installed version still has an install folder and, unless IsZenmeRix, a product named in
 * RelatedProducts. Most lookups try HKEY_CURRENT_USER and then HKEY_LOCAL_MACHINE, each behind a
 * code-access permission demand; the version list is read the other way round.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Security.Permissions;
using Microsoft.Win32;
using System.Xml.Serialization;
using System.Collections;
using System.IO;

namespace DevExpress.ZenmeRix.Installer
{
	public abstract class BaseRegistryKeysInstaller: BaseZenmeRixInstaller
	{
        #region Constants

        /// <summary>
        /// Outcome of the registry and folder read helpers; callers treat anything but OK as a
        /// reason to try the other hive or give up.
        /// </summary>
        private enum ReadKeyResult
        {
            OK,
            NullKey,
            NullInstallPath,
            InvalidPathReadPermissions,
            PathDoesNotExist,
        }

        /// <summary>
        /// Result of a permission demand, so callers can branch without catching SecurityException
        /// themselves.
        /// </summary>
        private enum PermissionResult
        {
            Valid,
            Invalid
        }

        /// <summary>
        /// These templates prefix a relative path with its hive name. They only build the full
        /// names that RegistryPermission demands; the keys themselves are opened through
        /// Registry.CurrentUser or Registry.LocalMachine with the relative path.
        /// </summary>
        private const string STR_LocalMachine = "HKEY_LOCAL_MACHINE\\{0}";
        /// <summary>
        /// Relative root whose subkeys are product versions such as "3.2"; each version key holds
        /// InstallFolder, IsActive and an InstalledProducts subkey.
        /// </summary>
        private const string STR_RegistryRootBase = "Software\\DorreNex\\SolriNex for VS";
        private const string STR_CurrentUser = "HKEY_CURRENT_USER\\{0}";
        private const string STR_VersionSpecifier = @"\{0}.{1}";
        private const string STR_InstalledProducts = @"InstalledProducts";
        private const string STR_InstallFolder = "InstallFolder";

        #endregion

        public BaseRegistryKeysInstaller()
        {
        }

        #region Properties

        protected override string FeatureName
		{
			get { return "RegistryKeys"; }
		}

        protected abstract RegistryKeysDocument[] RegistryKeysDocuments { get; }
        protected abstract string[] RelatedProducts { get; }
        /// <summary>
        /// Subclasses return true to keep sibling-checked entries whenever another version still
        /// has an install folder, without consulting RelatedProducts.
        /// </summary>
        protected virtual bool IsZenmeRix { get { return false; } }

        #endregion

        #region Methods

        /// <summary>
        /// Turns document text into the object that SetValue stores. Bool goes through bool.Parse,
        /// which accepts "true" or "False" and throws on anything else; Integer goes through
        /// Convert.ToInt32, so "42" becomes the int 42. String passes through, and every other kind
        /// yields null.
        /// </summary>
        protected object ConvertKeyType(string val, RegistryItemKind type)
        {
            switch (type)
            {
                case RegistryItemKind.Bool:
                    return bool.Parse(val);
                case RegistryItemKind.Integer:
                    return Convert.ToInt32(val);
                case RegistryItemKind.String:
                    return val;
            }

            return null;
        }

        /// <summary>
        /// Drops one leading backslash so the path is relative to the hive, e.g. "\Software\X"
        /// becomes "Software\X"; a second backslash would stay.
        /// </summary>
        private string RemoveTrailingBackSlash(string input)
        {
            if (input.StartsWith("\\"))
                return input.Substring(1);
            return input;
        }

            /// <summary>
            /// Long and short names of HKEY_LOCAL_MACHINE and HKEY_CLASSES_ROOT are matched
            /// exactly; any other value, including null or "HKCU", falls back to
            /// HKEY_LOCAL_MACHINE.
            /// </summary>
            private RegistryKey GetRegistryRoot(RegistryEntry entry)
        {
            switch(entry.RootKey)
            {
                case "HKLM":
                case "HKEY_LOCAL_MACHINE":
                    return Registry.LocalMachine;
                case "HKCR":
                case "HKEY_CLASSES_ROOT":
                    return Registry.ClassesRoot;
                default:
                    return Registry.LocalMachine;
            }
        }

        protected void InstallRegistryEntry(RegistryEntry entry)
        {
            RegistryKey subKey;
            string key = "";
            key = ReplaceProperties(entry.Key);
            key = RemoveTrailingBackSlash(key);
            try
            {
                RegistryKey regRoot = GetRegistryRoot(entry);
                subKey = regRoot.CreateSubKey(key);
                // An entry without items still creates its key.
                if (entry.RegistryItems != null)
                    foreach (RegistryItem rItem in entry.RegistryItems)
                    {
                        
                        // A conversion or write failure jumps to the catch, so the rest of this
                        // entry's items are skipped while later entries still run.
                        subKey.SetValue(ReplaceProperties(rItem.Name), 
                            ConvertKeyType(
                                ReplaceProperties(rItem.Value), 
                                rItem.Type));
                    }
                subKey.Close();
            }
            catch (Exception e)
            {
                // Logs the substituted key; the exception is not rethrown.
                this.LogMessage(e.Message + "\nKey="+key);
            }
        }

        #region Uninstall Helper Methods

        // local machine versions
        private string GetLocalMachineSubKeyName(string registryRoot)
        {
            return string.Format(BaseRegistryKeysInstaller.STR_LocalMachine, registryRoot);
        }

        // current user versions
        private string GetCurrentUserSubKeyName(string registryRoot)
        {
            return string.Format(BaseRegistryKeysInstaller.STR_CurrentUser, registryRoot);
        }

        /// <summary>
        /// keyName must be a full name such as "HKEY_CURRENT_USER\Software\...", which is why
        /// callers format it first.
        /// </summary>
        private PermissionResult CheckRegistryPermission(string keyName)
        {
            return CheckRegistryPermission(RegistryPermissionAccess.Read, keyName);
        }

        private PermissionResult CheckRegistryPermission(RegistryPermissionAccess permission, string keyName)
        {
            try
            {
                // Demand throws SecurityException when a caller on the stack lacks the access;
                // only that exception is turned into Invalid.
                RegistryPermission regPermission = new RegistryPermission(permission, keyName);
                regPermission.Demand();
            }
            catch (SecurityException)
            {
                return PermissionResult.Invalid;
            }
            return PermissionResult.Valid;
        }

        /// <summary>
        /// Prefers HKEY_LOCAL_MACHINE. The current-user root is read only when the machine root is
        /// denied, missing or has no subkeys, and an empty array means no version was found.
        /// </summary>
        private string[] GetInstalledZenmeRixVersions()
        {
            if (CheckRegistryPermission(GetLocalMachineSubKeyName(STR_RegistryRootBase)) == PermissionResult.Valid)
            {
                RegistryKey key = Registry.LocalMachine.OpenSubKey(STR_RegistryRootBase);
                string[] keys;
                ReadSubKeys(key, out keys);

                if (keys != null && keys.Length > 0)
                    return keys;
            }
            if (CheckRegistryPermission(GetCurrentUserSubKeyName(STR_RegistryRootBase)) == PermissionResult.Valid)
            {
                RegistryKey key = Registry.CurrentUser.OpenSubKey(STR_RegistryRootBase);
                string[] keys;
                ReadSubKeys(key, out keys);

                if (keys != null && keys.Length > 0)
                    return keys;
            }

            return new string[0];
        }

        /// <summary>
        /// Builds the versioned root. For example, major 3 and minor 2 give
        /// "Software\DorreNex\SolriNex for VS\3.2".
        /// </summary>
        private string GetRegistryRoot(int majorVersion, int minorVersion)
        {
            return string.Format(
                BaseRegistryKeysInstaller.STR_RegistryRootBase +
                BaseRegistryKeysInstaller.STR_VersionSpecifier,
                majorVersion,
                minorVersion);
        }

        private string GetInstalledProductsKey(string registryRoot)
        {
            return registryRoot + @"\" + BaseRegistryKeysInstaller.STR_InstalledProducts;
        }

        private ReadKeyResult ReadSubKeys(RegistryKey key, out string[] keys)
        {
            // On a null key the array stays empty rather than null, so callers can iterate it
            // without a check.
            keys = new string[0];

            if (key == null)
                return ReadKeyResult.NullKey;

            keys = key.GetSubKeyNames();
            return ReadKeyResult.OK;
        }

        private ReadKeyResult ReadKeyValue(RegistryKey key, string name, out string value)
        {
            value = string.Empty;

            if (key == null)
                return ReadKeyResult.NullKey;

            // Only string values count; a missing or non-string value leaves value null and is
            // reported as NullKey, the same code as a missing key.
            value = key.GetValue(name) as string;

            if (value == null)
                return ReadKeyResult.NullKey;

            return ReadKeyResult.OK;
        }

        /// <summary>
        /// The machine hive is read only when the current-user demand passes but finds no key. If
        /// the current-user demand fails, neither hive is read and the result is empty.
        /// </summary>
        private string[] ReadInstalledProducts(string registryRoot)
        {
            string[] keys = new string[0];

            string installedProducts = GetInstalledProductsKey(registryRoot);

            if (CheckRegistryPermission(GetCurrentUserSubKeyName(installedProducts)) == PermissionResult.Valid)
            {
                RegistryKey key = Registry.CurrentUser.OpenSubKey(installedProducts);

                if (ReadSubKeys(key, out keys) != ReadKeyResult.OK && CheckRegistryPermission(GetLocalMachineSubKeyName(installedProducts)) == PermissionResult.Valid)
                {
                    key = Registry.LocalMachine.OpenSubKey(installedProducts);

                    if (ReadSubKeys(key, out keys) != ReadKeyResult.OK)
                        keys = new string[0];
                }
            }

            return keys;
        }

        private static ReadKeyResult CheckDirectoryPath(string path)
        {
            try
            {
                FileIOPermission filePermission = new
                    FileIOPermission(FileIOPermissionAccess.Read, path);
                filePermission.Demand();
                if (!Directory.Exists(path))
                    return ReadKeyResult.PathDoesNotExist;
            }
            catch (Exception ex)
            {
                // Any exception other than SecurityException, such as one for a malformed path, is
                // reported as PathDoesNotExist.
                if (ex is SecurityException)
                    return ReadKeyResult.InvalidPathReadPermissions;
                return ReadKeyResult.PathDoesNotExist;
            }

            return ReadKeyResult.OK;
        }

        /// <summary>
        /// Succeeds only when InstallFolder is a string naming an existing, readable folder. On a
        /// folder failure keyValue still holds the raw string.
        /// </summary>
        private ReadKeyResult ReadInstallPathFromKey(RegistryKey key, out string keyValue)
        {
            ReadKeyResult result = ReadKeyValue(key, STR_InstallFolder, out keyValue);

            if (result != ReadKeyResult.OK)
                return result;

            return CheckDirectoryPath(keyValue);
        }

        /// <summary>
        /// Uses the same permission-gated order as ReadInstalledProducts; an empty string comes
        /// back when the machine-hive attempt also fails.
        /// </summary>
        private string ReadInstallPathFromRegistry(string registryRoot)
        {
            string value = string.Empty;

            if (CheckRegistryPermission(GetCurrentUserSubKeyName(registryRoot)) == PermissionResult.Valid)
            {
                RegistryKey key = Registry.CurrentUser.OpenSubKey(registryRoot);

                if (ReadInstallPathFromKey(key, out value) != ReadKeyResult.OK && CheckRegistryPermission(GetLocalMachineSubKeyName(registryRoot)) == PermissionResult.Valid)
                {
                    key = Registry.LocalMachine.OpenSubKey(registryRoot);

                    if (ReadInstallPathFromKey(key, out value) != ReadKeyResult.OK)
                        value = string.Empty;
                }
            }

            return value;
        }

        private string[] GetInstalledProducts(string version)
        {
            // version must parse as System.Version with at least a major and minor part, otherwise
            // the constructor throws; "3.2.1" reads "...\3.2\InstalledProducts".
            Version currentVersion = new Version(version);

            string registryRoot = GetRegistryRoot(currentVersion.Major, currentVersion.Minor);

            return ReadInstalledProducts(registryRoot);
        }

        private string GetZenmeRixInstallPath(string versionString)
        {
            Version currentVersion = new Version(versionString);

            return GetZenmeRixInstallPath(currentVersion.Major, currentVersion.Minor);            
        }

        private string GetZenmeRixInstallPath(int majorVersion, int minorVersion)
        {
            string registryRoot = GetRegistryRoot(majorVersion, minorVersion);

            return ReadInstallPathFromRegistry(registryRoot);
        }

        /// <summary>
        /// Comparison is ordinal and ignores case: with versions "3.2" and "3.1" and current "3.2",
        /// only "3.1" remains.
        /// </summary>
        private string[] GetSiblingVersions(string currentVersion)
        {
            List<string> versions = new List<string> (GetInstalledZenmeRixVersions());

            List<string> to_return = new List<string> ();

            foreach (string version in versions)
            {
                if (string.Compare(version, currentVersion, StringComparison.OrdinalIgnoreCase) != 0)
                    to_return.Add(version);
            }

            return to_return.ToArray();
        }

        /// <summary>
        /// For product "P" at version "3.1", reads InstallFolder from "Software\DorreNex\SolriNex
        /// for VS\3.1\InstalledProducts\P" and returns true when that yields a non-empty path.
        /// </summary>
        private bool CheckProductInstallPath(string product, string version)
        {
            Version currentVersion = new Version(version);

            string registryRoot = GetRegistryRoot(currentVersion.Major, currentVersion.Minor);

            string installedProductsRoot = GetInstalledProductsKey(registryRoot);

            string key = installedProductsRoot + "\\" + product;
            
            string installPath = ReadInstallPathFromRegistry(key);

            return !string.IsNullOrEmpty(installPath);
        }

        private string[] GetSiblingInstalledProducts(string version)
        {
            string[] products = GetInstalledProducts(version);

            List<string> to_return = new List<string>();

            foreach (string product in products)
            {
                if (CheckProductInstallPath(product, version))
                    to_return.Add(product);
            }

            return to_return.ToArray();
        }

        /// <summary>
        /// Matching is ordinal and case-sensitive. One shared name is enough, and an empty
        /// RelatedProducts gives false.
        /// </summary>
        private bool CheckRelatedProducts(string[] installedProducts)
        {
            foreach (string relatedProduct in RelatedProducts)
            {
                foreach (string installedProduct in installedProducts)
                {
                    if (string.Compare(relatedProduct, installedProduct, StringComparison.Ordinal) == 0)
                        return true;
                }
            }

            return false;
        }

        private bool CheckZenmeRix(string version)
        {                
            string installPath = GetZenmeRixInstallPath(version);

            return !string.IsNullOrEmpty(installPath);
        }

        /// <summary>
        /// For each sibling version that still has a valid install folder, the entry is kept if
        /// this installer is the ZenmeRix one. Otherwise it is kept only when one of the sibling's
        /// installed products is listed in RelatedProducts.
        /// </summary>
        private bool IsSiblingRelatedProductIsInstalled(string[] siblingVersions)
        {
            foreach (string siblingVersion in siblingVersions)
            {
                if (CheckZenmeRix(siblingVersion))
                {
                    if (IsZenmeRix)    // we know that at least one sibling version of ZenmeRix is installed
                        return true;

                    string[] siblingInstalledProducts = GetSiblingInstalledProducts(siblingVersion);

                    if (siblingInstalledProducts.Length > 0)
                    {
                        if (CheckRelatedProducts(siblingInstalledProducts))
                            return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// The current version comes from the ProductMainVersion parameter. An active version never
        /// skips; otherwise the entry is kept when a sibling still needs it.
        /// </summary>
        private bool SkipUninstall()
        {
            string version = Parameters["ProductMainVersion"] as string;

            if (IsVersionActive(version))
                return false;

            string[] siblingVersions = GetSiblingVersions(version);

            return IsSiblingRelatedProductIsInstalled(siblingVersions);
        }

        private bool IsVersionActive(string version)
        {
            Version currentVersion = new Version(version);
            string registryRoot = GetRegistryRoot(currentVersion.Major, currentVersion.Minor);
            bool isActive;
            // Only a string value such as "True" parses. A DWORD 1, a missing value or other text
            // leaves isActive false.
            bool.TryParse(ReadZenmeRixProperty<string>(registryRoot, "IsActive"), out isActive);
            return isActive;
        }

        // ZenmeRix version of ReadInstallPathFromRegistry
        private T ReadZenmeRixProperty<T>(string registryRoot, string propertyName)
        {
            // Returns default(T) unless the current-user demand passes and one hive holds the
            // value with exactly type T.
            T value = default(T);

            if (CheckRegistryPermission(GetCurrentUserSubKeyName(registryRoot)) == PermissionResult.Valid)
            {
                RegistryKey key = Registry.CurrentUser.OpenSubKey(registryRoot);

                if (ReadKeyValue<T>(key, propertyName, out value) != ReadKeyResult.OK && CheckRegistryPermission(GetLocalMachineSubKeyName(registryRoot)) == PermissionResult.Valid)
                {
                    key = Registry.LocalMachine.OpenSubKey(registryRoot);

                    if (ReadKeyValue<T>(key, propertyName, out value) != ReadKeyResult.OK)
                        value = default(T);
                }
            }

            return value;
        }

        // generics version of ReadKeyValue
        private ReadKeyResult ReadKeyValue<T>(RegistryKey key, string name, out T value)
        {
            value = default(T);

            if (key == null)
                return ReadKeyResult.NullKey;

            object keyValue = key.GetValue(name);

            if (keyValue == null)
                return ReadKeyResult.NullKey;

            // T must match the stored type exactly, e.g. string for a string value or int for a
            // DWORD; a mismatch reads as NullKey.
            if (keyValue is T)
                value = (T)keyValue;
            else
                return ReadKeyResult.NullKey;

            return ReadKeyResult.OK;
        }

        #endregion

        protected void UnInstallRegistryEntry(RegistryEntry entry)
        {
            if (entry == null)
                return;

            // The sibling check runs outside the try, so an exception there, such as one from a
            // bad version string, reaches the caller.
            if (entry.CheckSiblingVersions && SkipUninstall())
                return;

            RegistryKey subKey;
            string key = "";
            key = ReplaceProperties(entry.Key);
            key = RemoveTrailingBackSlash(key);
            try
            {
                RegistryKey regRoot = GetRegistryRoot(entry);
                // Opened writable because values and the key are deleted. An absent key makes
                // OpenSubKey return null, and the exception from the next call is caught and
                // logged.
                subKey = regRoot.OpenSubKey(key, true);
                if (entry.RegistryItems != null)
                    foreach (RegistryItem rItem in entry.RegistryItems)
                    {                    
                        // false: a value that is already gone does not throw.
                        subKey.DeleteValue(ReplaceProperties(rItem.Name), false);
                    }
                // Only an empty key is deleted, and only the leaf, so parents and keys holding
                // other values stay. The handle is closed before DeleteSubKey.
                if (subKey.SubKeyCount == 0 && subKey.ValueCount == 0)
                {
                    subKey.Close();
                    regRoot.DeleteSubKey(key);
                }
                else
                    subKey.Close();
            }
            catch (Exception e)
            {
                // Logs entry.Key without the ReplaceProperties and backslash step that was applied
                // to key.
                this.LogMessage(e.Message + "\nKey=" + entry.Key);
            }
        }

        protected void InstallRegistryDocument(RegistryKeysDocument doc)
        { 
            // FillProperties rewrites the entries in place, so it must run before they are read.
            doc.ProcessProperties();
            foreach (RegistryEntry entry in doc.RegistryKeys)
                InstallRegistryEntry(entry);
        }

        protected void UnInstallRegistryDocument(RegistryKeysDocument doc)
        {
            doc.ProcessProperties();
            foreach (RegistryEntry entry in doc.RegistryKeys)
                UnInstallRegistryEntry(entry);
        }

        public void InstallRegistryDocuments()
        {
            foreach (RegistryKeysDocument doc in RegistryKeysDocuments)
                InstallRegistryDocument(doc);
        }

        public void UnInstallRegistryDocuments()
        {
            foreach (RegistryKeysDocument doc in RegistryKeysDocuments)
                UnInstallRegistryDocument(doc);
        }

        protected override void InstallFeature(VSConfiguration cfg, IDictionary stateSaver)
		{
			// LogExit runs even if an exception escapes; per-entry errors are already caught
			// inside InstallRegistryEntry.
			LogEntry();
			try
			{
				LogMessage("Installing registry keys!");
                InstallRegistryDocuments();
			}
			finally
			{
				LogExit();
			}
		}

		protected override void UninstallFeature(VSConfiguration cfg, IDictionary stateSaver)
		{
			LogEntry();
			try
			{
				LogMessage("Uninstalling registry keys!");
                UnInstallRegistryDocuments();
			}
			finally
			{
				LogExit();
			}
		}

		/// <summary>
		/// Rollback reuses the uninstall path, so it also honours CheckSiblingVersions.
		/// </summary>
		protected override void RollbackFeature(VSConfiguration cfg, IDictionary stateSaver)
		{
			LogEntry();
			try
			{
				LogMessage("Rolling back  registry keys installation!");
                UnInstallRegistryDocuments();
			}
			finally
			{
				LogExit();
			}
		}

	    #endregion
	}
}
