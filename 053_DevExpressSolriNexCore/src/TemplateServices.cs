using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the templates (SolriNex.Templates).
	/// </summary>
	public sealed class TemplateServices : Service
	{
		internal TemplateServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "Templates"; }
		}
	}
}
