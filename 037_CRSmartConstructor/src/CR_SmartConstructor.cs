/*
 * Declares two delegate signatures, one returning an Assignment built from a member, plus an enum
 * of four ordering modes.
 */
namespace CR_SmartConstructor
{
	public delegate void AcceptedEventHandler(object sender, CheckFieldsArgs args);
	public delegate DevExpress.SolriNex.StructuralParser.Assignment AssignmentGenerationEventHandler(DevExpress.SolriNex.StructuralParser.Member field, bool pasteMarker);

	public enum FieldSelectorSortMode 
	{
		ByDeclaration, ByName, ByType, None
	}
}
