/*
 * Decides whether a method or property can be made static. It returns false as soon as the member
 * fails one of a series of cheap structural checks on its declaration: it is already static,
 * abstract, virtual, an override or extern; it implements an interface member; it belongs to an
 * interface; or it is a constructor or an event handler. Only after all of these pass does it walk
 * the member's this, base and name references. ReachesInstance decides whether each of those
 * references uses an instance member of the declaring type or of one of its base types.
 */
using DevExpress.SolriNex.StructuralParser;

namespace FensaRia
{
    /// <summary>
    /// A method or property can be static when it is an instance member with a body of its own
    /// that overrides, implements and handles nothing, and its code reaches no instance member of
    /// its type (no this or base, no unqualified reference to an instance member).
    /// </summary>
    public class MakeMemberStaticHelper : ContentAvailabilityHelperBase
    {
        public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element)
        {
            IMemberElement member = element as IMemberElement;
            // Only methods (any IMethodElement) and properties are considered. Fields, events and
            // every other element are rejected here.
            if (member == null || !(member is IMethodElement || element.ElementType == LanguageElementType.Property))
                return false;
            // Members that are already static, or that take part in virtual dispatch (abstract,
            // virtual, override), cannot become static without changing their meaning. An extern
            // member has no code to inspect.
            if (member.IsStatic || member.IsAbstract || member.IsVirtual || member.IsOverride || member.IsExtern)
                return false;
            // Interface implementations, whether explicit or listed in Implements, have to stay
            // instance members to satisfy the interface.
            if (member.IsExplicitInterfaceMember || (member.Implements != null && member.Implements.Count > 0))
                return false;
            ITypeElement type = element.ParentType;
            // A member that has no parent type, or whose parent type is an interface, is rejected.
            if (type == null || type.ElementType == LanguageElementType.Interface)
                return false;
            IMethodElement method = member as IMethodElement;
            if (method != null)
            {
                // Constructors, destructors, type initializers, operators and InitializeComponent
                // are all tied to instances or have fixed signatures, so they are excluded.
                if (method.IsConstructor || method.IsDestructor || method.IsTypeInitializer || method.IsClassOperator || IsInitializeComponent(method))
                    return false;
                if (method.HandlesExpressions != null && method.HandlesExpressions.Count > 0)
                    return false;
                // A method wired to an event through a Handles clause or the resolve result keeps
                // its instance signature. A null resolveResult skips only the second of these
                // checks.
                if (resolveResult != null && resolveResult.IsEventHandler(method))
                    return false;
            }
            // A method without a body of its own is rejected. Properties skip this check and go on
            // to the reference scan.
            if (!HasCode(element, false) && method != null)
                return false;
            // Only this, base and name references are visited. Any one of them that reaches an
            // instance member stops the scan with false.
            IElementFilter filter = new ElementTypeFilter(typeof(IThisReferenceExpression), typeof(IBaseReferenceExpression), typeof(IReferenceExpression));
            foreach (IElement child in SourceModelUtils.GetElementEnumerator(element, filter))
                if (ReachesInstance(child, type))
                    return false;
            return true;
        }

        static bool ReachesInstance(IElement element, ITypeElement type)
        {
            if (element is IThisReferenceExpression || element is IBaseReferenceExpression)
                return true;
            IReferenceExpression reference = element as IReferenceExpression;
            // A qualified reference such as other.Count does not, by itself, use this instance.
            // Neither does a reference that names a type.
            if (reference == null || reference.NameQualifier != null || element is ITypeReferenceExpression)
                return false;
            IMemberElement declaration = element.GetDeclaration() as IMemberElement;
            // Static members and nested types are ignored, as are locals and parameters, whose
            // declarations do not have a type as their parent. A reference that cannot be resolved
            // to a member is ignored too.
            if (declaration == null || declaration.IsStatic || declaration is ITypeElement || !(declaration.Parent is ITypeElement))
                return false;
            ITypeElement declaringType = declaration.ParentType;
            // Constants are ignored because a const is implicitly static.
            if (declaringType == null || declaration.ElementType == LanguageElementType.Const)
                return false;
            // The reference uses the instance when the member is declared in this type or in a
            // type it derives from. For example, reading a field count declared in the same class
            // returns true, and the refactoring is not offered.
            return declaringType.FullName == type.FullName || type.DescendsFrom(declaringType);
        }
    }
}
