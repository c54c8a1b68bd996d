using System;
using System.Drawing;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// A category of templates: its templates and subcategories, whether they expand (Enabled),
	/// and the action hint its templates show.
	/// </summary>
	[Serializable]
	public class TemplateCategory
	{
		private string _Name = string.Empty;
		private string _Comments = string.Empty;
		private bool _Enabled = true;
		private bool _OptExpanded;
		private string _ActionHint = string.Empty;
		private Color _ActionHintColor = Color.Empty;
		private TemplateCollection _Templates = new TemplateCollection();
		private TemplateCategoryCollection _Categories = new TemplateCategoryCollection();

		public string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}
		public string Comments
		{
			get { return _Comments; }
			set { _Comments = value; }
		}
		public bool Enabled
		{
			get { return _Enabled; }
			set { _Enabled = value; }
		}
		/// <summary>
		/// Whether the options page shows the category expanded.
		/// </summary>
		public bool OptExpanded
		{
			get { return _OptExpanded; }
			set { _OptExpanded = value; }
		}
		public string ActionHint
		{
			get { return _ActionHint; }
			set { _ActionHint = value; }
		}
		public Color ActionHintColor
		{
			get { return _ActionHintColor; }
			set { _ActionHintColor = value; }
		}
		public TemplateCollection Templates
		{
			get { return _Templates; }
		}
		public TemplateCategoryCollection Categories
		{
			get { return _Categories; }
		}
	}
}
