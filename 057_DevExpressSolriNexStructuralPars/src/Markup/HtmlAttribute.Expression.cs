namespace DevExpress.SolriNex.StructuralParser
{
	public partial class HtmlAttribute : IHtmlAttribute
	{
		/// <summary>
		/// The expression of a value that binds data or embeds code ("&lt;%# Eval("Name") %&gt;"),
		/// held among the attribute's detail nodes; null for a plain value.
		/// </summary>
		public Expression InlineExpression
		{
			get
			{
				for (int i = 0; i < DetailNodeCount; i++)
					if (DetailNodes[i] is Expression)
						return (Expression)DetailNodes[i];
				return null;
			}
		}
		IExpression IHtmlAttribute.InlineExpression
		{
			get { return InlineExpression; }
		}
	}
}
