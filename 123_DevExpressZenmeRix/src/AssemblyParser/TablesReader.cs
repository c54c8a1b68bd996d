/*
 * Turns the table stream's row area into a TableContainer. The static constructor builds one
 * prototype scheme per table id, 0 through 0x2C, and the matching id-to-TableType map.
 * CalculateRows expands the compact row-count array into a count for every table id. ReadTables
 * then walks the prototypes in id order over one reader, parsing the rows of ordinary tables and
 * skipping the bytes of ISkipedScheme tables. Tables are read back to back, so every table before
 * a parsed one must consume exactly its own rows' bytes, or later tables are read from the wrong
 * place.
 */
using System;
using DevExpress.SolriNex.Common;


namespace DevExpress.ZenmeRix.AssemblyParser
{
    static class TablesReader
    {
        static TablesReader()
        {
            // _AllTables must be set first: GetTablesTypes reads it through AllTables and would
            // return null otherwise.
            _AllTables = GetAllTables();
            _TableTypes = GetTablesTypes();
        }

        private static BaseTableScheme[] GetAllTables()
        {
            // The 45 slots cover table ids 0x00 through 0x2C; each scheme is stored at its own
            // TableType value, so array order equals table id order.
            BaseTableScheme[] tables = new BaseTableScheme[45];

            tables[(int)TableType.Module] = new ModuleScheme();
            tables[(int)TableType.TypeRef] = new TypeRefScheme();
            tables[(int)TableType.TypeDef] = new TypeDefScheme();
            tables[(int)TableType.FieldPtr] = new FieldPtrScheme();
            tables[(int)TableType.Field] = new FieldScheme();
            tables[(int)TableType.MethodPtr] = new MethodPtrScheme();
            tables[(int)TableType.MethodDef] = new MethodDefScheme();
            tables[(int)TableType.ParamPtr] = new ParamPtrScheme();
            tables[(int)TableType.Param] = new ParamScheme();
            tables[(int)TableType.InterfaceImpl] = new InterfaceImplScheme();
            tables[(int)TableType.MemberRef] = new MemberRefScheme();
            tables[(int)TableType.Constant] = new ConstantScheme();
            tables[(int)TableType.CustomAttribute] = new CustomAttributeScheme();
            tables[(int)TableType.FieldMarshal] = new FieldMarshalScheme();
            tables[(int)TableType.DeclSecurity] = new DeclSecurityScheme();
            tables[(int)TableType.ClassLayout] = new ClassLayoutScheme();
            tables[(int)TableType.FieldLayout] = new FieldLayoutScheme();
            tables[(int)TableType.StandAloneSig] = new StandAloneSigScheme();
            tables[(int)TableType.EventMap] = new EventMapScheme();
            tables[(int)TableType.EventPtr] = new EventPtrScheme();
            tables[(int)TableType.Event] = new EventScheme();
            tables[(int)TableType.PropertyMap] = new PropertyMapScheme();
            tables[(int)TableType.PropertyPtr] = new PropertyPtrScheme();
            tables[(int)TableType.Property] = new PropertyScheme();
            tables[(int)TableType.MethodSemantics] = new MethodSemanticsScheme();
            tables[(int)TableType.MethodImpl] = new MethodImplScheme();
            tables[(int)TableType.ModuleRef] = new ModuleRefScheme();
            tables[(int)TableType.TypeSpec] = new TypeSpecScheme();
            tables[(int)TableType.ImplMap] = new ImplMapScheme();
            tables[(int)TableType.FieldRVA] = new FieldRVAScheme();
            tables[(int)TableType.ENCLog] = new ENCLogScheme();
            tables[(int)TableType.ENCMap] = new ENCMapScheme();
            tables[(int)TableType.Assembly] = new AssemblyScheme();
            tables[(int)TableType.AssemblyProcessor] = new AssemblyProcessorScheme();
            tables[(int)TableType.AssemblyOS] = new AssemblyOSScheme();
            tables[(int)TableType.AssemblyRef] = new AssemblyRefScheme();
            tables[(int)TableType.AssemblyRefProcessor] = new AssemblyRefProcessorScheme();
            tables[(int)TableType.AssemblyRefOS] = new AssemblyRefOSScheme();
            tables[(int)TableType.File] = new FileScheme();
            tables[(int)TableType.ExportedType] = new ExportedTypeScheme();
            tables[(int)TableType.ManifestResource] = new ManifestResourceScheme();
            tables[(int)TableType.NestedClass] = new NestedClassScheme();
            tables[(int)TableType.GenericParam] = new GenericParamScheme();
            tables[(int)TableType.MethodSpec] = new MethodSpecScheme();
            tables[(int)TableType.GenericParamConstraint] = new GenericParamConstraintScheme();// 0x2C:
            return tables;
        }

        private static TableType[] GetTablesTypes()
        {
            BaseTableScheme[] tables = AllTables;
            if (tables == null)
                return null;

            int tableCount = tables.Length;
            if (tableCount <= 0)
                return null;

            TableType[] _Types = new TableType[tableCount];
            for (int i = 0; i < tableCount; i++)
            {
                BaseTableScheme table = tables[i];
                if (table != null)
                {
                    // Each scheme sits at its own id, so _Types[i] equals (TableType)i for each
                    // filled slot; null slots keep the default value.
                    _Types[i] = table.TableType;
                }
            }

            return _Types;
        }

		internal static TableContainer ReadTables(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers)
		{
			if (reader == null)
				return null;

			int count = _AllTables.Length;
			TableSchemeList[] allTables = new TableSchemeList[count];

			// Precondition: the reader stands at the first row of the first table, and rowsNumbers
			// holds a count for every table id.
			foreach (BaseTableScheme table in _AllTables)
			{
				if (table.IsNullSheme == true)
					continue;//<- there is no such shem

                ISkipedScheme skipedScheme = table as ISkipedScheme;
                if (skipedScheme != null)
                {
                    uint rowsCount = table.GetRowsNumber(rowsNumbers);
                    uint size = skipedScheme.GetSkipSchemeSize(reader, heapSize, rowsNumbers);
                    // Multiplied in long so a huge row count cannot wrap; for example, 3 rows of
                    // 14 bytes skip 42 bytes, and zero rows skip nothing.
                    long tableLength = (long)rowsCount * size;
                    if (tableLength > int.MaxValue)
                        throw new ArgumentException("Invalid metadata table size.", "rowsNumbers");
                    int sizeOfTable = (int)tableLength;
                    if (sizeOfTable > 0)
                    {
                        reader.Skip(sizeOfTable);
                    }
                }
                else
                {
                    // Parsed tables get a list even with zero rows, so TableContainer reports 0
                    // for them, while skipped tables keep a null slot.
                    TableSchemeList tableRows = new TableSchemeList();
                    table.ReadAllSchemes(reader, heapSize, rowsNumbers, tableRows);
                    int tableType = (int)table.TableType;
				    allTables[tableType] = tableRows;
                }
			}

			return new TableContainer(allTables);
		}

		internal static TableRowsInfo CalculateRows(bool[] validVector, uint[] rows)
		{
			if (validVector == null)
				return null;

			TableType[] types = TablesReader.TableTypes;
			int typesLength = types.Length;
			TableInfo[] info = new TableInfo[typesLength];

			// b walks the compact rows array and advances only on valid tables, since the array
			// holds one count per present table in id order.
			int b = 0;
			int rowsLength = rows.Length;

			for (int i = 0; i < typesLength; i++)
			{
				// validVector needs at least one entry per table id, 45 in all, or this index
				// throws.
				bool valid = validVector[i];

				uint rowsCount = 0;
				// Example: valid bits for ids 0, 1 and 2 with rows [1, 5, 9] give those ids 1, 5
				// and 9 rows and every other table 0; valid bits past the end of rows also get 0.
				if (valid && b < rowsLength)
				{
					rowsCount = rows[b];
					b++;
				}

				TableType type = types[i];
				info[(int) type] = new TableInfo(rowsCount);
			}

			return new TableRowsInfo(info);
		}

		/// <summary>
		/// Returns an array of all the known tables.
		/// </summary>
		internal static BaseTableScheme[] AllTables
		{
			get { return _AllTables; }
		}

		/// <summary>
		/// Returns an array of <see cref="TableType"/> exposed by table id.
		/// </summary>
		internal static TableType[] TableTypes
		{
			get { return _TableTypes; }
		}

		private static TableType[] _TableTypes;
		private static BaseTableScheme[] _AllTables;
	}
}
