namespace DevExpress.SolriNex.StructuralParser
{
	public abstract partial class LanguageElement
	{
		/// <summary>
		/// Keeps a member's body, one token of its whole text at its place in the source, to be
		/// parsed when the body is needed (the member's PostponedData); an element that is no member
		/// keeps nothing.
		/// </summary>
		public void PrepareOnDemandParsing(ParserBase parser, ISourceReader reader, Token body, CommentCollection comments)
		{
			Member member = this as Member;
			if (member == null || body == null)
				return;
			PostponedParsingData data = new PostponedParsingData();
			data.UnparsedCode = new SourceStringReader(body.Value, body.Line, body.Column);
			data.LineOffset = body.Line - Range.Start.Line;
			data.ColumnOffset = body.Column - Range.Start.Offset;
			if (comments != null)
				data.Comments.AddRange(comments);
			member.PostponedData = data;
		}
	}
}
