/*
 * Offers a refactoring that copies a public instance method, property or event of a class or
 * struct into one of that type's base interfaces in the solution. The CheckAvailability handler
 * clears the shared fields, filters the member under the caret, collects candidate interfaces, and
 * either stores the single candidate in _TargetInterface or builds one submenu item per candidate.
 * The Apply handler resolves the chosen interface and runs every edit inside one multi-file
 * compound action and one linked-identifier group. Those edits are: the declaration inserted into
 * the interface, stubs that throw NotImplementedException inserted into the interface's other
 * implementers, and the active member rewritten with an implements reference to the new interface
 * member.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core.Replacement;
using DevExpress.ZenmeRix.Constants;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Diagnostics;
using UI = DevExpress.Refactor.Core.UI;

namespace Refactor_ExtractInterface
{
    public partial class AddToInterfacePlugIn : StandardPlugIn
    {
      // Record any controls created using the component editor.
      // The component editor supports any control that implements the IComponent interface.
      // It uses the value of the ProviderBase.ComponentProperty to obtain an IContainer
      // object from each control on the plug-in.
      // You can also add you own components directly to this container object.
      private CodeProvider rpAddToInterface;

      // Requried designer variable.
      private IContainer components = null;

      #region Private Fields

      /// <summary>
      /// Created on first use by the Resolver property and only used for signature comparison in
      /// MemberImplementsInterface.
      /// </summary>
      private ISourceTreeResolver _Resolver;

      /// <summary>
      /// Cleared on every availability check and set there only when exactly one candidate
      /// interface exists. Apply then overwrites it with the chosen name, because
      /// AddInterfaceMemberImplements reads this field and not a parameter.
      /// </summary>
      private string _TargetInterface;
      /// <summary>
      /// Rebuilt by SetupChangeCollection on each apply. It holds one insertion for the interface
      /// and one for each other implementer, and ApplyChangeCollection applies them all in one
      /// call.
      /// </summary>
      private FileChangeCollection _ChangeCollection;

      #endregion

      #region Constructors

      /// <summary>
      /// InitializeComponent must run first, because LoadUserInterfaceText writes to
      /// rpAddToInterface, which only exists after the designer code creates it.
      /// </summary>
      public AddToInterfacePlugIn()
      {
         // Required by the Component Designer.
         InitializeComponent();
         // Update UI values.
         LoadUserInterfaceText();
      }

      #endregion

      #region UI Methods

      /// <summary>
      /// Replaces the designer's "$"-prefixed placeholder texts with the UI resource strings.
      /// DisplayName is later used as the prefix of the menu caption in SetupDisplayName.
      /// </summary>
      public void LoadUserInterfaceText()
      {
         rpAddToInterface.Description = UI.AddToInterface.Description;
         rpAddToInterface.ActionHintText = UI.AddToInterface.Name;
         rpAddToInterface.DisplayName = UI.AddToInterface.Name;       
      }

      #endregion

      #region PlugIn Overrides

      public override void InitializePlugIn()
      {
         base.InitializePlugIn();
      }

      public override void FinalizePlugIn()
      {
         base.FinalizePlugIn();
      }

      #endregion

      #region Component Designer generated code
      /// <summary>
      /// Required method for Designer support - do not modify
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
         components = new System.ComponentModel.Container();
         this.rpAddToInterface = new CodeProvider(this.components);
         ((System.ComponentModel.ISupportInitialize)(this.rpAddToInterface)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
         // 
         // rpAddToInterface
         // 
         this.rpAddToInterface.ActionHintText = "$Add to Interface";
         this.rpAddToInterface.AutoActivate = true;
         this.rpAddToInterface.AutoUndo = false;
         this.rpAddToInterface.Description = "$Adds this method to the interface.";
         this.rpAddToInterface.ProviderName = "Add to Interface";
         this.rpAddToInterface.Register = true;
         this.rpAddToInterface.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpAddToInterface_CheckAvailability);
         this.rpAddToInterface.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpAddToInterface_Apply);
         ((System.ComponentModel.ISupportInitialize)(this.rpAddToInterface)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
      }
      #endregion

      #region Code Analysis

      /// <summary>
      /// Accepts only members that are public, non-static, not overloaded, not overrides, not
      /// extern, not constructors, and not already implementing anything. Methods must also have a
      /// Function or Void method type. The first failing test returns false.
      /// </summary>
      private bool IsValidMemberElement(Member member)
      {
         if (member == null) return false;
         if (member.Visibility != MemberVisibility.Public)
            return false;
         if (member.IsStatic)
            return false;
         if (member.IsOverloads)
            return false;
         if (member.IsOverride)
            return false;
         if (member.IsExtern)
            return false;
         if (ElementFilters.IsConstructor(member))
            return false;
         if (member is Method && !IsValidMethodType((Method)member))
            return false;
         // A positive count means the member is already bound to some interface member, so it is
         // not offered again.
         if (member.ImplementsCount > 0)
            return false;
         return true;
      }

      /// <summary>
      /// Any MethodType other than Function or Void is rejected.
      /// </summary>
      private bool IsValidMethodType(Method method)
      {
         if (method == null) return false;
         return (method.MethodType == MethodTypeEnum.Function || method.MethodType == MethodTypeEnum.Void);
      }

      /// <summary>
      /// The refactoring is offered only when nothing is selected and the caret lies in the
      /// member's name range or in the range returned by GetStartWordRange for the member.
      /// </summary>
      private bool IsValidSelection(Member member, TextViewSelection selection, SourcePoint caret)
      {
         if (member == null || selection == null) return false;
         if (selection.Exists) return false;
         SourceRange memberNameRange = member.NameRange;
         if (memberNameRange.Contains(caret)) return true;
         if (SolriNex.Source.GetStartWordRange(member).Contains(caret)) return true;
         return false;
      }

      /// <summary>
      /// In C++ structs are rejected. In every other language, any non-null type declaration
      /// passes, structs included.
      /// </summary>
      private bool IsValidTypeDeclaration(TypeDeclaration type)
      {
         if (type == null) return false;
         if (SolriNex.Language.IsCPlusPlus && type.ElementType == LanguageElementType.Struct)
            return false;
         return true;
      }

      /// <summary>
      /// Looks through the interface's descendants in the active solution, skipping the active type
      /// by full name. Returns true when any of them has a member with this name. The match is by
      /// name only, so an overload with different parameters still counts.
      /// </summary>
      private bool MemberExistInDescendants(string memberName, IInterfaceElement interfaceElement)
      {
         if (SolriNex.StrUtil.IsNullOrEmpty(memberName) || interfaceElement == null) return false;

         LanguageElement activeSolution = SolriNex.Source.ActiveSolution;

         ITypeElement[] descendants = interfaceElement.GetDescendants(activeSolution);
         if (descendants == null || descendants.Length == 0) return false;

         ITypeElement activeType = SolriNex.Source.ActiveClassInterfaceStructOrModule;
         if (activeType == null) return false;

         foreach (ITypeElement descendant in descendants)
         {
            if (descendant.FullName == activeType.FullName)
               continue;
            if (MemberExistInTypeElement(descendant, memberName))
               return true;
         }
         return false;
      }

      /// <summary>
      /// A name lookup through FindMember. A null or empty name, or a null type, yields false.
      /// </summary>
      private bool MemberExistInTypeElement(ITypeElement type, string memberName)
      {
         if (SolriNex.StrUtil.IsNullOrEmpty(memberName) || type == null) return false;
         IMemberElement member = type.FindMember(memberName);
         return member != null;
      }

      /// <summary>
      /// Compares the member's signature with each interface member in turn, using the shared
      /// Resolver. The first match returns true.
      /// </summary>
      private bool MemberImplementsInterface(Member member, IInterfaceElement interfaceElement)
      {
         if (member == null || interfaceElement == null) return false;
         int count = interfaceElement.Members.Count;
         for (int i = 0; i < count; i++)
         {
            IMemberElement interfaceMemberElement = interfaceElement.Members[i];
            if (SignatureHelper.SignaturesMatch(Resolver, member as IWithParameters, interfaceMemberElement as IWithParameters))
               return true;
         }
         return false;
      }

      #endregion

      #region Apply

      /// <summary>
      /// With one candidate such as "IShape", the caption becomes "&lt;DisplayName&gt; : IShape"
      /// and the name is stored for Apply. With several, each name is added as a submenu item with
      /// the same text and name, and _TargetInterface stays null, so Apply takes the name of the
      /// selected submenu item instead.
      /// </summary>
      private void SetupDisplayName(CheckAvailabilityEventArgs ea, StringCollection possibleInterfaces)
      {
         if (ea == null || possibleInterfaces == null) return;
         if (possibleInterfaces.Count == 1)
         {
            _TargetInterface = possibleInterfaces[0];
            string displayName = string.Format("{0} : {1}", rpAddToInterface.DisplayName, _TargetInterface);
            ea.MenuCaption = displayName;
            ea.HintCaption = displayName;
         }
         else
         {
            foreach (string possibleInterface in possibleInterfaces)
               ea.AddSubMenuItem(possibleInterface, possibleInterface);
         }
      }

      /// <summary>
      /// Runs the checks in order: member found, caret and selection, member rules, containing
      /// type, then candidate interfaces. The first failure returns NoAvailable. A null result from
      /// GetPossibleInterfaces, which means the member already matches something, is treated the
      /// same as an empty one.
      /// </summary>
      private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea)
      {
         if (ea == null) return RefactoringAvailability.NoAvailable;
         Member activeMember = GetActiveMember(ea.Element);
         if (activeMember == null) return RefactoringAvailability.NoAvailable;
         if (!IsValidSelection(activeMember, ea.TextView.Selection, ea.Caret)) return RefactoringAvailability.NoAvailable;
         if (!IsValidMemberElement(activeMember)) return RefactoringAvailability.NoAvailable;
         TypeDeclaration activeType = GetActiveTypeDeclaration(activeMember);
         if (activeType == null) return RefactoringAvailability.NoAvailable;
         if (!IsValidTypeDeclaration(activeType)) return RefactoringAvailability.NoAvailable;
         StringCollection possibleInterfaces = GetPossibleInterfaces(activeType, activeMember);
         if (possibleInterfaces == null || possibleInterfaces.Count == 0)
            return RefactoringAvailability.NoAvailable;
         SetupDisplayName(ea, possibleInterfaces);
         return RefactoringAvailability.AvailableOnCurrentElement;
      }

      private void AddActiveMemberLinkedIdentifier(SourceRange nameRange)
      {
         if (nameRange.IsEmpty) return;
         SourceFile sourceFile = SolriNex.Source.ActiveSourceFile;
         if (sourceFile == null) return;
         ITextBuffer buffer = GetFileTextBuffer(sourceFile.Name);
         string nameText = buffer.GetText(nameRange);
         SolriNex.LinkedIdentifiers.AddMultiLink(buffer, nameRange, nameText);
      }

      /// <summary>
      /// Registers each range as a multi-link using the text the buffer currently holds at that
      /// range. A null or empty array does nothing.
      /// </summary>
      private void AddLinkedIdentifiers(ITextBuffer buffer, SourceRange[] linkRanges)
      {
         if (buffer == null || linkRanges == null || linkRanges.Length == 0) return;
         SourceRange range;
         string rangeText;
         for (int i = 0; i < linkRanges.Length; i++)
         {
            range = linkRanges[i];
            rangeText = buffer.GetText(range);
            SolriNex.LinkedIdentifiers.AddMultiLink(buffer, range, rangeText);
         }
      }

      /// <summary>
      /// Only the doc comment is copied here. Attributes travel separately through the
      /// support-element text built by GetSupportElementsCode.
      /// </summary>
      private void AddInterfaceMemberComments(Member member, Member clone)
      {
         if (member == null || clone == null) return;
         // Add a copy of the active member's comments if any
         if (member.DocComment != null)
         {
            SupportElement supportElement = member.DocComment.Clone() as SupportElement;
            clone.AddSupportElement(supportElement);
         }
      }

      /// <summary>
      /// Builds the reference as "&lt;target interface&gt;.&lt;name&gt;", with an empty source
      /// range. Callers rename the clone with TextCommands.MultiLink first, so the reference takes
      /// the name in that wrapped form.
      /// </summary>
      private void AddInterfaceMemberImplements(Member clone)
      {
         if (clone == null) return;
         // Add the 'implements' expression
         QualifiedElementReference referenceStart = new QualifiedElementReference(_TargetInterface);
         QualifiedElementReference reference = new QualifiedElementReference(referenceStart, clone.Name, SourceRange.Empty);

         clone.AddImplementsExpression(reference);
      }

      /// <summary>
      /// Replaces every node of the clone. A method gets one throw statement. A property gets
      /// cloned copies of whichever accessors exist, each holding the throw and set to
      /// MemberVisibility.Illegal, so a get-only property gets only a getter. An event matches
      /// neither branch and is left with no nodes.
      /// </summary>
      private void AddInterfaceMemberNodes(Member member, Member clone)
      {
         // Interface member nodes must be stubbed
         Throw theThrow = new Throw();
         // The exception type is named by its short name, which is why DeclareNamespaceReferences
         // later declares System.
         theThrow.Expression = new ObjectCreationExpression(new TypeReferenceExpression("NotImplementedException"));

         clone.RemoveAllNodes();

         if (member is Method)
         {
            clone.AddNode(theThrow);
         }
         else if(member is Property)
         {
            Property activeProperty = member as Property;
            Get getter = activeProperty.Getter;
            Set setter = activeProperty.Setter;

            if (getter != null)
            {
               getter = activeProperty.Getter.Clone() as Get;
               // Illegal is the same accessor visibility that GetActiveMemberNewCode gives the
               // rewritten member's accessors.
               getter.Visibility = MemberVisibility.Illegal;
               getter.RemoveAllNodes();
               getter.AddNode(theThrow);
               clone.AddNode(getter);
            }

            if (setter != null)
            {
               setter = activeProperty.Setter.Clone() as Set;
               setter.Visibility = MemberVisibility.Illegal;
               setter.RemoveAllNodes();
               setter.AddNode(theThrow);
               clone.AddNode(setter);
            }
         }
      }

      private string GetActiveMemberCode(TextDocument document, Member member)
      {
         // Read before the interface and implementer changes are applied, while the member's
         // ranges still hold its text.
         if (document == null || member == null) return string.Empty;
         // The implements reference is added after the MultiLink wrap but before the Caret and
         // BlockAnchor markers go around the name. That way the reference carries the linked name
         // but not the markers, which reach TextExpansions.Insert inside newCode.
         Member clone = member.Clone() as Member;
         clone.Name = TextCommands.MultiLink(clone.Name);
         AddInterfaceMemberImplements(clone);
         clone.Name = TextCommands.Caret + clone.Name + TextCommands.BlockAnchor;
         return GetActiveMemberNewCode(document, clone, member);
      }

      private void ConvertActiveMember(TextDocument document, SourceRange memberRange, string newCode)
      {
         // Runs after the interface and implementer changes have already been applied, so this
         // member's own range is replaced last and the earlier edits in other files are never
         // shifted by it; the range, bound to the document, has followed those in its file.
         memberRange.RemoveAllBindings();
         // Bindings are removed before deleting, and the new code is then expanded at the start of
         // the now-deleted range.
         document.DeleteText(memberRange);
         SolriNex.TextExpansions.Insert(document, memberRange.Start, newCode, false, true);
      }

      private void DeclareNamespaceReferences()
      {
         // Called once per apply, after the member is converted, for the NotImplementedException
         // used in the stubs.
         SolriNex.Source.DeclareNamespaceReference("System");
      }

      private void FormatTextBufferChange(ITextBuffer buffer, SourceRange range)
      {
         if (buffer == null) return;
         SourceRange formatRange = range;
         formatRange.Start.Line -= 1;
         formatRange.End.Line += 1;
         buffer.Format(formatRange);
      }

      /// <summary>
      /// Builds the text that replaces the active member. In C++ the member is made virtual. A
      /// method with a non-blank body keeps that body as verbatim snippet text, while a blank body
      /// leaves the clone's own nodes. A property's accessors get Illegal visibility.
      /// </summary>
      private string GetActiveMemberNewCode(TextDocument document, Member clone, Member member)
      {
         if (document == null || clone == null || member == null) return string.Empty;

         if (SolriNex.Language.IsCPlusPlus)
            clone.IsVirtual = true;

         if (member is Method)
         {
            SourceRange blockCodeRange = member.BlockCodeRange;
            if (!blockCodeRange.IsEmpty)
            {
               // Empty method blocks can be be empty and don't deserve the \r\n at the end
               string bodyCode = document.GetText(blockCodeRange) + "\r\n";
               // A body that is only whitespace falls through, so the clone's generated nodes are
               // used instead of the snippet.
               if (bodyCode.Trim() != string.Empty)
               {
                  clone.RemoveAllNodes();
                  clone.AddNode(new SnippetCodeElement(bodyCode));
               }
            }
         }
         else if (member is Property)
         {
            Property propertyClone = clone as Property;
            if(propertyClone.Setter != null)
               propertyClone.Setter.Visibility = MemberVisibility.Illegal;
            if (propertyClone.Getter != null)
               propertyClone.Getter.Visibility = MemberVisibility.Illegal;
            clone = propertyClone;
         }

         // Generate and return member code
         string code = SolriNex.Language.GenerateElement(clone);

         // The trailing line break is dropped because the text goes back exactly where the
         // member's range was deleted.
         return SolriNex.StrUtil.RemoveLastLineTerminator(code);
      }

      /// <summary>
      /// The method, property or event that is or holds the element.
      /// </summary>
      private Member GetActiveMember(LanguageElement element)
      {
         if (element == null) return null;
         // Returns the element itself when it is a Member, otherwise its enclosing method,
         // property or event.
         return element as Member ?? element.GetParentMethodOrPropertyOrEvent() as Member;
      }

      private TypeDeclaration GetActiveTypeDeclaration(Member member)
      {
         if (member == null) return null;
         // Only a class or struct qualifies, so a member declared inside an interface yields null
         // and the refactoring is not offered.
         TypeDeclaration type = member.GetParentClassInterfaceOrStruct() as TypeDeclaration;
         if (type is Class || type is Struct)
            return type;
         return null;
      }

      /// <summary>
      /// The same member object is generated once per target type. It is temporarily parented to
      /// that type so generation uses the type's context, then detached again. A trailing CRLF is
      /// guaranteed, and the doc-comment and attribute text is placed in front.
      /// </summary>
      private string GetInterfaceMemberCode(TypeDeclaration type, Member interfaceMember, string supportElements)
      {
         if (interfaceMember == null) return string.Empty;
         if (supportElements == null)
            supportElements = string.Empty;

         // Generate and return interface member code w/ support elements
         interfaceMember.SetParent(type);
         string memberCode = SolriNex.Language.GenerateElement(interfaceMember);
         if (!memberCode.EndsWith("\r\n"))
            memberCode += "\r\n";
         interfaceMember.SetParent(null);

         return supportElements + memberCode;
      }

      private Member GetInterfaceMemberElement(Interface @interface, Member member)
      {
         if (@interface == null || member == null) return null;
         Member clone = member.Clone() as Member;
         // If inner types cannot be processed, null is returned and AddToInterface logs an error
         // and stops.
         if (!MemberHelper.ProcessInnerTypes(member, clone)) return null;
         // Short type names in the clone are resolved to full names as needed for the interface's
         // context.
         MemberHelper.ResolveShortTypesToFullTypesIfNeeded(@interface, member, clone);
         // Clone the active member and make certain changes
         if (clone is Event)
            ((Event)clone).ClearInitializer();
         clone.Name = TextCommands.MultiLink(clone.Name);
         // Stubs the body first, then copies comments, then adds the implements reference. The
         // reference uses the name already wrapped by MultiLink on the previous line.
         AddInterfaceMemberNodes(member, clone);
         AddInterfaceMemberComments(member, clone);
         AddInterfaceMemberImplements(clone);

         return clone;
      }

      /// <summary>
      /// Picks where the new member goes in the type. For example, with members Alpha and Delta, a
      /// new Beta goes at the start of Delta's full block, leading comments included. If no name
      /// sorts after it, as with Zeta among Alpha and Beta, it goes at the start of the last
      /// member. A type without members falls back to its first non-comment node or to its code
      /// block start.
      /// </summary>
      private SourcePoint GetInterfaceMemberPoint(TypeDeclaration type, string memberName, ref string interfaceMemberCode)
      {
         if (type == null || memberName == null) return SourcePoint.Empty;

         // With original member gone the member will look to the code that is the first member
         // beyond the memberName argument
         BlockElements blockElements = BlockElements.Code | BlockElements.Comment;
         // Names are compared case-insensitively only when the current language is not case
         // sensitive.
         bool ignoreCase = !SolriNex.Language.IsCaseSensitive;
         LanguageElement lastMember = null;
         foreach (LanguageElement member in type.AllMembers)
         {
            lastMember = member;
            if (string.Compare(member.Name, memberName, ignoreCase) > 0)
               return member.GetFullBlockRange(blockElements).Start;
         }

         // We did not find a member whose name is beyond the member name, last member wins
         if (lastMember != null)
            return lastMember.GetFullBlockRange(blockElements).Start;

         // Well, we didn't find any members, try to get code block start
         SourcePoint result = SourcePoint.Empty;
         SolriNex.Language.GetCodeBlockStart(type, ref result);

         // There are no members, no nodes we insert the member after the code block start
         LanguageElement firsNode = type.NodeCount > 0 ? (LanguageElement)type.Nodes[0] : null;
         if (firsNode != null)
         {
            if (!(firsNode is Comment))
               return firsNode.GetFullBlockRange(blockElements).Start;
            else
            {
               for (int i = 0; i < type.NodeCount; i++)
               {
                  if(!(type.Nodes[i] is Comment) && type.Nodes[i] != null)
                     return ((LanguageElement)type.Nodes[i]).GetFullBlockRange(blockElements).Start;
               }
               return result;
            }
         }

         // Only when the type has no nodes at all is the trailing line terminator removed from the
         // code passed in by reference.
         interfaceMemberCode = SolriNex.StrUtil.RemoveLastLineTerminator(interfaceMemberCode);
         return result;
      }

      /// <summary>
      /// Returns an empty collection for null input or when no base interface qualifies. Returns
      /// null as soon as any interface already matches the member's signature or name, or one of
      /// its other descendants has that name. That stops the whole search, even if other interfaces
      /// would have qualified.
      /// </summary>
      private StringCollection GetPossibleInterfaces(TypeDeclaration activeType, Member member)
      {
         StringCollection result = new StringCollection();
         if (activeType == null || member == null) return result;

         // The type is looked up again by full name in its project before its base types are
         // listed.
         ITypeElement cachedActiveType = GetTypeElementFromCache(activeType);
         // At least one base interface must exist
         ITypeElement[] baseTypes = SolriNex.Source.GetAllBaseTypes(cachedActiveType);
         if (baseTypes == null) return result;

         for (int i = 0; i < baseTypes.Length; i++)
         {
            IInterfaceElement interfaceElement = baseTypes[i] as IInterfaceElement;
            // Interfaces from referenced assemblies are skipped, since they cannot be edited here.
            if (interfaceElement == null || interfaceElement.InReferencedAssembly)
               continue;
            if (MemberImplementsInterface(member, interfaceElement))
               return null;
            if (MemberExistInTypeElement(interfaceElement, member.Name))
               return null;
            if (MemberExistInDescendants(member.Name, interfaceElement))
               return null;
            result.Add(interfaceElement.Name);
         }
         return result;
      }

      /// <summary>
      /// Gathers the doc comment and each attribute section into one element list and generates
      /// them together. This text is placed before every inserted interface member and stub.
      /// </summary>
      private string GetSupportElementsCode(Member member)
      {
         if (member == null) return string.Empty;

         LanguageElement supportElement = null;
         ElementList supportElements = new ElementList();

         // Gather doc comments
         if (member.DocComment != null)
         {
            supportElement = member.DocComment.Clone() as LanguageElement;
            supportElements.AddNode(supportElement);
         }

         // Gather attributes
         for (int i = 0; i < member.AttributeSectionsCount; i++)
         {
            LanguageElement attribute = member.AttributeSections[i] as LanguageElement;
            if (attribute != null)
            {
               supportElement = attribute.Clone() as LanguageElement;
               supportElements.AddNode(supportElement);
            }
         }

         // Generate support elements code (doc comments and/or attributes)
         return SolriNex.Language.GenerateElement(supportElements);
      }

      /// <summary>
      /// A selected submenu item wins; otherwise the single candidate stored during the
      /// availability check is used.
      /// </summary>
      private string GetTargetInterfaceName(SubMenuItem selectedSubMenuItem)
      {
         if (selectedSubMenuItem == null) return _TargetInterface;
         return selectedSubMenuItem.Name;
      }

      /// <summary>
      /// Returns null when the type or its project is missing, or when the project has no type
      /// element with that full name.
      /// </summary>
      private ITypeElement GetTypeElementFromCache(ITypeElement type)
      {
         if (type == null) return null;
         IProjectElement project = type.Project;
         if (project == null) return null;
         return project.FindElementByFullName(type.FullName) as ITypeElement;
      }

      /// <summary>
      /// Walks the ranges returned by ApplyChanges, one entry per changed file. Each entry's Data
      /// may hold the ranges to link, which are linked in that file's buffer before the changed
      /// range is reformatted.
      /// </summary>
      private void SetupLinkedIdentifiers(FileSourceRangeCollection ranges)
      {
         if (ranges == null) return;

         string fileName;
         ITextBuffer buffer;
         SourceRange[] linkRanges;
         foreach (FileSourceRange fileSourceRange in ranges)
         {
            fileName = fileSourceRange.File.Name;
            buffer = GetFileTextBuffer(fileName);
            // A file whose buffer cannot be found or opened is skipped.
            if (buffer == null) continue;
            linkRanges = fileSourceRange.Data as SourceRange[];
            if (ranges == null) continue;
            AddLinkedIdentifiers(buffer, linkRanges);
            FormatTextBufferChange(buffer, fileSourceRange.Range);
         }
      }

      private void AddInterfaceMemberChange(TypeDeclaration type, Member interfaceMember, string supportElements)
      {
         if (type == null || interfaceMember == null) return;

         SourceFile sourceFile = type.FileNode;
         if (sourceFile == null) return;
         string fileName = sourceFile.Name;

         // The code and insertion point are computed per type. The insertion point may also strip
         // the code's last line terminator through the ref argument.
         string interfaceMemberCode = GetInterfaceMemberCode(type, interfaceMember, supportElements);
         SourcePoint interfaceMemberPoint = GetInterfaceMemberPoint(type, interfaceMember.Name, ref interfaceMemberCode);
         // A zero-length range makes the change a pure insertion.
         SourceRange range = new SourceRange(interfaceMemberPoint, interfaceMemberPoint);
         FileChange change = new FileChange(fileName, range, interfaceMemberCode);

         // SetupChangeCollection must have created the collection before any change is added.
         _ChangeCollection.Add(change);
      }

      /// <summary>
      /// Adds a stub to every descendant of the interface in the active solution except the active
      /// type, compared by full name, and except interfaces. These copies keep their implements
      /// reference.
      /// </summary>
      private void AddImplementersChanges(Interface @interface, Member interfaceMember, string supportElements)
      {
         if (@interface == null || interfaceMember == null) return;
         LanguageElement activeSolution = SolriNex.Source.ActiveSolution;
         ITypeElement typeElement = @interface;
         ITypeElement[] descendants = typeElement.GetDescendants(activeSolution);
         if (descendants == null || descendants.Length == 0) return;

         ITypeElement activeType = SolriNex.Source.ActiveClassInterfaceStructOrModule;
         if (activeType == null) return;

         TypeDeclaration type;
         foreach (ITypeElement descendant in descendants)
         {
            type = descendant.ToLanguageElement() as TypeDeclaration;
            if (type == null || type.FullName == activeType.FullName || type is Interface)
               continue;
            
            AddInterfaceMemberChange(type, interfaceMember, supportElements);
         }
      }

      private FileSourceRangeCollection ApplyChangeCollection()
      {
         if (_ChangeCollection == null)
            return null;
         // Every queued insertion across all files is applied in this one call.
         return SolriNex.File.ApplyChanges(_ChangeCollection, false);
      }

      private ITextBuffer GetFileTextBuffer(string fileName)
      {
         // Reuses an open buffer and opens the file only when none is found.
         ITextBuffer buffer = SolriNex.TextBuffers[fileName];
         if (buffer == null)
            buffer = SolriNex.TextBuffers.Open(fileName);
         return buffer;
      }

      /// <summary>
      /// The interface entry is queued before the implementer entries. The interface copy is a
      /// separate clone, so removing its implements expressions leaves the original, which the
      /// implementers still use, unchanged.
      /// </summary>
      private void SetupChangeCollection(Interface @interface, Member interfaceMember, string supportElements)
      {
         if (@interface == null || interfaceMember == null) return;

         _ChangeCollection = new FileChangeCollection();

         // We need to remove 'implements' expressions at this point as they are not
         // applicable to the interface rather to its implementers/inheritors
         Member cloneForInterface = interfaceMember.Clone() as Member;
         foreach (Expression expression in cloneForInterface.ImplementsExpressions)
            cloneForInterface.RemoveImplementsExpression(expression);

         AddInterfaceMemberChange(@interface, cloneForInterface, supportElements);
         AddImplementersChanges(@interface, interfaceMember, supportElements);
      }

      /// <summary>
      /// Order matters. The support text and interface member are built first, then the changes are
      /// queued, and the active member's new code is read before any edit. The member's range is
      /// bound to the document, the queued changes are applied and linked, and only then is the
      /// member replaced and System declared.
      /// </summary>
      private void AddToInterface(TextDocument document, Member member, Interface @interface)
      {
         if (document == null || member == null || @interface == null) return;

         string supportElements = GetSupportElementsCode(member);
         Member interfaceMember = GetInterfaceMemberElement(@interface, member);
         if (interfaceMember == null)
         {
            Log.SendErrorWithStackTrace("Can't generate interface member.");
            return;
         }

         SetupChangeCollection(@interface, interfaceMember, supportElements);
         string memberCode = GetActiveMemberCode(document, member);
         // The range is cloned, so its start remains a usable insertion point even if the document
         // edit changes the member's own range.
         SourceRange memberRange = member.Range.Clone();
         // Binding lets the range follow the inserts that ApplyChangeCollection makes earlier in
         // the same file.
         memberRange.BindToCode(document);
         SetupLinkedIdentifiers(ApplyChangeCollection());

         // Convert the active member into the interface implementation
         ConvertActiveMember(document, memberRange, memberCode);

         // Add namespace declaration(s) if any
         DeclareNamespaceReferences();
      }

      /// <summary>
      /// Each missing input is logged and ends the refactoring before any edit starts.
      /// </summary>
      private void ApplyRefactoring(TextDocument document, Member member, string targetInterface)
      {
         if (document == null)
         {
            Log.SendErrorWithStackTrace("Active TextDocument is null.");
            return;
         }

         if (member == null)
         {
            Log.SendErrorWithStackTrace("Active Member is null");
            return;
         }

         if (SolriNex.StrUtil.IsNullOrEmpty(targetInterface))
         {
            Log.SendErrorWithStackTrace("Target interface name is null or empty.");
            return;
         }

         // The interface is found by name only. If the element does not convert to an Interface,
         // @interface is null and AddToInterface returns without changes.
         IInterfaceElement interfaceElement = SolriNex.Source.FindType(targetInterface) as IInterfaceElement;
         if (interfaceElement == null)
         {
            Log.SendErrorWithStackTrace("Can't find target interface.");
            return;
         }

         Interface @interface = interfaceElement.ToLanguageElement() as Interface;

         // All edits across files are grouped under the provider name. The finally block closes
         // the linked-identifier group and then the action, even when AddToInterface throws.
         ICompoundAction action = SolriNex.TextBuffers.NewMultiFileCompoundAction(rpAddToInterface.ProviderName, true);
         IMultiLidContainerGroup group = SolriNex.LinkedIdentifiers.OpenMultiLidContainerGroup();
         try
         {
            AddToInterface(document, member, @interface);
         }
         finally
         {
            group.Close();
            action.Close();
         }
      }
      #endregion

      #region Fields Management
      /// <summary>
      /// Called at the start of every availability check, so a target left over from an earlier
      /// check cannot carry over.
      /// </summary>
      private void InitializeFields()
      {
         _TargetInterface = null;
         _ChangeCollection = null;
      }

      #endregion

      #region Properties

      private ISourceTreeResolver Resolver
      {
         get
         {
            // Created lazily and then reused for every signature comparison.
            if (_Resolver == null)
               _Resolver = new SourceTreeResolver();
            return _Resolver;
         }
      }

      #endregion

      // Event Handlers
      private void rpAddToInterface_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
      {
         // Clearing first matters, because with several candidates SetupDisplayName does not set
         // _TargetInterface.
         InitializeFields();
         ea.Availability = GetAvailability(ea);
      }

      private void rpAddToInterface_Apply(object sender, ApplyRefactoringEventArgs ea)
      {
         Member activeMember = GetActiveMember(ea.Element);
         // The resolved name is also written back to _TargetInterface, because
         // AddInterfaceMemberImplements reads the field.
         string targetInterface = _TargetInterface = GetTargetInterfaceName(ea.SelectedSubMenuItem);
         ApplyRefactoring(ea.TextDocument, activeMember, targetInterface);
      }
   }
}
