/*
 * Implements the Make Member Non-static refactoring: the availability checks decide whether the
 * static member under the caret can become an instance member, and applying it rewrites every
 * reference in the solution so it goes through an instance, then deletes the static keyword. Each
 * reference passes through GetNewReference, which reuses a matching local, field or parameter,
 * queues a new declaration at the start of the referencing block in _AddedDeclarations, inlines an
 * object creation, or, for native C++, uses one variable per referencing method held in
 * _NativeCppOC. MakeMemberNonStatic gathers these edits, merges those aimed at the same range,
 * applies them in one compound action and then links the renamed identifiers. During preview a
 * paint handler, added in PreparePreview and removed in HidePreview, strikes through the static
 * keyword.
 */
namespace Refactor_Visibilities {
	using System;
	using System.Collections;
  using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using DevExpress.SolriNex.Common;
	using DevExpress.SolriNex.Core;
	using DevExpress.SolriNex.PlugInCore;
	using DevExpress.SolriNex.StructuralParser;
  using DevExpress.ZenmeRix.TextBuffers;
  using DevExpress.Refactor.Core;
  using DevExpress.Refactor.Core.UI;
  using DevExpress.SolriNex.Core.Replacement;
  using DevExpress.Refactor.Diagnostics;
  using CodeAnalysis = DevExpress.SolriNex.StructuralParser.CodeAnalysis;

	/// <summary>
	/// The MakeMethodNonStaticPlugIn represents a plug-in for SolriNex and Refactor! Pro. 
	/// A plug-in consists of a class derived from the StandardPlugIn class that specifies the refactorings 
	/// AND provides SolriNex and Refactor! Pro with information regarding the plug-in itself (e.g. description, 
	/// supported development environments etc.).
	/// </summary>
	public partial class MakeMethodNonStaticPlugIn : StandardPlugIn {
    #region plug-in settings
    public override void InitializePlugIn() {
      base.InitializePlugIn();
      // The provider texts are replaced here with the language-specific strings, so the captions
      // set at design time only stand until the plug-in is initialized.
      LoadUserInterfaceText();
		}

		public override void FinalizePlugIn() {
      base.FinalizePlugIn();
		}

    private void LoadUserInterfaceText() {
      // Basic gets its own wording for the hint, display name and description; every other
      // supported language uses the general strings.
      if (SolriNex.Language.IsBasic) {
        rpMakeNonStatic.ActionHintText = DevExpress.Refactor.Core.UI.MakeMemberNonStatic.ActionHintTextVB;
        rpMakeNonStatic.DisplayName = DevExpress.Refactor.Core.UI.MakeMemberNonStatic.NameVB;
        rpMakeNonStatic.Description = DevExpress.Refactor.Core.UI.MakeMemberNonStatic.DescriptionVB;
      }
      else {
        rpMakeNonStatic.ActionHintText = DevExpress.Refactor.Core.UI.MakeMemberNonStatic.ActionHintText;
        rpMakeNonStatic.DisplayName = DevExpress.Refactor.Core.UI.MakeMemberNonStatic.Name;
        rpMakeNonStatic.Description = DevExpress.Refactor.Core.UI.MakeMemberNonStatic.Description;
      }
    }
    #endregion

    #region validation
    private bool IsActiveLanguageCPP() {
      return SolriNex.Language.Active == "C/C++";
    }

    private bool IsValidSelection(Member member, TextViewSelection selection) {
      if (member == null || selection == null) return false;

      // With no selection the caret alone decides availability. With a selection, it must cover
      // exactly the member name, so a partial or wider selection hides the refactoring.
      if (!selection.Exists) return true;

      return member.NameRange == selection.LogicalRange;
    }

    private bool IsMainMethod(Method method) {
      if (method == null) return false;

      return method.IsMainProcedure();
    }

    private bool IsConstructor(Method method) {
      if (method == null) return false;

      return method.IsConstructor;
    }

    private bool IsInitializedFiledInCpp(Member member) {
      // In C++ a field declared as an initialized variable is refused outright, whatever its other
      // properties.
      if (member == null || !SolriNex.Language.IsCPlusPlus) return false;

      InitializedVariable initVariable = member as InitializedVariable;

      if (initVariable == null) return false;

      return initVariable.IsField;
    }

    private bool HasValidConstructor(TypeDeclaration parentType) {
      if (parentType == null) return false;

      // Only members named like the type and passing the constructor filter are counted, and base
      // types are not searched.
      IMemberElementCollection constructors = parentType.FindMembers(parentType.Name, ElementFilters.Constructor, false);

      // A type with no declared constructors can be instantiated, so it counts as valid.
      if (constructors == null || constructors.Count == 0) return true;

      var hasInvalidConstructor = true;

      // The type is rejected only when every declared constructor is private. For example, one
      // private and one public constructor gives false here, so the method returns true.
      foreach (IMemberElement member in constructors) {
        if (member.Visibility != MemberVisibility.Private) hasInvalidConstructor = false;
      }

      return !hasInvalidConstructor;
    }

    private bool IsReferenceInNonStaticMemberOrType(LanguageElement reference, Member member) {
      if (reference == null) return false;

      TypeDeclaration memberType = member.GetParentClassInterfaceStructOrModule() as TypeDeclaration;
      TypeDeclaration referenceType = reference.GetParentClassInterfaceStructOrModule() as TypeDeclaration;
      Member referenceMethodOrProperty = reference.GetParentMethodOrPropertyOrEvent() as Member;

      // A reference inside a static method other than Main is refused only when that method sits
      // in another type than the member, or in a static type. Inside the member's own type such a
      // call can get a new instance instead.
      if (referenceMethodOrProperty != null && referenceMethodOrProperty.IsStatic && referenceMethodOrProperty is Method &&
        !((Method)referenceMethodOrProperty).IsMainProcedure() && referenceType != null) {
        if ((memberType != null && memberType.FullName != referenceType.FullName) || referenceType.IsStatic) return false;
      }

      // This walks up from the reference through detail nodes, so a reference inside a static
      // field's initializer is refused as well.
      BaseVariable referenceVariable = GetParentBaseVariable(reference);

      // Check if reference is in the field.
      if (referenceVariable != null && referenceVariable.IsStatic) return false;

      if (referenceType != null && referenceType.IsStatic) return false;

      return true;
    }

    private bool HasValidReferences(Member member) {
      if (member == null) return false;

      var refSearcher = new ReferenceSearcher();
      // Searching the whole solution is the most costly check, which is why CanBeNonStatic runs it
      // only after the cheaper ones.
      LanguageElementCollection references = refSearcher.FindReferences(member.Solution, member);

      if (references == null || references.Count == 0) return true;

      // If there are references only in inner fields and types then can't be non-static.
      foreach (LanguageElement reference in references) {
        InitializedVariable parentVariable = reference.GetParent(LanguageElementType.InitializedVariable) as InitializedVariable;

        // A reference inside a field initializer cannot get a local declaration inserted before
        // it, so any such reference blocks the refactoring.
        if (parentVariable != null && parentVariable.IsField) return false;

        if (!IsReferenceInNonStaticMemberOrType(reference, member)) return false;
      }

      return true;
    }

    private bool CanBeNonStatic(Member member) {
      if (member == null) return false;

      // Constructors, abstract or static containing types, Main, DllImport methods and types
      // without a usable constructor are ruled out before the reference search runs.
      if (IsConstructor(member as Method)) return false;

      TypeDeclaration type = member.GetParentClassInterfaceStructOrModule() as TypeDeclaration;
      if (type == null) return false;

      // Can't be generated as non-instance on abstract class or in static class
      if (type.IsAbstract || type.IsStatic) return false;

      // Can't be generated as non-instance for Main in console application.
      if (IsMainMethod(member as Method)) return false;

      // Can't be generated as non-instance for methods with DllImport attribute.
      if (member is Method && ((Method)member).HasDllImportAttribute) return false;

      if (!HasValidConstructor(type)) return false;

      if (!HasValidReferences(member)) return false;

      if (IsInitializedFiledInCpp(member)) return false;

      return true;
    }

    private bool GetAvailability(CheckContentAvailabilityEventArgs ea) {
      if (ea == null) return false;

      // The element under the caret may be the member itself or something inside it;
      // GetActiveMember climbs to the enclosing member.
      Member member = GetActiveMember(ea.Element);

      if (member == null || !member.IsStatic) return false;

      // The caret must lie between the start of the declaration and the end of its name, that is
      // on the modifiers, type or name, and not inside the body.
      var staticRange = new SourceRange(member.Range.Start, member.NameRange.End);

      if (!staticRange.Contains(ea.TextViewCaret.SourcePoint)) return false;

      if (!IsValidSelection(member, ea.TextView.Selection)) return false;

      Method methodMember = member as Method;

      // In C#, operators cannot be instance members, and extern members are refused in every
      // language. The && binds tighter than ||, so the IsCSharp test applies only to the operator
      // case.
      if (methodMember != null && (SolriNex.Language.IsCSharp && methodMember.IsClassOperator || methodMember.IsExtern)) return false;

      return CanBeNonStatic(member);
    }
    #endregion

    #region get elements
    private Member GetActiveMember() {
      // After a member has been moved out of a multi-variable declaration, the caret element no
      // longer points at it. It is then found again by the full name stored in
      // MoveFromMultiDeclaration.
      if (!string.IsNullOrEmpty(_MovedDeclarationFullName)) {
        IElement element = SolriNex.Source.GetDeclaration(SolriNex.Caret.SourcePoint, _MovedDeclarationFullName);

        if (element == null) return null;

        return element.ToLanguageElement() as Member;
      }

      return GetActiveMember(SolriNex.Source.Active);
    }

    private Member GetActiveMember(LanguageElement element) {
      if (element == null) return null;

      Member member = element as Member;

      // Member lookup order is the element itself, then the enclosing method, property or event,
      // then the direct parent.
      if (member == null) member = element.GetParentMethodOrPropertyOrEvent() as Member;
      if (member == null) member = element.Parent as Member;

      return member;
    }

    private ITextBuffer GetTextBuffer(LanguageElement element) {
      if (element == null) return null;

      SourceFile sourceFile = element.FileNode;

      if (sourceFile == null) {
        sourceFile = element as SourceFile;

        if (sourceFile == null) return null;
      }

      string path = sourceFile.Name;
      // The buffer already open for the file is used when there is one; otherwise the file is
      // opened so links can be added to it.
      ITextBuffer textBuffer = SolriNex.TextBuffers[path];

      if (textBuffer == null) textBuffer = SolriNex.TextBuffers.Open(path);

      return textBuffer;
    }

    private Expression GetQualifier(LanguageElement reference) {
      if (reference == null) return null;

      // The cast assumes every reference found implements IHasQualifier. For a qualifier that is
      // itself a method reference, the inner qualifier is returned, so for a reference such as
      // Foo.Bar the type part Foo is used.
      Expression qualifier = ((IHasQualifier)reference).Qualifier;

      if (qualifier == null) return null;

      if (qualifier is IMethodReferenceExpression) qualifier = ((IHasQualifier)qualifier).Qualifier;

      return qualifier;
    }

    private LanguageElement GetKeyFromReference(LanguageElement reference) {
      if (reference == null) return null;

      // Added declarations are keyed by the enclosing method or accessor, or by the type when the
      // reference is outside any method. All references in one method therefore share a single
      // inserted declaration.
      LanguageElement containingElement = reference.GetParentMethodOrAccessor();

      if (containingElement == null) containingElement = reference.GetParentClassInterfaceStructOrModule();

      return containingElement;
    }

    private LanguageElement GetAddedDeclaration(LanguageElement reference) {
      if (reference == null) return null;

      LanguageElement key = GetKeyFromReference(reference);

      if (key == null) return null;

      // This relies on _AddedDeclarations having been created by
      // GetChangesWithoutAddedDeclarations; a missing key gives null.
      return _AddedDeclarations[key] as LanguageElement;
    }

    private void RemoveAddedDeclaration(LanguageElement reference) {
      if (reference == null || _AddedDeclarations == null) return;

      LanguageElement key = GetKeyFromReference(reference);

      if (key == null) return;

      _AddedDeclarations.Remove(key);
    }

    private void PushAddedDeclaration(LanguageElement reference, LanguageElement declaration) {
      if (reference == null || declaration == null || _AddedDeclarations == null) return;

      LanguageElement key = GetKeyFromReference(reference);

      if (key == null) return;

      // Hashtable.Add throws on a duplicate key. GetNewReference reaches this only after
      // GetAddedDeclaration found nothing for the same key, so each key is pushed at most once.
      _AddedDeclarations.Add(key, declaration);
    }
    #endregion 

    #region get expression
    private bool IsElementValidForReference(LanguageElement element, LanguageElement reference, TypeDeclaration parentType) {
      if (element == null || reference == null || parentType == null) return false;

      string memberType = string.Empty;
      var variable = element as InitializedVariable;
      var param = element as Param;

      // Only initialized variables and parameters can qualify; any other element leaves memberType
      // empty and is rejected.
      if (variable != null) memberType = variable.MemberType;
      if (param != null) memberType = param.ParamType;

      if (string.IsNullOrEmpty(memberType)) return false;

      // The member type is not the name of the parent class.
      if (memberType != parentType.Name) {
        // Check for the pointer in C++;
        if (IsActiveLanguageCPP()) {
          // In C++ the last character is dropped before comparing, so a declared type such as Foo*
          // matches the class Foo.
          if (memberType.Substring(0, memberType.Length - 1) != parentType.Name) return false;
        }
        else
          return false;
      }

      // Check the field or param initialization expression. Should not have initialization expressions
      // or there should be an object creation expression.
      if (variable != null && variable.Expression != null && !(variable.Expression is ObjectCreationExpression)) return false;
      // Parameters that belong to a property are not reused.
      if (param != null && param.InsideProperty) return false;

      // A candidate inside the same method or accessor as the reference can always be used,
      // including when both lie outside any method.
      if (element.GetParentMethodOrAccessor() == reference.GetParentMethodOrAccessor()) return true;

      // If it is a field and it has not initialization expression (or object creation expression)
      // it can be used in another method in the same class.
      if (variable != null && variable.IsField && !variable.IsShortInitialize) return true;

      return false;
    }

    private SourceRange GetDeleteRange(LanguageElement element) {
      var deleteRange = new SourceRange(element.Range);

      // The deleted range reaches the start of the next sibling so the line break and indentation
      // go with the element.
      if (element.NextSibling != null) deleteRange.End = element.NextSibling.Range.Start;
      else {
        Method parentMethod = element.Parent as Method;

        if (parentMethod != null) {
          SourcePoint start = parentMethod.BlockEnd.Start;

          if (!start.IsEmpty) {
            deleteRange.End = parentMethod.BlockEnd.Start;

            // For the last statement of a method the range instead ends at the closing brace. When
            // the element is not on the brace's line, its start column is moved to the brace's
            // column.
            if (deleteRange.Start.Line != parentMethod.BlockEnd.End.Line) deleteRange.Start.Offset = parentMethod.BlockEnd.Start.Offset;
          }
        }
      }

      return deleteRange;
    }

    private LanguageElement GetValidDeclaration(LanguageElement reference, FileChangeCollection changes, TypeDeclaration memberParentType, out bool needAddDeclaration) {
      needAddDeclaration = true;

      TypeDeclaration refType = reference.GetParentClassInterfaceStructOrModule() as TypeDeclaration;

      if (refType == null) return null;

      // Candidates are the local declarations collected for the referencing type, and the first
      // one accepted by IsElementValidForReference wins.
      ArrayList declarations = SourceModelUtils.CollectLocalDeclarations(refType);

      for (var i = 0; i < declarations.Count; i++) {
        var item = declarations[i] as LanguageElement;

        if (item != null && IsElementValidForReference(item, reference, memberParentType)) {
          // Check if declaration already exists before the reference.
          if (item.StartsBefore(reference.Range.Start)) needAddDeclaration = false;
          else

          // Delete old declaration.
          {
            changes.Add(new FileChange(item.FileNode.Name, GetDeleteRange(item), string.Empty));
          }

          return item;
        }
      }

      // When nothing matches, needAddDeclaration is left true and the caller builds a new object
      // creation.
      return null;
    }

    private Expression GetExpression(LanguageElement reference, FileChangeCollection changes, TypeDeclaration memberParentType) {
      if (reference == null || changes == null || memberParentType == null) return null;

      bool needAddDeclaration = true;
      LanguageElement declaration = GetValidDeclaration(reference, changes, memberParentType, out needAddDeclaration);

      if (declaration == null) {
        declaration = GetNewObjectCreation(reference, memberParentType);

        var iv = reference.Parent as InitializedVariable;

        // The && binds first: a reference inside a field initializer, or any non-Basic language,
        // gets the creation expression inline. Only Basic references outside field initializers
        // get a named declaration queued for the block start.
        if (iv != null && iv.IsField || !SolriNex.Language.IsBasic) return ((InitializedVariable)declaration).Expression;
      }

      // A clone is queued so the element stored in the table is detached from the source tree.
      // GetChangesAddedDeclarations later turns it into an insertion.
      if (needAddDeclaration) PushAddedDeclaration(reference, declaration.Clone() as LanguageElement);

      return new ElementReferenceExpression(declaration.Name);
    }

    private string GetParamInitialization(Param param) {
      if (param == null) return string.Empty;

      // An out parameter whose first reference is an assignment to that same parameter gets an
      // empty argument text.
      if (param.IsOutParam) {
        ArrayList references = param.References;

        if (references != null && references.Count > 0) {
          var refer = (LanguageElement)references[0];
          var assign = refer.GetParent(LanguageElementType.Assignment) as Assignment;

          if (assign != null && assign.LeftSide != null && assign.Expression != null && assign.LeftSide.Name == param.Name) return string.Empty;
        }
      }

      string typeName = SolriNex.Language.GetFullTypeName(param.MemberType);

      // When the full type name cannot be resolved, the default value is generated from the
      // parameter's type reference instead of from the name.
      string defValue = SolriNex.StrUtil.IsNullOrEmpty(typeName) ? 
        CodeAnalysis.DefaultValueGenerator.GenerateDefaultValueForType(param.MemberTypeReference) : 
        CodeAnalysis.DefaultValueGenerator.GenerateDefaultValueForType(typeName);

      return defValue;
    }

    private ExpressionCollection GetConstructorArguments(TypeDeclaration parentType) {
      ExpressionCollection args = null;
      if (parentType == null) return args;

      IMemberElementCollection constructors = parentType.FindMembers(parentType.Name, ElementFilters.Constructor, false);

      ExpressionCollection arguments = new ExpressionCollection();

      if (constructors != null) {
        LanguageElementCollection actualParams = null;

        foreach (IMemberElement member in constructors) {
          var constructor = member.ToLanguageElement() as Method;

          // The non-private constructor with the fewest parameters is chosen, and ties keep the
          // first one found. For example, constructors (int, string) and (int) lead to a single
          // default int argument.
          if (constructor != null && constructor.Visibility != MemberVisibility.Private)
            if (actualParams == null || actualParams.Count > constructor.Parameters.Count) actualParams = constructor.Parameters;
        }

        if (actualParams != null)
          
          // Fill constructor arguments with default values.
          foreach (Param param in actualParams) arguments.Add(new SnippetExpression(GetParamInitialization(param)));
      }

      // With no usable constructor the result is an empty collection; only a null parentType
      // yields null.
      return arguments;
    }

    private string GetObjectCreationName(LanguageElement target, TypeDeclaration parentType) {
      if (target == null || parentType == null) return string.Empty;

      Expression expr = new MethodReferenceExpression(parentType.Name, SourceRange.Empty);
      string actual = parentType.Name;

      actual = actual = NamingHeuristics.FormatVariableName(expr, actual);

      // The name is made unique inside the enclosing type declaration, so it cannot clash with the
      // type's other members or locals.
      LanguageElement containingElement = target.GetParentTypeDeclaration();

      actual = NameCollision.GetUniqueNameInsideScope(containingElement, actual, SolriNex.Language.IsCaseSensitive);

      return actual;
    }

    private InitializedVariable GetNewObjectCreation(LanguageElement reference, TypeDeclaration memberParentType) {
      InitializedVariable result;

      Expression qualifier = GetQualifier(reference);

      string typeName = string.Empty;

      // A qualified reference keeps its written qualifier text as the type to create; an
      // unqualified one uses the member's declaring type.
      if (qualifier != null) typeName = SolriNex.Language.GenerateElement(qualifier);
      else
        typeName = memberParentType.Name;

      ExpressionCollection arguments = GetConstructorArguments(memberParentType);
      ElementBuilder builder = SolriNex.Language.GetElementBuilder(SolriNex.Language.Active);
      Expression expression = builder.BuildObjectCreationExpression(typeName, arguments);
      var typeReference = new TypeReferenceExpression(typeName);
      ProjectElement project = memberParentType.Project;

      // Managed classes in projects without the old compile syntax get a managed type reference
      // and a managed object creation expression.
      if (memberParentType is ManagedClass && project != null && !project.HasOldSyntaxCompileOptions) {
        typeReference.IsManaged = true;
        expression = builder.BuildManagedObjectCreationExpression(typeName, arguments);
      }

      // In C++ the declared type becomes a pointer to the created type, which is what a heap
      // object creation produces.
      if (IsActiveLanguageCPP()) {
        typeReference.BaseType = new TypeReferenceExpression(typeName);
        typeReference.TypeReferenceType = TypeReferenceType.Pointer;
      }

      // The variable is named by GetObjectCreationName, and IsObjectCreationInit marks that its
      // initializer is the creation expression.
      result = new InitializedVariable(SolriNex.Language.GenerateElement(typeReference), GetObjectCreationName(reference, memberParentType), expression);
      result.IsObjectCreationInit = true;

      return result;
    }
    #endregion

    #region change reference and get file change
    private MethodCallExpression GetMethodCallExpression(ElementBuilder builder, Expression qualifier, string name, ExpressionCollection arguments) {
      MethodCallExpression call = builder.BuildMethodCallExpression(name, arguments);

      // C++ reaches the member through pointer member access on the qualifier; other languages use
      // ordinary member access.
      if (IsActiveLanguageCPP()) {
        call.Qualifier = new PointerMethodReference(qualifier, name, SourceRange.Empty);
      }
      else {
        call.Qualifier = new MethodReferenceExpression(qualifier, name, SourceRange.Empty);
      }

      return call;
    }

    private MethodCall GetMethodCall(ElementBuilder builder, Expression qualifier, string name, ExpressionCollection args) {
      MethodCall call = builder.BuildMethodCall(name, args, qualifier);

      // The builder sets the qualifier first, and in C++ it is replaced with a pointer member
      // reference.
      if (IsActiveLanguageCPP()) call.Qualifier = new PointerMethodReference(qualifier, name, SourceRange.Empty);

      return call;
    }

    private ElementReferenceExpression GetElementReferenceExpression(ElementBuilder builder, Expression qualifier, string name) {
      if (IsActiveLanguageCPP()) return new PointerElementReference(qualifier,name,SourceRange.Empty);

      return builder.BuildQualifiedElementReference(qualifier, name);
    }

    private LanguageElement GetChangedReference(LanguageElement reference, Expression qualifier) {
      if (reference == null) return null;

      LanguageElement result = null;
      ElementBuilder builder = SolriNex.Language.GetElementBuilder(SolriNex.Language.Active);

      if (builder == null) return null;

      // Only method calls, method call expressions and element references are rebuilt. Any other
      // reference kind returns null, and GetFileChange then produces no change for it.
      if (reference is MethodCall) result = GetMethodCall(builder, qualifier, reference.Name, ((MethodCall)reference).Arguments);
      if (reference is MethodCallExpression) result = GetMethodCallExpression(builder, qualifier, reference.Name, ((MethodCallExpression)reference).Arguments);
      if (reference is ElementReferenceExpression) result = GetElementReferenceExpression(builder, qualifier, reference.Name);

      return result;
    }

    private BaseVariable GetParentBaseVariable(LanguageElement reference) {
      if (reference == null) return null;

      BaseVariable parentVariable = null;

      // The walk continues only while the current node is a detail node, so it stops at the first
      // statement-level element without finding a variable.
      while (parentVariable == null && reference != null && reference.IsDetailNode) {
        parentVariable = reference.Parent as BaseVariable;
        reference = reference.Parent;
      }

      return parentVariable;
    }

    private bool IsParentField(LanguageElement reference) {
      if (reference == null) return false;

      BaseVariable parentVariable = GetParentBaseVariable(reference);

      if (parentVariable == null) return false;

      return parentVariable.IsField;
    }

    private bool IsEqualLocation(LanguageElement reference, TypeDeclaration memberParentType) {
      if (reference == null || memberParentType == null) return false;

      TypeDeclaration type = reference.GetParentClassInterfaceStructOrModule() as TypeDeclaration;

      if (type == null) return false;

      // Location compares the types' full locations, so this is true only when the reference lies
      // in the member's own declaring type.
      return type.Location == memberParentType.Location;
    }

    private bool IsInDescendants(LanguageElement reference, ITypeElement memberParentType) {
      if (reference == null || memberParentType == null) return false;

      ITypeElement referenceParentType = reference.GetParentClassInterfaceStructOrModule() as ITypeElement;

      if (referenceParentType == null) return false;

      // Descendants are searched recursively, so a reference in a derived type at any depth counts
      // as inheriting the member.
      ITypeElement[] parentDescendants = memberParentType.GetDescendants();

      if (parentDescendants == null) return false;

      foreach (ITypeElement parentDescendant in parentDescendants) {
        if (referenceParentType.FullName == parentDescendant.FullName) return true;

        if (IsInDescendants(reference, parentDescendant)) return true;
      }

      return false;
    }

    private bool NeedObjectCreation(LanguageElement reference, TypeDeclaration memberParentType) {
      if (reference == null || memberParentType == null) return false;

      // Basic always gets an instance expression, even inside the declaring type.
      if (SolriNex.Language.IsBasic) return true;

      Member referenceParentMember = reference.GetParentMethodOrPropertyOrEvent() as Member;

      if (IsEqualLocation(reference, memberParentType)) {
        // Check if original method is not static. It's not work in C# 2.0 due to generated refix compile
        // errors.
        if (referenceParentMember != null) {
          // Inside the declaring type, a reference in a non-static member, or outside any member,
          // can call the new instance member directly, so no object is needed.
          if (!referenceParentMember.IsStatic) return false;
        }
        else return false;
      }

      // References in derived types likewise reach the inherited instance member without creating
      // an object.
      if (IsInDescendants(reference, memberParentType)) return false;

      return true;
    }

    private LanguageElement GetNewReference(LanguageElement reference, FileChangeCollection changes, TypeDeclaration memberParentType) {
      if (reference == null || changes == null || memberParentType == null) return null;

      Expression expression = null;
      NativeCppObjectCreation nativeCppObjectCreation = null;
      Member referenceMethod = reference.GetParentMethodOrPropertyOrEvent() as Member;

      // _NativeCppOC exists only for native C++. Each referencing method gets one
      // NativeCppObjectCreation, created on its first reference and reused for the rest, so all
      // calls in that method share one variable.
      if (_NativeCppOC != null && referenceMethod != null && !_NativeCppOC.ContainsKey(referenceMethod)) {
        nativeCppObjectCreation = new NativeCppObjectCreation(referenceMethod, memberParentType.Name);
        _NativeCppOC.Add(referenceMethod, nativeCppObjectCreation);
      }
      else if (_NativeCppOC != null && referenceMethod != null) nativeCppObjectCreation = _NativeCppOC[referenceMethod];

      // The flag is true for every language except Basic.
      bool isBasicOrCpp = !SolriNex.Language.IsBasic;

      if (nativeCppObjectCreation != null) expression = new ElementReferenceExpression(nativeCppObjectCreation.VariableName);
      else {
        // Outside Basic, a reference that is not a detail node, lies in a field initializer, or
        // sits in a static method gets a fresh object creation inline. Other references reuse or
        // create a named declaration.
        if (isBasicOrCpp && (!reference.IsDetailNode || IsParentField(reference) || referenceMethod != null && referenceMethod.IsStatic))
          expression = GetNewObjectCreation(reference, memberParentType).Expression;
        else {
          LanguageElement addedDeclaration = GetAddedDeclaration(reference);

          if (addedDeclaration != null) expression = new ElementReferenceExpression(addedDeclaration.Name);
          else
            expression = GetExpression(reference, changes, memberParentType);
        }
      }

      // When the reference can reach the member without an instance, an inline creation is dropped
      // and the call stays unqualified; any declaration queued for its block is removed too.
      if (!NeedObjectCreation(reference, memberParentType) && expression is ObjectCreationExpression) {
        expression = null;
        RemoveAddedDeclaration(reference);
      }
      else if (IsActiveLanguageCPP() && expression is ObjectCreationExpression) expression = new ParenthesizedExpression(expression);

      return GetChangedReference(reference, expression);
    }

    private FileChange GetFileChange(Member member, LanguageElement reference, FileChangeCollection changes) {
      if (member == null || reference == null || changes == null) return null;

      SourceFile sourceFile = reference.FileNode;

      if (sourceFile == null) return null;

      string path = sourceFile.Name;
      var memberParentType = member.GetParentClassInterfaceStructOrModule() as TypeDeclaration;
      LanguageElement newReference = GetNewReference(reference, changes, memberParentType);

      if (newReference == null) return null;

      string newText = SolriNex.Language.GenerateElement(newReference);
      newText = SolriNex.StrUtil.RemoveLastLineTerminator(newText);

      // The change replaces the reference's whole range with the regenerated text, trimmed of its
      // trailing line terminator so no extra line break is inserted.
      return new FileChange(path, reference.Range, newText);
    }

    private SourceRange GetStaticRangeWithSpace(Member member) {
      if (member == null || member.StaticRange.IsEmpty) return SourceRange.Empty;

      var staticRange = new SourceRange(member.StaticRange);

      // The end is moved one column further so the space after the keyword is removed with it; for
      // example "static int X" becomes "int X".
      staticRange.End.Offset++;

      return staticRange;
    }

    private void MoveFromMultiDeclaration(Member member, FileChangeCollection changes, Variable var) {
      // The location is stored so SetLinks can find the member again after the edits, when it
      // stands as its own declaration.
      _MovedDeclarationFullName = var.Location;

      var newVariable = var.Clone() as Variable;

      newVariable.IsStatic = false;

      // The non-static copy is inserted on a new line right after the last declarator of the list.
      var blockMovedRange = new SourceRange(var.LastVariable.Range.End);
      SourceRange oldVariableRange = var.Range;

      // For the last declarator, the removed range starts one column before the previous
      // declarator's end and runs to this name's end, so the separator goes with it.
      if (var.IsEnd) {
        SourcePoint start = var.PreviousVariable.Range.End;
        SourcePoint end = var.NameRange.End;

        oldVariableRange = new SourceRange(start.Line, start.Offset - 1, end.Line, end.Offset);
      }

      // For the first declarator, the removed range runs from its name to the end of its own
      // range, which leaves the shared type and modifiers to the remaining declarators.
      if (var.IsStart) oldVariableRange = new SourceRange(var.NameRange.Start, var.Range.End);

      string text = Environment.NewLine + SolriNex.Language.GenerateElement(newVariable);

      text = SolriNex.StrUtil.RemoveLastLineTerminator(text);

      changes.Add(new FileChange(member.FileNode.Name, blockMovedRange, text));

      // Delete declarators.
      changes.Add(new FileChange(member.FileNode.Name, oldVariableRange, ""));
    }

    private void RemoveStaticKeyword(Member member, FileChangeCollection changes) {
      // The moved name is cleared first so a value left from an earlier run never redirects
      // GetActiveMember; MoveFromMultiDeclaration sets it again when needed.
      _MovedDeclarationFullName = null;

      if (member == null) return;

      Variable memberVar = member as Variable;

      if (memberVar != null && memberVar.IsInDeclarationList) {
        MoveFromMultiDeclaration(member, changes, memberVar);

        return;
      }

      SourceRange staticRangeWithSpace = GetStaticRangeWithSpace(member);

      // A member with no static range gets no keyword change, though its references are still
      // rewritten.
      if (staticRangeWithSpace.IsEmpty) return;

      changes.Add(new FileChange(member.FileNode.Name, staticRangeWithSpace, string.Empty));
    }

    private void SetupMemberReference(Member member, LanguageElement reference, FileChangeCollection changes) {
      if (member == null || reference == null) return;

      FileChange change = GetFileChange(member, reference, changes);

      if (change != null) changes.Add(change);
    }

    private FileChangeCollection GetChangesWithoutAddedDeclarations(Member member) {
      // The table is created fresh for each run, because GetAddedDeclaration indexes it without a
      // null check while references are processed.
      _AddedDeclarations = new Hashtable();

      var result = new FileChangeCollection();

      var refSearcher = new ReferenceSearcher();
      LanguageElementCollection references = refSearcher.FindReferences(member.Solution, member);

      // Every reference is turned into a change before the keyword is removed, and the later
      // GetChangesAddedDeclarations reads the declarations these calls queue.
      if (references != null && references.Count > 0) foreach (LanguageElement reference in references) {
        SetupMemberReference(member, reference, result);
      }

      RemoveStaticKeyword(member, result);

      return result;
    }

    private FileChangeCollection GetChangesAddedDeclarations() {
      var result = new FileChangeCollection();

      if (_AddedDeclarations == null || _AddedDeclarations.Count == 0) return result;

      IDictionaryEnumerator enumerator = _AddedDeclarations.GetEnumerator();

      while (enumerator.MoveNext()) {
        // Each queued declaration is inserted at the start of its block's code range; keys that
        // are not DelimiterCapableBlock produce no change.
        var key = enumerator.Key as DelimiterCapableBlock;
        if (key != null) {
          LanguageElement value = (LanguageElement)enumerator.Value;
          string newText = SolriNex.Language.GenerateElement(value);

          result.Add(new FileChange(key.FileNode.Name, new SourceRange(key.BlockCodeRange.Start), newText));
        }
      }

      return result;
    }

    private FileChangeCollection GetCombinedChangesIfNeeded(FileChangeCollection changes) {
      var result = new FileChangeCollection();
      var changesAdded = new ArrayList();

      // Changes with the same path and range are merged into one by concatenating their texts in
      // list order, and the later duplicates are skipped. For example, two insertions at one
      // point, A then B, become one insertion of AB.
      for (int i = 0; i < changes.Count; i++) if (!changesAdded.Contains(i)) {
        FileChange change = changes[i];
        string newText = change.Text;

        for (int j = i + 1; j < changes.Count; j++) {
          FileChange changePassed = changes[j];

          if (change.Path == changePassed.Path && change.Range == changePassed.Range) {
            newText = newText + changePassed.Text;
            changesAdded.Add(j);
          }
        }

        result.Add(new FileChange(change.Path, change.Range, newText));
      }

      return result;
    }

    /// <summary>
    /// The order matters: references are rewritten first, which fills _AddedDeclarations;
    /// declaration insertions are then read and placed before the reference changes, so merging
    /// puts a declaration's text ahead of any edit at the same point.
    /// </summary>
    private void MakeMemberNonStatic(TextDocument document, Member member) {
      if (document == null || member == null) return;

      if (SolriNex.Language.IsNativeCPlusPlus) _NativeCppOC = new Dictionary<IElement, NativeCppObjectCreation>();

      FileChangeCollection simpleChanges = GetChangesWithoutAddedDeclarations(member);
      FileChangeCollection declCh = GetChangesAddedDeclarations();

      declCh.AddRange(simpleChanges);

      FileChangeCollection changes = GetCombinedChangesIfNeeded(declCh);

      // Native C++ declarations and deletions are added after merging, so they stay separate
      // changes at the block start and block end of each method.
      if (_NativeCppOC != null) foreach (NativeCppObjectCreation nativeOC in _NativeCppOC.Values) if (nativeOC != null) nativeOC.AddDeclarationAndDeletionChanges(changes);

      // Both tables are cleared before applying, so later calls into this class see no state from
      // this run.
      _AddedDeclarations = null;
      _NativeCppOC = null;

      SolriNex.File.ApplyChanges(changes, true, true);
      // Links are set after the changes are applied, because SetLinks reparses and needs the
      // edited source.
      SetLinks();
    }
    #endregion

    #region apply and links
    private void ApplyRefactoring(TextDocument document, Member member) {
      if (document == null) {
        Log.SendErrorWithStackTrace("Document is null.");
        return;
      }

      if (member == null) {
        Log.SendErrorWithStackTrace("Method is null.");
        return;
      }

      // All edits across files are grouped into one compound action, which the provider does not
      // do itself since AutoUndo is false, and the linked identifiers are grouped the same way.
      ICompoundAction compoundAction = SolriNex.TextBuffers.NewMultiFileCompoundAction(rpMakeNonStatic.DisplayName, true);
      IMultiLidContainerGroup action = SolriNex.LinkedIdentifiers.OpenMultiLidContainerGroup();

      try {
        try {
          MakeMemberNonStatic(document, member);
        }
        catch (Exception ex) {
          Log.SendException(DevExpress.Refactor.Core.UI.MakeMemberNonStatic.Name, ex);
        }
      }
      finally {
        action.Close();
        compoundAction.Close();
      }
    }

    private void SetLinks() {
      // The source is reparsed so that reference search runs on the edited text.
      SolriNex.Source.ParseIfTextChanged();

      Member member = GetActiveMember();

      if (member == null) return;

      int numberOfReferences = LinkReferences(member);

      LinkElement(member, numberOfReferences);
    }

    private int LinkReferences(LanguageElement element) {
      var refSearcher = new ReferenceSearcher();
      LanguageElementCollection refers = refSearcher.FindReferences(element.Solution, element);

      foreach (LanguageElement reference in refers) {
        ITextBuffer textBuffer = GetTextBuffer(reference);

        if (textBuffer != null) SolriNex.LinkedIdentifiers.AddMultiLink(textBuffer, reference.NameRange, reference.Name);
      }

      return refers.Count;
    }

    private void LinkElement(LanguageElement element, int referencesCount) {
      TextView textView = SolriNex.TextViews.Active;

      if (textView == null || element == null) return;

      // With no references, the caret is only moved to the member name and no link is made for it.
      if (referencesCount == 0) {
        textView.Caret.MoveTo(element.NameRange.Start);
        return;
      }

      ITextBuffer textBuffer = GetTextBuffer(element);

      if (textBuffer == null) return;

      SolriNex.LinkedIdentifiers.AddMultiLink(textBuffer, element.NameRange, element.Name);

      // The declaration name joins the same link group as its references and is selected, so
      // typing a new name edits every linked occurrence.
      textView.Selection.Set(element.NameRange.End, element.NameRange.Start);
    }
    #endregion 

    #region preview
    private void InvalidateRectangle(TextView textView, SourceRange range) {
      if (textView == null || range.IsEmpty) return;

      // The rectangle is enlarged by two space widths sideways and one line height up and down on
      // each side, so the strike-through is fully repainted.
      int addToWidth = textView.SpaceWidth * 2;
      int addToHeight = textView.LineHeight;

      Rectangle rectangle = textView.GetRectangleFromRange(range);

      rectangle.Inflate(addToWidth, addToHeight);

      textView.Invalidate(rectangle);
    }
    #endregion

    #region event handlers
    private void rpMakeNonStatic_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
      // Captions are set only when the refactoring is available, with Basic using its own name.
      ea.Available = GetAvailability(ea);

      if (ea.Available) {
        if (SolriNex.Language.IsBasic) {
          ea.MenuCaption = DevExpress.Refactor.Core.UI.MakeMemberNonStatic.NameVB;
          ea.HintCaption = DevExpress.Refactor.Core.UI.MakeMemberNonStatic.NameVB;
        }
        else {
          ea.MenuCaption = DevExpress.Refactor.Core.UI.MakeMemberNonStatic.Name;
          ea.HintCaption = DevExpress.Refactor.Core.UI.MakeMemberNonStatic.Name;
        }
      }
    }

    private void rpMakeNonStatic_LanguageSupported(LanguageSupportedEventArgs ea) {
      // Only C#, Basic and C/C++ are handled; the language ID strings must match these exactly.
      ea.Handled = ea.LanguageID == "CSharp" || ea.LanguageID == "Basic" || ea.LanguageID == "C/C++";
    }

    private void rpMakeNonStatic_Apply(object sender, ApplyContentEventArgs ea) {
      if (sender == null || ea == null) return;

      Member member = GetActiveMember(ea.Element);

      if (member == null) return;

      // The member is resolved from the event's element, the same way the availability check does.
      ApplyRefactoring(ea.TextDocument, member);
    }

    private void rpMakeNonStatic_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
      Member member = GetActiveMember(ea.Element);

      // The range is stored for the paint handler. A member without a static range gives an empty
      // range, and then nothing is painted.
      _PreviewStrikeStaticRange = GetStaticRangeWithSpace(member);
      InvalidateRectangle(ea.TextView, _PreviewStrikeStaticRange);

      // The flag keeps the paint handler from being subscribed twice when the preview is prepared
      // again before it is hidden.
      if (!_HandlingEditorForegroundPaint) {
        _HandlingEditorForegroundPaint = true;
        EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
      }
    }

    private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea) {
      // Painting runs for every editor foreground paint while subscribed, so an empty range simply
      // skips drawing.
      if (_PreviewStrikeStaticRange.IsEmpty) return;

      // The strike-through painter is disposed after each paint, so nothing from it is kept
      // between paints.
      using (StrikeThrough painter = new StrikeThrough()) {
        painter.TextView = ea.TextView;
        painter.FillColor = RefactorColors.StrikeThrough;
        painter.Range = _PreviewStrikeStaticRange;
        painter.Paint(ea.Graphics);
      }
    }

    private void rpMakeNonStatic_HidePreview(object sender, HideContentPreviewEventArgs ea) {
      // Unsubscribing happens only if PreparePreview subscribed, so the flag and the subscription
      // stay in step.
      if (_HandlingEditorForegroundPaint) {
        _HandlingEditorForegroundPaint = false;
        EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
      }

      // Invalidating the same range makes the editor repaint without the strike-through.
      InvalidateRectangle(ea.TextView, _PreviewStrikeStaticRange);
    }
    #endregion
  }
}
