/*
 * Names the metadata tables by number, from Module at 0 to NestedClass at 41, in the numbering the
 * CLI metadata format uses. IMetaDataScope.GetTable takes one of these values. The numbers are
 * fixed by that format, so entries must not be renumbered. The pointer tables, such as FieldPtr,
 * and the ENCLog and ENCMap tables keep their slots as well.
 */
namespace DevExpress.ZenmeRix.MetaData {
	public enum MetaDataTableType {
		Module = 0,
		TypeRef = 1,
		TypeDef = 2,
		FieldPtr = 3,
		Field = 4,
		MethodPtr = 5,
		Method = 6,
		ParamPtr = 7,
		Param = 8,
		InterfaceImpl = 9,
		MemberRef = 10,
		Constant = 11,
		CustomAttribute = 12,
		FieldMarshal = 13,
		DeclSecurity = 14,
		ClassLayout = 15,
		FieldLayout = 16,
		StandAloneSig = 17,
		EventMap = 18,
		EventPtr = 19,
		Event = 20,
		PropertyMap = 21,
		PropertyPtr = 22,
		Property = 23,
		MethodSemantics = 24,
		MethodImpl = 25,
		ModuleRef = 26,
		TypeSpec = 27,
		ImplMap = 28,
		FieldRVA = 29,
		ENCLog = 30,
		ENCMap = 31,
		Assembly = 32,
		AssemblyProcessor = 33,
		AssemblyOS = 34,
		AssemblyRef = 35,
		AssemblyRefProcessor = 36,
		AssemblyRefOS = 37,
		File = 38,
		ExportedType = 39,
		ManifestResource = 40,
		NestedClass = 41,
	}
}
