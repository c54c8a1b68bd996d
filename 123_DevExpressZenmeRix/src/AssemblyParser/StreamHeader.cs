/*
 * Reads one metadata stream header from the reader's current position: a 4-byte offset, a 4-byte
 * size, then the name. Offset counts from the start of the metadata root.
 * MetaData.GetByteReaderForStream checks Offset and Size against the root before building a reader
 * over the stream.
 */
using System;
using DevExpress.SolriNex.Common;

namespace DevExpress.ZenmeRix.AssemblyParser
{
    internal class StreamHeader
    {
        internal StreamHeader(MetaData metaData, ByteReader reader)
        {
            if (metaData == null)
                throw new ArgumentNullException("metaData");

            if (reader == null)
                throw new ArgumentNullException("reader");

            m_MetaData = metaData;

            m_Offset = reader.ReadInt32();
            m_Size = reader.ReadInt32();
            m_Name = reader.ReadHeaderName();
        }

        internal int Offset
        {
            get { return m_Offset; }
        }

        internal int Size
        {
            get { return m_Size; }
        }

        internal string Name
        {
            get { return m_Name; }
        }

        private MetaData m_MetaData;
        private int m_Offset;
        private int m_Size;
        private string m_Name;
    }
}
