/*
 * Reads 16-byte GUIDs from the #GUID stream at a byte offset, which MetaData.GetGuidHeapRow
 * derives from a 1-based index; Guid.Empty comes back without a stream.
 */
using System;
using DevExpress.SolriNex.Common;



namespace DevExpress.ZenmeRix.AssemblyParser
{
    internal class GuidHeap
    {
        internal GuidHeap(MetaData metaData)
        {
            if (metaData == null)
                throw new ArgumentNullException("metaData");

            m_Reader = metaData.GetByteReaderForStream("#GUID");
        }

        public void CleanUp()
        {
            m_Reader = null;
        }

        public Guid GetGuid(int offset)
        {
            if (m_Reader == null)
                return Guid.Empty;

            return m_Reader.ReadGuid(offset);
        }

        private ByteReader m_Reader;
    }
}
