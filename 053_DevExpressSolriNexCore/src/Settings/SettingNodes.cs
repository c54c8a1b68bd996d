namespace DevExpress.SolriNex.Core.Settings
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Xml;

	/// <summary>
	/// Base of the tree's nodes: a name and the node that holds it.
	/// </summary>
	public abstract class SettingNode : ISettingNode
	{
		private string _Name = string.Empty;
		private SettingNode _Parent;

		public abstract ISettingNode Get(XmlTextReader reader, string name);
		public abstract void Store(XmlTextWriter writer);

		/// <summary>
		/// Reads the children of element into this node.
		/// </summary>
		internal abstract void Load(XmlElement element);

		public override string ToString()
		{
			return _Name;
		}

		public string Name
		{
			get { return _Name; }
			set { _Name = value != null ? value : string.Empty; }
		}

		internal SettingNode Parent
		{
			get { return _Parent; }
			set { _Parent = value; }
		}

		internal static void WriteStart(XmlTextWriter writer, string nodeName, string name)
		{
			writer.WriteStartElement(nodeName);
			writer.WriteAttributeString(SettingsManager.STR_NodeName, name);
		}

		internal static IEnumerable<XmlElement> Children(XmlElement element, string nodeName)
		{
			foreach (XmlNode child in element.ChildNodes)
			{
				XmlElement childElement = child as XmlElement;
				if (childElement != null && childElement.Name == nodeName)
					yield return childElement;
			}
		}
	}

	/// <summary>
	/// The children of a settings node, found by name. Asking for a name that is not there adds a
	/// node of that name, so a path can be walked down to a setting in one expression.
	/// </summary>
	public class ISettingNodeList<T> : List<T> where T : SettingNode, new()
	{
		private readonly SettingNode _Owner;

		public ISettingNodeList()
		{
		}

		public ISettingNodeList(SettingNode owner)
		{
			_Owner = owner;
		}

		public new void Add(T node)
		{
			node.Parent = _Owner;
			base.Add(node);
		}

		public new void AddRange(IEnumerable<T> nodes)
		{
			foreach (T node in new List<T>(nodes))
				Add(node);
		}

		public T Find(string name)
		{
			foreach (T node in this)
				if (node.Name == name)
					return node;
			return null;
		}

		internal void Load(XmlElement element, string nodeName)
		{
			foreach (XmlElement child in SettingNode.Children(element, nodeName))
			{
				T node = this[child.GetAttribute(SettingsManager.STR_NodeName)];
				node.Load(child);
			}
		}

		public T this[string name]
		{
			get
			{
				if (name == null)
					name = string.Empty;
				T node = Find(name);
				if (node == null)
				{
					node = new T();
					node.Name = name;
					Add(node);
				}
				return node;
			}
		}
	}

	/// <summary>
	/// Orders settings nodes by name.
	/// </summary>
	public class ISettingNodeComparer<T> : IComparer<T> where T : ISettingNode
	{
		public int Compare(T x, T y)
		{
			return string.Compare(x.Name, y.Name, StringComparison.OrdinalIgnoreCase);
		}
	}

	/// <summary>
	/// One value, by name.
	/// </summary>
	public class Setting : SettingNode
	{
		private object _Value;

		public Setting()
		{
		}

		public Setting(string name, object value)
		{
			Name = name;
			_Value = value;
		}

		public override ISettingNode Get(XmlTextReader reader, string name)
		{
			Setting setting = new Setting();
			setting.Name = name;
			if (reader != null)
				setting._Value = reader.GetAttribute(SettingsManager.STR_NodeValue);
			return setting;
		}

		internal override void Load(XmlElement element)
		{
			_Value = element.GetAttribute(SettingsManager.STR_NodeValue);
		}

		/// <summary>
		/// A setting with no value is not written.
		/// </summary>
		public override void Store(XmlTextWriter writer)
		{
			if (_Value == null)
				return;
			WriteStart(writer, SettingsManager.STR_NodeOption, Name);
			writer.WriteAttributeString(SettingsManager.STR_NodeValue, Convert.ToString(_Value));
			writer.WriteEndElement();
		}

		public object Value
		{
			get { return _Value; }
			set { _Value = value; }
		}
	}

	public class Section : SettingNode
	{
		private readonly ISettingNodeList<Setting> _Settings;

		public Section()
		{
			_Settings = new ISettingNodeList<Setting>(this);
		}

		public override ISettingNode Get(XmlTextReader reader, string name)
		{
			Section section = new Section();
			section.Name = name;
			return section;
		}

		internal override void Load(XmlElement element)
		{
			_Settings.Load(element, SettingsManager.STR_NodeOption);
		}

		public override void Store(XmlTextWriter writer)
		{
			WriteStart(writer, SettingsManager.STR_NodeSection, Name);
			foreach (Setting setting in _Settings)
				setting.Store(writer);
			writer.WriteEndElement();
		}

		public ISettingNodeList<Setting> Settings
		{
			get { return _Settings; }
		}
	}

	public class Language : SettingNode
	{
		private readonly ISettingNodeList<Section> _Sections;

		public Language()
		{
			_Sections = new ISettingNodeList<Section>(this);
		}

		public override ISettingNode Get(XmlTextReader reader, string name)
		{
			Language language = new Language();
			language.Name = name;
			return language;
		}

		internal override void Load(XmlElement element)
		{
			_Sections.Load(element, SettingsManager.STR_NodeSection);
		}

		public override void Store(XmlTextWriter writer)
		{
			WriteStart(writer, SettingsManager.STR_NodeLanguage, Name);
			foreach (Section section in _Sections)
				section.Store(writer);
			writer.WriteEndElement();
		}

		public ISettingNodeList<Section> Sections
		{
			get { return _Sections; }
		}
	}

	/// <summary>
	/// An options page's settings, kept in a file of their own: Category\Page.xml below the
	/// settings folder. Get with no reader reads the file of the page in the category that
	/// SettingsManager.LastNodeName names, the one installed with the product when the user has
	/// none; Store with no writer writes the page's file.
	/// </summary>
	public class Page : SettingNode
	{
		private readonly ISettingNodeList<Language> _Languages;

		public Page()
		{
			_Languages = new ISettingNodeList<Language>(this);
		}

		public Page(string name)
			: this()
		{
			Name = name;
		}

		public override ISettingNode Get(XmlTextReader reader, string name)
		{
			Page page = new Page(name);
			if (reader != null)
			{
				page.Read(reader);
				return page;
			}
			string category = SettingsManager.LastNodeName;
			string fileName = SettingsManager.GetSettingsTargetFileReadPath(category, name);
			if (!File.Exists(fileName))
				fileName = SettingsManager.GetSettingsInstallBaseReadPath(category, name);
			if (File.Exists(fileName))
				using (XmlReader fileReader = SettingsManager.GetXmlReader(fileName))
					page.Read(fileReader);
			return page;
		}

		/// <summary>
		/// Takes the languages of the page element of that name (or the first page element) in the
		/// document the reader is on.
		/// </summary>
		void Read(XmlReader reader)
		{
			XmlDocument document = new XmlDocument();
			document.Load(reader);
			XmlElement found = null;
			foreach (XmlElement element in document.GetElementsByTagName(SettingsManager.STR_NodePage))
			{
				if (found == null || element.GetAttribute(SettingsManager.STR_NodeName) == Name)
					found = element;
				if (element.GetAttribute(SettingsManager.STR_NodeName) == Name)
					break;
			}
			if (found != null)
				Load(found);
		}

		internal override void Load(XmlElement element)
		{
			_Languages.Load(element, SettingsManager.STR_NodeLanguage);
		}

		public override void Store(XmlTextWriter writer)
		{
			if (writer != null)
			{
				StoreElement(writer);
				return;
			}
			string category = Parent != null ? Parent.Name : SettingsManager.STR_RootCategory;
			using (XmlTextWriter fileWriter = SettingsManager.GetXmlWriter(category, Name))
			{
				fileWriter.WriteStartDocument();
				fileWriter.WriteComment(SettingsManager.STR_SettingsFile);
				fileWriter.WriteStartElement(SettingsManager.STR_SettingsRoot);
				WriteStart(fileWriter, SettingsManager.STR_NodeCategory, category);
				StoreElement(fileWriter);
				fileWriter.WriteEndElement();
				fileWriter.WriteEndElement();
				fileWriter.WriteEndDocument();
			}
		}

		void StoreElement(XmlTextWriter writer)
		{
			WriteStart(writer, SettingsManager.STR_NodePage, Name);
			foreach (Language language in _Languages)
				language.Store(writer);
			writer.WriteEndElement();
		}

		public ISettingNodeList<Language> Languages
		{
			get { return _Languages; }
		}
	}

	/// <summary>
	/// A folder of options pages. Stored with no writer, each page writes its own file.
	/// </summary>
	public class Category : SettingNode
	{
		private readonly ISettingNodeList<Page> _Pages;

		public Category()
		{
			_Pages = new ISettingNodeList<Page>(this);
		}

		public override ISettingNode Get(XmlTextReader reader, string name)
		{
			Category category = new Category();
			category.Name = name;
			return category;
		}

		internal override void Load(XmlElement element)
		{
			_Pages.Load(element, SettingsManager.STR_NodePage);
		}

		public override void Store(XmlTextWriter writer)
		{
			if (writer != null)
				WriteStart(writer, SettingsManager.STR_NodeCategory, Name);
			foreach (Page page in _Pages)
				page.Store(writer);
			if (writer != null)
				writer.WriteEndElement();
		}

		public ISettingNodeList<Page> Pages
		{
			get { return _Pages; }
		}
	}

	/// <summary>
	/// A setting with the names of the nodes above it, as the whole tree is walked.
	/// </summary>
	public class SettingFullNode
	{
		private readonly string _Category;
		private readonly string _Page;
		private readonly string _Language;
		private readonly string _Section;
		private readonly Setting _Setting;

		public SettingFullNode(string category, string page, string language, string section, Setting setting)
		{
			_Category = category;
			_Page = page;
			_Language = language;
			_Section = section;
			_Setting = setting;
		}

		public string Category
		{
			get { return _Category; }
		}
		public string Page
		{
			get { return _Page; }
		}
		public string Language
		{
			get { return _Language; }
		}
		public string Section
		{
			get { return _Section; }
		}
		public Setting Setting
		{
			get { return _Setting; }
		}
	}
}
