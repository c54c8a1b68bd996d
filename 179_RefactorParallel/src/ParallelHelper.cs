/*
 * Static helpers for making loops parallel: checking that the active project references the
 * parallel extensions assembly, building a lambda, method reference or address-of expression from
 * a method call, and reading the stored preference among those forms. IsLocalReferenceInElement
 * gathers the enclosing method's parameters and its earlier top-level nodes, then tests whether
 * the element refers to any of them. All members depend on the host's active project, document or
 * element builder.
 */
using System;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_Parallel
{
    class ParallelHelper
    {
        private const string STR_UseDelegateAlways = "UseDelegateAlways";
        private const string STR_UseDelegateWhenNeeded = "UseDelegateWhenNeeded";
        private const string STR_UseMethodReferences = "UseMethodReferences";
        private const string STR_MethodAsParameter = "Method As Parameter";


        /// <summary>
        /// True only when the host version check passes and the active project has an assembly
        /// reference with exactly this identity and description; a missing project or reference
        /// list gives false.
        /// </summary>
        public static bool IsInstallParallelExtensions()
        {
            if (!SolriNex.VSSettings.VersionAtLeast(VisualStudioVersion.VS2010))
                return false;

            ProjectElement project = SolriNex.Source.ActiveProject;
            if (project == null)
                return false;

            NodeList References = project.AssemblyReferences;
            if (References == null)
                return false;

            for (int i = 0; i < References.Count; i++)
            {
                AssemblyReference asRef = References[i] as AssemblyReference;
                if (asRef != null)
                {
                    if (asRef.Identity == "System.Threading" && asRef.Description == "Parallel Extensions to the .NET Framework")
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns a new lambda holding one statement. A MethodCall is cloned and cast to
        /// Statement, while any other element is re-parsed from its source text in the active
        /// document. A missing builder or document, or no resulting statement, gives null.
        /// </summary>
        public static Expression GetDelegate(LanguageElement methodCall)
        {
            LambdaExpression lambda = new LambdaExpression();

            Statement statement = null;
            if (methodCall is MethodCall)
            {
                statement = methodCall.Clone() as Statement;
            }
            else
            {
                TextDocument Document = SolriNex.Documents.ActiveTextDocument;
                ElementBuilder builder = SolriNex.Language.GetActiveElementBuilder();
                if (builder == null || Document == null)
                    return null;

                string text = Document.GetText(methodCall.Range);
                statement = builder.BuildStatement(text);
            }
            if (statement == null)
                return null;

            lambda.AddStatement(statement);

            return lambda;
        }

        /// <summary>
        /// Null when the call's qualifier is not a method reference expression; otherwise a new
        /// reference is built from the qualifier's full signature.
        /// </summary>
        public static Expression GetMethodReference(MethodCall methodCall)
        {
            MethodReferenceExpression mrExpression = methodCall.Qualifier as MethodReferenceExpression;
            if (mrExpression == null)
                return null;

            string FullSignature = mrExpression.FullSignature;
            return SolriNex.Language.GetActiveElementBuilder().BuildElementReference(FullSignature);
        }

        public static Expression GetAddressOfExpression(MethodCall methodCall)
        {
            Expression methodRef = GetMethodReference(methodCall);
            return new AddressOfExpression(methodRef);
        }

        /// <summary>
        /// An empty, missing or unrecognized stored value falls back to UseDelegateAlways, and the
        /// matches are exact and case-sensitive.
        /// </summary>
        public static MethodAsParameterType GetMethodAsParameterType()
        {
            string s = SolriNex.Strings.Get(STR_MethodAsParameter, string.Empty);
            if (s == STR_UseDelegateAlways)
                return MethodAsParameterType.UseDelegateAlways;
            if (s == STR_UseDelegateWhenNeeded)
                return MethodAsParameterType.UseDelegateWhenNeeded;
            if (s == STR_UseMethodReferences)
                return MethodAsParameterType.UseMethodReference;

            return MethodAsParameterType.UseDelegateAlways;
        }

        /// <summary>
        /// False outside a method; otherwise the parameters and the top-level nodes before the
        /// element are gathered and searched in one pass.
        /// </summary>
        public static bool IsLocalReferenceInElement(LanguageElement element)
        {
            Method parentMethod = element.GetParentMethod();
            if (parentMethod == null)
                return false;

            LanguageElementCollection decl = new LanguageElementCollection();

            AddParamsMethod(decl, parentMethod);

            AddLocalVariableBeforeLoop(decl, parentMethod, element);

            return FindReferenceInElement(decl, element);
        }

        private static void AddParamsMethod(LanguageElementCollection declarations, Method method)
        {
            LanguageElementCollection parameters = method.Parameters;
            if (parameters == null || parameters.Count == 0)
                return;
            foreach (LanguageElement parameter in parameters)
            {
                if (parameter != null)
                    declarations.Add(parameter);
            }
        }
        /// <summary>
        /// Compares only direct child nodes with the loop, so a loop nested inside, say, an if
        /// block matches none of them and every top-level node is added; otherwise the loop and
        /// everything after it are left out.
        /// </summary>
        private static void AddLocalVariableBeforeLoop(LanguageElementCollection declarations, Method method, LanguageElement loop)
        {
            NodeList nodes = method.Nodes;
            if (nodes == null || nodes.Count == 0)
                return;

            foreach (LanguageElement le in nodes)
            {
                if (le != null)
                {
                    if (le == loop)
                        return;
                    declarations.Add(le);
                }
            }
        }
        /// <summary>
        /// Argument-bearing elements are searched through their arguments and all others through
        /// their direct child nodes; every node is tested against every declaration, and the first
        /// reference found returns true.
        /// </summary>
        private static bool FindReferenceInElement(LanguageElementCollection declarations, LanguageElement element)
        {
            NodeList nodes = null;
            if (element is IHasArguments)
                nodes = (element as IHasArguments).Arguments;
            else
                nodes = element.Nodes;

            // Emptiness is judged by the count of the list that is searched.
            int count = nodes == null ? 0 : nodes.Count;

            if (nodes == null || count == 0)
                return false;

            foreach (LanguageElement le in nodes)
            {
                foreach (IElement decl in declarations)
                {
                    IElementCollection references = decl.FindAllReferences(le);

                    if (references != null && references.Count > 0)
                        return true;
                }
            }

            return false;
        }
    }
}
