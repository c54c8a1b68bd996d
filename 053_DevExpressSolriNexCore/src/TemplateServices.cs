using System;
using System.Collections.Specialized;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the templates (SolriNex.Templates): the template engine that a
	/// plug-in registers (SolriNex.Interfaces.RegisterTemplateEngine) does the work; with none
	/// registered nothing expands.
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

		static ITemplateEngine Engine
		{
			get { return SolriNex.Interfaces.TemplateEngine; }
		}

		public void ExpandTemplate(string name)
		{
			if (Engine != null)
				Engine.ExpandTemplate(name);
		}

		public void ExpandTemplate(string name, bool isSecondaryTrigger)
		{
			if (Engine != null)
				Engine.ExpandTemplate(name, isSecondaryTrigger);
		}

		public bool ExpandAtCursor(bool isSecondaryTrigger)
		{
			return Engine != null && Engine.ExpandAtCursor(isSecondaryTrigger);
		}

		public StringCollection GetPossibleTemplateNames(string text)
		{
			return Engine != null ? Engine.GetPossibleTemplateNames(text) : new StringCollection();
		}

		public void Reload()
		{
			if (Engine != null)
				Engine.Reload();
		}
	}
}
