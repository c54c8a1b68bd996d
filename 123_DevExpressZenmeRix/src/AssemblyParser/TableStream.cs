using System;
using System.Collections.Generic;

namespace DevExpress.ZenmeRix.AssemblyParser
{
    /// <summary>
    /// The "#~" stream (or the uncompressed "#-"): its header, the row count of each present table,
    /// then the tables themselves, read through TablesReader.
    /// </summary>
    internal class TableStream
    {
        internal TableStream(MetaData metaData)
        {
            if (metaData == null)
                throw new ArgumentNullException("metaData");

            ByteReader reader = metaData.GetByteReaderForStream("#~");
            if (reader == null)
                reader = metaData.GetByteReaderForStream("#-");
            if (reader == null)
                throw new ArgumentException("Metadata does not contain a table stream.", "metaData");

            // Reserved (4), MajorVersion (1), MinorVersion (1), HeapSizes (1), Reserved (1),
            // Valid (8), Sorted (8).
            reader.Skip(6);
            byte heapSize = reader.ReadByte();
            reader.Skip(1);
            ulong valid = reader.ReadUInt64();
            reader.Skip(8);

            // One row count follows for each bit set in Valid, in table order.
            bool[] validVector = Bits.ToArray(valid);
            List<uint> rows = new List<uint>();
            foreach (bool present in validVector)
            {
                if (present)
                    rows.Add(reader.ReadUInt32());
            }
            m_Rows = rows.ToArray();

            // Heap size bit 0x40 announces four extra bytes before the tables.
            if ((heapSize & 0x40) != 0)
                reader.Skip(4);

            m_RowsInfo = TablesReader.CalculateRows(validVector, m_Rows);
            m_Tables = TablesReader.ReadTables(reader, heapSize, m_RowsInfo);
        }

        /// <summary>
        /// The row count of every table, read or skipped.
        /// </summary>
        internal int GetRowsCount(TableType type)
        {
            if (m_RowsInfo == null)
                return 0;
            return (int)m_RowsInfo[type].RowsCount;
        }

        public void CleanUp()
        {
            m_Tables = null;
            m_RowsInfo = null;
            m_Rows = null;
        }

        internal uint[] Rows
        {
            get { return m_Rows; }
        }

        internal TableContainer Tables
        {
            get { return m_Tables; }
        }

        internal List<ISchemeList> AllSchemes
        {
            get
            {
                if (m_Tables == null)
                    return null;
                return m_Tables.AllSchemes;
            }
        }

        private uint[] m_Rows;
        private TableRowsInfo m_RowsInfo;
        private TableContainer m_Tables;
    }
}
