/*
 * Caches one XmlDocReader per assembly file name. The documentation file is looked for next to the
 * assembly and, failing that, in the install folder.
 */
using System;
using System.IO;
using System.Collections;
using DevExpress.SolriNex.Core;

namespace BriteLio
{
	public class XmlDocReaderCollection : DictionaryBase
	{
		public XmlDocReader this[string assembly]
		{
			get
			{								
				// Readers are keyed by file name only, so same-named assemblies in different
				// folders share one reader.
				string AssemblyName = Path.GetFileName(assembly);
			
				XmlDocReader XDR = Dictionary[AssemblyName] as XmlDocReader;

				if (XDR == null)
				{						 					
					string File = Path.ChangeExtension(assembly,".xml");

					if (File.ToLower().StartsWith("file:///"))
						File = File.Remove(0,8);

					if (!System.IO.File.Exists(File))
					{
						// Falls back to an XML file with the same name in the SolriNex install
						// folder.
						File = Path.Combine(SolriNex.Options.Paths.InstallPath,Path.GetFileName(File));

						// Nothing is cached when no file is found, so each later lookup checks the
						// disk again.
						if (!System.IO.File.Exists(File))
							return null;
					}				
					
					XDR = new XmlDocReader(File);
					Dictionary.Add(AssemblyName, XDR);
				}

				return XDR;
			}
		}
	}
}
