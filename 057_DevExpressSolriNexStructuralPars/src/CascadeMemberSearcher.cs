/*
 * Collects the members related to a target member by following base members, overrides and
 * implementations until no new member turns up. CascadeMemberSearcher keeps a worklist of
 * SearchTask objects, one per member. Each task looks up related members when it runs and queues
 * them through AddTask, which ignores members already queued. The resolver session, the searchers
 * and the scope exist only during one FindMembers call and are reset in its finally block.
 */
using System;

using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.StructuralParser
{
	public class CascadeMemberSearcher
	{
		/// <summary>
		/// Created once in the constructor and reused across calls; each search brackets its work
		/// with BeginResolve and EndResolve.
		/// </summary>
		SourceTreeResolver _Resolver;
		SearchTaskList _TaskOrder;
		
		ImplementedMemberSearcher _ImplementedSearcher;
		OverridenMethodSearcher   _OverridenSearcher;
		LanguageElement _Scope;
		
		public CascadeMemberSearcher()
		{
			_Resolver = new SourceTreeResolver(new SourceTreeResolverOptions());
		}
		
		/// <summary>
		/// Execute all tasks
		/// </summary>
		void ExecuteTasks()
		{
			// Count is read on every pass, so tasks appended by task.Execute during the loop also
			// run; the loop ends once executing tasks adds no new members.
			for (int index = 0; index < _TaskOrder.Count; index++)
			{
				SearchTask task = _TaskOrder[index];
				task.Execute();
			}
		}
		
		internal SearchTask AddTask(IMemberElement member)
		{
			if (member == null)
				return null;
				
			// Looking up an existing task keeps one task per member, so a member reached by
			// several paths is searched once and base/override cycles terminate.
			SearchTask task = _TaskOrder[member];
			if (task != null)
				return task;
				
			task = new SearchTask(this, member);
			_TaskOrder.AddTask(task);
			return task;
		}
		
		internal SourceTreeResolver Resolver
		{
			get { return _Resolver; }
		}
		
		internal ImplementedMemberSearcher ImplementedSearcher
		{
			get { return _ImplementedSearcher; }
		}
		
		internal OverridenMethodSearcher OverridenSearcher
		{
			get { return _OverridenSearcher; }
		}
		
		internal LanguageElement Scope
		{
			get { return _Scope; }
		}

		/// <summary>
		/// Find the all relative members, scope - the current project or nothing(=solution)
		/// </summary>
		IMemberElement[] FindMembers(IMemberElement target, bool checkReferencedAssembly, LanguageElement scope)
		{
			// SearchTask reads these through the internal properties, so they must be set before
			// the first AddTask.
			_ImplementedSearcher = new ImplementedMemberSearcher(_Resolver, checkReferencedAssembly);
			_OverridenSearcher = new OverridenMethodSearcher(_Resolver);
			_Scope = scope;
			_TaskOrder = new SearchTaskList(_Resolver);
			
			_Resolver.BeginResolve();
			try
			{
				AddTask(target);
				ExecuteTasks();
				
				return _TaskOrder.Members;
			}
			finally
			{
				// Runs even when a task throws, ending the resolver session and dropping the
				// per-call state.
				_Resolver.EndResolve();
				_TaskOrder.ClearTasks();
				_TaskOrder = null;
				_ImplementedSearcher.Clear();
				_ImplementedSearcher = null;
				_OverridenSearcher = null;
			}
		}

		public IMemberElement[] FindMembers(IMemberElement target)
		{
			if (target == null)
				return new IMemberElement[0];
				
			return FindMembers(target, false, null);
		}
		
		public IMemberElement[] FindMembers(IMemberElement target, LanguageElement scope)
		{
			if (target == null)
				return new IMemberElement[0];
				
			return FindMembers(target, false, scope);
		}
		
		
		
		/// <summary>
		/// Returns true when any member found by the cascade, with referenced assemblies included,
		/// lies in a referenced assembly; a null target or an empty result gives false.
		/// </summary>
		public bool InReferencedAssembly(IMemberElement target, LanguageElement scope)
		{
			if (target == null)
				return false;
			
			IMemberElement[] members = FindMembers(target, true, scope);
			
			if (members == null || members.Length == 0)
			{
				return false;
			}
			
			foreach (IMemberElement element in members)
				if (element.InReferencedAssembly)
					return true;
			
			return false;
		}
		
		public bool InReferencedAssembly(IMemberElement target)
		{
			return InReferencedAssembly(target, null);
		}
	}
	
	internal class SearchTask
	{
		CascadeMemberSearcher _Searcher;
		IMemberElement _Member;
		ITypeElement _Type;
		bool _OverridesWasSearched = false;
		bool _ImplementorsWasSearched = false;

		public SearchTask(CascadeMemberSearcher searcher, IMemberElement member)
		{
			_Searcher = searcher;
			_Member = member;
			_Type = member.ParentType;
		}
		
		/// <summary>
		/// Search the overrides. Example:
		/// virtual A.Method
		/// override B.Method, override C.Method
		/// </summary>
		void SearchOverrides()
		{
			// Without a base member there is nothing to search overrides of, so nothing is queued.
			IMemberElement baseMember = _Searcher.Resolver.GetBaseMember(_Member);
			if (baseMember == null)
				return;
				
			_Searcher.AddTask(baseMember);
			
			// An explicit scope wins; otherwise the base member's project is used, widened to its
			// solution when it has one. With neither, the base member stays queued but its
			// overrides are not searched.
			IElement scope = _Searcher.Scope;
			if (scope == null)
				scope = baseMember.Project;
				
			if (scope == null)
				return;
			
			if (_Searcher.Scope == null && baseMember.Project.Solution != null)
				scope = baseMember.Project.Solution as IElement;
				
			IElementCollection members = _Searcher.OverridenSearcher.Search(scope, baseMember);
			
			if (members == null)
				return;
				
			int count = members.Count;
			for (int index = 0; index < count; index++)
			{
				IMemberElement member = members[index] as IMemberElement;
				
				// A reference comparison skips the member this task belongs to.
				if ((object)member == (object)_Member)
					continue;
					
				SearchTask task = _Searcher.AddTask(member);
				// This base's overrides were just listed, so marking the found tasks stops each
				// from repeating that search; their implementor search still runs.
				if (task != null)
					task.OverridesWasSearched = true;
			}
		}
		
		/// <summary>
		/// Search for all implementors
		/// </summary>
		void SearchImplementors()
		{
			IMemberElementCollection implementedMembers = _Searcher.ImplementedSearcher.GetImplementedMembers(_Member, _Searcher.Scope);
			
			if (implementedMembers == null)
				return;
			
			foreach (IMemberElement member in implementedMembers)
				if (member != null)
				{
					SearchTask task = _Searcher.AddTask(member);
					// Found implementors skip their own implementor search but still search for
					// overrides.
					if (task != null)
						task._ImplementorsWasSearched = true;
				}
		}
		
		public void Execute()
		{
			if (!_OverridesWasSearched)
			{
				// Explicit interface members skip the override search but are still marked as
				// done, so they follow only implementations.
				if (!_Member.IsExplicitInterfaceMember)
					SearchOverrides();
					
				_OverridesWasSearched = true;
			}
			if (!_ImplementorsWasSearched)
			{
				SearchImplementors();
				_ImplementorsWasSearched = true;
			}
		}
		
		public ITypeElement Type
		{
			get { return _Type; }
		}

		public IMemberElement Member
		{
			get { return _Member; }
		}
		
		public bool OverridesWasSearched
		{
			get { return _OverridesWasSearched; }
			set { _OverridesWasSearched = value; }
		}
		
		public bool ImplementorsWasSearched
		{
			get { return _ImplementorsWasSearched; }
			set { _ImplementorsWasSearched = value; }
		}
	}
}
