/*
 * Loads the types and members of a referenced assembly into the parser's element tree. It reads
 * them from a binary cache when it can, and otherwise reads the assembly's metadata. Load clears
 * the model and tries LoadFromCache, which accepts the cache only if the stored file info shows
 * the assembly is unchanged. Failing that, it opens a metadata scope from the assembly path or
 * from raw bytes and fills RootElements through a context. After a successful metadata read it
 * records the file's size and write time and saves the assembly; it then builds the root element
 * hash and sets _IsLoaded. LoadIfNeeded checks that flag under a lock on the instance to skip
 * repeat loads. Invalidate clears the flag only when the file on disk has changed, while Read and
 * Write move the same state to or from a named cache file.
 */
using System;
using System.Collections.Generic;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Common.Collections;
using DevExpress.SolriNex.Diagnostics.General;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix.MetaData;
using System.ComponentModel;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
   public class MetaDataAssemblyModel : AssemblyModelBase
   {
      /// <summary>
      /// Set at the end of every Load variant and cleared only by Invalidate; LoadIfNeeded and
      /// IsLoaded read it.
      /// </summary>
      private bool _IsLoaded;
      /// <summary>
      /// Path, size and last write time of the assembly as last read; a fresh instance has a null
      /// Path, which IsInfoNotStored treats as nothing stored yet.
      /// </summary>
      private AssemblyReferenceInfo _Info;
      private string[] _FriendAssemblyNames;
      private XmlNamespaces _XmlNamespaces;

      public MetaDataAssemblyModel(AssemblyReference assembly)
         : base(assembly)
      {
         _Info = new AssemblyReferenceInfo();
      }

      private string GetAssemblyPath()
      {
         return AssemblyReferenceManager.Instance.GetAssemblyPath(Assembly);
      }

      /// <summary>
      /// Returns null when the assembly path is unknown or opening throws (the exception is
      /// logged); LoadFromMetaDataBaseWithoutOpen then returns false, so a null scope counts as a
      /// failed load.
      /// </summary>
      private IMetaDataScope OpenMetaDataScope(ScopeOptions options)
      {
         try
         {
            string assemblyPath = GetAssemblyPath();
            if (string.IsNullOrEmpty(assemblyPath))
               return null;

            return DevExpress.ZenmeRix.MetaData.ScopeManager.FromFile(assemblyPath, options);
         }
         catch (Exception e)
         {
            Log.SendException(e);
         }

         return null;
      }

      [EditorBrowsable(EditorBrowsableState.Never)]
      private IMetaDataScope OpenMetaDataScopeFromBytes(byte[] bytes, ScopeOptions options)
      {
         try
         {
            return DevExpress.ZenmeRix.MetaData.ScopeManager.FromBytes(bytes, options, null, false);
         }
         catch (Exception e)
         {
            Log.SendException(e);
         }

         return null;
      }

      /// <summary>
      /// The stream holds a count followed by that many elements; elements that read as null are
      /// skipped, so fewer than count may be added.
      /// </summary>
      private void ReadRootElements(LiteDataReader reader)
      {
         int count = reader.ReadInt32();
         for (int i = 0; i < count; i++)
         {
            IElement element = LiteMetaDataElement.Read(reader);
            if (element != null)
               RootElements.Add(element);
         }
      }

      /// <summary>
      /// Any exception while reading the cache is logged and returns false, so Load falls back to
      /// reading metadata instead of failing.
      /// </summary>
      private bool LoadFromCache()
      {
         SolutionElement solution = Solution;
         if (solution == null)
            return false;

         string assemblyPath = GetAssemblyPath();
         if (string.IsNullOrEmpty(assemblyPath))
            return false;

         string cachePath = solution.GetAssemblyCachePath(assemblyPath);

         try
         {
            BinaryReader reader = CacheManager.GetReader();

            AssemblyReferenceInfo info;
            // Also false when the stored info says the file changed since the cache was written,
            // so a stale cache is never used.
            if (!CanLoadFromCache(reader, CacheManager, assemblyPath, out info))
               return false;

            _Info = info;

            string[] máFriendAssemblyNames = null;
            XmlNamespaces máXmlNamespaces = null;
            IElementCollection máRootElements = null;

            CacheManager.ReadMetaDataAssemblyContent(reader, out máFriendAssemblyNames, out máXmlNamespaces, out máRootElements);

            _FriendAssemblyNames = máFriendAssemblyNames;
            _XmlNamespaces = máXmlNamespaces;

            // Root elements are replaced only when the cache supplied some; Load has already
            // cleared the model before this runs.
            if (máRootElements != null)
            {
               RootElements.Clear();
               RootElements.AddRange(máRootElements);
            }

            // Runs on both the cache and metadata paths so the loaded elements are also registered
            // in the node structure.
            AddElementsToNodes(RootElements);

            return true;
         }
         catch (Exception e)
         {
            Log.SendException(e);
            return false;
         }
      }

      private bool LoadFromMetaData()
      {
         ScopeOptions options = ScopeOptions.CollectDerivedHierarchy;
         return LoadFromMetaDataBase(options);
      }

      [EditorBrowsable(EditorBrowsableState.Never)]
      public bool LoadFromMetaDataBaseWithoutOpen(IMetaDataScope scope, ScopeOptions options)
      {
         if (scope == null)
            return false;

         try
         {
            _FriendAssemblyNames = scope.FriendAssemblyNames;
            _XmlNamespaces = scope.XmlNamespaces;

            MetaDataAssemblyContext context = new MetaDataAssemblyContext(scope);
            // Invalid types are loaded only when the LoadInternalElements bit is set;
            // LoadFromMetaData passes only CollectDerivedHierarchy, so there it is false.
            context.LoadInvalidTypes = (options & ScopeOptions.LoadInternalElements) == ScopeOptions.LoadInternalElements;

            context.Load(RootElements);

            AddElementsToNodes(RootElements);
         }
         catch (Exception e)
         {
            Log.SendException(e);
            return false;
         }
         finally
         {
            // The scope is closed whether loading succeeded or threw, so it is never left open
            // after this call. Its metadata is kept: the framework types signatures share across
            // scopes may be read from it until the parse ends.
            scope.Close();
         }

         return true;
      }

      public bool LoadFromMetaDataBase(ScopeOptions options)
      {
         IMetaDataScope scope = OpenMetaDataScope(options);
         return LoadFromMetaDataBaseWithoutOpen(scope, options);
      }

      [EditorBrowsable(EditorBrowsableState.Never)]
      public bool LoadFromMetaDataBase(byte[] bytes, ScopeOptions options)
      {
         IMetaDataScope scope = OpenMetaDataScopeFromBytes(bytes, options);
         return LoadFromMetaDataBaseWithoutOpen(scope, options);
      }

      /// <summary>
      /// An unknown path reports no change, so Invalidate then leaves the model loaded.
      /// </summary>
      private bool AssemblyWasChanged()
      {
         string assemblyPath = GetAssemblyPath();
         if (string.IsNullOrEmpty(assemblyPath))
            return false;

         return _Info.WasChanged(assemblyPath);
      }

      /// <summary>
      /// Replaces _Info with the current file length and last write time; a later WasChanged
      /// compares against these, e.g. a rebuilt assembly with a new write time makes the cache
      /// stale.
      /// </summary>
      private void StoreAssemblyInfo()
      {
         string assemblyPath = GetAssemblyPath();
         if (string.IsNullOrEmpty(assemblyPath))
            return;

         _Info = new AssemblyReferenceInfo();

         FileInfo file = new FileInfo(assemblyPath);
         _Info.Path = assemblyPath;
         _Info.LastFileSize = file.Length;
         _Info.LastWriteTime = file.LastWriteTime;
      }

      private bool IsInfoNotStored()
      {
         return _Info.Path == null;
      }

      /// <summary>
      /// Any exception while reading the stored info is swallowed and treated as not loadable.
      /// </summary>
      private bool CanLoadFromCache(BinaryReader reader, MetaDataCacheManager manager, string assemblyPath, out AssemblyReferenceInfo info)
      {
         info = null;
         if (reader == null)
            return false;

         if (manager == null)
            return false;

         try
         {
            info = manager.ReadInfo(reader);
            if (info == null)
               return false;

            return !info.WasChanged(assemblyPath);
         }
         catch
         {
         }

         return false;
      }

      internal void WriteMembers(ICachedMemberType type, LiteMemberElementCollection membersList)
      {
         if (CacheManager == null)
            return;

         CacheManager.WriteMembers(type, membersList);
      }

      /// <summary>
      /// The metadata model never completes or builds elements on demand: completion always reports
      /// success and BuildNewElement returns null.
      /// </summary>
      protected override bool CompleteElement(IElement element, string fullName)
      {
         return true;
      }

      protected override IElement BuildNewElement(IElementCollection collector, string fullName, bool caseSensitive)
      {
         return null;
      }

      /// <summary>
      /// Returns an empty string when there is no owning solution or no assembly path.
      /// </summary>
      protected override string GetCachePath()
      {
         SolutionElement solution = Solution;
         if (solution == null)
            return string.Empty;

         string assemblyPath = GetAssemblyPath();
         if (string.IsNullOrEmpty(assemblyPath))
            return string.Empty;

         return solution.GetAssemblyCachePath(assemblyPath);
      }

      /// <summary>
      /// Load locks the same object again; C# locks are re-entrant on the same thread, so the
      /// nesting does not deadlock.
      /// </summary>
      public override void LoadIfNeeded()
      {
         lock(this)
         {
            if (_IsLoaded)
               return;

            Load();
         }
      }

      [EditorBrowsable(EditorBrowsableState.Never)]
      public override void LoadIfNeeded(DevExpress.ZenmeRix.MetaData.ScopeOptions options)
      {
         // Null bytes make Load read metadata from the assembly file path.
         LoadIfNeeded(null, options);
      }

      [EditorBrowsable(EditorBrowsableState.Never)]
      public void LoadIfNeeded(byte[] bytes, DevExpress.ZenmeRix.MetaData.ScopeOptions options)
      {
         lock(this)
         {
            if (_IsLoaded)
               return;

            Load(bytes, options);
         }
      }

      public override void Load()
      {
         lock(this)
         {
            Clear();

            bool loadedFromCache = LoadFromCache();
            if (!loadedFromCache)
            {
               bool loadedFromMetaData = LoadFromMetaData();
               // Info is stored after a successful metadata read so the next session's cache check
               // has a baseline, then the solution's reference manager saves the assembly.
               if (loadedFromMetaData)
               {
                  StoreAssemblyInfo();

                  SolutionElement solution = Solution;
                  AssemblyReferenceManager.Instance.SaveAssembly(solution, Assembly);
               }
            }

            BuildRootElementsHash();
            _IsLoaded = true;
         }
      }

      [EditorBrowsable(EditorBrowsableState.Never)]
      public void Load(ScopeOptions options)
      {
        Load(null, options);
      }

      /// <summary>
      /// Unlike Load, this takes no lock, does not clear the model, skips the cache and does not
      /// store file info or save the assembly; it only fills from the given scope and marks the
      /// model loaded.
      /// </summary>
      [EditorBrowsable(EditorBrowsableState.Never)]
      public void LoadWithoutOpen(DevExpress.ZenmeRix.MetaData.IMetaDataScope scope, ScopeOptions options)
      {
        if (scope == null)
          return;

        LoadFromMetaDataBaseWithoutOpen(scope, options);

        BuildRootElementsHash();
        _IsLoaded = true;
      }

      public void Load(byte[] bytes, ScopeOptions options)
      {
         lock(this)
         {
            Clear();

            bool loadedFromCache = LoadFromCache();
            if (!loadedFromCache)
            {
               bool loadedFromMetaData;
               // Without bytes the scope is opened from the assembly's file path; with bytes it is
               // opened from memory.
               if (bytes == null)
               {
                  loadedFromMetaData = LoadFromMetaDataBase(options);
               }
               else
               {
                  loadedFromMetaData = LoadFromMetaDataBase(bytes, options);
               }

               if (loadedFromMetaData)
               {
                  StoreAssemblyInfo();

                  SolutionElement solution = Solution;
                  AssemblyReferenceManager.Instance.SaveAssembly(solution, Assembly);
               }
            }

            BuildRootElementsHash();
            _IsLoaded = true;
         }
      }

      /// <summary>
      /// The change check runs before the lock; only when the file changed is the flag cleared and
      /// the model handed to the parse worker thread.
      /// </summary>
      public override void Invalidate()
      {
         bool assemblyHasChanged = AssemblyWasChanged();
         if (!assemblyHasChanged)
            return;

         lock(this)
         {
            _IsLoaded = false;
            ParseWorkerThread.Instance.AddReference(this);
         }
      }

      [EditorBrowsable(EditorBrowsableState.Never)]
      public void CloseCache()
      {
         CacheManager.Close();
      }

      /// <summary>
      /// Points the cache manager at the given file and replaces info, friend names, namespaces and
      /// root elements. Exceptions are swallowed, so a failure can leave only some fields assigned;
      /// this neither marks the model loaded nor builds the hash.
      /// </summary>
      public void Read(string file)
      {
         lock(this)
         {
            try
            {
               AssemblyReferenceInfo info = null;
               string[] máFriendAssemblyNames = null;
               XmlNamespaces máXmlNamespaces = null;
               IElementCollection máRootElements = null;

               CacheManager.UpdateStoragePath( file );
               CacheManager.ReadMetaDataAssembly(out info, out máFriendAssemblyNames, out máXmlNamespaces, out máRootElements);

               _Info = info;
               _FriendAssemblyNames = máFriendAssemblyNames;
               _XmlNamespaces = máXmlNamespaces;

               if (máRootElements != null)
               {
                  RootElements.Clear();
                  RootElements.AddRange(máRootElements);
               }
            }
            catch
            {
            }
         }
      }

      public void Write(string file)
      {
         lock(this)
         {
            try
            {
               // File info is captured first if none is stored, so the written cache carries a
               // baseline for later change checks.
               if (IsInfoNotStored())
                  StoreAssemblyInfo();

               CacheManager.UpdateStoragePath( file );
               CacheManager.WriteMetaDataAssembly(_Info, _FriendAssemblyNames, _XmlNamespaces, RootElements);
            }
            catch
            {
            }
         }
      }

      protected override bool IsLoaded
      { 
         get
         {
            return _IsLoaded; 
         }
      }

      /// <summary>
      /// Null when there is no assembly reference or its parent is not a SolutionElement;
      /// LoadFromCache and GetCachePath then give up.
      /// </summary>
      public override SolutionElement Solution
      {
         get
         {
            AssemblyReference assembly = Assembly;
            if (assembly != null)
               return assembly.Parent as SolutionElement;

            return null;
         }
      }

      /// <summary>
      /// Null until a metadata load, cache load or Read assigns it.
      /// </summary>
      public override string[] FriendAssemblyNames
      {
         get
         {
            return _FriendAssemblyNames;
         }
      }

      public override XmlNamespaces XmlNamespaces
      {
         get
         {
            return _XmlNamespaces;
         }
      }
   }
}
