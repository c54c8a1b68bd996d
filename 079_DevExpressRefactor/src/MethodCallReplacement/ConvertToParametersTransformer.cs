using System;
using System.Collections.Specialized;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.Refactor.MethodCallReplacement {
	/// <summary>
	/// Rewrites a call whose parameter was taken apart into parameters for its members: the
	/// argument passed for it gives the arguments for them.
	/// </summary>
	public class ConvertToParametersTransformer {
		private MethodCallRange _MethodCallRange;

		public ConvertToParametersTransformer(MethodCallRange call) {
			_MethodCallRange = call;
		}

		/// <summary>
		/// The argument for parameter paramNumber, obj, becomes obj.Name for each name of
		/// memberNames, in the order of convertedParameters.
		/// </summary>
		public void MakeTransformation(int paramNumber, LanguageElementCollection convertedParameters, StringCollection memberNames) {
			ArgumentRange argument = _MethodCallRange.GetArgumentByDeclarationNumber(paramNumber);
			if (argument == null || memberNames == null || memberNames.Count == 0)
				return;
			string qualifier = argument.Text.Trim();
			string accessOperator = SignatureChanger.GetAccessOperator(LanguageElementType.ElementReferenceExpression);
			string[] arguments = new string[Math.Min(convertedParameters.Count, memberNames.Count)];
			for (int i = 0; i < arguments.Length; i++)
				arguments[i] = qualifier + accessOperator + memberNames[i];
			argument.Text = string.Join(", ", arguments);
		}
	}
}
