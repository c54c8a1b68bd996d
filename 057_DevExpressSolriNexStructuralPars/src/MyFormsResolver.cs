/*
 * Resolves a member access on the project's MyForms class to a form property.
 * ResolveMyFormsProperty runs three checks in order. IsMyForms confirms the target is that class
 * by comparing its full name with the project root namespace plus "My.MyProject.MyForms". FindForm
 * scans the project's symbol table for a class whose name matches the accessed name and that is a
 * System.Windows.Forms.Form. Only then does it build one property through
 * LiteModelUtils.CreateProperty, passing the accessed name twice. Every failed check returns null,
 * never an empty collection.
 */
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser {
    // Resolves MyForms property access (if any)
    //
    // Example :
    //
    //      MyForms.MainForm
    //
    internal class MyFormsResolver {
        // Constants
        private const string STR_MyFormsName = "My.MyProject.MyForms";
        private const string STR_WinFormTypeFullName = "System.Windows.Forms.Form";

        #region Private static methods
        /// <summary>
        /// Returns null for a null type or resolver, for a type that is not MyForms, or when no
        /// matching form exists; otherwise it returns a new collection holding exactly one property
        /// element.
        /// </summary>
        internal static IElementCollection ResolveMyFormsProperty(ISourceTreeResolver resolver, IElement type, string name) {
            if (type == null || resolver == null)
                return null;
            if (!IsMyForms(type))
                return null;

            IClassElement form = FindForm(resolver, type, name);
            if (form == null)
                return null;

            ITypeElement typeElement = type as ITypeElement;

            IElement prop = LiteModelUtils.CreateProperty(typeElement, name, name);
            return new IElementCollection() { prop };
        }
        private static bool IsMyForms(IElement type) {
            IClassElement classElement = type as IClassElement;
            if (classElement == null)
                return false;

            IProjectElement project = classElement.Project;
            if (project == null)
                return false;

            ProjectSourceModelCache sm = project.SourceModel;
            if (sm == null)
                return false;

            // The root namespace is prepended so the comparison uses the name the class has inside
            // this project, not the bare "My.MyProject.MyForms".
            string fullName = sm.AddRootNamespace(MyFormsResolver.STR_MyFormsName);
            return classElement.FullName == fullName;
        }
        private static IClassElement FindForm(ISourceTreeResolver resolver, IElement type, string name) {
            if (resolver == null)
                return null;

            IClassElement classElement = type as IClassElement;
            if (classElement == null)
                return null;
                
            IProjectElement project = classElement.Project;
            if (project == null)
                return null;

            ProjectSourceModelCache sm = project.SourceModel;
            if (sm == null)
                return null;

            // Whether names must match in case is taken from the language of the type being
            // accessed, so one form name can match or not depending on the language.
            bool caseSensitive = ParserServices.LanguageService.IsLanguageCaseSensitive(type);

            Hashtable projectSymbols = sm.ProjectSymbols;
            // Hashtable keys come back in no set order, so if several symbols match the name and
            // are forms, which one is returned is not defined.
            foreach (string key in projectSymbols.Keys) {
                IElement element = projectSymbols[key] as IElement;
                if (LiteModelUtils.NamesMatch(element, name, caseSensitive) && IsForm(resolver, element)) {
                    return element as IClassElement;
                }
            }
            return null;
        }
        private static bool IsForm(ISourceTreeResolver resolver, IElement element) {
            if (element == null || resolver == null)
                return false;

            IClassElement classElement = element as IClassElement;
            if (classElement == null)
                return false;

            // A class counts as a form when Is, through the resolver, relates it to the WinForms
            // Form type.
            return classElement.Is(resolver, MyFormsResolver.STR_WinFormTypeFullName);
        }
        #endregion
    }
}
