/*
 * Parses the CLI metadata root held in a byte array and answers lookups from its heaps and table
 * stream. FromImageStream and FromBytes validate the PE image, find the CLI header through data
 * directory 14 and read the metadata bytes. The constructor then checks the root and reads the
 * stream headers. It builds the heaps, each reading through a ByteReader bounded to its own
 * stream. After CleanUp, heap lookups, Rows and AllSchemes return null or Guid.Empty.
 */
using System;
using System.IO;
using DevExpress.SolriNex.Common;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.ZenmeRix.AssemblyParser
{
    internal class MetaData
	{
		public MetaData(byte[] data)
		{
			if (data == null)
				throw new ArgumentNullException("data");

			m_Data = data;
			ByteReader reader = new ByteReader(data);

			// signature 0x424A5342
			uint signature = reader.ReadUInt32();
			if (signature != 0x424A5342)
				throw new ArgumentException("Invalid metadata signature.", "reader");

			// The root puts the version length at byte 12, after the 4-byte signature, two 2-byte
			// version numbers and a 4-byte reserved field; the version text starts at 16.
			reader.Position = 12;
			int stringLength = reader.ReadInt32();
			// Checked before reading so a corrupt length cannot run past the array; a 100-byte
			// root allows at most 84 bytes of version text.
			if (stringLength < 0 || stringLength > data.Length - 16)
				throw new ArgumentException("Invalid metadata version length.", "data");
			byte[] versionBytes = reader.Read(stringLength);
			m_Version = Bytes.ToString(versionBytes);

			// Skips the 2-byte flags field after the version text; with a 12-byte version the
			// stream count sits at 16 + 12 + 2 = 30.
			reader.Position = 16 + stringLength + 2;
			short streamHeadersCount = reader.ReadInt16();
			if (streamHeadersCount < 0)
				throw new ArgumentException("Invalid metadata stream count.", "data");

			StreamHeader[] headers = new StreamHeader[streamHeadersCount];
			// Headers are read one after another from the same reader, so each must consume
			// exactly its own bytes before the next one starts.
			for (int count = 0; count < streamHeadersCount; count++)
			{
				headers[count] = new StreamHeader(this, reader);
			}

			m_StreamHeaders = new ReadOnlyCollection<StreamHeader>(headers);

			// The heaps call GetByteReaderForStream, which searches m_StreamHeaders, so they must
			// be created after that field is assigned.
			m_StringHeap = new StringsHeap(this);
			m_BlobHeap  = new BlobHeap(this);
			m_GuidHeap = new GuidHeap(this);
			m_TableStream = new TableStream(this);

		}

		private StreamHeader StreamHeaderByName(string name)
		{
			if (name == null)
				throw new ArgumentNullException("name");

			foreach (StreamHeader header in m_StreamHeaders)
			{
				if (header.Name == name)
					return header;
			}

			return null;
		}

		public ByteReader GetByteReaderForStream(string name)
		{
			if (name == null)
				throw new ArgumentNullException("name");

			StreamHeader header = StreamHeaderByName(name);
			if (header == null)
				return null;

			// Subtracting Size rather than adding it to Offset keeps the sum from overflowing;
			// with 1000 bytes, Offset 900 and Size 200 fail because 900 > 800.
			if (header.Offset < 0 || header.Size < 0 || header.Offset > m_Data.Length - header.Size)
				return null;

			return new ByteReader(m_Data, header.Offset, header.Size);
		}

		public ReadOnlyCollection<StreamHeader> StreamHeaders
		{
			get { return m_StreamHeaders; }
		}

		internal TableStream TableStream
		{
			get { return m_TableStream; }
		}

		public string Version
		{
			get { return m_Version; }
		}

		public static MetaData FromImageStream(Stream stream)
		{
			ByteReader reader = ByteReader.FromStream(stream);
            PEImage peImage = new PEImage(reader);
            return GetMetaData(peImage);
		}

		public static MetaData FromBytes(byte[] data)
		{
            ByteReader reader = new ByteReader(data);
            PEImage peImage = new PEImage(reader);
            return GetMetaData(peImage);
		}

        private static MetaData GetMetaData(PEImage peImage)
        {
            if (peImage == null)
                return null;

            // Fewer than 15 directories, or a zero address in entry 14, means the image has no CLI
            // header.
            if (peImage.OptionalHeader.DataDirectories.Count <= 14 || peImage.OptionalHeader.DataDirectories[14].VirtualAddress == 0)
                throw new ArgumentException("Image does not contain a CLI header.", "peImage");

            CLIHeader cliHeader = new CLIHeader(peImage);

            if (cliHeader.MetaData.VirtualAddress == 0)
                throw new ArgumentException("Image does not contain any metadata.", "peImage");

            // ResolveRVA turns the metadata RVA into a file offset; this moves the Position of the
            // image's shared reader.
            peImage.Reader.Position = peImage.ResolveRVA(cliHeader.MetaData.VirtualAddress);
            byte[] metaDataBytes = peImage.Reader.Read(cliHeader.MetaData.Size);
            return new MetaData(metaDataBytes);
        }

        public string GetStringsHeapRow(uint offset)
		{
			if (m_StringHeap == null)
				return null;

			return m_StringHeap.GetString((int) offset);
		}

        public byte[] GetBlobHeapRow(uint offset)
        {
            if (m_BlobHeap == null)
                return null;
            return m_BlobHeap.GetBlob((int) offset);
        }

        public Guid GetGuidHeapRow(uint offset)
		{
			if (m_GuidHeap == null)
				return Guid.Empty;

			// GUID indexes are 1-based and count 16-byte entries; index 1 maps to offset 0 and
			// index 2 to offset 16.
			offset--;

			return m_GuidHeap.GetGuid((int)offset * 16);
		}

		public uint[] Rows
		{
			get
			{
				if (m_TableStream == null)
					return null;

				return m_TableStream.Rows;
			}
		}

		public void CleanUp()
		{
			m_Data = null;
			m_Version = null;
			m_StreamHeaders = null;

			m_TableStream.CleanUp();
			m_TableStream = null;

			m_StringHeap.CleanUp();
			m_StringHeap = null;

			m_BlobHeap.CleanUp();
			m_BlobHeap = null;

			m_GuidHeap.CleanUp();
			m_GuidHeap = null;
		}

        [EditorBrowsable(EditorBrowsableState.Never)]
        public List<ISchemeList> AllSchemes
        {
            get
            {
                if (m_TableStream == null)
                    return null;
                
                return m_TableStream.AllSchemes;
            }
        }

        private byte[] m_Data;
		private string m_Version;
		private ReadOnlyCollection<StreamHeader> m_StreamHeaders;
		private TableStream m_TableStream;

		private StringsHeap m_StringHeap;
		private BlobHeap m_BlobHeap;
		private GuidHeap m_GuidHeap;
	}
}
