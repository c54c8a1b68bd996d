/*
 * Stores a cache of parsed source files in a CacheFileSystem as binary streams under hashed names,
 * and loads it back. A service file holds the file count and each storage name. Each file has a
 * header stream ("_index") with path, timestamp, length, include links, preprocessor dependencies,
 * declared symbols and types, and undef and using lists. A separate content stream ("_content")
 * holds macro ranges and root elements. Loading reads only the headers, and DeserializeFileContent
 * fills in content later. Include links become list indexes before writing and are turned back
 * into ParsedFile references once every header is loaded.
 */
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Common.Collections;

namespace TelraTro.ParsedFileCache
{
    /// <summary>
    /// Stateless static helpers: the four public methods are the entry points, and each private
    /// method handles one piece of the binary layout, whose read order must mirror its write order
    /// exactly.
    /// </summary>
    public class CacheSerializingHelper
    {
        /// <summary>
        /// Written in place of an include entry that is not a ParsedFile when links become indexes;
        /// on load it stays an int because it fails the range check against cache.Cache.
        /// </summary>
        private const int NullRootSignature = -1;

        #region Private static functions

        #region Simple datatype serialization/deserialization

        /// <summary>
        /// These Serialize helpers skip writing when the writer is null, so a null writer produces
        /// no bytes rather than an exception.
        /// </summary>
        private static void SerializeInt(BinaryWriter writer, int intValue)
        {
            if(writer == null)
                return;
            // BinaryWriter stores an int as four little-endian bytes, which DeserializeInt reads
            // back with ReadInt32.
            writer.Write(intValue);
        }

        private static void SerializeString(BinaryWriter writer, string strValue)
        {
            // A null string is written as an empty string, so the reader stays in step with the
            // stream.
            if(writer == null)
                return;
            writer.Write(GetStrForSerialize(strValue));
        }

        private static void SerializeDateTime(BinaryWriter writer, System.DateTime dateValue)
        {
            if(writer == null)
                return;
            // The date is stored as round-trip text in the invariant culture, so it reads back
            // the same under any culture.
            SerializeString(writer, dateValue.ToString("o", System.Globalization.CultureInfo.InvariantCulture));
        }

        private static void SerializeBool(BinaryWriter writer, bool boolValue)
        {
            if(writer == null)
                return;
            // A bool takes one byte, 0 or 1.
            writer.Write(boolValue);
        }

        /// <summary>
        /// Each Deserialize helper first calls CanDeserialize and, for a null reader, returns a
        /// default without touching any stream: 0 here, null for strings, false for bools,
        /// DateTime.Now for dates, Empty for ranges and points.
        /// </summary>
        private static int DeserializeInt(BinaryReader reader)
        {
            if(!CanDeserialize(reader))
                return 0;
            return reader.ReadInt32();
        }

        private static string DeserializeString(BinaryReader reader)
        {
            if(!CanDeserialize(reader))
                return null;
            // ReadString reads the length-prefixed UTF-8 string that BinaryWriter.Write(string)
            // produced and does not return null, so callers get null only from the null-reader
            // branch.
            return reader.ReadString();
        }

        private static bool DeserializeBool(BinaryReader reader)
        {
            if(!CanDeserialize(reader))
                return false;
            return reader.ReadBoolean();
        }

        private static System.DateTime DeserializeDateTime(BinaryReader reader)
        {
            // With no reader, the current local time is returned instead of a stored value.
            if(!CanDeserialize(reader))
                return System.DateTime.Now;
            System.DateTime tmp = System.DateTime.Now;
            string strTime;
            strTime = reader.ReadString();
            // Parses the round-trip text written by SerializeDateTime under the invariant culture;
            // text that is not a valid date makes Convert.ToDateTime throw FormatException.
            tmp = System.Convert.ToDateTime(strTime, System.Globalization.CultureInfo.InvariantCulture);
            return tmp;
        }
        #endregion

        #region Macro info serialization

        /// <summary>
        /// Writes the count followed by each element. Every element must already be a boxed int,
        /// which is why include lists go through FillUsingListBeforeSerializing first; otherwise
        /// the cast throws InvalidCastException. Example: [4, -1] is written as the ints 2, 4, -1.
        /// </summary>
        private static void SerializeIntArrayList(BinaryWriter writer, ArrayList array)
        {
            if(writer == null || array == null)
                return;
            SerializeInt(writer, array.Count);
            int tmp;
            for(int i = 0; i < array.Count; i++)
            {
                tmp = (int)array[i];
                SerializeInt(writer, tmp);
            }
        }

        /// <summary>
        /// Appends to the existing list rather than replacing it, and reads exactly the count
        /// written first so the stream stays aligned for the next section.
        /// </summary>
        private static void DeserializeIntArrayList(BinaryReader reader, ArrayList array)
        {
            if(!CanDeserialize(reader) || array == null)
                return;
            int count = DeserializeInt(reader);
            int tmp;
            for(int i = 0; i < count; i++)
            {
                tmp = DeserializeInt(reader);
                array.Add(tmp);
            }
        }

        /// <summary>
        /// Rewrites file.IncludeFileList in place: each ParsedFile entry becomes its position in
        /// cache.Cache, and anything else becomes NullRootSignature. Example: an include pointing
        /// at the third cached file becomes 2. The list keeps these ints after the call.
        /// </summary>
        private static void FillUsingListBeforeSerializing(FilesCache cache, ParsedFile file)
        {
            if(cache == null || file == null)
                return;
            for(int i = 0; i < file.IncludeFileList.Count; i++)
            {
                if(file.IncludeFileList[i] is ParsedFile)
                    file.IncludeFileList[i] = cache.Cache.IndexOf((ParsedFile)file.IncludeFileList[i]);
                else
                    file.IncludeFileList[i] = NullRootSignature;
            }
        }

        /// <summary>
        /// Runs over every cached file only after all headers are loaded, since an index may refer
        /// to a file read later. Ints within 0..Count-1 are replaced by cache.Cache[index], and the
        /// rest stay ints. Example: with 5 cached files, 2 becomes cache.Cache[2], while -1 and 7
        /// are left alone.
        /// </summary>
        private static void FillUsingListAfterSerializing(FilesCache cache)
        {
            if(cache == null)
                return;
            int index;
            ParsedFile parsedFile;
            for(int i = 0; i < cache.Cache.Count; i++)
            {
                parsedFile = cache.Cache[i];
                for(int j = 0; j < parsedFile.IncludeFileList.Count; j++)
                {
                    if(parsedFile.IncludeFileList[j] is int)
                    {
                        index = (int)parsedFile.IncludeFileList[j];
                        if(index >= 0 && index < cache.Cache.Count)
                            parsedFile.IncludeFileList[j] = cache.Cache[index];
                    }
                }
            }
        }
        #endregion

        #region Serialize/Deserialize ParsedFile

        /// <summary>
        /// The header stream is always written. The content stream is written only when the content
        /// is in memory, so no content stream is produced here for files whose content was never
        /// loaded.
        /// </summary>
        private static void SerializeParsedFile(CacheFileSystem cacheFileSystem, ParsedFile parsedFile)
        {
            if(cacheFileSystem == null || parsedFile == null)
                return;
            SerializeFileHeader(cacheFileSystem, parsedFile);
            if(parsedFile.ContentIsLoaded)
                SerializeFileContent(cacheFileSystem, parsedFile);
        }

        /// <summary>
        /// Loads only the header from the hashed "&lt;storageFileName&gt;_index" stream, so
        /// DeserializeFileContent must run before macro ranges or root elements are used. Returns
        /// null when the name is empty or the stream is missing.
        /// </summary>
        private static ParsedFile DeserializeParsedFile(CacheFileSystem cacheFileSystem, string storageFileName)
        {
            if(cacheFileSystem == null || string.IsNullOrEmpty(storageFileName))
                return null;
            Stream stream = cacheFileSystem.Read(CacheUtils.GetHashedFileName(storageFileName + "_index"));
            if(stream == null)
                return null;
            BinaryReader reader = new BinaryReader(stream);

            ParsedFile parsedFile = new ParsedFile();
            parsedFile.StorageFileName = storageFileName;
            DeserializeFileHeader(reader, parsedFile);
            // Marking it unloaded keeps SerializeParsedFile from writing this file's still-empty
            // content over its stored content stream.
            parsedFile.ContentIsLoaded = false;
            stream.Close();

            return parsedFile;
        }
        #endregion

        #region Serialize MacroInfoCollection

        /// <summary>
        /// Layout: count, then for each entry the key range (four ints), a bool that is true when
        /// the value is not a MacroInfo, and, only when false, definition path, definition name
        /// range, expansion, full range and name range. Example: one entry with a null value takes
        /// 4 + 16 + 1 = 21 bytes.
        /// </summary>
        private static void SerializeMacroRanges(BinaryWriter writer, MacroInfoCollection coll)
        {
            if(coll == null)
                return;
            int collCount = coll.Count;
            SerializeInt(writer, collCount);
            if(collCount == 0)
                return;
            IDictionaryEnumerator en = coll.GetEnumerator();
            en.Reset();
            MacroInfo macroInfoValue;
            SourceRange sourceRange;
            while(en.MoveNext())
            {
                sourceRange = (SourceRange)en.Key;
                SerializeRange(writer, sourceRange);
                macroInfoValue = en.Value as MacroInfo;
                // A value that is null or not a MacroInfo is flagged true and written with no
                // fields, and it reads back as null.
                if(macroInfoValue == null)
                    SerializeBool(writer, true);
                else
                {
                    SerializeBool(writer, false);
                    SerializeString(writer, GetStrForSerialize(macroInfoValue.MacroDefinitionFilePath));
                    SerializeRange(writer, macroInfoValue.MacroDefinitionNameRange);
                    SerializeString(writer, GetStrForSerialize(macroInfoValue.MacroExpansion));
                    SerializeRange(writer, macroInfoValue.MacroFullRange);
                    SerializeRange(writer, macroInfoValue.MacroNameRange);
                }
            }
        }

        /// <summary>
        /// Maps null to empty because BinaryWriter.Write(string) throws ArgumentNullException on
        /// null.
        /// </summary>
        private static string GetStrForSerialize(string str)
        {
            if(str == null)
                return string.Empty;
            return str;
        }
        #endregion

        #region Deserialize MacroInfoCollection

        /// <summary>
        /// Reads the layout SerializeMacroRanges writes, in the same field order. The full range
        /// and definition path go to the MacroInfo constructor and the rest are assigned
        /// afterwards. A repeated key overwrites the earlier value instead of throwing.
        /// </summary>
        private static void DesirealizeMacroRanges(BinaryReader reader, MacroInfoCollection coll)
        {
            if(!CanDeserialize(reader) || coll == null)
                return;
            int collCount = DeserializeInt(reader);
            SourceRange sourceRange;
            MacroInfo macroValue;
            SourceRange defNameRange;
            SourceRange nameRange;
            string macroExpansion;
            string macroDefinitionFilePath;
            bool nullMacroValue;
            for(int i = 0; i < collCount; i++)
            {
                sourceRange = DeserializeRange(reader);
                macroValue = null;
                nullMacroValue = DeserializeBool(reader);
                if(nullMacroValue == false)
                {
                    macroDefinitionFilePath = DeserializeString(reader);
                    defNameRange = DeserializeRange(reader);
                    macroExpansion = DeserializeString(reader);
                    SourceRange macroFullRange = DeserializeRange(reader);
                    nameRange = DeserializeRange(reader);

                    macroValue = new MacroInfo(macroFullRange, macroDefinitionFilePath);
                    macroValue.MacroDefinitionNameRange = defNameRange;
                    macroValue.MacroExpansion = macroExpansion;
                    macroValue.MacroNameRange = nameRange;
                }
                if(coll.ContainsKey(sourceRange))
                    coll[sourceRange] = macroValue;
                else
                    coll.Add(sourceRange, macroValue);
            }
        }
        #endregion

        #region Serialize/Deserialize StringCollection

        /// <summary>
        /// Count, then each string; null items are written as empty strings, so they come back as
        /// empty rather than null.
        /// </summary>
        private static void SerializeStringCollection(BinaryWriter writer, StringCollection collection)
        {
            if(writer == null || collection == null)
                return;
            int collectionCount = collection.Count;
            SerializeInt(writer, collectionCount);
            for(int i = 0; i < collection.Count; i++)
                SerializeString(writer, collection[i]);
        }

        /// <summary>
        /// Appends to the collection and reads all count strings even when some are skipped, which
        /// keeps the stream aligned.
        /// </summary>
        private static void DeserializeStringCollection(BinaryReader reader, StringCollection collection)
        {
            if(!CanDeserialize(reader) || collection == null)
                return;
            int collectionCount = DeserializeInt(reader);
            string tmp;
            for(int i = 0; i < collectionCount; i++)
            {
                tmp = DeserializeString(reader);
                if(tmp != null)
                    collection.Add(tmp);
            }
        }
        #endregion

        #region DependsOnSymbols

        /// <summary>
        /// Each element writes its own type tag (0 const, 1 macro, 2 defined) before its fields.
        /// </summary>
        private static void SerializeDependsOnSymbols(BinaryWriter writer, DependsSymbolBaseCollection depends)
        {
            if(writer == null || depends == null)
                return;
            SerializeInt(writer, depends.Count);

            for(int i = 0; i < depends.Count; i++)
            {
                if(depends[i] is DependsConst)
                    SerializeDependsConst(writer, (DependsConst)depends[i]);
                if(depends[i] is DependsMacro)
                    SerializeDependsMacro(writer, (DependsMacro)depends[i]);
                if(depends[i] is DependsDefined)
                    SerializeDependsDefined(writer, (DependsDefined)depends[i]);
            }
        }

        /// <summary>
        /// Dispatches on the tag each element wrote; these case values must match the ones in
        /// SerializeDependsConst, SerializeDependsMacro and SerializeDependsDefined.
        /// </summary>
        private static void DeserializeDependsOnSymbols(BinaryReader reader, DependsSymbolBaseCollection depends)
        {
            if(!CanDeserialize(reader) || depends == null)
                return;
            int count = DeserializeInt(reader);
            int serializingTypeTmp;
            DependsSymbolBase tmp = null;
            for(int i = 0; i < count; i++)
            {
                serializingTypeTmp = DeserializeInt(reader);
                switch(serializingTypeTmp)
                {
                    case 0:
                        tmp = DeserializeDependsConst(reader);
                        break;
                    case 1:
                        tmp = DeserializeDependsMacro(reader);
                        break;
                    case 2:
                        tmp = DeserializeDependsDefined(reader);
                        break;
                }
                if(tmp != null)
                    depends.Add(tmp);
            }
        }
        #endregion

        #region Serialize/Deserialize DependsConst

        /// <summary>
        /// Tag 0, then name and definition; DependsConst already turns a null definition into an
        /// empty string.
        /// </summary>
        private static void SerializeDependsConst(BinaryWriter writer, DependsConst dependsConst)
        {
            if(writer == null || dependsConst == null)
                return;
            SerializeInt(writer, 0);
            SerializeString(writer, dependsConst.Name);
            SerializeString(writer, dependsConst.Definition);
        }

        /// <summary>
        /// The tag has already been consumed by DeserializeDependsOnSymbols, so reading starts at
        /// the name.
        /// </summary>
        private static DependsConst DeserializeDependsConst(BinaryReader reader)
        {
            if(!CanDeserialize(reader))
                return null;
            string name = DeserializeString(reader);
            string def = DeserializeString(reader);
            return new DependsConst(name, def);
        }
        #endregion

        #region Serialize/Deserialize DependsDefined

        /// <summary>
        /// Tag 2, then the name and the Defined flag as one byte.
        /// </summary>
        private static void SerializeDependsDefined(BinaryWriter writer, DependsDefined dependsDefined)
        {
            if(writer == null || dependsDefined == null)
                return;
            SerializeInt(writer, 2);
            SerializeString(writer, dependsDefined.Name);
            SerializeBool(writer, dependsDefined.Defined);
        }

        private static DependsDefined DeserializeDependsDefined(BinaryReader reader)
        {
            if(!CanDeserialize(reader))
                return null;
            string name = DeserializeString(reader);
            bool defined = DeserializeBool(reader);
            return new DependsDefined(name, defined);
        }
        #endregion

        #region Serialize/Deserialize DependsMacro

        /// <summary>
        /// Tag 1; a null Definition is written as empty, so it reloads as an empty string.
        /// </summary>
        private static void SerializeDependsMacro(BinaryWriter writer, DependsMacro dependsMacro)
        {
            if(writer == null || dependsMacro == null)
                return;
            SerializeInt(writer, 1);
            SerializeString(writer, dependsMacro.Name);
            SerializeString(writer, dependsMacro.Definition);
        }

        private static DependsMacro DeserializeDependsMacro(BinaryReader reader)
        {
            if(!CanDeserialize(reader))
                return null;
            string name = DeserializeString(reader);
            string def = DeserializeString(reader);
            return new DependsMacro(name, def);
        }
        #endregion

        #region Serialize/Deserialize DeclareSymbols

        /// <summary>
        /// Each entry is a key string followed by a define tagged 0 for DefineConst, 1 for
        /// DefineMacro or 2 for DefineBase. The base type is tested last because DefineConst and
        /// DefineMacro values are also DefineBase instances and would otherwise all be tagged 2.
        /// </summary>
        private static void SerializeDeclaredSymbols(BinaryWriter writer, Hashtable declared)
        {
            if(writer == null || declared == null)
                return;
            SerializeInt(writer, declared.Count);
            string key;
            IDictionaryEnumerator en = declared.GetEnumerator();
            en.Reset();
            while(en.MoveNext())
            {
                key = en.Key as string;
                SerializeString(writer, key);
                if(en.Value is DevExpress.SolriNex.StructuralParser.Language.Preprocessing.DefineConst)
                {
                    SerializeDefineConst(writer, (DevExpress.SolriNex.StructuralParser.Language.Preprocessing.DefineConst)en.Value);
                }
                else if(en.Value is DevExpress.SolriNex.StructuralParser.Language.Preprocessing.DefineMacro)
                    SerializeDefineMacro(writer, (DevExpress.SolriNex.StructuralParser.Language.Preprocessing.DefineMacro)en.Value);
                else if(en.Value is DevExpress.SolriNex.StructuralParser.Language.Preprocessing.DefineBase)
                    SerializeDefineBase(writer, (DevExpress.SolriNex.StructuralParser.Language.Preprocessing.DefineBase)en.Value);
            }
        }

        /// <summary>
        /// Reads key, tag, then the define body for that tag. An existing entry with the same key
        /// is replaced, and other existing entries are kept.
        /// </summary>
        private static void DeserializeDeclaredSymbols(BinaryReader reader, Hashtable declared)
        {
            if(!CanDeserialize(reader) || declared == null)
                return;
            int count = DeserializeInt(reader);
            DevExpress.SolriNex.StructuralParser.Language.Preprocessing.DefineBase tmp = null;
            int typeValue;
            string key;
            for(int i = 0; i < count; i++)
            {
                key = DeserializeString(reader);
                typeValue = DeserializeInt(reader);
                switch(typeValue)
                {
                    case 0:
                        tmp = DeserializeDefineConst(reader);
                        break;
                    case 1:
                        tmp = DeserializeDefineMacro(reader);
                        break;
                    case 2:
                        tmp = DeserializeDefineBase(reader);
                        break;
                }
                if(tmp != null)
                {
                    if(declared.Contains(key))
                        declared[key] = tmp;
                    else
                        declared.Add(key, tmp);
                }
            }
        }
        #endregion

        #region DeclaredTypes

        /// <summary>
        /// Global table first, then local; DeserializeDeclaredTypes reads them in that same order.
        /// </summary>
        private static void SerializeDeclaredTypes(BinaryWriter writer, TypeInformationStorage declaredTypes)
        {
            if(writer == null || declaredTypes == null)
                return;
            SerializeTypeInformationHashtable(writer, declaredTypes.GlobalTypes);
            SerializeTypeInformationHashtable(writer, declaredTypes.LocalTypes);
        }

        private static void DeserializeDeclaredTypes(BinaryReader reader, TypeInformationStorage declaredTypes)
        {
            if(!CanDeserialize(reader) || declaredTypes == null)
                return;
            DeserializeTypeInformationHashtable(reader, declaredTypes.GlobalTypes);
            DeserializeTypeInformationHashtable(reader, declaredTypes.LocalTypes);
        }
        #endregion

        #region TypeInformationHashtable

        /// <summary>
        /// Count, then for each entry the key string and the single field SerializeTypeInformation
        /// stores.
        /// </summary>
        private static void SerializeTypeInformationHashtable(BinaryWriter writer, Hashtable table)
        {
            if(writer == null || table == null)
                return;
            SerializeInt(writer, table.Count);
            string key;
            TypeInformation value;
            IDictionaryEnumerator en = table.GetEnumerator();
            en.Reset();
            while(en.MoveNext())
            {
                key = en.Key as string;
                value = en.Value as TypeInformation;
                SerializeString(writer, key);
                SerializeTypeInformation(writer, value);
            }
        }

        /// <summary>
        /// Only the key and DeclaredInsideMethod are stored, so FullName is rebuilt from the key
        /// and any other TypeInformation members stay as the parameterless constructor sets them.
        /// </summary>
        private static void DeserializeTypeInformationHashtable(BinaryReader reader, Hashtable table)
        {
            if(!CanDeserialize(reader) || table == null)
                return;
            int count = DeserializeInt(reader);
            string name = string.Empty;
            TypeInformation tmp = null;
            for(int i = 0; i < count; i++)
            {
                name = DeserializeString(reader);
                tmp = DeserializeTypeInformation(reader);
                if(tmp != null && name != null)
                {
                    tmp.FullName = name;
                    if(table.Contains(name))
                        table[name] = tmp;
                    else
                        table.Add(name, tmp);
                }
            }
        }
        #endregion

        #region TypeInformation

        /// <summary>
        /// Only DeclaredInsideMethod is persisted.
        /// </summary>
        private static void SerializeTypeInformation(BinaryWriter writer, TypeInformation typeInfo)
        {
            if(writer == null || typeInfo == null)
                return;
            SerializeBool(writer, typeInfo.DeclaredInsideMethod);
        }

        private static TypeInformation DeserializeTypeInformation(BinaryReader reader)
        {
            if(!CanDeserialize(reader))
                return null;
            TypeInformation tmp = new TypeInformation();
            bool DeclaredInsideMethod = DeserializeBool(reader);
            tmp.DeclaredInsideMethod = DeclaredInsideMethod;
            return tmp;
        }
        #endregion

        #region Serialize/Deserialize DefineConst

        /// <summary>
        /// Tag 0, then the shared define body from SerializeDefineCore.
        /// </summary>
        private static void SerializeDefineConst(BinaryWriter writer, DevExpress.SolriNex.StructuralParser.Language.Preprocessing.DefineConst define)
        {
            if(writer == null || define == null)
                return;
            SerializeInt(writer, 0);
            SerializeDefineCore(writer, define);
        }

        /// <summary>
        /// Reads the definition line first because the constructor needs it, then the name range
        /// and path through AdditionDeserializeDefineCore.
        /// </summary>
        private static DevExpress.SolriNex.StructuralParser.Language.Preprocessing.DefineConst DeserializeDefineConst(BinaryReader reader)
        {
            if(!CanDeserialize(reader))
                return null;
            string definitionLine;
            definitionLine = DeserializeString(reader);

            DevExpress.SolriNex.StructuralParser.Language.Preprocessing.DefineConst tmp = new DevExpress.SolriNex.StructuralParser.Language.Preprocessing.DefineConst(definitionLine);
            AdditionDeserializeDefineCore(tmp, reader);
            return tmp;
        }
        #endregion

        #region Serialize/Deserialize DefineMacro

        /// <summary>
        /// Tag 1; SerializeDefineCore adds the parameter list after the definition line for macros.
        /// </summary>
        private static void SerializeDefineMacro(BinaryWriter writer, DevExpress.SolriNex.StructuralParser.Language.Preprocessing.DefineMacro define)
        {
            if(writer == null || define == null)
                return;
            SerializeInt(writer, 1);
            SerializeDefineCore(writer, define);
        }

        /// <summary>
        /// Parameters are read between the definition line and the name range, where
        /// SerializeDefineCore writes them, because the DefineMacro constructor takes both.
        /// </summary>
        private static DevExpress.SolriNex.StructuralParser.Language.Preprocessing.DefineMacro DeserializeDefineMacro(BinaryReader reader)
        {
            if(!CanDeserialize(reader))
                return null;
            string definitionLine = DeserializeString(reader);
            DevExpress.SolriNex.StructuralParser.Language.Preprocessing.ParamsStringCollection newParams = new DevExpress.SolriNex.StructuralParser.Language.Preprocessing.ParamsStringCollection();
            DeserializeMacroParams(reader, newParams);
            DevExpress.SolriNex.StructuralParser.Language.Preprocessing.DefineMacro tmp = new DevExpress.SolriNex.StructuralParser.Language.Preprocessing.DefineMacro(definitionLine, newParams);
            AdditionDeserializeDefineCore(tmp, reader);
            return tmp;
        }
        #endregion

        #region Serialize/Deserialize MacroParams

        /// <summary>
        /// Count, then each parameter name, with null names written as empty.
        /// </summary>
        private static void SerializeMacroParams(BinaryWriter writer, DevExpress.SolriNex.StructuralParser.Language.Preprocessing.ParamsStringCollection collection)
        {
            if(writer == null || collection == null)
                return;
            SerializeInt(writer, collection.Count);
            for(int i = 0; i < collection.Count; i++)
                SerializeString(writer, collection[i]);
        }

        /// <summary>
        /// Fills and returns the passed collection, or returns null when the reader or collection
        /// is null.
        /// </summary>
        private static DevExpress.SolriNex.StructuralParser.Language.Preprocessing.ParamsStringCollection DeserializeMacroParams(BinaryReader reader, DevExpress.SolriNex.StructuralParser.Language.Preprocessing.ParamsStringCollection collection)
        {
            if(!CanDeserialize(reader) || collection == null)
                return null;
            int macroParamsCount = DeserializeInt(reader);
            string tmp;
            for(int i = 0; i < macroParamsCount; i++)
            {
                tmp = DeserializeString(reader);
                if(tmp != null)
                    collection.Add(tmp);
            }
            return collection;
        }
        #endregion

        #region Serialize/Deserialize DefineBase

        /// <summary>
        /// Tag 2 is used for a define that is neither DefineConst nor DefineMacro.
        /// </summary>
        private static void SerializeDefineBase(BinaryWriter writer, DevExpress.SolriNex.StructuralParser.Language.Preprocessing.DefineBase define)
        {
            if(writer == null || define == null)
                return;
            SerializeInt(writer, 2);
            SerializeDefineCore(writer, define);
        }

        /// <summary>
        /// Shared body: definition line, the parameter list only for DefineMacro, name range, then
        /// path. Example for a macro with parameters a and b: string, int 2, "a", "b", four ints,
        /// string.
        /// </summary>
        private static void SerializeDefineCore(BinaryWriter writer, DevExpress.SolriNex.StructuralParser.Language.Preprocessing.DefineBase define)
        {
            if(writer == null || define == null)
                return;
            SerializeString(writer, define.ConstantDefinition);
            if(define is DevExpress.SolriNex.StructuralParser.Language.Preprocessing.DefineMacro)
                SerializeMacroParams(writer, ((DevExpress.SolriNex.StructuralParser.Language.Preprocessing.DefineMacro)define).Params);
            SerializeRange(writer, define.NameRange);
            SerializeString(writer, define.Path);
        }

        private static DevExpress.SolriNex.StructuralParser.Language.Preprocessing.DefineBase DeserializeDefineBase(BinaryReader reader)
        {
            if(!CanDeserialize(reader))
                return null;
            string definitionLine = DeserializeString(reader);
            DevExpress.SolriNex.StructuralParser.Language.Preprocessing.DefineBase tmp = new DevExpress.SolriNex.StructuralParser.Language.Preprocessing.DefineBase(definitionLine);
            AdditionDeserializeDefineCore(tmp, reader);
            return tmp;
        }

        /// <summary>
        /// Reads the tail common to every define, so the definition line and any macro parameters
        /// must already have been read.
        /// </summary>
        private static void AdditionDeserializeDefineCore(DevExpress.SolriNex.StructuralParser.Language.Preprocessing.DefineBase define, BinaryReader reader)
        {
            define.NameRange = DeserializeRange(reader);
            define.Path = DeserializeString(reader);
        }
        #endregion

        #region Serailize/Deserialize Range

        /// <summary>
        /// A range is four ints: start line, start offset, end line, end offset. Example:
        /// (3,5)-(3,12) is written as 3, 5, 3, 12.
        /// </summary>
        private static void SerializeRange(BinaryWriter writer, SourceRange range)
        {
            if(writer == null)
                return;
            SerializeSourcePoint(writer, range.Start);
            SerializeSourcePoint(writer, range.End);
        }

        private static SourceRange DeserializeRange(BinaryReader reader)
        {
            if(!CanDeserialize(reader))
                return SourceRange.Empty;
            SourcePoint startPoint = DeserializeSourcePoint(reader);
            SourcePoint endPoint = DeserializeSourcePoint(reader);
            return new SourceRange(startPoint, endPoint);
        }
        #endregion

        #region Serailize/Deserialize SourcePoint

        private static void SerializeSourcePoint(BinaryWriter writer, SourcePoint sourcePoint)
        {
            if(writer == null)
                return;
            int line = sourcePoint.Line;
            int offset = sourcePoint.Offset;
            SerializeInt(writer, line);
            SerializeInt(writer, offset);
        }
        #endregion

        #region Object check
        /// <summary>
        /// The only condition is a non-null reader; reading past the end of a shorter stream raises
        /// EndOfStreamException from BinaryReader.
        /// </summary>
        private static bool CanDeserialize(BinaryReader reader)
        {
            if(reader == null)
                return false;
            return true;
        }
        #endregion

        /// <summary>
        /// Reads line then offset, the order SerializeSourcePoint writes them.
        /// </summary>
        private static SourcePoint DeserializeSourcePoint(BinaryReader reader)
        {
            if(!CanDeserialize(reader))
                return SourcePoint.Empty;
            int line = DeserializeInt(reader);
            int offset = DeserializeInt(reader);
            return new SourcePoint(line, offset);
        }
        #endregion

        #region Root
        /// <summary>
        /// The element tree format belongs to ProjectSourceModelCache, and in the content stream it
        /// must follow the macro ranges.
        /// </summary>
        private static void SerializeRoot(BinaryWriter writer, IElementCollection rootElements)
        {
            ProjectSourceModelCache.Write(writer, rootElements);
        }

        private static IElementCollection DeserializeRoot(BinaryReader reader)
        {
            if(!CanDeserialize(reader))
                return null;
            return ProjectSourceModelCache.Read(reader, null);
        }

        #endregion

        #region Serailize/Deserialize File
        /// <summary>
        /// Reads the header fields in exactly the order SerializeFileHeader writes them;
        /// IncludeFileList receives raw int indexes that FillUsingListAfterSerializing resolves
        /// later.
        /// </summary>
        private static void DeserializeFileHeader(BinaryReader reader, ParsedFile file)
        {
            string path = DeserializeString(reader);
            System.DateTime lastWriteTime = DeserializeDateTime(reader);
            int length = DeserializeInt(reader);
            file.Path = path;
            file.LastWriteTime = lastWriteTime;
            file.Length = length;
            file.FileWasParsedFromCpp = DeserializeBool(reader);
            DeserializeIntArrayList(reader, file.IncludeFileList);
            DeserializeDependsOnSymbols(reader, file.DependsOnSymbols);
            DeserializeDeclaredSymbols(reader, file.DeclaredSymbols);
            DeserializeDeclaredTypes(reader, file.DeclaredTypes);
            DeserializeStringCollection(reader, file.UndefList);
            DeserializeStringCollection(reader, file.UsingList);
        }

        /// <summary>
        /// Builds the whole header in memory, then stores it under the hashed
        /// "&lt;StorageFileName&gt;_index" name.
        /// </summary>
        private static void SerializeFileHeader(CacheFileSystem cacheFileSystem, ParsedFile parsedFile)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            SerializeString(writer, parsedFile.Path);

            SerializeDateTime(writer, parsedFile.LastWriteTime);
            // Length is stored as a 32-bit int.
            int length = (int)parsedFile.Length;
            SerializeInt(writer, length);
            SerializeBool(writer, parsedFile.FileWasParsedFromCpp);
            SerializeIntArrayList(writer, parsedFile.IncludeFileList);
            SerializeDependsOnSymbols(writer, parsedFile.DependsOnSymbols);
            SerializeDeclaredSymbols(writer, parsedFile.DeclaredSymbols);
            SerializeDeclaredTypes(writer, parsedFile.DeclaredTypes);
            SerializeStringCollection(writer, parsedFile.UndefList);
            SerializeStringCollection(writer, parsedFile.UsingList);

            // Flushing and rewinding hand the file system the stream from its first byte.
            writer.Flush();
            stream.Seek(0, SeekOrigin.Begin);
            cacheFileSystem.Write(CacheUtils.GetHashedFileName(parsedFile.StorageFileName + "_index"), stream);
        }
        #endregion

        #region Serialize/Deserialize FilesCache

        /// <summary>
        /// Writes the file count and each storage name, in cache order, to the service file, and
        /// writes each file's header and content as separate streams inside the loop. Include links
        /// are turned into indexes before each header is written because SerializeIntArrayList
        /// casts every entry to int.
        /// </summary>
        public static void SerializeFilesCache(CacheFileSystem cacheFileSystem, FilesCache cache)
        {
            if(cacheFileSystem == null || cache == null)
                return;
            // The service file name is hashed from a fixed key, so saving and loading use the same
            // stream.
            string filename = CacheUtils.GetHashedFileName("CacheServiceFile");
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(cache.Cache.Count);
            ParsedFile parsedFile;
            for(int i = 0; i < cache.Cache.Count; i++)
            {
                parsedFile = cache.Cache[i];
                writer.Write(parsedFile.StorageFileName);
                FillUsingListBeforeSerializing(cache, parsedFile);
                SerializeParsedFile(cacheFileSystem, parsedFile);
            }
            stream.Seek(0, SeekOrigin.Begin);
            cacheFileSystem.Write(filename, stream);
            stream.Close();
        }

        /// <summary>
        /// Each storage name listed in the service file is loaded as a header-only ParsedFile and
        /// added, and names whose index stream is missing are skipped. A missing service file, or
        /// one shorter than four bytes, leaves the cache untouched.
        /// </summary>
        public static void DeserializeFilesCache(CacheFileSystem cacheFileSystem, FilesCache cache)
        {
            if(cacheFileSystem == null || cache == null)
                return;
            string filename = CacheUtils.GetHashedFileName("CacheServiceFile");
            Stream stream = cacheFileSystem.Read(filename);
            if(stream == null || stream.Length < sizeof(int))
                return;
            BinaryReader reader = new BinaryReader(stream);
            int count = reader.ReadInt32();

            try
            {
                string storageFileName;
                ParsedFile parsedFile;
                for(int i = 0; i < count; i++)
                {
                    storageFileName = reader.ReadString();
                    parsedFile = DeserializeParsedFile(cacheFileSystem, storageFileName);
                    if(parsedFile != null)
                        cache.AddParsedFile(parsedFile);
                }
                stream.Close();
            }
            finally
            {
                // Runs even if reading throws, so the files added so far still get their include
                // indexes resolved.
                FillUsingListAfterSerializing(cache);
            }
        }
        #endregion

        /// <summary>
        /// Loads the "_content" stream on demand: macro ranges first, then root elements, which are
        /// appended to RootElements and, where they support it, re-parented to this file. A missing
        /// stream leaves the file unchanged, including ContentIsLoaded.
        /// </summary>
        public static void DeserializeFileContent(CacheFileSystem cacheFileSystem, ParsedFile file)
        {
            string filename = file.StorageFileName;
            if(cacheFileSystem == null || string.IsNullOrEmpty(filename))
                return;
            Stream stream = cacheFileSystem.Read(CacheUtils.GetHashedFileName(filename + "_content"));
            if(stream == null)
                return;
            BinaryReader reader = new BinaryReader(stream);

            file.ContentIsLoaded = true;
            DesirealizeMacroRanges(reader, file.MacroRanges);
            IElementCollection elements = DeserializeRoot(reader);
            if(elements != null)
            {
                file.RootElements.AddRange(elements);
                IElementModifier elementModifier;
                foreach(IElement element in elements)
                {
                    elementModifier = element as IElementModifier;
                    if(elementModifier != null)
                        elementModifier.SetParent(file);
                }
            }
            stream.Close();
        }

        /// <summary>
        /// Counterpart of DeserializeFileContent: writes macro ranges, then the element tree, under
        /// the hashed "&lt;StorageFileName&gt;_content" name.
        /// </summary>
        public static void SerializeFileContent(CacheFileSystem cacheFileSystem, ParsedFile parsedFile)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            SerializeMacroRanges(writer, parsedFile.MacroRanges);
            SerializeRoot(writer, parsedFile.RootElements);

            writer.Flush();
            stream.Seek(0, SeekOrigin.Begin);
            cacheFileSystem.Write(CacheUtils.GetHashedFileName(parsedFile.StorageFileName + "_content"), stream);
        }
    }
}
