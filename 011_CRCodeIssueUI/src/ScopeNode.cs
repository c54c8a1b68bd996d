/*
 * Defines the scope path segments a ScopeLocation holds: folder, file, project and plain element.
 * Each node carries a name and writes itself as an XML element named after its runtime type, with
 * a Name attribute. It reads only elements with that same name. Subclasses supply cloning through
 * CloneDataFrom, plus the text and icon shown for the scope. The owning ScopeLocation is set
 * through SetScopeLocation and used by Remove.
 */
using System;
using System.Windows.Forms;
using System.Xml;

namespace CR_CodeIssueUI {
	public abstract class ScopeNode : ICloneable {
		private const string StrNameAttribute = "Name";

		private string _Name;
		private ScopeLocation _ScopeLocation;

		public abstract ScopeNode Clone();

		public ScopeNode() {
		}

		object ICloneable.Clone() {
			return Clone();
		}

		/// <summary>
		/// The element name is the runtime class name, e.g. "FileScopeNode", so renaming a subclass
		/// changes the XML it writes and reads.
		/// </summary>
		private string GetNodeName() {
			return GetType().Name;
		}
		/// <summary>
		/// Called by the ScopeLocation that holds this node, so Remove can find its owner.
		/// </summary>
		internal void SetScopeLocation(ScopeLocation location) {
			_ScopeLocation = location;
		}

		/// <summary>
		/// A missing node or attribute gives an empty string rather than null.
		/// </summary>
		private string GetAttributeValue(XmlNode node, string name) {
			if (node == null)
				return string.Empty;
			var xmlAttribute = node.Attributes[name];
			if (xmlAttribute == null)
				return string.Empty;
			return xmlAttribute.Value;
		}

		protected virtual void ReadData(XmlNode node) {
			if (node == null)
				return;
			Name = GetAttributeValue(node, StrNameAttribute);
		}
		protected virtual void WriteData(XmlWriter writer) {
			if (writer == null)
				return;
			writer.WriteAttributeString(StrNameAttribute, Name);
		}
		protected virtual void WriteData(XmlDocument doc, XmlElement node) {
			if (doc == null || node == null)
				return;
			XmlAttribute xmlAttr = doc.CreateAttribute(StrNameAttribute);
			xmlAttr.Value = Name;
			node.Attributes.Append(xmlAttr);
		}
		/// <summary>
		/// Copies the name only. The owner link is not copied, so a clone starts detached and
		/// Remove on it does nothing until it is attached.
		/// </summary>
		protected virtual void CloneDataFrom(ScopeNode node) {
			if (node == null)
				return;
			_Name = node._Name;
		}

		public void Remove() {
			ScopeLocation scopeLoc = ScopeLocation;
			if (scopeLoc == null)
				return;
			scopeLoc.Remove(this);
		}
		public virtual void Write(XmlWriter writer) {
			if (writer == null)
				return;
			string nodeName = GetNodeName();
			writer.WriteStartElement(nodeName);
			// The end element is written in finally so the writer's element nesting stays balanced
			// if WriteData throws.
			try {
				WriteData(writer);
			} finally {
				writer.WriteEndElement();
			}
		}
		public virtual XmlNode Write(XmlDocument doc) {
			if (doc == null)
				return null;
			var nodeName = GetNodeName();
			var node = doc.CreateElement(nodeName);
			WriteData(doc, node);
			return node;
		}
		public virtual void Read(XmlNode node) {
			if (node == null)
				return;
			var nodeName = GetNodeName();
			// Case-sensitive match on the type name, so a node must be read by an instance of the
			// same subclass; other elements are skipped untouched.
			if (String.Compare(node.Name, nodeName, false) != 0)
				return;
			ReadData(node);
		}

		/// <summary>
		/// Only names are compared, case-sensitively; the node's type is not checked here.
		/// </summary>
		public virtual bool IsEqual(ScopeNode node) {
			if (node == null)
				return false;
			if (String.Compare(Name, node.Name, false) != 0)
				return false;
			return true;
		}

		public virtual string GetScopeTypeName() {
			return string.Empty;
		}
		public virtual ScopeImageIndex GetScopeImageIndex() {
			return ScopeImageIndex.Node;
		}
		public virtual string GetScopeHintText() {
			return string.Empty;
		}

		public ScopeLocation ScopeLocation { get { return _ScopeLocation; } }
		public string Name {
			get { return _Name; }
			set { _Name = value; }
		}
	}

	public class DirectoryScopeNode : ScopeNode {
		protected override void CloneDataFrom(ScopeNode node) {
			base.CloneDataFrom(node);
		}
		public override ScopeNode Clone() {
			var node = new DirectoryScopeNode();
			node.CloneDataFrom(this);
			return node;
		}
		public override string GetScopeTypeName() {
			return "Folder";
		}
		public override string GetScopeHintText() {
			return "Disable this issue in this folder.";
		}
		public override ScopeImageIndex GetScopeImageIndex() {
			return ScopeImageIndex.Folder;
		}

	}
	/// <summary>
	/// Uses every base default, so it has an empty type name and hint text and shows the Node icon.
	/// </summary>
	public class ElementScopeNode : ScopeNode {
		protected override void CloneDataFrom(ScopeNode node) {
			base.CloneDataFrom(node);
		}
		public override ScopeNode Clone() {
			var node = new ElementScopeNode();
			node.CloneDataFrom(this);
			return node;
		}
	}
	public class FileScopeNode : ScopeNode {
		protected override void CloneDataFrom(ScopeNode node) {
			base.CloneDataFrom(node);
		}
		public override ScopeNode Clone() {
			var node = new FileScopeNode();
			node.CloneDataFrom(this);
			return node;
		}
		public override string GetScopeTypeName() {
			return "File";
		}
		public override string GetScopeHintText() {
			return "Disable this issue in this file.";
		}
		public override ScopeImageIndex GetScopeImageIndex() {
			return ScopeImageIndex.File;
		}

	}
	public class ProjectScopeNode : ScopeNode {
		protected override void CloneDataFrom(ScopeNode node) {
			base.CloneDataFrom(node);
		}
		public override ScopeNode Clone() {
			var node = new ProjectScopeNode();
			node.CloneDataFrom(this);
			return node;
		}
		public override string GetScopeTypeName() {
			return "Project";
		}
		public override string GetScopeHintText() {
			// A project named "Core" gives "Disable this issue in the Core project."
			return string.Format("Disable this issue in the {0} project.", Name);
		}
		public override ScopeImageIndex GetScopeImageIndex() {
			return ScopeImageIndex.Project;
		}
	}
}
