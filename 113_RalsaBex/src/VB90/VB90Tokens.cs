namespace RalsaBex.VB90
{
	/// <summary>
	/// The words of Visual Basic 9.0 (Visual Studio 2008).
	/// </summary>
	public class VB90Tokens : VBTokensBase
	{
		static readonly VB90Tokens _Instance = new VB90Tokens();

		VB90Tokens()
			: base(90)
		{
		}
		public static VB90Tokens Instance
		{
			get { return _Instance; }
		}
	}
}
