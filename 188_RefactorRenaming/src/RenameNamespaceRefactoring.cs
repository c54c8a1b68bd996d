/*
 * Renames a namespace across the active solution. GetNamespaceDeclaration finds the namespace from
 * the active element. For a XAML attribute whose name has a colon, it uses instead the part of the
 * attribute value before the last dot. GetRangesToRename adds the declaration of the same full
 * name in each project, plus the references found by the base class. IsAvailable refuses
 * namespaces that come from referenced assemblies and the Basic "My" namespace. GetRangeToSelect
 * selects only the last dotted segment of a namespace name.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Core.Options;
using Core = DevExpress.SolriNex.Core;

namespace Refactor_Renaming {
    public class RenameNamespaceRefactoring : BaseRenameRefactoring {
        /// <summary>
        /// Non-XAML elements are resolved to a declaration, which GetDeclarationFromProjectCache
        /// then looks up again. The result is null unless it is an INamespaceElement.
        /// </summary>
        private INamespaceElement GetNamespaceDeclaration(RefactoringContext context) {
            LanguageElement element = context.CodeActive;
            if (element == null)
                return null;
            if (element is HtmlAttribute && (context.ActiveLanguage == "XAML")) {
                return GetNamespaceDeclarationFromHtmlAttribute(element as HtmlAttribute, context);
            }
            IElement source = Core.SolriNex.Source.GetDeclaration(element);
            return GetDeclarationFromProjectCache(element, source) as INamespaceElement;
        }
        /// <summary>
        /// Example: for the value "A.B.C", nsp is "A.B". The value range end moves left by 5 - 3 =
        /// 2, so the range covers only "A.B". The caret must lie inside that shortened range. Any
        /// selection that exists must equal it exactly, or null is returned. Attributes with no
        /// colon in the name or no dot in the value are ignored.
        /// </summary>
        private INamespaceElement GetNamespaceDeclarationFromHtmlAttribute(HtmlAttribute attr, RefactoringContext context) {
            if (attr == null || !attr.Name.Contains(":") || !(attr.Value.Contains(".")) || context == null)
                return null;
            string tmpAttrValue = attr.Value;
            string nsp = tmpAttrValue.Substring(0, tmpAttrValue.LastIndexOf('.'));
            SourceRange valueRange = attr.ValueRange;
            valueRange.End.Offset -= (tmpAttrValue.Length - nsp.Length);
            SourcePoint point = context.CaretPoint;
            if (!valueRange.Contains(point))
                return null;
            if (context.SelectionExists && context.SelectionRange != valueRange)
                return null;
            return SolriNex.Source.GetDeclaration(attr, nsp) as INamespaceElement;
        }
        protected override LanguageElement GetDeclaration(DevExpress.Refactor.Core.RefactoringContext context, bool isPreview) {
            INamespaceElement namespaceElement = GetNamespaceDeclaration(context);
            if (namespaceElement == null)
                return null;
            return namespaceElement.ToLanguageElement();
        }
        INamespaceElement[] GetAllNamespacesFromSolution(INamespaceElement nsp) {
            return GetAllNamespacesFromSolution(nsp, false);
        }
        /// <summary>
        /// Returns null when there is no namespace or no active solution. Otherwise it returns one
        /// entry for each project whose FindElementByFullName matches the full name, which can be
        /// an empty array. checkAssemblies is forwarded to that lookup.
        /// </summary>
        INamespaceElement[] GetAllNamespacesFromSolution(INamespaceElement nsp, bool checkAssemblies) {
            if (nsp == null)
                return null;
            SolutionElement solution = Core.SolriNex.Source.ActiveSolution;
            if (solution == null)
                return null;
            string fullName = nsp.FullName;
            System.Collections.ArrayList l = new System.Collections.ArrayList();
            INamespaceElement anotherNsp;
            foreach (ProjectElement project in solution.AllProjects) {
                anotherNsp = project.FindElementByFullName(fullName, checkAssemblies, true) as INamespaceElement;
                if (anotherNsp != null)
                    l.Add(anotherNsp);
            }
            return (INamespaceElement[])l.ToArray(typeof(INamespaceElement));
        }
        /// <summary>
        /// True when the namespace itself is from a referenced assembly or has no project. Also
        /// true when any same-named namespace in the solution is from a referenced assembly, with
        /// the assembly check turned on during that lookup.
        /// </summary>
        private bool IsInReferencedAssembly(INamespaceElement nsp) {
            if (nsp == null)
                return false;
            if (nsp.InReferencedAssembly || nsp.Project == null)
                return true;
            INamespaceElement[] allNamespaces = GetAllNamespacesFromSolution(nsp, true);
            if (allNamespaces != null)
                foreach (IElement element in allNamespaces) {
                    if (element.InReferencedAssembly)
                        return true;
                }
            return false;
        }
        /// <summary>
        /// Matches only in Basic. The name must be "My", compared case-insensitively, and the
        /// parent must be null or named like the project's RootNamespace, also case-insensitively.
        /// For example, with root namespace "App", the namespace App.My matches, while App.Sub.My
        /// does not.
        /// </summary>
        private bool IsMyNamespace(INamespaceElement nsp) {
            if (nsp == null)
                return false;
            ProjectElement project = nsp.Project as ProjectElement;
            if (project == null)
                return false;
            string projectNamespace = project.RootNamespace;
            INamespaceElement parentNamespace = nsp.ParentNamespace;
            ILanguageService language = ParserServices.LanguageService;
            return language.IsBasic && string.Compare(nsp.Name, "My", true) == 0 &&
                (parentNamespace == null || string.Compare(parentNamespace.Name, projectNamespace, true) == 0);
        }
        /// <summary>
        /// For a Namespace, the range ends at the name end and starts after the last dot. Example:
        /// "A.Bc" has length 4 and its last dot at index 1, so start = end - 3 + 1 = end - 2,
        /// covering "Bc". With no dot, index is -1 and the whole name is selected.
        /// </summary>
        protected override SourceRange GetRangeToSelect(RefactoringContext context) {
            LanguageElement element = context.CodeActive;
            if (element is Namespace) {
                string name = element.Name;
                name = SourceModelUtils.ReplaceAccessOperators(name);
                int index = name.LastIndexOf('.');
                SourcePoint end = element.NameRange.End;
                SourcePoint start = new SourcePoint(end.Line, end.Offset - (name.Length - index) + 1);
                return new SourceRange(start, end);
            } else if (element is HtmlAttribute) {
                return GetRangeToSelectForActiveNode(element);
            } else
                return base.GetRangeToSelect(context);
        }
        /// <summary>
        /// Returns an empty collection when the scope or the declaration is missing.
        /// GetAllNamespacesFromSolution is called without the assembly check, so only source
        /// namespaces add declaration ranges.
        /// </summary>
        protected override FileSourceRangeCollection GetRangesToRename(DevExpress.Refactor.Core.RefactoringContext context, bool isPreview) {
            FileSourceRangeCollection coll = new FileSourceRangeCollection();
            LanguageElement scope = GetRenameScope(context, isPreview);
            INamespaceElement declaration = GetNamespaceDeclaration(context);
            if (scope == null || declaration == null) return coll;
            INamespaceElement[] nsps = GetAllNamespacesFromSolution(declaration);
            if (nsps != null) {
                for (int i = 0, count = nsps.Length; i < count; i++) {
                    AddRange(coll, nsps[i]);
                }
            }
            AddReferenceRanges(coll, declaration, scope, isPreview);
            return coll;
        }
        /// <summary>
        /// The selection only has to lie within the element name for XAML; for the other supported
        /// languages, a resolvable namespace that passes the earlier checks is enough.
        /// </summary>
        protected override bool IsAvailable(RefactoringContext context) {
            if (IsInMacro(context)) return false;
            INamespaceElement nsp = GetNamespaceDeclaration(context);
            if (nsp == null)
                return false;
            if (IsInReferencedAssembly(nsp))
                return false;
            if (IsMyNamespace(nsp))
                return false;
            return ((context.ActiveLanguage != "XAML") || context.CodeElementNameContainsSelection);
        }
        public override bool LanguageSupported(string languageID) {
            return languageID == "CSharp" || languageID == "Basic" || languageID == "C/C++" || languageID == "XAML";
        }
        public override string Caption {
            get {
                if (UseVS05Rename)
                    return DevExpress.Refactor.Core.UI.SymbolicRename.Name;
                return DevExpress.Refactor.Core.UI.Rename.Name;
            }
        }
        public override string Description {
            get {
                if (UseVS05Rename)
                    return DevExpress.Refactor.Core.UI.SymbolicRename.Description;
                return DevExpress.Refactor.Core.UI.Rename.Description;
            }
        }
        public override string Name {
            get { return "Rename Namespace"; }
        }

    }
}
