/*
 * Decides whether one ElementWrapper belongs in the navigation list by checking location,
 * visibility, element kind and name, in that order. Location, access and type are flag sets
 * matched against values derived from the wrapper. The name check delegates to a CStringFilter and
 * writes its match results back onto the wrapper for its painter. The class has only static
 * members and a private constructor, so it is never instantiated.
 */
using System;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_QuickNav
{
    #region class ElementFilter - (41)
	/// <summary>
	/// Summary description for ElementFilter.
	/// </summary>
	public class ElementFilter
	{
        private ElementFilter() { }

        #region Element properties - (2)

        /// <summary>
        /// Maps the wrapper's visibility onto a single AccessFilters flag. Any other visibility,
        /// such as the Illegal value a wrapper gets for non-member elements, becomes Invalid, which
        /// AccessIsAllowed rejects.
        /// </summary>
        private static AccessFilters GetElementAccess(ElementWrapper element)
        {
            switch (element.Visibility)
            {
                case MemberVisibility.Private:
                    return AccessFilters.Private;
                case MemberVisibility.Protected:
                    return AccessFilters.Protected;
                case MemberVisibility.ProtectedInternal:
                    return AccessFilters.ProtectedInternal;
                case MemberVisibility.Internal:
                    return AccessFilters.Internal;
                case MemberVisibility.Public:
                    return AccessFilters.Public;
            }
            return AccessFilters.Invalid;
        }

        /// <summary>
        /// Groups parser element kinds into filter categories. Constructors count as Class or
        /// Struct, variables and enum members count as Field unless the wrapper is local, and
        /// parameters always count as local. Unlisted kinds become Invalid and never pass the type
        /// check.
        /// </summary>
        private static ElementTypes GetElementType(ElementWrapper element)
        {

            switch (element.ElementType)
            {
                case LanguageElementType.Method:
                case LanguageElementType.VBSub:
                    return ElementTypes.Method;
                case LanguageElementType.Property:
                    return ElementTypes.Property;
                case LanguageElementType.Variable :
                case LanguageElementType.VariableDeclarator:
                case LanguageElementType.EnumElement:
                    if (element.IsLocal)
                        return ElementTypes.LocalVariablesAndParameters;
                    return ElementTypes.Field;
                case LanguageElementType.Event:
                    return ElementTypes.Event;
                case LanguageElementType.Parameter:
                    return ElementTypes.LocalVariablesAndParameters;
                case LanguageElementType.Class:
                case LanguageElementType.CSharpConstructor:
                case LanguageElementType.VBClass:
                    return ElementTypes.Class;
                case LanguageElementType.Assembly:
                    return ElementTypes.Module;
                case LanguageElementType.Interface:
                    return ElementTypes.Interface;
                case LanguageElementType.Struct:
                case LanguageElementType.VBStructure:
                case LanguageElementType.CSharpStructureConstructor:
                    return ElementTypes.Struct;
                case LanguageElementType.Enum:
                    return ElementTypes.Enum;
                case LanguageElementType.Delegate:
                    return ElementTypes.Delegate;
                case LanguageElementType.Namespace:
                    return ElementTypes.NameSpace;
                case LanguageElementType.SourceFile:
                    return ElementTypes.SourceFile;
            }
            return ElementTypes.Invalid;
        }

        #endregion Element properties

        #region Check filtered types and access - (2)

        /// <summary>
        /// Passes only when every bit of elementType is set in typeFilters; for example a Method
        /// element passes a Method|Property filter but not a Field-only one.
        /// </summary>
        private static bool TypeIsAllowed(ElementTypes typeFilters, ElementTypes elementType)
        {
            if (elementType == ElementTypes.Invalid)
                return false;
            return (typeFilters & elementType) == elementType;
        }

        private static bool AccessIsAllowed(AccessFilters accessFilters, AccessFilters elementAccess)
        {
            if (elementAccess == AccessFilters.Invalid)
                return false;
            return (accessFilters & elementAccess) == elementAccess;
        }

        #endregion Check filtered types and access

        #region ElementWrapper members - (2)

        private static bool ElementTypeIsSupported(ElementTypes typeFilters, ElementWrapper element)
        {
            return TypeIsAllowed(typeFilters, GetElementType(element));
        }

        private static bool ElementVisibilityIsSupported(AccessFilters accessFilters, ElementWrapper element)
        {
            return AccessIsAllowed(accessFilters, GetElementAccess(element));
        }

        #endregion ElementWrapper members

        #region Location filters - (1)

        /// <summary>
        /// Local elements bypass the location filter entirely. Otherwise the wrapper's InActive
        /// flags, which are set outside this class, decide the result; an unrecognised filter value
        /// rejects the element.
        /// </summary>
        private static bool ElementLocationIsSupported(LocationFilters locationFilters, ElementWrapper wrapper)
        {
            if (wrapper.IsLocal)
                return true;
            switch (locationFilters)
            {
                case LocationFilters.AllFiles:
                    return true;
                case LocationFilters.CurrentFile:
                    return wrapper.InActiveFile;
                case LocationFilters.CurrentNamespace:
                    return wrapper.InActiveNamespace;
                case LocationFilters.CurrentSolution:
                    return wrapper.InActiveSolution;
                case LocationFilters.CurrentProject:
                    return wrapper.InActiveProject;
            }
            return false;
        }

        #endregion Location filters

        #region Apply filters - (2)

        /// <summary>
        /// Visibility is checked only for non-local elements; local elements go straight from the
        /// location check to the type check.
        /// </summary>
        private static bool ApplyFilters(LocationFilters location, AccessFilters access, ElementTypes types, ElementWrapper element)
        {
            // check location
            if (!ElementLocationIsSupported(location, element))
                return false;

            // check access
            if (!element.IsLocal)
                if (!ElementVisibilityIsSupported(access, element))
                    return false;

            // check type
            if (!ElementTypeIsSupported(types, element))
                return false;
            return true;
        }

        /// <summary>
        /// When name filtering is off, the wrapper's match data is left as it was. An empty filter
        /// text accepts without calling IsFiltered, which clears MatchColl to null and
        /// HasUpperCaseMatch to false. Otherwise the filter's results are stored on the wrapper,
        /// which passes them on to its painter.
        /// </summary>
        private static bool ApplyNameFilter(bool filterName, string filterText, CStringFilter stringFilter, ElementWrapper element)
        {
            if (!filterName)
                return true;
            System.Text.RegularExpressions.MatchCollection matchColl = null;
            bool hasUpperCaseMatch = false;
            bool res = SolriNex.StrUtil.IsNullOrEmpty(filterText) ||
                stringFilter.IsFiltered(element.Name, element.UpperCaseLetters, out matchColl, out hasUpperCaseMatch);
            element.MatchColl = matchColl;
            element.HasUpperCaseMatch = hasUpperCaseMatch;
            return res;
        }

        #endregion Apply filters

        #region Public - (2)

        public static bool Accept(LocationFilters location, AccessFilters access, ElementTypes types, bool filterName, string filterText, CStringFilter stringFilter,
            ElementWrapper element)
        {
            if (element == null)
                return false;
            // The && short-circuits, so an element rejected by the structural filters never
            // reaches the name filter and keeps whatever match data it already had.
            return ApplyFilters(location, access, types, element) &&
                ApplyNameFilter(filterName, filterText, stringFilter, element);
        }

        /// <summary>
        /// Applies only the name check and skips the location, access and type filters.
        /// </summary>
        public static bool Accept(bool filterName, string filterText, CStringFilter stringFilter, ElementWrapper element)
        {
            if (element == null)
                return false;
            return ApplyNameFilter(filterName, filterText, stringFilter, element);
        }

        #endregion Public
    }
	#endregion class ElementFilter
}
