/*
 * Validates a PE file, then reads its file header, optional header and section table in sequence
 * from one ByteReader, which the header objects read through this instance. ResolveRVA maps a
 * relative virtual address to a file offset through the sections; MetaData uses it to find the
 * metadata bytes.
 */
using System;
using DevExpress.SolriNex.Common;
using System.Collections.ObjectModel;

namespace DevExpress.ZenmeRix.AssemblyParser
{
    internal class PEImage
    {
        internal PEImage(ByteReader reader)
        {
            if (reader == null)
                throw new ArgumentNullException("reader");            

            if (reader.ReadUInt16() != 0x5A4D)
                throw new ArgumentException("Not a valid assembly. Could not find MS-DOS signature.", "stream");

            // Offset 0x3C of the MS-DOS header holds the file position of the PE signature, so the
            // reader jumps there.
            reader.Position = 0x3C;
            reader.Position = reader.ReadInt32();

            if (reader.ReadUInt32() != 0x00004550)
                throw new ArgumentException("Not a valid assembly. Could not find PE signature.", "stream");

            m_Reader = reader;
            // m_Reader is assigned first because the header constructors read through this object,
            // in file layout order.
            m_FileHeader = new FileHeader(this);
            m_OptionalHeader = new OptionalHeader(this);

            SectionHeader[] sections = new SectionHeader[m_FileHeader.NumberOfSections];
            for (int count = 0; count < sections.Length; count++)
            {
                sections[count] = new SectionHeader(this);
            }
            m_Sections = new ReadOnlyCollection<SectionHeader>(sections);
        }

        internal int ResolveRVA(int virtualAddress)
        {
            foreach (SectionHeader section in m_Sections)
            {
                // Example: a section at virtual address 0x2000 with raw data at 0x400 maps RVA
                // 0x2050 to 0x450; an address outside every section is returned unchanged.
                if (virtualAddress >= section.VirtualAddress && virtualAddress <= section.VirtualAddress + section.VirtualSize)
                    return section.PointerToRawData + (virtualAddress - section.VirtualAddress);
            }

            return virtualAddress;
        }

        /// <summary>
        /// Both flags come from the file header machine field, not from the optional header magic,
        /// so another machine value reports neither.
        /// </summary>
        internal bool Is32Bit
        {
            get { return m_FileHeader.Machine == Machine.i386; }
        }

        internal bool Is64Bit
        {
            get { return m_FileHeader.Machine == Machine.AMD64; }
        }

        internal ByteReader Reader
        {
            get { return m_Reader; }
        }

        internal FileHeader FileHeader
        {
            get { return m_FileHeader; }
        }

        internal OptionalHeader OptionalHeader
        {
            get { return m_OptionalHeader; }
        }

        internal ReadOnlyCollection<SectionHeader> Sections
        {
            get { return m_Sections; }
        }

        private ByteReader m_Reader;
        private FileHeader m_FileHeader;
        private OptionalHeader m_OptionalHeader;
        private ReadOnlyCollection<SectionHeader> m_Sections;
    }
}
