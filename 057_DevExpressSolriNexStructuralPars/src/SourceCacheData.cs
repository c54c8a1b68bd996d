/*
 * Holds one set of cached source data: file reference table, symbols, friend assembly names, XML
 * namespaces and tag prefixes. The properties are plain get/set with no checks, and all start null
 * because the constructor sets nothing.
 */
using System.Collections;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Common.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	public class SourceCacheData
	{
		Hashtable _FileReferenceHash;
		IElementCollection _Symbols;
		FriendAssemblies _FriendAssemblyNames;
		XmlNamespaces _Xmlns;
		TagPrefixInfoDictionary _TagPrefixes;
		public SourceCacheData()
		{
		}

		/// <summary>
		/// A non-generic Hashtable, so its key and value types are not enforced here.
		/// </summary>
		public Hashtable FileReferenceHash {
			get { return _FileReferenceHash; }
			set { _FileReferenceHash = value; }
		}
		public IElementCollection Symbols {
			get { return _Symbols; }
			set { _Symbols = value; }
		}
		public FriendAssemblies FriendAssemblyNames {
			get { return _FriendAssemblyNames; }
			set { _FriendAssemblyNames = value; }
		}
		public XmlNamespaces Xmlns {
			get { return _Xmlns; }
			set { _Xmlns = value; }
		}
		public TagPrefixInfoDictionary TagPrefixes {
			get { return _TagPrefixes; }
			set { _TagPrefixes = value; }
		}
	}
}
