/*
 * Parses a CLI header by moving the shared image reader to the address given in the image's CLI
 * data directory. It then reads the header's fields in layout order, with each nested
 * DataDirectory consuming the next eight bytes from the same reader. Only the runtime version and
 * the metadata directory are exposed.
 */
namespace DevExpress.ZenmeRix.AssemblyParser {
	internal class CLIHeader : Header {
		uint m_Cb;
		short m_MajorRuntimeVersion;
		short m_MinorRuntimeVersion;
		DataDirectory m_MetaData;
		ulong m_Flags;
		uint m_EntryPoint;
		DataDirectory m_Resources;
		DataDirectory m_StrongNameSignature;
		DataDirectory m_CodeManagerTable;
		DataDirectory m_VTableFixups;
		DataDirectory m_ExportAddressTableJumps;
		DataDirectory m_ManagedNativeHeader;
		internal CLIHeader(PEImage peImage) : base(peImage) {
			// The reads below must stay in this order, because each one continues from where the
			// previous one left the reader.
			peImage.Reader.Position = peImage.ResolveRVA(peImage.OptionalHeader.DataDirectories[(int)DataDirectoryIndex.CLIHeader].VirtualAddress);
			m_Cb = ReadUInt32();
			m_MajorRuntimeVersion = ReadInt16();
			m_MinorRuntimeVersion = ReadInt16();
			m_MetaData = new DataDirectory(peImage);
			m_Flags = ReadUInt64();
			m_EntryPoint = ReadUInt32();
			m_Resources = new DataDirectory(peImage);
			m_StrongNameSignature = new DataDirectory(peImage);
			m_CodeManagerTable = new DataDirectory(peImage);
			m_VTableFixups = new DataDirectory(peImage);
			m_ExportAddressTableJumps = new DataDirectory(peImage);
			m_ManagedNativeHeader = new DataDirectory(peImage);
		}
		internal short MajorRuntimeVersion {
			get { 
				return m_MajorRuntimeVersion; 
			}
		}
		internal short MinorRuntimeVersion {
			get { 
				return m_MinorRuntimeVersion; 
			}
		}
		internal DataDirectory MetaData {
			get { 
				return m_MetaData; 
			}
		}
	}
}
