/*
 * Gives byte access to the metadata #Blob stream through a reader bounded to that stream; GetBlob
 * returns null when the stream was absent or out of bounds, or after CleanUp.
 */
using System;
using DevExpress.SolriNex.Common;



namespace DevExpress.ZenmeRix.AssemblyParser
{
    internal class BlobHeap
    {
        internal BlobHeap(MetaData metaData)
        {
            if (metaData == null)
                throw new ArgumentNullException("metaData");

            m_Reader = metaData.GetByteReaderForStream("#Blob");
        }

        public void CleanUp()
        {
            m_Reader = null;
        }

        internal byte[] GetBlob(int offset)
        {
            if (m_Reader == null)
                return null;

            return m_Reader.ReadBlob(offset);
        }

        private ByteReader m_Reader;
    }
}
