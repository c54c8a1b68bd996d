/*
 * Turns CodeDom object graphs into source text and builds small CodeDom fragments such as
 * declarations, assignments, calls and returns. Each GenerateCode overload creates a fresh helper
 * from the current CodeProvider and Options, so changing either affects only later calls. Several
 * string builders wrap a name or expression in << and >> markers, render the code, then strip the
 * markers with StrUtil and report where the marked text starts. Those tagged builders render
 * through SolriNex.CodeDom rather than through this instance directly.
 */
using System;
using System.IO;
using System.Collections;
using System.CodeDom;
using System.CodeDom.Compiler;
using DevExpress.SolriNex.Text;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	public class CodeDomServices: Service
	{
		#region Protected Internal Methods
		protected internal override void FinalizeService(FinalizeCause cause)
		{
		}
		#endregion
		#region Constants
		/// <summary>
		/// Used as BracingStyle; with CodeDom generator options, "C" puts opening braces on their
		/// own line.
		/// </summary>
		private const string STR_CStyle = "C";
		/// <summary>
		/// Markers put around names before rendering and removed afterwards. The StartIndex of each
		/// removed span becomes the returned name or expression offset.
		/// </summary>
		private const string STR_OpenTag = "<<";
		private const string STR_CloseTag = ">>";
		#endregion
		#region Fields
		private CodeDomProvider _CodeProvider;
		private CodeGeneratorOptions _Options;
		#endregion
		#region Constructors & Initializers
		internal CodeDomServices() : base()
		{
			// Options start with C-style bracing; assigning a new Options object through the
			// setter discards this default.
			_Options = new CodeGeneratorOptions();
			_Options.BracingStyle = CodeDomServices.STR_CStyle;
		}
		#endregion
		#region Properties
		protected internal override string Name
		{
			get { return "CodeDom"; }
		}
		/// <summary>
		/// While no provider is set, each get falls back to the active language's provider, so the
		/// result follows language changes. Assigning null restores that fallback.
		/// </summary>
		public CodeDomProvider CodeProvider
		{
			get
			{
				if (_CodeProvider == null)
					return SolriNex.Language.GetActiveCodeDomProvider();		
				return _CodeProvider; 
			}
			set 
			{ 
				if (_CodeProvider == value)
					return;
        _CodeProvider = value;
			}
		}
		public CodeGeneratorOptions Options
		{
			get { return _Options; }
			set
			{
				if (_Options == value)
					return;
				_Options = value;
			}
		}
		#endregion
		#region Private Methods
		/// <summary>
		/// Built anew on each access, so every call uses the provider and options current at that
		/// moment.
		/// </summary>
		private CodeDomGeneratorHelper CodeDomHelper
		{
			get { return new CodeDomGeneratorHelper(this.CodeProvider, this.Options); }			
		}
		#endregion
		#region Public Methods
		/// <summary>
		/// Each overload forwards to a freshly created helper: string overloads return the rendered
		/// text, and TextWriter overloads write it to the given writer.
		/// </summary>
		public string GenerateCode(CodeCompileUnit unit)
		{
			return CodeDomHelper.GenerateCode(unit);
		}
		public void GenerateCode(CodeCompileUnit unit, TextWriter output)
		{
			CodeDomHelper.GenerateCode(unit, output);
		}
		public string GenerateCode(CodeNamespace space)
		{
			return CodeDomHelper.GenerateCode(space);
		}
		public void GenerateCode(CodeNamespace space, TextWriter output)
		{
			CodeDomHelper.GenerateCode(space, output);
		}
		public string GenerateCode(CodeTypeDeclaration type)
		{
			return CodeDomHelper.GenerateCode(type);
		}
		public void GenerateCode(CodeTypeDeclaration type, TextWriter output)
		{
			CodeDomHelper.GenerateCode(type, output);
		}
		public string GenerateCode(CodeMemberEvent e)
		{
			return CodeDomHelper.GenerateCode(e);
		}
		public void GenerateCode(CodeMemberEvent e, TextWriter output)
		{
			CodeDomHelper.GenerateCode(e, output);
		}
		public string GenerateCode(CodeMemberField field)
		{
			return CodeDomHelper.GenerateCode(field);
		}
		public void GenerateCode(CodeMemberField field, TextWriter output)
		{
			CodeDomHelper.GenerateCode(field, output);
		}
		public string GenerateCode(CodeMemberField field, bool isEnum)
		{
			return CodeDomHelper.GenerateCode(field, isEnum);
		}
		public void GenerateCode(CodeMemberField field, bool isEnum, TextWriter output)
		{
			CodeDomHelper.GenerateCode(field, isEnum, output);
		}
		public string GenerateCode(CodeMemberMethod method)
		{
			return CodeDomHelper.GenerateCode(method);
		}
		public string GenerateCode(CodeMemberMethod method, CodeGenerationContext context)
		{
			return CodeDomHelper.GenerateCode(method, context);
		}
		public void GenerateCode(CodeMemberMethod method, TextWriter output)
		{
			CodeDomHelper.GenerateCode(method, output);
		}
		public void GenerateCode(CodeMemberMethod method, CodeGenerationContext context, TextWriter output)
		{
			CodeDomHelper.GenerateCode(method, context, output);
		}
		public string GenerateCode(CodeConstructor constructor)
		{
			return CodeDomHelper.GenerateCode(constructor);
		}
		public void GenerateCode(CodeConstructor constructor, TextWriter output)
		{
			CodeDomHelper.GenerateCode(constructor, output);
		}
		public string GenerateCode(CodeTypeConstructor constructor)
		{
			return CodeDomHelper.GenerateCode(constructor);
		}
		public void GenerateCode(CodeTypeConstructor constructor, TextWriter output)
		{
			CodeDomHelper.GenerateCode(constructor, output);
		}
		public string GenerateCode(CodeEntryPointMethod method)
		{
			return CodeDomHelper.GenerateCode(method);
		}
		public void GenerateCode(CodeEntryPointMethod method, TextWriter output)
		{
			CodeDomHelper.GenerateCode(method, output);
		}
		public string GenerateCode(CodeMemberProperty property)
		{
			return CodeDomHelper.GenerateCode(property);
		}
		public string GenerateCode(CodeMemberProperty property, CodeGenerationContext context)
		{
			return CodeDomHelper.GenerateCode(property, context);
		}
		public void GenerateCode(CodeMemberProperty property, TextWriter output)
		{
			CodeDomHelper.GenerateCode(property, output);
		}
		public void GenerateCode(CodeMemberProperty property, CodeGenerationContext context, TextWriter output)
		{
			CodeDomHelper.GenerateCode(property, context, output);
		}
		public string GenerateCode(CodeStatement statement)
		{
			return CodeDomHelper.GenerateCode(statement);
		}
		public void GenerateCode(CodeStatement statement, TextWriter output)
		{
			CodeDomHelper.GenerateCode(statement, output);
		}
		public string GenerateCode(CodeExpression expression)
		{
			return CodeDomHelper.GenerateCode(expression);
		}
		public void GenerateCode(CodeExpression expression, TextWriter output)
		{
			CodeDomHelper.GenerateCode(expression, output);
		}
		public string GenerateCode(CodeAttributeDeclarationCollection attributes)
		{
			return CodeDomHelper.GenerateCode(attributes);
		}
		public void GenerateCode(CodeAttributeDeclarationCollection attributes, TextWriter output)
		{
			CodeDomHelper.GenerateCode(attributes, output);
		}
		public string GenerateDeclaration(string name, string type)
		{
			int namePos;
			return GenerateDeclaration(name, type, out namePos);
		}
		public string GenerateDeclaration(string name, string type, out int namePos)
		{
			return GenerateDeclaration(name, type, false, out namePos);
		}
		public string GenerateDeclaration(string name, string type, bool isInitialized, out int namePos)
		{
			CodeVariableDeclarationStatement var = new CodeVariableDeclarationStatement();
			// The name is wrapped in markers so its position can be found in the rendered text
			// whatever the target language's declaration order, for example type before or after
			// the name.
			var.Name = STR_OpenTag + name + STR_CloseTag;
			string fullTypeName = SolriNex.Language.GetFullTypeName(type);
			var.Type = new CodeTypeReference(fullTypeName);
			// A CodePrimitiveExpression holding null renders as the language's null literal,
			// giving an initialized declaration without a specific value.
			var.InitExpression = (isInitialized) ? (CodeExpression) new CodePrimitiveExpression(null) : null;
			string decl = SolriNex.CodeDom.GenerateCode(var);
			// Strips the markers from decl in place and returns the removed spans in order; only
			// the first one, the name, is used.
			TagText[] tagTexts = SolriNex.StrUtil.RemoveTextTags(ref decl, STR_OpenTag, STR_CloseTag);
			TagText nameTag = tagTexts[0];
			namePos = nameTag.StartIndex;
			return decl;
		}
		public string GenerateReference(string name, string assignValue)
		{
			int namePos, assignPos;
			return GenerateReference(name, assignValue, out namePos, out assignPos);
		}
		/// <summary>
		/// Both target and value are tagged, so the first removed span is the name and the second
		/// is the value. Either offset is -1 when its span is not reported.
		/// </summary>
		public string GenerateReference(string name, string assignValue, out int namePos, out int assignPos)
		{
			CodeAssignStatement assign = new CodeAssignStatement();
			string nameRef = STR_OpenTag + name + STR_CloseTag;
			string var = STR_OpenTag + assignValue + STR_CloseTag;
			assign.Left = new CodeVariableReferenceExpression(nameRef);
			assign.Right = new CodeVariableReferenceExpression(var);
			string decl = SolriNex.CodeDom.GenerateCode(assign);
			TagText[] tagTexts = SolriNex.StrUtil.RemoveTextTags(ref decl, STR_OpenTag, STR_CloseTag);
			namePos = (tagTexts.Length > 0) ? tagTexts[0].StartIndex : -1;
			assignPos = (tagTexts.Length > 1) ? tagTexts[1].StartIndex : -1;
			return decl;
		}
		public string GenerateComment(string value)
		{
			CodeCommentStatement comment = new CodeCommentStatement(value);
			return SolriNex.CodeDom.GenerateCode(comment);
		}
		public CodeMethodReturnStatement GenerateReturn(string expression)
		{
			CodeMethodReturnStatement ret = new CodeMethodReturnStatement();
			// A null or empty expression leaves the return without a value, which renders as a
			// bare return statement.
			if ((expression != null) && (expression != ""))
				ret.Expression = new CodeSnippetExpression(expression);
			return ret;
		}
		public string GenerateReturnStatement(string expression)
		{
			CodeMethodReturnStatement ret = GenerateReturn(expression);
			return GenerateCode(ret);
		}
		/// <summary>
		/// Unlike the single-argument overload, this always sets an expression, even for an empty
		/// string, because the tagged snippet is needed to locate it.
		/// </summary>
		public string GenerateReturnStatement(string returnExpression, out int expressionPos)
		{
			CodeMethodReturnStatement ret = new CodeMethodReturnStatement();
			string val = STR_OpenTag + returnExpression + STR_CloseTag;
			ret.Expression = new CodeSnippetExpression(val);
			string decl = SolriNex.CodeDom.GenerateCode(ret);
			TagText[] tagTexts = SolriNex.StrUtil.RemoveTextTags(ref decl, STR_OpenTag, STR_CloseTag);
			TagText exprTag = tagTexts[0];
			expressionPos = exprTag.StartIndex;
			return decl;
		}
		/// <summary>
		/// Wraps a field reference in a direction expression and hands that object back through the
		/// out parameter so it can be reused, for example as an argument to GenerateMethodCall. The
		/// returned string is its rendered form.
		/// </summary>
		public string GenerateFieldReference(string name, DevExpress.SolriNex.StructuralParser.ArgumentDirection argumentDirection, out CodeDirectionExpression directionExpression)
		{
			directionExpression = new CodeDirectionExpression();
			CodeFieldReferenceExpression fieldReference = new CodeFieldReferenceExpression();
			fieldReference.FieldName = name;
			directionExpression.Expression = fieldReference;
			// InOut maps to Ref; any other ArgumentDirection value leaves Direction as the
			// constructor set it.
			switch (argumentDirection)
			{
				case DevExpress.SolriNex.StructuralParser.ArgumentDirection.In:
					directionExpression.Direction = FieldDirection.In;
					break;
				case DevExpress.SolriNex.StructuralParser.ArgumentDirection.InOut:
					directionExpression.Direction = FieldDirection.Ref;
					break;
				case DevExpress.SolriNex.StructuralParser.ArgumentDirection.Out:
					directionExpression.Direction = FieldDirection.Out;
					break;
			}
			return SolriNex.CodeDom.GenerateCode(directionExpression);
		}
		/// <summary>
		/// Only CodeDirectionExpression items from the list become arguments. Anything else, and a
		/// null list, is skipped without error, giving a call with fewer or no arguments.
		/// </summary>
		public string GenerateMethodCall(string name, ArrayList сodeDirections)
		{
			CodeMethodInvokeExpression invoke = new CodeMethodInvokeExpression();
			invoke.Method.MethodName = name;
			if (сodeDirections != null)
				for (int i = 0; i < сodeDirections.Count; i++)
					if (сodeDirections[i] is CodeDirectionExpression)
						invoke.Parameters.Add((CodeDirectionExpression)сodeDirections[i]);
			return SolriNex.CodeDom.GenerateCode(invoke);
		}
		public string GenerateMethodCall(string name, ArrayList сodeDirections, out int namePos)
		{
			return GenerateMethodCall(name, сodeDirections, false, out namePos);
		}
		public string GenerateMethodCall(string name, ArrayList сodeDirections, bool useThisReference, out int namePos)
		{
			CodeMethodInvokeExpression invoke = new CodeMethodInvokeExpression();
			// Name tags let the method name be found after rendering. With useThisReference the
			// call is prefixed by the language's this reference, so namePos accounts for that
			// prefix.
			invoke.Method.MethodName = SolriNex.StrUtil.AddNameTagsToText(name);
			if (сodeDirections != null)
				for (int i = 0; i < сodeDirections.Count; i++)
					if (сodeDirections[i] is CodeDirectionExpression)
						invoke.Parameters.Add((CodeDirectionExpression)сodeDirections[i]);
			if (useThisReference)
				invoke.Method.TargetObject = new CodeThisReferenceExpression();
			string decl = SolriNex.CodeDom.GenerateCode(invoke);
			ArrayList nameRefs = SolriNex.StrUtil.RemoveNameTags(ref decl);
			TagText nameRef = (TagText) nameRefs[0];
			namePos = nameRef.StartIndex;
			return decl;
		}
		/// <summary>
		/// Renders a null primitive, which CodeDom providers emit as the language's null literal.
		/// </summary>
		public string GenerateNullValue()
		{
			CodePrimitiveExpression nul = new CodePrimitiveExpression(null);
			return SolriNex.CodeDom.GenerateCode(nul);
		}
		/// <summary>
		/// Maps the parsed element's visibility and modifiers to CodeDom MemberAttributes. Example:
		/// a public non-virtual instance method gives Public | Final, a protected override gives
		/// Family | Override, and an abstract internal member gives Assembly | Abstract.
		/// </summary>
		public MemberAttributes AccessFlagsToMemberAttributes(AccessSpecifiedElement element)
		{
			// Kept only when the visibility matches none of the cases. Any matched case replaces
			// it and drops Final until the modifier checks below.
			MemberAttributes attrs = MemberAttributes.Private | MemberAttributes.Final; 
			switch (element.Visibility) 
			{
				case MemberVisibility.Private:
					attrs = MemberAttributes.Private;
					break;
				case MemberVisibility.Public:
					attrs = MemberAttributes.Public;
					break;
				case MemberVisibility.Internal:
					attrs = MemberAttributes.Assembly;
					break;
				case MemberVisibility.Protected:
					attrs = MemberAttributes.Family;
					break;
				case MemberVisibility.ProtectedInternal:
					attrs = MemberAttributes.FamilyOrAssembly;
					break;
			}
			// The modifier checks are exclusive and in priority order: abstract wins over static,
			// static over override, and Final is added only for a non-virtual member that is none
			// of these.
			if (element.IsAbstract)
				attrs |= MemberAttributes.Abstract;
			else if (element.IsStatic)
			{
				// In CodeDom's scope bits, Abstract (1) combined with Final (2) equals
				// MemberAttributes.Static (3), so these two lines mark the member static.
				attrs |= MemberAttributes.Abstract;
				attrs |= MemberAttributes.Final;
			}
			else if (element.IsOverride)
				attrs |= MemberAttributes.Override;
			else if (!element.IsVirtual)
				attrs |= MemberAttributes.Final;
			// New and Overloaded are independent flags, added on top of whichever scope was
			// chosen.
			if (element.IsNew)
				attrs |= MemberAttributes.New;
			if (element.IsOverloads)
				attrs |= MemberAttributes.Overloaded;
			return attrs;
		}
		public CodeMethodInvokeExpression GenerateInvokeExpression(CodeMemberMethod method, CodeExpressionCollection arguments)
		{
			return GenerateInvokeExpression(method, arguments, true);
		}
		/// <summary>
		/// With link true, which is the default from the two-argument overload, the method name is
		/// passed through TextCommands.Format with "Link" before being set. Arguments are appended
		/// in their collection order.
		/// </summary>
		public CodeMethodInvokeExpression GenerateInvokeExpression(CodeMemberMethod method, CodeExpressionCollection arguments, bool link)
		{
			CodeMethodInvokeExpression invoke = new CodeMethodInvokeExpression();
			string methodName = method.Name;
			if (link)			
				methodName = SolriNex.TextCommands.Format("Link", methodName);				
			invoke.Method.MethodName = methodName;
			invoke.Parameters.AddRange(arguments);
			return invoke;
		}
		public CodeVariableDeclarationStatement GenerateVariableDeclaration(string name, string type, string init)
		{
			return GenerateVariableDeclaration(name, type, init, false);
		}
		/// <summary>
		/// With addTags, the simple type name wrapped in type tags replaces the full type name, so
		/// the type can be located in the rendered text later. A null or empty init gives a
		/// declaration without an initializer.
		/// </summary>
		public CodeVariableDeclarationStatement GenerateVariableDeclaration(string name, string type, string init, bool addTags)
		{
			CodeVariableDeclarationStatement decl = new CodeVariableDeclarationStatement();
			decl.Name = name;
			string typeName = SolriNex.Language.GetFullTypeName(type);
			if (addTags)
			{
				typeName = SolriNex.Language.GetSimpleTypeName(type);
				typeName = SolriNex.StrUtil.AddTypeTagsToText(typeName); 
			}
			decl.Type = new CodeTypeReference(typeName);
			if ((init != null) && (init != ""))
				decl.InitExpression = new CodeSnippetExpression(init);
			return decl;
		}
		public CodeVariableDeclarationStatement GenerateVariableDeclaration(string name, string type)
		{
			return GenerateVariableDeclaration(name, type, "", false);
		}
		public CodeVariableDeclarationStatement GenerateVariableDeclaration(string name, string type, bool addTags)
		{
			return GenerateVariableDeclaration(name, type, "", addTags);
		}
		/// <summary>
		/// Renders with this instance's provider and options through the CodeStatement overload.
		/// </summary>
		public string GenerateVariableDeclarationString(string name, string type, string init)
		{
			CodeVariableDeclarationStatement decl = GenerateVariableDeclaration(name, type, init);
			return GenerateCode(decl);
		}
		public string GenerateVariableDeclarationString(string name, string type)
		{
			CodeVariableDeclarationStatement decl = GenerateVariableDeclaration(name, type);
			return GenerateCode(decl);
		}
		/// <summary>
		/// The expression string is inserted as a snippet, so it appears in the output verbatim and
		/// is not parsed.
		/// </summary>
		public CodeAssignStatement GenerateAssignment(string name, string expression)
		{
			CodeAssignStatement assign = new CodeAssignStatement();
			assign.Left = new CodeVariableReferenceExpression(name);
			assign.Right = new CodeSnippetExpression(expression);
			return assign;
		}
		public CodeAssignStatement GenerateAssignment(string name, CodeExpression expression)
		{
			CodeAssignStatement assign = new CodeAssignStatement();
			assign.Left = new CodeVariableReferenceExpression(name);
			assign.Right = expression;
			return assign;
		}
		public string GenerateAssignmentString(string name, string expression)
		{
			CodeAssignStatement assign = GenerateAssignment(name, expression);
			return GenerateCode(assign);
		}
		public string GenerateAssignmentString(string name, CodeExpression expression)
		{
			CodeAssignStatement assign = GenerateAssignment(name, expression);
			return GenerateCode(assign);
		}
		/// <summary>
		/// The return type is resolved to a full type name; no body or parameters are added here.
		/// </summary>
		public CodeMemberMethod GenerateMethod(string name, string type)
		{
			CodeMemberMethod method = new CodeMemberMethod();
			method.Name = name;
			method.ReturnType = new CodeTypeReference(SolriNex.Language.GetFullTypeName(type));
			return method;
		}
		public string GenerateMethodString(string name, string type)
		{
			return GenerateCode(GenerateMethod(name, type));
		}
		public CodeParameterDeclarationExpression GenerateParameter(string name, string type, FieldDirection direction)
		{
			return DevExpress.SolriNex.StructuralParser.CodeDomUtils.GenerateParameter(name, type, direction);
		}
		/// <summary>
		/// Works like the tagged form of GenerateVariableDeclaration: addTags swaps the full type
		/// name for the tagged simple name.
		/// </summary>
		public CodeParameterDeclarationExpression GenerateParameter(string name, string type, FieldDirection direction, bool addTags)
		{
			CodeParameterDeclarationExpression param = new CodeParameterDeclarationExpression();
			param.Name = name;
			string typeName = SolriNex.Language.GetFullTypeName(type);
			if (addTags)
				typeName = SolriNex.StrUtil.AddTypeTagsToText(SolriNex.Language.GetSimpleTypeName(type));
			param.Type = new CodeTypeReference(typeName);
			param.Direction = direction;
			return param;
		}
		public string GenerateParameterString(string name, string type, FieldDirection direction)
		{
			return GenerateCode(GenerateParameter(name, type, direction));
		}
		public CodeParameterDeclarationExpression FindParameter(CodeParameterDeclarationExpressionCollection parameters, string name)
		{
			return DevExpress.SolriNex.StructuralParser.CodeDomUtils.FindParameter(parameters, name);
		}
		public bool ContainsParameter(CodeParameterDeclarationExpressionCollection parameters, string name)
		{
			return DevExpress.SolriNex.StructuralParser.CodeDomUtils.ContainsParameter(parameters, name);
		}
		/// <summary>
		/// Returns a new collection holding the parameters whose Direction matches, in their
		/// original order. A null input yields an empty collection rather than null.
		/// </summary>
		public CodeParameterDeclarationExpressionCollection GetParameters(CodeParameterDeclarationExpressionCollection parameters, FieldDirection direction)
		{
			CodeParameterDeclarationExpressionCollection returnValue = new CodeParameterDeclarationExpressionCollection();
			if (parameters != null)
				for (int i = 0; i < parameters.Count; i++)
					if (parameters[i].Direction == direction)
						returnValue.Add(parameters[i]);
			return returnValue;
		}
		#endregion	
	}
}
