using System.Collections;
using DevExpress.SolriNex.Core;

namespace CR_Embedding
{
	/// <summary>
	/// This Singleton class use static Storage via OptEmbedding class
	/// to guarantee correct usage.
	/// </summary>
	sealed internal class Embeddings
	{
		/// <summary>
		/// Caches one list per language ID; each language is read from storage only on its first
		/// request.
		/// </summary>
		static Hashtable _Languages = new Hashtable();
		private Embeddings()
		{
		}
		public static EmbeddingCollection GetList(string aLanguageID)
		{
			// Check and add are not locked, so calls from several threads could both load a
			// language and make Add throw.
			if (!_Languages.ContainsKey(aLanguageID))
				using (DecoupledStorage storage = OptEmbedding.Storage)
				{
					storage.LanguageID = aLanguageID;
					EmbeddingCollection lResult = EmbeddingCollection.FromStorage(storage);
					_Languages.Add(aLanguageID, lResult);
				}
			return (EmbeddingCollection)_Languages[aLanguageID];
		}
	}
}
