using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the languages and their extensions (SolriNex.Language).
	/// </summary>
	public sealed partial class LanguageServices : Service
	{
		internal LanguageServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "Language"; }
		}
	}
}
