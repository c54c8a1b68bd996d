/*
 * Groups tag prefixes into lists keyed by prefix name, so one name can map to several namespace
 * and assembly pairs, and reads and writes the grouping in binary form.
 */
using System.Collections.Generic;
using System.IO;
using DevExpress.SolriNex.Common.Collections;
namespace DevExpress.SolriNex.StructuralParser {
	public class TagPrefixInfoDictionary : Dictionary<string, TagPrefixInfoList> {
		public void AddTagPrefix(TagPrefixInfo tagPrefix) {
			if (tagPrefix == null)
				return;
			TagPrefixInfoList list = null;
			if (ContainsKey(tagPrefix.Name))
				list = this[tagPrefix.Name];
			else {
				list = new TagPrefixInfoList();
				Add(tagPrefix.Name, list);
			}
			list.Add(tagPrefix);
		}
		/// <summary>
		/// Merges another dictionary key by key, appending to existing lists and skipping null or
		/// empty ones; duplicates are kept.
		/// </summary>
		public void AddTagPrefixes(TagPrefixInfoDictionary tagPrefixes) {
			if (tagPrefixes == null)
				return;
			foreach (KeyValuePair<string, TagPrefixInfoList> kvp in tagPrefixes) {
				if (kvp.Value == null || kvp.Value.Count == 0)
					continue;
				TagPrefixInfoList list = null;
				if (ContainsKey(kvp.Key))
					list = this[kvp.Key];
				else {
					list = new TagPrefixInfoList();
					Add(kvp.Key, list);
				}
				list.AddRange(kvp.Value);
			}
		}
		public void AddTagPrefixes(TagPrefixInfoList tagPrefixes) {
			if (tagPrefixes == null || tagPrefixes.Count == 0)
				return;
			foreach (TagPrefixInfo tagPrefix in tagPrefixes)
				AddTagPrefix(tagPrefix);
		}
		/// <summary>
		/// Keys are not stored in the stream, only a count followed by the lists. Each list read
		/// back is regrouped by the Name of its own entries.
		/// </summary>
		public void Read(BinaryReader reader) {
			Clear();
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++) {
				TagPrefixInfoList list = new TagPrefixInfoList();
				list.Read(reader);
				AddTagPrefixes(list);
			}
		}
		public void Write(BinaryWriter writer) {
			writer.Write(Count);
			foreach (KeyValuePair<string, TagPrefixInfoList> kvp in this) {
				TagPrefixInfoList list = kvp.Value;
				list.Write(writer);
			}
		}
	}
}
