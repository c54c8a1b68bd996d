/*
 * Qualifies type references in a cloned member whenever they point at types nested inside the
 * original member's enclosing type. ProcessInnerTypes collects the type references of the original
 * and the clone in matching order, resolves each original one, and when it resolves to a nested
 * type, rewrites the clone's reference into a chain of enclosing scope names. A static resolver is
 * created lazily for this work and discarded in a finally block when ProcessInnerTypes returns, so
 * each call starts with a new resolver.
 */
using System;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_IntroduceParameterObject
{
    public sealed class ObjectHelper
    {
        #region Static Fields

        /// <summary>
        /// Lives only during one ProcessInnerTypes call; cleared in its finally block.
        /// </summary>
        static ISourceTreeResolver _Resolver;

        #endregion //Static Fields

        #region Ctors

        /// <summary>
        /// Private so the class cannot be instantiated; every member is static.
        /// </summary>
        ObjectHelper() { }

        #endregion //Ctors

        #region Methods

        /// <summary>
        /// Prefixes reference with the names of nestedType's enclosing scopes, innermost first,
        /// stopping once the scope that matches type has been added. For nestedType
        /// Outer.Inner.Leaf and type Outer, the reference gains base Inner, then Inner gains base
        /// Outer, which matches and stops, giving Outer.Inner.Leaf. If nestedType already matches
        /// type nothing is changed.
        /// </summary>
        static void AddQualifierToReference(TypeReferenceExpression reference, TypeDeclaration type, TypeDeclaration nestedType)
        {
            TypeReferenceExpression currentReference = reference;
            if (LiteModelUtils.DeclarationsMatch(Resolver, type, nestedType))
                return;

            LanguageElement parentScope = nestedType;
            while (parentScope.Parent != null)
            {
                parentScope = parentScope.Parent;

                // The reference kind is read before BaseType is replaced and written back after,
                // so the reference keeps its original kind.
                TypeReferenceType refType = currentReference.TypeReferenceType;
                // Update current reference object
                currentReference.BaseType = new TypeReferenceExpression(parentScope.Name);
                currentReference.TypeReferenceType = refType;
                if (LiteModelUtils.DeclarationsMatch(Resolver, parentScope, type))
                    return;

                // The next iteration qualifies the scope reference just added, building the chain
                // outward.
                currentReference = currentReference.BaseType;
            }
        }

        /// <summary>
        /// Follows BaseType through element-type wrappers such as arrays or pointers to the
        /// underlying type, so int[] yields the int reference.
        /// </summary>
        static TypeReferenceExpression StripFromModifiers(TypeReferenceExpression type)
        {
            TypeReferenceExpression baseType = type;
            while (baseType.HasElementType && baseType.BaseType != null)
                baseType = baseType.BaseType;

            return baseType;
        }

        /// <summary>
        /// Matching uses the resolver's declaration comparison rather than object identity, so an
        /// equivalent declaration from another tree is found.
        /// </summary>
        static LanguageElement FindElement(LanguageElementCollection elements, LanguageElement element)
        {
            for (int i = 0; i < elements.Count; i++)
            {
                if (LiteModelUtils.DeclarationsMatch(Resolver, elements[i], element))
                    return elements[i];
            }
            return null;
        }

        static bool ContainsElement(LanguageElementCollection elements, LanguageElement element)
        {
            return FindElement(elements, element) != null;
        }

        static void RemoveElement(LanguageElementCollection elements, LanguageElement element)
        {
            LanguageElement found = FindElement(elements, element);
            if (found == null)
                return;

            elements.Remove(found);
        }

        /// <summary>
        /// Collects every type reference in the element and its descendants in tree order, which is
        /// what lets ProcessInnerTypes pair the original and clone lists by index.
        /// </summary>
        static LanguageElementCollection GetTypeReferenceExpressions(CodeElement element, bool stripFromModifiers)
        {
            LanguageElementCollection results = new LanguageElementCollection();

            System.Collections.IEnumerable typeReferences = new ElementEnumerable(element, LanguageElementType.TypeReferenceExpression, true);
            foreach (TypeReferenceExpression typeRef in typeReferences)
            {
                if (stripFromModifiers)
                    results.Add(StripFromModifiers(typeRef));
                else
                    results.Add(typeRef);
            }

            return results;
        }

        static TypeDeclaration GetType(TypeReferenceExpression typeRef)
        {
            if (typeRef == null)
                return null;

            ITypeElement typeElement = Resolver.ResolveType(typeRef) as ITypeElement;
            if (typeElement == null)
                return null;

            return LanguageElementRestorer.ConvertToLanguageElement(typeElement) as TypeDeclaration;
        }

        /// <summary>
        /// Returns the types found inside the given type with the type itself removed when it
        /// appears in the list.
        /// </summary>
        static LanguageElementCollection GetNestedTypes(TypeDeclaration type)
        {
            if (type == null)
                return null;

            LanguageElementCollection results = SourceModelUtils.GetTypes(type, true);
            if (results == null || results.Count == 0)
                return results;

            RemoveElement(results, type);
            return results;
        }

        /// <summary>
        /// Returns false only when a referenced nested type is found and the active language uses
        /// serial member order; otherwise returns true after qualifying references in the clone.
        /// </summary>
        public static bool ProcessInnerTypes(AccessSpecifiedElement element, AccessSpecifiedElement clone)
        {
            try
            {
                TypeDeclaration elementParentType = element.GetParentClassInterfaceStructOrModule() as TypeDeclaration;
                LanguageElementCollection nestedTypes = GetNestedTypes(elementParentType) ;

                if (elementParentType == null || nestedTypes == null || nestedTypes.Count == 0)
                    return true;

                // Collect type reference expressions from original and modified element
                LanguageElementCollection originalTypes = GetTypeReferenceExpressions(element, true);
                LanguageElementCollection modifiedTypes = GetTypeReferenceExpressions(clone, true);

                for (int i = 0; i < originalTypes.Count; i++)
                {
                    // The lists are paired by position, so original references without a
                    // counterpart in the clone are skipped.
                    if (i >= modifiedTypes.Count)
                        continue;

                    TypeReferenceExpression originalType = originalTypes[i] as TypeReferenceExpression;
                    TypeReferenceExpression modifiedType = modifiedTypes[i] as TypeReferenceExpression;
                    TypeDeclaration originalTypeElement = GetType(originalType);
                    if (originalTypeElement == null)
                        continue;

                    if (ContainsElement(nestedTypes, originalTypeElement))
                    {
                        // Not support refactoring when serial parameters order is used
                        if (SolriNex.Language.HasSerialMembersOrder())
                            return false;

                        AddQualifierToReference(modifiedType, elementParentType, originalTypeElement);
                    }
                }

                return true;
            }
            finally
            {
                // Dropping the resolver here means the next call builds a new one against the
                // current source tree.
                _Resolver = null;
            }
        }
        #endregion //Methods

        #region Properties

        static ISourceTreeResolver Resolver
        {
            get
            {
                // Created on demand because ProcessInnerTypes clears it at the end of each call.
                if (_Resolver == null)
                {
                    _Resolver = new SourceTreeResolver();
                }

                return _Resolver;
            }
        }

        #endregion //Properties
    }
}
