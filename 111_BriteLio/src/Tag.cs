/*
 * Builds a markup element in memory and renders it as text, from a name, ordered attributes, and
 * either a text value or child tags. ToString joins the opening part, the inner content and the
 * closing part. Child tags take precedence over the value, and a named tag with neither is written
 * self-closing. A tag with no name renders only its inner content.
 */
using System;
using DevExpress.SolriNex.Core;

namespace BriteLio
{
	public class Tag
	{
		private string _Name;
		private string _Value;
		private TagAttributes _Attributes = new TagAttributes();
		private TagCollection _InnerTags = new TagCollection();

		public Tag()
		{
			_Name = string.Empty;
		}

		public Tag(string name)
		{
			_Name = name;
		}
	
		public Tag(string name, string attr, string value)
		{
			_Name = name;
			LoadAttributes(attr);
			this.Value = value;
		}

		#region Private Methods
		/// <summary>
		/// There are three endings: nothing for an unnamed tag, "&lt;/name&gt;" when there is
		/// content, and "/&gt;" otherwise. The last case matches GetStart, which leaves the start
		/// tag open when there is no content.
		/// </summary>
		private string GetEnd()
		{
			if (!IsNamed)
				return string.Empty;

			if (HasInnerTags || HasValue)
				return string.Format("</{0}>", _Name);
			else
				return "/>";
		}

		private string GetInner()
		{
			if (HasInnerTags)
				return _InnerTags.ToString();
			else if (HasValue)
				return _Value;
			else
				return string.Empty;
		}

		/// <summary>
		/// For name "b" with attribute k=v and value "x" this yields &lt;b k="v"&gt;. With no
		/// content it stops at &lt;b k="v" so that GetEnd closes it as &lt;b k="v"/&gt;.
		/// </summary>
		private string GetStart()
		{
			if (!IsNamed)
				return string.Empty;
			SharedStringBuilder builder = SolriNex.StrUtil.GetSharedStringBuilder();

			builder.AppendFormat("<{0}", _Name);

			if (HasAttributes)			
				builder.AppendFormat(" {0}", _Attributes.ToString());
			
			if (HasInnerTags || HasValue)
				builder.Append(string.Format(">"));

			return builder.ToString();
		}

		/// <summary>
		/// Each pair is split at its first '=', so "a=x=y" gives a = "x=y". Pieces without '=',
		/// such as the empty one after a trailing ';', are skipped, and a repeated name keeps its
		/// last value.
		/// </summary>
		private void LoadAttributes(string attr)
		{
			string[] Pairs = attr.Split(new Char[] { ';' });
			for (int i = 0; i < Pairs.Length; i++)
			{
				//Dissect name and value		
				int pos = Pairs[i].IndexOf("=");

				if (pos == -1)
					continue;

				string Name = Pairs[i].Substring(0, pos);
				string Value = Pairs[i].Substring(pos + 1);

				this.Attributes[Name] = Value;
			}			
		}
		#endregion

		public override string ToString()
		{
			SharedStringBuilder builder = SolriNex.StrUtil.GetSharedStringBuilder();
			builder.Append(GetStart());
			builder.Append(GetInner());
			builder.Append(GetEnd());
			return builder.ToString();
		}

		public TagAttributes Attributes
		{
			get 
			{
				if (_Attributes == null)
					_Attributes = new TagAttributes();

				return _Attributes;
			}
		}

		public bool HasAttributes
		{
			get
			{
				return _Attributes.Count > 0;
			}
		}

		public bool HasInnerTags
		{
			get
			{
				return _InnerTags.Count > 0;
			}
		}

		/// <summary>
		/// An empty string counts as no value, so Value = "" still renders self-closing.
		/// </summary>
		public bool HasValue
		{
			get
			{						
				return (_Value != null && _Value.Length > 0);
			}
		}

		public TagCollection InnerTags
		{
			get 
			{ 
				if (_InnerTags == null)
					_InnerTags = new TagCollection();
				
				return _InnerTags; 
			}
			set
			{
				if (_InnerTags == value)
					return;

				_InnerTags = value;
			}
		}

		public bool IsNamed
		{
			get
			{
				return (_Name != null && _Name.Length > 0);
			}
		}

		public string Name
		{
			get
			{
				return _Name;
			}
			set
			{
				if (_Name == value)
					return;
				_Name = value;
			}
		}

		public string Value
		{
			get
			{
				return _Value;
			}
			set
			{
				if (_Value == value)
					return;
				_Value = value;
			}
		}
	}
}
