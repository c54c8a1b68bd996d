/*
 * Decides, one parsed element at a time, which source elements count as references for an
 * optimize-usings pass, and holds the options that control how namespace references are sorted.
 * The filter's constructor splits the file's namespace references into plain namespace names and
 * alias names. Apply is then called for each element: it records whether any query expression was
 * seen and which aliases were used, and it returns true only for type, element or method
 * references, or for attributes, that are not built-in type keywords, aliases, or local or field
 * declarations. Resolver has to be set before Apply reaches its local-or-field check, because that
 * check dereferences it. The options class reads and writes three values under the "Options"
 * section of a storage object.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_OptimizeUsings
{
    public class OptimizeReferencesFilter: ElementFilterBase
    {
        private FirstLevelReferenceFilter _LevelFilter;
        private ScopeReferencesResolver _Resolver;

        private bool _HasQueries;
        /// <summary>
        /// Names of the non-alias namespace references, used when looking up extension methods;
        /// null when the constructor was given a null file, and then that lookup is skipped.
        /// </summary>
        private string[] _NamespaceReferences;
        /// <summary>
        /// Keyed by alias name, with the same name as value; only key membership is used.
        /// </summary>
        private Hashtable _Aliases;
        /// <summary>
        /// Distinct alias names that Apply has met, in the order first seen.
        /// </summary>
        private ArrayList _UsedAliases;

        public  OptimizeReferencesFilter(ISourceFile file, IElementCollection namespaceReferences)
        {
            _HasQueries = false;
            _UsedAliases = new ArrayList();
            _LevelFilter = new FirstLevelReferenceFilter();

            // The out parameter writes _Aliases directly, so both fields are filled by this one
            // call.
            _NamespaceReferences = GetNamespaceReferences(file, namespaceReferences, out _Aliases);
        }

        private string[] GetNamespaceReferences(ISourceFile file, IElementCollection references, out Hashtable aliases)
        {
            aliases = null;

            if (file == null)
                return null;

            ArrayList nanespaces = new ArrayList();

            aliases = new Hashtable();

            for (int index = references.Count, i = 0; i < index; i ++)
            {
                INamespaceReference children = references[i] as INamespaceReference;

                if (children == null)
                    continue;

                string name = children.Name;

                // An alias reference adds its NameExpression's name to the alias table, not its
                // own Name to the namespace list; an alias with a null NameExpression falls to the
                // else branch and is kept as a plain namespace. Two aliases with the same name
                // make Hashtable.Add throw.
                if (children.IsAlias && children.NameExpression != null)
                {
                    string alias = children.NameExpression.Name;
                    aliases.Add(alias, alias);
                }
                else
                    nanespaces.Add(name);
            }

            return (string[])nanespaces.ToArray(typeof(string));

        }

        /// <summary>
        /// True only when a language service exists, it reports Basic, and the element is a method
        /// reference expression.
        /// </summary>
        private bool IsVBMethodCall(IElement element)
        {
            if (!ParserServices.HasLanguageService)
                return false;

            ILanguageService service = ParserServices.LanguageService;

            if (!service.IsBasic)
                return false;

            return element is IMethodReferenceExpression;
        }

        private bool InNamespaceReference(IExpression expr)
        {
            if (expr == null)
                return false;

            // Rejects the namespace reference itself and anything nested inside it, so names
            // written in the directive do not count as uses of it.
            return expr.ElementType == LanguageElementType.NamespaceReference || expr.GetParent(LanguageElementType.NamespaceReference) != null;
        }

        private bool IsAlias(IElement element)
        {
            if (element == null)
                return false;

            string name = element.Name;

            if (string.IsNullOrEmpty(name))
                return false;

            return _Aliases != null && _Aliases.ContainsKey(name);
        }

        private bool ElementIsValidExpression(IElement element)
        {
            bool isValid = (element is ITypeReferenceExpression ||
                            element is IElementReferenceExpression ||
                            element is IMethodCallExpression ||
                            element is IMethodCallStatement ||
                            IsVBMethodCall(element));

            if (!isValid)
                return false;

            // A candidate passes if the first-level filter accepts it, or else if it resolves to
            // an extension method in one of the file's imported namespaces.
            if (!ElementHasValidLevel(element) && !ElementIsValidExtensionMethod(element))
                    return false;

            if (InNamespaceReference(element as IExpression))
                return false;

            return true;
        }

        private bool ElementIsValidAttribute(IElement element)
        {
            return element is IAttributeElement;
        }

        private bool ElementIsValidQueryExpression(IElement element)
        {
            return element is IQueryExpressionBase;
        }

        private bool ElementHasValidLevel(IElement element)
        {
            // For calls, the level is judged on the call's Source rather than on the call node,
            // when the call exposes one.
            if (element is IMethodCallExpression || element is IMethodCallStatement)
            {
                IWithSource with = element as IWithSource;

                if (with != null)
                    element = with.Source;
            }

            return _LevelFilter.Apply(element);
        }

        private bool ElementIsValidExtensionMethod(IElement element)
        {
            // The extension-method lookup is turned off when the settings report a version older
            // than the one named here.
            if (SolriNex.VSSettings != null && SolriNex.VSSettings.VersionLessThan(VisualStudioVersion.VS2008))
                return false;

            if (!(element is IMethodCallExpression || element is IMethodCallStatement))
                return false;

            if (_NamespaceReferences == null || _NamespaceReferences.Length == 0)
                return false;

            IProjectElement project = element.Project;

            if (project == null)
                return false;

            string name = element.Name;

            // A call with an empty name borrows its Source's name, so the lookup still has a
            // method name to search for.
            if (string.IsNullOrEmpty(name))
            {
                IWithSource with = element as IWithSource;

                if (with != null && with.Source != null)
                    name = with.Source.Name;
            }
            
            bool caseSensitive = ParserServices.LanguageService.IsCaseSensitive;

            // Returns on the first namespace with a match; with imports A and B, a match in A
            // means B is never searched.
            for (int index = 0; index < _NamespaceReferences.Length; index ++)
            {
                IElementCollection items = project.FindExtensionMethods(_NamespaceReferences[index], name, caseSensitive);

                if (items != null && items.Count > 0)
                    return true;
            }

            return false;

        }

        private bool IsLocalOrFieldDeclaration(IElement element)
        {
            return this.Resolver.IsLocalOrFieldDeclaration(element as LanguageElement);
        }

        private bool IsKeyword(IElement element)
        {
            if (SolriNex.Language == null)
                return false;

            ITypeReferenceExpression typeReference = element as ITypeReferenceExpression;

            if (typeReference == null)
                return false;

            return SolriNex.Language.IsBuiltInType(typeReference.Name);
        }

        /// <summary>
        /// Query detection comes first, so HasQueries is set even for elements that the later
        /// checks reject.
        /// </summary>
        public override bool Apply(IElement element)
        {
            if (ElementIsValidQueryExpression(element))
                _HasQueries = true;

            if (!(ElementIsValidExpression(element) || ElementIsValidAttribute(element)))
                return false;

            if (IsKeyword(element))
                return false;

            // Aliases are recorded as used but are not reported as references, so the caller can
            // learn alias use only through UsedAliases.
            if (IsAlias(element))
            {
                // A linear Contains keeps each alias name once, however often it occurs.
                if (!_UsedAliases.Contains(element.Name))
                    _UsedAliases.Add(element.Name);

                return false;
            }

            // This check runs last, so the resolver is consulted only for elements that passed
            // every cheaper test.
            if (IsLocalOrFieldDeclaration(element))
                return false;


            return true;
        }

        public ScopeReferencesResolver Resolver
        {
            get { return _Resolver; }
            set { _Resolver = value; }
        }

        public bool HasQueries
        {
            get { return _HasQueries; }
        }

        public string[] UsedAliases
        {
            get 
            {
                // Returns an empty array rather than null, so callers can iterate the result
                // without a null check.
                if (_UsedAliases == null || _UsedAliases.Count == 0)
                    return new string[]{};

                return (string[])_UsedAliases.ToArray(typeof(string));
            }
        }
    }

    public class OptimizeReferencesOptions
    {
        private NamespaceReferencesSortMode _SortMode;
        private bool _SortSystemReferences;
        private bool _StoreSystemReference;
        
        /// <summary>
        /// With a protected constructor, outside code gets instances only through LoadFrom or
        /// Default, or through a subclass.
        /// </summary>
        protected OptimizeReferencesOptions()
        {
            _SortMode = NamespaceReferencesSortMode.None;
            _SortSystemReferences = false;
            _StoreSystemReference = true;
        }

        public static OptimizeReferencesOptions LoadFrom(DecoupledStorage storage)
        {
            OptimizeReferencesOptions options = new OptimizeReferencesOptions();

            options.Load(storage);

            return options;
        }

        public void Load(DecoupledStorage storage)
        {
            // A null storage leaves the current values unchanged.
            if (storage == null)
                return;

            // The fallback values passed to each read match the constructor's defaults for the two
            // booleans; the sort mode falls back to 0 cast to the enum.
            _SortMode = (NamespaceReferencesSortMode)storage.ReadInt32("Options", "NamespaceReferencesSortMode", 0);
            _SortSystemReferences = storage.ReadBoolean("Options", "SortSystemReferences", false);
            _StoreSystemReference = storage.ReadBoolean("Options", "StoreSystemReference", true);
        }

        public void Save(DecoupledStorage storage)
        {
            if (storage == null)
                return;

            // Uses the same section and key names as Load, so a saved set of options reads back
            // unchanged.
            storage.WriteInt32("Options", "NamespaceReferencesSortMode", (int)_SortMode);
            storage.WriteBoolean("Options", "SortSystemReferences", _SortSystemReferences);
            storage.WriteBoolean("Options", "StoreSystemReference", _StoreSystemReference);    
        }

        /// <summary>
        /// Each access builds a fresh instance, so changing the returned object never affects what
        /// later callers get.
        /// </summary>
        public static OptimizeReferencesOptions Default
        {
            get { return new OptimizeReferencesOptions(); }
        }

        public bool StoreSystemReference
        {
            get { return _StoreSystemReference; }
            set 
            {
                if (_StoreSystemReference == value)
                    return;

                _StoreSystemReference = value;
            }
        }

        public bool SortSystemReferences
        {
            get { return _SortSystemReferences; }
            set 
            {
                if (_SortSystemReferences == value)
                    return;

                _SortSystemReferences = value;
            }
        }

        public NamespaceReferencesSortMode SortMode
        {
            get { return _SortMode; }
            set 
            {
                if (_SortMode == value)
                    return;

                _SortMode = value;
            }
        }
    }
}
