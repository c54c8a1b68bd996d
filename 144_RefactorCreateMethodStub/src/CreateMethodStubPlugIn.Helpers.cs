using System.Collections;

using DevExpress.SolriNex.StructuralParser;

namespace Refactor_CreateMethodStub
{
  /// <summary>
  /// The helpers Create Method Stub's availability checks and target resolving call beside its main file.
  /// </summary>
  public partial class CreateMethodStubPlugIn
  {
    /// <summary>
    /// Orders the declarations of a partial type by the name of their files.
    /// </summary>
    private class FileNameSorter : IComparer
    {
      public int Compare(object x, object y)
      {
        LanguageElement firstElement = x as LanguageElement;
        LanguageElement secondElement = y as LanguageElement;
        if (firstElement == null || secondElement == null)
          return 0;
        SourceFile firstFile = firstElement.FileNode;
        SourceFile secondFile = secondElement.FileNode;
        if (firstFile == null || secondFile == null)
          return 0;
        return string.Compare(System.IO.Path.GetFileNameWithoutExtension(firstFile.Name), System.IO.Path.GetFileNameWithoutExtension(secondFile.Name));
      }
    }


    /// <summary>
    /// True when the reference is an argument of a call to an existing method, in the place of a parameter of a
    /// delegate type: it names a method handed as a delegate.
    /// </summary>
    private bool IsExistingDelegateMethod(LanguageElement activeReference)
    {
      if (activeReference == null)
        return false;
      LanguageElement parent = activeReference.Parent;
      MethodReferenceExpression method = GetMethodReferenceExpression(parent);
      if (method == null)
        return false;
      return GetDelegateDeclarationFromMember(activeReference, method.Resolve(Resolver), parent) != null;
    }


    /// <summary>
    /// An argument declared as a pin_ptr variable makes the call non-declarable.
    /// </summary>
    private bool IsValidArgumentDeclaration(IElement declaration)
    {
      IHasType hasType = declaration as IHasType;
      if (!(declaration is IBaseVariable) || hasType == null || hasType.Type == null)
        return true;
      string typeName = hasType.Type.Name;
      return typeName == null || typeName.ToLower() != "pin_ptr";
    }


    /// <summary>
    /// The expression whose type is the delegate a reference is handed to: the type of the variable it
    /// initializes, what it is assigned or added to (an event), the event of an AddHandler; null elsewhere.
    /// </summary>
    private Expression GetExpressionToResolveDelegate(LanguageElement expression)
    {
      if (expression is AddressOfExpression && !(expression.Parent is ObjectCreationExpression))
        expression = expression.Parent;
      if (expression is Variable)
        return ((Variable)expression).MemberTypeReference;
      if (expression is Assignment)
        return ((Assignment)expression).LeftSide;
      if (expression is AssignmentExpression)
        return ((AssignmentExpression)expression).LeftSide;
      if (expression is HandlerStatement)
        return ((HandlerStatement)expression).Expression;
      return null;
    }
  }
}
