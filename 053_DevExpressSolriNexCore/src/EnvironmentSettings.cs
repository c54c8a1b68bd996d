/*
 * Groups the IDE's environment option pages behind one object whose six page properties each
 * create their settings object on first read and return that same instance afterwards. Only
 * EnvironmentTaskListSettings is defined here; it names its option page through Category and Page,
 * and each of its properties reads or writes a value of that name through the VSSettings base
 * class helpers.
 */
using System;
using DevExpress.SolriNex.Common;

namespace DevExpress.SolriNex.Core {
	public class EnvironmentSettings {
		private EnvironmentGeneralSettings _General;
		private EnvironmentDocumentsSettings _Documents;
		private EnvironmentHelpSettings _Help;
		private EnvironmentKeyboardSettings _Keyboard;
		private EnvironmentProjectsAndSolutionSettings _ProjectsAndSolution;
		private EnvironmentTaskListSettings _TaskList;

		/// <summary>
		/// The constructor is internal, so callers outside the assembly cannot create their own
		/// instance.
		/// </summary>
		internal EnvironmentSettings() { }

		public EnvironmentGeneralSettings General {
			get {
				if (_General == null)
					_General = new EnvironmentGeneralSettings();
				return _General;
			}
		}
		public EnvironmentDocumentsSettings Documents {
			get {
				if (_Documents == null)
					_Documents = new EnvironmentDocumentsSettings();
				return _Documents;
			}
		}
		public EnvironmentHelpSettings Help {
			get {
				if (_Help == null)
					_Help = new EnvironmentHelpSettings();
				return _Help;
			}
		}
		public EnvironmentKeyboardSettings Keyboard {
			get {
				if (_Keyboard == null)
					_Keyboard = new EnvironmentKeyboardSettings();
				return _Keyboard;
			}
		}
		public EnvironmentProjectsAndSolutionSettings ProjectsAndSolution {
			get {
				if (_ProjectsAndSolution == null)
					_ProjectsAndSolution = new EnvironmentProjectsAndSolutionSettings();
				return _ProjectsAndSolution;
			}
		}
		public EnvironmentTaskListSettings TaskList {
			get {
				if (_TaskList == null)
					_TaskList = new EnvironmentTaskListSettings();
				return _TaskList;
			}
		}
	}

	public class EnvironmentTaskListSettings : VSSettings {
		internal EnvironmentTaskListSettings() { }

		/// <summary>
		/// Category and Page together identify the option page that the base class's
		/// GetPropertyValue and SetPropertyValue work on.
		/// </summary>
		protected override string Category { get { return "Environment"; } }
		protected override string Page { get { return "TaskList"; } }

		public bool ConfirmTaskDeletion {
			// The cast unboxes whatever the base returns, so a null value throws
			// NullReferenceException and a non-bool value throws InvalidCastException.
			get { return (bool)GetPropertyValue("ConfirmTaskDeletion"); }
			set { SetPropertyValue("ConfirmTaskDeletion", value); }
		}
		public bool WarnOnAddingHiddenItem {
			get { return (bool)GetPropertyValue("WarnOnAddingHiddenItem"); }
			set { SetPropertyValue("WarnOnAddingHiddenItem", value); }
		}
		/// <summary>
		/// Typed as object and returned uncast, so callers must know the shape of the value the
		/// option page stores.
		/// </summary>
		public object CommentTokens {
			get { return GetPropertyValue("CommentTokens"); }
			set { SetPropertyValue("CommentTokens", value); }
		}
	}
}
