using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The markup between two code nuggets of an ASP page (the text from one %&gt; to the next
	/// &lt;%), standing among the code's statements as a comment; its name holds that text.
	/// </summary>
	[Serializable]
	public class FictiveAspComment : Comment
	{
		public FictiveAspComment()
		{
		}

		public override BaseElement Clone(ElementCloneOptions options)
		{
			FictiveAspComment result = new FictiveAspComment();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.FictiveAspComment; }
		}
	}
}
