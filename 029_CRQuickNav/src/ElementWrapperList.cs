/*
 * Builds a list of ElementWrapper items for navigation from the parsed source model. The list
 * covers the active member's local variables and parameters plus the elements of a chosen scope:
 * the active file, the active project, or every project in the solution. CreateInstance and
 * Supplement walk files, namespaces, types, variables and properties recursively, while
 * CreateForFiles adds one wrapper per non-generated source file instead. Each wrapper records
 * whether it lies in the active file, namespace, project and solution, using a SourceInfo created
 * for that load and cleared afterwards. Supplement reloads only for a scope at least as wide as
 * the current one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.UserControls;

namespace CR_QuickNav {
	public class ElementWrapperList : System.Collections.CollectionBase {
		/// <summary>
		/// Scope of the last load, stored after CorrectFilter. It starts as Empty, whose weight of
		/// -1 is below every valid scope, so the first valid Supplement always loads.
		/// </summary>
		private LocationFilters _ActiveLocation;

		private ElementWrapperList() {
			_ActiveLocation = LocationFilters.Empty;
		}
		/// <summary>
		/// Skips null or unnamed elements, elements from referenced assemblies and elements without
		/// source ranges. Otherwise it adds one wrapper per index from GetValidFilesIndexes, so a
		/// partial class spread over two non-generated files yields two wrappers.
		/// </summary>
		private void AddWrapper(SourceInfo info, UpperCaseLettersCache cache, IElement element, bool isLocal) {
			if (element == null || SolriNex.StrUtil.IsNullOrEmpty(element.Name)) return;
			if (element.InReferencedAssembly || element.Ranges.Count == 0) return;
			List<Int32> indexes = GetValidFilesIndexes(element);
			for (int i = 0; i < indexes.Count; i++) {
				ElementWrapper wrapper = new ElementWrapper(cache, element, isLocal, indexes[i]);
				wrapper.InActiveFile = info.LocatedInActiveFile(element);
				wrapper.InActiveNamespace = info.LocatedInActiveNamespace(element);
				wrapper.InActiveProject = info.LocatedInActiveProject(element);
				wrapper.InActiveSolution = info.LocatedInActiveSolution(element);
				InnerList.Add(wrapper);
			}
		}
		/// <summary>
		/// Picks the entries of element.Files that get a wrapper. A source file maps to index 0.
		/// Otherwise only non-generated SourceFile entries count, and a non-partial element stops
		/// at the first one: with Files = [generated, a.cs, b.cs], a class gives [1] and a partial
		/// class gives [1, 2].
		/// </summary>
		private List<Int32> GetValidFilesIndexes(IElement element) {
			List<Int32> files = new List<Int32>();
			if (element == null || element.Files == null) return files;
			if (element is ISourceFile) {
				files.Add(0);
				return files;
			}
			Int32 count = element.Files.Count;
			if (count == 0) return files;
			bool isPartial = element is ITypeElement && ((ITypeElement)element).IsPartial;
			for (Int32 i = 0; i < count; i++) {
				SourceFile sf = element.Files[i] as SourceFile;
				if (sf != null && !sf.IsGenerated) {
					files.Add(i);
					if (!isPartial) break;
				}
			}
			return files;
		}
		/// <summary>
		/// True only for an element whose single file is generated or has an empty name; elements
		/// in several files are filtered per file in GetValidFilesIndexes instead.
		/// </summary>
		private bool LocatesInGeneratedFile(IElement element) {
			if (element == null || element.Files == null) return false;
			if (element.Files.Count != 1) return false;
			SourceFile sf = element.FirstFile as SourceFile;
			return sf != null && (sf.IsGenerated || String.IsNullOrEmpty(sf.Name));
		}
		/// <summary>
		/// Non-local elements recurse only into files, namespaces, types, variables and properties,
		/// so methods are added but their bodies are not walked. Local elements are added without
		/// recursion, and an element in a generated file is skipped together with its whole
		/// subtree.
		/// </summary>
		private void CreateWrapperFromElement(SourceInfo info, UpperCaseLettersCache cache, IElement element, bool isLocal) {
			if (element == null || LocatesInGeneratedFile(element)) return;
			AddWrapper(info, cache, element, isLocal);
			if (isLocal) return;
			if (!(element is ISourceFile) &&
				!(element is INamespaceElement) &&
				!(element is ITypeElement) &&
				element.ElementType != LanguageElementType.Variable &&
				element.ElementType != LanguageElementType.Property) return;
			IElementCollection children = element.Children;
			for (Int32 i = 0, count = children.Count; i < count; i++) {
				CreateWrapperFromElement(info, cache, children[i], isLocal);
			}
		}
		private void LoadProject(SourceInfo info, UpperCaseLettersCache cache, ProjectElement project) {
			if (project == null) return;
			for (int i = 0; i < project.SourceModel.RootProjectSymbols.Count; i++) {
				CreateWrapperFromElement(info, cache, project.SourceModel.RootProjectSymbols[i], false);
			}
		}
		private void LoadElementsFromActiveProject(SourceInfo info, UpperCaseLettersCache cache) {
			LoadProject(info, cache, SolriNex.Source.ActiveProject);
		}
		private void LoadElementsFromActiveFile(SourceInfo info, UpperCaseLettersCache cache) {
			// If the active node is not a SourceFile, nothing is loaded; nodes that are not
			// IElement become null and are ignored by CreateWrapperFromElement.
			SourceFile file = SolriNex.Source.ActiveFileNode as SourceFile;
			if (file == null) return;
			for (Int32 i = 0, count = file.NodeCount; i < count; i++) {
				CreateWrapperFromElement(info, cache, file.Nodes[i] as IElement, false);
			}
		}
		private void LoadElementsFromAllFiles(SourceInfo info, UpperCaseLettersCache cache) {
			SolutionElement solution = SolriNex.Source.ActiveSolution;
			if (solution == null) return;
			for (int i = 0; i < solution.ProjectElements.Count; i++) {
				LoadProject(info, cache, solution.ProjectElements[i] as ProjectElement);
			}
		}
		/// <summary>
		/// Because of CorrectFilter, only CurrentFile, CurrentProject and AllFiles are stored;
		/// Empty loads nothing. Wider scopes load everything, and the InActive* flags on each
		/// wrapper keep the narrower distinction.
		/// </summary>
		private void LoadElements(SourceInfo info, UpperCaseLettersCache cache) {
			switch (_ActiveLocation) {
				case LocationFilters.CurrentFile:
					LoadElementsFromActiveFile(info, cache);
					break;
				case LocationFilters.CurrentNamespace:
				case LocationFilters.CurrentProject:
					LoadElementsFromActiveProject(info, cache);
					break;
				case LocationFilters.CurrentSolution:
				case LocationFilters.AllFiles:
					LoadElementsFromAllFiles(info, cache);
					break;
			}
		}
		/// <summary>
		/// Adds every variable of the active method or property and, for a method, its parameters,
		/// all marked local.
		/// </summary>
		private void FillLocalVariables(SourceInfo info, UpperCaseLettersCache cache) {
			Member member = SolriNex.Source.ActiveMethodOrProperty as Member;
			if (member == null) return;
			foreach (LanguageElement element in member.AllVariables) {
				CreateWrapperFromElement(info, cache, element, true);
			}
			Method method = member as Method;
			if (method != null) {
				foreach (LanguageElement element in method.AllParameters) {
					CreateWrapperFromElement(info, cache, element, true);
				}
			}
		}
		/// <summary>
		/// Example traces: CurrentNamespace maps to CurrentProject, while CurrentProject,
		/// CurrentSolution and AllFiles map to AllFiles. CurrentFile, Empty and Invalid pass
		/// through unchanged.
		/// </summary>
		private LocationFilters CorrectFilter(LocationFilters filter) {
			if (filter == LocationFilters.Invalid || filter == LocationFilters.Empty ||
				filter == LocationFilters.CurrentFile) return filter;
			if (filter == LocationFilters.CurrentNamespace) return LocationFilters.CurrentProject;
			return LocationFilters.AllFiles;
		}
		/// <summary>
		/// Orders scopes from narrow to wide so that Supplement can compare them; Invalid, Empty
		/// and unknown values get -1.
		/// </summary>
		private int GetLocationWeight(LocationFilters filters) {
			switch (filters) {
				case LocationFilters.Invalid:
				case LocationFilters.Empty:
					return -1;
				case LocationFilters.CurrentFile:
					return 0;
				case LocationFilters.CurrentNamespace:
					return 1;
				case LocationFilters.CurrentProject:
					return 2;
				case LocationFilters.CurrentSolution:
					return 3;
				case LocationFilters.AllFiles:
					return 4;
			}
			return -1;
		}
		private void LoadFiles(SourceInfo info, UpperCaseLettersCache cache, ProjectElement project) {
			if (project == null) return;
			foreach (object obj in project.AllFiles) {
				SourceFile sf = obj as SourceFile;
				if (sf != null && !sf.IsGenerated) AddWrapper(info, cache, sf, false);
			}
		}
		private void LoadFiles(SourceInfo info, UpperCaseLettersCache cache, SolutionElement solution) {
			if (solution == null) return;
			foreach (ProjectElement project in solution.AllProjects) {
				LoadFiles(info, cache, project);
			}
		}
		/// <summary>
		/// Reads the solution from the parser's source model service and clears info in finally,
		/// even if loading throws.
		/// </summary>
		private void LoadFiles() {
			SourceInfo info = SourceInfo.CreateInstance();
			UpperCaseLettersCache cache = new UpperCaseLettersCache();
			try {
				ISourceModelService modelService = ParserServices.SourceModelService;
				SolutionElement solution = modelService.ActiveSolution;
				LoadFiles(info, cache, solution);
			} finally {
				info.Clear();
			}
		}

		public static ElementWrapperList CreateInstance(LocationFilters filters){
			ElementWrapperList instance = new ElementWrapperList();
			instance.Supplement(filters);
			return instance;
		}
		/// <summary>
		/// Example: a list loaded for CurrentFile has weight 0. Supplement(CurrentNamespace) maps
		/// to CurrentProject with weight 2, so the list is cleared and rebuilt. A later
		/// Supplement(CurrentFile) has weight 0 &lt; 2 and returns with the list unchanged. An
		/// equal weight rebuilds the list.
		/// </summary>
		public void Supplement(LocationFilters filters){
			if (filters == LocationFilters.Invalid || filters == LocationFilters.Empty) return;
			filters = CorrectFilter(filters);
			int newWeight = GetLocationWeight(filters);
			int oldWeight = GetLocationWeight(_ActiveLocation);
			if (newWeight < oldWeight) return;
			_ActiveLocation = filters;
			Clear();
			SourceInfo info = SourceInfo.CreateInstance();
			UpperCaseLettersCache cache = new UpperCaseLettersCache();
			try {
				// Locals are loaded before scope elements, so they come first in the list.
				FillLocalVariables(info, cache);
				LoadElements(info, cache);
			} finally {
				info.Clear();
			}
		}
		/// <summary>
		/// _ActiveLocation stays Empty here, so a later Supplement with any valid filter replaces
		/// the file list.
		/// </summary>
		public static ElementWrapperList CreateForFiles() {
			ElementWrapperList instance = new ElementWrapperList();
			instance.LoadFiles();
			return instance;
		}

		public ElementWrapper this[int i] {
			get { return (ElementWrapper)this.InnerList[i]; }
		}
	}
}
