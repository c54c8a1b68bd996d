// IDE stand-in (stubs/Ide): the IDE's Solution Explorer, a tool window (Windows.Item by its kind's GUID) whose object is
// the automation model's UIHierarchy over the open solution: the solution's item, its projects' items under it and
// their files' items under those (each item's Object the Solution, Project or ProjectItem). Opening a file selects its
// item and expands the items above it, as when the user opens it from there; an item's UIHierarchyItems.Expanded
// expands or collapses it. Throws NotSupportedException only in the members that no caller of this tree calls (finding
// items by path or name, moving the selection, selection types other than Select).
namespace IdeStandIn {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Windows.Forms;
	using EnvDTE;

	public class SolutionExplorerObject : Control, UIHierarchy {
		DteObject _Dte;
		/// <summary>The objects (Solution, Project, ProjectItem) whose items are expanded; the selected item's object.</summary>
		internal HashSet<object> Expanded = new HashSet<object>();
		internal object Selected;

		public SolutionExplorerObject(DteObject dte) {
			_Dte = dte;
			Window = new ToolWindowObject(dte, "Solution Explorer", new Guid(Constants.vsWindowKindSolutionExplorer), this);
			dte.ToolWindowList.Add(Window);
			dte.EventsObject.get_DocumentEvents().DocumentOpened += delegate(Document document) {
				if (document.ProjectItem == null)
					return;
				Selected = document.ProjectItem;
				Expanded.Add(dte.Solution);
				Expanded.Add(document.ProjectItem.ContainingProject);
			};
		}
		internal ToolWindowObject Window { get; private set; }

		public DTE DTE { get { return _Dte; } }
		Window UIHierarchy.Parent { get { return Window; } }
		/// <summary>The solution's item, while a solution is open.</summary>
		public UIHierarchyItems UIHierarchyItems {
			get { return new UIHierarchyItemsObject(this, this, this, _Dte.SolutionObject.IsOpen ? new object[] { _Dte.Solution } : new object[0]); }
		}
		/// <summary>The selected items, as the IDE gives them: an array.</summary>
		public object SelectedItems {
			get { return Selected == null ? new object[0] : new object[] { new UIHierarchyItemObject(this, null, Selected) }; }
		}
		public UIHierarchyItem GetItem(string Names) { throw new NotSupportedException(); }
		public void SelectUp(vsUISelectionType How, int Count) { throw new NotSupportedException(); }
		public void SelectDown(vsUISelectionType How, int Count) { throw new NotSupportedException(); }
		/// <summary>As a double click on the selected item: expands or collapses an item with items under it, opens a file.</summary>
		public void DoDefaultAction() {
			UIHierarchyItemObject item = new UIHierarchyItemObject(this, null, Selected);
			if (item.UIHierarchyItems.Count > 0)
				item.UIHierarchyItems.Expanded = !item.UIHierarchyItems.Expanded;
			else if (Selected is ProjectItem)
				((ProjectItem)Selected).Open();
		}
	}

	public class UIHierarchyItemsObject : UIHierarchyItems {
		SolutionExplorerObject _Explorer;
		object _Parent, _Object;
		IList _Objects;
		public UIHierarchyItemsObject(SolutionExplorerObject explorer, object parent, object obj, IList objects) {
			_Explorer = explorer;
			_Parent = parent;
			_Object = obj;
			_Objects = objects;
		}
		public DTE DTE { get { return _Explorer.DTE; } }
		public object Parent { get { return _Parent; } }
		public int Count { get { return _Objects.Count; } }
		/// <summary>By 1-based index.</summary>
		public UIHierarchyItem Item(object index) { return new UIHierarchyItemObject(_Explorer, this, _Objects[(int)index - 1]); }
		public IEnumerator GetEnumerator() {
			foreach (object obj in _Objects)
				yield return new UIHierarchyItemObject(_Explorer, this, obj);
		}
		/// <summary>Whether the items show under their parent's item (the hierarchy's own, the solution's, always).</summary>
		public bool Expanded {
			get { return _Object == _Explorer || _Explorer.Expanded.Contains(_Object); }
			set {
				if (value)
					_Explorer.Expanded.Add(_Object);
				else
					_Explorer.Expanded.Remove(_Object);
			}
		}
	}

	public class UIHierarchyItemObject : UIHierarchyItem {
		SolutionExplorerObject _Explorer;
		UIHierarchyItems _Collection;
		object _Object;
		public UIHierarchyItemObject(SolutionExplorerObject explorer, UIHierarchyItems collection, object obj) {
			_Explorer = explorer;
			_Collection = collection;
			_Object = obj;
		}
		public DTE DTE { get { return _Explorer.DTE; } }
		public UIHierarchyItems Collection { get { return _Collection; } }
		public string Name { get { throw new NotSupportedException(); } }
		/// <summary>The solution's projects, a project's files; a file has none.</summary>
		public UIHierarchyItems UIHierarchyItems {
			get {
				IList objects = new object[0];
				if (_Object is SolutionObject)
					objects = ((SolutionObject)_Object).ProjectList;
				else if (_Object is ProjectObject)
					objects = ((ProjectObject)_Object).Items;
				return new UIHierarchyItemsObject(_Explorer, this, _Object, objects);
			}
		}
		public object Object { get { return _Object; } }
		public void Select(vsUISelectionType How) {
			if (How != vsUISelectionType.vsUISelectionTypeSelect)
				throw new NotSupportedException();
			_Explorer.Selected = _Object;
		}
		public bool IsSelected { get { return _Explorer.Selected == _Object; } }
	}
}
