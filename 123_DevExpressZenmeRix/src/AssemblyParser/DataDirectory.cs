/*
 * Reads an address and a size as two consecutive 32-bit integers from the image reader's current
 * position.
 */
namespace DevExpress.ZenmeRix.AssemblyParser {
	internal sealed class DataDirectory : Header {
		int m_VirtualAddress;
		int m_Size;
		internal DataDirectory(PEImage peImage) : base(peImage) {
			m_VirtualAddress = ReadInt32();
			m_Size = ReadInt32();
		}
		internal int VirtualAddress {
			get { 
				return m_VirtualAddress; 
			}
		}
		internal int Size {
			get { 
				return m_Size; 
			}
		}
	}
}
