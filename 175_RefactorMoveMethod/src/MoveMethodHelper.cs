using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_MoveMethod
{
	/// <summary>
	/// When a method defined in its class may move to the source file, and the code written for it.
	/// </summary>
	public sealed class MoveMethodHelper
	{
		private MoveMethodHelper() { }

		/// <summary>
		/// A method with a body, defined in its class, with the caret on its name and no selection
		/// beyond the name.
		/// </summary>
		public static bool MoveMethodAvailable(Method method, TextViewSelection selection, SourcePoint caret)
		{
			if (method == null || method.NameQualifier != null || method.NodeCount == 0 && !method.HasDelimitedBlock)
				return false;
			if (selection != null && selection.Exists && !method.NameRange.Contains(selection.Range))
				return false;
			return method.NameRange.Contains(caret);
		}

		/// <summary>
		/// The code of the element; its last line break is kept only when asked for.
		/// </summary>
		public static string GenerateElementCode(LanguageElement element, bool withLineTerminator)
		{
			string code = SolriNex.Language.GenerateElement(element);
			return withLineTerminator ? code : SolriNex.StrUtil.RemoveLastLineTerminator(code);
		}

		public static string GetMethodCode(Method method)
		{
			return GetMethodCode(method, false);
		}

		public static string GetMethodCode(Method method, bool withLineTerminator)
		{
			return GenerateElementCode(method, withLineTerminator);
		}
	}
}
