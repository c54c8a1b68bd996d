/*
 * Reads one 40-byte section table entry from the image's reader: an 8-byte name, four 32-bit size
 * and position fields, two pointers, two 16-bit counts and the characteristics. The virtual
 * address, virtual size and raw-data pointer feed PEImage.ResolveRVA.
 */
using System;
using DevExpress.SolriNex.Common;

namespace DevExpress.ZenmeRix.AssemblyParser
{
    internal class SectionHeader : Header
    {
        #region Ctor

        internal SectionHeader(PEImage peImage) : base(peImage)
        {
            byte[] rawName = ReadBytes(8);
            m_Name = Bytes.ToString(rawName);
            // Kept as signed int, matching the int addresses that ResolveRVA compares them with.
            m_VirtualSize = ReadInt32();
            m_VirtualAddress = ReadInt32();
            m_SizeOfRawData = ReadInt32();
            m_PointerToRawData = ReadInt32();
            m_PointerToRelocations = ReadUInt32();
            m_PointerToLinenumbers = ReadUInt32();
            m_NumberOfRelocations = ReadUInt16();
            m_NumberOfLinenumbers = ReadUInt16();
            m_Characteristics = ReadUInt32();
        }

        internal int VirtualSize
        {
            get { return m_VirtualSize; }
        }

        internal int VirtualAddress
        {
            get { return m_VirtualAddress; }
        }

        internal int SizeOfRawData
        {
            get { return m_SizeOfRawData; }
        }

        internal int PointerToRawData
        {
            get { return m_PointerToRawData; }
        }

        #endregion

        private string m_Name;
        private int m_VirtualSize;
        private int m_VirtualAddress;
        private int m_SizeOfRawData;
        private int m_PointerToRawData;
        private uint m_PointerToRelocations;
        private uint m_PointerToLinenumbers;
        private UInt16 m_NumberOfRelocations;
        private UInt16 m_NumberOfLinenumbers;
        private uint m_Characteristics;
    }
}
