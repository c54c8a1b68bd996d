/*
 * Measures managed memory on a timer and, each time the editor goes idle after a solution has been
 * parsed, asks project member managers, parsed-file caches and assembly type managers to drop
 * cached data. A one-minute timer tick forces a collection and sorts the heap size into a
 * MemoryUsage level stored in _MemoryUsage. The idle handler turns that level into release
 * criteria, with the active project treated more leniently than the others. SolutionOpened clears
 * and SolutionParsed sets _SolutionParsed, and every release path returns early while it is false.
 * Event handlers and the timer are started in InitializePlugIn and stopped in FinalizePlugIn.
 */
using System;
using System.Collections.Generic;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using System.Windows;
using System.Windows.Forms;

namespace TorsaTix {
    public partial class MemoryManagerPlugIn : StandardPlugIn {
        // Members
        private const long LowMemoryUsage = 50000000; // 50 Mb
        /// <summary>
        /// Byte counts compared with GC.GetTotalMemory; each is an inclusive upper bound of its
        /// level, and anything above HighMemoryUsage counts as Huge.
        /// </summary>
        private const long AverageMemoryUsage = 100000000; // 100 Mb
        private const long HighMemoryUsage = 150000000; // 150 Mb
        /// <summary>
        /// A manager whose share of types still holding members rounds below this percent counts as
        /// mostly released and is skipped. For example, 95 of 1000 types gives 9.5, which decimal
        /// Math.Round takes to the even 10, so that manager is still released.
        /// </summary>
        private const int ShouldReleaseMembersPercentage = 10;
        /// <summary>
        /// Gates both the release passes and the memory measurement; false from SolutionOpened
        /// until SolutionParsed.
        /// </summary>
        private bool _SolutionParsed;
        /// <summary>
        /// Holds the enum default Low until the first timer tick sets it.
        /// </summary>
        private MemoryUsage _MemoryUsage;
        // ZenmeRix-generated code...
        #region InitializePlugIn & FinalizePlugIn

        public override void InitializePlugIn() {
            base.InitializePlugIn();

            EventNexus.EditorIdle += new EditorIdleEventHandler(ehEditorIdle);
            EventNexus.SolutionOpened += new DefaultHandler(ehSolutionOpened);
            EventNexus.SolutionParsed += new EventHandler(ehSolutionParsed);
            // The timer starts only after the idle handler is attached, so levels begin updating
            // together with release passes.
            timer1.Start();
        }
        public override void FinalizePlugIn() {
            // Stopping the timer before detaching handlers keeps ticks from running once the
            // plug-in begins shutting down.
            timer1.Stop();
            EventNexus.EditorIdle -= new EditorIdleEventHandler(ehEditorIdle);
            EventNexus.SolutionOpened -= new DefaultHandler(ehSolutionOpened);
            EventNexus.SolutionParsed -= new EventHandler(ehSolutionParsed);

            base.FinalizePlugIn();
        }
        #endregion

        // MemoryManager v2 CPPData release
        private FilesCacheBase GetCacheIfCanReleaseData(ProjectElement project) {
            // Returns the project's cache without any fill-level check, unlike
            // GetMembersManagerIfCanReleaseMembers.
            if (project == null) {
                return null;
            }
            return project.ParsedFilesCache;
        }
        private bool MostDataAreAlreadyReleased(FilesCacheBase cache) {
            // An empty cache or one with no files holding data counts as already released, which
            // also avoids dividing by zero.
            if (cache.FileCount == 0 || cache.FileWithDataCount == 0) {
                return true;
            }
            // Same rounding rule as MostMembersAreAlreadyReleased, applied to files with data over
            // all files.
            decimal DataPercentage = (decimal) cache.FileWithDataCount / (decimal) cache.FileCount;
            int data = Convert.ToInt32(Math.Round(DataPercentage * 100));
            if (data < ShouldReleaseMembersPercentage) {
                return true;
            }
            return false;
        }
        private void ReleaseCppDataMembers(FilesCacheBase projectCache, MembersReleaseCriteria releaseLogic) {
            if (projectCache == null || releaseLogic == null) {
                return;
            }
            projectCache.ReleaseData(releaseLogic);
        }
        /// <summary>
        /// Forwards each cache to the single-cache overload, which skips null entries.
        /// </summary>
        private void ReleaseCppDataMembers(List<FilesCacheBase> projectsCaches, MembersReleaseCriteria releaseLogic) {
            if (projectsCaches == null || releaseLogic == null) {
                return;
            }
            for (int index = 0; index < projectsCaches.Count; index++) {
                ReleaseCppDataMembers(projectsCaches[index], releaseLogic);
            }
        }
        /// <summary>
        /// Releases parsed-file cache data per project, with lenient criteria for the active
        /// project and stricter criteria for all others.
        /// </summary>
        private void TryReleaseCppData() {
            if (_SolutionParsed == false) {
                return;
            }
            SolutionElement solution = SolriNex.Source.ActiveSolution;
            if (solution == null) {
                return;
            }
            ProjectElement activeProject = SolriNex.Source.ActiveProject;
            FilesCacheBase activeCache = GetCacheIfCanReleaseData(activeProject);

            List<FilesCacheBase> projectsCache = new List<FilesCacheBase>();
            NodeList projects = solution.ProjectElements;
            if (projects == null) {
                return;
            }
            for (int index = 0; index < projects.Count; index++) {
                // The as cast yields null for nodes that are not projects, and
                // GetCacheIfCanReleaseData then returns null for them.
                ProjectElement project = projects[index] as ProjectElement;
                if (project != activeProject) {
                    FilesCacheBase cache = GetCacheIfCanReleaseData(project);
                    if (cache != null) {
                        projectsCache.Add(cache);
                    }
                }
            }
            // Leaves before building criteria when no project has a cache to release.
            if (projectsCache.Count == 0 && activeCache == null) {
                return;
            }
            // Criteria are rebuilt on every call, so they follow the latest level set by
            // timer1_Tick.
            MembersReleaseCriteria activeProjectLogic = GetReleaseCriteriaForActiveProject();
            MembersReleaseCriteria projectsLogic = GetReleaseCriteriaForInactiveProject();
            ReleaseCppDataMembers(activeCache, activeProjectLogic);
            ReleaseCppDataMembers(projectsCache, projectsLogic);
        }
        // MemoryManager v2 ManagedData
        private void TryReleaseMetaDataMembers() {
            // Assembly type managers have no active project, so all of them get the stricter
            // inactive-project criteria.
            if (_SolutionParsed == false || AssemblyReferenceManager.Instance == null) {
                return;
            }
            List<TypeMembersManager> typeManagers = AssemblyReferenceManager.Instance.GetTypeManagers();
            if (typeManagers == null || typeManagers.Count == 0) {
                return;
            }
            // Keeps only managers with at least ShouldReleaseMembersPercentage of their types
            // still holding members.
            typeManagers = GetManagersIfCanReleaseMembers(typeManagers);
            if (typeManagers == null || typeManagers.Count == 0) {
                return;
            }
            MembersReleaseCriteria inactiveProjectLogic = GetReleaseCriteriaForInactiveProject();
            ReleaseMembers(typeManagers, inactiveProjectLogic);
        }
        private List<TypeMembersManager> GetManagersIfCanReleaseMembers(List<TypeMembersManager> typeManagers) {
            List<TypeMembersManager> managers = new List<TypeMembersManager>();
            for (int index = 0; index < typeManagers.Count; index++) {
                TypeMembersManager manager = typeManagers[index];
                if (MostMembersAreAlreadyReleased(manager) == false) {
                    managers.Add(manager);
                }
            }
            return managers;
        }

        #region EventHandlers
        /// <summary>
        /// Each idle event runs all three release passes in turn; each checks _SolutionParsed by
        /// itself.
        /// </summary>
        private void ehEditorIdle(EditorIdleEventArgs ea) {
            TryReleaseMembers();
            TryReleaseCppData();
            TryReleaseMetaDataMembers();
        }
        private void ehSolutionOpened() {
            // A newly opened solution blocks releasing until its parse finishes.
            _SolutionParsed = false;
        }
        private void ehSolutionParsed(object sender, EventArgs e) {
            _SolutionParsed = true;
        }
        #endregion
        /// <summary>
        /// Releases type members per project: the active project's manager gets the lenient
        /// criteria, and every other project's manager that is not mostly released gets the
        /// stricter ones.
        /// </summary>
        private void TryReleaseMembers() {
            if (_SolutionParsed == false) {
                return;
            }
            SolutionElement solution = SolriNex.Source.ActiveSolution;
            if (solution == null) {
                return;
            }
            ProjectElement activeProject = SolriNex.Source.ActiveProject;
            TypeMembersManager activeManager = GetMembersManagerIfCanReleaseMembers(activeProject);

            List<TypeMembersManager> managers = new List<TypeMembersManager>();
            NodeList projects = solution.ProjectElements;
            if (projects == null) {
                return;
            }
            for (int index = 0; index < projects.Count; index++) {
                ProjectElement project = projects[index] as ProjectElement;
                // The active project is handled separately above and is excluded here so it is not
                // released twice under harsher criteria.
                if (project != activeProject) {
                    TypeMembersManager manager = GetMembersManagerIfCanReleaseMembers(project);
                    if (manager != null) {
                        managers.Add(manager);
                    }
                }
            }
            // Nothing to release when no manager passed the fill check.
            if (managers.Count == 0 && activeManager == null) {
                return;
            }
            MembersReleaseCriteria activeProjectLogic = GetReleaseCriteriaForActiveProject();
            MembersReleaseCriteria projectsLogic = GetReleaseCriteriaForInactiveProject();
            ReleaseMembers(activeManager, activeProjectLogic);
            ReleaseMembers(managers, projectsLogic);
        }
        private TypeMembersManager GetMembersManagerIfCanReleaseMembers(ProjectElement project) {
            // Any missing link in the project, source model or manager chain means there is
            // nothing to release.
            if (project == null || project.SourceModel == null || project.SourceModel.MembersManager == null) {
                return null;
            }
            TypeMembersManager manager = project.SourceModel.MembersManager;
            if (MostMembersAreAlreadyReleased(manager)) {
                return null;
            }
            return manager;
        }
        /// <summary>
        /// Low and Average keep all but unused members, High also drops all but the most popular,
        /// and Huge releases everything.
        /// </summary>
        private MembersReleaseCriteria GetReleaseCriteriaForActiveProject() {
            switch (_MemoryUsage) {
                case MemoryUsage.Low:
                    return new MembersReleaseCriteria(MembersReleaseLogic.ReleaseUnusedLogic);
                case MemoryUsage.Average:
                    return new MembersReleaseCriteria(MembersReleaseLogic.ReleaseUnusedLogic);
                case MemoryUsage.High:
                    return new MembersReleaseCriteria(MembersReleaseLogic.ReleaseAllExceptMostPopularLogic);
                default:
                    return new MembersReleaseCriteria(MembersReleaseLogic.ReleaseAllLogic);
            }
        }
        /// <summary>
        /// One step stricter than the active project: Average already keeps only the most popular
        /// members, and High releases everything.
        /// </summary>
        private MembersReleaseCriteria GetReleaseCriteriaForInactiveProject() {
            switch (_MemoryUsage) {
                case MemoryUsage.Low:
                    return new MembersReleaseCriteria(MembersReleaseLogic.ReleaseUnusedLogic);
                case MemoryUsage.Average:
                    return new MembersReleaseCriteria(MembersReleaseLogic.ReleaseAllExceptMostPopularLogic);
                case MemoryUsage.High:
                    return new MembersReleaseCriteria(MembersReleaseLogic.ReleaseAllLogic);
                default:
                    return new MembersReleaseCriteria(MembersReleaseLogic.ReleaseAllLogic);
            }
        }
        /// <summary>
        /// A null manager, as from a filtered-out active project, is skipped.
        /// </summary>
        private void ReleaseMembers(TypeMembersManager manager, MembersReleaseCriteria logic) {
            if (manager == null) {
                return;
            }
            manager.ReleaseUnusedMembers(logic);
        }
        private void ReleaseMembers(List<TypeMembersManager> managers, MembersReleaseCriteria logic) {
            if (managers == null) {
                return;
            }
            for (int index = 0; index < managers.Count; index++) {
                ReleaseMembers(managers[index], logic);
            }
        }
        private bool MostMembersAreAlreadyReleased(TypeMembersManager manager) {
            // No registered types or no types with members counts as released and avoids dividing
            // by zero.
            if (manager.RegisteredTypeCount == 0 || manager.TypeWithMembersCount == 0) {
                return true;
            }
            // The decimal cast keeps the fraction, for example 7 of 80 types gives 0.0875, rounded
            // to 9 percent and therefore skipped.
            decimal membersPercentage = (decimal) manager.TypeWithMembersCount / (decimal) manager.RegisteredTypeCount;
            int members = Convert.ToInt32(Math.Round(membersPercentage * 100));
            if (members < ShouldReleaseMembersPercentage) {
                return true;
            }
            return false;
        }
        private void UpdateMemoryUsageStatus() {
            // Passing true forces a full collection before reading, so the figure excludes
            // collectable garbage but each tick may pause the editor.
            long totalMemory = GC.GetTotalMemory(true);
            // Huge is the fallback when none of the thresholds below match. For example,
            // 120,000,000 bytes passes neither the 50 MB nor the 100 MB test and stops at High.
            _MemoryUsage = MemoryUsage.Huge;
            if (totalMemory <= LowMemoryUsage) {
                _MemoryUsage = MemoryUsage.Low;
                return;
            }
            if (totalMemory <= AverageMemoryUsage) {
                _MemoryUsage = MemoryUsage.Average;
                return;
            }
            if (totalMemory <= HighMemoryUsage) {
                _MemoryUsage = MemoryUsage.High;
                return;
            }
        }
        private void timer1_Tick(object sender, EventArgs e) {
            if (_SolutionParsed) {
                UpdateMemoryUsageStatus();
            }
            else {
                // Before parsing finishes the level is set to Average without measuring.
                _MemoryUsage = MemoryUsage.Average;
            }
        }
    }

    /// <summary>
    /// Levels in order of heap size; Huge is reached only by exceeding HighMemoryUsage.
    /// </summary>
    public enum MemoryUsage {
        Low,
        Average,
        High,
        Huge
    };
}
