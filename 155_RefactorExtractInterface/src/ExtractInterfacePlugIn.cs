/*
 * Supplies two Extract Interface refactorings, each exposed through a RefactoringProvider whose
 * availability, apply and language-support events are wired in InitializeComponent. The first
 * builds the interface itself: CheckAvailability gates it on the caret or selection and on the
 * class having at least one public instance method, property or event not yet matched by a base
 * type. ApplyExtractInterface then builds an Interface from those members, inserts its generated
 * text ahead of the class, makes the class implement it and links the new name with its
 * references. The second provider runs the same check only when the Visual Studio refactoring
 * reports itself available, and applying it hands off to that refactoring.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.Refactor.Core;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix.Constants;

namespace Refactor_ExtractInterface {
  public class ExtractInterfacePlugIn : StandardPlugIn {
    // ZenmeRix-generated code...
    #region InitializePlugIn
    public override void InitializePlugIn() {
      base.InitializePlugIn();
    }
    #endregion
    #region FinalizePlugIn
    public override void FinalizePlugIn() {
      base.FinalizePlugIn();
    }
    #endregion

    #region LoadUserInterfaceText
    // LoadUserInterfaceText - Refreshes all language-dependant user interface elements...
    public void LoadUserInterfaceText(){
      // Replaces the designer strings with localized ones, so it must run after
      // InitializeComponent. The VS provider's DisplayName is not reassigned here and keeps its
      // designer value.
      rpExtractInterface.Description = DevExpress.Refactor.Core.UI.ExtractInterface.Description;
      rpExtractInterface.DisplayName = DevExpress.Refactor.Core.UI.ExtractInterface.Name;

      rpVSExtractInterface.Image = SolriNex.Resources.VisualStudioIcon;
      rpVSExtractInterface.Description 
        = DevExpress.Refactor.Core.UI.ExtractInterface.Description + " " + DevExpress.Refactor.Core.UI.VisualStudioCSRefactoring.Description;
    }
    #endregion 
    #region ExtractInterfacePlugIn
    /// <summary>
    /// InitializeComponent creates the providers before LoadUserInterfaceText writes their text;
    /// reversing the two calls would dereference null fields.
    /// </summary>
    public ExtractInterfacePlugIn() : base() {
      InitializeComponent();
      LoadUserInterfaceText();
    }
    #endregion
    #region InitializeComponent
    /// <summary>
    /// Each provider is created with the components container as its owner and registered with the
    /// host through Register = true.
    /// </summary>
    private DevExpress.Refactor.Core.RefactoringProvider rpExtractInterface;
    private DevExpress.Refactor.Core.RefactoringProvider rpVSExtractInterface;

    private IContainer components = null;

    /// <summary>
    /// The BeginInit and EndInit calls bracket all property and event setup for both providers and
    /// the plug-in itself.
    /// </summary>
    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      ComponentResourceManager resources = new ComponentResourceManager(typeof(ExtractInterfacePlugIn));
      this.rpExtractInterface = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
      this.rpVSExtractInterface = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.rpExtractInterface)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.rpVSExtractInterface)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      // 
      // rpExtractInterface
      // 
      this.rpExtractInterface.ActionHintText = "";
      this.rpExtractInterface.AutoActivate = true;
      this.rpExtractInterface.AutoUndo = true;
      this.rpExtractInterface.Description = "Generates a new interface from the public members of this class.";
      this.rpExtractInterface.Image = ((System.Drawing.Bitmap)(resources.GetObject("rpExtractInterface.Image")));
      this.rpExtractInterface.ImageBackColor = System.Drawing.Color.FromArgb(((byte)(0)), ((byte)(254)), ((byte)(0)));
      this.rpExtractInterface.NeedsSelection = false;
      this.rpExtractInterface.ProviderName = "Extract Interface";
      this.rpExtractInterface.Register = true;
      this.rpExtractInterface.SupportsAsyncMode = false;
      this.rpExtractInterface.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpExtractInterface_LanguageSupported);
      this.rpExtractInterface.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpExtractInterface_Apply);
      this.rpExtractInterface.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpExtractInterface_CheckAvailability);
      // 
      // rpVSExtractInterface
      // 
      this.rpVSExtractInterface.ActionHintText = "";
      this.rpVSExtractInterface.AutoActivate = true;
      this.rpVSExtractInterface.AutoUndo = true;
      this.rpVSExtractInterface.Description = "Generates a new interface from the public members of this class. This C# refactoring is part of Visual Studio.";
      this.rpVSExtractInterface.DisplayName = "Extract Interface";
      this.rpVSExtractInterface.Image = ((System.Drawing.Bitmap)(resources.GetObject("rpVSExtractInterface.Image")));
      this.rpVSExtractInterface.ImageBackColor = System.Drawing.Color.FromArgb(((byte)(0)), ((byte)(254)), ((byte)(0)));
      this.rpVSExtractInterface.NeedsSelection = false;
      this.rpVSExtractInterface.ProviderName = "Extract Interface (VS)";
      this.rpVSExtractInterface.Register = true;
      this.rpVSExtractInterface.SupportsAsyncMode = false;
      this.rpVSExtractInterface.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpVSExtractInterface_LanguageSupported);
      this.rpVSExtractInterface.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpVSExtractInterface_Apply);
      this.rpVSExtractInterface.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpVSExtractInterface_CheckAvailability);
      ((System.ComponentModel.ISupportInitialize)(this.rpExtractInterface)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.rpVSExtractInterface)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
    }
    #endregion

    /// <summary>
    /// Created lazily by the Resolver property and then reused for every signature comparison.
    /// </summary>
    private ISourceTreeResolver _Resolver;

    private bool InterfaceNameExists(LanguageElement start, string name)
    {
        // A name only counts as taken when it resolves to a type or namespace; a member or local
        // with the same name does not block it.
        var declaration = SolriNex.Source.GetDeclaration(start, name); 
        return declaration != null
            && (declaration is ITypeElement || declaration is INamespaceElement);
    }

    /// <summary>
    /// Keeps only the characters the active language accepts after the first character of an
    /// identifier, dropping everything else, so the class name can be reused as an interface name.
    /// Null or empty input is returned unchanged.
    /// </summary>
    private string ClearName(string name)
    {
        if (string.IsNullOrEmpty(name))
            return name;

        var result = string.Empty;
        for (int i = 0, count = name.Length; i < count; i++) {
            char item = name[i];
            if(SolriNex.Language.IsTrailingIdentifierChar(item))
                result += item;
        }
        return result;
    }


    private string GetInterfaceName(string baseName)
    {
        return GetInterfaceName(baseName, 0);
    }

    /// <summary>
    /// For the class name "Customer", number 0 gives "ICustomer" and number 2 gives "ICustomer2";
    /// any number below 1 adds no suffix.
    /// </summary>
    private string GetInterfaceName(string baseName, int number)
    {
        baseName = ClearName(baseName);

        if (number < 1)
            return string.Format("{0}{1}", 'I', baseName);
        else
            return string.Format("{0}{1}{2}", 'I', baseName, number);
    }

    /// <summary>
    /// While the signature resolves from the class's position, the element is renamed with suffixes
    /// 1, 2, 3 and so on. After "ICustomer100" is tried, index reaches 101 and the loop stops,
    /// keeping that name whether or not it is free.
    /// </summary>
    private void MakeInterfaceNameUnique(Interface element, Class targetClass)
    {
        var signature = SourceModelUtils.GetSignaturePart(element);
        int index = 1; 
        while (InterfaceNameExists(targetClass, signature))
        {
          element.Name = GetInterfaceName(targetClass.Name, index++);
          signature = SourceModelUtils.GetSignaturePart(element);
          if (index > 100)
            return;
        }
    }

    /// <summary>
    /// Only plain and overridden methods qualify; every other MethodTypeEnum value is rejected.
    /// </summary>
    private bool IsValidInterfaceMethod(Method method)
    {
        if(method == null)
            return false;

        return method.MethodType == MethodTypeEnum.Default
            || method.MethodType == MethodTypeEnum.Overridden;
    }

    /// <summary>
    /// A member qualifies only if it is public, non-static, and a method, property or event that is
    /// not a constructor, with the method and property rules below also met.
    /// </summary>
    private bool IsValidInterfaceMember(Member member)
    {
        if (member == null)
            return false;

        if (member.Visibility != MemberVisibility.Public)
            return false;

        if(member.IsStatic)
            return false;

        if (!ElementFilters.IsMethod(member) && !ElementFilters.IsProperty(member) && !ElementFilters.IsEvent(member))
            return false;

        if(ElementFilters.IsConstructor(member))
            return false;

        if((member is Method) && !IsValidInterfaceMethod(member as Method))
            return false;

        if((member is Property) && !IsValidInterfaceProperty(member as Property))
            return false;

        return true;
    }

    /// <summary>
    /// A member counts as implemented when its signature matches any member of the given interface
    /// according to SignatureHelper and the shared Resolver.
    /// </summary>
    private bool MemberImplementsInterface(Member member, IInterfaceElement typeElement)
    {
        if(member == null || typeElement == null)
            return false;


        for (int i = typeElement.Members.Count, j = 0; j < i; j++ )
        {
            var elInterface = typeElement.Members[j];
            if(SignatureHelper.SignaturesMatch(Resolver, member as IWithParameters, elInterface as IWithParameters))
                return true;
        }

        return false;
    }

    /// <summary>
    /// A member with an explicit implements list counts as implemented at once. Otherwise each base
    /// type is tried; one that is not an interface becomes null in the cast and is rejected by the
    /// overload above.
    /// </summary>
    private bool MemberImplementsInterface(Member member, ITypeElement[] typeElements)
    {
        if(member == null)
            return false;

        if(member.ImplementsCount > 0)
            return true;

        if(typeElements == null)
            return false;

        for (int i = typeElements.Length, j = 0; j < i; j++ )
        {
            if(MemberImplementsInterface(member, typeElements[j] as IInterfaceElement))
                return true;
        }


        return false;
    }

    /// <summary>
    /// Looks the type up again by full name in its own project, so the result is the project's
    /// element rather than the one passed in. Null comes back when there is no type, no project or
    /// no match.
    /// </summary>
    private ITypeElement GetTypeElementFromCache(ITypeElement type)
    {
        if (type == null)
            return null;

        var project = type.Project;
        if (project == null)
            return null;

        return project.FindElementByFullName(type.FullName) as ITypeElement;
    }

    /// <summary>
    /// Returns true at the first qualifying member not already implemented. Only this class
    /// element's AllMembers are examined, whereas AddValidInterfaceMembers also walks the other
    /// partial declarations.
    /// </summary>
    private bool HasValidInterfaceMembers(Class targetClass)
    {
        if(targetClass == null)
            return false;

        var fromClassElement = GetTypeElementFromCache(targetClass);
        var allInterfaces = SolriNex.Source.GetAllBaseTypes(fromClassElement);
        foreach (Member member in targetClass.AllMembers)
        {
            if(IsValidInterfaceMember(member))
            {
                if(!MemberImplementsInterface(member, allInterfaces))
                    return true;
            }        
        }

        return false;
    }

    /// <summary>
    /// True when TypeSearcher finds at least one node in the member that refers to the target
    /// class. A new resolver is made on each call.
    /// </summary>
    private bool HasTypeUsage(Member member, Class targetClass)
    {
        if(member == null || targetClass == null)
            return false;

        var resolver = new SourceTreeResolver();
        var searcher = new TypeSearcher(resolver);
        var nodes = searcher.Search(member, targetClass);

        return nodes != null && nodes.Count > 0;
    }

    private void AddValidInterfaceMembers(Interface newInterface, Class targetClass)
    {
        if (targetClass == null)
            return;

        // For a partial class, every partial declaration restored from the project element that is
        // a Class contributes members; otherwise only the active class does.
        var fromClassElement = GetTypeElementFromCache(targetClass);

        var classList = new List<Class>();
        if (fromClassElement != null && fromClassElement.IsPartial)
        {
          LanguageElementCollection elementCollection = LanguageElementRestorer.ConvertToLanguageElements(fromClassElement);
          foreach (LanguageElement partialElement in elementCollection)
          {
            var partialClass = partialElement as Class;
            if(partialClass != null)
              classList.Add(partialClass);
          }
        }
        else
          classList.Add(targetClass);

        
        var allInterfaces = SolriNex.Source.GetAllBaseTypes(fromClassElement);
        foreach (var debugClass in classList)
            foreach (Member member in debugClass.AllMembers)
            {
                if (IsValidInterfaceMember(member))
                {
                    if(!MemberImplementsInterface(member, allInterfaces))
                    {
                        // In languages with a serial member order, members that refer to the class
                        // itself are left out of the interface.
                        if(SolriNex.Language.HasSerialMembersOrder())
                        {
                            if(HasTypeUsage(member, targetClass))
                                continue;                            
                        }
                        
                        // The clone is trimmed before use: properties lose accessors that fail the
                        // visibility rule, and events lose their initializer.
                        var result = (Member)member.Clone();
                        if(result is Property)
                            PreparePropertyClone(result as Property);
                        if(result is Event)
                            (result as Event).ClearInitializer();
                        
                        // The member is added only when ProcessInnerTypes succeeds, and its doc
                        // comment is cloned so the original stays with the class.
                        if(MemberHelper.ProcessInnerTypes(member, result))
                        {
                            newInterface.AddNode(result);
                            if(member.DocComment != null)
                            {
                                var comment = member.DocComment.Clone() as SupportElement;
                                result.AddSupportElement(comment);
                            }
                        }
                    }
                }
            }
    }

    /// <summary>
    /// Matches by name only: any type reference expression in the scope whose name equals the
    /// parameter's name counts as a use.
    /// </summary>
    private bool ParameterIsUsedBy(DevExpress.SolriNex.StructuralParser.CodeElement scope, TypeParameter param)
    {
        if(param == null)
            return false;

        foreach (var expr in scope.AllExpressions)
        {
            var typeRef = expr as TypeReferenceExpression;
            if(typeRef != null && typeRef.Name == param.Name)
                return true;
        }
        return false;
    }

    private void SetGenericModifier(Interface element, GenericModifier generic)
    {
        if(generic == null)
            return;

        var count = generic.TypeParameters.Count;
        // Walks backwards so removing a parameter does not shift the ones not yet visited. For a
        // class Foo<T, U> whose extracted members use only T, U is removed and the interface
        // becomes generic in T alone; if none is used, no modifier is set.
        for (int i = count-1; i >= 0; i--)
        {
            var param = generic.TypeParameters[i];
            if(!ParameterIsUsedBy(element, param))
                generic.RemoveDetailNode(param);
        }

        count = generic.TypeParameters.Count;
        if(count > 0)
            element.SetGenericModifier(generic);
    }

    private Interface BuildInterfaceFromClass(Class targetClass, out TemplateModifier templateModifier)
    {
        templateModifier = null;

        if (targetClass == null)
            return null;

        // Ends up as "I" plus the cleaned class name; uniqueness is handled at the end of this
        // method.
        string name = GetInterfaceName(targetClass.Name);
        var builder = SolriNex.Language.GetActiveElementBuilder();
        var newInterface = builder.BuildInterface(name);

        // For a native C++ class the builder's interface is discarded and a plain Interface with
        // the same name is used instead.
        if(IsNativeClass(targetClass))
            newInterface = new Interface(name);


        newInterface.IsDefaultVisibility = targetClass.IsDefaultVisibility;
        newInterface.Visibility = targetClass.Visibility;
        newInterface.IsUnsafe = targetClass.IsUnsafe;

        // Members must be added before the generic modifier is set, because SetGenericModifier
        // keeps only the type parameters those members use.
        AddValidInterfaceMembers(newInterface, targetClass);

        if (targetClass.IsGeneric)
        {
            var generic = targetClass.GenericModifier.Clone() as GenericModifier;
            SetGenericModifier(newInterface, generic);
        }

        // When the class sits inside a template, an empty copy of that template is passed out so
        // the caller can wrap the interface in it.
        if (targetClass.Parent != null && targetClass.Parent is TemplateModifier)
        {
            var template = targetClass.Parent as TemplateModifier;
            templateModifier = template.Clone(ElementCloneOptions.Default) as TemplateModifier;
            templateModifier.Nodes.Clear();
        }

        // Runs last, so the signature it checks is taken from the finished element.
        MakeInterfaceNameUnique(newInterface, targetClass);
        return newInterface;
    }

    /// <summary>
    /// True only in C++, and only when the element type is exactly LanguageElementType.Class.
    /// </summary>
    private bool IsNativeClass(Class activeClass)
    {
        if(activeClass == null)
            return false;

        if (!SolriNex.Language.IsCPlusPlus)
            return false;

        return activeClass.ElementType == LanguageElementType.Class;
    }

    private RefactoringAvailability CheckAvailability(TextView textView, Class activeClass)
    {
        if ((activeClass == null) || (activeClass is Interface))
            return RefactoringAvailability.NotAvailable;

        // If the selection is not inside the class name, the refactoring is offered only when
        // nothing is selected and the caret sits exactly at the start of the class.
        if (!activeClass.NameRange.Contains(textView.Selection.Range))
            if (textView.Selection.Exists || (textView.Caret.SourcePoint != activeClass.Range.Start))
                return RefactoringAvailability.NotAvailable;

        if(!HasValidInterfaceMembers(activeClass))
            return RefactoringAvailability.NotAvailable;

        return RefactoringAvailability.Available;
    }


    private void LinkNames()
    {
        // Reparses first so ActiveInterface reflects the text just inserted.
        SolriNex.Source.ParseIfTextChanged();

        var classInterface = SolriNex.Source.ActiveInterface;
        if(classInterface == null)
            return;

        var parentOfClass = classInterface.Parent;
        // Falls back to the file node when the interface has no parent, so references are searched
        // across the whole file.
        if(parentOfClass == null)
            parentOfClass = SolriNex.Source.ActiveFileNode;

        var searcher = new DevExpress.SolriNex.StructuralParser.ReferenceSearcher();
        var nodes = searcher.FindLiteReferences(parentOfClass, classInterface);

        // With no references found, nothing is linked and the name is not selected.
        if(nodes == null || nodes.Count == 0)
            return;

        // The interface name and the first name range of each reference form one linked list, so
        // editing any of them renames all of them.
        var identifiers = SolriNex.LinkedIdentifiers.ActiveStorage.NewList();
        identifiers.Add(classInterface.NameRange);
        for (var i = 0; i < nodes.Count; i++)
        {
            if(nodes[i].NameRanges.Count > 0)
                identifiers.Add((SourceRange)nodes[i].NameRanges[0]);
        }
        identifiers.Invalidate();

        var textView = SolriNex.TextViews.Active;
        if(textView != null)
            textView.Selection.Set(classInterface.NameRange);
    }

    private void ApplyExtractInterface(TextDocument textDocument, ExpansionBuilder builder, Class activeClass)
    {
        if (activeClass == null)
            return;

        TemplateModifier modifier;
        var newInterface = BuildInterfaceFromClass(activeClass, out modifier);

        if (newInterface == null)
            return;

        // The caret command comes first, so the caret ends up at the start of the inserted
        // interface.
        builder.AddText(TextCommands.Caret);

        SourcePoint insertionPoint;

        // With a template, the interface is generated inside it and inserted ahead of the
        // template; otherwise it goes directly before the class.
        if (modifier != null)
        {
            modifier.AddNode(newInterface);
            insertionPoint = activeClass.Parent.GetFullBlockRange().Start;
            builder.AddText(SolriNex.Language.GenerateElement(modifier));
        }
        else
        {
            insertionPoint = activeClass.GetFullBlockRange().Start;
            builder.AddText(SolriNex.Language.GenerateElement(newInterface));
        }

        // Binding lets the insertion point follow the edit made by ImplementInteface before the
        // expansion is inserted; the finally block removes the binding even if a step throws.
        insertionPoint.BindToCode(textDocument);
        try
        {
            SolriNex.Source.ImplementInteface(activeClass, newInterface);
            builder.Expand(textDocument, insertionPoint);
            LinkNames();
        }
        finally
        {
            insertionPoint.RemoveBinding();
        }
    }


        private void rpExtractInterface_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
    {
      ea.Availability = CheckAvailability(ea.TextView, SolriNex.Source.ActiveClassInterfaceOrStruct as Class);
    }
    
    private void rpExtractInterface_Apply(object sender, ApplyRefactoringEventArgs ea)
    {
      ApplyExtractInterface(ea.TextDocument, ea.NewExpansionBuilder(), SolriNex.Source.ActiveClassInterfaceOrStruct as Class);
    }

    /// <summary>
    /// Creates one SourceTreeResolver on first use and returns the same instance on later calls.
    /// </summary>
    private DevExpress.SolriNex.StructuralParser.ISourceTreeResolver Resolver
    {
        get
        {
            if(_Resolver == null)
                _Resolver = new SourceTreeResolver();
            return _Resolver;
        }
    }

    /// <summary>
    /// When the Visual Studio refactoring is not available, the handler returns without setting
    /// Availability.
    /// </summary>
    private void rpVSExtractInterface_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
    {
        var refactoring = new VSRefactorExtractInterface(); 
        if(!refactoring.IsAvailable())
            return;

        var args = (CheckAvailabilityEventArgs)ea;
        args.Availability = CheckAvailability(args.TextView, SolriNex.Source.ActiveClassInterfaceOrStruct as Class);
    }


    /// <summary>
    /// Applying does no work of its own and runs the Visual Studio refactoring.
    /// </summary>
    private void rpVSExtractInterface_Apply(object sender, ApplyContentEventArgs ea)
    {
      var refactoring = new VSRefactorExtractInterface();
      refactoring.Execute();
    }

    /// <summary>
    /// A property qualifies when at least one of its accessors passes the visibility rule.
    /// </summary>
    private bool IsValidInterfaceProperty(Property property)
    {
        if(property == null)
            return false;

        return CheckAccessorVisibilty(property.Setter) || CheckAccessorVisibilty(property.Getter);
    }



    /// <summary>
    /// A missing accessor fails; an existing one passes when its visibility is Public or Illegal.
    /// </summary>
    private bool CheckAccessorVisibilty(PropertyAccessor accessor)
    {
      if(accessor == null)
        return false;
      return accessor.Visibility == MemberVisibility.Public || accessor.Visibility == MemberVisibility.Illegal;
    }

    /// <summary>
    /// The accessors that fail the rule are removed from the cloned property, and the original
    /// property keeps them.
    /// </summary>
    private void PreparePropertyClone(Property property)
    {
      if(property == null)
        return;

      if(!CheckAccessorVisibilty(property.Setter))
        property.RemoveNode(property.Setter);

      if(!CheckAccessorVisibilty(property.Getter))
        property.RemoveNode(property.Getter);
    }

    /// <summary>
    /// Support is decided by the product manager from the provider name and the requested language
    /// ID.
    /// </summary>
    private void rpExtractInterface_LanguageSupported(LanguageSupportedEventArgs ea)
    {
      ea.Handled = DevExpress.SolriNex.Common.ProductManager.IsLanguageSupported(this.rpExtractInterface.ProviderName, ea.LanguageID);
    }

    private void rpVSExtractInterface_LanguageSupported(LanguageSupportedEventArgs ea)
    {
      ea.Handled = DevExpress.SolriNex.Common.ProductManager.IsLanguageSupported(this.rpVSExtractInterface.ProviderName, ea.LanguageID);
    }


  }
}
