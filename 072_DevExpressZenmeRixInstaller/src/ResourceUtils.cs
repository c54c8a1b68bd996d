/*
 * Static helpers for the installer's embedded resources and files: reading a resource as text,
 * streaming a resource to disk, deserializing XML text into any type, and writing a string to a
 * file. The private constructor keeps the class from being instantiated.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Reflection;


namespace DevExpress.ZenmeRix.Installer
{
	public sealed class ResourceUtils 
	{
		private ResourceUtils() {
		}

		public static void SaveStringToFile(string text, string fileName) {
			using (StreamWriter sw = new StreamWriter(fileName)) {
				// WriteLine adds a line break after the text, and an existing file is replaced
				// rather than appended to.
				sw.WriteLine(text);
			}
		}

		public static string GetResourceFileAsString(string resource) {
			Assembly myAssembly = Assembly.GetExecutingAssembly();
			// An unknown resource name yields a null stream, and the Length access below then
			// throws.
			Stream myStream = myAssembly.GetManifestResourceStream(resource);
			try {
				byte[] buffer = new byte[myStream.Length];
				myStream.Read(buffer, 0, buffer.Length);
				// Bytes are decoded as ASCII, so any byte above 127 becomes a question mark.
				return new string(Encoding.ASCII.GetChars(buffer));
			}
			finally {
				myStream.Close();
			}
		}

		public static void ExtractResourceStream(Assembly assembly, string name, string path) {
			using (Stream stream = assembly.GetManifestResourceStream(name)) {
				string dir = Path.GetDirectoryName(path);
				if (!Directory.Exists(dir))
					Directory.CreateDirectory(dir);

				// Clearing the attributes lets FileMode.Create truncate a read-only file that is
				// already there.
				if (File.Exists(path))
					File.SetAttributes(path, FileAttributes.Normal);

				using (FileStream fileStream = new FileStream(path, FileMode.Create, FileAccess.Write)) {
					int read = 0;
					byte[] buffer = new byte[1024];
					// Copies in 1 KB chunks until Read returns 0. A 2500-byte resource is written
					// as 1024, 1024 and 452 bytes, and the final pass writes nothing.
					do {
						read = stream.Read(buffer, 0, buffer.Length);
						if (read < 0)
							break;
						fileStream.Write(buffer, 0, read);
					}
					while(read > 0);
				}
			}
		}

		public static T LoadXmlScript<T>(string resource) {
			NameTable nTable = new NameTable();
			XmlNamespaceManager nsmgr = new XmlNamespaceManager(nTable);
			XmlParserContext context = new XmlParserContext(null, nsmgr,
														null,
														XmlSpace.None);
			// The argument is parsed as XML text itself, not looked up as a resource name.
			XmlTextReader reader = new XmlTextReader (resource, XmlNodeType.Element, context );
			XmlSerializer serializer = new XmlSerializer(typeof(T));
			return (T)serializer.Deserialize(reader);
		}
	}
}
