using System;
using System.ComponentModel;
using System.Collections.Generic;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Core.Replacement;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.StructuralParser.CodeAnalysis;
using DevExpress.Refactor.Core;

namespace Code_Creation {
	public class AddFieldInitializationPlugIn : StandardPlugIn {
		private IContainer components;
		private CodeProvider cpAddInitialization;

		public override void InitializePlugIn() {
			base.InitializePlugIn();
		}
		public override void FinalizePlugIn() {
			base.FinalizePlugIn();
		}

		bool IsValidSelection(Variable variable, bool selectionExists, SourceRange selectionRange, SourcePoint caret) {
			if (variable == null) return false;
			SourceRange variableFullRange = variable.Range;
			SourceRange variableNameRange = variable.NameRange;
			if (selectionExists)
				return selectionRange == variableNameRange || selectionRange == variableFullRange;
			return variableNameRange.Contains(caret);
		}
		bool IsValidVariable(Variable variable) {
			if (variable == null) return false;
			if (!variable.IsField) return false;
			InitializedValue initializedValue = variable as InitializedValue;
			if (initializedValue != null)
				return false;
			return true;
		}
		bool IsAvailable(CheckContentAvailabilityEventArgs ea) {
			Variable variable = GetActiveField(ea.Element);
			if (variable == null) return false;
			if (!IsValidVariable(variable))
				return false;
			if (!IsValidSelection(variable, ea.SelectionExists, ea.SelectionRange, ea.Caret))
				return false;
			LanguageElementCollection constructorsForInitialization = GetConstructorsForInitialization(variable, true);
			if (constructorsForInitialization == null || constructorsForInitialization.Count == 0)
				return false;
			return true;
		}
		bool CanAddInitialization(Method method, IElementCollection varReferences) {
			if (method == null || varReferences == null) return false;

			foreach (IElement reference in varReferences) {
				TextPoint startReferencePoint = reference.FirstNameRange.Start;
				if (method.Range.Contains((SourcePoint)startReferencePoint)) {
					IAssignmentStatement assignment = reference.Parent as IAssignmentStatement;
					if (assignment != null && (assignment.LeftSide == reference)) //left side of assignment assigns a new value.
						return false;
				}
			}
			return true;
		}
		Variable GetActiveField(LanguageElement element) {
			if (element == null) return null;
			Variable variable = element as Variable;
			if (variable == null)
				variable = element.GetParent(LanguageElementType.Variable) as Variable;
			return variable;
		}
		LanguageElementCollection GetConstructorsForInitialization(Variable variable, bool breakOnFirstFound) {
			LanguageElementCollection constructors = new LanguageElementCollection();
			if (variable == null) return constructors;
			TypeDeclaration type = variable.GetParentTypeDeclaration() as TypeDeclaration;
			if (type == null) return constructors;
			IElementCollection varReferences = variable.FindAllReferences(type);
			if (varReferences == null) return constructors;
			foreach (Method constructor in type.AllMethods)
				if (constructor.IsConstructor && CanAddInitialization(constructor, varReferences)) {
					constructors.Add(constructor);
					if (breakOnFirstFound) break;
				}
			return constructors;
		}
		string GetInitializationCode(Variable variable) {
			if (variable == null) return string.Empty;
			ElementBuilder eb = SolriNex.Language.GetActiveElementBuilder();
			string init = DefaultValueGenerator.GenerateDefaultValueForType(variable.MemberTypeReference);
			init = SolriNex.StrUtil.AddLinkTagsToText(init);
			Assignment assignment = eb.BuildAssignment(variable.Name, init);
			return SolriNex.CodeMod.GenerateCode(assignment, false);
		}
		List<SourcePoint> GetInitializationPoints(LanguageElementCollection constructors) {
			List<SourcePoint> result = new List<SourcePoint>();
			if (constructors == null) return result;
			foreach (Method constructor in constructors) {
				if (constructor.NodeCount == 0) {
					SourcePoint sourcePoint = SourcePoint.Empty;
					SolriNex.Language.GetCodeBlockStart(constructor, ref sourcePoint);
					result.Add(sourcePoint);
				}
				else {
					LanguageElement firstNode = constructor.Nodes[0] as LanguageElement;
					SourcePoint startPoint = SourcePoint.Empty;
					if (firstNode is ConstructorInitializer) {
						if (constructor.NodeCount > 1) {
							firstNode = constructor.Nodes[1] as LanguageElement;
							if (firstNode != null)
								startPoint = firstNode.Range.Start;
						}
						else
							SolriNex.Language.GetCodeBlockStart(constructor, ref startPoint);
					}
					else
						startPoint = firstNode.Range.Start;
					result.Add(startPoint);
				}
			}
			return result;
		}
		void SetupLinks(TextDocument document, FileSourceRangeCollection linkRanges) {
			if (document == null || linkRanges == null || linkRanges.Count == 0) return;
			IMultiDocumentLinkedIdentifierContainter linkedIdentifiers = SolriNex.LinkedIdentifiers.NewMultiDocumentContainer();
			linkedIdentifiers.AddRange(linkRanges, LinkType.FileFirstMemberType, Propagation.OneToAll);
			SolriNex.LinkedIdentifiers.Invalidate(document);
			SourceRange selRange = linkRanges[0].Range;
			document.SelectText(new SourceRange(selRange.End, selRange.Start));
		}
		void AddInitialization(TextDocument document, List<SourcePoint> points, string initializationCode) {
			if (document == null || points == null || String.IsNullOrEmpty(initializationCode)) return;
			int count = points.Count;
			FileChangeCollection changes = new FileChangeCollection();
			for (int i = 0; i < count; i++) {
				changes.Add(new FileChange(document.FullName, points[i], initializationCode));
			}
			FileSourceRangeCollection linkRanges = SolriNex.File.ApplyChanges(changes, true, false);
			SetupLinks(document, linkRanges.GetRangesFromData());

		}

		void ApplyCodeProvider(TextDocument document, Variable variable) {
			if (document == null || variable == null) return;
			LanguageElementCollection constructors = GetConstructorsForInitialization(variable, false);
			if (constructors == null || constructors.Count == 0) {
				DevExpress.SolriNex.Diagnostics.General.Log.SendErrorWithStackTrace("Could not find appropriate constructors.");
				return;
			}
			string initializationCode = GetInitializationCode(variable);
			List<SourcePoint> points = GetInitializationPoints(constructors);
			AddInitialization(document, points, initializationCode);
		}
		void cpAddInitialization_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
			ea.Available = IsAvailable(ea);
		}
		void cpAddInitialization_Apply(object sender, ApplyContentEventArgs ea) {
			Variable variable = GetActiveField(ea.Element);
			ApplyCodeProvider(ea.TextDocument, variable);
		}

		#region IContainer
		public AddFieldInitializationPlugIn() {
			InitializeComponent();
		}
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}
		#endregion
		#region Auto-generated code: Do not edit!

		void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.cpAddInitialization = new DevExpress.SolriNex.Core.CodeProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.cpAddInitialization)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// cpAddInitialization
			// 
			this.cpAddInitialization.ActionHintText = "Add Initialization";
			this.cpAddInitialization.AutoActivate = true;
			this.cpAddInitialization.AutoUndo = true;
			this.cpAddInitialization.Description = "Adds an initialization of this field to each constructor in active type.";
			this.cpAddInitialization.NeedsSelection = false;
			this.cpAddInitialization.ProviderName = "Add Initialization";
			this.cpAddInitialization.Register = true;
			this.cpAddInitialization.SupportsAsyncMode = false;
			this.cpAddInitialization.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpAddInitialization_Apply);
			this.cpAddInitialization.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpAddInitialization_CheckAvailability);
			((System.ComponentModel.ISupportInitialize)(this.cpAddInitialization)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}

		#endregion
	}
}
