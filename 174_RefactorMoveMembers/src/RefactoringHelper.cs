/*
 * Supports moving type members up to a base class or down to derived types: it decides whether a
 * member and the caret or selection qualify, gathers the source base classes that can receive the
 * member, and fills the menu caption or submenu. It can also sort the members to insert, bring the
 * target type's file forward to place the caret or start a target picker there, and reformat the
 * changed ranges. Both file-activating methods activate the target file before reading the active
 * text view, because that view is only the target file's view after activation.
 */
namespace Refactor_MoveMembers
{
    using System;

    using DevExpress.Refactor.Diagnostics;

    using DevExpress.SolriNex.Core;
    using DevExpress.SolriNex.StructuralParser;
    using DevExpress.SolriNex.PlugInCore;
    using DevExpress.ZenmeRix.TextBuffers;
    using DevExpress.Refactor.Core;

    enum RefactoringType
    {
        PullUp,
        PushDown
    }

    sealed class RefactoringHelper
    {
        /// <summary>
        /// Reuses the buffer already open for the file and opens one only when none exists;
        /// FormatRanges still checks the result for null.
        /// </summary>
        private static ITextBuffer GetFileTextBuffer(string fileName)
        {
            ITextBuffer result = SolriNex.TextBuffers[fileName];
            if (result == null)
            {
                result = SolriNex.TextBuffers.Open(fileName);
            }
            return result;
        }
        public static void FormatRanges(FileSourceRangeCollection ranges)
        {
            if (ranges == null)
            {
                return;
            }
            foreach (FileSourceRange fileRange in ranges)
            {
                string fileName = fileRange.File.Name;
                ITextBuffer textBuffer = GetFileTextBuffer(fileName);
                if (textBuffer != null)
                {
                    SourceRange formatRange = fileRange.Range;
                    formatRange.Start.Line -= 1;
                    if (formatRange.Start.Line < 1)
                    {
                        formatRange.Start.Line = 1;
                    }
                    formatRange.End.Line += 1;
                    if (formatRange.End.Line >= textBuffer.LineCount)
                    {
                        formatRange.End.Line -= 1;
                    }
                    textBuffer.Format(formatRange);
                }
            }
        }

        /// <summary>
        /// Returns an empty collection when the member has no parent type or base-type resolution
        /// yields null, so callers can test Count instead of null.
        /// </summary>
        public static IElementCollection GetBaseTypes(IMemberElement activeMember)
        {
            IElementCollection baseTypes = new IElementCollection();

            ITypeElement parentType = activeMember.ParentType;
            if (parentType == null)
            {
                return baseTypes;
            }
            ITypeElement[] types = ParserServices.SourceTreeResolver.ResolveAllBaseTypes(parentType);
            if (types == null)
            {
                return baseTypes;
            }
            foreach (ITypeElement type in types)
            {
                // Only classes declared in source are kept: interfaces and types from referenced
                // assemblies cannot receive moved code.
                if (!type.InReferencedAssembly && !(type is IInterfaceElement))
                {
                    baseTypes.Add(type);
                }
            }
            return baseTypes;
        }

        /// <summary>
        /// The type member that the element is, or that holds it (locals and parameters are members
        /// of no type and are passed over).
        /// </summary>
        public static Member GetActiveMember(LanguageElement element)
        {
            for (LanguageElement current = element; current != null; current = current.Parent)
            {
                Member member = current as Member;
                // The first element on the walk up whose parent is a type declaration wins, so
                // inside a nested type its own member is returned, not the outer type's member.
                if (member != null && member.Parent is TypeDeclaration)
                {
                    return member;
                }
            }
            return null;
        }
        public static bool IsValidMember(Member activeMember, RefactoringType refactoringType)
        {
            if (activeMember == null)
            {
                return false;
            }
            // Overrides, overloads, hiding members and explicit interface implementations are
            // rejected for both directions.
            if (activeMember.IsOverride || activeMember.IsOverloads || activeMember.IsNew || activeMember.IsExplicitInterfaceMember)
            {
                return false;
            }
            // Pushing down additionally rejects virtual and abstract members, which pulling up
            // allows.
            if (refactoringType == RefactoringType.PushDown)
            {
                if (activeMember.IsVirtual)
                {
                    return false;
                }
                if (activeMember.IsAbstract)
                {
                    return false;
                }
            }

            if (activeMember.Parent is IInterfaceElement)
            {
                return false;
            }
            if (activeMember is IMethodPrototypeElement)
            {
                return false;
            }
            //General refactorings lock
            if (activeMember is Method)
            {
                Method method = (Method)activeMember;
                if (method.IsConstructor)
                {
                    return false;
                }
                if (method.IsDestructor)
                {
                    return false;
                }
                if (method.IsFinalizer)
                {
                    return false;
                }
                if (method.IsMemberFunctionConst)
                {
                    return false;
                }
                if (method.IsMainProcedure())
                {
                    return false;
                }
                if (SourceModelUtils.IsEventHandler(method))
                {
                    return false;
                }
            }
            // Members that implement an interface are rejected last, after the cheaper flag
            // checks.
            if (LiteModelUtils.IsInterfaceImplementedMember(activeMember))
            {
                return false;
            }
            return true;

        }
        public static bool IsValidMemberSelection(Member activeMember, TextViewSelection selection, SourcePoint caret)
        {
            if (activeMember == null || selection == null)
            {
                return false;
            }
            // With a selection, it must cover exactly the member's name; without one, the caret
            // must lie between the member's start and the end of its name, so a caret inside a
            // method body does not qualify.
            if (selection.Exists)
            {
                return selection.LogicalRange == activeMember.NameRange;
            }
            SourceRange range = new SourceRange(activeMember.Range.Start, activeMember.NameRange.End);
            return range.Contains(caret);
        }
        public static void SetupDisplayName(CheckContentAvailabilityEventArgs ea, IElementCollection types, string displayName)
        {
            // With one target the caption names it, such as "Pull Up to: Base"; with zero or
            // several, each type becomes a submenu item and the caption is left as it was.
            int count = types.Count;
            if (count == 1)
            {
                ea.MenuCaption = displayName + " to: " + types[0].Name;
            }
            else
            {
                foreach (IElement type in types)
                {
                    string typeName = type.Name;
                    ea.AddSubMenuItem(typeName);
                }
            }
        }

        public static void SortMembersByType(LanguageElementCollection membersToPut)
        {
            if (membersToPut == null)
            {
                return;
            }
            // A null collection is left alone; otherwise the members are reordered in place by the
            // element-type comparer.
            membersToPut.Sort(new LanguageElementTypeComparer());
        }
        public static void MakeTargetTypeVisible(TypeDeclaration targetType, SourceRange targetPoint)
        {
            if (targetType == null)
            {
                return;
            }
            SourceFile TypeDeclarationSourceFile = targetType.FileNode;
            if (TypeDeclarationSourceFile != null)
            {
                // The active view is read only after activating the type's file, so the caret
                // moves in that file.
                SolriNex.File.Activate(TypeDeclarationSourceFile.Name);
                TextView tv = SolriNex.TextViews.Active;
                if (tv != null)
                {
                    tv.MakeVisible(targetPoint);
                    tv.Caret.MoveTo(targetPoint.Start);
                    // Skips up to 20 whitespace characters after the target start. Once a
                    // non-whitespace character is reached, the remaining passes see the same
                    // character and leave the caret where it is.
                    for (int i = 0; i < 20; i++)
                    {
                        if (Char.IsWhiteSpace(tv.Caret.RightChar))
                        {
                            tv.Caret.MoveRight(1);
                        }
                    }
                }
            }
        }

        public static bool StartTargetPicker(TargetPicker targetPicker, TypeDeclaration targetType)
        {
            if (targetPicker == null)
            {
                // A missing picker or target type is logged with a stack trace; an empty type or a
                // last node that is not a language element returns false silently.
                Log.SendErrorWithStackTrace("TargetPicker is not specified.");
                return false;
            }
            if (targetType == null)
            {
                Log.SendErrorWithStackTrace("TargetType is not found.");
                return false;
            }
            if(targetType.NodeCount == 0)
            {
                return false;
            }
            // The type's last child node is the anchor, so the picker starts at the end of the
            // type's body.
            LanguageElement nodeDeclaration = targetType.Nodes[targetType.NodeCount - 1] as LanguageElement;
            if (nodeDeclaration == null)
            {
                return false;
            }

            string targetSourceFileName = targetType.FileNode.Name;
            // Activating the file first makes the active view the one that holds the anchor node.
            SolriNex.File.Activate(targetSourceFileName);
            targetPicker.Start(SolriNex.TextViews.Active, nodeDeclaration);
            targetPicker.MoveDown(1);
            return true;
        }
    }
}
