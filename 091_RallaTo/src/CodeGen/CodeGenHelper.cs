using DevExpress.SolriNex.StructuralParser;

namespace RallaTo
{
	/// <summary>
	/// The C# text of the parts the generators and the C# language extension share.
	/// </summary>
	public sealed class CodeGenHelper
	{
		CodeGenHelper()
		{
		}
		/// <summary>
		/// The C# keyword of a visibility; empty for those C# does not write.
		/// </summary>
		public static string GetVisibility(MemberVisibility visibility)
		{
			switch (visibility)
			{
				case MemberVisibility.Public:
					return "public";
				case MemberVisibility.Protected:
					return "protected";
				case MemberVisibility.Internal:
					return "internal";
				case MemberVisibility.ProtectedInternal:
					return "protected internal";
				case MemberVisibility.Private:
					return "private";
			}
			return string.Empty;
		}
	}
}
