/*
 * Reads a PE file header's fields in their on-disk order from the image reader's current position:
 * machine, section count, timestamp, symbol table pointer, symbol count, optional header size and
 * characteristics. Only the machine and the section count are exposed.
 */
namespace DevExpress.ZenmeRix.AssemblyParser {
	internal sealed class FileHeader : Header {
		Machine m_Machine;
		ushort m_NumberOfSections;
		uint m_TimeDateStamp;
		uint m_PointerToSymbolTable;
		uint m_NumberOfSymbols;
		ushort m_SizeOfOptionalHeader;
		ushort m_Characteristics;
		internal FileHeader(PEImage peImage) : base(peImage) {
			m_Machine = (Machine)ReadUInt16();
			m_NumberOfSections = ReadUInt16();
			m_TimeDateStamp = ReadUInt32();
			m_PointerToSymbolTable = ReadUInt32();
			m_NumberOfSymbols = ReadUInt32();
			m_SizeOfOptionalHeader = ReadUInt16();
			m_Characteristics = ReadUInt16();
		}
		internal Machine Machine {
			get { 
				return m_Machine; 
			}
		}
		internal int NumberOfSections {
			get { 
				return m_NumberOfSections; 
			}
		}
	}
}
