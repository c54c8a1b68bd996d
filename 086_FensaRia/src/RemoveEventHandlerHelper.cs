/*
 * Decides whether an empty private or protected method can be offered for removal as an event
 * handler. IsAvailable runs a chain of filters and returns false at the first one that fails. A
 * method passes only if it has no code and no Handles clause, is referenced exactly once, and that
 * one reference sits inside a += assignment whose handler expression names the method. The handler
 * can be named directly or as the argument of a delegate creation. The other private helpers form
 * a second path: they locate a companion markup or code-behind file in the same project and search
 * its element tree depth first.
 */
using System;
using System.IO;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.PlugInCore;

namespace FensaRia
{
    //------------------------------
    internal class RemoveEventHandlerHelper : ContentAvailabilityHelperBase
    {
        //------------------------------
        private const string STR_Aspx = ".aspx";

        //------------------------------
        public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element)
        {
            // The element must be a method; anything else, including null, is rejected before any
            // lookups run.
            IMethodElement method = element as IMethodElement;
            if (method == null)
                return false;

            // Visibility and modifier checks are plain property reads, so they run before the
            // reference search further down.
            if (!ValidMethodVisibility(method))
                return false;

            if (!ValidMethodAttributes(method))
                return false;

            // A method whose body HasCode reports as non-empty is excluded, so only empty handlers
            // qualify.
            if (HasCode(method, true))
                return false;

            // Methods wired through a Handles clause are rejected; only handlers hooked up by an
            // assignment statement can pass.
            if (method.HandlesExpressions != null && method.HandlesExpressions.Count > 0)
                return false;

            // GetEventReference returns null unless the method has exactly one reference, so a
            // handler attached in two places, or also called directly, fails here.
            IElement reference = GetEventReference(method);
            if (reference == null)
                return false;

            // This overload validates the assignment against the method name, so the single
            // reference must sit in a += whose handler expression is this method.
            IAssignmentStatement assignment = GetEventAssignment(reference, method.Name);
            if (assignment == null)
                return false;

            return true;
        }
        private bool AttributesContainEventHookup(ServerControlElement element, string methodName)
        {
            if (element == null || SolriNex.StrUtil.IsNullOrEmpty(methodName))
                return false;
            return false;
        }
        /// <summary>
        /// Reports true exactly when FindServerControlElement returns a control for the method's
        /// name in the file's markup companion; a null file or method gives false.
        /// </summary>
        private bool CanRemoveEmptyAspxVS2005Handler(ISourceFile file, IMethodElement method)
        {
            if (file == null || method == null)
                return false;
            ServerControlElement element = FindServerControlElement(file, method.Name);
            if (element == null)
                return false;

            return true;
        }
        /// <summary>
        /// Resolves the code-behind path, loads that file through the same project, then searches
        /// it for an empty method named methodName; a missing link anywhere in the chain gives
        /// null.
        /// </summary>
        private IMethodElement FindASPAttributeEventHandler(ISourceFile file, string methodName)
        {
            if (file == null || SolriNex.StrUtil.IsNullOrEmpty(methodName))
                return null;
            string codeBehindDocPath = GetCodeBehindDocumentPath(file);
            if (SolriNex.StrUtil.IsNullOrEmpty(codeBehindDocPath))
                return null;
            ISourceFile codeBehindFile = GetCodeBehindSourceFile(file, codeBehindDocPath);
            if (codeBehindFile == null)
                return null;
            return FindASPAttributeEventHandlerInFile(codeBehindFile, methodName);
        }
        private IMethodElement FindASPAttributeEventHandlerInFile(ISourceFile codeBehindFile, string methodName)
        {
            if (codeBehindFile == null || SolriNex.StrUtil.IsNullOrEmpty(methodName))
                return null;
            return FindASPAttributeEventHandlerInFileInNodes(codeBehindFile.Children, methodName);
        }
        /// <summary>
        /// Depth-first, pre-order search: each node is tested before its children, and the first
        /// match in document order is returned.
        /// </summary>
        private IMethodElement FindASPAttributeEventHandlerInFileInNodes(IElementCollection nodes, string methodName)
        {
            if (nodes == null || nodes.Count == 0 || SolriNex.StrUtil.IsNullOrEmpty(methodName))
                return null;
            for (int i = 0; i < nodes.Count; i++)
            {
                IElement node = nodes[i];
                IMethodElement method = node as IMethodElement;
                // Only an empty method with exactly this name, compared case-sensitively, counts;
                // a same-named method with a body is skipped, and the search still descends into
                // its children.
                if (method != null && method.Name == methodName && !HasCode(method))
                    return method;
                IMethodElement result = FindASPAttributeEventHandlerInFileInNodes(node.Children, methodName);
                if (result != null)
                    return result;
            }
            return null;
        }
        /// <summary>
        /// Follows the same steps as FindASPAttributeEventHandler, but targets the markup file,
        /// whose path GetMarkupDocumentPath derives by removing one extension from the file's name.
        /// </summary>
        private ServerControlElement FindServerControlElement(ISourceFile file, string methodName)
        {
            if (file == null || SolriNex.StrUtil.IsNullOrEmpty(methodName))
                return null;
            string markupDocPath = GetMarkupDocumentPath(file);
            if (SolriNex.StrUtil.IsNullOrEmpty(markupDocPath))
                return null;
            ISourceFile markupFile = GetMarkupSourceFile(file, markupDocPath);
            if (markupFile == null)
                return null;
            return FindServerControlElementInFile(markupFile, methodName);
        }
        private ServerControlElement FindServerControlElementInFile(ISourceFile markupFile, string methodName)
        {
            if (markupFile == null || SolriNex.StrUtil.IsNullOrEmpty(methodName))
                return null;
            return FindServerControlElementInNodes(markupFile.Children, methodName);
        }
        /// <summary>
        /// For each node, checks the node itself first, then recurses into its CodeChildren, then
        /// into its Children; the first hit in that order is returned.
        /// </summary>
        private ServerControlElement FindServerControlElementInNodes(IElementCollection nodes, string methodName)
        {
            if (nodes == null || nodes.Count == 0 || SolriNex.StrUtil.IsNullOrEmpty(methodName))
                return null;
            for (int i = 0; i < nodes.Count; i++)
            {
                IElement node = nodes[i];
                if (node is ServerControlElement)
                    if (AttributesContainEventHookup((ServerControlElement)node, methodName))
                        return (ServerControlElement)node;
                ServerControlElement result = FindServerControlElementInNodes(node.CodeChildren, methodName);
                if (result != null)
                    return result;
                result = FindServerControlElementInNodes(node.Children, methodName);
                if (result != null)
                    return result;
            }
            return null;
        }
        private string GetCodeBehindDocumentPath(ISourceFile file)
        {
            if (file == null)
                return string.Empty;
            string fileName = file.Name;
            IProjectElement project = file.Project;
            if (project == null)
                return string.Empty;
            foreach (SourceFile projectFile in project.GetAllFiles())
            {
                string projectFileName = projectFile.Name;
                string projectFileNameWithExt = Path.GetFileName(projectFileName);
                string projectFileNameWithoutExt = Path.GetFileNameWithoutExtension(projectFileName);
                // Accepts a project file whose last extension is not .aspx but whose name without
                // that extension ends in .aspx, compared case-sensitively. For example,
                // Default.aspx.cs has the stripped name Default.aspx, which matches, while
                // Default.aspx itself is skipped because its full name already ends in .aspx.
                if (!projectFileNameWithExt.EndsWith(STR_Aspx) && projectFileNameWithoutExt.EndsWith(STR_Aspx) && projectFileNameWithoutExt.Length < projectFileNameWithExt.Length)
                    return projectFileName;
            }
            return string.Empty;
        }
        /// <summary>
        /// The path is resolved with the project's FindDiskFile; a file that belongs to no project
        /// gives null.
        /// </summary>
        private ISourceFile GetCodeBehindSourceFile(ISourceFile file, string codeBehindDocPath)
        {
            if (file == null || SolriNex.StrUtil.IsNullOrEmpty(codeBehindDocPath))
                return null;
            IProjectElement project = file.Project;
            if (project == null)
                return null;
            return project.FindDiskFile(codeBehindDocPath);
        }
        private IAssignmentStatement GetEventAssignment(IElement reference)
        {
            return GetEventAssignment(reference, string.Empty, false);
        }
        private IAssignmentStatement GetEventAssignment(IElement reference, string methodName)
        {
            return GetEventAssignment(reference, methodName, true);
        }
        /// <summary>
        /// Walks up from the reference to the nearest enclosing assignment. Without validate, that
        /// assignment is returned as found; with validate, ValidateAssignment must accept it.
        /// </summary>
        private IAssignmentStatement GetEventAssignment(IElement reference, string methodName, bool validate)
        {
            if (reference == null)
                return null;
            IAssignmentStatement assignment = reference.GetParent(LanguageElementType.Assignment) as IAssignmentStatement;
            if (assignment == null)
                return null;
            if (!validate)
                return assignment;
            return ValidateAssignment(assignment, methodName);
        }
        /// <summary>
        /// Picks the constructor argument that names the handler. In C# it is the only argument, as
        /// in new EventHandler(OnClick); in C++ it is the second of exactly two. Any other language
        /// or argument count yields null.
        /// </summary>
        private IExpression GetEventNameExpression(IExpressionCollection arguments)
        {
            if (arguments == null || arguments.Count < 1)
                return null;
            int index = -1;
            if (ParserServices.LanguageService.IsCSharp && arguments.Count == 1)
                index = 0;
            else if (ParserServices.LanguageService.IsCPlusPlus && arguments.Count == 2)
                index = 1;
            if (index == -1)
                return null;
            return arguments[index];
        }
        /// <summary>
        /// FindAllReferences must return exactly one entry; zero or several references give null.
        /// </summary>
        private IElement GetEventReference(IMethodElement method)
        {
            if (method == null)
                return null;
            IElementCollection references = method.FindAllReferences();
            if (references == null || references.Count != 1)
                return null;
            return references[0];
        }
        /// <summary>
        /// Drops only the last extension and keeps the directory, so Site\Default.aspx.cs becomes
        /// Site\Default.aspx.
        /// </summary>
        private string GetMarkupDocumentPath(ISourceFile file)
        {
            if (file == null)
                return string.Empty;
            string fileName = file.Name;
            string path = Path.GetDirectoryName(fileName);
            string name = Path.GetFileNameWithoutExtension(fileName);
            return Path.Combine(path, name);
        }
        private ISourceFile GetMarkupSourceFile(ISourceFile file, string markupDocPath)
        {
            if (file == null || SolriNex.StrUtil.IsNullOrEmpty(markupDocPath))
                return null;
            IProjectElement project = file.Project;
            if (project == null)
                return null;
            return project.FindDiskFile(markupDocPath);
        }
        /// <summary>
        /// Tests the name with its last extension removed, lower-cased, so Default.ASPX.cs counts
        /// just like Default.aspx.cs.
        /// </summary>
        private bool IsAspxSourceFile(ISourceFile file)
        {
            if (file == null)
                return false;
            string fileName = file.Name;
            string name = Path.GetFileNameWithoutExtension(fileName);
            return name.ToLower().EndsWith(STR_Aspx);
        }
        /// <summary>
        /// Accepts only a += assignment, so = and -= are rejected. The handler comes either from a
        /// delegate creation's argument or from a bare element reference on the right side; a null
        /// or empty methodName always rejects.
        /// </summary>
        private IAssignmentStatement ValidateAssignment(IAssignmentStatement assignment, string methodName)
        {
            if (assignment == null || string.IsNullOrEmpty(methodName))
                return null;

            if (assignment.AssignmentOperator != AssignmentOperatorType.PlusEquals)
                return null;

            IExpression eventName = null;

            IExpression expression = assignment.Expression;
            if (expression is IObjectCreationExpression)
                eventName = GetEventNameExpression(((IObjectCreationExpression)expression).Arguments);
            else if (expression is IElementReferenceExpression)
                eventName = expression;
            if (eventName == null)
                return null;
            // The comparison is exact and case-sensitive, so a handler reference that differs from
            // the method name only in case does not match.
            if (eventName.Name != methodName)
                return null;
            return assignment;
        }
        private bool ValidASPEventAttribute(IHtmlAttribute attribute)
        {
            if (attribute == null)
                return false;
            // The attribute name must start with On, case-sensitively, as in OnClick, and its
            // first file's name must end in .aspx in any case.
            string methodName = attribute.Name;
            if (methodName == null || !methodName.StartsWith("On"))
                return false;
            ISourceFile file = attribute.FirstFile;
            if (file == null)
                return false;
            string fileName = file.Name;
            string name = Path.GetFileName(fileName);
            if (!name.ToLower().EndsWith(STR_Aspx))
                return false;
            string markupDocPath = "";
            IMethodElement source = FindASPAttributeEventHandler(attribute.FirstFile, markupDocPath);
            if (source == null)
                return false;
            return true;
        }
        /// <summary>
        /// Accepts only an ordinary, non-generic instance method. Abstract, virtual, override,
        /// sealed, new, static, extern, operators, casts, constructors, destructors and explicit
        /// interface members are all rejected.
        /// </summary>
        private bool ValidMethodAttributes(IMethodElement method)
        {
            if (method == null)
                return false;
            return !method.IsAbstract &&
                    !method.IsActivatedGeneric &&
                    !method.IsClassOperator &&
                    !method.IsConstructor &&
                    !method.IsDestructor &&
                    !method.IsExplicitCast &&
                    !method.IsExplicitInterfaceMember &&
                    !method.IsExtern &&
                    !method.IsGeneric &&
                    !method.IsImplicitCast &&
                    !method.IsNew &&
                    !method.IsOverride &&
                    !method.IsSealed &&
                    !method.IsStatic &&
                    !method.IsVirtual;
        }
        /// <summary>
        /// Only private and protected pass; any other visibility is rejected.
        /// </summary>
        private bool ValidMethodVisibility(IMethodElement method)
        {
            if (method == null)
                return false;
            MemberVisibility visibility = method.Visibility;
            return (visibility == MemberVisibility.Private) || (visibility == MemberVisibility.Protected);
        }
    }
}
