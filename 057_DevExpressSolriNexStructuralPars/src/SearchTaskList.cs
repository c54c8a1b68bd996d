/*
 * Keeps search tasks both in list order and in a hash keyed by each task's member, so tasks can be
 * walked in order or fetched by member; AddTask and RemoveTask update both stores together.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser {
	internal class SearchTaskList : List<SearchTask> {
		Hashtable _TaskHash;
		SourceTreeResolver _Resolver;
		public SearchTaskList(SourceTreeResolver resolver) {
			_Resolver = resolver;
			_TaskHash = new Hashtable();
		}
		/// <summary>
		/// A task is skipped when an existing task's member matches its declaration and the
		/// resolver reports no override between the two; with a null resolver a match never blocks
		/// the add.
		/// </summary>
		public void AddTask(SearchTask task) {
			foreach (SearchTask searchTask in this)
				if (LiteModelUtils.DeclarationsMatch(new SourceTreeResolver(), task.Member, searchTask.Member))
					if (_Resolver != null && !_Resolver.IsDeclarationOverriden(task.Member, searchTask.Member))
						return;
			_TaskHash.Add(task.Member, task);
			Add(task);
		}

		public void RemoveTask(SearchTask task) {
			if (_TaskHash.Contains(task.Member))
				_TaskHash.Remove(task.Member);
			this.Remove(task);
		}

		public void ClearTasks() {
			this.Clear();
			_TaskHash.Clear();
			_TaskHash = null;
			_Resolver = null;
		}

		public IMemberElement[] Members {
			get {
				ArrayList keys = new ArrayList();
				keys.AddRange(_TaskHash.Keys);
				return (IMemberElement[])keys.ToArray(typeof(IMemberElement));
			}
		}

		public SearchTask this[IMemberElement member] {
			get { return _TaskHash[member] as SearchTask; }
		}
	}
}
