using DevExpress.SolriNex.Core;

namespace RalsaBex.VB90
{
	public partial class VB90Parser
	{
		/// <summary>
		/// The version of the language read, by the IDE it comes with: Visual Basic 7.1 (up to
		/// Visual Studio 2003) reads the words that 8.0 added as names, and before Visual Basic
		/// 9.0 (Visual Studio 2008) no query stands.
		/// </summary>
		public VisualStudioVersion VsVersion
		{
			get
			{
				if (_LanguageVersion < 80)
					return VisualStudioVersion.VS2003;
				return _LanguageVersion < 90 ? VisualStudioVersion.VS2005 : VisualStudioVersion.VS2008;
			}
			set
			{
				if (value == VisualStudioVersion.VS2002 || value == VisualStudioVersion.VS2003)
					_LanguageVersion = 71;
				else if (value == VisualStudioVersion.VS2005)
					_LanguageVersion = 80;
				else
					_LanguageVersion = 90;
			}
		}
	}
}
