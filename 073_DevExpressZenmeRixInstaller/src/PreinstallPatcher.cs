/*
 * Patches one XML file through PatchInfo.Patch. Patch loads the target when it exists, runs the
 * subclass's PatchOperation on the nodes chosen by an XPath, and saves only when the document has
 * a root element. The text subclasses replace node or attribute text with PatchText, either whole
 * or at a mask. The merge subclasses load a second source file at construction and add or remove
 * the parents of nodes whose text matches.
 */
using System.Xml;
using System.IO;
using System;

namespace DevExpress.ZenmeRix.Installer {
	#region PatchInfo
	public abstract class PatchInfo {
		string _Xpath;
		XmlDocument _Doc;
		protected abstract void PatchOperation(string targetFilePath);
		
		public PatchInfo(string xpath) {
			_Xpath = xpath;
		}
		
		private void BeginPatch(string targetFilePath) {
			// When the target file is missing, Doc stays empty, and EndPatch saves only if
			// PatchOperation gave it a root.
			if(File.Exists(targetFilePath))
				Doc.Load(targetFilePath);
		}
		private void EndPatch(string targetFilePath) {
			if(Doc.DocumentElement != null)
				Doc.Save(targetFilePath);
		}

		public void Patch(string targetFilePath) {
			BeginPatch(targetFilePath);
			PatchOperation(targetFilePath);
			EndPatch(targetFilePath);
		}

		public XmlDocument Doc { 
			get {
				// Created once per instance with a null resolver so that loading never fetches
				// external resources.
				if(_Doc == null) {
					_Doc = new XmlDocument();
					_Doc.XmlResolver = null;
				}
				return _Doc;
			} 
		}
		protected string Xpath { get { return _Xpath; } }
		public XmlNodeList Nodes { 
			// The XPath is evaluated afresh against Doc on every access.
			get { return Doc.SelectNodes(Xpath); } 
		}
	}
	#endregion

	#region TextPatchInfo
	public abstract class TextPatchInfo : PatchInfo {
		string _PatchText;
		string _Mask;

		public TextPatchInfo(string xpath, string patchText, string mask)
			: base(xpath) {
			_PatchText = patchText;
			_Mask = mask;
		}
		/// <summary>
		/// An empty mask replaces the whole text with PatchText. For example, mask "X" and text
		/// "aXb" give "a&lt;patch&gt;b". An empty text with no mask also gives PatchText.
		/// </summary>
		protected string ReplaceText(string text) {
			if(string.IsNullOrEmpty(_Mask))
				return _PatchText;
			return text.Replace(_Mask, _PatchText);
		}
		protected string PatchText { 
			get { 
				return _PatchText; 
			} 
			set { 
				_PatchText = value; 
			}
		}
	}

	#endregion

	#region LastWriteTimePatchInfo
	public class LastWriteTimePatchInfo : TextPatchInfo {
		public LastWriteTimePatchInfo(string xpath)
			: this(xpath, string.Empty, string.Empty) { }
		public LastWriteTimePatchInfo(string xpath, string patchText, string mask)
			: base(xpath, patchText, mask) {
		}

		protected override void PatchOperation(string targetFilePath) {
			string fileName = string.Empty;
			// For each selected node, the file named by its sibling "file_name" element is looked
			// up, and that file's last write time becomes PatchText.
			foreach (XmlNode node in Nodes) {
				XmlNode parent = node.ParentNode;
				if (parent != null) {
					XmlNode innerFNode = parent.SelectSingleNode("file_name");
					if (innerFNode != null) {
						fileName = innerFNode.InnerText;
						FileInfo info = new FileInfo(fileName);
						System.Globalization.CultureInfo invariantCulture = 
							new System.Globalization.CultureInfo("en-US", false);
						PatchText = 
							info.LastWriteTime.ToString(
							invariantCulture.DateTimeFormat.FullDateTimePattern, invariantCulture);
						// With the default empty mask, the node's text is replaced entirely by the
						// timestamp.
						node.InnerText = ReplaceText(node.InnerText);
					}
				}
			}
		}
	}
	#endregion

	#region MergePatchInfo
	public abstract class MergePatchInfo : PatchInfo {
		string _SourceFilePath;
		XmlDocument _SourceDoc;
		public MergePatchInfo(string xpath, string sourceFilePath)
			: base(xpath) {
			_SourceFilePath = sourceFilePath;
			// The source is loaded at construction, so a bad or missing source file fails when the
			// object is created, before any patch runs.
			SourceDoc.Load(sourceFilePath);
		}
		protected XmlDocument SourceDoc {
			get {
				if(_SourceDoc == null) {
					_SourceDoc = new XmlDocument();
					_SourceDoc.XmlResolver = null;
				}
				return _SourceDoc;
			}
		}
		protected XmlNodeList SourceNodes {
			get { return SourceDoc.SelectNodes(Xpath); }
		}
		protected string SourceFilePath { get { return _SourceFilePath; } }
	}
	#endregion

	#region InnerTextPatchInfo
	public class InnerTextPatchInfo : TextPatchInfo {
		public InnerTextPatchInfo(string xpath, string patchText)
			: this(xpath, patchText, string.Empty) { }
		public InnerTextPatchInfo(string xpath, string patchText, string mask)
			: base(xpath, patchText, mask) {
		}
		protected override void PatchOperation(string targetFilePath) {
			foreach (XmlNode node in Nodes)
				node.InnerText = ReplaceText(node.InnerText);
		}
	}
	#endregion

	#region AttributeValuePatchInfo
	public class AttributeValuePatchInfo : TextPatchInfo {
		public AttributeValuePatchInfo(string xpath, string patchText)
			: this(xpath, patchText, string.Empty) { }
		public AttributeValuePatchInfo(string xpath, string patchText, string mask)
			: base(xpath, patchText, mask) {
		}
		protected override void PatchOperation(string targetFilePath) {
			foreach (XmlNode node in Nodes) {
				// Only attribute nodes are changed; any element nodes the XPath selects are
				// skipped.
				XmlAttribute attribute = node as XmlAttribute;
				if (attribute != null)
					attribute.Value = ReplaceText(attribute.Value);
			}
		}
	}
	#endregion

	#region AppendMergePatchInfo
	public class AppendMergePatchInfo : MergePatchInfo {
		public AppendMergePatchInfo(string xpath, string sourceFilePath)
			: base(xpath, sourceFilePath) {
		}
		protected override void PatchOperation(string targetFilePath) {
			// A missing target gets a plain copy of the source. Doc was never loaded, so EndPatch
			// does not save over the copy.
			if (!File.Exists(targetFilePath)) {
				File.Copy(SourceFilePath, targetFilePath);
				return;
			}
			foreach (XmlNode sourceNode in SourceNodes) {
				bool copy = true;
				foreach (XmlNode node in Nodes) {
					// One text match against any target node is enough to skip a source node.
					if (sourceNode.InnerText == node.InnerText) {
						copy = false;
						break;
					}
				}
				if (copy) {
					// The source node's parent is imported in full, so a selector such as
					// "//item/name" appends the whole item under the target's root.
					XmlNode appendNode = Doc.ImportNode(sourceNode.ParentNode, true);
					Doc.DocumentElement.AppendChild(appendNode);
				}
			}
		}
	}
	#endregion

	#region RemoveMergePatchInfo
	public class RemoveMergePatchInfo : MergePatchInfo {
		public RemoveMergePatchInfo(string xpath, string sourceFilePath)
			: base(xpath, sourceFilePath) {
		}
		protected override void PatchOperation(string targetFilePath) {
			foreach (XmlNode sourceNode in SourceNodes) {
				foreach (XmlNode node in Nodes) {
					if (sourceNode.InnerText == node.InnerText) {
						// RemoveChild works only when the parent is a direct child of the root
						// element; otherwise XmlNode throws ArgumentException.
						Doc.DocumentElement.RemoveChild(node.ParentNode);
					}
				}
			}
		}
	}
	#endregion
}
