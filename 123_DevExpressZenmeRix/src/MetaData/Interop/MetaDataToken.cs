namespace DevExpress.ZenmeRix.MetaData.Interop {
	/// <summary>
	/// Builds and splits metadata tokens (table in the high byte, 1-based row id in the low three
	/// bytes) and decodes the coded indexes of ECMA-335 Partition II, 24.2.6.
	/// </summary>
	static class MetaDataToken {
		public static readonly CorTokenType[] TypeDefOrRef = { CorTokenType.mdtTypeDef, CorTokenType.mdtTypeRef, CorTokenType.mdtTypeSpec };
		public static readonly CorTokenType[] HasConstant = { CorTokenType.mdtFieldDef, CorTokenType.mdtParamDef, CorTokenType.mdtProperty };
		public static readonly CorTokenType[] HasCustomAttribute = {
			CorTokenType.mdtMethodDef, CorTokenType.mdtFieldDef, CorTokenType.mdtTypeRef, CorTokenType.mdtTypeDef,
			CorTokenType.mdtParamDef, CorTokenType.mdtInterfaceImpl, CorTokenType.mdtMemberRef, CorTokenType.mdtModule,
			CorTokenType.mdtPermission, CorTokenType.mdtProperty, CorTokenType.mdtEvent, CorTokenType.mdtSignature,
			CorTokenType.mdtModuleRef, CorTokenType.mdtTypeSpec, CorTokenType.mdtAssembly, CorTokenType.mdtAssemblyRef,
			CorTokenType.mdtFile, CorTokenType.mdtExportedType, CorTokenType.mdtManifestResource };
		/// <summary>
		/// Tags 0, 1 and 4 are unused; they decode to module tokens, which name no constructor.
		/// </summary>
		public static readonly CorTokenType[] CustomAttributeType = { CorTokenType.mdtModule, CorTokenType.mdtModule, CorTokenType.mdtMethodDef, CorTokenType.mdtMemberRef, CorTokenType.mdtModule };
		public static readonly CorTokenType[] MemberRefParent = { CorTokenType.mdtTypeDef, CorTokenType.mdtTypeRef, CorTokenType.mdtModuleRef, CorTokenType.mdtMethodDef, CorTokenType.mdtTypeSpec };
		public static readonly CorTokenType[] HasSemantics = { CorTokenType.mdtEvent, CorTokenType.mdtProperty };
		public static readonly CorTokenType[] ResolutionScope = { CorTokenType.mdtModule, CorTokenType.mdtModuleRef, CorTokenType.mdtAssemblyRef, CorTokenType.mdtTypeRef };
		public static readonly CorTokenType[] TypeOrMethodDef = { CorTokenType.mdtTypeDef, CorTokenType.mdtMethodDef };
		public static readonly CorTokenType[] Implementation = { CorTokenType.mdtFile, CorTokenType.mdtAssemblyRef, CorTokenType.mdtExportedType };

		public static uint TokenFromRid(uint rid, uint tokenType) {
			return rid | tokenType;
		}
		public static uint RidFromToken(uint token) {
			return token & 0x00FFFFFF;
		}
		public static CorTokenType TypeFromToken(uint token) {
			return (CorTokenType)(token & 0xFF000000);
		}
		/// <summary>
		/// A token whose row id is 0 names no row.
		/// </summary>
		public static bool IsNilToken(uint token) {
			return RidFromToken(token) == 0;
		}
		/// <summary>
		/// The low bits of a coded index pick one of the tables (as many bits as the table count
		/// needs), the rest is the row id. For example TypeDefOrRef 0x49 is tag 1 (TypeRef), row 0x12.
		/// A row id of 0 stays a nil token of that table.
		/// </summary>
		public static uint FromCodedIndex(uint codedIndex, CorTokenType[] tables) {
			int bits = 1;
			while((1 << bits) < tables.Length)
				bits++;
			uint tag = codedIndex & (uint)((1 << bits) - 1);
			if(tag >= tables.Length)
				return 0;
			return TokenFromRid(codedIndex >> bits, (uint)tables[tag]);
		}
	}
}
