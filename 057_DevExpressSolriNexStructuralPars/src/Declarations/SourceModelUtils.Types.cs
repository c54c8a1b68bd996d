using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Helpers that build type references of the element model and tell names apart.
	/// </summary>
	public static partial class SourceModelUtils
	{
		const string STR_XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml";
		const string STR_Xmlns = "xmlns";

		#region Type references
		/// <summary>
		/// A reference (T&amp;) to the type, for languages where a value type is passed by
		/// reference explicitly.
		/// </summary>
		public static TypeReferenceExpression CreateReferenceType(TypeReferenceExpression type)
		{
			return type == null ? null : new TypeReferenceExpression(type, TypeReferenceType.Reference);
		}
		/// <summary>
		/// The type a reference type (T&amp;) refers to; any other type as it is.
		/// </summary>
		public static TypeReferenceExpression ReplaceReferenceType(TypeReferenceExpression type)
		{
			if (type == null || type.TypeReferenceType != TypeReferenceType.Reference || type.BaseType == null)
				return type;
			return type.BaseType;
		}
		/// <summary>
		/// The underlying type of a nullable type (T of T?, which the parsers mark IsNullable on T itself): the
		/// reference without its '?', where it stands; the base type of any other reference.
		/// </summary>
		public static ITypeReferenceExpression GetNullableUnderlyingType(ITypeReferenceExpression type)
		{
			TypeReferenceExpression nullable = type as TypeReferenceExpression;
			if (nullable == null || !nullable.IsNullable || nullable.HasElementType)
				return type == null ? null : type.BaseType;
			TypeReferenceExpression result = (TypeReferenceExpression)nullable.Clone();
			result.IsNullable = false;
			result.SetParent(nullable.Parent);
			return result;
		}
		/// <summary>
		/// The name qualified by the type's name; the name alone with no qualifier.
		/// </summary>
		public static string GetTypeQualifiedName(string qualifier, string name)
		{
			if (String.IsNullOrEmpty(qualifier))
				return name;
			if (qualifier.EndsWith(".") || qualifier.EndsWith("::"))
				return qualifier + name;
			return qualifier + "." + name;
		}
		/// <summary>
		/// The element type of an array, pointer or reference type; the type itself for any other type.
		/// </summary>
		public static ITypeReferenceExpression GetInnerType(ITypeReferenceExpression type)
		{
			return type == null || !type.HasElementType ? type : type.BaseType;
		}
		/// <summary>
		/// A copy of the type reference with the namespace qualifiers dropped that the file
		/// imports or that enclose the reference: System.Collections.ArrayList gives ArrayList
		/// under "using System.Collections;", and a built-in type gives the language's keyword
		/// (System.Int32 gives int in C#). Type arguments and element types are simplified too.
		/// </summary>
		public static TypeReferenceExpression SimplifyTypeReference(SourceFile fileNode, TypeReferenceExpression typeRef)
		{
			if (typeRef == null)
				return null;
			TypeReferenceExpression result = typeRef.Clone() as TypeReferenceExpression;
			Simplify(result, GetImportedNamespaces(fileNode, typeRef));
			return result;
		}
		/// <summary>
		/// A reference to the type as code at the element writes it: qualified by its outer types,
		/// less the namespaces that the element's file imports or that enclose the element.
		/// </summary>
		public static TypeReferenceExpression GetRelativeQualifier(LanguageElement element, ITypeElement type)
		{
			TypeReferenceExpression result = CreateTypeReference(type);
			if (result != null && element != null)
				Simplify(result, GetImportedNamespaces(element.FileNode, element));
			return result;
		}
		static ArrayList GetImportedNamespaces(SourceFile fileNode, LanguageElement scope)
		{
			ArrayList imported = new ArrayList();
			if (fileNode != null)
				foreach (NamespaceReference reference in new ElementEnumerable(fileNode, typeof(NamespaceReference), true))
					if (String.IsNullOrEmpty(reference.AliasName))
						imported.Add(reference.Name);
			for (Namespace ns = scope.GetParentNamespace(); ns != null; ns = ns.GetParentNamespace())
				imported.Add(ns.FullName);
			return imported;
		}
		static void Simplify(TypeReferenceExpression type, ArrayList imported)
		{
			if (type == null)
				return;
			if (type.IsGeneric)
				foreach (TypeReferenceExpression argument in type.TypeArguments)
					Simplify(argument, imported);
			TypeReferenceExpression qualifier = type.BaseType;
			if (!type.HasElementType && !type.IsGeneric && ParserServices.HasLanguageService && ParserServices.LanguageService.IsBuiltInType(type.FullSignature))
			{
				type.Name = ParserServices.LanguageService.GetSimpleTypeName(type.FullSignature);
				type.BaseType = null;
				return;
			}
			if (qualifier == null)
				return;
			if (type.HasElementType || !imported.Contains(qualifier.FullSignature))
				Simplify(qualifier, imported);
			else
				type.BaseType = null;
		}
		#endregion

		#region Names
		/// <summary>
		/// The name without the escape that lets a keyword stand as an identifier: "@class" and
		/// "[Class]" give "class" and "Class".
		/// </summary>
		public static string CleanUpName(string name)
		{
			if (String.IsNullOrEmpty(name))
				return name;
			if (name[0] == '@')
				return name.Substring(1);
			if (name.Length > 1 && name[0] == '[' && name[name.Length - 1] == ']')
				return name.Substring(1, name.Length - 2);
			return name;
		}
		/// <summary>
		/// The name with the type and pointer access operators of C++ ("::", "->") turned into
		/// dots.
		/// </summary>
		public static string ReplaceAccessOperators(string name)
		{
			if (String.IsNullOrEmpty(name))
				return name;
			return name.Replace("::", ".").Replace("->", ".");
		}
		#endregion

		#region Markup files
		static bool HasExtension(ISourceFile file, params string[] extensions)
		{
			string name = file == null ? null : file.Name;
			if (String.IsNullOrEmpty(name))
				return false;
			string extension = System.IO.Path.GetExtension(name);
			foreach (string candidate in extensions)
				if (String.Compare(extension, candidate, StringComparison.OrdinalIgnoreCase) == 0)
					return true;
			return false;
		}
		public static bool IsXamlFile(ISourceFile file)
		{
			return HasExtension(file, ".xaml");
		}
		/// <summary>
		/// A web page, user control or master page, where tag prefixes name server controls.
		/// </summary>
		public static bool IsAspxFile(ISourceFile file)
		{
			return HasExtension(file, ".aspx", ".ascx", ".master");
		}
		/// <summary>
		/// The prefix of a qualified tag or attribute name: "x:Name" gives "x", "Button" an empty
		/// string.
		/// </summary>
		public static string GetXamlQualifierFromName(string name)
		{
			if (String.IsNullOrEmpty(name))
				return String.Empty;
			int index = name.IndexOf(':');
			return index < 0 ? String.Empty : name.Substring(0, index);
		}
		public static string GetXamlQualifierFromName(IElement element)
		{
			return element == null ? String.Empty : GetXamlQualifierFromName(element.Name);
		}
		/// <summary>
		/// The local part of a qualified name: "x:Name" gives "Name".
		/// </summary>
		public static string GetXamlNameWithoutQualifier(string name)
		{
			if (String.IsNullOrEmpty(name))
				return name;
			return name.Substring(name.IndexOf(':') + 1);
		}
		/// <summary>
		/// True for an attribute that declares an XML namespace: "xmlns" (qualifier empty) or
		/// "xmlns:x" (qualifier "x").
		/// </summary>
		public static bool IsXamlXmlnsName(string name, out string qualifier)
		{
			qualifier = String.Empty;
			if (name == STR_Xmlns)
				return true;
			if (name == null || !name.StartsWith(STR_Xmlns + ":"))
				return false;
			qualifier = name.Substring(STR_Xmlns.Length + 1);
			return true;
		}
		/// <summary>
		/// The name the file gives its x:Class attribute, with the prefix it binds to the XAML
		/// language namespace; empty when it binds none.
		/// </summary>
		public static string GetXamlClassQualifiedName(SourceFile file)
		{
			if (file == null)
				return String.Empty;
			string qualifier;
			foreach (HtmlAttribute attribute in new ElementEnumerable(file, LanguageElementType.HtmlAttribute, true))
				if (attribute.Value == STR_XamlNamespace && IsXamlXmlnsName(attribute.Name, out qualifier))
					return qualifier.Length == 0 ? "Class" : qualifier + ":Class";
			return String.Empty;
		}
		#endregion
	}
}
