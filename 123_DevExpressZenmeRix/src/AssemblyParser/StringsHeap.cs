using System;
using DevExpress.SolriNex.Common;



namespace DevExpress.ZenmeRix.AssemblyParser
{
    /// <summary>
    /// Wraps the "#Strings" stream; offsets come from string-heap index columns in table rows.
    /// </summary>
    internal class StringsHeap
    {
        internal StringsHeap(MetaData metaData)
        {
            if (metaData == null)
                throw new ArgumentNullException("metaData");

            m_Reader = metaData.GetByteReaderForStream("#Strings");
        }

        public void CleanUp()
        {
            m_Reader = null;
        }

        internal string GetString(int offset)
        {
            // Null when the stream is absent, its header is out of range, or CleanUp has run.
            if (m_Reader == null)
                return null;

            return m_Reader.ReadString(offset);
        }

        private ByteReader m_Reader;
    }
}
