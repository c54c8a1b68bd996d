/*
 * Turns differences between an earlier and a later syntax tree of a file into structure-changed
 * events raised through EventNexus, each carrying file name, level, change kind and visibility.
 * After each parse, a clone of the file's root is compared with the clone kept from that file's
 * previous parse. Around each cache update of a file other than the active document, a deep-cloned
 * snapshot taken before is compared with one taken after. After the solution is parsed, items the
 * cache manager returns as changed are compared with current snapshots, and before the solution
 * closes each project's items are serialized. FileName is shared state: every path sets it before
 * comparing, because OldNode, NewNode and each raised event read it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    public class SourceTreeMonitor : DevExpress.SolriNex.PlugInCore.StandardPlugIn
    {
        /// <summary>
        /// Per-file stores keyed by FileName: _NewNodes holds the root clone from the latest parse
        /// and _OldNodes the one from the parse before it; only the OldNode and NewNode properties
        /// read or write them.
        /// </summary>
        private Hashtable _NewNodes = new Hashtable();
        private Hashtable _OldNodes = new Hashtable();

        private string _FileName;
        public string FileName { get { return _FileName; } set { _FileName = value; } }

        /// <summary>
        /// Snapshot lists for the file being updated, taken before and after a cache update; both
        /// are set back to null once they have been compared.
        /// </summary>
        private NodeList _NewCacheElements;
        private NodeList _OldCacheElements;

        public SourceTreeMonitor()
        {
            InitializeComponent();
        }

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
            EventNexus.AfterParse += new AfterParseEventHandler(ehAfterParse);
            EventNexus.BeforeParse += new BeforeParseEventHandler(ehBeforeParse);
            EventNexus.AfterCacheElementUpdate += new AfterCacheElementUpdateEventHandler(ehAfterCacheElementUpdate);
            EventNexus.BeforeCacheElementUpdate += new BeforeCacheElementUpdateEventHandler(ehBeforeCacheElementUpdate);
            EventNexus.SolutionParsed += new EventHandler(ehSolutionParsed);
            EventNexus.BeforeSolutionClosing += new DefaultHandler(ehBeforeSolutionClosing);
        }

        /// <summary>
        /// Returns a deep clone of the active project's snapshot list for fileName, or
        /// NodeList.Empty when there is no active project, no source model or no list. The clone
        /// keeps the before-update copy from reflecting what the update then changes.
        /// </summary>
        private NodeList GetCacheElements(string fileName)
        {
            ProjectElement project = SolriNex.Source.ActiveProject;
            NodeList emptyNodes = NodeList.Empty;
            if (project == null)
            {
                return emptyNodes;
            }
            ProjectSourceModelCache cache = project.SourceModel;
            if (cache == null)
            {
                return emptyNodes;
            }
            IElementCollection files = cache.GetFileSnapshotListWithoutCacheSync(fileName);
            if (files == null)
            {
                return emptyNodes;
            }
            return files.DeepClone();
        }

        void ehBeforeCacheElementUpdate(CacheElementUpdateEventArgs ea)
        {
            // Only the Enabled option gates taking the snapshot; SolutionWide is checked later, in
            // the after-update handler.
            if (!CodeSmellEnginePlugIn.Options.Enabled)
            {
                return;
            }
            String fileName = ea.FileName;
            // The active document is left out of this path; only other files are snapshotted and
            // compared here.
            if (fileName != GetActiveDocumentName())
            {
                _OldCacheElements = GetCacheElements(fileName);
            }
        }

        void ehAfterCacheElementUpdate(CacheElementUpdateEventArgs ea)
        {
            if (!CodeSmellEnginePlugIn.Options.Enabled)
            {
                return;
            }
            if (!CodeSmellEnginePlugIn.Options.SolutionWide)
            {
                return;
            }
            String fileName = ea.FileName;
            if (fileName != GetActiveDocumentName())
            {
                // FileName must be set before CompareNodes, since each raised event takes its file
                // name from it.
                FileName = fileName;
                _NewCacheElements = GetCacheElements(fileName);
                CompareNodes(_OldCacheElements, _NewCacheElements);
                // Clearing both means an after-update with no preceding before-update finds a null
                // old list, and CompareNodes then raises nothing.
                _OldCacheElements = null;
                _NewCacheElements = null;
            }
        }

        public override void FinalizePlugIn()
        {
            // A new delegate built from the same instance method compares equal to the one added,
            // so each line detaches the handler attached in InitializePlugIn.
            EventNexus.AfterParse -= new AfterParseEventHandler(ehAfterParse);
            EventNexus.BeforeParse -= new BeforeParseEventHandler(ehBeforeParse);
            EventNexus.AfterCacheElementUpdate -= new AfterCacheElementUpdateEventHandler(ehAfterCacheElementUpdate);
            EventNexus.BeforeCacheElementUpdate -= new BeforeCacheElementUpdateEventHandler(ehBeforeCacheElementUpdate);
            EventNexus.SolutionParsed -= new EventHandler(ehSolutionParsed);
            EventNexus.BeforeSolutionClosing -= new DefaultHandler(ehBeforeSolutionClosing);
            base.FinalizePlugIn();
        }

        /// <summary>
        /// Picks the node to compare: null stays null, a SourceFile is used as is, and any other
        /// element is replaced by its enclosing namespace from GetParent. A null result makes
        /// ehAfterParse skip the comparison.
        /// </summary>
        private LanguageElement GetRootNode(LanguageElement parseResult)
        {
            if (parseResult == null)
            {
                return parseResult;
            }
            if (parseResult is SourceFile)
            {
                return parseResult;
            }
            return parseResult.GetParent(LanguageElementType.Namespace);
        }

        /// <summary>
        /// Falls back to an empty string when the documents service is absent, so any non-empty
        /// file name then counts as not active.
        /// </summary>
        private String GetActiveDocumentName()
        {
            if (SolriNex.Documents == null)
            {
                return String.Empty;
            }
            return SolriNex.Documents.ActiveFileName;
        }

        /// <summary>
        /// Builds the file-name-to-value map that SaveSolutionCache serializes for one project: a
        /// file the cache manager lists as unchanged keeps its stored bytes, any other file gets
        /// its current snapshot list, so values are byte[] or snapshot lists and are typed object.
        /// Dictionary.Add throws if two files in AllFiles share a Name.
        /// </summary>
        private Dictionary<string, object> GetProjectCacheItems(ProjectElement project)
        {
            Dictionary<string, object> items = new Dictionary<string, object>();

            CacheManager cacheManager = new CacheManager();
            ProjectSourceModelCache cache = project.SourceModel;

            Dictionary<string, byte[]> unchanged = cacheManager.LoadUnchangedItems(project.GetProjectRoot(), project.GetStorageBasePath());
            foreach (SourceFile file in project.AllFiles)
            {
                string fileName = file.Name;
                object value = null;
                if (unchanged.ContainsKey(fileName))
                {
                    value = unchanged[fileName];
                }
                else
                {
                    value = cache.GetFileSnapshotList(fileName);
                }
                items.Add(fileName, value);
            }
            return items;
        }

        /// <summary>
        /// Returns an empty string for a null project, otherwise the project's storage base path.
        /// </summary>
        private string GetProjectRoot(ProjectElement project)
        {
            if (project == null)
            {
                return String.Empty;
            }
            return project.GetStorageBasePath();
        }

        /// <summary>
        /// Writes one cache per project of the active solution, passing its project root and
        /// storage base path; misc projects are skipped.
        /// </summary>
        private void SaveSolutionCache()
        {
            CacheManager cacheManager = new CacheManager();
            SolutionElement solutionElement = SolriNex.Source.ActiveSolution;
            foreach (ProjectElement project in solutionElement.AllProjects)
            {
                if (project.IsMiscProject)
                {
                    continue;
                }
                cacheManager.SerializeCache(GetProjectCacheItems(project), project.GetProjectRoot(), project.GetStorageBasePath());
            }
        }

        void ehBeforeSolutionClosing()
        {
            // Runs only in solution-wide mode; the Enabled option is not checked on this path.
            if (!CodeSmellEnginePlugIn.Options.SolutionWide)
            {
                return;
            }
            SaveSolutionCache();
        }

        /// <summary>
        /// Returns null for a null project, otherwise the changed items the cache manager reads
        /// back for it, keyed by file name, which ehSolutionParsed compares with the current
        /// snapshots.
        /// </summary>
        private Dictionary<string, IElementCollection> GetChangedFiles(ProjectElement projectElement)
        {
            if (projectElement == null)
            {
                return null;
            }
            CacheManager cacheManager = new CacheManager();
            return cacheManager.DeserializeChangedItems(projectElement.GetProjectRoot(), projectElement.GetStorageBasePath());
        }

        /// <summary>
        /// Reads the current snapshot list for a file from the project's source model.
        /// </summary>
        private IElementCollection GetNodesForFile(ProjectElement projectElement, string fileName)
        {
            ProjectSourceModelCache cache = projectElement.SourceModel;
            return cache.GetFileSnapshotList(fileName);
        }

        void ehSolutionParsed(object sender, EventArgs e)
        {
            if (!CodeSmellEnginePlugIn.Options.SolutionWide)
            {
                return;
            }
            SolutionElement solutionElement = SolriNex.Source.ActiveSolution;
            foreach (ProjectElement project in solutionElement.AllProjects)
            {
                Dictionary<string, IElementCollection> changedFiles = GetChangedFiles(project);
                // A project with nothing stored as changed raises no events.
                if (changedFiles == null || changedFiles.Count == 0)
                {
                    continue;
                }
                foreach (KeyValuePair<string, IElementCollection> item in changedFiles)
                {
                    // FileName is set first so every event raised by this comparison carries this
                    // file's name.
                    FileName = item.Key;
                    IElementCollection nodes = GetNodesForFile(project, FileName);
                    // The stored value is treated as the earlier tree and the current snapshot as
                    // the later one.
                    CompareNodes(item.Value, nodes);
                }
            }
        }

        void ehAfterParse(AfterParseEventArgs ea)
        {
            if (!CodeSmellEnginePlugIn.Options.Enabled)
            {
                return;
            }
            if (!CodeSmellEnginePlugIn.Options.SolutionWide)
            {
                return;
            }
            // FileName selects which per-file entry OldNode and NewNode use, so it must be set
            // before either is touched.
            FileName = ea.FileName;
            LanguageElement root = GetRootNode(ea.ParseResult);
            if (root != null)
            {
                // A clone is stored rather than the live tree, so the next parse is compared
                // against a copy that the reparse has not changed.
                ElementCloneOptions options = new ElementCloneOptions();
                options.PerformParseBeforeClone = true;
                options.CloneUpToMembers = true;
                // Setting NewNode first moves the previous clone into OldNode, so the comparison
                // runs previous parse against current. Example: the first parse of A.cs stores
                // clone1 with OldNode null, so nothing is raised; the second parse moves clone1 to
                // OldNode, stores clone2 and compares clone1 with clone2.
                NewNode = root.Clone(options) as LanguageElement;
                CompareNodes(OldNode, NewNode);
            }
        }

        void ehBeforeParse(BeforeParseEventArgs ea)
        {
        }

        /// <summary>
        /// Returns the file node of the document's source model cache, or null when the document or
        /// its cache is null.
        /// </summary>
        private LanguageElement GetNewNode(TextDocument textDocument)
        {
            SourceModelCache cache = GetSourceModelCache(textDocument);
            if (cache == null)
            {
                return null;
            }
            return cache.FileNode;
        }

        /// <summary>
        /// Maps Addition to Add and Removal to Remove; elements, location and body changes, and any
        /// other kind, map to Mixed.
        /// </summary>
        private ChangeType GetChangeType(CodeDifference difference)
        {
            switch (difference.Difference)
            {
                case CodeDifferenceType.ElementsChange:
                case CodeDifferenceType.ElementLocationChange:
                case CodeDifferenceType.BodyChange:
                    return ChangeType.Mixed;
                case CodeDifferenceType.Addition:
                    return ChangeType.Add;
                case CodeDifferenceType.Removal:
                    return ChangeType.Remove;
                default:
                    return ChangeType.Mixed;
            }
        }

        /// <summary>
        /// True for class, struct and interface kinds, including their managed, value and interface
        /// variants; a null element gives false, which lets GetLevelType test a parent that may be
        /// missing.
        /// </summary>
        private bool IsType(IElement element)
        {
            if (element == null)
            {
                return false;
            }
            LanguageElementType elementType = element.ElementType;
            switch (elementType)
            {
                case LanguageElementType.Class:
                case LanguageElementType.Struct:
                case LanguageElementType.Interface:
                case LanguageElementType.ManagedClass:
                case LanguageElementType.ManagedStruct:
                case LanguageElementType.InterfaceClass:
                case LanguageElementType.InterfaceStruct:
                case LanguageElementType.ValueClass:
                case LanguageElementType.ValueStruct:
                    return true;
            }
            return false;
        }

        private bool IsMember(LanguageElementType elementType)
        {
            switch (elementType)
            {
                case LanguageElementType.Method:
                case LanguageElementType.Property:
                case LanguageElementType.Event:
                case LanguageElementType.Variable:
                case LanguageElementType.InitializedVariable:
                case LanguageElementType.Const:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Member kinds are checked before type kinds; a type whose parent is also a type is
        /// InnerType, otherwise OuterType, and every other element falls to Namespace. Example: a
        /// class declared directly in a namespace has a non-type parent, so it is OuterType, and a
        /// class declared inside it is InnerType.
        /// </summary>
        private LevelType GetLevelType(IElement element)
        {
            if (element == null)
            {
                return LevelType.Undef;
            }
            if (IsMember(element.ElementType))
            {
                return LevelType.Member;
            }
            if (IsType(element))
            {
                if (IsType(element.Parent))
                {
                    return LevelType.InnerType;
                }
                else
                {
                    return LevelType.OuterType;
                }
            }
            return LevelType.Namespace;
        }

        /// <summary>
        /// Elements and body changes give Undef whatever the element is; location changes,
        /// additions and removals take the level of difference.Element.
        /// </summary>
        private LevelType GetLevelType(CodeDifference difference)
        {
            switch (difference.Difference)
            {
                case CodeDifferenceType.ElementsChange:
                case CodeDifferenceType.BodyChange:
                    return LevelType.Undef;
            }
            return GetLevelType(difference.Element);
        }

        /// <summary>
        /// Returns None when the level is Undef or the element is not an IMemberElement, so
        /// elements and body changes never carry a visibility. ProtectedFriend maps to Protected,
        /// and any visibility not listed maps to None.
        /// </summary>
        private VisibilityType GetVisibilityType(CodeDifference difference, LevelType levelType)
        {
            IMemberElement member = difference.Element as IMemberElement;
            if (levelType == LevelType.Undef || member == null)
            {
                return VisibilityType.None;
            }
            switch (member.Visibility)
            {
                case MemberVisibility.Private:
                    return VisibilityType.Private;
                case MemberVisibility.Internal:
                    return VisibilityType.Internal;
                case MemberVisibility.ProtectedInternal:
                    return VisibilityType.InternalProtected;
                case MemberVisibility.Public:
                    return VisibilityType.Public;
                case MemberVisibility.ProtectedFriend:
                    return VisibilityType.Protected;
                default:
                    return VisibilityType.None;
            }
        }

        /// <summary>
        /// The level is computed first because the visibility depends on it. Mixed changes set both
        /// elements, NewElement from difference.NewElement; an addition puts difference.Element in
        /// NewElement and a removal puts it in ModifiedElement. Example: adding a private method
        /// gives Member, Add, Private, with only NewElement set.
        /// </summary>
        private void GenerateEvent(CodeDifference difference)
        {
            LevelType levelType = GetLevelType(difference);
            ChangeType changeType = GetChangeType(difference);
            VisibilityType visibilityType = GetVisibilityType(difference, levelType);
            StructureChangedEventArgs args = new StructureChangedEventArgs(FileName, levelType, changeType, visibilityType);
            switch (changeType)
            {
                case ChangeType.Mixed:
                    args.NewElement = difference.NewElement;
                    args.ModifiedElement = difference.Element;
                    break;
                case ChangeType.Add:
                    args.NewElement = difference.Element;
                    break;
                case ChangeType.Remove:
                    args.ModifiedElement = difference.Element;
                    break;
            }
            EventNexus.OnStructureChanged(args);
        }

        /// <summary>
        /// Raises one event per difference, in collection order; a null or empty collection raises
        /// nothing.
        /// </summary>
        private void GenerateEvents(CodeDifferenceCollection differences)
        {
            if (differences == null || differences.Count == 0)
            {
                return;
            }
            for (int i = 0; i < differences.Count; i++)
            {
                CodeDifference difference = differences[i];
                GenerateEvent(difference);
            }
        }

        /// <summary>
        /// Nothing is raised when either root is null or the two roots differ in element type, for
        /// instance when one parse produced a SourceFile root and the other a namespace.
        /// </summary>
        private void CompareNodes(LanguageElement oldNode, LanguageElement newNode)
        {
            if (oldNode == null)
            {
                return;
            }
            if (newNode == null)
            {
                return;
            }
            if (oldNode.ElementType != newNode.ElementType)
            {
                return;
            }
            SourceTreeComparer comparer = new SourceTreeComparer();
            GenerateEvents(comparer.FindCodeDifferences(oldNode, newNode));
        }

        /// <summary>
        /// Unlike the overload above there is no element-type check; only null lists are skipped,
        /// so empty lists still reach the comparer.
        /// </summary>
        private void CompareNodes(NodeList oldNodes, NodeList newNodes)
        {
            if (oldNodes == null)
            {
                return;
            }
            if (newNodes == null)
            {
                return;
            }
            SourceTreeComparer comparer = new SourceTreeComparer();
            GenerateEvents(comparer.FindCodeDifferences(oldNodes, newNodes));
        }

        /// <summary>
        /// A null document gives a null cache instead of a dereference.
        /// </summary>
        private SourceModelCache GetSourceModelCache(TextDocument textDocument)
        {
            if (textDocument == null)
            {
                return null;
            }
            return textDocument.SourceModelCache;
        }

        /// <summary>
        /// Reads and writes the _OldNodes entry for the current FileName; reading gives null when
        /// nothing is stored or the stored value is not a LanguageElement.
        /// </summary>
        private LanguageElement OldNode
        {
            get
            {
                return _OldNodes[FileName] as LanguageElement;
            }
            set
            {
                _OldNodes[FileName] = value;
            }
        }

        /// <summary>
        /// The setter keeps one step of history per file: the value it replaces becomes OldNode.
        /// </summary>
        private LanguageElement NewNode
        {
            get
            {
                return _NewNodes[FileName] as LanguageElement;
            }
            set
            {
                // Must come before the store below; in the other order OldNode would receive the
                // value just assigned.
                OldNode = NewNode;
                _NewNodes[FileName] = value;
            }
        }

        /// <summary>
        /// Disposes the designer container before the base class cleans up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the container that Dispose releases.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }

        private IContainer components;
    }
}
