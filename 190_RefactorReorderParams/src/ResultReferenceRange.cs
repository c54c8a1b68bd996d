using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_ReorderParams
{
	/// <summary>
	/// A use of a function's implicit result variable (its name, in Visual Basic) in the code
	/// range, which becomes the name of the parameter that returns the value instead.
	/// </summary>
	public class ResultReferenceRange
	{
		TextReference _Reference;

		public ResultReferenceRange(CodeRange codeRange, ElementReferenceExpression reference)
		{
			_Reference = codeRange.CreateReference(reference.Range.ExtractFromDocument(codeRange.SaveTextRange.Start));
		}

		public void ChangeReference(string name)
		{
			_Reference.Text = name;
		}
	}
}
