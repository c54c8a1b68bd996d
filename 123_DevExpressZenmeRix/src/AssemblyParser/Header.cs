/*
 * Serves as the base for image header parsers. It holds the PEImage and forwards every read to
 * that image's single reader, so constructing a header consumes bytes from wherever the reader
 * stands, and headers must be created in layout order. A null image is rejected at construction.
 */
using System;

namespace DevExpress.ZenmeRix.AssemblyParser {
	internal abstract class Header {
		PEImage m_PEImage;
		internal Header(PEImage peImage) {
			if(peImage == null) 
				throw new ArgumentNullException("peImage");
			m_PEImage = peImage;
		}
		protected byte[] ReadBytes(int count) {
			return m_PEImage.Reader.Read(count);
		}
		protected byte ReadByte() {
			return m_PEImage.Reader.ReadByte();
		}
		protected short ReadInt16() {
			return m_PEImage.Reader.ReadInt16();
		}
		protected ushort ReadUInt16() {
			return m_PEImage.Reader.ReadUInt16();
		}
		protected int ReadInt32() {
			return m_PEImage.Reader.ReadInt32();
		}
		protected uint ReadUInt32() {
			return m_PEImage.Reader.ReadUInt32();
		}
		protected long ReadInt64() {
			return m_PEImage.Reader.ReadInt64();
		}
		protected ulong ReadUInt64() {
			return m_PEImage.Reader.ReadUInt64();
		}
		protected PEImage PEImage {
			get { 
				return m_PEImage; 
			}
		}
	}
}
