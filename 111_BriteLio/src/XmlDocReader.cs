/*
 * Reads a .NET XML documentation file and turns each member's entry into an XmlDocItem of Tag
 * trees. The indexer takes a member id as written in the file's name attribute and resolves it
 * through GetXmlDocItem, which scans doc/members/member once per new id and caches the outcome.
 * Summary and returns become named tags whose children come from XmlDocToSubTags, which offers
 * each child node to the Process methods; each acts only on its own node name. Text is escaped,
 * and see and paramref references become "text" tags carrying link, langword or paramref
 * attributes.
 */
using System.Xml;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Diagnostics.UserInterface;
using System.Collections;
using System;

namespace BriteLio
{
	public class XmlDocReader
	{
		private XmlDocument _XmlDocument;
		private Hashtable _Items;

		public XmlDocReader(string fileName)
		{
			if (fileName == null)
				throw new ArgumentNullException("fileName");

			Log.SendMsg("loading {0}", fileName);

			_XmlDocument = new XmlDocument();
			// Both resolvers are cleared so that loading does not fetch DTDs or other external
			// resources the file refers to.
			_XmlDocument.XmlResolver = null;
			XmlTextReader Reader = new XmlTextReader(fileName);
			Reader.XmlResolver = null;
			_XmlDocument.Load(Reader);
			Reader.Close();
		}

		#region Private Methods
		private Hashtable Items
		{
			get
			{
				if (_Items == null)
					_Items = new Hashtable();

				return _Items;
			}
		}

		private void AddMemberLink(TagCollection tags, string member)
		{
			// The link attribute gets the type part and the value gets the full member, so
			// "Ns.Type.Method" links to "Ns.Type" and shows "Ns.Type.Method".
			Tag Link = new Tag("text", "link=" + ExtractTypeName(member) + ";", member);
			
			tags.Add(Link);			
		}

		/// <summary>
		/// Emits "(", then one link tag per parameter with a "," tag between each pair, then ")".
		/// An empty parameter list still yields one link with an empty target.
		/// </summary>
		private void AddParamsLink(TagCollection tags, string parameters)
		{
			Tag Link = new Tag("text");
			Link.Value = "(";
			tags.Add(Link);
			
			// Each link takes the text between commas, so "A,B,C"
			// gives links "A", "B" and then "C".
			int start = 0;
			for (int i = parameters.IndexOf(","); i >= 0; i = parameters.IndexOf(",", i + 1))
			{
				string current = parameters.Substring(start, i - start);
				start = i + 1;
				Link = new Tag("text");
				Link.Attributes["link"] = current;
				tags.Add(Link);
				Link = new Tag("text");
				Link.Value = ",";
				tags.Add(Link);
				 
			}

			Link = new Tag("text");
			Link.Attributes["link"] = parameters.Substring(start);
			tags.Add(Link);

			Link = new Tag("text");
			Link.Value = ")";
			tags.Add(Link);
		}

		private bool ContainsAttribute(XmlNode node, string name)
		{
			try
			{
				return (node.SelectSingleNode("@" + name) != null);
			}
			catch (XmlException)
			{
				return false;
			}
		}

		private XmlDocItem ConvertMemberDoc(XmlNode node)
		{
			return new XmlDocItem(node.Attributes["name"].Value,GetSummaryTag(node), GetReturnsTag(node), GetParamTagCollection(node));
		}
		
		/// <summary>
		/// '&amp;' is replaced first; if it were replaced later, it would also turn the '&amp;' of
		/// "&amp;lt;" and the others into "&amp;amp;lt;". For example, a&lt;b &amp; "c" becomes
		/// a&amp;lt;b &amp;amp; &amp;quot;c&amp;quot;.
		/// </summary>
		private string DocTextToXML(string docText)
		{
			docText = docText.Replace("&", "&amp;");
			docText = docText.Replace("\"", "&quot;");
			docText = docText.Replace("<", "&lt;");
			docText = docText.Replace(">", "&gt;");

			return docText;
		}

		/// <summary>
		/// Cuts at the last '.', so "Ns.Type.Method" gives "Ns.Type"; a name with no dot is
		/// returned whole.
		/// </summary>
		private string ExtractTypeName(string member)
		{
			int p = member.LastIndexOf(".");

			if (p >= 0)
			{
				return member.Substring(0, p);
			}
			else
				return member;
		}

		private XmlNode GetMemberDocTag(string memberName)
		{
			try
			{
				XmlNodeList nodes = _XmlDocument.SelectNodes("doc/members/member");
				XmlNode found = null;
				int count = 0;

				for (int i = 0; i < nodes.Count; i++)
				{
					XmlAttribute nameAttr = nodes.Item(i).Attributes["name"];
					if (nameAttr != null && nameAttr.Value == memberName)
					{
						found = nodes.Item(i);
						count++;
					}
				}

				// The id must match exactly one member element; no match and several matches both
				// give null.
				if (count == 1)
					return found;
				else
					return null;
			}
			catch (XmlException)
			{
				return null;
			}      
		}

		private XmlNode GetNode(string name, XmlNode node)
		{
			try
			{
				return node.SelectSingleNode(name);
			}
			catch (XmlException)
			{
				return null;
			}
		}

		private XmlNodeList GetNodes(string name, XmlNode node)
		{
			try
			{
				return node.SelectNodes(name);
			}
			catch (XmlException)
			{
				return null;
			}
		}

		private TagCollection GetParamTagCollection(XmlNode node)
		{			
			XmlNodeList ParamNodes = GetNodes("param", node);

			if (ParamNodes == null)
				return null;

			TagCollection tags = new TagCollection();

			// Children of every param element go into one flat collection in document order, with
			// no boundary between parameters; with no param elements the collection is empty.
			for (int i = 0; i < ParamNodes.Count; i++)
			{
				XmlDocToSubTags(tags, ParamNodes.Item(i));						
			}
			
			return tags;
		}

		private Tag GetReturnsTag(XmlNode node)
		{
			XmlNode ReturnsNode = GetNode("returns", node);

			if (ReturnsNode == null)
				return null;

			Tag RT = new Tag("returns");
			XmlDocToSubTags(RT.InnerTags, ReturnsNode);
			
			return RT;
		}

		private Tag GetSummaryTag(XmlNode node)
		{
			XmlNode SummaryNode = GetNode("summary", node);

			if (SummaryNode == null)
				return null;

			Tag ST = new Tag("summary");
			XmlDocToSubTags(ST.InnerTags, SummaryNode);
			
			return ST;
		}

		private XmlDocItem GetXmlDocItem(string memberName)
		{
      if (Items.ContainsKey(memberName))
      {        
        return (XmlDocItem)Items[memberName];
      }
      else
      {
        XmlNode node = GetMemberDocTag(memberName);

        // Misses are cached as null entries too, so a later lookup of the same id returns null
        // through ContainsKey without rescanning the document.
        if (node == null)
        {
          Items.Add(memberName, null);
          return null;
        }
        
        XmlDocItem item = ConvertMemberDoc(node);
        
        Items.Add(memberName, item);

        return item;
      }										
		}

		private void PreLoadDocMembers()
		{			
    	XmlNodeList Members = GetNodes("doc/members/member",_XmlDocument);

			for (int i =0; i < Members.Count; i++)
			{
				XmlNode node = Members.Item(i);

				XmlDocItem item = ConvertMemberDoc(GetMemberDocTag(node.Attributes["name"].Value));

				if (item != null)
				{
					Items.Add(node.Attributes["name"].Value, item);        
				}
			}
		}

		private void ProcessMethodLink(TagCollection tags, string name)
		{
			int ps = name.IndexOf("(");
			// When there is no '(' ps is -1 and no search is made; the ps >= 0 check then
			// sends such names to the plain link branch.
			int pe = ps >= 0 ? name.IndexOf(")", ps) : -1;

			// pe comes from a search starting at ps, so a found ')' lies past ps and this branch
			// needs both brackets. For example, "Ns.T.M(System.Int32,System.String)" gives member
			// "Ns.T.M" and parameters "System.Int32,System.String".
			if (ps >= 0 && ps <= pe)
			{
				string member = name.Substring(0, ps);
				string parameters = name.Substring(ps + 1, pe - ps - 1);
				AddMemberLink(tags, member);								
				AddParamsLink(tags,parameters);				
			}
			else
			{
				Tag Link = new Tag("text");
				Link.Attributes["link"] = name;
				tags.Add(Link);
			}
		}

		private void ProcessPara(TagCollection tags, XmlNode node)
		{
			// A para's children are added straight into the same collection, so paragraph breaks
			// are not kept.
			if (node.Name == "para")
				XmlDocToSubTags(tags, node);
		}

		private void ProcessParam(TagCollection tags, XmlNode node)
		{
			if (node.Name != "param")
				return;
			
			Tag Param = new Tag("param");
			Param.Attributes["name"] = node.Attributes["name"].Value;
			XmlDocToSubTags(Param.InnerTags, node);
		}		

		private void ProcessParamRef(TagCollection tags, XmlNode node)
		{
			if (node.Name != "paramref")
				return;
			
			Tag ParamRef = new Tag("text");
			// The referenced parameter's name is escaped and carried as an attribute, and the tag
			// has no value.
			ParamRef.Attributes["paramref"] = DocTextToXML(node.Attributes["name"].Value);
			tags.Add(ParamRef);
		}

		private void ProcessPropertyLink(TagCollection tags, string name)
		{
			int ps = name.IndexOf("(");
			int pe = ps >= 0 ? name.IndexOf(")", ps) : -1;

			if (ps >= 0 && ps <= pe)
			{
				string member = name.Substring(0, ps);
				string parameters = name.Substring(ps + 1, pe - ps - 1);
				AddMemberLink(tags, member);
				AddParamsLink(tags, parameters);							
			}
			else
			{
				Tag Link = new Tag("text");
				Link.Attributes["link"] = name;
				tags.Add(Link);
			}
		}

		private void ProcessSee(TagCollection tags, XmlNode node)
		{					
			if (node.Name != "see")
				return;

			// langword is checked before cref, so a see element with both yields only the keyword.
			if (ContainsAttribute(node, "langword"))
			{
				Tag Langword = new Tag("text");
				Langword.Attributes["langword"] = DocTextToXML(node.Attributes["langword"].Value);
				tags.Add(Langword);
			}
			else if (ContainsAttribute(node, "cref"))
			{
				// The first two characters of cref are the member-kind prefix. Only T:, M: and P:
				// produce output; any other prefix, such as F:, adds nothing.
				string tag = node.Attributes["cref"].Value.Substring(0,2);
				string linkName = node.Attributes["cref"].Value.Substring(2);	
				switch(tag)
				{
					case "T:":
					{
						ProcessTypeLink(tags, linkName);
						break;
					}
					case "M:":
					{
						ProcessMethodLink(tags, linkName);
						break;
					}
					case "P:":
					{
						ProcessPropertyLink(tags, linkName);
						break;
					}
				}							
			}
		}

		private void ProcessText(TagCollection tags, XmlNode node)
		{
			// Only text nodes are taken here; node kinds no handler matches, such as comments or
			// CDATA, add nothing.
			if (node.Name != "#text")
				return;
			Tag Text = new Tag("text");
			Text.Value = DocTextToXML(node.Value);
			tags.Add(Text);
		}

		private void ProcessTypeLink(TagCollection tags, string name)
		{			
			Tag Link = new Tag("text");
			Link.Attributes["link"] = name;
			tags.Add(Link);
		}
		
		private void XmlDocToSubTags(TagCollection tags, XmlNode node)
		{
			if (node == null)
				return;

			if (tags == null)
				tags = new TagCollection();

			// Every child is offered to all five handlers in turn, and each handler does nothing
			// unless the node name is its own.
			for (int i = 0; i < node.ChildNodes.Count; i++)
			{
				XmlNode currNode = node.ChildNodes[i];

				ProcessPara(tags, currNode);

				ProcessParamRef(tags, currNode);

				ProcessSee(tags, currNode);

				ProcessParam(tags, currNode);

				ProcessText(tags, currNode);				
			}
		}
		#endregion

		public XmlDocItem this[string memberName]
		{
			get
			{
				return GetXmlDocItem(memberName);
			}
		}
	}
}
