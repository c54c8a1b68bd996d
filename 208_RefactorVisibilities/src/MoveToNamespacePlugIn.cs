namespace Refactor_Visibilities
{
	using DevExpress.SolriNex.Core;
	using DevExpress.SolriNex.Core.Replacement;
	using DevExpress.SolriNex.PlugInCore;
	using DevExpress.SolriNex.StructuralParser;
	using DevExpress.SolriNex.UserControls;
	using DevExpress.ZenmeRix.TextBuffers;
	using DevExpress.Refactor.Core;
	using DevExpress.Refactor.Core.UI;
	using DevExpress.Refactor.Diagnostics;

	using System;
	using System.Collections.Generic;
	using System.Drawing;

	public class MoveToNamespacePlugIn : StandardPlugIn
	{
		#region Constructor & Plug-in class overrides

		public MoveToNamespacePlugIn()
		{
			InitializeComponent();
			LoadUserInterfaceText();
		}

		public void LoadUserInterfaceText()
		{
			rpMoveToNamespace.DisplayName = MoveTypeToNamespace.Name;
			rpMoveToNamespace.Description = MoveTypeToNamespace.Description;
			rpMoveToNamespace.ActionHintText = MoveTypeToNamespace.ActionHintText;
		}

		public override void InitializePlugIn()
		{
			base.InitializePlugIn();

			EventNexus.SolutionParsed += new EventHandler(EventNexus_SolutionParsed);
		}

		public override void FinalizePlugIn()
		{
			EventNexus.SolutionParsed -= new EventHandler(EventNexus_SolutionParsed);

			base.FinalizePlugIn();
		}

		#endregion

		#region Auto-generated code
		//=========================================================
		// Code below is auto-generated.
		// Do not edit. 
		// Any modification to this code may cause unintended results. 
		//=========================================================
		#region Component Designer generated code
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			rpMoveToNamespace = new DevExpress.Refactor.Core.RefactoringProvider(components);
			((System.ComponentModel.ISupportInitialize)(rpMoveToNamespace)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpMoveToNamespace
			// 
			rpMoveToNamespace.ActionHintText = "$Move to Namespace";
			rpMoveToNamespace.AutoActivate = true;
			rpMoveToNamespace.AutoUndo = false;
			rpMoveToNamespace.Description = "$Allows to relocate a type to a different namespace and update all references.";
			rpMoveToNamespace.ProviderName = "Move Type to Namespace";
			rpMoveToNamespace.Register = true;
			rpMoveToNamespace.CheckAvailability += new CheckAvailabilityEventHandler(rpMoveToNamespace_CheckAvailability);
			rpMoveToNamespace.PreparePreview += new PrepareRefactoringPreviewEventHandler(rpMoveToNamespace_PreparePreview);
			rpMoveToNamespace.HidePreview += new HideRefactoringPreviewEventHandler(rpMoveToNamespace_HidePreview);
			rpMoveToNamespace.Apply += new ApplyRefactoringEventHandler(rpMoveToNamespace_Apply);
			// 
			// MoveToNamespacePlugIn
			// 
			AfterClosingSolution += new DefaultHandler(MoveToNamespacePlugIn_AfterClosingSolution);
			((System.ComponentModel.ISupportInitialize)(rpMoveToNamespace)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion

		private System.ComponentModel.IContainer components;
		private RefactoringProvider rpMoveToNamespace;
		#endregion

		private FileChangeCollection _ChangeCollection;

		private bool _CanStartRefactoring = false;
		private bool _HandlingEditorForegroundPaint;
		private CodePreviewWindow _PreviewWindow;
		private SourceRange _PreviewRange;

		#region Utility Functions
		bool IsValidSelection(TypeDeclaration type, TextViewSelection selection, DevExpress.SolriNex.StructuralParser.SourcePoint caret)
		{
			if (type == null)
				return false;

			if (selection == null)
				return false;

			if (selection.Exists)
				return false;

			if (type.NameRange.Contains(caret) == false)
				return false;

			return true;
		}

		void SetupDisplayMenu(CheckAvailabilityEventArgs ea, List<string> namespaces)
		{
			if (ea == null)
				return;

			if (namespaces == null)
				return;

			foreach (string ns in namespaces)
			{
				ea.AddSubMenuItem(ns, ns);
			}
		}

		RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea)
		{
			if (ea == null)
				return RefactoringAvailability.None;

			TypeDeclaration type = ea.Element as TypeDeclaration;
			if (type == null)
				return RefactoringAvailability.None;

			if (IsValidSelection(type, ea.TextView.Selection, ea.Caret) == false)
				return RefactoringAvailability.None;

			LanguageElement parentNamespaceOrFile = GetParentNamespaceOrFile(type);
			if (parentNamespaceOrFile == null)
				return RefactoringAvailability.None;

			if (type.IsNestedType)
				return RefactoringAvailability.None;

			if (parentNamespaceOrFile is Namespace)
			{
				LanguageElementCollection typesInNamespace = SolriNex.Refactoring.FindAllTypeDeclarations(parentNamespaceOrFile, false);
				if ((typesInNamespace != null) && (typesInNamespace.Count > 1))
					return RefactoringAvailability.None;
			}

			List<string> namespaces = CollectNamespaces(type, false);

			if ((namespaces == null) || (namespaces.Count == 0))
				return RefactoringAvailability.None;

			SetupDisplayMenu(ea, namespaces);
			return RefactoringAvailability.Available;
		}

		void AddNamespaceToCollection(List<string> namespaces, string nspName)
		{
			if (namespaces == null)
				return;

			if (String.IsNullOrEmpty(nspName))
				return;

			if (namespaces.Contains(nspName))
				return;

			namespaces.Add(nspName);

			int lastDot = nspName.LastIndexOf('.');
			if (lastDot > 0)
			{
				string subNamespaceName = nspName.Substring(0, lastDot);
				AddNamespaceToCollection(namespaces, subNamespaceName);
			}

		}

		List<string> CollectNamespaces(TypeDeclaration type)
		{
			return CollectNamespaces(type, false);
		}

		List<string> CollectNamespaces(TypeDeclaration type, bool breakOnFirstFound)
		{
			if (type == null)
				return null;

			ProjectElement activeProject = SolriNex.Source.ActiveProject;
			if (activeProject == null)
				return null;
			
			List<string> namespaces = new List<string>();
			
			System.Collections.ICollection elements = activeProject.ProjectSymbols.Values;
			foreach (IElement element in elements)
			{
				INamespaceElement nse = element as INamespaceElement;
				if (nse != null)
				{
					if (nse.Name == nse.FullName)
						AddNamespaceToCollection(namespaces, nse.Name);
					AddNamespaceToCollection(namespaces, nse.FullName);

					if (breakOnFirstFound && (namespaces.Count > 1))
						return namespaces;
				}
			}

			Namespace parentNs = type.GetParentNamespace();
			if (parentNs != null)
			{
				string nsName = parentNs.FullName;
				if (namespaces.Contains(nsName))
					namespaces.Remove(nsName);
			}

			namespaces.Sort();
			return namespaces;
		}

		List<string> CollectParentNamespaces(LanguageElement parentNamespaceOrFile)
		{
			List<string> nestedNamespaces = new List<string>();
			if (parentNamespaceOrFile == null)
				return nestedNamespaces;

			Namespace parentNs = parentNamespaceOrFile.Parent as Namespace;
			while (parentNs != null)
			{
				nestedNamespaces.Add(parentNs.Name);

				parentNs = parentNs.Parent as Namespace;
			}
			return nestedNamespaces;
		}

		bool IsSingleInstance(LanguageElement parentNamespaceOrFile)
		{
			if (parentNamespaceOrFile == null)
				return false;

			INamespaceElement declaration = parentNamespaceOrFile.GetDeclaration() as INamespaceElement;
			if (declaration == null)
				return false;

			// Each block of the source tree has one name range, so the other blocks of the namespace are looked for.
			foreach (Namespace other in new ElementEnumerable(SolriNex.Source.ActiveSolution, typeof(Namespace), true))
				if ((other != parentNamespaceOrFile) && (other.FullName == declaration.FullName))
					return false;

			return ((declaration != null) && (declaration.NameRanges.Count == 1));
		}

		LanguageElementCollection FindAllReferences(LanguageElement element)
		{
			LanguageElement solution = SolriNex.Source.ActiveSolution;
			IElementCollection refs = element.FindAllReferences(solution);
			return refs.ToLanguageElementCollection();
		}

		FileChange GetFileChange(LanguageElement reference, TypeReferenceExpression typeReference)
		{
			if (reference == null)
				return null;

			if (typeReference == null)
				return null;

			SourceFile file = reference.FileNode;
			if (file == null)
				return null;

			string code = GetReplaceCode(typeReference, file);
			return new FileChange(file.Name, reference.Range, code);
		}

		TypeReferenceExpression GetNewTypeReference(TypeDeclaration type, LanguageElement parentNamespaceOrFile, string @namespaceName)
		{
			if ((type == null) || (parentNamespaceOrFile == null) || (SolriNex.StrUtil.IsNullOrEmpty(namespaceName)))
				return null;

			TypeReferenceExpression reference = null;
			List<string> parents = CollectParentNamespaces(parentNamespaceOrFile);

			if ((parentNamespaceOrFile != null) && (parents.Count > 0))
			{
				int parentLevel = parents.Count - 1;
				string name = parents[parentLevel];
				reference = new TypeReferenceExpression(name);
				for (int i = parents.Count - 2; i >= 0; i--)
				{
					reference = new TypeReferenceExpression(parents[i], SourceRange.Empty, reference);
				}
			}
			if (reference == null)
				reference = new TypeReferenceExpression(namespaceName);
			else
				reference = new TypeReferenceExpression(namespaceName, SourceRange.Empty, reference);
			reference = new TypeReferenceExpression(type.Name, SourceRange.Empty, reference);
			return reference;
		}

		LanguageElement GetParentNamespaceOrFile(TypeDeclaration type)
		{
			LanguageElement parent = null;
			if (type == null)
				return parent;

			parent = type.GetParentNamespace();

			if (parent == null)
				parent = type.Parent as SourceFile;

			return parent;
		}

		string GetReplaceCode(TypeReferenceExpression typeReference, SourceFile file)
		{
			TypeReferenceExpression typeRef = SourceModelUtils.SimplifyTypeReference(file, typeReference);
			return SolriNex.Language.GenerateExpressionCode(typeRef);
		}

		FileSourceRangeCollection ApplyChanges()
		{
			if (_ChangeCollection == null)
				return null;

			return SolriNex.File.ApplyChanges(_ChangeCollection, false);
		}

		void SetupChangeCollection(TypeDeclaration type, LanguageElement parentNamespaceOrFile, string @namespaceName, bool isSingleInstance)
		{
			_ChangeCollection = new FileChangeCollection();
			if ((type == null) || (parentNamespaceOrFile == null) || (SolriNex.StrUtil.IsNullOrEmpty(namespaceName)))
				return;

			SetupTypeReferences(type, parentNamespaceOrFile, namespaceName);

			SetupUsingsReferences(parentNamespaceOrFile, isSingleInstance);

		}

		private void SetupTypeReferences(TypeDeclaration type, LanguageElement parentNamespaceOrFile, string @namespaceName)

		{
			LanguageElementCollection referencesLEC = FindAllReferences(type);
			if ((referencesLEC == null) || (referencesLEC.Count == 0))
				return;

			TypeReferenceExpression newTypeReference = GetNewTypeReference(type, parentNamespaceOrFile, @namespaceName);
			foreach (LanguageElement reference in referencesLEC)
			{
				FileChange fileChange = GetFileChange(reference, newTypeReference);
				if (fileChange != null)
					_ChangeCollection.Add(fileChange);
			}
		}

		void SetupUsingsReferences(LanguageElement parentNamespaceOrFile, bool isSingleInstance)
		{
			if ((parentNamespaceOrFile is Namespace) == false)
				return;

			LanguageElementCollection Usings = FindAllReferences(parentNamespaceOrFile);
			if ((Usings == null) || (Usings.Count == 0))
				return;

			bool safe = true;
			foreach (LanguageElement element in Usings)
			{
				if (element.GetParent(LanguageElementType.NamespaceReference) == null)
				{
					safe = false;
					break;
				}
			}
			if ((safe == true) && isSingleInstance)
			{
				foreach (LanguageElement element in Usings)
				{
					NamespaceReference parentNamespace = element.GetParent(LanguageElementType.NamespaceReference) as NamespaceReference;
					if ((parentNamespace != null) && (element.FileNode != null))
					{
						SourceRange nsReference = parentNamespace.GetCutRange();
						FileChange fileChange = new FileChange(element.FileNode.Name, nsReference, string.Empty);
						_ChangeCollection.Add(fileChange);
					}

				}
			}
		}

		void DeclareNamespaceReference(TextDocument document, LanguageElement parentNamespaceOrFile, bool isSingleInstance)
		{
			if ((document == null) || (parentNamespaceOrFile == null))
				return;

			if (isSingleInstance == true)
				return;

			if ((parentNamespaceOrFile is Namespace) == false)
				return;

			string namespaceName = parentNamespaceOrFile.Name;
			SourcePoint endPoint = SourcePoint.Empty;

			if (SolriNex.Language.IsBasic)
			{
				SolriNex.Source.DeclareNamespaceReference(namespaceName);
			}
			else
			{
				SolriNex.Language.GetCodeBlockStart(parentNamespaceOrFile, ref endPoint);
				if (endPoint == SourcePoint.Empty)
					return;

				NamespaceReference @using = new NamespaceReference(namespaceName);
				string usingText = SolriNex.Language.GenerateElement(@using);

				SourceRange usingRange = document.InsertText(endPoint, usingText);
				document.Format(usingRange);
			}
		}

		void MoveToNamespace(TextDocument document, TypeDeclaration type, LanguageElement parentNamespaceOrFile, string @namespaceName)
		{
			if ((document == null) || (type == null) || (parentNamespaceOrFile == null) || (namespaceName == null))
				return;

			bool isSingleInstance = IsSingleInstance(parentNamespaceOrFile);

			SetupChangeCollection(type, parentNamespaceOrFile, namespaceName, isSingleInstance);

			RenameNamespace(type, document, parentNamespaceOrFile, namespaceName);

			ApplyChanges();

			DeclareNamespaceReference(document, parentNamespaceOrFile, isSingleInstance);
		}

		private void RenameNamespace(TypeDeclaration type, TextDocument document, LanguageElement parentNamespaceOrFile, string @namespaceName)
		{
			if ((_ChangeCollection == null) || (document == null) || (parentNamespaceOrFile == null) || SolriNex.StrUtil.IsNullOrEmpty(namespaceName))
				return;

			if ((parentNamespaceOrFile is Namespace) == false)
			{
				SourceRange fullRange = type.GetFullBlockRange();
				string text = document.GetText(fullRange);
				if (SolriNex.StrUtil.EndsWithLineTerminator(text) == false)
					text += "\r\n";

				Namespace newNamespace = new Namespace(namespaceName);
				newNamespace.AddNode(new SnippetCodeElement(text));
				string code = SolriNex.Language.GenerateElement(newNamespace);
				_ChangeCollection.Add(new FileChange(document.FullName, fullRange, code));
				return;
			}

			if (type.IsPartial || (type.Files.Count > 1))
			{
				ITypeElement te = type.GetFromLiteModel() as ITypeElement;
				INamespaceElement ne = parentNamespaceOrFile.GetFromLiteModel() as INamespaceElement;
				if ((te != null) && (ne != null))
				{
					foreach (SourceFile sourceFile in te.Files)
					{
						int nsFileNameIndex = ne.Files.IndexOf(sourceFile);
						if (nsFileNameIndex >= 0)
						{
							SourceRange namespaceRange = ne.Ranges[nsFileNameIndex].ToSourceRange();
							LanguageElement namespaceElement = sourceFile.GetChildAt(namespaceRange.Start);
							if (namespaceElement != null)
							{
								_ChangeCollection.Add(new FileChange(sourceFile.Name, namespaceElement.NameRange, namespaceName));
							}
						}
					}
				}
			}
			else
			{
				SourceRange nameRange = parentNamespaceOrFile.NameRange.Clone();
				_ChangeCollection.Add(new FileChange(document.FullName, nameRange, namespaceName));
			}
		}

		void ApplyRefactoring(TextDocument document, SubMenuItem item, TypeDeclaration type)
		{
			if (document == null)
			{
				Log.SendErrorWithStackTrace("Active TextDocument is null.");
				return;
			}

			if (item == null)
			{
				Log.SendErrorWithStackTrace("Selected SubMenuItem is null.");
				return;
			}

			if (type == null)
			{
				Log.SendErrorWithStackTrace("Active TypeDeclaration is null.");
				return;
			}

			ICompoundAction action = SolriNex.TextBuffers.NewMultiFileCompoundAction(rpMoveToNamespace.DisplayName, true);
			try
			{
				string namespaceName = item.Name;
				LanguageElement parentNamespaceOrFile = GetParentNamespaceOrFile(type);
				MoveToNamespace(document, type, parentNamespaceOrFile, namespaceName);
			}
			finally
			{
				action.Close();
			}
		}
		#endregion

		#region EventHandling

		private void rpMoveToNamespace_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
		{
			if (_CanStartRefactoring == false)
				return;

			ea.Availability = GetAvailability(ea);
		}

		private void rpMoveToNamespace_Apply(object sender, ApplyRefactoringEventArgs ea)
		{
			TypeDeclaration type = ea.Element as TypeDeclaration;
			SubMenuItem item = ea.SelectedSubMenuItem;

			ApplyRefactoring(ea.TextDocument, item, type);
		}
		#endregion

		#region SolutionParsed Handling
		private void EventNexus_SolutionParsed(object sender, EventArgs e)
		{
			_CanStartRefactoring = true;
		}

		private void MoveToNamespacePlugIn_AfterClosingSolution()
		{
			_CanStartRefactoring = false;
		}
		#endregion

		#region Preview

		private void CreatePreviewWindow(PrepareRefactoringPreviewEventArgs ea, string namespaceName)
		{
			if ((ea == null) || (namespaceName == null))
				return;

			if (_PreviewWindow != null)
				_PreviewWindow.HidePreview();

			_PreviewWindow = new CodePreviewWindow(ea.TextView, _PreviewRange.Top);
			_PreviewWindow.AddCode(namespaceName);
			_PreviewWindow.ShowPreview();
		}

		private void rpMoveToNamespace_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea)
		{
			if (ea.SelectedSubMenuItem == null)
				return;

			TypeDeclaration type = ea.Element as TypeDeclaration;
			if (type == null)
				return;

			Namespace ns = type.GetParentNamespace();
			if (ns == null)
				return;

			_PreviewRange = ns.NameRange.Clone();

			if (_HandlingEditorForegroundPaint == false)
			{
				_HandlingEditorForegroundPaint = true;
				EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			}

			InvalidatePreviews(ea);
			CreatePreviewWindow(ea, ea.SelectedSubMenuItem.Name);
		}

		private void rpMoveToNamespace_HidePreview(object sender, HideRefactoringPreviewEventArgs ea)
		{
			if (_PreviewWindow != null)
			{
				_PreviewWindow.HidePreview();
				_PreviewWindow = null;
			}

			if (_HandlingEditorForegroundPaint)
			{
				_HandlingEditorForegroundPaint = false;
				EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			}

			InvalidatePreviews(ea);

			_PreviewRange = SourceRange.Empty;
		}

		private void InvalidatePreviews(RefactoringPreviewEventArgs ea)
		{
			if (_PreviewRange.IsEmpty)
				return;
			int inflateX = ea.TextView.SpaceWidth * 2;
			int inflateY = ea.TextView.LineHeight;
			Rectangle refThisRectangle = ea.TextView.GetRectangleFromRange(_PreviewRange);
			refThisRectangle.Inflate(inflateX, inflateY);
			ea.TextView.Invalidate(refThisRectangle);
		}

		private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea)
		{
			if (_PreviewRange.IsEmpty)
				return;
			using (StrikeThrough strike = new StrikeThrough())
			{
				strike.TextView = ea.TextView;
				strike.FillColor = RefactorColors.StrikeThrough;
				strike.Range = _PreviewRange;
				strike.Paint(ea.Graphics);
			}
		}
		#endregion
	}
}
