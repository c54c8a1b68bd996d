/*
 * Static helpers for embedded resources: reading one as text, copying one to disk, deserializing
 * XML text into any type, and writing a string to a file.
 */
using System.Xml;
using System.IO;
using System.Text;
using System.Reflection;

namespace DevExpress.ZenmeRix.Installer {
	public sealed class ResourceUtils {
		private ResourceUtils() {
		}

		public static void SaveStringToFile(string text, string fileName) {
			using(StreamWriter writer = new StreamWriter(fileName))
				writer.WriteLine(text);
		}

		/// <summary>
		/// Reads the whole resource and decodes it as ASCII, so any byte above 127 becomes '?'.
		/// </summary>
		public static string GetResourceFileAsString(string resource) {
			Assembly myAssembly = Assembly.GetExecutingAssembly();
			Stream stream = myAssembly.GetManifestResourceStream(resource);
			try {
				byte[] buff = new byte[stream.Length];
				stream.Read(buff, 0, buff.Length);
				return new string(Encoding.ASCII.GetChars(buff));
			} finally {
				stream.Close();
			}
		}

		/// <summary>
		/// Creates the target folder if needed and clears attributes so a read-only file can be
		/// replaced. It then truncates the file and copies the resource in 1024-byte chunks until
		/// Read returns 0.
		/// </summary>
		public static void ExtractResourceStream(Assembly assembly, string name, string path) {
			using(Stream outputStream = assembly.GetManifestResourceStream(name)) {
				string directory = Path.GetDirectoryName(path);
				if(!Directory.Exists(directory))
					Directory.CreateDirectory(directory);
				if(File.Exists(path))
					File.SetAttributes(path, FileAttributes.Normal);
				
				using(FileStream output = new FileStream(path, FileMode.Create, FileAccess.Write)) {
					int count = 0;
					byte[] components = new byte[1024];

					do {
						count = outputStream.Read(components, 0, components.Length);
						if(count < 0) 
							break;
						output.Write(components, 0, count);
					} while(count > 0);
				}
			}
		}
		/// <summary>
		/// Same parsing setup as RegistryKeysDocument.DeserializeString: the string is the XML
		/// itself.
		/// </summary>
		public static T LoadXmlScript<T>(string resource) {
			NameTable nt = new NameTable();
			XmlNamespaceManager mgr = new XmlNamespaceManager(nt);
			XmlParserContext ctx = new XmlParserContext(null, mgr, null, XmlSpace.None);
			XmlTextReader reader = new XmlTextReader(resource, XmlNodeType.Element, ctx);
			reader.XmlResolver = null;

			System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(typeof(T));

			return (T)ser.Deserialize(reader);
		}
	}
}
