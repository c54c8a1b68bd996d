using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// What the full block of an element takes in besides the element (GetFullBlockRange): its
	/// attribute sections, its base list (part of a type's own range), the doc comment in front of
	/// it, and the region directives that hold it alone among its siblings; for a cut range
	/// (GetFullBlockCutRange) also the comments and blank lines in front of it, the blank lines
	/// after it, and the rest of its first and last lines when they hold only white space.
	/// </summary>
	[Flags]
	public enum BlockElements
	{
		/// <summary>The names Move Method to Source File cuts a method with: the method (the comments in it
		/// too), the comments in front of it, the blank lines after it; its prototype takes its place on its line.</summary>
		Methods = Head,
		LeadingComments = CommentBlock,
		InlineComments = Head,
		TrailingComments = TrailingWhitespace,
		/// <summary>The names Method to Property deletes a member with: its doc comment, the regions
		/// that hold it alone.</summary>
		Documentation = IncludeDocComment,
		EmbeddedStatements = IncludeRegions,
		None = 0,
		IncludeAttributes = 1,
		IncludeBaseList = 2,
		IncludeDocComment = 4,
		IncludeRegions = 8,
		All = IncludeAttributes | IncludeBaseList | IncludeDocComment | IncludeRegions,
		Attribute = IncludeAttributes,
		XmlComment = IncludeDocComment,
		/// <summary>The element's head and its body: its own range, which the block always holds.</summary>
		Head = 16,
		Body = 32,
		CommentBlock = 64,
		WhitespaceBlock = 128,
		TrailingWhitespace = 256,
		CharacterSet = 512,
		Region = IncludeRegions,
		/// <summary>The declaration with what stands in front of it, without its regions.</summary>
		Declaration = IncludeAttributes | IncludeBaseList | IncludeDocComment,
		/// <summary>
		/// What stands in front of the element and belongs to it.
		/// </summary>
		AllPrefixes = IncludeAttributes | IncludeDocComment | CommentBlock,
		/// <summary>
		/// The note a painter shows in a region's colour and the marker it draws at a method: no
		/// text of the document, so they take in no range.
		/// </summary>
		ColoredRegionNote = 1024,
		MethodMarker = 2048,
		XMLComment = IncludeDocComment,
		/// <summary>The names Add to Interface places a member in front of another with: the other's
		/// code with its attributes, and the comments in front of it.</summary>
		Code = Head | IncludeAttributes,
		Comment = IncludeDocComment | CommentBlock,
		/// <summary>The kinds of element whose blocks run over several siblings
		/// (ElementRangeHelper.GetFullBlockNodes): blocks with a body of their own (types,
		/// members), statements that hold a body (if, try, case) and simple statements.</summary>
		Scope = 4096,
		ScopeStatement = 8192,
		Statement = 16384
	}
}
