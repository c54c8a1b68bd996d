using System;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core {
	/// <summary>
	/// Private methods that nothing calls. A private method can only be called from its own type,
	/// so that type is searched; a partial type has other parts elsewhere, so the solution is.
	/// </summary>
	public class UnusedPrivateMethodIssueSearcher : UnusedElementIssueSearcher {
		protected override Type[] GetDeclarationTypes() {
			return new Type[] { typeof(IMethodElement) };
		}
		/// <summary>
		/// Constructors, destructors, operators, explicit interface members and the designer's
		/// InitializeComponent are reached without a call by name, and are not reported.
		/// </summary>
		protected override bool CanCheckUnusedDeclaration(IElement declaration) {
			IMethodElement method = declaration as IMethodElement;
			if (method == null || method.Visibility != MemberVisibility.Private)
				return false;
			if (method.IsConstructor || method.IsDestructor || method.IsTypeInitializer || method.IsClassOperator)
				return false;
			return !method.IsExplicitInterfaceMember && !method.IsInitializeComponent();
		}
		protected override IElement GetSearchScope(IElement scope, IElement declaration) {
			ITypeElement type = declaration.ParentType;
			if (type == null)
				return scope;
			if (type.IsPartial)
				return declaration.Solution as IElement;
			return type;
		}
		protected override string IssueName {
			get { return "Unused member"; }
		}
	}
}
