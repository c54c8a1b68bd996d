/*
 * Static helpers for embedded resources: reading one as text, extracting one to disk, writing a
 * string to a file, and deserializing an XML string.
 */
using System.IO;
using System.Text;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;

namespace DevExpress.ZenmeRix.Installer
{
    public sealed class ResourceUtils
    {
        private ResourceUtils()
        {
        }

        /// <summary>
        /// Overwrites the file and appends a line break after text.
        /// </summary>
        public static void SaveStringToFile(string text, string fileName)
        {
            using (StreamWriter sw = new StreamWriter(fileName))
                sw.WriteLine(text);
        }
        public static string GetResourceFileAsString(string resource)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            Stream s = assembly.GetManifestResourceStream(resource);
            try
            {
                // Reads the whole resource in one Read call sized by Length. ASCII decoding turns
                // any byte above 127 into '?'.
                byte[] buffer = new byte[s.Length];
                s.Read(buffer, 0, buffer.Length);
                return new string(Encoding.ASCII.GetChars(buffer));
            }
            finally
            {
                s.Close();
            }
        }

        public static void ExtractResourceStream(Assembly assembly, string name, string path)
        {
            using (Stream stream = assembly.GetManifestResourceStream(name))
            {
                string fileDir = Path.GetDirectoryName(path);
                // Creates missing folders and resets attributes so that a read-only target can be
                // overwritten.
                if (!Directory.Exists(fileDir))
                    Directory.CreateDirectory(fileDir);
                if (File.Exists(path))
                    File.SetAttributes(path, FileAttributes.Normal);
                using (FileStream destination = new FileStream(path, FileMode.Create, FileAccess.Write))
                {
                    int read = 0;
                    byte[] buffer = new byte[1024];
                    // Copies in 1024-byte chunks until Read returns 0.
                    do
                    {
                        read = stream.Read(buffer, 0, buffer.Length);
                        if (read < 0)
                            break;
                        destination.Write(buffer, 0, read);
                    }
                    while (read > 0);
                }
            }
        }

		/// <summary>
		/// Same fragment parsing as RegistryKeysDocument.DeserializeString, for any serializable T.
		/// </summary>
		public static T LoadXmlScript<T>(string resource)
		{
            XmlNameTable nt = new NameTable();
            var nsmgr = new XmlNamespaceManager(nt);
            var context = new XmlParserContext(null, nsmgr, null, XmlSpace.None);

            XmlTextReader rdr = new System.Xml.XmlTextReader(resource, System.Xml.XmlNodeType.Element, context);
            rdr.XmlResolver = null;
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            return (T)serializer.Deserialize(rdr);
		}
    }
}
