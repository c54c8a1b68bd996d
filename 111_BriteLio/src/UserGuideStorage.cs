/*
 * Builds a tree of user guide topics from one XML file per product, and writes each product's
 * topics back. Public Load and Save loop over ProductManager.Products. For each product, the
 * private overload stores the tree, root folder and product in static fields, does the work, and
 * clears them in a finally block, so every helper called in between reads that shared state.
 * Loading walks topic elements recursively and appends a tree node, tagged with a
 * UserGuideWrapper, for each topic it accepts. Saving collects the product's root and
 * path-attached nodes and turns each node and its children back into topic elements, logging
 * failures instead of throwing them.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Diagnostics.General;
using DevExpress.SolriNex.VSCore;

using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Controls.XtraTreeList.ViewInfo;
using DevExpress.SolriNex.PlugInCore;

namespace BriteLio {
	#region UserGuideStorage
	public class UserGuideStorage {
		#region Constants
		private const string STR_Documentation = "documentation";
		private const string STR_Topic = "topic";
		private const string STR_Name = "name";
		private const string STR_File = "file";
		private const string STR_Order = "order";
		private const string STR_Path = "path";
		private const string STR_Hint = "hint";
		#endregion
		#region Fields
		/// <summary>
		/// Set only by BeginSaveOrLoad and cleared by EndSaveOrLoad; the helpers have no other way
		/// to reach the tree or product, so they must run between those two calls.
		/// </summary>
		private static string _RootFolder;
		private static TreeList _UserGuideUI;
		private static ZenmeRixProduct _Product;
		#endregion
		#region ctor
		private UserGuideStorage() {
		}
		#endregion
		#region Private methods
		#region Loading/Saving XML
		private static void LoadTopic(XmlNode node) {
			LoadTopic(node, null);
		}
		/// <summary>
		/// Elements not named topic, such as comments or whitespace, are skipped along with their
		/// children. A missing name or file attribute throws, ending the whole file's load in
		/// LoadFrom(string) and leaving topics read so far in the tree.
		/// </summary>
		private static void LoadTopic(XmlNode node, TreeListNode parent) {
			if(node == null)
				return;
			if(node.Name != STR_Topic)
				return;

			XmlNode name = node.Attributes.GetNamedItem(STR_Name);
			if(name == null)
				throw new Exception(string.Format("Error loading {0}, name attribute is not found.", node.Value));
			XmlNode file = node.Attributes.GetNamedItem(STR_File);
			if(file == null)
				throw new Exception(string.Format("Error loading {0}, file attribute is not found.", node.Value));
			XmlNode order = node.Attributes.GetNamedItem(STR_Order);
			XmlNode hint = node.Attributes.GetNamedItem(STR_Hint);
			XmlNode path = node.Attributes.GetNamedItem(STR_Path);

			UserGuideEntry entry = null;
			TreeListNode current = null;
			// Without a path, the topic goes under its XML parent's tree node, or at the tree root
			// for top-level topics, and belongs to the product being loaded.
			if(path == null) {
				entry = new UserGuideEntry(name.Value, file.Value, Product.Name);
				current = UserGuideUI.AppendNode(new object[] { name.Value }, parent);
			}
			else {
				string path_value = path.Value;
				// The host must already be in the tree when this topic is read, for example from a
				// file loaded earlier; otherwise the topic and all its children are skipped.
				TreeListNode host = TreeListUtils.FindNodeByTreePath(UserGuideUI, path_value);
				if(host == null) {
					Log.SendError("Error loading {0} topic. The specified path {1} is invalid.", name.Value, path_value);
					return;
				}
				// A nested path topic takes the product of its XML parent's node instead of the
				// product being loaded.
				string product = Product.Name;
				if(parent != null)
					product = TreeListUtils.GetProduct(parent);
				entry = new UserGuideEntry(name.Value, file.Value, product);
				current = UserGuideUI.AppendNode(new object[] { name.Value }, host);
			}
			UserGuideWrapper wrapper = null;
			if(order == null)
				wrapper = new UserGuideWrapper(entry);
			else
				wrapper = new UserGuideWrapper(entry, Convert.ToInt32(order.Value));
			if(hint != null)
				wrapper.Hint = hint.Value;

			current.Tag = wrapper;

			// Children go under the node just created, whichever host it got.
			LoadTopics(node, current);
		}
		private static void LoadTopics(XmlNode node) {
            LoadTopics(node, null);
		}
		private static void LoadTopics(XmlNode node, TreeListNode parent) {
			if(node == null)
				return;
			if(!node.HasChildNodes)
				return;
			XmlNodeList child_nodes = node.ChildNodes;
			foreach(XmlNode child in child_nodes) {
				LoadTopic(child, parent);
			}
		}
		private static XmlNode FindDocumentationNode(XmlDocument doc) {
			if(doc == null)
				return null;
			if(!doc.HasChildNodes)
				return null;
			// Requires exactly two top-level nodes with the second named documentation, e.g. an
			// XML declaration followed by the root element; any other layout returns null and
			// LoadFrom throws.
			if(doc.ChildNodes.Count != 2)
				return null;
			XmlNode docs = doc.ChildNodes[1];
			if(docs == null)
				return null;
			if(docs.Name != STR_Documentation)
				return null;
			return docs;
		}
		private static void LoadFrom(XmlDocument doc) {
			if(doc == null)
				return;
			if(!doc.HasChildNodes)
				return;
			XmlNode docs = FindDocumentationNode(doc);
			if(docs == null)
				throw new Exception(string.Format("Documentation is not found inside {0}", doc.Name));
			if(docs.HasChildNodes)
				LoadTopics(docs);
		}
		private static void LoadFrom(string path) {
			if(path == null || path.Length == 0)
				return;
			XmlTextReader reader = new XmlTextReader(path);
			// With no resolver, external DTDs and entities referenced by the file are not fetched.
			reader.XmlResolver = null;
			try {
				XmlDocument doc = new XmlDocument();
				doc.Load(reader);
				LoadFrom(doc);
			}
			catch(Exception e) {
				Log.SendException(string.Format("Exception has occured when loading documentation from {0}", path), e);
			}
			finally {
				reader.Close();	
			}
		}
		/// <summary>
		/// Returns null for a node without a wrapper, or for a path topic owned by another product;
		/// SaveTopics then drops that node and, since they get a null parent, its children too.
		/// </summary>
		private static XmlNode ConvertNodeToXml(XmlDocument doc, TreeListNode node) {
			if(doc == null || node == null)
				return null;
			UserGuideWrapper wrapper = TreeListUtils.ToWrapper(node);
			if(wrapper == null)
				return null;

			string display_name = (string)node.GetValue(0);
			string html_name = wrapper.HtmlFile;

			XmlNode xnode = doc.CreateElement(STR_Topic);

			XmlAttribute name_attribute = doc.CreateAttribute(STR_Name);
			name_attribute.Value = display_name;
			xnode.Attributes.Append(name_attribute);

			XmlAttribute file_attribute = doc.CreateAttribute(STR_File);
			file_attribute.Value = html_name;
			xnode.Attributes.Append(file_attribute);

			if(TreeListUtils.IsPathTopic(node)) {
				// we can save only topics that belong to our product
				if(wrapper.Entry.Product != Product.Name)
					return null;
				XmlAttribute path_attribute = doc.CreateAttribute(STR_Path);
				path_attribute.Value = TreeListUtils.NodeToPath(node.ParentNode);
				xnode.Attributes.Append(path_attribute);
			}
			// Only tree-root topics get an order attribute, taken from TreeListUtils.GetNodeIndex.
			if(node.ParentNode == null) {
				XmlAttribute order_attribute = doc.CreateAttribute(STR_Order);
				order_attribute.Value = TreeListUtils.GetNodeIndex(node).ToString();
				xnode.Attributes.Append(order_attribute);
			}
			if(wrapper.Hint != null && wrapper.Hint.Length > 0) {
				XmlAttribute hint_attribute = doc.CreateAttribute(STR_Hint);
				hint_attribute.Value = wrapper.Hint;
				xnode.Attributes.Append(hint_attribute);
			}
			return xnode;
		}
		private static void SaveTopics(XmlDocument doc, XmlNode parent, ArrayList nodes) {
			if(doc == null || parent == null || nodes == null)
				return;
			int count = nodes.Count;
			for(int i = 0; i < count; i++) {
				TreeListNode node = (TreeListNode)nodes[i];
				XmlNode xnode = ConvertNodeToXml(doc, node);
				if(xnode != null)
					parent.AppendChild(xnode);
				// The recursive call returns at once when xnode is null, so a skipped node's
				// subtree is not written.
				ArrayList child_nodes = new ArrayList(node.Nodes);
				SaveTopics(doc, xnode, child_nodes);
			}
		}
		private static void SaveTopics(XmlDocument doc, ArrayList nodes) {
			if(doc == null || nodes == null)
				return;
			XmlNode docnode = doc.CreateElement(STR_Documentation);
			doc.AppendChild(docnode);
			SaveTopics(doc, docnode, nodes);
		}
		private static void SaveTo(string path) {
			StreamWriter strw = new StreamWriter(path);
			XmlTextWriter writer = new XmlTextWriter(strw);
			writer.Formatting = Formatting.Indented;
			try {
				// Root topics of this product, followed by topics it attached elsewhere by path;
				// each is written as a direct child of the documentation element.
				ArrayList roots = 
					TreeListUtils.GetRootNodesByProduct(UserGuideUI, Product.Name);
				roots.AddRange(TreeListUtils.GetPathNodesByProduct(UserGuideUI, Product.Name));
				XmlDocument storage = new XmlDocument();
				SaveTopics(storage, roots);
				storage.Save(writer);
			}
			catch(Exception e) {
				Log.SendException(string.Format("Exception has occured when saving user guide structure to file {0}.", path), e);
			}
			finally {
				strw.Close();
				writer.Close();
			}
		}
		private static void Load(TreeList userGuideUI, string rootFolder, ZenmeRixProduct product) {
			BeginSaveOrLoad(userGuideUI, rootFolder, product);
			try {
				string docPath = UserGuidePaths.GetProductDocumentationFile(rootFolder, product);
				if(!File.Exists(docPath)) {
					Log.SendError("{0} documentation is not found.", product.Name);
					return;
				}
				LoadFrom(docPath);
			}
			catch(Exception e) {
				Log.SendException(string.Format("Exception has occured when loading {0} documentation", product.Name), e);
			}
			finally {
				EndSaveOrLoad();
			}
		}
		private static void Save(TreeList userGuideUI, string rootFolder, ZenmeRixProduct product) {
			BeginSaveOrLoad(userGuideUI, rootFolder, product);
			try {
				string docPath = UserGuidePaths.GetProductDocumentationFile(rootFolder, product);
				// Save only overwrites an existing documentation file; if the file is missing,
				// nothing is written.
				if(!File.Exists(docPath)) {
					Log.SendError("{0} documentation is not found.", product.Name);
					return;
				}
				SaveTo(docPath);
			}
			catch(Exception e) {
				Log.SendException(string.Format("Exception has occured when saving {0} documentation", product.Name), e);
			}
			finally {
				EndSaveOrLoad();
			}
		}
		#endregion
		#region SaveOrLoad support
		private static void BeginSaveOrLoad(TreeList userGuideUI, string rootFolder, ZenmeRixProduct product) {
			_UserGuideUI = userGuideUI;
			_RootFolder = rootFolder;
			_Product = product;
		}
		private static void EndSaveOrLoad() {
			_UserGuideUI = null;
			_RootFolder = null;
			_Product = null;
		}
		#endregion
		#region Properties
		private static TreeList UserGuideUI {
			get { return _UserGuideUI; }
		}
		private static string RootFolder {
			get { return _RootFolder; }
		}
		private static ZenmeRixProduct Product {
			get { return _Product; }
		}
		#endregion
		#endregion
		#region Public methods
		public static void Load(TreeList userGuideUI, string rootFolder) {
			if(userGuideUI == null || rootFolder == null || rootFolder.Length == 0)
				return;
			// Products are handled in array order, which decides whether a path topic's host is
			// already in the tree when it loads.
			ZenmeRixProduct[] products = ProductManager.Products;
			if(products == null || products.Length == 0)
				return;
			int count = products.Length;
			for(int i = 0; i < count; i++) {
				Load(userGuideUI, rootFolder, products[i]);
			}
		}
		public static void Save(TreeList userGuideUI, string rootFolder) {
			if(userGuideUI == null || rootFolder == null || rootFolder.Length == 0)
				return;
			ZenmeRixProduct[] products = ProductManager.Products;
			if(products == null || products.Length == 0)
				return;
			int count = products.Length;
			for(int i = 0; i < count; i++) {
				Save(userGuideUI, rootFolder, products[i]);
			}
		}
		#endregion
	}
	#endregion
}
