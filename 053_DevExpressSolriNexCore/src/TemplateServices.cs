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
		bool _CheckingAvailability;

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

		public void FilterTemplates(string language)
		{
			if (Engine != null)
				Engine.FilterTemplates(language);
		}

		/// <summary>
		/// The templates of the name; null without an engine.
		/// </summary>
		public TemplateList Find(string name, bool isSecondaryTrigger)
		{
			return Engine != null ? Engine.Find(name, isSecondaryTrigger) : null;
		}

		public string GetExpansion(TemplateData templateData, string templateName)
		{
			return Engine != null ? Engine.GetExpansion(templateData, templateName, false) : string.Empty;
		}

		public void GetTemplateAtCursor(bool isSecondaryTrigger, out Template template, out TemplateData item)
		{
			template = null;
			item = null;
			if (Engine != null)
				Engine.GetTemplateAtCursor(isSecondaryTrigger, out template, out item);
		}

		/// <summary>
		/// True while the availability of a template expansion is checked, not carried out.
		/// </summary>
		public bool CheckingAvailability
		{
			get { return _CheckingAvailability; }
			set { _CheckingAvailability = value; }
		}

		public bool ExpandingOnEmptyLine
		{
			get { return Engine != null && Engine.ExpandingOnEmptyLine; }
		}

		public bool PossibleTemplateAtCursor
		{
			get { return Engine != null && Engine.PossibleTemplateAtCursor; }
		}

		/// <summary>
		/// The text left of the caret that template names are matched against.
		/// </summary>
		public string LeftText
		{
			get { return Engine != null ? Engine.LeftText : string.Empty; }
		}

		public string RightText
		{
			get { return Engine != null ? Engine.RightText : string.Empty; }
		}

		public TemplateList Primary
		{
			get { return Engine != null ? Engine.Primary : null; }
		}
	}
}
