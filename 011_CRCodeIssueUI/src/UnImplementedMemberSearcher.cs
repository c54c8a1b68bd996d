/*
 * Searches every type in the checked scope and warns "Member is not implemented" on methods and
 * properties whose bodies hold nothing beyond throwing NotImplementedException. An empty body also
 * counts as unimplemented. Abstract, virtual, interface, constructor, destructor, prototype,
 * bodiless partial, auto-implemented and imported members are never reported. For partial or
 * multi-file types, a member is checked only when the scope is the file where it first appears, so
 * each member is reported in only one file.
 */
using System;
using System.Collections.Generic;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    public class UnImplementedMemberSearcher : BaseCodeIssueSearcher
    {
        /// <summary>
        /// An empty or missing body counts as no user code. After the base HasCode check, any child
        /// that is not `throw new NotImplementedException()` counts as user code, including
        /// statements that are not throws at all. A NotImplementedException throw still counts as
        /// user code if IsUserException accepts it.
        /// </summary>
        bool HasUserCode(ScopeResolveResult resolveResult, IMethodElement method)
        {
            if (method == null)
                return false;

            IElementCollection codeChildren = method.CodeChildren;

            if (codeChildren == null || codeChildren.Count == 0)
                return false;

            if (HasCode(resolveResult, codeChildren, true))
                return true;

            foreach (IElement element in codeChildren)
            {
                IThrowStatement throwStatement = element as IThrowStatement;

                if (!IsNotImplementedException(resolveResult, throwStatement))
                    return true;

                if (IsUserException(resolveResult, throwStatement))
                    return true;
            }

            return false;
        }

        bool IsNotImplementedException(IElement type)
        {
            if (type == null)
                return false;

            // Exact full-name match, so subclasses of NotImplementedException do not count.
            return type.FullName == "System.NotImplementedException";
        }

        /// <summary>
        /// Only `throw new X(...)` forms are examined; rethrowing a variable returns false. With a
        /// resolve result, the type comes from its reference mapping, and a missing mapping gives
        /// false. Without one, the type is resolved through the source tree resolver.
        /// </summary>
        bool IsNotImplementedException(ScopeResolveResult resolveResult, IThrowStatement throwStatement)
        {
            if (throwStatement == null)
                return false;

            IObjectCreationExpression objectCreation = throwStatement.Expression as IObjectCreationExpression;

            if (objectCreation != null)
            {
                ITypeReferenceExpression objectType = objectCreation.ObjectType;

                if (objectType != null)
                {
                    if (resolveResult != null)
                    {
                        ReferenceDeclarationMapping mapping = resolveResult.GetReferenceDeclarationMapping();
                        if (mapping != null)
                        {
                            IElement reference = mapping[objectType];
                            return IsNotImplementedException(reference);
                        }
                    }
                    else
                    {
                        IElement reference = objectType.Resolve(ParserServices.SourceTreeResolver);
                        return IsNotImplementedException(reference);
                    }
                }
            }

            return false;
        }

        bool IsUnimplementedMethod(ScopeResolveResult resolveResult, IMemberElement member)
        {
            IMethodElement method = member as IMethodElement;

            if (method == null)
                return false;

            if (method.IsVirtual)
                return false;

            if (method.IsConstructor || method.IsDestructor)
                return false;

            if (method is IMethodPrototypeElement)
                return false;

            // A partial method with no body is only a declaration and is not judged.
            if (method.IsPartial && !method.HasDelimitedBlock)
                return false;
                        
            return !HasUserCode(resolveResult, method);
        }

        bool IsUnimplementedProperty(ScopeResolveResult resolveResult, IMemberElement member)
        {
            IPropertyElement property = member as IPropertyElement;

            if (property == null)
                return false;

            if (property.IsAutoImplemented)
                return false;

            // One empty accessor is enough: a property with a real getter and an empty setter is
            // still flagged.
            if (property.GetMethod != null && !HasUserCode(resolveResult, property.GetMethod))
                return true;

            if (property.SetMethod != null && !HasUserCode(resolveResult, property.SetMethod))
                return true;

            return false;
        }

        bool IsImported(IMemberElement member)
        {
            if (member == null)
                return false;

            return member.IsExtern || HasDllImportAttribute(member);
        }

        bool IsInterfaceMember(IMemberElement member)
        {
            if (member == null)
                return false;

            return member.ParentType is IInterfaceElement;
        }

        /// <summary>
        /// Files are matched by name. If the scope is not a source file, the cast gives null and
        /// the member is skipped.
        /// </summary>
        bool IsValidMemberSourceFile(ISourceFile activeFile, IMemberElement member)
        {
            if (activeFile == null || member == null || member.FirstFile == null)
                return false;

            return member.FirstFile.Name == activeFile.Name;
        }

        public bool IsUnimplemented(ScopeResolveResult resolveResult, IMemberElement member)
        {
            if (member == null)
                return false;

            return IsUnimplementedMethod(resolveResult, member)
                || IsUnimplementedProperty(resolveResult, member);
        }

        public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea)
        {
            IElement element = ea.Scope;

            if (element == null)
                return;

            IEnumerable<IElement> typeElements = SourceModelUtils.GetElementEnumerator(element, new ElementTypeFilter(typeof(ITypeElement)));
            
            foreach (IElement typeElement in typeElements)
            {
                ITypeElement type = typeElement as ITypeElement;

                if (type == null || (type is IInterfaceElement))
                    continue;

                // Resolved again for each type inside the loop; the same result is shared by all
                // members of that type.
                ScopeResolveResult resolveResult = ea.ResolveScope();
                    
                foreach (IMemberElement member in type.Members)
                {
                    if (member.IsAbstract || IsInterfaceMember(member))
                        continue;

                    if ((type.IsPartial || type.Files.Count > 1) && !IsValidMemberSourceFile(ea.Scope as ISourceFile, member))
                        continue;

                    if (!IsUnimplemented(resolveResult, member))
                        continue;

                    // Checked after IsUnimplemented, so extern or DllImport members, which have no
                    // body, are dropped even though they look unimplemented.
                    if (IsImported(member))
                        continue;

                    ea.AddWarning(member.FirstRange, "Member is not implemented");
                }
            }
        }
    }
}
