/*
 * Pairs a mnemonic with its expansion text and sorts entries alphabetically by expansion with
 * string.Compare. The mnemonic plays no part in ordering.
 */
using System.Collections;
namespace CR_Training{
	// General-purpose sortable data object
	public class ListEntry{
		string _Mnemonic;
		string _Expansion;
		public ListEntry(string mnemonic, string expansion){
			_Mnemonic = mnemonic;
			_Expansion = expansion;
		}
		public string Expansion{
			get{
				return _Expansion;
			}
		}
		public string Mnemonic{
			get{
				return _Mnemonic;
			}
		}
	}
	public class ListEntrySorter:IComparer{
		/// <summary>
		/// Both arguments are cast to ListEntry, so objects of other types throw
		/// InvalidCastException.
		/// </summary>
		public int Compare(object first, object second){
			return string.Compare(((ListEntry)first).Expansion, ((ListEntry)second).Expansion);
		}         
	}
}
