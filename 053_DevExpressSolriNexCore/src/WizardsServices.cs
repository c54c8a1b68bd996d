using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the wizards (SolriNex.Wizards).
	/// </summary>
	public sealed class WizardsServices : Service
	{
		internal WizardsServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "Wizards"; }
		}

		/// <summary>
		/// Opens the host's New Project dialog, where a new plug-in project is made from the
		/// plug-in project template.
		/// </summary>
		public void LaunchSolriNexPlugInWizard()
		{
			SolriNex.Command.Execute("File.NewProject");
		}
	}
}
