namespace DevExpress.ZenmeRix.AssemblyParser {
	/// <summary>
	/// The target machine stored in the PE file header.
	/// </summary>
	internal enum Machine : ushort {
		i386 = 0x014C,
		AMD64 = 0x8664
	}
}
