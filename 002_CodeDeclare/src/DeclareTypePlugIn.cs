/*
 * Registers a set of code providers that write new declarations from the code at the caret:
 * classes, structs, interfaces, delegates, enums, enum members, descendant classes, interface
 * implementers and ancestor classes. InitializeComponent wires each provider to a
 * LanguageSupported, CheckAvailability and Apply handler, and several providers share one handler.
 * Every availability check passes through IsValidTypeReference or IsDeclareDescendantAvailable,
 * which both refuse while _CanStartRefactoring is false; that flag is set when the solution is
 * parsed and cleared before it closes. Every Apply handler except the enum element one calls
 * DeclareTypeElement with a DeclareObject value that selects the generated code and its insertion
 * point in CodeHelper. The enum element handler instead writes the new member straight into the
 * enum's own file.
 */
using DevExpress.SolriNex.Core;
using BaseComponent = DevExpress.SolriNex.Core.PlugInExtension;
using DevExpress.SolriNex.Menus;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix.Constants;
using DevExpress.ZenmeRix.Localization;
using DevExpress.ZenmeRix.TextBuffers;
using System;
using System.ComponentModel;

namespace Code_Declare
{
	/// <summary>
	/// Holds twelve CodeProvider components, one per offered action; the constructor and
	/// InitializeComponent must run before any handler can touch them.
	/// </summary>
	public class DeclareTypePlugIn : StandardPlugIn
	{
		/// <summary>
		/// Owns every provider: each CodeProvider is constructed with this container in
		/// InitializeComponent.
		/// </summary>
		private IContainer components;

		private CodeProvider cpDeclareClass;
		private CodeProvider cpDeclareStruct;
		private CodeProvider cpDeclareInterface;
		private CodeProvider cpDeclareDelegate;
		private CodeProvider cpDeclareDescendant;
		private CodeProvider cpDeclareDescendantVirtual;
		private CodeProvider cpDeclareImplementor;
		private CodeProvider cpCreateBaseClass;
		private CodeProvider cpDeclareEnum;
		private CodeProvider cpDeclareEnumElement;
		private CodeProvider cpCreateImplementorExplicit;
		private CodeProvider cpDeclareClassWithProperties;
		/// <summary>
		/// False until SolutionParsed fires and reset by BeforeClosingSolution, so no provider
		/// reports itself available while the solution's source tree is missing or being torn down.
		/// </summary>
		private bool _CanStartRefactoring;

		public DeclareTypePlugIn()
		{
			// This call is required by the Component Designer.
			InitializeComponent();

			// Only six providers get an issue message; the descendant, implementer, ancestor and
			// class-with-properties providers keep none. This must follow InitializeComponent,
			// since the fields are null before it runs.
			cpDeclareClass.CodeIssueMessage = "Undeclared element";
			cpDeclareStruct.CodeIssueMessage = "Undeclared element";
			cpDeclareDelegate.CodeIssueMessage = "Undeclared element";
			cpDeclareInterface.CodeIssueMessage = "Undeclared element";
			cpDeclareEnum.CodeIssueMessage = "Undeclared element";
			cpDeclareEnumElement.CodeIssueMessage = "Undeclared element";

			// Runs after InitializeComponent so the localized strings replace the hint,
			// description and display texts set there.
			LoadUserInterfaceText();
		}

		/// <summary>
		/// Removes the ancestor, both descendant and the implicit implementer providers from
		/// registration; the explicit implementer and the type-reference providers stay registered.
		/// </summary>
		void UnregisterProvidersIfNeeded()
		{
			cpCreateBaseClass.UnregisterExtension();

			cpDeclareDescendant.UnregisterExtension();
			cpDeclareDescendantVirtual.UnregisterExtension();

			cpDeclareImplementor.UnregisterExtension();
		}

		#region Load UI Text 

		void LoadUserInterfaceText()
		{
			// The same string id is used for ActionHintText and DisplayName, so the hint and the
			// display name of each provider show one text.
			cpDeclareClass.ActionHintText = Loc.GetString(460, "Declare Class");
			cpDeclareClass.Description = Loc.GetString(461, "Generates a class for the type reference with appropriate constructor.");
			cpDeclareClass.DisplayName = Loc.GetString(460, "Declare Class");

			cpDeclareStruct.ActionHintText = Loc.GetString(462, "Declare Struct");
			cpDeclareStruct.Description = Loc.GetString(463, "Generates a struct for the type reference with appropriate constructor.");
			cpDeclareStruct.DisplayName = Loc.GetString(462, "Declare Struct");

			cpDeclareInterface.ActionHintText = Loc.GetString(464, "Declare Interface");
			cpDeclareInterface.Description = Loc.GetString(465, "Generates an interface for the type reference.");
			cpDeclareInterface.DisplayName = Loc.GetString(464, "Declare Interface");

			cpDeclareDelegate.ActionHintText = Loc.GetString(466, "Declare Delegate");
			cpDeclareDelegate.Description = Loc.GetString(467, "Generates a delegate for the type reference.");
			cpDeclareDelegate.DisplayName = Loc.GetString(466, "Declare Delegate");

			cpDeclareEnum.ActionHintText = Loc.GetString(468, "Declare Enum");
			cpDeclareEnum.Description = Loc.GetString(469, "Generates an enumeration for the type reference.");
			cpDeclareEnum.DisplayName = Loc.GetString(468, "Declare Enum");

			// The enum element provider reuses the enum provider's hint string, while its
			// description and display name have their own ids.
			cpDeclareEnumElement.ActionHintText = Loc.GetString(468, "Declare Enum");
			cpDeclareEnumElement.Description = Loc.GetString(471, "Generates an enum element for the active element reference.");
			cpDeclareEnumElement.DisplayName = Loc.GetString(470, "Declare Enum Element");
		}
		#endregion

		#region Plugin Methods
		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
			// Availability stays off until this event flips _CanStartRefactoring to true.
			EventNexus.SolutionParsed += new EventHandler(EventNexus_SolutionParsed);
		}
		public override void FinalizePlugIn()
		{
			// A new delegate built from the same target and method is equal to the one added, so
			// this removes the subscription made in InitializePlugIn.
			EventNexus.SolutionParsed -= new EventHandler(EventNexus_SolutionParsed);
			base.FinalizePlugIn();
		}
		#endregion

		#region Initialize Components
		/// <summary>
		/// Creates every provider, sets its properties between BeginInit and EndInit so they apply
		/// as one batch, and wires its events. Images come from the resources keyed by the field
		/// name plus ".Image". The struct provider reuses the class availability check, the
		/// explicit implementer reuses the implicit one's check, and only the explicit implementer
		/// and class-with-properties use their own C#-only language handlers. The enum element
		/// provider is the only one with AutoUndo off; its Apply opens its own compound action.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeclareTypePlugIn));
			this.cpDeclareClass = new CodeProvider(components);
			this.cpDeclareStruct = new CodeProvider(components);
			this.cpDeclareInterface = new CodeProvider(components);
			this.cpDeclareDelegate = new CodeProvider(components);
			this.cpDeclareDescendant = new CodeProvider(components);
			this.cpDeclareDescendantVirtual = new CodeProvider(components);
			this.cpDeclareImplementor = new CodeProvider(components);
			this.cpCreateBaseClass = new CodeProvider(components);
			this.cpDeclareEnum = new CodeProvider(components);
			this.cpDeclareEnumElement = new CodeProvider(components);
			this.cpCreateImplementorExplicit = new DevExpress.SolriNex.Core.CodeProvider(components);
			this.cpDeclareClassWithProperties = new DevExpress.SolriNex.Core.CodeProvider(components);
			((System.ComponentModel.ISupportInitialize)(this.cpDeclareClass)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cpDeclareStruct)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cpDeclareInterface)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cpDeclareDelegate)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cpDeclareDescendant)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cpDeclareDescendantVirtual)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cpDeclareImplementor)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cpCreateBaseClass)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cpDeclareEnum)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cpDeclareEnumElement)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cpCreateImplementorExplicit)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cpDeclareClassWithProperties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// cpDeclareClass
			// 
			this.cpDeclareClass.ActionHintText = "Declare Class";
			this.cpDeclareClass.AutoActivate = true;
			this.cpDeclareClass.AutoUndo = true;
			this.cpDeclareClass.Description = "Generates a class for the type reference with appropriate constructor.";
			this.cpDeclareClass.Image = ((System.Drawing.Bitmap)(resources.GetObject("cpDeclareClass.Image")));
			this.cpDeclareClass.NeedsSelection = false;
			this.cpDeclareClass.ProviderName = "Declare Class";
			this.cpDeclareClass.Register = true;
			this.cpDeclareClass.SupportsAsyncMode = false;
			this.cpDeclareClass.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.cpDeclareType_LanguageSupported);
			this.cpDeclareClass.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpDeclareType_Apply);
			this.cpDeclareClass.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpDeclareType_CheckAvailability);
			// 
			// cpDeclareStruct
			// 
			this.cpDeclareStruct.ActionHintText = "Declare Struct";
			this.cpDeclareStruct.AutoActivate = true;
			this.cpDeclareStruct.AutoUndo = true;
			this.cpDeclareStruct.Description = "Generates a struct for the type reference with appropriate constructor.";
			this.cpDeclareStruct.Image = ((System.Drawing.Bitmap)(resources.GetObject("cpDeclareStruct.Image")));
			this.cpDeclareStruct.NeedsSelection = false;
			this.cpDeclareStruct.ProviderName = "Declare Struct";
			this.cpDeclareStruct.Register = true;
			this.cpDeclareStruct.SupportsAsyncMode = false;
			this.cpDeclareStruct.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.cpDeclareType_LanguageSupported);
			this.cpDeclareStruct.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpDeclareStruct_Apply);
			this.cpDeclareStruct.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpDeclareType_CheckAvailability);
			// 
			// cpDeclareInterface
			// 
			this.cpDeclareInterface.ActionHintText = "Declare Interface";
			this.cpDeclareInterface.AutoActivate = true;
			this.cpDeclareInterface.AutoUndo = true;
			this.cpDeclareInterface.Description = "Generates an interface for the type reference.";
			this.cpDeclareInterface.Image = ((System.Drawing.Bitmap)(resources.GetObject("cpDeclareInterface.Image")));
			this.cpDeclareInterface.NeedsSelection = false;
			this.cpDeclareInterface.ProviderName = "Declare Interface";
			this.cpDeclareInterface.Register = true;
			this.cpDeclareInterface.SupportsAsyncMode = false;
			this.cpDeclareInterface.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.cpDeclareType_LanguageSupported);
			this.cpDeclareInterface.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpDeclareInterface_Apply);
			this.cpDeclareInterface.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpDeclareInterface_CheckAvailability);
			// 
			// cpDeclareDelegate
			// 
			this.cpDeclareDelegate.ActionHintText = "Declare Delegate";
			this.cpDeclareDelegate.AutoActivate = true;
			this.cpDeclareDelegate.AutoUndo = true;
			this.cpDeclareDelegate.Description = "Generates a delegate for the type reference.";
			this.cpDeclareDelegate.Image = ((System.Drawing.Bitmap)(resources.GetObject("cpDeclareDelegate.Image")));
			this.cpDeclareDelegate.NeedsSelection = false;
			this.cpDeclareDelegate.ProviderName = "Declare Delegate";
			this.cpDeclareDelegate.Register = true;
			this.cpDeclareDelegate.SupportsAsyncMode = false;
			this.cpDeclareDelegate.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.cpDeclareType_LanguageSupported);
			this.cpDeclareDelegate.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpDeclareDelegate_Apply);
			this.cpDeclareDelegate.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpDeclareDelegate_CheckAvailability);
			// 
			// cpDeclareDescendant
			// 
			this.cpDeclareDescendant.ActionHintText = "Create Descendant";
			this.cpDeclareDescendant.AutoActivate = true;
			this.cpDeclareDescendant.AutoUndo = true;
			this.cpDeclareDescendant.Description = "Creates a descendant class, providing overrides for abstract members.";
			this.cpDeclareDescendant.Image = ((System.Drawing.Bitmap)(resources.GetObject("cpDeclareDescendant.Image")));
			this.cpDeclareDescendant.NeedsSelection = false;
			this.cpDeclareDescendant.ProviderName = "Create Descendant";
			this.cpDeclareDescendant.Register = true;
			this.cpDeclareDescendant.SupportsAsyncMode = false;
			this.cpDeclareDescendant.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.cpDeclareType_LanguageSupported);
			this.cpDeclareDescendant.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpDeclareDescendant_Apply);
			this.cpDeclareDescendant.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpDeclareDescendant_CheckAvailability);
			// 
			// cpDeclareDescendantVirtual
			// 
			this.cpDeclareDescendantVirtual.ActionHintText = "Create Descendant";
			this.cpDeclareDescendantVirtual.AutoActivate = true;
			this.cpDeclareDescendantVirtual.AutoUndo = true;
			this.cpDeclareDescendantVirtual.Description = "Creates a descendant class, providing overrides for all abstract and virtual membe" +
				"rs.";
			this.cpDeclareDescendantVirtual.Image = ((System.Drawing.Bitmap)(resources.GetObject("cpDeclareDescendantVirtual.Image")));
			this.cpDeclareDescendantVirtual.NeedsSelection = false;
			this.cpDeclareDescendantVirtual.ProviderName = "Create Descendant (with virtual overrides)";
			this.cpDeclareDescendantVirtual.Register = true;
			this.cpDeclareDescendantVirtual.SupportsAsyncMode = false;
			this.cpDeclareDescendantVirtual.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.cpDeclareType_LanguageSupported);
			this.cpDeclareDescendantVirtual.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpDeclareDescendantVirtual_Apply);
			this.cpDeclareDescendantVirtual.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpDeclareDescendantVirtual_CheckAvailability);
			// 
			// cpDeclareImplementor
			// 
			this.cpDeclareImplementor.ActionHintText = "Create Implementer";
			this.cpDeclareImplementor.AutoActivate = true;
			this.cpDeclareImplementor.AutoUndo = true;
			this.cpDeclareImplementor.Description = "Creates a class that implements this interface implicitly.";
			this.cpDeclareImplementor.DisplayName = "Create Implementer (implicit)";
			this.cpDeclareImplementor.Image = ((System.Drawing.Bitmap)(resources.GetObject("cpDeclareImplementor.Image")));
			this.cpDeclareImplementor.NeedsSelection = false;
			this.cpDeclareImplementor.ProviderName = "Create Implementer";
			this.cpDeclareImplementor.Register = true;
			this.cpDeclareImplementor.SupportsAsyncMode = false;
			this.cpDeclareImplementor.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.cpDeclareType_LanguageSupported);
			this.cpDeclareImplementor.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpDeclareImplementor_Apply);
			this.cpDeclareImplementor.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpDeclareImplementor_CheckAvailability);
			// 
			// cpCreateBaseClass
			// 
			this.cpCreateBaseClass.ActionHintText = "Create Ancestor";
			this.cpCreateBaseClass.AutoActivate = true;
			this.cpCreateBaseClass.AutoUndo = true;
			this.cpCreateBaseClass.Description = "Creates an ancestor class, active type becomes a descendant.";
			this.cpCreateBaseClass.Image = ((System.Drawing.Bitmap)(resources.GetObject("cpCreateBaseClass.Image")));
			this.cpCreateBaseClass.NeedsSelection = false;
			this.cpCreateBaseClass.ProviderName = "Create Ancestor";
			this.cpCreateBaseClass.Register = true;
			this.cpCreateBaseClass.SupportsAsyncMode = false;
			this.cpCreateBaseClass.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.cpDeclareType_LanguageSupported);
			this.cpCreateBaseClass.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpCreateBaseClass_Apply);
			this.cpCreateBaseClass.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpCreateBaseClass_CheckAvailability);
			// 
			// cpDeclareEnum
			// 
			this.cpDeclareEnum.ActionHintText = "Declare Enum";
			this.cpDeclareEnum.AutoActivate = true;
			this.cpDeclareEnum.AutoUndo = true;
			this.cpDeclareEnum.Description = "Generates an enumeration for the type reference.";
			this.cpDeclareEnum.Image = ((System.Drawing.Bitmap)(resources.GetObject("cpDeclareEnum.Image")));
			this.cpDeclareEnum.NeedsSelection = false;
			this.cpDeclareEnum.ProviderName = "Declare Enum";
			this.cpDeclareEnum.Register = true;
			this.cpDeclareEnum.SupportsAsyncMode = false;
			this.cpDeclareEnum.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.cpDeclareType_LanguageSupported);
			this.cpDeclareEnum.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpDeclareEnum_Apply);
			this.cpDeclareEnum.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpDeclareEnum_CheckAvailability);
			// 
			// cpDeclareEnumElement
			// 
			this.cpDeclareEnumElement.ActionHintText = "Declare Enum";
			this.cpDeclareEnumElement.AutoActivate = true;
			this.cpDeclareEnumElement.AutoUndo = false;
			this.cpDeclareEnumElement.Description = "Generates an enum element for the active element reference.";
			this.cpDeclareEnumElement.Image = ((System.Drawing.Bitmap)(resources.GetObject("cpDeclareEnumElement.Image")));
			this.cpDeclareEnumElement.NeedsSelection = false;
			this.cpDeclareEnumElement.ProviderName = "Declare Enum Element";
			this.cpDeclareEnumElement.Register = true;
			this.cpDeclareEnumElement.SupportsAsyncMode = false;
			this.cpDeclareEnumElement.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.cpDeclareType_LanguageSupported);
			this.cpDeclareEnumElement.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpDeclareEnumElement_Apply);
			this.cpDeclareEnumElement.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpDeclareEnumElement_CheckAvailability);
			// 
			// cpCreateImplementorExplicit
			// 
			this.cpCreateImplementorExplicit.ActionHintText = "Create Implementer";
			this.cpCreateImplementorExplicit.AutoActivate = true;
			this.cpCreateImplementorExplicit.AutoUndo = true;
			this.cpCreateImplementorExplicit.Description = "Creates a class that implements this interface explicitly.";
			this.cpCreateImplementorExplicit.Image = ((System.Drawing.Bitmap)(resources.GetObject("cpCreateImplementorExplicit.Image")));
			this.cpCreateImplementorExplicit.NeedsSelection = false;
			this.cpCreateImplementorExplicit.ProviderName = "Create Implementer (explicit)";
			this.cpCreateImplementorExplicit.Register = true;
			this.cpCreateImplementorExplicit.SupportsAsyncMode = false;
			this.cpCreateImplementorExplicit.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.cpCreateImplementorExplicit_LanguageSupported);
			this.cpCreateImplementorExplicit.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpCreateImplementorExplicit_Apply);
			this.cpCreateImplementorExplicit.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpDeclareImplementor_CheckAvailability);
			// 
			// cpDeclareClassWithProperties
			// 
			this.cpDeclareClassWithProperties.ActionHintText = "Declare Class with Properties";
			this.cpDeclareClassWithProperties.AutoActivate = true;
			this.cpDeclareClassWithProperties.AutoUndo = true;
			this.cpDeclareClassWithProperties.Description = "Declares a class with properties initialized to the parameters passed to the const" +
				"ructor.";
			this.cpDeclareClassWithProperties.Image = ((System.Drawing.Bitmap)(resources.GetObject("cpDeclareClassWithProperties.Image")));
			this.cpDeclareClassWithProperties.NeedsSelection = false;
			this.cpDeclareClassWithProperties.ProviderName = "Declare Class with Properties";
			this.cpDeclareClassWithProperties.Register = true;
			this.cpDeclareClassWithProperties.SupportsAsyncMode = false;
			this.cpDeclareClassWithProperties.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.cpDeclareClassWithProperties_LanguageSupported);
			this.cpDeclareClassWithProperties.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpDeclareClassWithProperties_Apply);
			this.cpDeclareClassWithProperties.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpDeclareClassWithProperties_CheckAvailability);
			// 
			// DeclareTypePlugIn
			// 
			this.BeforeClosingSolution += new DevExpress.SolriNex.Core.DefaultHandler(this.DeclareTypePlugIn_BeforeClosingSolution);
			((System.ComponentModel.ISupportInitialize)(this.cpDeclareClass)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cpDeclareStruct)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cpDeclareInterface)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cpDeclareDelegate)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cpDeclareDescendant)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cpDeclareDescendantVirtual)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cpDeclareImplementor)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cpCreateBaseClass)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cpDeclareEnum)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cpDeclareEnumElement)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cpCreateImplementorExplicit)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cpDeclareClassWithProperties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion
		#region Helper Methods
		/// <summary>
		/// Return reference element without qualifier
		/// </summary>
		/// <param name="element"></param>
		/// <returns></returns>
		private LanguageElement GetActiveReference(LanguageElement element)
		{
			// For an object creation such as new Foo(1) the result is its ObjectType reference
			// Foo; otherwise the element is returned only if it is itself a type or element
			// reference, else null.
			if (element == null)
				return null;
			LanguageElement reference = null;
			if (element is ObjectCreationExpression)
				reference = ((ObjectCreationExpression)element).ObjectType;
			if (reference == null)
				reference = element as TypeReferenceExpression;
			if (reference == null)
				reference = element as ElementReferenceExpression;
			return reference;
		}
		/// <summary>
		/// Get the Enumeration Declaration (IEnumerationElement) that contains the passed in ElementReferenceExpression
		/// </summary>
		/// <param name="activeRef"></param>
		/// <returns></returns>
		private IEnumerationElement GetEnumerationDeclaration(ElementReferenceExpression activeRef)
		{
			// For a reference written as Color.Green the qualifier Color is resolved; the result
			// is non-null only when the reference is qualified and the qualifier resolves to an
			// enumeration.
			if (activeRef == null)
				return null;

			IHasQualifier hasQualifier = activeRef;
			if (hasQualifier == null)
				return null;

			Expression qualifier = hasQualifier.Qualifier;
			if (qualifier == null)
				return null;

			// Needs to be a reference to an enumeration
			return qualifier.Resolve(ParserServices.SourceTreeResolver) as IEnumerationElement;
		}
		/// <summary>
		/// Returns the element separator (characters between elements in enumeration
		/// </summary>
		/// <returns></returns>
		private string GetEnumElementSeparator()
		{
			// Basic separates enum members by line breaks alone, so no comma is inserted; other
			// languages need a comma after the previous member.
			if (SolriNex.Language.IsBasic)
				return "";
			return ",";
		}
		/// <summary>
		/// Shared body of every Apply handler but the enum element one: builds the declaration code
		/// through CodeHelper, inserts it, adds an ancestor when asked, and declares the System
		/// namespace reference.
		/// </summary>
		private void DeclareTypeElement(TextDocument textDocument, LanguageElement element, DeclareObject declareObject)
		{
			// Descendant, implementer and ancestor actions start from a TypeDeclaration, which
			// GetActiveReference maps to null, so the element itself is used.
			LanguageElement targetElement = GetActiveReference(element) ?? element;
			LanguageElement typeDeclaration;
			// Evaluated before any text changes, so it looks at the file's namespace and using
			// list as they were before insertion.
			bool shouldParse = ShouldParseBeforeNamespaceReferenceInsert(element);
			// typeDeclaration is read only in the BaseClass branch below, to get the new
			// ancestor's name.
			string code = CodeHelper.GetTypeDeclarationCode(targetElement, declareObject, out typeDeclaration);
			SourcePoint insertionPoint = CodeHelper.GetInsertionPoint(targetElement, declareObject);
			// The marker sits at the caret's original spot so the user can get back there after
			// the inserted code moves the caret.
			if (ShouldDropMarker(declareObject, code))
				SolriNex.Markers.Drop(textDocument, textDocument.ActiveView.Caret.SourcePoint, MarkerStyle.NoDecoration, 0, false, true);

			if (SolriNex.Language.IsCPlusPlus)
			{
				if (declareObject == DeclareObject.Descendant ||
					declareObject == DeclareObject.DescendantVirtual ||
					declareObject == DeclareObject.Implementor ||
					declareObject == DeclareObject.ImplementorExplicit)
				{
					// For these four kinds in C++, the code gains a leading line break and loses
					// its final line terminator.
					code = "\r\n" + SolriNex.StrUtil.RemoveLastLineTerminator(code);
				}
			}

			// Both groups are closed in the finally block, so all edits below form one undoable
			// action even if insertion throws.
			ICompoundAction compoundEditAction = SolriNex.TextBuffers.NewMultiFileCompoundAction(cpCreateBaseClass.DisplayName, true);
			IMultiLidContainerGroup multiLidContainerGroup = SolriNex.LinkedIdentifiers.OpenMultiLidContainerGroup();
			try
			{
				// Binding comes before InheritType, so the insertion point follows the text if
				// that edit shifts it.
				insertionPoint.BindToCode(textDocument);

				if (declareObject == DeclareObject.BaseClass)
				{
					// The generated name may still contain caret, block-anchor and multi-link text commands;
					// they are stripped so the inherited type name written into the source is a
					// plain identifier.
					string newAncestorName = typeDeclaration.Name;
					newAncestorName = newAncestorName.Replace(TextCommands.Caret, string.Empty);
					newAncestorName = newAncestorName.Replace(TextCommands.BlockAnchor, string.Empty);
					SolriNex.StrUtil.RemoveTextTags(ref newAncestorName, SolriNex.Constants.TextCommandBegin + "MultiLink(", ")" + SolriNex.Constants.TextCommandEnd);
					// The ancestor action is only offered on a TypeDeclaration, so td is that
					// declaration here.
					TypeDeclaration td = element as TypeDeclaration;
					SolriNex.Source.InheritType(td, new TypeDeclaration(newAncestorName));
				}

				// The insertion is performed as a text expansion, and the range it returns is
				// scrolled into view.
				SourceRange insertedRange = SolriNex.TextExpansions.Insert(textDocument, insertionPoint, code, false, true);
				textDocument.ActiveView.MakeVisible(insertedRange);
			}
			finally
			{
				// Bindings are removed first, then the linked identifier group and finally the
				// compound action, whether or not insertion succeeded.
				insertionPoint.RemoveAllBindings();
				multiLidContainerGroup.Close();
				compoundEditAction.Close();
			}

			//Reason: Native C++ has no System
			if (!SolriNex.Language.IsNativeCPlusPlus)
			{
				// When the file had no enclosing namespace and an empty using list, the tree is
				// reparsed first so the namespace reference is added against current source.
				if (shouldParse)	//Need to reparse.  Will parse next access if null/false.
					SolriNex.Source.ParseIfTextChanged();

				SolriNex.Source.DeclareNamespaceReference("System");
			}
		}
		/// <summary>
		/// Returns true if the type inherits from another type (not an interface)
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		bool InheritsAnotherType(TypeDeclaration type)
		{
			// Resolving the primary ancestor decides the result: class A : IDisposable gives
			// false, class A : B gives true, and an ancestor that resolves to nothing also gives
			// true since null is not an interface.
			if (type == null)
				return false;

			TypeReferenceExpression reference = type.PrimaryAncestorType;
			if (reference == null)
				return false;
			return !(reference.Resolve(ParserServices.SourceTreeResolver) is IInterfaceElement);
		}
		/// <summary>
		/// Checks whether element meets criteria of a Descendant creation.
		/// For a virtual descendant the type must have virtual members.
		/// </summary>
		/// <param name="activeType"></param>
		/// <param name="caret"></param>
		/// <param name="declareObject"></param>
		/// <returns></returns>
		bool IsDeclareDescendantAvailable(TypeDeclaration activeType, SourcePoint caret, DeclareObject declareObject)
		{
			// Shared by the descendant, virtual descendant, both implementer and ancestor checks;
			// declareObject selects the rules that apply.
			if (!_CanStartRefactoring)
				return false;

			if (activeType == null)
				return false;
			// A sealed class may still get an ancestor, but nothing may derive from it.
			if (activeType.IsSealed && declareObject != DeclareObject.BaseClass)
				return false;
			if (activeType.IsStatic)
				return false;
			if (activeType is Class || activeType is Interface)
			{
				// Structs are excluded here even when they pass the Class test above.
				if (!(activeType is Struct))
				{
					// ClassDeclaration and InterfaceDeclaration have both name and inheritance list editable and therefore move caret
					// to both of them when extension is activated. It leads to appearence of both lightbulb and factory image beside the caret.
					// So drawing lightbulb is prohibited in the case when active selection doesn't equal Class/Interface name.
					TextViewSelection selection = SolriNex.TextViews.Active.Selection;
					// Any selection must be exactly the type name; a partial or wider selection
					// hides every action in this group.
					if (selection != null && selection.Exists && activeType.NameRange != selection.LogicalRange)
						return false;

					// Caret must be within the element name
					if (!activeType.NameRange.Contains(caret))
						return false;

					// Together with the next test this pairs kinds with types: implementers only
					// for interfaces, and interfaces only for implementers. A class with
					// Implementor is refused, as is an interface with Descendant or BaseClass.
					if (declareObject == DeclareObject.Implementor || declareObject == DeclareObject.ImplementorExplicit)
					{
						if (!(activeType is Interface))
							return false;
					}
					if (activeType is Interface && declareObject != DeclareObject.Implementor &&
						declareObject != DeclareObject.ImplementorExplicit)
						return false;

					// The virtual descendant needs at least one virtual member among AllMembers;
					// this returns before the ancestor test, which does not apply to it.
					if (declareObject == DeclareObject.DescendantVirtual)
					{
						foreach (Member element in activeType.AllMembers)
							if (element.IsVirtual)
								return true;
						return false;
					}

					// A class that already derives from a non-interface type cannot take a new
					// ancestor; one that only lists interfaces can.
					if (declareObject == DeclareObject.BaseClass && InheritsAnotherType(activeType))
						return false;

					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Returns true if the language element reference type can be a Declared.
		/// </summary>
		/// <param name="element"></param>
		/// <returns></returns>
		bool IsDeclareTypeAvailable(LanguageElement element, bool checkIfInterface)
		{
			// Defaults to the single-level test and the operator test both on.
			return IsDeclareTypeAvailable(element, checkIfInterface, true, true);
		}
		/// <summary>
		/// Returns true if the language element is one that can be declared
		/// </summary>
		/// <param name="element"></param>
		/// <returns></returns>
		bool IsDeclareTypeAvailable(LanguageElement element, bool checkIfInterface,
			bool checkIfSingleLevel, bool isTypeDeclared)
		{
			// The type-reference test comes first; the remaining checks reject positions where a
			// new type makes no sense.
			if (!IsValidTypeReference(element, checkIfInterface, checkIfSingleLevel, isTypeDeclared))
				return false;
			// Delegate declarations belong to the delegate provider, which therefore calls
			// IsValidTypeReference directly.
			if (IsDelegateDeclaration(element))
				return false;
			if (element is IQualifiedAliasExpression)
				return false;

			LanguageElement parent = element.Parent;
			// References whose parent is an address-of expression are refused.
			if (parent is AddressOfExpression)
				return false;
			// Any reference inside an attribute is refused.
			if (element.GetParent(LanguageElementType.Attribute) != null)
				return false;
			Assignment assignment = element.Parent as Assignment;
			if (assignment != null)
			{
				// In Foo = 5 the reference Foo is the assignment target and is refused; a
				// reference on the right side is allowed.
				if (assignment.LeftSide == element)
					return false;
			}
			return true;
		}
		/// <summary>
		/// Returns true if element is part of a delegate declaration
		/// </summary>
		/// <param name="active"></param>
		/// <returns></returns>
		bool IsDelegateDeclaration(LanguageElement active)
		{
			// True for a form such as MyHandler h = delegate(int x) { };, where the reference's
			// parent is a variable initialized with an anonymous method.
			if (active == null)
				return false;

			LanguageElement activeRef = GetActiveReference(active);
			if (activeRef == null)
				return false;

			InitializedVariable decl = activeRef.Parent as InitializedVariable;
			if (decl == null)
				return false;

			return decl.Expression is AnonymousMethodExpression;
		}
		/// <summary>
		/// Returns true if the name of the ActiveReference conforms to the expectation of an interface
		/// (uppercase I followed by a capital letter).
		/// </summary>
		/// <param name="element"></param>
		/// <returns></returns>
		bool IsInterfaceName(LanguageElement element)
		{
			if (element == null)
				return false;
			string resolvedName = element.Name;
			// IFoo and IDs qualify; IA fails the length test and Item fails because its second
			// letter is lowercase.
			return (resolvedName.Length > 2 && resolvedName.StartsWith("I") && Char.IsUpper(resolvedName[1]));
		}
		/// <summary>
		/// Important method that tests whether the identifier can be created afresh.
		/// </summary>
		/// <param name="element"></param>
		/// <returns></returns>
		bool IsValidTypeReference(LanguageElement element, bool checkIfInterface, bool checkIfSingleLevel,
			bool isTypeDeclared)
		{
			// Central check for the type-reference providers: the reference must be unselected or
			// fully selected, match the interface naming rule, have a usable name and parent, and
			// have no declaration yet.
			if (!_CanStartRefactoring)
				return false;
			LanguageElement activeRef = GetActiveReference(element);
			if (activeRef == null)
				return false;

			//Make sure selection spans the entire activeRef
			TextView textView = SolriNex.TextViews.Active;
			// A selection is accepted when it matches the reference exactly or covers the whole
			// enclosing object creation, as when all of new Foo() is selected.
			if (textView != null && textView.Selection.Exists && textView.Selection.LogicalRange != activeRef.Range)
			{
				if (activeRef.Parent == null ||
					!(activeRef.Parent is IObjectCreationExpression) ||
					(activeRef.Parent.Range != textView.Selection.LogicalRange))
				{
					return false;
				}
			}
			// checkIfInterface and the name must agree: the interface provider only sees I-names,
			// and every other caller only sees names that are not.
			bool interfaceName = IsInterfaceName(activeRef);
			if (interfaceName && !checkIfInterface)
				return false;
			if (!interfaceName)
			{
				if (checkIfInterface)
					return false;
			}
			if (checkIfSingleLevel && !CodeHelper.IsSingleLevelReference(activeRef))
				return false;
			if (!IsValidReferenceName(activeRef))
				return false;
			if (!IsValidReferenceParent(activeRef, isTypeDeclared))
				return false;

			// A reference that already resolves to a declaration needs nothing created.
			if (CodeHelper.HasDeclaration(activeRef))
				return false;
			return true;
		}
		/// <summary>
		/// Called by IsValidReference, could be used elsewhere.
		/// </summary>
		/// <param name="activeRef"></param>
		/// <returns></returns>
		bool IsValidReferenceName(LanguageElement activeRef)
		{
			if (activeRef == null)
				return false;

			string resolvedName = activeRef.Name;
			// Keywords can never name a new type or member.
			if (SolriNex.Language.IsKeyword(resolvedName))
				return false;
			return true;
		}
		/// <summary>
		/// Called by IsValidReference, could be used elsewhere
		/// </summary>
		/// <param name="activeRef"></param>
		/// <param name="isTypeDeclared"></param>
		/// <returns></returns>
		bool IsValidReferenceParent(LanguageElement activeRef, bool isTypeDeclared)
		{
			if (activeRef == null)
				return false;

			LanguageElement parent = activeRef.Parent;
			if (parent == null)
				return false;

			// References used as ref or out arguments, inside namespace references, or directly
			// under an If are refused.
			if (parent is ArgumentDirectionExpression)
				return false;
			if (parent is NamespaceReference)
				return false;
			if (parent is If)
				return false;

			// The delegate and enum element checks pass false and skip the operator test.
			if (isTypeDeclared)
			{
				if (!CanUseTypeInParentExpression(activeRef))
					return false;
			}
			return true;
		}
		/// <summary>
		/// Return true is element is inside either a ConditionalCast or TypeCheck operator,
		/// or no operator.  All other parents are prohibited.
		/// </summary>
		/// <param name="element"></param>
		/// <returns></returns>
		bool CanUseTypeInParentExpression(LanguageElement element)
		{
			// x is Foo and x as Foo are allowed, as is a reference under no operator; a reference
			// under any other operator, such as Foo + 1, is refused.
			OperatorExpression operatorExpression = GetParentOperatorExpression(element);
			if (operatorExpression != null)
			{
				if (operatorExpression is ITypeCheckExpression || operatorExpression is IConditionalTypeCast)
					return true;
			}
			return (operatorExpression == null);
		}
		/// <summary>
		/// Return the parent operator element, or null if not within an operator.
		/// </summary>
		/// <param name="element"></param>
		/// <returns></returns>
		OperatorExpression GetParentOperatorExpression(LanguageElement element)
		{
			// Parentheses are skipped: in (Foo) * 2 the parent of Foo is the parenthesized
			// expression, so the multiplication is found above it.
			if (element.Parent is ParenthesizedExpression)
				return GetParentOperatorExpression(element.Parent);
			else
				return(element.Parent as OperatorExpression);
		}
		/// <summary>
		/// Returns true if the element has arguments.
		/// </summary>
		/// <param name="element"></param>
		/// <returns></returns>
		bool HasConstructorArguments(LanguageElement element)
		{
			// new Foo(a, b) gives true and new Foo() gives false. When the reference is a
			// variable's declared type, the variable's initializer is used only if it creates the
			// same type name: Bar b = new Foo(a) with the reference on Bar gives false.
			TypeReferenceExpression typeRef = element as TypeReferenceExpression;
			if (typeRef == null)
				return false;

			ObjectCreationExpression objectCreation = typeRef.Parent as ObjectCreationExpression;
			if (objectCreation == null)
			{
				InitializedVariable variable = typeRef.GetParent(LanguageElementType.InitializedVariable) as InitializedVariable;
				if (variable != null)
					objectCreation = variable.Expression as ObjectCreationExpression;
				if (objectCreation == null)
					return false;

				if (typeRef.Name != objectCreation.ObjectType.Name)
					return false;
			}
			return objectCreation.ArgumentsCount != 0;
		}
		/// <summary>
		/// Returns true if a marker should be dropped before the code is inserted.
		/// </summary>
		/// <param name="code"></param>
		/// <returns></returns>
		bool ShouldDropMarker(DeclareObject declareObject, string code)
		{
			// Descendant, virtual descendant, implicit implementer, enum and interface always get
			// a marker; other kinds get one only when the generated code contains a caret command.
			bool marker = (code.IndexOf(TextCommands.Caret) >= 0);
			if (declareObject == DeclareObject.Descendant ||
				declareObject == DeclareObject.DescendantVirtual ||
				declareObject == DeclareObject.Implementor ||
				declareObject == DeclareObject.Enum ||
				declareObject == DeclareObject.Interface )
			{
				return true;
			}
			return marker;
		}
		/// <summary>
		/// Returns true if:
		/// 1. There are no items in the UsingList
		/// 2. The current element's NamespaceElement is null
		/// </summary>
		/// <param name="element"></param>
		/// <returns></returns>
		bool ShouldParseBeforeNamespaceReferenceInsert(LanguageElement element)
		{
			// True only when the element lies outside any namespace and its file has a using list
			// with no entries; a null element, file or list gives false.
			if (element == null)
				return false;
			if (element.GetParentNamespace() != null)
				return false;
			SourceFile fileNode = element.FileNode;
			if (fileNode == null)
				return false;
			System.Collections.SortedList usingList = fileNode.UsingList;
			if (usingList == null)
				return false;

			return usingList.Count == 0;
		}
		#endregion
		#region Event Handlers

		#region Declare Class Event Handlers
		private void cpDeclareType_LanguageSupported(LanguageSupportedEventArgs ea)
		{
			// All languages are accepted except ASP languages and JavaScript.
			ea.Handled = true;
			if (CodeHelper.IsAspLanguage(ea.LanguageID))
				ea.Handled = false;
			if (ea.LanguageID == "JavaScript")
				ea.Handled = false;
		}
		private void cpDeclareType_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
		{
			// Passing false lets the class and struct providers refuse names that look like
			// interface names.
			ea.Available = IsDeclareTypeAvailable(ea.Element, false);
		}
		private void cpDeclareType_Apply(object sender, ApplyContentEventArgs ea)
		{
			DeclareTypeElement(ea.TextDocument, ea.Element, DeclareObject.Class);
		}
		#endregion
		#region Declare Struct Event Handlers
		private void cpDeclareStruct_Apply(object sender, DevExpress.Refactor.Core.ApplyRefactoringEventArgs ea)
		{
			DeclareTypeElement(ea.TextDocument, ea.Element, DeclareObject.Struct);
		}
		#endregion
		#region Declare Interface Event Handlers
		private void cpDeclareInterface_CheckAvailability(object sender, DevExpress.Refactor.Core.CheckAvailabilityEventArgs ea)
		{
			ea.Available = IsDeclareTypeAvailable(ea.Element, true);
		}

		private void cpDeclareInterface_Apply(object sender, DevExpress.Refactor.Core.ApplyRefactoringEventArgs ea)
		{
			DeclareTypeElement(ea.TextDocument, ea.Element, DeclareObject.Interface);
		}
		#endregion
		#region Declare Delegate Event Handlers
		/// <summary>
		/// IsDeclareTypeAvailable would reject delegate declarations outright, so this check calls
		/// IsValidTypeReference with the operator test off and then requires the delegate form.
		/// </summary>
		private void cpDeclareDelegate_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
		{
			// Avoid lengthy testing, by leaving out certain tests.
			if (!IsValidTypeReference(ea.Element, false, true, false))
				return;
			if (!IsDelegateDeclaration(ea.Element))
				return;
			// Availability is only set on success; a failed test leaves the event's value as it
			// came in.
			ea.Availability = RefactoringAvailability.Available;
		}

		private void cpDeclareDelegate_Apply(object sender, ApplyContentEventArgs ea)
		{
			DeclareTypeElement(ea.TextDocument, ea.Element, DeclareObject.Delegate);
		}
		#endregion
		#region Declare Descendant Event Handlers

		private void cpDeclareDescendant_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
		{
			// The cast gives null when the element is not a type declaration, and
			// IsDeclareDescendantAvailable then refuses.
			TypeDeclaration activeType = ea.Element as TypeDeclaration;
			ea.Available = IsDeclareDescendantAvailable(activeType, ea.Caret, DeclareObject.Descendant);
		}

		private void cpDeclareDescendant_Apply(object sender, ApplyContentEventArgs ea)
		{
			DeclareTypeElement(ea.TextDocument, ea.Element, DeclareObject.Descendant);
		}
		#endregion
		#region Declare Virtual Descendant Event Handlers

		private void cpDeclareDescendantVirtual_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
		{
			TypeDeclaration activeType = ea.Element as TypeDeclaration;
			ea.Available = IsDeclareDescendantAvailable(activeType, ea.Caret, DeclareObject.DescendantVirtual);
		}

		private void cpDeclareDescendantVirtual_Apply(object sender, ApplyContentEventArgs ea)
		{
			DeclareTypeElement(ea.TextDocument, ea.Element, DeclareObject.DescendantVirtual);
		}
		#endregion
		#region Declare Implementor Event Handlers
		private void cpDeclareImplementor_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
		{
			// Outside C# the display name set in InitializeComponent loses its "(implicit)"
			// suffix; the explicit implementer also runs this handler.
			if (!SolriNex.Language.IsCSharp)
				cpDeclareImplementor.DisplayName = "Create Implementer";
			TypeDeclaration activeType = ea.Element as TypeDeclaration;
			ea.Available = IsDeclareDescendantAvailable(activeType, ea.Caret, DeclareObject.Implementor);
		}

		private void cpDeclareImplementor_Apply(object sender, ApplyContentEventArgs ea)
		{
			DeclareTypeElement(ea.TextDocument, ea.Element, DeclareObject.Implementor);
		}
		#endregion
		#region Declare Base Class Event Handlers
		private void cpCreateBaseClass_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
		{
			TypeDeclaration activeType = ea.Element as TypeDeclaration;
			// Availability is set only when the descendant rules pass and the active language
			// extension supports InheritType, which DeclareTypeElement calls for the ancestor;
			// otherwise the event's value is left unchanged.
			if (IsDeclareDescendantAvailable(activeType, ea.Caret, DeclareObject.BaseClass))
				ea.Available = (SolriNex.Language.ActiveExtension != null && SolriNex.Language.ActiveExtension.SupportsInheritType);
		}

		private void cpCreateBaseClass_Apply(object sender, ApplyContentEventArgs ea)
		{
			DeclareTypeElement(ea.TextDocument, ea.Element, DeclareObject.BaseClass);
		}
		#endregion
		#region Declare Enum Event Handlers
		private void cpDeclareEnum_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
		{
			// Starts unavailable and becomes available only if every test below passes.
			ea.Available = false;

			LanguageElement activeRef = GetActiveReference(ea.Element);
			if (activeRef == null)
				return;

			// Issue only applies to ElementReferenceExpression (and TypeReference)
			if (!(activeRef is ElementReferenceExpression) && !(activeRef is TypeReferenceExpression))
				return;

			// Declare Type
			if (!IsDeclareTypeAvailable(activeRef, false))
				return;

			// An enum cannot be constructed or have its address taken, so these parents refuse it.
			LanguageElement parent = activeRef.Parent;

			// No parents
			if (parent is ObjectCreationExpression)
				return;
			if (parent is AddressOfExpression)
				return;

			// No qualified references (example: MyEnum.Value, not just Value)
			if (activeRef is ElementReferenceExpression)
			{
				// Under a qualified parent, a parent that is not an element reference refuses the
				// reference, and so does one that is itself the qualifier of its own parent.
				if (parent is IHasQualifier)
				{
					ElementReferenceExpression hasQualifier = parent as ElementReferenceExpression;
					if (hasQualifier == null)
						return;
					LanguageElement grandParent = hasQualifier.Parent;
					if (grandParent is IHasQualifier && ((IHasQualifier)grandParent).Qualifier == hasQualifier)
						return;
				}
			}
			// Generic Type can't be Enum
			else if (activeRef is TypeReferenceExpression)
			{
				// A reference with type arguments such as Foo<int> cannot name an enum.
				if (((TypeReferenceExpression)activeRef).TypeArguments.Count > 0)
					return;
			}
			ea.Available = true;
		}

		private void cpDeclareEnum_Apply(object sender, ApplyContentEventArgs ea)
		{
			DeclareTypeElement(ea.TextDocument, ea.Element, DeclareObject.Enum);
		}
		#endregion
		#region Declare Enum Element Event Handlers
		private void cpDeclareEnumElement_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
		{
			ea.Available = false;

			ElementReferenceExpression activeRef = GetActiveReference(ea.Element) as ElementReferenceExpression;
			if (activeRef == null)
				return;

			// A selection must match the reference exactly.
			if (ea.SelectionExists && ea.SelectionRange != activeRef.Range)
				return;

			// All three flags are off: interface-style names are refused, and the single-level and
			// operator tests are skipped.
			if (!IsDeclareTypeAvailable(activeRef, false, false, false))
				return;

			LanguageElement parent = activeRef.Parent;

			// No qualified references (example: MyEnum.Value, not just Value)
			if (parent is IHasQualifier && ((IHasQualifier)parent).Qualifier == activeRef)
				return;

			// Name must be an EnumerationMemberDecl within an Enumeration
			IEnumerationElement element = GetEnumerationDeclaration(activeRef);
			// The enumeration must resolve and live in source rather than a referenced assembly,
			// because Apply edits its file.
			ea.Available = (element != null && !element.InReferencedAssembly);
		}

		private void cpDeclareEnumElement_Apply(object sender, ApplyContentEventArgs ea)
		{
			// The reference and enumeration are looked up again, and nothing happens if either no
			// longer resolves.
			ElementReferenceExpression activeRef = GetActiveReference(ea.Element) as ElementReferenceExpression;
			if (activeRef == null)
				return;

			IEnumerationElement enumElement = GetEnumerationDeclaration(activeRef);
			if (enumElement == null)
				return;

			Enumeration enum_ = enumElement.ToLanguageElement() as Enumeration;
			if (enum_ == null || enum_.FileNode == null)
				return;

			SourcePoint insertionPoint = SourcePoint.Empty;
			string insertion;
			// For enum { Red, Green } in C#, adding Blue inserts a comma, a line break, the caret
			// command and Blue after Green's end. An empty enum instead gets the name and a line
			// break at its code block start.
			int nodeCount = enum_.NodeCount;
			if (nodeCount > 0)
			{
				LanguageElement lastAssignment = enum_.Nodes[nodeCount - 1] as LanguageElement;
				insertion = GetEnumElementSeparator() + "\r\n" +
					TextCommands.Caret + activeRef.Name;
				insertionPoint = lastAssignment.Range.End;
			}
			else
			{
				insertion = TextCommands.Caret + activeRef.Name + "\r\n";
				SolriNex.Language.GetCodeBlockStart(enum_, ref insertionPoint);
			}

			// Groups the marker and the insertion into one undoable action, closed in finally.
			ICompoundAction compoundEditAction = SolriNex.TextBuffers.NewMultiFileCompoundAction(cpDeclareEnumElement.DisplayName, true);
			try
			{
				// The marker goes into the current document before the enum's file is activated,
				// so the user can return to the reference.
				SolriNex.Markers.Drop(ea.TextDocument, ea.TextDocument.ActiveView.Caret.SourcePoint, MarkerStyle.NoDecoration, 0, false, true);
				// The insertion is skipped when the activated file is not a text document.
				TextDocument targetTextDocument = SolriNex.File.Activate(enum_.FileNode.Name) as TextDocument;
				if (targetTextDocument != null)
					SolriNex.TextExpansions.Insert(targetTextDocument, insertionPoint, insertion, false, true);
			}
			finally
			{
				if (compoundEditAction != null)
					compoundEditAction.Close();
			}
		}
		#endregion
		#region Plugin-level Events

		void EventNexus_SolutionParsed(object sender, EventArgs e)
		{
			// From here on the availability checks may run.
			_CanStartRefactoring = true;
		}

		void DeclareTypePlugIn_BeforeClosingSolution()
		{
			// Turns every availability check off until the next parse completes.
			_CanStartRefactoring = false;
		}
		#endregion
		private void cpCreateImplementorExplicit_Apply(object sender, ApplyContentEventArgs ea)
		{
			DeclareTypeElement(ea.TextDocument, ea.Element, DeclareObject.ImplementorExplicit);
		}

		private void cpCreateImplementorExplicit_LanguageSupported(LanguageSupportedEventArgs ea)
		{
			// The explicit implementer is offered only in C#.
			ea.Handled = (ea.LanguageID == "CSharp");
		}

		private void cpDeclareClassWithProperties_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
		{
			// Availability is only set for object creations with arguments; new Foo() leaves the
			// value unchanged.
			if (HasConstructorArguments(ea.Element))
				ea.Available = IsDeclareTypeAvailable(ea.Element, false);
		}

		private void cpDeclareClassWithProperties_Apply(object sender, ApplyContentEventArgs ea)
		{
			DeclareTypeElement(ea.TextDocument, ea.Element, DeclareObject.ClassWithProperties);
		}

		private void cpDeclareClassWithProperties_LanguageSupported(LanguageSupportedEventArgs ea)
		{
			// Class-with-properties is offered only in C#.
			ea.Handled = (ea.LanguageID == "CSharp");
		}
		#endregion
	}
}
