using DevExpress.SolriNex.StructuralParser;

namespace Refactor_InlineResult {
	/// <summary>
	/// The helpers Introduce Result Variable's analysis and replacement call beside its main file.
	/// </summary>
	public partial class IntroduceResultVariablePlugIn {
		/// <summary>
		/// True when the call is made through a delegate (a variable, parameter, field, property or event of a
		/// delegate type) rather than to a method.
		/// </summary>
		bool MethodReferenceIsDelegate(MethodReferenceExpression reference) {
			if (reference == null)
				return false;
			IElement declaration = reference.GetDeclaration();
			if (declaration == null || declaration is IMethodElement)
				return false;
			IHasType typed = declaration as IHasType;
			if (typed == null || typed.Type == null)
				return false;
			return typed.Type.Resolve(ParserServices.SourceTreeResolver) is IDelegateElement;
		}
		/// <summary>
		/// Puts the assignment of the return's value to the result variable in the return's place.
		/// </summary>
		void ReplaceReturnWithAssignment(Return ret, string varName) {
			if (ret == null || ret.Parent == null)
				return;
			Assignment assignment = GetVariableAssignment(ret, varName);
			if (assignment != null)
				ret.Parent.ReplaceNode(ret, assignment);
		}
	}
}
