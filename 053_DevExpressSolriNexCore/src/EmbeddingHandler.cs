namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Handles EmbeddingCollection.EmbeddingChanged: sender is the collection, embedding the one that
	/// changed.
	/// </summary>
	public delegate void EmbeddingHandler(object sender, Embedding embedding);
}
