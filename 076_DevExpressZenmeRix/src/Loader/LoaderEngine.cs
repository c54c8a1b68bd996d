/*
 * Discovers plug-in assemblies in several directories and keeps them in separate collections:
 * product modules, system, regular, community and community system. Each assembly is loaded at
 * start-up, on idle or on demand, according to profiles cached in XML settings files. The
 * constructor reads load options, loads product modules at once, restores cached profiles unless
 * the version changed, starts a settings-change watcher and scans the remaining directories;
 * StartUp must follow to load those collections. While an assembly is being profiled, the
 * Register* methods record its demandable items. Demand, DemandEvent and TriggerIdle later use the
 * demandable-item table, the event-listener map and the idle pass to load assemblies lazily.
 * UnloadAll writes the profiles back, unloads everything and stops the watcher, while a static
 * reference-counted storage object stays open across each of these phases.
 */
#region Using directives

using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Threading;
using System.Timers;
using System.Collections;
using System.Reflection;
using System.Security.Permissions;
using Microsoft.Win32;
using IOPath = System.IO.Path;
using Registry = Microsoft.Win32.Registry;
using System.Collections.Generic;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using ZenmeRixPaths = DevExpress.SolriNex.Common.ZenmeRixPaths;
using DevExpress.ZenmeRix.Win32;
using Log = DevExpress.ZenmeRix.Diagnostics.Loader.Log;
using ImageType = DevExpress.ZenmeRix.Diagnostics.Loader.ImageType;

#endregion

namespace DevExpress.ZenmeRix.Loader
{
    using SolriNex = DevExpress.SolriNex.Core.SolriNex;

    /// <summary>
    /// Serves both as the loader engine and as the loader service, so one instance owns every
    /// plug-in collection and answers all demand and registration calls against them.
    /// </summary>
    public class LoaderEngine : ILoaderEngine, ILoaderService
    {
        /// <summary>
        /// Progress titles passed to LoadCollection, where each becomes both the feedback subtitle
        /// and the name of the log section for that collection pass.
        /// </summary>
        const string STR_LoadingProductModulePlugIns = "Loading product module plug-ins";
        const string STR_LoadingSystemPlugIns = "Loading system plug-ins";
        const string STR_LoadingPlugIns = "Loading plugins";
        const string STR_LoadingCommunityPlugIns = "Loading community plugins";
        const string STR_LoadingCommunitySystemPlugIns = "Loading community system plugins";
        /// <summary>
        /// Only files directly in a scanned directory match, because Directory.GetFiles is called
        /// without a recursive search option.
        /// </summary>
        const string STR_AssemblyPattern = "*.dll";

        /// <summary>
        /// Used as the registry value name and also as the key in the "Overrides" section of the
        /// loader options storage, so the same setting can come from three places.
        /// </summary>
        const string REG_LoadDXPlugInsOnly = "LoadDXPlugInsOnly";
        const string CATEGORY_Loader = "Loader";
        const string PAGENAME_Options = "Options";
        /// <summary>
        /// Name and interval handed to the SystemEventThread that watches for settings changes and
        /// triggers OnFileChanged.
        /// </summary>
        const string STR_SysEventName = "SolriNexSettingsLoaderChangedEvent";
        const uint UINT_TimeOutInterval = 500;
        /// <summary>
        /// Page name of the shared DecoupledStorage that GetPlugInUserDataStorage opens for plug-in
        /// user data.
        /// </summary>
        const string STR_PlugInUserData = "PlugIn User Data";

        private IFeedback _Feedback;
        /// <summary>
        /// Gates TriggerIdle: set when a solution has been parsed, cleared when a solution is
        /// opened, so idle loading waits for each newly opened solution to finish parsing.
        /// </summary>
        private bool _SolutionParsed;
        private PlugInAssemblyCollection _ProductModuleAssemblies;
        private PlugInAssemblyCollection _SystemAssemblies;
        private PlugInAssemblyCollection _PlugInAssemblies;
        private PlugInAssemblyCollection _CommunityAssemblies;
        private PlugInAssemblyCollection _CommunitySystemAssemblies;
        /// <summary>
        /// These three collections are built with an empty source path and are never scanned or
        /// loaded by this class; they are only exposed through properties.
        /// </summary>
        private PlugInAssemblyCollection _EvaluationAssemblies;
        private PlugInAssemblyCollection _ExpiredAssemblies;
        private PlugInAssemblyCollection _FutureAssemblies;
        /// <summary>
        /// Together with _LoadedAssembly, decides the Profiling property that every Register*
        /// method checks.
        /// </summary>
        private PlugInAssembly _ProfilingAssembly;
        private PlugInAssembly _LoadedAssembly;
        private bool _LoadDXPlugInsOnly;
        /// <summary>
        /// Maps an event name to an ArrayList of PlugInAssembly objects that listen for it;
        /// DemandEvent removes a name after handling it once.
        /// </summary>
        private Hashtable _EventListeners = new Hashtable();
        /// <summary>
        /// True only while LoadCollection(collection) walks a collection; reset in its finally
        /// block even if a load throws.
        /// </summary>
        internal bool _LoadingCollection = false;

        /// <summary>
        /// Extra file paths read from the "Paths" section of the loader options storage and
        /// appended to the matching directory scan.
        /// </summary>
        private string[] _UserProductModulePlugInPaths;
        private string[] _UserSystemPlugInPaths;
        private string[] _UserPlugInPaths;
        private string[] _CommunityPlugInPaths;
        private string[] _CommunitySystemPlugInsPath;

        private SystemEventThread _SystemEventThread;
        /// <summary>
        /// Computed while the options are read; when true the constructor skips cached profiles so
        /// every assembly is profiled again.
        /// </summary>
        private bool _IsZenmeRixVersionNew;

        /// <summary>
        /// Shared by every caller through a reference count, so nested get/release pairs reuse one
        /// storage object instead of opening a new one each time.
        /// </summary>
        private static DecoupledStorage _PlugInUserDataStorage;
        private static int _PlugInUserDataStorageCount;

        public LoaderEngine(IFeedback feedback)
        {
            // Every Log.BeginUpdate/Enter pair in this class is closed by Exit/EndUpdate in a
            // finally block, so log nesting stays balanced when a load throws.
            Log.BeginUpdate();
            Log.Enter("Initializing loader engine...");
            try
            {
                _Feedback = feedback;
                // Must run before the collections are filled, because it sets the user path arrays
                // and the version flag that the later steps read.
                GetLoadOptions();

                _EvaluationAssemblies = new PlugInAssemblyCollection(this, string.Empty);
                _ExpiredAssemblies = new PlugInAssemblyCollection(this, string.Empty);
                _FutureAssemblies = new PlugInAssemblyCollection(this, string.Empty);

                ZenmeRixPaths corePaths = ZenmeRixPaths.GetInstance();
                _ProductModuleAssemblies = new PlugInAssemblyCollection(this, corePaths.ProductModulePlugInsPath);
                _SystemAssemblies = new PlugInAssemblyCollection(this, corePaths.SystemPlugInsPath);
                _PlugInAssemblies = new PlugInAssemblyCollection(this, corePaths.PlugInsPath);
                _CommunityAssemblies = new PlugInAssemblyCollection(this, corePaths.SeanceCommunityPlugInsPath);
                _CommunitySystemAssemblies = new PlugInAssemblyCollection(this, corePaths.SeanceCommunitySystemPath);

                // Product modules are discovered and loaded first, before
                // ProductManager.Initialize and before any profiles are read, so they are always
                // loaded from the directory and never from a cached profile.
                GetProductModules();
                LoadCollection(STR_LoadingProductModulePlugIns, _ProductModuleAssemblies);
                ProductManager.Initialize();

                // Profiles are read before the directory scans below; the scans add only file
                // names not already in a collection, so assemblies restored from a profile are not
                // added twice.
                if (!_IsZenmeRixVersionNew)
                    LoadProfiles();
                else
                    Log.SendMsg("ZenmeRix version number has changed -- discarding old plug-in profiles");

                // The first access of SystemEventThread creates and starts the watcher thread;
                // OnFileChanged then runs marshalled through SolriNex.Synchronization.
                SystemEventThread.Event += new EventHandler(OnFileChanged);

                // Don't initialize menus until we're done profiling PlugIns. Yes, this is less efficient, but
                // who really cares? Profiling only happens once! Besides it keeps the core clean.
                SolriNex.Menus.InitializeToolBars();

                // Discovery order is system, regular, community system, then community; the two
                // community scans are skipped when their directory coincides with another
                // collection's directory.
                GetSystemPlugIns();
                GetPlugIns();
                GetCommunitySystemPlugins();
                GetCommunityPlugins();
            }
            finally
            {
                Log.Exit();
                Log.EndUpdate();
            }
        }

        #region Profiling

        /// <summary>
        /// Sources are applied in order of precedence: local machine registry, then current user
        /// registry, then the user override storage, each overwriting the value left by the one
        /// before.
        /// </summary>
        private void GetLoadOptions()
        {
            _LoadDXPlugInsOnly = false;

            string registryRoot = ZenmeRixPaths.GetInstance().RegistryRoot;
            ReadLocalMachineValues(registryRoot);
            ReadCurrentUserValues(registryRoot);
            ReadUserOverrides();
        }

        private void ReadCurrentUserValues(string registryRoot)
        {
            ReadRegistryValues(Registry.CurrentUser.OpenSubKey(registryRoot));
        }

        private void ReadLocalMachineValues(string registryRoot)
        {
            ReadRegistryValues(Registry.LocalMachine.OpenSubKey(registryRoot));
        }

        /// <summary>
        /// Only an int value counts: 1 sets the flag, any other int clears it, and a missing key or
        /// a value of another type leaves the previous value in place.
        /// </summary>
        private void ReadRegistryValues(RegistryKey key)
        {
            if(key == null)
                return;

            object lLoadDXPlugInsOnly = key.GetValue(REG_LoadDXPlugInsOnly);
            if ((lLoadDXPlugInsOnly != null) && (lLoadDXPlugInsOnly.GetType() == typeof(int)))
                if ((int)lLoadDXPlugInsOnly == 1)
                    _LoadDXPlugInsOnly = true;
                else
                    _LoadDXPlugInsOnly = false;
        }

        /// <summary>
        /// Reads the override flag using the registry result as its default, so a missing override
        /// keeps the registry setting.
        /// </summary>
        private void ReadUserOverrides()
        {
            using(DecoupledStorage storage = GetLoaderOptionsStorage())
            {
                _LoadDXPlugInsOnly = storage.ReadBoolean("Overrides", REG_LoadDXPlugInsOnly, _LoadDXPlugInsOnly);
                _UserProductModulePlugInPaths = storage.ReadStrings("Paths", "ProductModule", true);
                _UserSystemPlugInPaths = storage.ReadStrings("Paths", "System", true);
                _UserPlugInPaths = storage.ReadStrings("Paths", "PlugIns", true);
                _CommunityPlugInPaths = storage.ReadStrings("Paths", "CommunityPlugIns", true);
                _CommunitySystemPlugInsPath = storage.ReadStrings("Paths", "CommunitySystem", true);
                _IsZenmeRixVersionNew = IsZenmeRixVersionNew(storage);
            }
        }

        /// <summary>
        /// Each call opens a new storage object for the loader options page; callers dispose it
        /// with using.
        /// </summary>
        private DecoupledStorage GetLoaderOptionsStorage()
        {
            return new DecoupledStorage(CATEGORY_Loader, PAGENAME_Options);
        }

        private string GetZenmeRixVersion()
        {
            string version = DevExpress.ZenmeRix.AssemblyInfo.Version;
            return version.Substring(0, version.LastIndexOf('.'));
        }

        /// <summary>
        /// Any difference from the stored string counts as new, including a lower version.
        /// </summary>
        private bool IsZenmeRixVersionNew(DecoupledStorage storage)
        {
            string lastVersion = storage.ReadString("General", "LastZenmeRixVersion");
            string version = GetZenmeRixVersion();
            return (lastVersion != version);
        }

        /// <summary>
        /// Writes only when the stored version differs, so an unchanged version causes no write;
        /// called from UnloadAll so the next start-up trusts the profiles just stored.
        /// </summary>
        private void SaveZenmeRixVersion()
        {
            using (DecoupledStorage storage = GetLoaderOptionsStorage())
            {
                if (!IsZenmeRixVersionNew(storage))
                    return;
                string version = GetZenmeRixVersion();
                storage.WriteString("General", "LastZenmeRixVersion", version);
            }
        }

        /// <summary>
        /// Concatenates the two arrays in order, for example ["a.dll","b.dll"] and ["c.dll"] give
        /// ["a.dll","b.dll","c.dll"]; if either array is null the result is empty, so neither
        /// array's files are used.
        /// </summary>
        private string[] Combine(string[] array1, string[] array2)
        {
            if (array1 == null || array2 == null)
                return new string[0];

            string[] result = new string[array1.Length + array2.Length];
            Array.Copy(array1, result, array1.Length);
            Array.Copy(array2, 0, result, array1.Length, array2.Length);
            return result;
        }

        /// <summary>
        /// Adds one PlugInAssembly per file name not already in the collection, so repeated calls
        /// and duplicate names add nothing; an empty array returns before any logging.
        /// </summary>
        private void GetPlugInAssemblies(string[] fileNames, PlugInAssemblyCollection collection, bool freshInCollection)
        {
            if (fileNames.Length == 0)
                return;

            Log.Enter("GetPlugInAssemblies");
            try
            {
                for (int x = 0; x < fileNames.Length; x++)
                {
                    if (!collection.ContainsFileName(fileNames[x]))
                    {
                        Log.SendMsg("Adding plugin assembly for {0}", fileNames[x]);
                        PlugInAssembly assembly = new PlugInAssembly(this, fileNames[x]);
                        // FreshInCollection is only ever set to true here, so an assembly created
                        // with false keeps whatever default PlugInAssembly gives it.
                        if(freshInCollection)
                        {
                            assembly.FreshInCollection = freshInCollection;
                        }
                        collection.Add(assembly);
                    }
                }
            }
            finally
            {
                Log.Exit();
            }
        }

        private void GetProductModules()
        {
            GetPlugInCollection(_UserProductModulePlugInPaths, _ProductModuleAssemblies);
        }

        private void GetSystemPlugIns()
        {
            GetPlugInCollection(_UserSystemPlugInPaths, _SystemAssemblies);
        }

        private void GetPlugIns()
        {
            string[] filenames = GetPlugInsPaths();
            GetPlugInAssemblies(filenames, _PlugInAssemblies, false);
        }

        /// <summary>
        /// Skipped entirely when the community directory is shared with another collection, see
        /// CanLoadCommunityPlugIns.
        /// </summary>
        private void GetCommunityPlugins()
        {
            if (!CanLoadCommunityPlugIns())
                return;
            GetPlugInCollection(_CommunityPlugInPaths, _CommunityAssemblies);
        }
        private void GetCommunitySystemPlugins()
        {
            if (!CanLoadCommunitySystemPlugIns())
                return;
            GetPlugInCollection(_CommunitySystemPlugInsPath, _CommunitySystemAssemblies);
        }

        /// <summary>
        /// Scans the collection's own SourcePath and adds the user paths; a null user path array or
        /// a missing directory adds nothing, since Combine returns an empty array on null.
        /// </summary>
        private void GetPlugInCollection(string[] pluginPaths, PlugInAssemblyCollection assemblyCollection)
        {
            if (pluginPaths == null || assemblyCollection == null)
                return;

            string directoryContainingAssemblies = assemblyCollection.SourcePath;

            if (string.IsNullOrEmpty(directoryContainingAssemblies) || !Directory.Exists(directoryContainingAssemblies))
            {
                Log.SendMsg(string.Format("Directory: {0} doesn't exist.", directoryContainingAssemblies));
                return;
            }

            string[] filenames = Combine(Directory.GetFiles(directoryContainingAssemblies, STR_AssemblyPattern), pluginPaths);
            GetPlugInAssemblies(filenames, assemblyCollection, false);
        }

        /// <summary>
        /// Community plug-ins are refused when their directory equals, ignoring case, the regular,
        /// system or community system directory, so one directory is not loaded into two
        /// collections.
        /// </summary>
        private bool CanLoadCommunityPlugIns()
        {
            string communityPlugInsPath = _CommunityAssemblies.SourcePath;

            if (communityPlugInsPath.Equals(_PlugInAssemblies.SourcePath, StringComparison.OrdinalIgnoreCase))
                return false;

            if (communityPlugInsPath.Equals(_SystemAssemblies.SourcePath, StringComparison.OrdinalIgnoreCase))
                return false;

            if (communityPlugInsPath.Equals(_CommunitySystemAssemblies.SourcePath, StringComparison.OrdinalIgnoreCase))
                return false;

            return true;
        }

        /// <summary>
        /// Same rule for the community system directory, checked only against the regular and
        /// system directories.
        /// </summary>
        private bool CanLoadCommunitySystemPlugIns()
        {
            string communitySystemPath = _CommunitySystemAssemblies.SourcePath;

            if (communitySystemPath.Equals(_PlugInAssemblies.SourcePath, StringComparison.OrdinalIgnoreCase))
                return false;

            if (communitySystemPath.Equals(_SystemAssemblies.SourcePath, StringComparison.OrdinalIgnoreCase))
                return false;

            return true;
        }

        /// <summary>
        /// Storing and reloading community profiles compare the collection's source with
        /// ZenmeRixPaths.CommunityPlugInsPath, while the collection itself is built from
        /// SeanceCommunityPlugInsPath; profiles are written only when the two match.
        /// </summary>
        private bool CanUnLoadCommunityPlugIns()
        {
            return _CommunityAssemblies.SourcePath.Equals(ZenmeRixPaths.GetInstance().CommunityPlugInsPath, StringComparison.OrdinalIgnoreCase);
        }
        private bool CanUnLoadCommunitySystemPlugIns()
        {
            return _CommunitySystemAssemblies.SourcePath.Equals(ZenmeRixPaths.GetInstance().CommunitySystemPath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Keys are bare file names; the first full path seen for a name wins and later ones are
        /// ignored, with case handling taken from the dictionary's comparer.
        /// </summary>
        private static void AddPlugInFiles(Dictionary<string, string> plugIns, string[] files)
        {
            string file;
            foreach (string fullPath in files)
            {
                file = IOPath.GetFileName(fullPath);
                if (!plugIns.ContainsKey(file))
                    plugIns.Add(file, fullPath);
            }
        }

        /// <summary>
        /// A missing directory is logged and contributes no files.
        /// </summary>
        private static void AddPlugInFiles(Dictionary<string, string> plugIns, string path)
        {
            if (!Directory.Exists(path))
            {
                Log.SendMsg(string.Format("Directory: {0} doesn't exist.", path));
                return;
            }

            string[] files = Directory.GetFiles(path, STR_AssemblyPattern);
            AddPlugInFiles(plugIns, files);
        }

        /// <summary>
        /// The case-insensitive dictionary makes earlier sources win: if Foo.dll is in the core
        /// plug-ins directory and in a product directory, only the core path is returned; user
        /// paths come last and so never replace a directory file of the same name.
        /// </summary>
        private string[] GetPlugInsPaths()
        {
            Dictionary<string, string> plugIns = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            ZenmeRixPaths corePaths = ZenmeRixPaths.GetInstance();
            AddPlugInFiles(plugIns, corePaths.PlugInsPath);
            string[] supportedProducts = corePaths.GetInstalledProducts();

            foreach (string product in supportedProducts)
            {
                string productPath = corePaths.GetPlugInsPath(product);
                AddPlugInFiles(plugIns, productPath);
            }

            AddPlugInFiles(plugIns, _UserPlugInPaths);

            int count = plugIns.Values.Count;
            string[] result = new string[count];
            plugIns.Values.CopyTo(result, 0);
            return result;
        }

        /// <summary>
        /// Loads at most one assembly per call: the first one that is unloaded, set to OnIdle, not
        /// freshly added by a refresh, present at start-up and still on disk; returns it, or null
        /// when none qualifies.
        /// </summary>
        private PlugInAssembly IdleLoadPlugIn(PlugInAssemblyCollection collection)
        {
            if (collection.HasUnloadedPlugIns)
            {
                int i = 0;
                while (i < collection.Count)
                {
                    PlugInAssembly assembly = collection[i];
                    if ((!assembly.Loaded) && (assembly.ActiveLoadType == PlugInLoadType.OnIdle) && (!assembly.FreshInCollection) &&
                        (assembly.ExistOnStartUp) && (assembly.ExistsOnDisk))
                    {
                        Log.BeginUpdate();
                        Log.Enter(ImageType.Yellow, "Loading {0} on idle.", Path.GetFileNameWithoutExtension(assembly.FileName));
                        try
                        {
                            assembly.Load();
                        }
                        finally
                        {
                            Log.Exit();
                            Log.EndUpdate();
                        }
                        return assembly;
                    }
                    // The index advances only if the same assembly is still at position i, so if
                    // the collection changed during the step the new occupant of that slot is
                    // examined next.
                    if ((i < collection.Count) && (assembly == collection[i]))
                        i++;
                }
            }
            return null;
        }

        /// <summary>
        /// Profiles are always written to the settings write path under the Loader folder, which
        /// may differ from the preferred and install paths they are read from.
        /// </summary>
        private string GetStorageWritePath(string fileName)
        {
            return ZenmeRixPaths.GetInstance().GetSettingsWritePath(IOPath.Combine(CATEGORY_Loader, fileName));
        }

        /// <summary>
        /// Demands read and write permission on the target file's directory and creates it when
        /// absent, before any profile is written there.
        /// </summary>
        private void CreateDirectoryIfNeeded(string fileName)
        {
            string fullPath = Path.GetDirectoryName(fileName);
            new FileIOPermission(FileIOPermissionAccess.Read | FileIOPermissionAccess.Write, fullPath).Demand();
            if (!Directory.Exists(fullPath))
                Directory.CreateDirectory(fullPath);
        }

        /// <summary>
        /// Errors while reading are logged and swallowed; the out values then stay empty and fail
        /// the caller's version check.
        /// </summary>
        private void ReadVersionAndSourcePath(string fileName, out string version, out string sourcePath)
        {
            version = string.Empty;
            sourcePath = string.Empty;
            try
            {
                using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(stream);
                    try
                    {
                        // Disabling the resolver stops the reader from fetching external DTDs or
                        // entities while parsing the profile.
                        reader.XmlResolver = null;
                        reader.WhitespaceHandling = WhitespaceHandling.None;
                        reader.MoveToContent();
                        PlugInAssemblyCollection.ReadVersionAndSourcePath(reader, out version, out sourcePath);
                    }
                    finally
                    {
                        reader.Close();
                    }
                }
            }
            catch (Exception e)
            {
                Log.SendException(string.Format("Error reading from: {0}", fileName), e);
            }
        }

        /// <summary>
        /// Returns true only after the profile has been parsed into the collection; it returns
        /// false when the file is missing, its version differs from the one required, its recorded
        /// source path differs from the collection's or that directory no longer exists.
        /// </summary>
        private bool LoadProfilesFromFile(string fileName, PlugInAssemblyCollection collection)
        {
            try
            {
                new FileIOPermission(FileIOPermissionAccess.Read, fileName).Demand();
                if (!File.Exists(fileName))
                    return false;
                // All reading goes to a temporary copy of the profile, which the inner finally
                // deletes whether parsing succeeds or not.
                string lTempFileName = Path.GetTempFileName();
                new FileIOPermission(FileIOPermissionAccess.Write, lTempFileName).Demand();
                File.Copy(fileName, lTempFileName, true);
                try
                {
                    string lVersion, lSourcePath;
                    ReadVersionAndSourcePath(lTempFileName, out lVersion, out lSourcePath);
                    // Paths may change since last run, so reload plug-in list if settings directory has changed.
                    if ((lVersion != "1.82") || (!lSourcePath.Equals(collection.SourcePath, StringComparison.OrdinalIgnoreCase)) || (!Directory.Exists(lSourcePath)))
                        return false;

                    // The copy is read whole into a MemoryStream, so the XML reader never holds a
                    // file handle.
                    MemoryStream memStream = new MemoryStream(DevExpress.ZenmeRix.IO.FileUtilities.ReadFile(lTempFileName));
                    XmlTextReader reader = new XmlTextReader(memStream);
                    try
                    {
                        reader.XmlResolver = null;
                        reader.WhitespaceHandling = WhitespaceHandling.None;
                        reader.MoveToContent();
                        collection.LoadFromXml(reader);
                    }
                    finally
                    {
                        reader.Close();
                    }
                    return true;
                }
                finally
                {
                    File.Delete(lTempFileName);
                }
            }
            catch (Exception e)
            {
                Log.SendException(string.Format("An exception occurred while loading plug-in profiles from {0}. "
                    + "Plug-ins will be re-profiled...", fileName), e);
                // A failed parse may leave the collection partly filled, so it is cleared and the
                // caller falls back to the next location or to a fresh scan.
                collection.Clear();
                return false;
            }
        }

        /// <summary>
        /// The preferred settings directory is tried first and the install settings directory
        /// second; the second is read only when the first yields no valid profile.
        /// </summary>
        private void LoadProfiles(string fileName, PlugInAssemblyCollection collection)
        {
            ZenmeRixPaths corePaths = ZenmeRixPaths.GetInstance();
            string lRelativeFileName = IOPath.Combine(CATEGORY_Loader, fileName);
            // First, try preferred settings directory...
            string lFileName = IOPath.Combine(corePaths.SettingsPreferredPath, lRelativeFileName);
            if (LoadProfilesFromFile(lFileName, collection))
                return;
            // Next, try install settings directory...
            lFileName = IOPath.Combine(corePaths.SettingsInstallPath, lRelativeFileName);
            if (LoadProfilesFromFile(lFileName, collection))
                return;
            // ... and finally, settle for no profiles...
            Log.SendWarning("Could not find valid version of {0}. Creating new file...", fileName);
        }

        /// <summary>
        /// Keeps the shared user data storage open across all four profile reads; each community
        /// profile is read only when that collection may be loaded.
        /// </summary>
        private void LoadProfiles()
        {
            HighResolutionTimer lTimer = new HighResolutionTimer(true);
            GetPlugInUserDataStorage();
            try
            {
                LoadProfiles("system-plugin-profiles.xml", _SystemAssemblies);
                if (CanLoadCommunitySystemPlugIns())
                    LoadProfiles("community-system-profiles.xml", _CommunitySystemAssemblies);
                LoadProfiles("plugin-profiles.xml", _PlugInAssemblies);
                if (CanLoadCommunityPlugIns())
                    LoadProfiles("community-plugin-profiles.xml", _CommunityAssemblies);
            }
            finally
            {
                ReleasePlugInUserDataStorage();
                lTimer.Stop();
                Log.SendMsg(ImageType.Yellow, "Profiles loaded: {0} seconds.", lTimer.Duration.ToString("0.######"));
            }
        }

        /// <summary>
        /// Any failure is logged and swallowed, so one unwritable profile does not stop the
        /// remaining collections from being stored.
        /// </summary>
        private void StoreProfiles(string fileName, PlugInAssemblyCollection collection)
        {
            try
            {
                string path = GetStorageWritePath(fileName);
                CreateDirectoryIfNeeded(path);

                new FileIOPermission(FileIOPermissionAccess.Write, path).Demand();

                // The document is built in memory as Unicode and written to disk in one call after
                // Flush, so the target file is only touched once the XML is complete.
                XmlTextWriter writer = new XmlTextWriter(new MemoryStream(), Encoding.Unicode);
                try
                {
                    writer.Formatting = Formatting.Indented;

                    writer.WriteStartDocument();
                    collection.StoreToXml(writer);
                    writer.WriteEndDocument();

                    writer.Flush();
                    DevExpress.ZenmeRix.IO.FileUtilities.WriteFile(path, writer.BaseStream);
                }
                finally
                {
                    writer.Close();
                }
            }
            catch (Exception e)
            {
                Log.SendException(string.Format("An exception occurred while storing plug-in profiles to {0}.", fileName), e);
            }
        }

        /// <summary>
        /// System and regular profiles are always written; community profiles are written only when
        /// CanUnLoad* confirms the collection uses the default community directory.
        /// </summary>
        private void StoreProfiles()
        {
            HighResolutionTimer lTimer = new HighResolutionTimer(true);
            GetPlugInUserDataStorage();
            try
            {
                StoreProfiles("system-plugin-profiles.xml", _SystemAssemblies);
                StoreProfiles("plugin-profiles.xml", _PlugInAssemblies);
                if (CanUnLoadCommunityPlugIns())
                    StoreProfiles("community-plugin-profiles.xml", _CommunityAssemblies);
                if (CanUnLoadCommunitySystemPlugIns())
                    StoreProfiles("community-system-profiles.xml", _CommunitySystemAssemblies);
            }
            finally
            {
                ReleasePlugInUserDataStorage();
                lTimer.Stop();
                Log.SendMsg(ImageType.Yellow, "Profiles stored: {0}", lTimer.Duration);
            }
        }

        private void LoadPlugInAssembly(ArrayList restrictedPlugIns, PlugInAssembly plugInAssembly, string fileName, ImageType imageType, string msg)
        {
            try
            {
                Log.BeginUpdate();
                Log.Enter(imageType, msg, fileName);
                // Load returns flags. Any result containing WasRestricted queues the assembly
                // for the second pass in LoadRestrictedPlugIns.
                if ((plugInAssembly.Load() & PlugInLoadResult.WasRestricted) == PlugInLoadResult.WasRestricted)
                {
                    restrictedPlugIns.Add(plugInAssembly);
                    Log.SendMsg(ImageType.Gold, "{0} has restrictions. Postponing load...", fileName);
                }
            }
            finally
            {
                Log.Exit();
                Log.EndUpdate();
            }
        }

        /// <summary>
        /// Wraps the actual walk with timing, a feedback subtitle and a reference to the shared
        /// user data storage, all undone in finally; returns the assemblies whose load was deferred
        /// because of restrictions.
        /// </summary>
        private PlugInAssembly[] LoadCollection(string message, PlugInAssemblyCollection collection)
        {
            HighResolutionTimer lTimer = new HighResolutionTimer(true);
            _Feedback.SubTitle = message;
            Log.BeginUpdate();
            Log.Enter(message);
            try
            {
                GetPlugInUserDataStorage();
                return LoadCollection(collection);
            }
            finally
            {
                lTimer.Stop();
                Log.Exit("{0} - {1}", message, lTimer);
                Log.EndUpdate();
                ReleasePlugInUserDataStorage();
                _Feedback.ClearSubTitle();
            }
        }

        /// <summary>
        /// Decides per assembly in a fixed order: skip if loaded, load at once if it needs
        /// profiling or changed on disk, defer if it has restrictions, otherwise act on its load
        /// type.
        /// </summary>
        private PlugInAssembly[] LoadCollection(PlugInAssemblyCollection collection)
        {
            _LoadingCollection = true;
            try
            {
                ArrayList lRestrictedPlugIns = new ArrayList();
                int i = 0;
                while (i < collection.Count)
                {
                    // Progress is one-based: the first of five assemblies reports 1 of 5.
                    _Feedback.UpdateProgress(i + 1, collection.Count);
                    PlugInAssembly lPlugInAssembly = collection[i];
                    string fileName = Path.GetFileNameWithoutExtension(lPlugInAssembly.FileName);
                    _Feedback.Message = fileName + "...";
                    if (lPlugInAssembly.Loaded)
                    {
                        Log.SendMsg(ImageType.Magenta, "{0} is already loaded.", fileName);
                        if ((i < collection.Count) && (lPlugInAssembly == collection[i]))
                            i++;
                        continue;
                    }

                    // Assemblies without a valid profile or whose file changed must be loaded now,
                    // because loading is when their demandable items get recorded.
                    if (lPlugInAssembly.NeedsProfiling || lPlugInAssembly.AssemblyChanged)
                    {
                        LoadPlugInAssembly(lRestrictedPlugIns, lPlugInAssembly, fileName, ImageType.Blue,
                            "{0} has changed on disk. Loading and profiling...");
                        if ((i < collection.Count) && (lPlugInAssembly == collection[i]))
                            i++;
                        continue;
                    }

                    // Restricted assemblies are not loaded here; they are returned so the caller
                    // can load them after ProductManager.Initialize.
                    if (lPlugInAssembly.HasRestrictions)
                    {
                        Log.SendMsg(ImageType.Gold, "{0} has restrictions. Postponing load...", fileName);
                        lRestrictedPlugIns.Add(lPlugInAssembly);
                    }
                    else
                        switch (lPlugInAssembly.ActiveLoadType)
                        {
                            case PlugInLoadType.AtStartUp:
                                LoadPlugInAssembly(lRestrictedPlugIns, lPlugInAssembly, fileName, ImageType.Green,
                                    "{0} loads at start up. Loading...");
                                break;
                            case PlugInLoadType.OnIdle:
                                Log.SendMsg(ImageType.Red, "{0} loads on idle. Waiting for idle...", fileName);
                                break;
                            case PlugInLoadType.OnDemand:
                                Log.SendMsg(ImageType.Yellow, "{0} loads on demand. Waiting for demand...", fileName);
                                break;
                        }
                    // Same guarded advance as in IdleLoadPlugIn, so an assembly whose handling
                    // changed the collection does not cause the next one to be skipped.
                    if ((i < collection.Count) && (lPlugInAssembly == collection[i]))
                        i++;
                }
                _Feedback.ClearMessage();
                _Feedback.ClearProgress();
                return (PlugInAssembly[])lRestrictedPlugIns.ToArray(typeof(PlugInAssembly));
            }
            finally
            {
                _LoadingCollection = false;
            }
        }

        /// <summary>
        /// Unloads each assembly in index order over the count captured before the loop, then
        /// empties the collection; the collection object itself stays in use.
        /// </summary>
        public void UnloadCollection(PlugInAssemblyCollection collection)
        {
            HighResolutionTimer lTimer = new HighResolutionTimer(true);
            try
            {
                for (int i = collection.Count, x = 0; x < i; x++)
                    collection[x].Unload();
                collection.Clear();
            }
            finally
            {
                lTimer.Stop();
            }
        }

        /// <summary>
        /// ForceAssemblyLoad runs before IsRestricted is read, so the restriction check sees the
        /// assembly's state after that call; assemblies still restricted are logged and left
        /// unloaded.
        /// </summary>
        private void LoadRestrictedPlugIns(ArrayList restrictedPlugIns)
        {
            foreach (PlugInAssembly assembly in restrictedPlugIns)
            {
                string fileName = Path.GetFileNameWithoutExtension(assembly.FileName);
                assembly.ForceAssemblyLoad();
                if (assembly.IsRestricted)
                    Log.SendMsg(ImageType.Red, "{0} is restricted and cannot be registered.", fileName);
                else
                {
                    Log.BeginUpdate();
                    Log.Enter(ImageType.Magenta, "Loading {0}...", fileName);
                    try
                    {
                        assembly.Load();
                    }
                    finally
                    {
                        Log.Exit();
                        Log.EndUpdate();
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Runs when the watched settings event fires and reloads every options page only when at
        /// least one profile file actually applied changes.
        /// </summary>
        private void OnFileChanged(Object Sender, EventArgs arg)
        {
            GetPlugInUserDataStorage();
            try
            {
                if (ReLoadOptions(false))
                    SolriNex.Options.ReloadAll();
            }
            finally 
            {
                ReleasePlugInUserDataStorage();
            }
        }

        /// <summary>
        /// Reads only the preferred settings directory, unlike LoadProfiles; when
        /// addAssemblyToCollection is true and the collection is not flagged ReloadNeeded it
        /// returns false without touching the disk.
        /// </summary>
        private bool ReLoadSomeOptionsFromProfiles(string lFileName, PlugInAssemblyCollection collection, bool addAssemblyToCollection)
        {
            bool result = false;
            if ((addAssemblyToCollection) && (!collection.ReloadNeeded))
                return result;

            ZenmeRixPaths corePaths = ZenmeRixPaths.GetInstance();
            string lRelativeFileName = IOPath.Combine(CATEGORY_Loader, lFileName);
            // First, try preferred settings directory...
            string lFullFileName = IOPath.Combine(corePaths.SettingsPreferredPath, lRelativeFileName);
            try
            {
                new FileIOPermission(FileIOPermissionAccess.Read, lFullFileName).Demand();
                if (!File.Exists(lFullFileName))
                    return result;
                string lTempFileName = Path.GetTempFileName();
                new FileIOPermission(FileIOPermissionAccess.Write, lTempFileName).Demand();
                File.Copy(lFullFileName, lTempFileName, true);
                try
                {
                    string lVersion, lSourcePath;
                    ReadVersionAndSourcePath(lTempFileName, out lVersion, out lSourcePath);
                    // Paths may change since last run, so reload plug-in list if settings directory has changed.
                    if ((lVersion != "1.82")
                        || (!lSourcePath.Equals(collection.SourcePath, StringComparison.OrdinalIgnoreCase))
                        || (!Directory.Exists(lSourcePath)))
                        return result;

                    MemoryStream memStream = new MemoryStream(DevExpress.ZenmeRix.IO.FileUtilities.ReadFile(lTempFileName));
                    XmlTextReader reader = new XmlTextReader(memStream);
                    try
                    {
                        reader.XmlResolver = null;
                        reader.WhitespaceHandling = WhitespaceHandling.None;
                        reader.MoveToContent();
                        result = collection.ReLoadSomeOptionsFromXml(reader, addAssemblyToCollection);
                    }
                    finally
                    {
                        reader.Close();
                    }
                    return result;
                }
                finally
                {
                    File.Delete(lTempFileName);
                }
            }
            catch (Exception e)
            {
                Log.SendException(string.Format("An exception occurred while loading plug-in profiles from {0}. "
                    + "Plug-ins will be re-profiled...", lFileName), e);
                // As in LoadProfilesFromFile, a failed read clears the collection, so its
                // assemblies have to be discovered and profiled again.
                collection.Clear();
                return false;
            }
        }

        /// <summary>
        /// Returns files from the collection's directory plus the user paths whose names are not
        /// yet in the collection; a missing directory or a null user path array yields an empty
        /// array.
        /// </summary>
        private string[] GetNewAssemblies(PlugInAssemblyCollection assemblyCollection, string[] plugInPaths)
        {
            ArrayList usefulPlugInPaths = new ArrayList();
            string assemblySourcePath = assemblyCollection.SourcePath;

            if (string.IsNullOrEmpty(assemblySourcePath) || !Directory.Exists(assemblySourcePath))
                return new string[0];

            string[] paths = Combine(Directory.GetFiles(assemblySourcePath, STR_AssemblyPattern), plugInPaths);

            foreach (string path in paths)
                if (!assemblyCollection.ContainsFileName(path))
                    usefulPlugInPaths.Add(path);

            return usefulPlugInPaths.ToArray(typeof(string)) as string[];
        }

        /// <summary>
        /// Resolves an item through the assembly's file location; a null assembly or empty name
        /// gives null.
        /// </summary>
        private DemandableItem GetDemandableItem(Assembly assembly, string name, DemandType demandType)
        {
            if (assembly == null || String.IsNullOrEmpty(name))
                return null;
            return GetDemandableItem(assembly.Location, name, demandType);
        }

        /// <summary>
        /// Returns null for empty arguments or when no collection holds the named file; otherwise
        /// indexes the plug-in's own demandable items by type and name.
        /// </summary>
        private DemandableItem GetDemandableItem(string assemblyFileName, string name, DemandType demandType)
        {
            if (String.IsNullOrEmpty(assemblyFileName) || String.IsNullOrEmpty(name))
                return null;

            PlugInAssembly plugInAssembly = FindPlugInAssembly(assemblyFileName);
            if (plugInAssembly == null)
                return null;

            return plugInAssembly.DemandableItems[demandType, name];
        }

        #region Internal APIs
        #region Data access

        /// <summary>
        /// Reference-counted open: only the first of nested calls creates the storage, for example
        /// Get, Get, Release, Release creates it once and disposes it on the second Release.
        /// </summary>
        internal static DecoupledStorage GetPlugInUserDataStorage()
        {
            _PlugInUserDataStorageCount++;
            if (_PlugInUserDataStorageCount == 1)
                _PlugInUserDataStorage = new DecoupledStorage(CATEGORY_Loader, STR_PlugInUserData);
            return _PlugInUserDataStorage;
        }

        /// <summary>
        /// Disposal happens when the count reaches zero, and the count is clamped there so extra
        /// releases never drive it negative.
        /// </summary>
        internal static void ReleasePlugInUserDataStorage()
        {
            _PlugInUserDataStorageCount--;
            if (_PlugInUserDataStorageCount <= 0)
            {
                _PlugInUserDataStorageCount = 0;
                _PlugInUserDataStorage.Dispose();
                _PlugInUserDataStorage = null;
            }
        }
        #endregion

        #region PlugIn management

        // Look in every path for a ZenmeRix plug-in
        internal static bool FindPlugIn(string fileName, out string fullPath)
        {
            // Checks the system, regular, community and community system directories in that order
            // and returns the first existing file; fullPath is null when none has it.
            ZenmeRixPaths corePaths = ZenmeRixPaths.GetInstance();
            fullPath = IOPath.Combine(corePaths.SystemPlugInsPath, fileName);
            if (File.Exists(fullPath))
                return true;

            fullPath = IOPath.Combine(corePaths.PlugInsPath, fileName);
            if (File.Exists(fullPath))
                return true;

            fullPath = IOPath.Combine(corePaths.SeanceCommunityPlugInsPath, fileName);
            if (File.Exists(fullPath))
                return true;

            fullPath = IOPath.Combine(corePaths.SeanceCommunitySystemPath, fileName);
            if (File.Exists(fullPath))
                return true;

            fullPath = null;
            return false;
        }

        /// <summary>
        /// These two setters drive Profiling: recording is on while an assembly is being profiled
        /// and no other assembly is marked as loaded.
        /// </summary>
        internal void SetProfilingAssembly(PlugInAssembly assembly)
        {
            _ProfilingAssembly = assembly;
        }

        internal void SetLoadedAssembly(PlugInAssembly assembly)
        {
            _LoadedAssembly = assembly;
        }
        #endregion

        /// <summary>
        /// The first listener for a name creates its list and, for an item whose exact type is
        /// DemandableEvent, makes sure its event group is set up; later listeners are appended
        /// without a duplicate check.
        /// </summary>
        internal void AddEventListener(DemandableItem demandableItem, PlugInAssembly assembly)
        {
            string name = demandableItem.Name;
            ArrayList assemblyPaths = _EventListeners[name] as ArrayList;
            if (assemblyPaths == null)
            {
                assemblyPaths = new ArrayList();
                _EventListeners.Add(name, assemblyPaths);
                if(demandableItem.GetType() == typeof(DemandableEvent))
                {
                    EventNexus.EnsureVSEventGroup(((DemandableEvent)demandableItem).EventGroup);
                }
            }
            assemblyPaths.Add(assembly);
        }

        private SystemEventThread SystemEventThread
        {
            get
            {
                // Created lazily on first access, with events marshalled through
                // SolriNex.Synchronization and started immediately; the constructor's first access
                // is what starts watching.
                if (_SystemEventThread == null)
                {
                    _SystemEventThread = new SystemEventThread(STR_SysEventName, UINT_TimeOutInterval);
                    _SystemEventThread.SynchronizingObject = SolriNex.Synchronization;
                    _SystemEventThread.EnableRaisingEvents = true;
                    _SystemEventThread.Start();
                }
                return _SystemEventThread;
            }
        }

        /// <summary>
        /// Internal accessors for the evaluation, expired and future collections that the explicit
        /// ILoaderEngine properties return.
        /// </summary>
        internal PlugInAssemblyCollection EvaluationAssemblies { get { return _EvaluationAssemblies; } }
        internal PlugInAssemblyCollection ExpiredAssemblies { get { return _ExpiredAssemblies; } }
        internal PlugInAssemblyCollection FutureAssemblies { get { return _FutureAssemblies; } }
        public bool LoadDXPlugInsOnly { get { return _LoadDXPlugInsOnly; } }

        #endregion

        #region Public APIs

        /// <summary>
        /// Subscribes to solution events before loading so the idle gate tracks solutions from now
        /// on, then loads the collections in the same order they were discovered.
        /// </summary>
        public void StartUp()
        {
            EventNexus.SolutionParsed += new EventHandler(EventNexus_SolutionParsed);
            EventNexus.SolutionOpened += new DefaultHandler(EventNexus_SolutionOpened);
            HighResolutionTimer lTimer = new HighResolutionTimer(true);
            GetPlugInUserDataStorage();
            try
            {
                ArrayList lRestrictedPlugIns = new ArrayList();
                lRestrictedPlugIns.AddRange(LoadCollection(STR_LoadingSystemPlugIns, _SystemAssemblies));
                if (CanLoadCommunitySystemPlugIns())
                    lRestrictedPlugIns.AddRange(LoadCollection(STR_LoadingCommunitySystemPlugIns, _CommunitySystemAssemblies));
                lRestrictedPlugIns.AddRange(LoadCollection(STR_LoadingPlugIns, _PlugInAssemblies));
                if (CanLoadCommunityPlugIns())
                    lRestrictedPlugIns.AddRange(LoadCollection(STR_LoadingCommunityPlugIns, _CommunityAssemblies));
                // Restricted assemblies from all four collections are loaded only after
                // ProductManager.Initialize, in one pass.
                ProductManager.Initialize();
                LoadRestrictedPlugIns(lRestrictedPlugIns);
            }
            finally
            {
                ReleasePlugInUserDataStorage();
                lTimer.Stop();
                Log.SendMsg(ImageType.Yellow, "Total plug-in load time: {0}", lTimer.Duration);
            }
        }

        /// <summary>
        /// Opening a solution pauses idle loading until that solution is parsed.
        /// </summary>
        private void EventNexus_SolutionOpened()
        {
            _SolutionParsed = false;
        }

        private void EventNexus_SolutionParsed(object sender, EventArgs e)
        {
            _SolutionParsed = true;
        }

        /// <summary>
        /// Unsubscribes first, then reloads on-disk profile options into collections flagged
        /// ReloadNeeded before StoreProfiles overwrites those files, so both are done while the
        /// shared storage is open.
        /// </summary>
        public void UnloadAll()
        {
            EventNexus.SolutionParsed -= new EventHandler(EventNexus_SolutionParsed);
            EventNexus.SolutionOpened -= new DefaultHandler(EventNexus_SolutionOpened);
            HighResolutionTimer lTimer = new HighResolutionTimer(true);
            GetPlugInUserDataStorage();
            ReLoadOptions(true);
            try
            {
                try
                {
                    StoreProfiles();
                    UnloadCollections();
                }
                finally
                {
                    ReleasePlugInUserDataStorage();
                }
                // Global demandable items are cleared only after every collection is unloaded, so
                // nothing can be demanded from an unloaded assembly through the table.
                DemandableItemTable.GlobalItems.Clear();
                SaveZenmeRixVersion();
                ProductManager.ClearStaticCollections();
            }
            finally
            {
                lTimer.Stop();
                // The watcher is stopped in finally, so it stops even if storing or unloading
                // throws.
                SystemEventThread.Stop();
                SystemEventThread.PulseEvent();
            }
        }
        
        /// <summary>
        /// Every profile file is tried even after one succeeds; the result is true if any of them
        /// applied changes, and the two community files are gated by the same checks StoreProfiles
        /// uses.
        /// </summary>
        private bool ReLoadOptions(bool addAssemblyToCollection)
        {
			bool result = false;
			if (ReLoadSomeOptionsFromProfiles("system-plugin-profiles.xml", _SystemAssemblies, addAssemblyToCollection))
				result = true;
			if (ReLoadSomeOptionsFromProfiles("plugin-profiles.xml", _PlugInAssemblies, addAssemblyToCollection))
				result = true;
			if (CanUnLoadCommunityPlugIns() && ReLoadSomeOptionsFromProfiles("community-plugin-profiles.xml", _CommunityAssemblies, addAssemblyToCollection))
				result = true;
			if (CanUnLoadCommunitySystemPlugIns() && ReLoadSomeOptionsFromProfiles("community-system-profiles.xml", _CommunitySystemAssemblies, addAssemblyToCollection))
				result = true;
            return result;
        }

        /// <summary>
        /// Unlike the other passes, this one also covers product modules, so every collection the
        /// constructor filled is emptied.
        /// </summary>
        private void UnloadCollections()
        {
            UnloadCollection(_ProductModuleAssemblies);
            UnloadCollection(_SystemAssemblies);
            UnloadCollection(_PlugInAssemblies);
            UnloadCollection(_CommunityAssemblies);
            UnloadCollection(_CommunitySystemAssemblies);
        }

        /// <summary>
        /// Every Register* method records nothing unless Profiling is true, so registrations made
        /// outside a profiling load are ignored.
        /// </summary>
        public void RegisterDemandableItem(DemandType type, string name)
        {
            if(!(Profiling))
                return;
            // The item is added to the assembly currently being profiled, which ties each
            // registration to the assembly whose load made the call.
            _ProfilingAssembly.DemandableItems.Add(type, name);
            Log.SendMsg("{0} registered: {1}", type, name);
        }

        public void RegisterAction(DevExpress.SolriNex.Core.Action action)
        {
            if(!(Profiling))
                return;
            _ProfilingAssembly.DemandableItems.Add(new DemandableAction(_ProfilingAssembly, action));
            Log.SendMsg("Action registered: {0}", action.ActionName);
        }

        public void RegisterEvent(string name)
        {
            if(!(Profiling))
                return;
            _ProfilingAssembly.DemandableItems.Add(new DemandableEvent(_ProfilingAssembly, DemandType.Event, name));
            Log.SendMsg("Event registered: {0}", name);
        }

        public void RegisterEvent(string eventName, string eventGroup)
        {
            if(!(Profiling))
                return;
            _ProfilingAssembly.DemandableItems.Add(new DemandableEvent(_ProfilingAssembly, DemandType.Event, eventName, eventGroup));
            Log.SendMsg("Event registered: {0}, Event Group is: {1}", eventName, eventGroup);
        }

        public void RegisterOptionsPage(OptionsPageType pageType)
        {
            if(!(Profiling))
                return;
            _ProfilingAssembly.DemandableItems.Add(new DemandableOptionsPage(_ProfilingAssembly, pageType));
            Log.SendMsg("OptionsPage registered: {0}", pageType.FullName);
        }

        public void RegisterViewPane(ViewPaneType paneType)
        {
            if(!(Profiling))
                return;
            _ProfilingAssembly.DemandableItems.Add(new DemandableViewPane(_ProfilingAssembly, paneType));
            Log.SendMsg("ViewPane registered: {0}", paneType.PaneID);
        }

        public void RegisterPlugInExtension(PlugInExtension extension)
        {
            if (!(Profiling))
                return;
            _ProfilingAssembly.DemandableItems.Add(new DemandablePlugInExtension(_ProfilingAssembly, extension));
            Log.SendMsg("PlugInExtension registered: {0}", extension.FullName);
        }

        public void RegisterTextCommand(TextCommand textCommand)
        {
            if(!(Profiling))
                return;
            _ProfilingAssembly.DemandableItems.Add(new DemandableTextCommand(_ProfilingAssembly, textCommand));
            Log.SendMsg("TextCommand registered: {0}", textCommand.CommandName);
        }

        public void RegisterToolWindow(ToolWindow window)
        {
            if(!Profiling)
                return;
            _ProfilingAssembly.DemandableItems.Add(new DemandableToolWindow(_ProfilingAssembly, window));
            Log.SendMsg("ToolWindow registered: {0}", window.Guid.ToString("B"));
        }

		/// <summary>
		/// Returns ActionMissing when the global table lacks the item, LoadRestricted when its
		/// assembly is unloaded and the item does not trigger loading, and Available otherwise,
		/// loading the assembly first if needed.
		/// </summary>
		public DemandResult Demand(DemandType type, string name)
        {
            if (!DemandableItemTable.GlobalItems.Contains(type, name))
                return DemandResult.ActionMissing;

            DemandableItem item = DemandableItemTable.GlobalItems[type, name];
            PlugInAssembly assembly = item.Assembly;
			if (!assembly.Loaded)
			{
				if (!item.TriggersLoad)
					return DemandResult.LoadRestricted;
				Log.BeginUpdate();
				Log.Enter(ImageType.White, "Demand loading {0}...", Path.GetFileNameWithoutExtension(assembly.FileName));
				try
				{
					Log.SendStackTrace("Stack trace that led to load");
					assembly.Load();
				}
				finally
				{
					Log.Exit();
					Log.EndUpdate();
				}
			}
            return DemandResult.Available;
        }

        /// <summary>
        /// A null argument or an already loaded assembly does nothing.
        /// </summary>
        public void ForcedAssemblyLoad(IPlugInAssembly lPlugInAssembly)
        {
			if (lPlugInAssembly == null)
				return;
			if (!lPlugInAssembly.Loaded)
			{
				Log.BeginUpdate();
				Log.Enter(ImageType.White, "forced assembly loading {0}...", Path.GetFileNameWithoutExtension(lPlugInAssembly.FileName));
				try
				{
					Log.SendStackTrace("Stack trace that led to load");
					// LoadAbility is switched to AsNeeded only for this load and then set back to
					// its earlier value, so the override does not outlast the call.
					LoadAbilityType lOriginalLoadAbility = lPlugInAssembly.LoadAbility;
					lPlugInAssembly.LoadAbility = LoadAbilityType.AsNeeded;
					lPlugInAssembly.Load();
					lPlugInAssembly.LoadAbility = lOriginalLoadAbility;
				}
				finally
				{
					Log.Exit();
					Log.EndUpdate();
				}
			}
        }

		/// <summary>
		/// Returns LoadRestricted only when no listeners are registered at all; an unknown name
		/// still yields Available.
		/// </summary>
		public DemandResult DemandEvent(string name)
		{
			if (_EventListeners.Count == 0)
				return DemandResult.LoadRestricted;
			ArrayList lEntries = _EventListeners[name] as ArrayList;
			if (lEntries != null)
				foreach (PlugInAssembly assembly in lEntries)
					if (!assembly.Loaded && (assembly.LoadAbility == LoadAbilityType.AsNeeded))
					{
						Log.BeginUpdate();
						Log.Enter(ImageType.White, "Demand loading {0} due \"{1}\" event...", 
							Path.GetFileNameWithoutExtension(assembly.FileName), name);
						try
						{
							assembly.Load();
						}
						finally
						{
							Log.Exit();
							Log.EndUpdate();
						}
					}
			// The name is removed after its listeners are handled, so later demands for the same
			// event skip this loop; listeners that were not AsNeeded are dropped with it.
			_EventListeners.Remove(name);
			return DemandResult.Available;
		}

        /// <summary>
        /// Convenience wrappers that forward to Demand with a fixed DemandType.
        /// </summary>
        public DemandResult DemandService(string name)
        {
            return Demand(DemandType.Service, name);
        }

        public DemandResult DemandTextCommand(string name)
        {
            return Demand(DemandType.TextCommand, name);
        }

        /// <summary>
        /// Tries collections in the order system, community system, regular, community, and stops
        /// at the first that loads something, so each idle call loads at most one assembly.
        /// </summary>
        public void TriggerIdle()
        {
            if (!_SolutionParsed)
                return;

            // Load one DXContrib or CR.* assembly
            PlugInAssembly lPlugInAssembly = IdleLoadPlugIn(_SystemAssemblies);
            if (lPlugInAssembly == null)
                lPlugInAssembly = IdleLoadPlugIn(_CommunitySystemAssemblies);
            if (lPlugInAssembly == null)
                lPlugInAssembly = IdleLoadPlugIn(_PlugInAssemblies);
            if (lPlugInAssembly == null)
                IdleLoadPlugIn(_CommunityAssemblies);
        }

        /// <summary>
        /// Looks up the file in the system, regular, community system and community collections in
        /// that order and returns the first match, or null; product modules are not searched.
        /// </summary>
        public PlugInAssembly FindPlugInAssembly(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return null;

            PlugInAssembly assembly = _SystemAssemblies[fileName];
            if (assembly != null)
                return assembly;

            assembly = _PlugInAssemblies[fileName];
            if (assembly != null)
                return assembly;

            assembly = _CommunitySystemAssemblies[fileName];
            if (assembly != null)
                return assembly;

            assembly = _CommunityAssemblies[fileName];
            return assembly;
        }

        /// <summary>
        /// True when an assembly is being profiled and either no assembly is marked loaded or the
        /// loaded one is the same; for example, profiling A with B marked loaded gives false.
        /// </summary>
        public bool Profiling
        {
            get { return (_ProfilingAssembly != null) && ((_LoadedAssembly == _ProfilingAssembly) || (_LoadedAssembly == null)); }
        }

		#endregion

        #region ILoaderEngine Members

        #region Properties
        
        /// <summary>
        /// Explicit interface members expose the internal collections through the read-only
        /// IPlugInAssemblyCollection view.
        /// </summary>
        IPlugInAssemblyCollection ILoaderEngine.EvaluationAssemblies
        {
            get { return this.EvaluationAssemblies; }
        }
        
        IPlugInAssemblyCollection ILoaderEngine.ExpiredAssemblies
        {
            get { return this.ExpiredAssemblies; }
        }
        
        IPlugInAssemblyCollection ILoaderEngine.FutureAssemblies
        {
            get { return this.FutureAssemblies; }
        }
        
        IPlugInAssemblyCollection ILoaderEngine.ProductModuleAssemblies
        {
            get { return _ProductModuleAssemblies; }
        }
        
        IPlugInAssemblyCollection ILoaderEngine.SystemPlugIns
        {
            get { return _SystemAssemblies; }
        }
        
        IPlugInAssemblyCollection ILoaderEngine.PlugIns
        {
            get { return _PlugInAssemblies; }
        }
        
        IPlugInAssemblyCollection ILoaderEngine.CommunityPlugIns
        {
            get { return _CommunityAssemblies; }
        }
        
        IPlugInAssemblyCollection ILoaderEngine.CommunitySystemAssemblies
        {
            get { return _CommunitySystemAssemblies; }
        }
        #endregion

        /// <summary>
        /// Adds newly found files to the system, regular and, where allowed, community collections,
        /// marked FreshInCollection so IdleLoadPlugIn skips them; nothing is loaded here and
        /// product modules are not refreshed.
        /// </summary>
        void ILoaderEngine.RefreshPluginAssemblyCollections()
        {
            string[] systemFiles = GetNewAssemblies(_SystemAssemblies, _UserSystemPlugInPaths);
            GetPlugInAssemblies(systemFiles, _SystemAssemblies, true);

            string[] pluginFiles = GetNewAssemblies(_PlugInAssemblies, _UserPlugInPaths);
            GetPlugInAssemblies(pluginFiles, _PlugInAssemblies, true);

            if (CanLoadCommunitySystemPlugIns())
            {
                string[] communitySystemFiles = GetNewAssemblies(_CommunitySystemAssemblies, _CommunitySystemPlugInsPath);
                GetPlugInAssemblies(communitySystemFiles, _CommunitySystemAssemblies, true);
            }

            if (CanLoadCommunityPlugIns())
            {
                string[] communityPluginFiles = GetNewAssemblies(_CommunityAssemblies, _CommunityPlugInPaths);
                GetPlugInAssemblies(communityPluginFiles, _CommunityAssemblies, true);
            }
        }

        /// <summary>
        /// Returns the four loadable collections in a fixed order matching StartUp's load order;
        /// product modules and the evaluation, expired and future collections are left out.
        /// </summary>
        IPlugInAssemblyCollection[] ILoaderEngine.GetPlugInsCollections()
        {
            IPlugInAssemblyCollection[] plugInsCollections = new IPlugInAssemblyCollection[4];

            plugInsCollections[0] = _SystemAssemblies;
            plugInsCollections[1] = _CommunitySystemAssemblies;
            plugInsCollections[2] = _PlugInAssemblies;
            plugInsCollections[3] = _CommunityAssemblies;

            return plugInsCollections;
        }
        #endregion
    }
}
