/*
 * Decides whether a parsed class declaration is persistent for the XPO mapper and offers that
 * check to the host through IXPOServices, registering itself as the XPO engine on initialization
 * and unregistering on finalization. IsPersistent first walks the base-class chain, comparing each
 * base against three ancestor types found by full name in the project's assemblies. If no such
 * ancestor is found, it falls back to a Persistent attribute. A NonPersistent attribute then
 * overrides either positive result. Base types are resolved through one lazily created static
 * resolver.
 */
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix.XPO;

namespace DX_XPOSupport
{
    public class XPOSupportPlugIn : StandardPlugIn, IXPOServices
    {
        private System.ComponentModel.Container components = null;
        private static SourceTreeResolver _Resolver;
        private ITypeElement[] _PersistentAncestors;

        public XPOSupportPlugIn()
        {
            InitializeComponent();
        }

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
            // Base initialization runs before registering, and FinalizePlugIn unregisters before
            // calling the base, so the engine is registered only while the plug-in is fully set
            // up.
            DevExpress.SolriNex.Core.SolriNex.Interfaces.RegisterXPOEngine(this);
        }

        public override void FinalizePlugIn()
        {
            DevExpress.SolriNex.Core.SolriNex.Interfaces.UnregisterXPOEngine();
            base.FinalizePlugIn();
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            ((System.ComponentModel.ISupportInitialize)this).BeginInit();
            ((System.ComponentModel.ISupportInitialize)this).EndInit();
        }

        /// <summary>
        /// Matches by reference with ==, not Equals, and a null list counts as no match, which is
        /// how a null ancestor array from GetPersistentAncestors ends up as false.
        /// </summary>
        private bool Contains(System.Collections.ICollection list, object entry)
        {
            if (list == null)
                return false;
            foreach (object item in list)
            {
                if (item == entry)
                    return true;
            }
            return false;
        }

        private ITypeElement[] GetPersistentAncestors(IProjectElement projectElement)
        {
            // The lookup is cached per plug-in instance once every entry resolves, and is run
            // again for the next project that asks while any entry is null; entries may be null
            // when that project does not reference the mapper's assembly.
            if (_PersistentAncestors != null && _PersistentAncestors[0] != null && _PersistentAncestors[1] != null && _PersistentAncestors[2] != null)
                return _PersistentAncestors;
            // A null project returns null without touching the cached array.
            if (projectElement == null)
                return null;

            // A fresh array replaces any partly resolved one, so the lookup runs again against the
            // asking project.
            _PersistentAncestors = new ITypeElement[3];
            _PersistentAncestors[0] = (ITypeElement)projectElement.FindByFullNameInsideAssemblies("DevExpress.Xpo.XPObject", false, true);
            _PersistentAncestors[1] = (ITypeElement)projectElement.FindByFullNameInsideAssemblies("DevExpress.Xpo.XPBaseObject", false, true);
            _PersistentAncestors[2] = (ITypeElement)projectElement.FindByFullNameInsideAssemblies("DevExpress.Xpo.XPCustomObject", false, true);
            return _PersistentAncestors;
        }
        private bool HasAttribute(CodeElement codeElement, string attributeName)
        {
            if (codeElement == null)
                return false;
            if (codeElement.AttributeCount > 0)
            {
                foreach (DevExpress.SolriNex.StructuralParser.Attribute attr in codeElement.Attributes)
                {
                    // StartsWith is only a cheap prefilter. For example, a PersistentAlias
                    // attribute passes it, but its full name does not equal
                    // DevExpress.Xpo.PersistentAttribute, so the loop moves on.
                    if (attr.Name.StartsWith(attributeName))
                    {
                        ITypeElement attributeDeclaration = attr.GetDeclaration(false) as ITypeElement;
                        // The first prefix match whose declaration cannot be resolved ends the
                        // search with false, and later attributes are not checked.
                        if (attributeDeclaration == null)
                            return false;
                        if (attributeDeclaration.FullName == "DevExpress.Xpo." + attributeName + "Attribute")
                            return true;
                    }
                }
            }
            return false;
        }
        private bool HasPersistentAttribute(CodeElement codeElement)
        {
            return HasAttribute(codeElement, "Persistent");
        }
        private bool HasNonPersistentAttribute(CodeElement codeElement)
        {
            return HasAttribute(codeElement, "NonPersistent");
        }
        private bool HasPersistentAncestor(ITypeElement typeElement)
        {
            System.Collections.ArrayList inspectedTypes = new System.Collections.ArrayList();
            return HasPersistentAncestor(typeElement, inspectedTypes);
        }
        /// <summary>
        /// inspectedTypes records visited classes so that a cyclic base chain stops with false
        /// instead of recursing without end. Structs, interfaces and other non-class elements
        /// return false at once.
        /// </summary>
        private bool HasPersistentAncestor(ITypeElement typeElement, System.Collections.ArrayList inspectedTypes)
        {
            if ((typeElement == null) || (inspectedTypes == null))
                return false;
            if (typeElement.ElementType != LanguageElementType.Class)
                return false;
            if (inspectedTypes.Contains(typeElement))
                return false;
            inspectedTypes.Add(typeElement);

            ITypeElement baseTypeElement = typeElement.GetBaseType(Resolver);

            if ((baseTypeElement != null) && (baseTypeElement.ElementType == LanguageElementType.Class)) 
            {
                // Only base types are compared against the ancestor list, never the starting type
                // itself, so declaring XPObject itself is not reported as persistent by this path.
                if (Contains(this.GetPersistentAncestors(typeElement.Project), baseTypeElement))
                    return true;
                return HasPersistentAncestor(baseTypeElement, inspectedTypes);
            }
            return false;
        }

        /// <summary>
        /// For example, a class deriving from XPObject but marked NonPersistent yields true, then
        /// false. A class with only a Persistent attribute yields false, then true, then stays
        /// true.
        /// </summary>
        public bool IsPersistent(TypeDeclaration type)
        {
            bool result = HasPersistentAncestor(type);
            if (!result)
                result = HasPersistentAttribute(type);
            if (result)
                result = !HasNonPersistentAttribute(type);
            return result;
        }

        /// <summary>
        /// The resolver is static, so it is shared by every instance. It is created on first use
        /// and never reset, and its options make it search assemblies and cache their elements.
        /// </summary>
        private static SourceTreeResolver Resolver 
        {
            get 
            {
                if (_Resolver == null)
                {
                    SourceTreeResolverOptions options = new SourceTreeResolverOptions();
                    options.CacheElementsFromAssemblies = true;
                    options.SearchInAssemblies = true;
                    _Resolver = new SourceTreeResolver(options);
                }
                return _Resolver;
            }
        }
    }
}
