/*
 * Tests the metadata reader on this test assembly's own file: ReadShelf opens it through
 * ScopeManager.FromFile and looks up Shelf, whose members give one case for each kind the tests
 * check. Public, internal and private fields let the scope options be compared by what each loads.
 * Two tests go below the public interface: one builds the reader's internal signature parser by
 * reflection and feeds it a raw blob; the other patches a copy of the assembly's PE header and
 * reads that copy from a temporary file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DevExpress.ZenmeRix.MetaData;
using Xunit;

namespace SolriNex.Tests.MetaData
{
    // Read back from this test assembly's own file.
    public class Shelf<T> : List<T>, IDisposable where T : class
    {
        public const int Capacity = 12;
        public T[] Items;
        /// <summary>
        /// Private, so it is read only when the scope asks for private elements.
        /// </summary>
        int _Count;
        /// <summary>
        /// Internal, so LoadInternalElements adds it to the two public fields, giving three.
        /// </summary>
        internal string Owner;
        public event EventHandler Changed;
        /// <summary>
        /// C# emits an indexer as a property named Item with only a getter, found below as a
        /// read-only property with one parameter.
        /// </summary>
        public string this[int index] { get { return null; } }
        /// <summary>
        /// A method type parameter beside the class's T, and an out parameter, which metadata
        /// stores as a by-ref Int32.
        /// </summary>
        public TResult Convert<TResult>(Func<T, TResult> convert, out int count) { count = _Count; return default(TResult); }
        public void Dispose() { Changed(this, EventArgs.Empty); }
        public void Merge(Dictionary<string, List<T>> items) { }
    }

    public class MetaDataReaderTests
    {
        static ITypeInfo ReadShelf(ScopeOptions options) {
            IMetaDataScope scope = ScopeManager.FromFile(typeof(Shelf<>).Assembly.Location, options);
            // Metadata names a generic type by its name, a backtick and its count of type
            // parameters.
            return scope.Module.GetType("SolriNex.Tests.MetaData.Shelf`1");
        }

        [Fact]
        public void ReadsATypeAndItsMembersFromAnAssemblyFile() {
            ITypeInfo shelf = ReadShelf(ScopeOptions.None);
            Assert.NotNull(shelf);
            Assert.Equal("SolriNex.Tests", shelf.Assembly.Name);
            Assert.True(shelf.IsClass && shelf.IsGeneric);
            Assert.Equal("T", shelf.GenericArguments[0].Name);
            // The base type is List<T>, so its generic definition is needed to get the open
            // List`1.
            Assert.Equal("System.Collections.Generic.List`1", shelf.BaseType.GenericDefinition.FullName);
            Assert.Contains(shelf.BaseType.Methods, m => m.Name == "Add");
            Assert.Equal("System.IDisposable", shelf.Interfaces[0].FullName);
            // With no options only public fields are read, in declaration order.
            Assert.Equal(new[] { "Capacity", "Items" }, Array.ConvertAll(shelf.Fields, f => f.Name));
            Assert.Equal(12, shelf.Fields[0].Value);
            Assert.Equal("T[]", shelf.Fields[1].Type.Name);
            IPropertyInfo item = shelf.FindProperty(p => p.Name == "Item");
            Assert.Equal(PropertyAccess.ReadOnly, item.Access);
            Assert.Equal("String", item.Type.Name);
            Assert.Equal("index", item.Parameters[0].Name);
            IEventInfo changed = shelf.Events[0];
            Assert.Equal("add_Changed", changed.AddMethod.Name);
            Assert.Equal("System.EventHandler", changed.Type.FullName);
            // Shelf declares no constructor, so this is the default one C# adds.
            Assert.Contains(shelf.Methods, m => m.IsConstructor);
        }

        [Fact]
        public void ResolvesGenericParametersOfTheTypeAndTheMethodInASignature() {
            IMethodInfo convert = ReadShelf(ScopeOptions.None).FindMethod(m => m.Name == "Convert");
            Assert.True(convert.IsGeneric);
            // !0 is the type's first generic parameter and !!0 the method's; parameters come
            // first, then the return type.
            Assert.Equal("(Func<!0,!!0>, Int32&) : !!0", convert.Signature.GetDisplayText());
            IParameterInfo function = convert.Parameters[0];
            Assert.Equal("Func<T,TResult> convert", function.GetDisplayText(DisplayTextOptions.UseGenericParameterNames));
            ITypeInfo[] arguments = function.Type.GenericArguments;
            Assert.True(arguments[0].IsGenericParameter && arguments[1].IsGenericParameter);
            Assert.Equal("T", arguments[0].Name);
            Assert.Equal("TResult", arguments[1].Name);
            Assert.True(convert.Parameters[1].IsOut && convert.Parameters[1].Type.IsByRef);
        }

        [Fact]
        public void LeavesOutInternalAndPrivateMembersUnlessTheScopeAsksForThem() {
            Assert.Equal(2, ReadShelf(ScopeOptions.None).Fields.Length);
            Assert.Equal(3, ReadShelf(ScopeOptions.LoadInternalElements).Fields.Length);
            Assert.Contains(ReadShelf(ScopeOptions.LoadPrivateElements).Fields, f => f.Name == "_Count");
        }

        // With full names, a generic argument that is generic itself does not cut the outer type's name.
        [Fact]
        public void ShowsANestedGenericArgumentByFullName() {
            IParameterInfo items = ReadShelf(ScopeOptions.None).FindMethod(m => m.Name == "Merge").Parameters[0];
            // Full names keep the !0 index for T; the nested List argument stays whole inside the
            // Dictionary's brackets.
            Assert.Equal("System.Collections.Generic.Dictionary<System.String,System.Collections.Generic.List<!0>>", items.Type.GetDisplayText(DisplayTextOptions.FullNames));
        }

        // A local variable slot holds a type of any kind, not only a by-ref one.
        [Theory]
        [InlineData(new byte[] { 0x08 }, "Int32")]
        [InlineData(new byte[] { 0x45, 0x10, 0x08 }, "pinned Int32&")]
        public void ReadsALocalVariableOfAnyType(byte[] blob, string text) {
            System.Reflection.Assembly metaData = typeof(ScopeManager).Assembly;
            object parser = metaData.GetType("DevExpress.ZenmeRix.MetaData.Internal.Signatures.SignatureParser").GetMethod("New").Invoke(null, new object[] { blob });
            // The element reads one local's type from the parser; non-public binding flags let
            // Activator reach a constructor that is not public.
            object local = Activator.CreateInstance(metaData.GetType("DevExpress.ZenmeRix.MetaData.Internal.Signatures.LocalVarElement"), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, new object[] { ReadShelf(ScopeOptions.None), parser }, null);
            Assert.Equal(text, local.ToString());
        }

        // A 32-bit image built for another machine than i386 (here ARM) keeps the 32-bit header layout.
        [Fact]
        public void ReadsA32BitAssemblyBuiltForArm() {
            byte[] image = File.ReadAllBytes(typeof(Shelf<>).Assembly.Location);
            // Offset 0x3C of a PE image holds the file offset of the "PE\0\0" signature; the COFF
            // Machine field follows it, low byte first.
            int pe = BitConverter.ToInt32(image, 0x3C);
            image[pe + 4] = 0xC4;
            image[pe + 5] = 0x01;
            // A unique temp name keeps runs apart; the finally block deletes the copy even when an
            // assertion fails.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dll");
            File.WriteAllBytes(path, image);
            try {
                ITypeInfo shelf = ScopeManager.FromFile(path, ScopeOptions.None).Module.GetType("SolriNex.Tests.MetaData.Shelf`1");
                Assert.Equal(new[] { "Capacity", "Items" }, Array.ConvertAll(shelf.Fields, f => f.Name));
            }
            finally {
                File.Delete(path);
            }
        }
    }
}
