/*
 * An ordered list of tag prefixes that converts to NamespaceInfo entries and serialises through
 * the SourceCacheManager string helpers.
 */
using System.Collections.Generic;
using System.IO;
using DevExpress.SolriNex.Common.Collections;
namespace DevExpress.SolriNex.StructuralParser {
	public class TagPrefixInfoList : List<TagPrefixInfo> {
		internal List<NamespaceInfo> CreateNamespaceInfoList() {
			List<NamespaceInfo> opened = new List<NamespaceInfo>();
			NamespaceInfo info;
			foreach (TagPrefixInfo tag in this) {
				info = tag.CreateNamespaceInfo();
				if (info != null)
					opened.Add(info);
			}
			return opened;
		}
		/// <summary>
		/// Existing entries are cleared first; after the leading count, each entry is read as name,
		/// namespace, assembly, an order that must match Write.
		/// </summary>
		public void Read(BinaryReader reader) {
			Clear();
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++) {
				string name = SourceCacheManager.ReadString(reader);
				string ns = SourceCacheManager.ReadString(reader);
				string asm = SourceCacheManager.ReadString(reader);
				TagPrefixInfo tag = new TagPrefixInfo();
				tag.Name = name;
				tag.Namespace = ns;
				tag.Assembly = asm;
				Add(tag);
			}
		}
		public void Write(BinaryWriter writer) {
			writer.Write(Count);
			for (int i = 0; i < Count; i++) {
				TagPrefixInfo tag = this[i];
				SourceCacheManager.WriteString(writer, tag.Name);
				SourceCacheManager.WriteString(writer, tag.Namespace);
				SourceCacheManager.WriteString(writer, tag.Assembly);
			}
		}
	}
}
