using System.Collections.Generic;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor;

namespace Refactor_MoveMembers {
	/// <summary>
	///	The "DependencyResolver" class returns dependent members for selected member.
	/// </summary>
	internal sealed class DependencyResolver {
		private static SourceTreeResolver _SourceTreeResolver;
		private static void CleanUp() {
			_SourceTreeResolver = null;
		}
		private static void AddNamespaceDependency(List<string> namespaces, IElement declaration) {
			if (namespaces == null || declaration == null)
				return;
			INamespaceElement parentNamespace = declaration.ParentNamespace;
			if (parentNamespace == null)
				return;
			string fullName = parentNamespace.FullName;
			// For native C++ the System namespace is never reported as a dependency.
			if (SolriNex.Language.IsNativeCPlusPlus && fullName == "System")
				return;
			if (!namespaces.Contains(fullName))
				namespaces.Add(fullName);
		}
		// Checks if the given declaration is inside the types that declare the specified member
		private static bool IsInsideBaseTypes(IElementCollection baseTypes, ITypeElement activeType, IElement declaration) {
			if (baseTypes == null || activeType == null || declaration == null)
				return false;
			ITypeElement declarationType = declaration.ParentType;
			if (declarationType == null)
				return false;
			// Current type of declaration
			if (declarationType.FullName == activeType.FullName)
				return true;
			// Parent types
			foreach (ITypeElement scope in baseTypes)
				if (scope.FullName == declarationType.FullName)
					return true;
			return false;
		}
		// Checks if the given declaration is local to current element
		private static bool IsLocalDeclaration(IElement targetElement, IElement declaration) {
			if (targetElement == null || declaration == null)
				return false;
			// A declaration counts as local when its name starts inside the element's first range,
			// such as a parameter or a local variable.
			return targetElement.FirstRange.Contains(declaration.FirstNameRange.Start);
		}
		// Resolves dependent members
		private static void ResolveDependentMembers(IElementCollection result, IElementCollection baseTypes, IElement element, List<string> namespaces) {
			ITypeElement activeType = element.ParentType;
			if (baseTypes == null || activeType == null)
				return;
			// Dependent members are found from the places that refer to this element, unlike
			// ResolveReferencedMembers, which walks the declarations this element uses.
			IElementCollection references = element.FindAllReferences();
			if (references == null)
				return;
			foreach (IElement declaration in references) {
				// The namespace is recorded before any filter runs, so it is listed even for
				// declarations from referenced assemblies or other types.
				AddNamespaceDependency(namespaces, declaration);
				if (declaration.InReferencedAssembly)
					continue;
				// Checks if the declaration is within the base member types
				if (!IsInsideBaseTypes(baseTypes, activeType, declaration))
					continue;
				// Checks if the declaration is local within the element
				if (IsLocalDeclaration(element, declaration))
					continue;
				IMemberElement member = declaration.ParentMember;
				if (member == null)
					continue;
				// Adding the member before recursing stops cycles: a member that refers back to
				// one already found is not resolved again.
				if (!result.Contains(member)) {
					// Add the found member
					result.Add(member);
					// Resolve dependent members
					ResolveDependentMembers(result, baseTypes, member, namespaces);
				}
				// Prevent StackOverflow (In a rare case when there are more than 1000 dependent members)
				if (result.Count > INT_MaxElementsCount)
					break;
			}
		}
		// Resolves referenced members
		private static void ResolveReferencedMembers(IElementCollection result, IElementCollection baseTypes, IElement element, List<string> namespaces) {
			ITypeElement activeType = element.ParentType;
			if (baseTypes == null || activeType == null)
				return;
			// References are resolved only within the source range of the declaring type.
			var lineRange = activeType.FirstRange.ToSourceRange();
			var referenceFilter = new ReferenceFilter(lineRange);
			var resolver = new ScopeReferencesResolver(referenceFilter);
			ScopeResolveResult resolveResult = resolver.Resolve(element);
			IElement[]	declarations = resolveResult.Declarations;
			foreach (IElement declaration in declarations) {
				AddNamespaceDependency(namespaces, declaration);
				if (declaration.InReferencedAssembly)
					continue;
				// Checks if the declaration is within the base member types
				if (!IsInsideBaseTypes(baseTypes, activeType, declaration))
					continue;
				// Checks if the declaration is local within the element
				if (IsLocalDeclaration(element, declaration))
					continue;
				// An implicit local declaration is never added to the result, but its own
				// references are still followed.
				if (!result.Contains(declaration)) {
					// Add the found element
					if (!(declaration is ILocalDeclaration) || !((ILocalDeclaration)declaration).IsImplicit)
						result.Add(declaration);
					// Resolve referenced members
					ResolveReferencedMembers(result, baseTypes, declaration, namespaces);
				}
				// Prevent StackOverflow (In a rare case when there are more than 1000 referenced members)
				if (result.Count > INT_MaxElementsCount)
					break;
			}
		}
		/// <summary>
		/// Returns the referenced members for specified member.
		/// </summary>
		/// <param name="member">The member whose referenced members need to be returned</param>
		public static IElementCollection GetReferencedMembers(IMemberElement member, out List<string> namespaces) {
			// The namespace list is created before the null checks, so callers always receive a
			// non-null list, empty when nothing was resolved.
			namespaces = new List<string>();
			IElementCollection result = new IElementCollection();
			if (member == null)
				return result;
			IElementCollection baseTypes = RefactoringHelper.GetBaseTypes(member);
			if (baseTypes == null)
				return result;
			// The shared resolver is created lazily on first use; EndResolve and CleanUp in the
			// finally block run even if resolving throws, so the next call always starts with a
			// fresh resolver.
			Resolver.BeginResolve();
			try {
				ResolveReferencedMembers(result, baseTypes, member, namespaces);
			}
			finally {
				Resolver.EndResolve();
				CleanUp();
			}
			return result;
		}
		/// <summary>
		/// Returns dependent members for specified member.
		/// </summary>
		/// <param name="member">The member whose dependent members need to be returned</param>
		public static IElementCollection GetDependentMembers(IMemberElement member, out List<string> namespaces) {
			namespaces = new List<string>();
			IElementCollection result = new IElementCollection();
			if (member == null)
				return result;
			IElementCollection baseTypes = RefactoringHelper.GetBaseTypes(member);
			if (baseTypes == null)
				return result;
			Resolver.BeginResolve();
			try {
				ResolveDependentMembers(result, baseTypes, member, namespaces);
			}
			finally {
				Resolver.EndResolve();
				CleanUp();
			}
			return result;
		}
		private static SourceTreeResolver Resolver {
			get {
				if (_SourceTreeResolver == null)
					_SourceTreeResolver = new SourceTreeResolver();
				return _SourceTreeResolver;
			}
		}
		private const int INT_MaxElementsCount = 1000;

	}
}
