/*
 * Decodes the PE optional header from the image's shared reader, which PEImage leaves just past
 * the file header. One flag taken from the magic sets the width of BaseOfData, ImageBase and the
 * four stack and heap sizes, so both layouts fill the same fields. The loop then reads as many
 * data directories as NumberOfRvaAndSizes states. Of all the fields, only that list is readable
 * from outside, and it is used to locate the CLI header. The reader ends just past the last
 * directory, where PEImage starts reading section headers.
 */
using System;
using DevExpress.SolriNex.Common;
using System.Collections.ObjectModel;
using System.Collections.Generic;



namespace DevExpress.ZenmeRix.AssemblyParser
{
    /// <summary>
    /// Reads the PE optional header field by field, right after the file header. The layout depends
    /// on the magic, its first field.
    /// </summary>
    internal sealed class OptionalHeader : Header
    {
        #region Ctor

        internal OptionalHeader(PEImage peImage) : base(peImage)
        {
            m_Magic = ReadUInt16();
            m_MajorLinkerVersion = ReadByte();
            m_MinorLinkerVersion = ReadByte();
            m_SizeOfCode = ReadUInt32();
            m_SizeOfInitializedData = ReadUInt32();
            m_SizeOfUninitializedData = ReadUInt32();
            m_AddressOfEntryPoint = ReadUInt32();
            m_BaseOfCode = ReadUInt32();

            // The layout follows the optional header magic: only PE32+ (0x20B) takes the wider
            // 64-bit layout.
            bool is32Bit = m_Magic != 0x20B;

            // PE32 has a 4-byte BaseOfData field that PE32+ omits; the 64-bit case stores 0 so the
            // field still has a defined value.
            if (is32Bit)
            {
                m_BaseOfData = ReadUInt32(); 
            }
            else
            {
                m_BaseOfData = 0;
            }

            if (is32Bit)
            {
                // m_ImageBase is a ulong so both the 4-byte PE32 and the 8-byte PE32+ forms fit.
                m_ImageBase = ReadUInt32();
            }
            else
            {
                m_ImageBase = ReadUInt64();
            }

            m_SectionAlignment = ReadUInt32();
            m_FileAlignment = ReadUInt32();
            m_MajorOperatingSystemVersion = ReadUInt16();
            m_MinorOperatingSystemVersion = ReadUInt16();
            m_MajorImageVersion = ReadUInt16();
            m_MinorImageVersion = ReadUInt16();
            m_MajorSubsystemVersion = ReadUInt16();
            m_MinorSubsystemVersion = ReadUInt16();
            m_Win32VersionValue = ReadUInt32();
            m_SizeOfImage = ReadUInt32();
            m_SizeOfHeaders = ReadUInt32();
            m_CheckSum = ReadUInt32();
            m_Subsystem = ReadUInt16();
            m_DllCharacteristics = ReadUInt16();

            // With these widths the standard fields total 28 bytes in PE32 and 24 in PE32+, and
            // the Windows fields 68 versus 88, so the directories start at header offset 96 or
            // 112.
            if (is32Bit)
            {
                m_SizeOfStackReserve = ReadUInt32();
                m_SizeOfStackCommit = ReadUInt32();
                m_SizeOfHeapReserve = ReadUInt32();
                m_SizeOfHeapCommit = ReadUInt32();
            }
            else
            {
                m_SizeOfStackReserve = ReadUInt64();
                m_SizeOfStackCommit = ReadUInt64();
                m_SizeOfHeapReserve = ReadUInt64();
                m_SizeOfHeapCommit = ReadUInt64();
            }

            m_LoaderFlags = ReadUInt32();
            // The loop count is the file's own value, and each DataDirectory reads its entry from
            // the shared reader in turn.
            m_NumberOfRvaAndSizes = ReadUInt32();

            List<DataDirectory> dataDirectories = new List<DataDirectory>();
            for (uint count = 0; count < m_NumberOfRvaAndSizes; count++)
            {
                dataDirectories.Add(new DataDirectory(peImage));
            }
            m_DataDirectories = new ReadOnlyCollection<DataDirectory>(dataDirectories);
        }

        internal ReadOnlyCollection<DataDirectory> DataDirectories
        {
            get { return m_DataDirectories; }
        }

        #endregion

        /// <summary>
        /// Holds the value that chose the layout: 0x20B selects PE32+, and any other value the PE32
        /// widths.
        /// </summary>
        private UInt16 m_Magic;
        private byte m_MajorLinkerVersion;
        private byte m_MinorLinkerVersion;
        private uint m_SizeOfCode;
        private uint m_SizeOfInitializedData;
        private uint m_SizeOfUninitializedData;
        private uint m_AddressOfEntryPoint;
        private uint m_BaseOfCode;
        private uint m_BaseOfData;
        private ulong m_ImageBase;
        private uint m_SectionAlignment;
        private uint m_FileAlignment;
        private UInt16 m_MajorOperatingSystemVersion;
        private UInt16 m_MinorOperatingSystemVersion;
        private UInt16 m_MajorImageVersion;
        private UInt16 m_MinorImageVersion;
        private UInt16 m_MajorSubsystemVersion;
        private UInt16 m_MinorSubsystemVersion;
        private uint m_Win32VersionValue;
        private uint m_SizeOfImage;
        private uint m_SizeOfHeaders;
        private uint m_CheckSum;
        private UInt16 m_Subsystem;
        private UInt16 m_DllCharacteristics;
        /// <summary>
        /// Stored as ulong for the same reason as ImageBase: PE32+ writes these four sizes in 8
        /// bytes.
        /// </summary>
        private ulong m_SizeOfStackReserve;
        private ulong m_SizeOfStackCommit;
        private ulong m_SizeOfHeapReserve;
        private ulong m_SizeOfHeapCommit;
        private uint m_LoaderFlags;
        private uint m_NumberOfRvaAndSizes;
        private ReadOnlyCollection<DataDirectory> m_DataDirectories;
    }
    
}
