using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Helpers over the element model's interfaces.
	/// </summary>
	public static partial class SourceModelUtils
	{
		/// <summary>
		/// The local variable or parameter that a reference names, as the registered source tree
		/// resolver finds it; null when there is none or no resolver is registered.
		/// </summary>
		public static LanguageElement FindLocalDeclaration(LanguageElement element)
		{
			if (element == null || !ParserServices.HasSourceTreeResolver)
				return null;
			return ParserServices.SourceTreeResolver.FindLocalDeclaration(element) as LanguageElement;
		}
		public static LanguageElement FindLocalDeclaration(LanguageElement start, string name)
		{
			if (start == null || !ParserServices.HasSourceTreeResolver)
				return null;
			return ParserServices.SourceTreeResolver.FindLocalDeclaration(start, name) as LanguageElement;
		}
		/// <summary>
		/// Whether the doc comment's text holds a summary tag.
		/// </summary>
		public static bool ContainsSummary(XmlDocComment docComment)
		{
			return docComment != null && docComment.Name != null && docComment.Name.IndexOf("<summary", StringComparison.OrdinalIgnoreCase) >= 0;
		}
		/// <summary>
		/// The elements below scope that pass the filter (all of them with no filter), parents
		/// before their children; below an element the filter skips the children of, nothing is
		/// visited.
		/// </summary>
		public static IEnumerable<IElement> GetElementEnumerator(this IElement scope, IElementFilter filter)
		{
			if (scope == null)
				yield break;
			LanguageElement element = scope as LanguageElement;
			if (element != null)
			{
				foreach (IElement child in new ElementEnumerable(element, filter, true))
					yield return child;
				yield break;
			}
			if (scope.Children == null)
				yield break;
			foreach (IElement child in scope.Children)
			{
				if (child == null)
					continue;
				if (filter == null || filter.Apply(child))
					yield return child;
				if (filter != null && filter.SkipChildren(child))
					continue;
				foreach (IElement descendant in GetElementEnumerator(child, filter))
					yield return descendant;
			}
		}
		/// <summary>
		/// Names compare in the invariant culture, ignoring case unless caseSensitive; null equals
		/// only null.
		/// </summary>
		public static bool NamesMatch(string first, string second, bool caseSensitive)
		{
			return String.Compare(first, second, !caseSensitive, System.Globalization.CultureInfo.InvariantCulture) == 0;
		}
		public static bool NamesMatch(IElement element, string name, bool caseSensitive)
		{
			return element != null && NamesMatch(element.Name, name, caseSensitive);
		}
		/// <summary>
		/// Case sensitivity follows the language of the element's project; an element with no
		/// project compares ignoring case.
		/// </summary>
		public static bool NamesMatch(IElement element, string name)
		{
			if (element == null)
				return false;
			IProjectElement project = element.Project;
			return NamesMatch(element.Name, name, project != null && project.IsCaseSensitive(element));
		}
		/// <summary>
		/// Whether the two elements stand for one declaration: the same element, or two elements
		/// (two parses, or source and metadata) of one kind and one full name whose parameters,
		/// if any, are of the same types; the resolver, when given, resolves those types.
		/// </summary>
		public static bool DeclarationsMatch(ISourceTreeResolver resolver, IElement first, IElement second)
		{
			if (first == second)
				return true;
			if (first == null || second == null || first.ElementType != second.ElementType)
				return false;
			IProjectElement project = first.Project;
			if (!NamesMatch(first.FullName, second.FullName, project != null && project.IsCaseSensitive(first)))
				return false;
			IWithParameters firstMember = first as IWithParameters;
			IWithParameters secondMember = second as IWithParameters;
			if (firstMember == null || secondMember == null)
				return firstMember == secondMember;
			IParameterElementCollection firstParameters = firstMember.Parameters;
			IParameterElementCollection secondParameters = secondMember.Parameters;
			int count = firstParameters == null ? 0 : firstParameters.Count;
			if (count != (secondParameters == null ? 0 : secondParameters.Count))
				return false;
			for (int i = 0; i < count; i++)
				if (!TypesMatch(resolver, firstParameters[i].Type, secondParameters[i].Type))
					return false;
			return true;
		}
		static bool TypesMatch(ISourceTreeResolver resolver, ITypeReferenceExpression first, ITypeReferenceExpression second)
		{
			if (first == null || second == null)
				return first == second;
			IElement firstType = resolver == null ? null : resolver.ResolveType(first);
			IElement secondType = resolver == null ? null : resolver.ResolveType(second);
			if (firstType != null && secondType != null)
				return DeclarationsMatch(resolver, firstType, secondType);
			return first.IsIdenticalTo(second);
		}
		static bool IsBasic(IElement element)
		{
			ISourceFile file = element == null ? null : element.FirstFile;
			return file != null && String.Compare(Path.GetExtension(file.Name), ".vb", StringComparison.OrdinalIgnoreCase) == 0;
		}
		internal static string GetVisibilityKeyword(MemberVisibility visibility, bool basic)
		{
			switch (visibility)
			{
				case MemberVisibility.Public:
					return basic ? "Public" : "public";
				case MemberVisibility.Protected:
					return basic ? "Protected" : "protected";
				case MemberVisibility.Internal:
				case MemberVisibility.Friend:
					return basic ? "Friend" : "internal";
				case MemberVisibility.ProtectedInternal:
				case MemberVisibility.ProtectedFriend:
					return basic ? "Protected Friend" : "protected internal";
			}
			return basic ? "Private" : "private";
		}
		static string GetTypeName(IElement element)
		{
			IHasType hasType = element as IHasType;
			return hasType == null || hasType.Type == null ? String.Empty : hasType.Type.ToString();
		}
		static string GetParameters(IElement member, bool basic, bool declare)
		{
			IWithParameters withParameters = member as IWithParameters;
			if (withParameters == null || withParameters.Parameters == null)
				return String.Empty;
			StringBuilder result = new StringBuilder();
			foreach (IParameterElement parameter in withParameters.Parameters)
			{
				if (result.Length > 0)
					result.Append(", ");
				bool byReference = parameter.Direction == ArgumentDirection.Ref || parameter.Direction == ArgumentDirection.InOut;
				bool output = parameter.Direction == ArgumentDirection.Out;
				if (!declare)
				{
					if (!basic && (byReference || output))
						result.Append(output ? "out " : "ref ");
					result.Append(parameter.Name);
					continue;
				}
				string type = GetTypeName(parameter);
				if (basic)
				{
					result.Append(byReference || output ? "ByRef " : "ByVal ");
					result.Append(parameter.Name).Append(" As ").Append(type);
				}
				else
				{
					if (byReference || output)
						result.Append(output ? "out " : "ref ");
					else if (parameter.IsParamArray)
						result.Append("params ");
					result.Append(type).Append(' ').Append(parameter.Name);
				}
			}
			return result.ToString();
		}
		static void AppendLine(StringBuilder result, string indent, string code)
		{
			if (!String.IsNullOrEmpty(code))
				result.Append(indent).Append(code).Append(Environment.NewLine);
		}
		/// <summary>
		/// The code of a declaration that overrides the member, in the language of the member's
		/// file (C# unless it is a VB file): its signature with override and, for a method or
		/// property, a body that holds codeBefore, the call of the base member when callBase is
		/// set, and codeAfter. Empty for what can't be overridden.
		/// </summary>
		public static string GetOverrideCode(IMemberElement member, bool callBase, string codeBefore, string codeAfter)
		{
			if (member == null || member is ITypeElement)
				return String.Empty;
			bool basic = IsBasic(member);
			string visibility = GetVisibilityKeyword(member.Visibility, basic);
			string type = GetTypeName(member);
			string declared = GetParameters(member, basic, true);
			string passed = GetParameters(member, basic, false);
			string newLine = Environment.NewLine;
			StringBuilder result = new StringBuilder();
			IMethodElement method = member as IMethodElement;
			if (method != null)
			{
				bool function = !String.IsNullOrEmpty(type) && type != "void" && type != "System.Void";
				string call = (basic ? "MyBase." : "base.") + member.Name + "(" + passed + ")";
				if (function)
					call = (basic ? "Return " : "return ") + call;
				if (basic)
				{
					result.Append(visibility).Append(" Overrides ").Append(function ? "Function " : "Sub ").Append(member.Name).Append('(').Append(declared).Append(')');
					if (function)
						result.Append(" As ").Append(type);
					result.Append(newLine);
				}
				else
					result.Append(visibility).Append(" override ").Append(function ? type : "void").Append(' ').Append(member.Name).Append('(').Append(declared).Append(')').Append(newLine).Append('{').Append(newLine);
				AppendLine(result, "\t", codeBefore);
				if (callBase)
					AppendLine(result, "\t", call + (basic ? String.Empty : ";"));
				AppendLine(result, "\t", codeAfter);
				result.Append(basic ? (function ? "End Function" : "End Sub") : "}").Append(newLine);
				return result.ToString();
			}
			IPropertyElement property = member as IPropertyElement;
			if (property != null)
			{
				string baseAccess = (basic ? "MyBase." : "base.") + member.Name;
				if (basic)
				{
					result.Append(visibility).Append(" Overrides Property ").Append(member.Name).Append(" As ").Append(type).Append(newLine);
					result.Append("\tGet").Append(newLine);
					AppendLine(result, "\t\t", codeBefore);
					if (callBase)
						AppendLine(result, "\t\t", "Return " + baseAccess);
					AppendLine(result, "\t\t", codeAfter);
					result.Append("\tEnd Get").Append(newLine);
					result.Append("\tSet(ByVal value As ").Append(type).Append(')').Append(newLine);
					if (callBase)
						AppendLine(result, "\t\t", baseAccess + " = value");
					result.Append("\tEnd Set").Append(newLine).Append("End Property").Append(newLine);
				}
				else
				{
					result.Append(visibility).Append(" override ").Append(type).Append(' ').Append(member.Name).Append(newLine).Append('{').Append(newLine);
					result.Append("\tget").Append(newLine).Append("\t{").Append(newLine);
					AppendLine(result, "\t\t", codeBefore);
					if (callBase)
						AppendLine(result, "\t\t", "return " + baseAccess + ";");
					AppendLine(result, "\t\t", codeAfter);
					result.Append("\t}").Append(newLine);
					result.Append("\tset").Append(newLine).Append("\t{").Append(newLine);
					if (callBase)
						AppendLine(result, "\t\t", baseAccess + " = value;");
					result.Append("\t}").Append(newLine).Append('}').Append(newLine);
				}
				return result.ToString();
			}
			if (member is IEventElement)
			{
				if (basic)
					result.Append(visibility).Append(" Overrides Event ").Append(member.Name).Append(" As ").Append(type).Append(newLine);
				else
					result.Append(visibility).Append(" override event ").Append(type).Append(' ').Append(member.Name).Append(';').Append(newLine);
				return result.ToString();
			}
			return String.Empty;
		}
	}
}
