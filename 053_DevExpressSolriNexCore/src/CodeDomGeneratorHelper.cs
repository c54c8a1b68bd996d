/*
 * Turns CodeDom objects into source text with one provider and one set of options. Compile units,
 * namespaces, types, statements and expressions go straight to the provider, and so do class
 * members. Members for an interface, struct or enum, and attribute lists, are generated inside a
 * scratch type twice, without and with the object; only the lines that differ are kept, stripped
 * of their common indentation. Every TextWriter overload writes the same text that its string
 * overload returns.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.IO;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Writes CodeDom objects as source through a language's CodeDom provider and options. A member
	/// that depends on the type it stands in (an enum value, an interface member) is generated in
	/// a type of that kind, and only its own lines are kept; attributes likewise, from a type that
	/// carries them.
	/// </summary>
	public class CodeDomGeneratorHelper
	{
		/// <summary>
		/// Also the marker by which the attribute overload finds the scratch type's own declaration
		/// line.
		/// </summary>
		private const string STR_ScratchTypeName = "CodeDomGeneratorHelperScratchType";
		private CodeDomProvider _Provider;
		private CodeGeneratorOptions _Options;

		public CodeDomGeneratorHelper(CodeDomProvider provider, CodeGeneratorOptions options)
		{
			if (provider == null)
				throw new ArgumentNullException("provider");
			_Provider = provider;
			// Null options mean the provider's defaults from a new CodeGeneratorOptions.
			_Options = options == null ? new CodeGeneratorOptions() : options;
		}

		private delegate void WriteCode(TextWriter output);

		/// <summary>
		/// Collects whatever the delegate writes into a string.
		/// </summary>
		private static string ToText(WriteCode write)
		{
			using (StringWriter output = new StringWriter())
			{
				write(output);
				return output.ToString();
			}
		}

		private CodeTypeDeclaration CreateScratchType(CodeGenerationContext context)
		{
			CodeTypeDeclaration type = new CodeTypeDeclaration(STR_ScratchTypeName);
			// Any context but Interface and Struct gives a plain class; the enum case sets IsEnum
			// itself.
			type.IsInterface = context == CodeGenerationContext.Interface;
			type.IsStruct = context == CodeGenerationContext.Struct;
			return type;
		}

		private string[] GetLines(CodeTypeDeclaration type)
		{
			string text = ToText(delegate(TextWriter output) { _Provider.GenerateCodeFromType(type, output, _Options); });
			// Line ends are unified to LF before splitting, so the two versions compare line by
			// line.
			return text.Replace("\r\n", "\n").Split('\n');
		}

		/// <summary>
		/// The lines of the type with the member that the type without it does not have, less the
		/// indentation they share.
		/// </summary>
		private string GetMemberText(CodeTypeDeclaration type, CodeTypeMember member)
		{
			// Adds the member to the given type, so each call needs a fresh scratch type.
			string[] without = GetLines(type);
			type.Members.Add(member);
			string[] with = GetLines(type);
			// Example: without = {"class T {", "}", ""} and with = {"class T {", "    int A;",
			// "}", ""} give start 1 and end 2. That leaves "    int A;", which is returned as "int
			// A;" followed by a line break.
			int start = 0;
			while (start < without.Length && start < with.Length && without[start] == with[start])
				start++;
			int end = 0;
			// The bounds keep the shared tail from reaching into the shared head, so lines matched
			// at the start are not counted again.
			while (end < without.Length - start && end < with.Length - start && without[without.Length - 1 - end] == with[with.Length - 1 - end])
				end++;
			return JoinUnindented(with, start, with.Length - end);
		}

		private static string JoinUnindented(string[] lines, int start, int end)
		{
			// Blank lines do not count toward the common indent, and if every line is blank the
			// indent is 0. A tab and a space each count as one character.
			int indent = int.MaxValue;
			for (int i = start; i < end; i++)
				if (lines[i].Trim().Length > 0)
					indent = Math.Min(indent, lines[i].Length - lines[i].TrimStart().Length);
			if (indent == int.MaxValue)
				indent = 0;
			StringWriter result = new StringWriter();
			for (int i = start; i < end; i++)
				result.WriteLine(lines[i].Length >= indent ? lines[i].Substring(indent) : lines[i].TrimStart());
			return result.ToString();
		}

		private string GenerateMember(CodeTypeMember member, CodeGenerationContext context)
		{
			// Class members need no scratch type; the provider writes them on their own.
			if (context == CodeGenerationContext.Class)
				return ToText(delegate(TextWriter output) { _Provider.GenerateCodeFromMember(member, output, _Options); });
			return GetMemberText(CreateScratchType(context), member);
		}

		public string GenerateCode(CodeCompileUnit unit)
		{
			return ToText(delegate(TextWriter output) { GenerateCode(unit, output); });
		}
		public void GenerateCode(CodeCompileUnit unit, TextWriter output)
		{
			_Provider.GenerateCodeFromCompileUnit(unit, output, _Options);
		}
		public string GenerateCode(CodeNamespace space)
		{
			return ToText(delegate(TextWriter output) { GenerateCode(space, output); });
		}
		public void GenerateCode(CodeNamespace space, TextWriter output)
		{
			_Provider.GenerateCodeFromNamespace(space, output, _Options);
		}
		public string GenerateCode(CodeTypeDeclaration type)
		{
			return ToText(delegate(TextWriter output) { GenerateCode(type, output); });
		}
		public void GenerateCode(CodeTypeDeclaration type, TextWriter output)
		{
			_Provider.GenerateCodeFromType(type, output, _Options);
		}
		/// <summary>
		/// Events are always written as class members.
		/// </summary>
		public string GenerateCode(CodeMemberEvent e)
		{
			return GenerateMember(e, CodeGenerationContext.Class);
		}
		public void GenerateCode(CodeMemberEvent e, TextWriter output)
		{
			output.Write(GenerateCode(e));
		}
		public string GenerateCode(CodeMemberField field)
		{
			return GenerateCode(field, false);
		}
		public void GenerateCode(CodeMemberField field, TextWriter output)
		{
			output.Write(GenerateCode(field));
		}
		/// <summary>
		/// With isEnum, the field is written as a value of an enum.
		/// </summary>
		public string GenerateCode(CodeMemberField field, bool isEnum)
		{
			if (!isEnum)
				return GenerateMember(field, CodeGenerationContext.Class);
			// The scratch type is made an enum, so the field is written as an enum value.
			CodeTypeDeclaration type = CreateScratchType(CodeGenerationContext.Class);
			type.IsEnum = true;
			return GetMemberText(type, field);
		}
		public void GenerateCode(CodeMemberField field, bool isEnum, TextWriter output)
		{
			output.Write(GenerateCode(field, isEnum));
		}
		public string GenerateCode(CodeMemberMethod method)
		{
			return GenerateCode(method, CodeGenerationContext.Class);
		}
		public string GenerateCode(CodeMemberMethod method, CodeGenerationContext context)
		{
			return GenerateMember(method, context);
		}
		public void GenerateCode(CodeMemberMethod method, TextWriter output)
		{
			output.Write(GenerateCode(method));
		}
		public void GenerateCode(CodeMemberMethod method, CodeGenerationContext context, TextWriter output)
		{
			output.Write(GenerateCode(method, context));
		}
		public string GenerateCode(CodeMemberProperty property)
		{
			return GenerateCode(property, CodeGenerationContext.Class);
		}
		public string GenerateCode(CodeMemberProperty property, CodeGenerationContext context)
		{
			return GenerateMember(property, context);
		}
		public void GenerateCode(CodeMemberProperty property, TextWriter output)
		{
			output.Write(GenerateCode(property));
		}
		public void GenerateCode(CodeMemberProperty property, CodeGenerationContext context, TextWriter output)
		{
			output.Write(GenerateCode(property, context));
		}
		public string GenerateCode(CodeStatement statement)
		{
			return ToText(delegate(TextWriter output) { GenerateCode(statement, output); });
		}
		public void GenerateCode(CodeStatement statement, TextWriter output)
		{
			_Provider.GenerateCodeFromStatement(statement, output, _Options);
		}
		public string GenerateCode(CodeExpression expression)
		{
			return ToText(delegate(TextWriter output) { GenerateCode(expression, output); });
		}
		public void GenerateCode(CodeExpression expression, TextWriter output)
		{
			_Provider.GenerateCodeFromExpression(expression, output, _Options);
		}
		/// <summary>
		/// The attributes as they are written in front of a declaration: the lines a type that
		/// carries them has before its own first line.
		/// </summary>
		public string GenerateCode(CodeAttributeDeclarationCollection attributes)
		{
			// Same head comparison as GetMemberText, but the attributes come before the
			// declaration line, so the kept lines end at the first line naming the scratch type.
			// If no line names it, the rest of the output is kept.
			CodeTypeDeclaration type = CreateScratchType(CodeGenerationContext.Class);
			string[] without = GetLines(type);
			type.CustomAttributes.AddRange(attributes);
			string[] with = GetLines(type);
			int start = 0;
			while (start < without.Length && start < with.Length && without[start] == with[start])
				start++;
			int end = with.Length;
			for (int i = start; i < with.Length; i++)
				if (with[i].IndexOf(STR_ScratchTypeName, StringComparison.Ordinal) >= 0)
				{
					end = i;
					break;
				}
			return JoinUnindented(with, start, end);
		}
		public void GenerateCode(CodeAttributeDeclarationCollection attributes, TextWriter output)
		{
			output.Write(GenerateCode(attributes));
		}
	}
}
