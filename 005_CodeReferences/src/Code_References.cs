/*
 * Offers a code action that adds a missing assembly reference: when the caret sits inside an
 * "Undeclared element" issue on a namespace or type reference, the provider maps that name to a
 * known assembly prefix and offers to reference it. The availability handler resolves the assembly
 * and stores it in _AssemblyToAdd, and the apply handler only reads that field, so availability
 * must run first. Apply adds the reference to the active project inside an undo group and records
 * an AddedReferenceUndoUnit. The two undo units reverse each other: one removes the added
 * reference, and the other re-adds it by name and reverses into a fresh added unit.
 */
using System.Collections.Generic;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.SolriNex.Interop.OLE.Helpers;
using Project = EnvDTE.Project;
using Reference = VSLangProj.Reference;

namespace Code_References
{
	public class ReferenceAssemblyPlugIn : StandardPlugIn
	{
		/// <summary>
		/// Prefix list built in InitializePlugIn and cleared in FinalizePlugIn; GetAssemblyName
		/// iterates it.
		/// </summary>
		private List<string> _Assemblies;
		/// <summary>
		/// Written by the availability check and read by Apply; null whenever the action is not
		/// offered.
		/// </summary>
		private string _AssemblyToAdd;
		// ZenmeRix-generated code...
		#region InitializePlugIn
		public override void InitializePlugIn()
		{
			base.InitializePlugIn();

			_Assemblies = GetAssembliesList();
		}
		#endregion
		#region FinalizePlugIn
		public override void FinalizePlugIn()
		{
			_Assemblies = null;

			base.FinalizePlugIn();
		}
		#endregion

		/// <summary>
		/// Order matters because GetAssemblyName returns the first prefix that matches, so
		/// System.Web.Services precedes System.Web, which precedes System.
		/// </summary>
		private List<string> GetAssembliesList()
		{
			List<string> items = new List<string>();
			items.Add("System.Xml");
			items.Add("System.Windows.Forms");
			items.Add("System.Web.Services");
			items.Add("System.Web.RegularExpressions");
			items.Add("System.Web.Mobile");
			items.Add("System.Web");
			items.Add("System.Transactions");
			items.Add("System.ServiceProcess");
			items.Add("System.Security");
			items.Add("System.Runtime.Serialisation.Formatters.Soap");
			items.Add("System.Runtime.Remoting");
			items.Add("System.Messaging");
			items.Add("System.EnterpriseServices");
			items.Add("System.Drawing.Design");
			items.Add("System.Drawing");
			items.Add("System.DirectoryServices.Protocols");
			items.Add("System.DirectoryServices");
			items.Add("System.Design");
			items.Add("System.Deployment");
			items.Add("System.Data.SqlXml");
			items.Add("System.Data.OracleClient");
			items.Add("System.Data");
			items.Add("System.Configuration.Install");
			items.Add("System.Configuration");
			items.Add("System");
			items.Add("Microsoft.VisualBasic");
			items.Add("EnvDTE");
			return items;
		}

		private bool AssemblyReferenced(string name)
		{
			return SolriNex.Source.AssemblyReferenced(name);
		}

		/// <summary>
		/// Yields the element's name for a namespace reference or its text for a type reference
		/// expression, else empty; "global.System.Xml.XmlDocument" becomes "System.Xml.XmlDocument"
		/// so it can match the prefix list.
		/// </summary>
		private string GetActiveTypeName()
		{
			string typeName = string.Empty;
			LanguageElement element = SolriNex.Source.Active;
			if (element is NamespaceReference)
			{
				typeName = element.Name;
			}
			else if (element is TypeReferenceExpression)
			{
				typeName = element.ToString();
			}
			if (typeName.StartsWith("global."))
			{
				typeName = typeName.Substring("global.".Length);
			}
			return typeName;
		}

		/// <summary>
		/// For "System.Web.UI.Page", System.Web.Services, RegularExpressions and Mobile fail and
		/// "System.Web" is returned; with no match the result is empty.
		/// </summary>
		private string GetAssemblyName(string typeName)
		{
			foreach (string item in _Assemblies)
			{
				if (typeName.StartsWith(item))
				{
					return item;
				}
			}
			return string.Empty;
		}

		#region Designer
		public ReferenceAssemblyPlugIn()
		{
			// Required for designer support
			InitializeComponent();
			cpReferenceAssembly.EarlyExperience = true;
		}

		// Required for designer support
		private System.ComponentModel.IContainer components = null;
		// Required for designer support
		private DevExpress.SolriNex.Core.CodeProvider cpReferenceAssembly;

		// Required for designer support
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.cpReferenceAssembly = new DevExpress.SolriNex.Core.CodeProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.cpReferenceAssembly)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// cpReferenceAssembly
			// 
			this.cpReferenceAssembly.ActionHintText = "Reference Assembly";
			this.cpReferenceAssembly.AutoActivate = true;
			this.cpReferenceAssembly.AutoUndo = false;
			this.cpReferenceAssembly.Description = "Adds the specified assembly reference to the active project.";
			this.cpReferenceAssembly.ProviderName = "Reference Assembly";
			this.cpReferenceAssembly.Register = true;
			this.cpReferenceAssembly.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpReferenceAssembly_CheckAvailability);
			this.cpReferenceAssembly.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpReferenceAssembly_Apply);
			((System.ComponentModel.ISupportInitialize)(this.cpReferenceAssembly)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion

		private void cpReferenceAssembly_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
		{
			// Cleared first so a name from an earlier check cannot be applied after this one
			// fails.
			_AssemblyToAdd = null;
			if (!SolriNex.Issues.CaretInside("Undeclared element"))
			{
				return;
			}
			string name = GetActiveTypeName();
			string assemblyName = GetAssemblyName(name);
			if (SolriNex.StrUtil.IsNullOrEmpty(assemblyName))
			{
				return;
			}
			// An assembly the project already references is not offered again.
			if (AssemblyReferenced(assemblyName))
			{
				return;
			}
			_AssemblyToAdd = assemblyName;
			ea.MenuCaption = ea.HintCaption = "Reference Assembly: " + assemblyName;
			ea.Available = true;
		}

		private void cpReferenceAssembly_Apply(object sender, ApplyContentEventArgs ea)
		{
			// Covers Apply arriving without a successful availability check.
			if (SolriNex.StrUtil.IsNullOrEmpty(_AssemblyToAdd))
			{
				return;
			}
			Project project = SolriNex.Project.Active;
			if (project == null)
			{
				return;
			}
			// Groups the change as one undo step named after the provider; the finally block
			// closes the group even if AddReference throws.
			SolriNex.UndoStack.BeginUpdate(cpReferenceAssembly.DisplayName);
			try
			{
				Reference assemblyReference = project.AddReference(_AssemblyToAdd);
				AddedReferenceUndoUnit unit = new AddedReferenceUndoUnit(assemblyReference);
				SolriNex.UndoStack.Add(unit);
			}
			finally
			{
				SolriNex.UndoStack.EndUpdate();
			}
		}
	}

	public class AddedReferenceUndoUnit : UndoUnit
	{
		/// <summary>
		/// Holds the reference object without keeping it alive; the name is stored separately so
		/// Description and ReverseUnit work after collection.
		/// </summary>
		private System.WeakReference _Reference;
		private string _ReferenceName;

		public AddedReferenceUndoUnit(Reference reference)
		{
			_Reference = new System.WeakReference(reference);
			_ReferenceName = reference.Name;
		}

		private Reference GetReference()
		{
			return _Reference.Target as Reference;
		}

		/// <summary>
		/// Undoes the add by removing the reference; if the object was collected, nothing is
		/// removed.
		/// </summary>
		protected override void Execute()
		{
			Reference reference = GetReference();
			if (reference == null)
			{
				return;
			}
			reference.Remove();
		}

		/// <summary>
		/// Redo re-adds by name, because the removed reference object cannot be reused.
		/// </summary>
		protected override UndoUnit ReverseUnit()
		{
			return new RemovedReferenceUndoUnit(_ReferenceName);
		}

		protected override string Description
		{
			get { return string.Format("Added {0} reference", _ReferenceName); }
		}
	}

	public class RemovedReferenceUndoUnit : UndoUnit
	{
		private System.WeakReference _Reference;
		private string _ReferenceName;

		public RemovedReferenceUndoUnit(string referenceName)
		{
			_ReferenceName = referenceName;
		}

		private Reference GetReference()
		{
			// Null until Execute has added a reference.
			return _Reference == null ? null : _Reference.Target as Reference;
		}

		protected override void Execute()
		{
			Project project = SolriNex.Project.Active;
			if (project == null)
			{
				return;
			}
			// The new object is kept so ReverseUnit can build an AddedReferenceUndoUnit that
			// removes it again.
			Reference reference = project.AddReference(_ReferenceName);
			_Reference = new System.WeakReference(reference);
		}

		protected override UndoUnit ReverseUnit()
		{
			// Nothing was re-added (no active project, or one of another kind) or the reference was
			// already collected, so there is nothing to undo.
			Reference reference = GetReference();
			return reference == null ? null : new AddedReferenceUndoUnit(reference);
		}

		protected override string Description
		{
			get { return string.Format("Removed {0} reference", _ReferenceName); }
		}
	}

}
