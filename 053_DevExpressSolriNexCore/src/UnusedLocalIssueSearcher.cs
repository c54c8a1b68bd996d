using System;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core {
	/// <summary>
	/// Local variables that are declared and never read or written afterwards, looked for in
	/// the member that declares them.
	/// </summary>
	public class UnusedLocalIssueSearcher : UnusedElementIssueSearcher {
		protected override Type[] GetDeclarationTypes() {
			return new Type[] { typeof(IVariableDeclarationStatement) };
		}
		/// <summary>
		/// Parameters also show up as local declarations; they are left to the callers' signature
		/// and not reported.
		/// </summary>
		protected override bool CanCheckUnusedDeclaration(IElement declaration) {
			IVariableDeclarationStatement variable = declaration as IVariableDeclarationStatement;
			return variable != null && variable.IsLocal && !(declaration is IParameterElement);
		}
		protected override IElement GetSearchScope(IElement scope, IElement declaration) {
			IElement member = declaration.ParentMember;
			return member != null ? member : scope;
		}
		protected override string IssueName {
			get { return "Unused variable"; }
		}
	}
}
