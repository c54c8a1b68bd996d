/*
 * Serves the extension registered as "CodeMod": it lists that extension's content providers and
 * passes code-generation and element queries to CodeHelper. Providers reads the raw plug-in list
 * for that name. The smart-tag checks and AvailableCodeProviders go through the inherited
 * GetAvailableContentProviders instead. The remaining methods are one-line forwards to CodeHelper
 * that keep no state of their own.
 */
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
    public class CodeModServices : ContentServices
    {
        public const string ExtensionName = "CodeMod";

        /// <summary>
        /// Returns the same constant that Providers uses as its lookup key, so the service's name
        /// and its provider list both come from ExtensionName.
        /// </summary>
        protected internal override string Name { get { return ExtensionName; } }

        public override bool CanShowSmartTag
        {
            get
            {
                // The true flag is passed here, while the code-provider listings pass false.
                IEnumerable<ContentProvider> providers = GetAvailableContentProviders(true);
                if (providers == null)
                    return false;
                // The loop is an any-check: it returns true on the first provider without
                // enumerating the rest, and a null or empty sequence gives false.
                foreach (ContentProvider provider in providers)
                    return true;
                return false;
            }
        }

        public bool CanShowSmartTagAsync(AsyncAvailabilityEventArgs ea)
        {
            // Unlike CanShowSmartTag, this passes Providers and the event args explicitly to the
            // three-argument overload, then applies the same first-element any-check.
            IEnumerable<ContentProvider> providers = GetAvailableContentProviders(Providers, true, ea);
            if (providers == null)
                return false;
            foreach (ContentProvider provider in providers)
                return true;
            return false;
        }

        public CodeProvider[] GetAvailableCodeProviders()
        {
            List<CodeProvider> result = new List<CodeProvider>();
            // The foreach casts each ContentProvider to CodeProvider, so an item of another
            // provider type would throw InvalidCastException while the array is being built.
            foreach (CodeProvider codeProvider in GetAvailableContentProviders(false))
                result.Add(codeProvider);
            return result.ToArray();
        }

        public string GenerateCode(LanguageElement element)
        {
            return CodeHelper.GenerateCode(element);
        }
        ///
        /// GenerateCode
        ///
        /// Generate source code for the given language element.
        ///
        /// element : the element for which code should be generated
        ///
        public string GenerateCode(LanguageElement element, bool removeLineTerminator)
        {
            return CodeHelper.GenerateCode(element, removeLineTerminator);
        }

        public string GetElementType(LanguageElement element)
        {
            return CodeHelper.GetElementType(element);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public string GetElementType(LanguageElement element, bool lookDeeper)
        {
            return CodeHelper.GetElementType(element, lookDeeper);
        }

        public string[] GetElementTypes(LanguageElement element)
        {
            return CodeHelper.GetElementTypes(element);
        }
        ///
        /// GetDeclaration
        ///
        /// Returns the Declaration for the supplied element.
        ///
        /// element : the element whose declaration you need
        ///
        public LanguageElement GetDeclaration(LanguageElement element)
        {
            return CodeHelper.GetDeclaration(element);
        }

        public bool HasDeclaration(LanguageElement element)
        {
            return CodeHelper.HasDeclaration(element);
        }
        ///
        /// IsInsideMacro
        ///
        /// Returns true if the supplied point lies in a macro.
        ///
        /// file : the file for which macro status is desired
        /// 
        /// point : a location in the file
        ///
        public bool IsInsideMacro(SourceFile file, SourcePoint point)
        {
            return CodeHelper.IsInsideMacro(file, point);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void AddMethodParameters(Method method, LanguageElement hasArguments)
        {
            CodeHelper.AddMethodParameters(method, hasArguments);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void AddMethodParameters(SourceFile targetFile, Method method, LanguageElement hasArguments)
        {
            CodeHelper.AddMethodParameters(targetFile, method, hasArguments);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void AddMethodParameters(SourceFile targetFile, Method method, LanguageElement hasArguments, bool useTextFields)
        {
            CodeHelper.AddMethodParameters(targetFile, method, hasArguments, useTextFields);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public ExpressionCollection GetArgumentsCollection(LanguageElement element)
        {
            // Elements that do not implement IHasArguments give null rather than an empty
            // collection, so callers must test for null.
            if (!(element is IHasArguments))
                return null;

            return ((IHasArguments)element).Arguments;
        }

        public IEnumerable<CodeProvider> AvailableCodeProviders
        {
            get
            {
                // Being an iterator, the filtered query runs each time enumeration starts, not
                // when the property is read, so every loop sees the current set.
                foreach (CodeProvider codeProvider in GetAvailableContentProviders(false))
                    yield return codeProvider;
            }
        }

        public IEnumerable<CodeProvider> CodeProviders
        {
            get
            {
                // Walks the unfiltered Providers sequence, with the same implicit cast to
                // CodeProvider as GetAvailableCodeProviders.
                foreach (CodeProvider codeProvider in Providers)
                    yield return codeProvider;
            }
        }

        public override IEnumerable<ContentProvider> Providers
        {
            get
            {
                // The plug-in extensions are indexed by ExtensionName at each enumeration, so
                // providers registered later appear on the next pass.
                foreach (ContentProvider contentProvider in SolriNex.PlugInExtensions[ExtensionName])
                    yield return contentProvider;
            }
        }
    }
}
