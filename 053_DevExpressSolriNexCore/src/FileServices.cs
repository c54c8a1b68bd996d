using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for files of the solution (SolriNex.File).
	/// </summary>
	public sealed class FileServices : Service
	{
		internal FileServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "File"; }
		}
	}
}
