using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the refactorings (SolriNex.Refactoring).
	/// </summary>
	public sealed class RefactoringServices : Service
	{
		internal RefactoringServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "Refactoring"; }
		}
	}
}
