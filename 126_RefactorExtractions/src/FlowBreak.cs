using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_Extractions
{
	/// <summary>
	/// A statement of the extracted code that jumps out of it (a return, a break...).
	/// </summary>
	public class FlowBreak : CodeRange
	{
		LanguageElement _Element;

		public FlowBreak(SmartTextBuffer buffer, SourceRange range, LanguageElement element)
			: base(buffer, range)
		{
			_Element = element;
			_Name = element.Name;
		}

		public LanguageElement Element
		{
			get { return _Element; }
		}
	}
}
