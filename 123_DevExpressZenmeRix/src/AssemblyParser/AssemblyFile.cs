/*
 * Checks that a PE image has a CLI header and a metadata directory address, then copies the
 * metadata block's bytes from the image into a MetaData object kept by the instance.
 */
using System;
using System.Reflection.Emit;
using DevExpress.ZenmeRix.MetaData.Internal;
using DevExpress.ZenmeRix.MetaData.Interop;
namespace DevExpress.ZenmeRix.AssemblyParser {
	internal class AssemblyFile {
		MetaData m_MetaData;
		internal AssemblyFile(PEImage peImage) {
			if(peImage == null) 
				throw new ArgumentNullException("peImage");
			if(peImage.OptionalHeader.DataDirectories[(int)DataDirectoryIndex.CLIHeader].VirtualAddress == 0)
				throw new ArgumentException("Image does not contain a CLI header.", "peImage");
			CLIHeader CLIHeader = new CLIHeader(peImage);
			if(CLIHeader.MetaData.VirtualAddress == 0)
				throw new ArgumentException("Image does not contain any metadata.", "peImage");
			// ResolveRVA maps the metadata address to a reader position, which the copy below
			// reads from.
			peImage.Reader.Position = peImage.ResolveRVA(CLIHeader.MetaData.VirtualAddress);
			m_MetaData = new MetaData(peImage.Reader.Read(CLIHeader.MetaData.Size));
		}
	}
}
