/*
 * Sorts a type's members into a tree of filters and rebuilds their source text group by group.
 * Catches tries the subfilters first, so a member lands in the deepest filter that accepts it, and
 * a filter accepts only when its own predicate and every ancestor's predicate agree. An accepted
 * member is stored and its block is queued for deletion. GenerateCode later emits the subfilters'
 * output, then the filter's own members sorted by name, wrapped in a region or a comment. CleanUp
 * empties the stored lists for the next run.
 */
using System;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using System.Collections;
using System.Text;

namespace CR_MemberOrg
{
	public abstract class Filter : IComparer
	{
		private const string CRLF = "\r\n";
		private LanguageElementCollection _Members;
		private FilterCollection _SubFilters;
		private Filter _Parent;
		private WrapperMode _Wrapper = WrapperMode.None;
		private string _Name;

		public Filter()
		{
			_Members = new LanguageElementCollection();
		}
		
		/// <summary>
		/// Tests only this filter's own rule; CanHold adds the ancestors' rules on top of it.
		/// </summary>
		protected abstract bool Catches(Member member);
		int IComparer.Compare(object x, object y)
		{
			// Objects that are not members compare as equal, so the sort never casts them.
			if(!(x is Member) || !(y is Member))
				return 0;

			Member member_x = (Member)x;
			Member member_y = (Member)y;
			return Compare(member_x, member_y);
		}

		protected virtual int Compare(Member x, Member y)
		{
			return string.Compare(x.Name, y.Name);
		}

		public void Add(Filter filter)
		{
			if(_SubFilters == null)
				_SubFilters = new FilterCollection();
			_SubFilters.Add(filter);
			// This back link is what CanHold walks; adding the filter to a second parent replaces
			// the link.
			filter._Parent = this;
		}

		public bool CanHold(Member member)
		{
			// Example: a public method reaching the Method filter under the Public filter passes
			// only if the Public parent accepts it and its element type is Method.
			return ((_Parent != null ? _Parent.CanHold(member) : true) && Catches(member));
		}

		public bool Catches(TextDocument textDocument, Member member)
		{
			// Subfilters are tried in the order they were added and the first that catches wins,
			// so each member is stored at most once in this subtree.
			if(_SubFilters != null)
			{
				foreach(Filter subFilter in _SubFilters)
					if(subFilter.Catches(textDocument, member))
						return true;
			}
			if(CanHold(member))
			{
				_Members.Add(member);
				
				// The deletion is only queued, so GenerateCode can still read the member's text
				// from this range before the queued edits are applied.
				textDocument.QueueDelete(member.GetFullBlockCutRange());
				return true;
			}
			return false;
		}

		public void GenerateCode(TextDocument textDocument, StringBuilder code)
		{
			// len marks where this filter's output begins, so the wrapper surrounds only that
			// output and is skipped when nothing was appended.
			int len = code.Length;
			
			if(_SubFilters != null)
			{
				foreach(Filter subFilter in _SubFilters)
					subFilter.GenerateCode(textDocument, code);
			}
			
			_Members.Sort(this);
			foreach(Member member in _Members)
			{
				string memberText = textDocument.GetText(member.GetFullBlockCutRange());
				code.Append(memberText);
			}
			if(Wrapper != WrapperMode.None && len != code.Length)
			{
				if(Wrapper == WrapperMode.Region)
				{
					code.Insert(len, SolriNex.Language.GetRegionHeader(Name) + CRLF);
					code.Append(SolriNex.Language.GetRegionFooter() + CRLF);
				}
				else
					code.Insert(len, SolriNex.Language.GetComment(Name) + CRLF);
					
			}
		}
		
		public void CleanUp()
		{
			if(_SubFilters != null)
			{
				foreach(Filter subFilter in _SubFilters)
					subFilter.CleanUp();
			}
			// Only the member lists are cleared; the tree of subfilters stays intact for the next
			// run.
			_Members.Clear();
		}

		public LanguageElementCollection Members
		{
			get{return _Members;} 
		}
		public WrapperMode Wrapper
		{
			get{return _Wrapper;} 
			set{_Wrapper = value;}
		}
		public string Name
		{
			get{return _Name;} 
			set{_Name = value;}
		}
		
		
	}
	
	public class FilterCollection : System.Collections.CollectionBase
	{
		#region operations

		public int Add (Filter filter)
		{
			return List.Add (filter);
		}

		public int IndexOf (Filter filter)
		{
			for (int i = 0; i < List.Count; i++)
				if (this[i] == filter)
					return i;
			return -1;
		}

		public void Insert (int index, Filter filter)
		{
			List.Insert (index, filter);
		}

		public void Remove (Filter filter)
		{
			List.Remove (filter);
		}

		public Filter Find(Filter filter)
		{
			foreach(Filter item in this)
			{
				if(item == filter)
					return item;
			}
			return null;
		}
		
		public bool Contains(Filter filter)
		{
			return (Find(filter) != null);
		}
		#endregion

		#region properties

		public Filter this[int index]
		{
			get 
			{
				return (Filter)List[index];
			}
			set
			{
				List[index] = value;
			}
		}
		#endregion
	}
}
