/*
 * Applies and removes registry values described by XML documents that subclasses provide, as one
 * installer feature. Install, uninstall and rollback each walk every document: they substitute its
 * properties, then either create keys and set typed values, or delete those values and drop keys
 * left empty. On uninstall, entries flagged CheckSiblingVersions are kept when two things hold.
 * The product's version must not be marked active, and another installed version must still have
 * an existing install folder and, unless IsZenmeRix is true, a related product. These lookups read
 * the product's own registry tree and demand read permission before each open.
 */
using System;
using System.IO;
using Microsoft.Win32;
using System.Collections;
using System.Collections.Generic;
using System.Security;
using System.Security.Permissions;

namespace DevExpress.ZenmeRix.Installer {
	public abstract class BaseRegistryKeysInstaller : BaseZenmeRixInstaller {
		private enum PermissionResult { 
			Valid,
			Invalid
		}
		private enum ReadKeyResult { 
			OK, NullKey, NullInstallPath,
			InvalidPathReadPermissions, PathDoesNotExist
		}

		/// <summary>
		/// Full key-name formats for RegistryPermission, which names keys together with their hive.
		/// They are used only for permission demands; the opens themselves use paths relative to
		/// Registry.CurrentUser or Registry.LocalMachine.
		/// </summary>
		private const string STR_LocalMachine = @"HKEY_LOCAL_MACHINE\{0}";
		private const string STR_RegistryRootBase = @"Software\DorreNex\SolriNex for VS";
		private const string STR_CurrentUser = @"HKEY_CURRENT_USER\{0}";
		private const string STR_VersionSpecifier = @"\{0}.{1}"; 
		private const string STR_InstalledProducts = "InstalledProducts";
		private const string STR_InstallFolder = "InstallFolder";					

		protected abstract RegistryKeysDocument[] RegistryKeysDocuments { get; }
		/// <summary>
		/// Product names that count as related when deciding to keep sibling entries; they are
		/// matched case-sensitively against InstalledProducts subkey names.
		/// </summary>
		protected abstract string[] RelatedProducts { get; }

		public BaseRegistryKeysInstaller()
		{
		}

		protected override string FeatureName
		{
			get
			{
				return "RegistryKeys";
			}
		} 

		/// <summary>
		/// When true, any other installed version whose install folder exists is enough to keep
		/// CheckSiblingVersions entries, without looking at its products.
		/// </summary>
		protected virtual bool IsZenmeRix
		{
			get
			{
				return false;
			}
		}

		#region Parsing

		/// <summary>
		/// Turns an item's text into the object handed to SetValue. With Integer, "42" becomes int
		/// 42, stored as a DWORD. Bool goes through bool.Parse, so only "true" or "false" in any
		/// case passes, and SetValue stores it as the string "True" or "False". Any other kind
		/// gives null, which SetValue rejects, so the caller's catch ends that entry.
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
		/// Strips one leading backslash, so "\Software\X" becomes "Software\X", a path relative to
		/// the hive root.
		/// </summary>
		private string RemoveTrailingBackSlash(string input)
		{
			if(input.StartsWith(@"\"))
				return input.Substring(1);
			return input;
		}

		/// <summary>
		/// Only the HKLM and HKCR spellings are recognised; any other RootKey, null included, falls
		/// back to HKEY_LOCAL_MACHINE.
		/// </summary>
		private RegistryKey GetRegistryRoot(RegistryEntry entry)
		{
			switch (entry.RootKey)
			{
				case "HKLM":
				case "HKEY_LOCAL_MACHINE":
					return Microsoft.Win32.Registry.LocalMachine;
				case "HKCR":
				case "HKEY_CLASSES_ROOT":
					return Microsoft.Win32.Registry.ClassesRoot;
			}
			return Microsoft.Win32.Registry.LocalMachine;
		}

		/// <summary>
		/// CreateSubKey creates the key and any missing parents, or opens it if present; each item
		/// value is then written, overwriting existing ones. An exception is logged with the key
		/// path and abandons only this entry, so the document's other entries are still installed.
		/// </summary>
		protected void InstallRegistryEntry(RegistryEntry entry)
		{			
			string lastKey = "";
			RegistryKey key;
			lastKey =  ReplaceProperties(entry.Key);
			lastKey = RemoveTrailingBackSlash(lastKey);
			try 
			{
				RegistryKey root = GetRegistryRoot(entry);
				key = root.CreateSubKey(lastKey);
				if(entry.RegistryItems != null)
				{
					foreach(RegistryItem item in entry.RegistryItems)
						key.SetValue(ReplaceProperties(item.Name), ConvertKeyType(ReplaceProperties(item.Value), item.Type));
				}
				key.Close();
			}
			catch(Exception exception)
			{
				LogMessage(exception.Message + "\nKey=" + lastKey);
			}
		}
		#endregion

		#region RegistryKeys
		private string GetLocalMachineSubKeyName(string registryRoot)
		{
			return string.Format(STR_LocalMachine, registryRoot);
		}

		private string GetCurrentUserSubKeyName(string registryRoot)
		{
			return string.Format(STR_CurrentUser, registryRoot);
		}

		/// <summary>
		/// A SecurityException from the demand becomes Invalid; any other exception propagates.
		/// </summary>
		private PermissionResult CheckRegistryPermission(string keyName)
		{
			return CheckRegistryPermission(System.Security.Permissions.RegistryPermissionAccess.Read, keyName);
		}

		private PermissionResult CheckRegistryPermission(RegistryPermissionAccess permission, string keyName)
		{
			try 
			{
				new RegistryPermission(permission, keyName).Demand();
			}
			catch(SecurityException) 
			{
				return PermissionResult.Invalid;
			}
			return PermissionResult.Valid;
		}

		#region Read Dx Core versions
		/// <summary>
		/// Each subkey under the product root is taken as a version name. HKEY_LOCAL_MACHINE wins
		/// when it has any; HKEY_CURRENT_USER is read only when the machine list is missing or
		/// empty, and if both are missing the result is an empty array.
		/// </summary>
		private string[] GetInstalledZenmeRixVersions()
		{
			if (CheckRegistryPermission(GetLocalMachineSubKeyName(STR_RegistryRootBase)) == PermissionResult.Valid)
			{
				RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(STR_RegistryRootBase);
				string[] result = key != null ? key.GetSubKeyNames() : null;
				if (result != null && result.Length > 0)
					return result;
			}

			if (CheckRegistryPermission(GetCurrentUserSubKeyName(STR_RegistryRootBase)) == PermissionResult.Valid)
			{
				RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(STR_RegistryRootBase);
				string[] result = key != null ? key.GetSubKeyNames() : null;
				if (result != null && result.Length > 0)
					return result;
			}

			return new string[] {};
		}

		/// <summary>
		/// Example: major 2, minor 3 gives the product root plus "\2.3".
		/// </summary>
		private string GetRegistryRoot(int majorVersion, int minorVersion)
		{
			return string.Format(STR_RegistryRootBase + STR_VersionSpecifier, majorVersion, minorVersion);
		}
		#endregion

		#region Read Installed Products

		private string GetInstalledProductsKey(string registryRoot)
		{
			return string.Concat(registryRoot, @"\", STR_InstalledProducts);
		}

		private ReadKeyResult ReadSubKeys(RegistryKey key, out string[] keys)
		{
			keys = new string[] {};
			if (key == null)
				return ReadKeyResult.NullKey;

			keys = key.GetSubKeyNames();
			return ReadKeyResult.OK;
		}

		/// <summary>
		/// A missing value, or one that is not a string (the 'as' cast gives null), reports
		/// NullKey.
		/// </summary>
		private ReadKeyResult ReadKeyValue(RegistryKey key, string name, out string value)
		{
			value = string.Empty;
			if (key == null)
				return ReadKeyResult.NullKey;

			value = key.GetValue(name) as string;
			if (value == null)
				return ReadKeyResult.NullKey;

			return ReadKeyResult.OK;
		}

		/// <summary>
		/// HKEY_CURRENT_USER is tried first. HKEY_LOCAL_MACHINE is tried only when the user-hive
		/// permission check passed but no key opened. The result is never null.
		/// </summary>
		private string[] ReadInstalledProducts(string registryRoot)
		{
			string[] result = new string[] { };

			string installedProductsKey = GetInstalledProductsKey(registryRoot);
			if (CheckRegistryPermission(GetCurrentUserSubKeyName(installedProductsKey)) == PermissionResult.Valid)
			{
				RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(installedProductsKey);
				if (ReadSubKeys(key, out result) != ReadKeyResult.OK)
					if (CheckRegistryPermission(GetLocalMachineSubKeyName(installedProductsKey)) == PermissionResult.Valid)
					{
						key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(installedProductsKey);
						if (ReadSubKeys(key, out result) != ReadKeyResult.OK)
							result = new string[] { };
					}
			}
			return result;
		}
		#endregion

		#region Product Installation
		/// <summary>
		/// A SecurityException from the file demand gives InvalidPathReadPermissions. Any other
		/// exception, such as for a relative or malformed path, counts as PathDoesNotExist.
		/// </summary>
		private static ReadKeyResult CheckDirectoryPath(string path)
		{
			try
			{
				new FileIOPermission(FileIOPermissionAccess.Read, path).Demand();

				if (!Directory.Exists(path))
					return ReadKeyResult.PathDoesNotExist;
			}
			catch (Exception exception)
			{
				if (exception is System.Security.SecurityException)
					return ReadKeyResult.InvalidPathReadPermissions;
				return ReadKeyResult.PathDoesNotExist;
			}

			return ReadKeyResult.OK;
		}

		private ReadKeyResult ReadInstallPathFromKey(RegistryKey key, out string keyValue)
		{
			ReadKeyResult result = ReadKeyValue(key, STR_InstallFolder, out keyValue);
			if (result != ReadKeyResult.OK)
				return result;

			return CheckDirectoryPath(keyValue);
		}

		/// <summary>
		/// Same user-then-machine order as ReadInstalledProducts; an empty result means the lookups
		/// failed.
		/// </summary>
		private string ReadInstallPathFromRegistry(string registryRoot)
		{
			string result = string.Empty;

			if (CheckRegistryPermission(GetCurrentUserSubKeyName(registryRoot)) == PermissionResult.Valid)
			{
				RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(registryRoot);
				if (ReadInstallPathFromKey(key, out result) != ReadKeyResult.OK)
					if (CheckRegistryPermission(GetLocalMachineSubKeyName(registryRoot)) == PermissionResult.Valid)
					{
						key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(registryRoot);
						if (ReadInstallPathFromKey(key, out result) != ReadKeyResult.OK)
							result = string.Empty;
					}
			}
			return result;
		}

		/// <summary>
		/// Only major.minor is kept, e.g. "1.1.5" gives "Software\DorreNex\SolriNex for VS\1.1". A
		/// version string that is not parseable throws.
		/// </summary>
		private string[] GetInstalledProducts(string version)
		{
			System.Version v = new System.Version(version);
			string regRootKey = GetRegistryRoot(v.Major, v.Minor);
			return ReadInstalledProducts(regRootKey);
		}

		private string GetZenmeRixInstallPath(string versionString)
		{
			System.Version v = new System.Version(versionString);
			return GetZenmeRixInstallPath(v.Major, v.Minor);
		}

		private string GetZenmeRixInstallPath(int majorVersion, int minorVersion)
		{
			return ReadInstallPathFromRegistry(GetRegistryRoot(majorVersion, minorVersion));
		}
		#endregion

		#region Sibling versions

		/// <summary>
		/// Versions are compared as whole strings, ordinal and case-insensitive, so current "1.1"
		/// excludes "1.1" but keeps "1.1.0".
		/// </summary>
		private string[] GetSiblingVersions(string currentVersion)
		{		
			List<string> installedVersions = new List<string>(GetInstalledZenmeRixVersions());
			List<string> result = new List<string>();
			foreach (string possibleSiblingVersion in installedVersions)
			{
				if (String.Compare(possibleSiblingVersion, currentVersion, StringComparison.OrdinalIgnoreCase) != 0)
					result.Add(possibleSiblingVersion);
			}
			return result.ToArray();
		}
		
		/// <summary>
		/// True when &lt;root&gt;\InstalledProducts\&lt;product&gt; has an InstallFolder value
		/// naming an existing folder.
		/// </summary>
		private bool CheckProductInstallPath(string product, string version)
		{
			System.Version v = new System.Version(version);
			string regRootKey = GetRegistryRoot(v.Major, v.Minor);
			string installedProductsKeyPath = GetInstalledProductsKey(regRootKey);

			string productInstallKeyPath = (installedProductsKeyPath + @"\" + product);
			string installPath = ReadInstallPathFromRegistry(productInstallKeyPath);
			
			return !string.IsNullOrEmpty(installPath);
		}

		private string[] GetSiblingInstalledProducts(string version)
		{
			string[] installedProducts = GetInstalledProducts(version);
			List<string> resultProducts = new List<string>();
			foreach (string product in installedProducts)
			{
				if (CheckProductInstallPath(product, version))
					resultProducts.Add(product);
			}
			return resultProducts.ToArray();
		}
		#endregion

		/// <summary>
		/// True when any RelatedProducts name equals any installed name exactly.
		/// </summary>
		private bool CheckRelatedProducts(string[] installedProducts)
		{
			foreach (string requiredProduct in RelatedProducts)
			{
				foreach (string installedProduct in installedProducts)
				{
					if (string.Compare(requiredProduct, installedProduct, StringComparison.Ordinal) == 0)
						return true;
				}
			}
			return false;
		}

		private bool CheckZenmeRix(string version)
		{
			string zenmeRixPath = GetZenmeRixInstallPath(version);
			return !string.IsNullOrEmpty(zenmeRixPath);
		}

		/// <summary>
		/// Returns true at the first sibling version whose own install folder exists and which
		/// IsZenmeRix accepts outright, or which has a valid installed product named in
		/// RelatedProducts. Siblings without an existing folder are skipped.
		/// </summary>
		private bool IsSiblingRelatedProductIsInstalled(string[] siblingVersions)
		{
			foreach (string siblingVersion in siblingVersions)
			{
				if (CheckZenmeRix(siblingVersion))
				{
					if (IsZenmeRix)
						return true;
					else
					{
						string[] siblingProducts = GetSiblingInstalledProducts(siblingVersion);
						if (siblingProducts.Length > 0)
							if (CheckRelatedProducts(siblingProducts))
								return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Parameters["ProductMainVersion"] must parse as a version; otherwise the exception leaves
		/// UnInstallRegistryEntry, because this check runs before its try block. An active version
		/// is never skipped.
		/// </summary>
		private bool SkipUninstall()
		{
			string version = Parameters["ProductMainVersion"] as string;
			if (IsVersionActive(version))
				return false;

			string[] siblingVersions = GetSiblingVersions(version);

			return IsSiblingRelatedProductIsInstalled(siblingVersions);
		}

		/// <summary>
		/// Only a string value parsing as a boolean counts, so a missing value, a DWORD or text
		/// such as "yes" all give false.
		/// </summary>
		private bool IsVersionActive(string version)
		{
			System.Version v = new System.Version(version);
			string registryRoot = GetRegistryRoot(v.Major, v.Minor);
			bool result;
			bool.TryParse(ReadZenmeRixProperty<string>(registryRoot, "IsActive"), out result);
			return result;
		}

		private T ReadZenmeRixProperty<T>(string registryRoot, string propertyName)
		{
			T result = default(T);
			if (CheckRegistryPermission(GetCurrentUserSubKeyName(registryRoot)) == PermissionResult.Valid)
			{
				RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(registryRoot);
				if (ReadKeyValue<T>(key, propertyName, out result) != ReadKeyResult.OK)
					if (CheckRegistryPermission(GetLocalMachineSubKeyName(registryRoot)) == PermissionResult.Valid)
					{
						key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(registryRoot);
						if (ReadKeyValue<T>(key, propertyName, out result) != ReadKeyResult.OK)
							result = default(T);
					}
			}
			return result;
		}

		/// <summary>
		/// The stored object must already be a T (DWORDs come back as int, strings as string); no
		/// conversion is tried, and a type mismatch reports NullKey.
		/// </summary>
		private ReadKeyResult ReadKeyValue<T>(RegistryKey key, string name, out T value)
		{
			value = default(T);
			if (key == null)
				return ReadKeyResult.NullKey;

			object val = key.GetValue(name);
			if (val == null)
				return ReadKeyResult.NullKey;

			if (val is T)
				value = (T)val;
			else
				return ReadKeyResult.NullKey;
			
			return ReadKeyResult.OK;
		}

		#endregion

		/// <summary>
		/// The key is opened writable. Each item's value is deleted without failing on values
		/// already gone, and the key itself is deleted only when it is left with no values and no
		/// subkeys; parent keys remain. A missing key opens as null, so the next access throws and
		/// is logged.
		/// </summary>
		protected void UnInstallRegistryEntry(RegistryEntry entry)
		{
			if (entry == null)
				return;

			if (entry.CheckSiblingVersions)
			{
				if (SkipUninstall())
					return;
			}

			RegistryKey key;
			string lastKey = "";
			lastKey = ReplaceProperties(entry.Key);
			lastKey = RemoveTrailingBackSlash(lastKey);
			try 
			{
				RegistryKey root = GetRegistryRoot(entry);
				key = root.OpenSubKey(lastKey, true);
				if (entry.RegistryItems != null)
				{
					foreach (RegistryItem item in entry.RegistryItems)
						key.DeleteValue(ReplaceProperties(item.Name), false);
				}
				if (key.SubKeyCount == 0 && key.ValueCount == 0)
				{
					key.Close();
					root.DeleteSubKey(lastKey);
				}
				else
					key.Close();
			}
			catch (Exception exception)
			{
				// Logs Key as the entry holds it, before ReplaceProperties and backslash
				// stripping.
				LogMessage(exception.Message + "\nKey=" + entry.Key);
			}
		}

		protected void InstallRegistryDocument(RegistryKeysDocument doc)
		{
			// Substitution rewrites the document's entries in place, so a later call on the same
			// document sees already-substituted text.
			doc.ProcessProperties();
			foreach (RegistryEntry registryKey in doc.RegistryKeys)
			{
				InstallRegistryEntry(registryKey);
			}
		}

		protected void UnInstallRegistryDocument(RegistryKeysDocument doc)
		{
			doc.ProcessProperties();
			foreach (RegistryEntry registryKey in doc.RegistryKeys)
			{
				UnInstallRegistryEntry(registryKey);
			}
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
		/// Rollback performs the same removal as uninstall, sibling-version check included.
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
	}
}
