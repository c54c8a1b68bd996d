/*
 * Undo unit that reruns the custom tool of a resource file's project item. Undo and redo both do
 * the same thing, because ReverseUnit builds an equivalent unit.
 */
namespace Refactor_Resources {
	using System;
	using DevExpress.SolriNex.Core;
	using EnvDTE;
	using DevExpress.Refactor.Diagnostics;
	using DevExpress.SolriNex.Interop.OLE.Helpers;
	using static DevExpress.SolriNex.Interop.Services;
	using DevExpress.ZenmeRix.Win32;

	public class ResourceFileEditUndoUnit : UndoUnit {
		/// <summary>
		/// Weak, so the undo stack does not keep the project item alive. _FileName serves as a
		/// fallback when it has been collected.
		/// </summary>
		WeakReference _ProjectItemRef;
		string _FileName;

		public ResourceFileEditUndoUnit(ProjectItem item, string fileName) {
			if(item != null)
				_ProjectItemRef = new WeakReference(item);
			_FileName = fileName;
		}

		ProjectItem GetProjectItem() {
			if(_ProjectItemRef == null)
				return null;
			return _ProjectItemRef.Target as ProjectItem;
		}

		protected override void Execute() {
			ProjectItem item = GetProjectItem();
			if(item == null && !string.IsNullOrEmpty(_FileName))
				 item = EnvDTEHelper.FindProjectItemByPath(_FileName);
			if(item == null)
				return;
			EnvDTEHelper.RunCustomTool(item);
		}

		protected override UndoUnit ReverseUnit() {
			return new ResourceFileEditUndoUnit(GetProjectItem(), _FileName);
		}

		protected override string Description {
			get { return "Resource file edited."; }
		}

	}
}
