/*
 * Static helpers around embedded manifest resources and files: reading a resource of the executing
 * assembly as text, copying a resource from a given assembly to disk, writing text to a file, and
 * deserializing an XML string into an object of a given type.
 */
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using System.Text;

namespace DevExpress.ZenmeRix.Installer {
    /// <summary>
    /// Contains static methods that deal with resource files.
    /// </summary>
    public sealed class ResourceUtils {
        private ResourceUtils() {
        }

        /// <summary>
        /// Replaces any existing file; StreamWriter writes UTF-8, and WriteLine adds a line break
        /// after the text.
        /// </summary>
        public static void SaveStringToFile(string text, string fileName) {
            using (StreamWriter writer = new StreamWriter(fileName))
                writer.WriteLine(text);
        }

        /// <summary>
        /// Gets the text of a text resource file.
        /// </summary>
        /// <param name="resource">The manifest path to the resource file.</param>
        /// <returns></returns>
        public static string GetResourceFileAsString(string resource) {
            // Only the executing assembly is searched, and the name must be the full manifest
            // resource name. Bytes are decoded as ASCII, so any byte above 127 becomes '?'.
            Assembly asm = Assembly.GetExecutingAssembly();
            Stream s = asm.GetManifestResourceStream(resource);
            try {
                byte[] buffer = new byte[s.Length];
                s.Read(buffer, 0, buffer.Length);
                return new string(Encoding.ASCII.GetChars(buffer));
            }
            finally { 
                s.Close(); }
        }
        public static void ExtractResourceStream(Assembly assembly, string name, string path) {
            using (Stream resourceStream = assembly.GetManifestResourceStream(name)) {
                string directoryPath = Path.GetDirectoryName(path);
                if (!Directory.Exists(directoryPath))
                    Directory.CreateDirectory(directoryPath);
                // Clearing the attributes removes a read-only flag that would make the
                // FileMode.Create open below fail.
                if (File.Exists(path)) {
                    File.SetAttributes(path, FileAttributes.Normal);
                }
                // Create truncates, so a longer existing file keeps none of its old trailing
                // bytes.
                using (FileStream fileStream = new FileStream(path, FileMode.Create, FileAccess.Write)) {
                    int count = 0;
                    byte[] buffer = new byte[1024];
                    // Copies in 1 KB chunks until Read returns 0 at the end of the stream; a
                    // 2500-byte resource takes reads of 1024, 1024 and 452 bytes, then a final
                    // zero read.
                    do {
                        count = resourceStream.Read(buffer, 0, buffer.Length);
                        if (count < 0)
                            break;
                        fileStream.Write(buffer, 0, count);
                    } while (count > 0);
                }
            }
        }

        /// <summary>
        /// The string passed in is parsed as XML markup itself, not looked up as a resource: the
        /// XmlTextReader fragment constructor reads it as element content. A null XmlResolver keeps
        /// external entities and DTDs from being fetched.
        /// </summary>
        public static T LoadXmlScript<T>(string resource) {
            NameTable nt = new NameTable();
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(nt);
            XmlParserContext context = new XmlParserContext(null, nsmgr, null, XmlSpace.None);
            XmlTextReader reader = new XmlTextReader(resource, XmlNodeType.Element, context);
            reader.XmlResolver = null;
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
            return (T)xmlSerializer.Deserialize(reader);
        }
    }
}
