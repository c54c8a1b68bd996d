/*
 * Defines the row formats of metadata tables. Each BaseTableScheme subclass has two roles:
 * TablesReader keeps one prototype instance per table, and the prototype's ReadScheme builds a
 * fresh instance holding one parsed row. ReadAllSchemes gets the table's row count from
 * TableRowsInfo and calls ReadScheme that many times on the same reader. ISkipedScheme tables are
 * never parsed; they only report their row width so the reader can jump past them. Heap indexes
 * are read with heapSize, and table index widths come from GetTableIndexSize with the row counts,
 * so both go with every call.
 */
using System;
using DevExpress.SolriNex.Common;

namespace DevExpress.ZenmeRix.AssemblyParser
{
    /// <summary>
    /// GetSkipSchemeSize returns the byte width of one row; TablesReader multiplies it by the row
    /// count and skips that many bytes.
    /// </summary>
    internal interface ISkipedScheme
	{
		uint GetSkipSchemeSize(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers);
	}

    //described in ECMA-335 Partition II - Metadata definition and semantics 
    ////Chapter 22 - Metadata Logical Format: Tables
    internal abstract class BaseTableScheme
    {
        /// <summary>
        /// Implementations start at the reader's current position and must leave it at the start of
        /// the next row, because rows are read back to back.
        /// </summary>
        protected abstract BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers);

        /// <summary>
        /// A null rowsNumbers yields 0 rows; otherwise the count is looked up by this scheme's own
        /// TableType.
        /// </summary>
        public uint GetRowsNumber(TableRowsInfo rowsNumbers)
        {
            if (rowsNumbers == null)
                return 0;

            TableType type = TableType;

            TableInfo info = rowsNumbers[type];

            return info.RowsCount;
        }

        /// <summary>
        /// Example: with 3 AssemblyRef rows, ReadScheme runs three times and rowList gains three
        /// new instances in file order; a null reader adds nothing.
        /// </summary>
        internal void ReadAllSchemes(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers, TableSchemeList rowList)
        {
            if (reader == null)
                return;

            uint rowsCount = GetRowsNumber(rowsNumbers);

            for (int i = 0; i < rowsCount; i++)
            {
                BaseTableScheme scheme = ReadScheme(reader, heapSize, rowsNumbers);
                rowList.Add(scheme);
            }
        }

        internal abstract TableType TableType { get; }


        /// <summary>
        /// For a scheme that returns true here, TablesReader neither reads nor skips any bytes and
        /// leaves that table's slot null.
        /// </summary>
        public virtual bool IsNullSheme
        {
            get { return false; }
        }

        public virtual int Size(byte heapSize, TableRowsInfo rowsNumbers)
        {
            return 0;
        }
    }

    #region Additional Schemes

    internal class AssemblyOSScheme : BaseTableScheme, ISkipedScheme // 0x22
    {

        /// <summary>
        /// Three 4-byte fields make each row 12 bytes, whatever the heap or row sizes.
        /// </summary>
        public uint GetSkipSchemeSize(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers)
        {
            //4 + 4 + 4
            return (uint)12;
        }


        /// <summary>
        /// TablesReader sends every ISkipedScheme table down its skip branch, so it does not call
        /// this.
        /// </summary>
        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers)
        {
            return null;
        }

        internal override TableType TableType
        {
            get { return TableType.AssemblyOS; }
        }
    }

    internal class AssemblyProcessorScheme : BaseTableScheme, ISkipedScheme // 0x21
	{
		// 4
        public uint GetSkipSchemeSize(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers)
        {
            return (uint)4;
        }
    
        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers)
		{
			return null;
		}

		internal override TableType TableType
		{
			get { return TableType.AssemblyProcessor; }
		}
	}

    internal class AssemblyRefOSScheme : BaseTableScheme, ISkipedScheme // 0x25
	{
		/// <summary>
		/// 12 fixed bytes plus an AssemblyRef index; with a 2-byte index a row is 14 bytes, so 3
		/// rows are skipped as 42 bytes.
		/// </summary>
		public uint GetSkipSchemeSize(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers)
		{
            //4 + 4 + 4 + 2/4
            uint size = (uint)12;

            size += reader.GetTableIndexSize(TableType.AssemblyRef, rowsNumbers);

            return size;
		}

		protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers)
		{
			return null;
		}

		internal override TableType TableType
		{
			get { return TableType.AssemblyRefOS; }
		}
	}

    internal class AssemblyRefProcessorScheme : BaseTableScheme, ISkipedScheme // 0x24
    {
		/// <summary>
		/// With a 2-byte AssemblyRef index, each row is 4 + 2 = 6 bytes.
		/// </summary>
		public uint GetSkipSchemeSize(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers)
        {
            //4 + 2/4
            uint size = (uint) 4; //<- the size of processor

            size += reader.GetTableIndexSize(TableType.AssemblyRef, rowsNumbers);

            return size;
        }
        
        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers)
        {
            return null;
        }
        
        internal override TableType TableType
        {
            get { return TableType.AssemblyRefProcessor; }
        }
    }
	#endregion

	#region Assembly Tables
    internal class AssemblyRefScheme : BaseTableScheme // 0x23
    {
        private UInt16 _MajorVersion;
        public UInt16 MajorVersion
        {
            get { return _MajorVersion; }
        }
        private UInt16 _MinorVersion;
        public UInt16 MinorVersion
        {
            get { return _MinorVersion; }
        }
        private UInt16 _BuildNumber;
        public UInt16 BuildNumber
        {
            get { return _BuildNumber; }
        }
        private UInt16 _RevisionNumber;
        public UInt16 RevisionNumber
        {
            get { return _RevisionNumber; }
        }
        private uint _Flags;
        public uint Flags
        {
            get { return _Flags; }
        }
        private uint _PublicKeyOrToken; //Index to Blob Heap
        public uint PublicKeyOrToken
        {
            get { return _PublicKeyOrToken; }
        }
        private uint _NameIndex; // Index to Strings Heap
        public uint NameIndex
        {
            get { return _NameIndex; }
        }
        private uint _CultureIndex;
        public uint CultureIndex
        {
            get { return _CultureIndex; }
        }
        private uint _HashValue; //Index to Blob Heap
        public uint HashValue
        {
            get { return _HashValue; }
        }

        /// <summary>
        /// Fields are read in on-disk column order: four 2-byte version parts and 4-byte flags (12
        /// bytes), then blob, string, string and blob indexes; with 2-byte heap indexes a row is 20
        /// bytes.
        /// </summary>
        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers)
        {
            if (reader == null)
                return null;

            // The result is a new instance; the prototype this runs on keeps its default field
            // values.
            AssemblyRefScheme o = new AssemblyRefScheme();

            o._MajorVersion = reader.ReadUInt16();
            o._MinorVersion = reader.ReadUInt16();
            o._BuildNumber = reader.ReadUInt16();
            o._RevisionNumber = reader.ReadUInt16();
            o._Flags = reader.ReadUInt32();
            o._PublicKeyOrToken = reader.ReadIndexForBlobHeap(heapSize);
            o._NameIndex = reader.ReadIndexForStringHeap(heapSize);
            o._CultureIndex = reader.ReadIndexForStringHeap(heapSize);
            o._HashValue = reader.ReadIndexForBlobHeap(heapSize);

            return o;
        }

        internal override TableType TableType
        {
            get { return TableType.AssemblyRef; }
        }
    }

    internal class AssemblyScheme : BaseTableScheme // 0x20
    {
        private uint _HashAlgId; // ECMA says - that is 32-bit field, reserved
        public uint HashAlgId
        {
            get { return _HashAlgId; }
        }
        private UInt16 _MajorVersion;
        public UInt16 MajorVersion
        {
            get { return _MajorVersion; }
        }
        private UInt16 _MinorVersion;
        public UInt16 MinorVersion
        {
            get { return _MinorVersion; }
        }
        private UInt16 _BuildNumber;
        public UInt16 BuildNumber
        {
            get { return _BuildNumber; }
        }
        private UInt16 _RevisionNumber;
        public UInt16 RevisionNumber
        {
            get { return _RevisionNumber; }
        }
        private uint _Flags;
        public uint Flags
        {
            get { return _Flags; }
        }
        private uint _PublicKey; //Index to Blob Heap
        public uint PublicKey
        {
            get { return _PublicKey; }
        }
        private uint _NameIndex; // Index to Strings Heap
        public uint NameIndex
        {
            get { return _NameIndex; }
        }
        private uint _CultureIndex; // Index to Strings Heap
        public uint CultureIndex
        {
            get { return _CultureIndex; }
        }

        /// <summary>
        /// Column order is a 4-byte hash algorithm id, four 2-byte version parts and 4-byte flags
        /// (16 bytes), then one blob and two string indexes, so a row is 22 bytes with 2-byte heap
        /// indexes.
        /// </summary>
        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers)
        {
            if (reader == null)
                return null;

            AssemblyScheme o = new AssemblyScheme();

            o._HashAlgId = reader.ReadUInt32();
            o._MajorVersion = reader.ReadUInt16();
            o._MinorVersion = reader.ReadUInt16();
            o._BuildNumber = reader.ReadUInt16();
            o._RevisionNumber = reader.ReadUInt16();
            o._Flags = reader.ReadUInt32();
            o._PublicKey = reader.ReadIndexForBlobHeap(heapSize);
            o._NameIndex = reader.ReadIndexForStringHeap(heapSize);
            o._CultureIndex = reader.ReadIndexForStringHeap(heapSize);

            return o;
        }

        internal override TableType TableType
        {
            get { return TableType.Assembly; }
        }
    }
    #endregion
}
