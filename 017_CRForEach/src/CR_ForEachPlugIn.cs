/*
 * Provides a text command that expands templates once for each source element found in a scope,
 * and a string provider that returns an override declaration for the item currently being
 * expanded. When the command runs, its iteration expression is split into a visibility filter, a
 * target item and a scope. The scope resolves to a namespace, the active type's base types, or a
 * single element. The matching children of that scope, plus those in other parts of a partial
 * class, are gathered into ForEachNode lists and chained through the first, between, main and last
 * templates. The item being expanded is kept in _CurrentElement, backed by a stack, and published
 * to the template engine's ForEachElement, where a nested ForEach over "itemElement" and
 * DeclareOverrideItem can read it.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Extensions;
using DevExpress.SolriNex.StructuralParser;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

namespace CR_ForEach
{
	/// <summary>
	/// Kinds of target an iteration can select; Other means a specific element kind resolved
	/// separately into a LanguageElementType.
	/// </summary>
	public enum TargetType
	{
		Locals, Fields, Members, AllElements, Other
	}

	/// <summary>
	/// Immutable record of one matched element: its source node, its name, and the type text
	/// computed when it was collected, which becomes itemType during expansion.
	/// </summary>
	public class ForEachNode
	{
		readonly string _MemberType;
		readonly IElement _Node;
		readonly string _Name = string.Empty;

		public ForEachNode(string memberType, string name, IElement node)
		{
			_MemberType = memberType;
			_Name = name;
			_Node = node;
		}

		public IElement Node { get { return _Node; } }

		public string MemberType { get { return _MemberType; } }

		public string Name { get { return _Name; } }
	}

	public partial class ForEachPlugIn : DevExpress.SolriNex.PlugInCore.StandardPlugIn
	{
		private TextCommand txtCmdForEach;
		private System.ComponentModel.IContainer components;
		private StringBuilder _Expansion;
		/// <summary>
		/// Set per run when the filter is "Abstract" or "MustOverride"; with no visibility filter
		/// it restricts member nodes to abstract ones.
		/// </summary>
		private bool _LookingForAbstractMembers;
		/// <summary>
		/// Element whose templates are being expanded; the "itemElement" scope iterates its
		/// children, which lets templates nest ForEach calls.
		/// </summary>
		private DevExpress.SolriNex.StructuralParser.IElement _CurrentElement;
		private DevExpress.SolriNex.Extensions.StringProvider strDeclareOverrideItem;
		/// <summary>
		/// Saves the outer _CurrentElement while an inner item is expanded, so the outer item is
		/// restored afterwards.
		/// </summary>
		private Stack _ElementStack = new Stack();
		/// <summary>
		/// Active element captured at the start of a run, used as the reference point for relative
		/// type names when the source's Active is null; cleared when the run ends.
		/// </summary>
		private DevExpress.SolriNex.StructuralParser.LanguageElement _Active;

		public ForEachPlugIn()
		{
			InitializeComponent();
		}

		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
		}

		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}

		#region InitializeComponent
		/// <summary>
		/// Registers the "ForEach" command with five string parameters and the DeclareOverrideItem
		/// provider, then hooks both handlers; the command handler reads the parameters back by
		/// these same names.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			DevExpress.SolriNex.Core.Parameter iterationBoundsParameter = new DevExpress.SolriNex.Core.Parameter((DevExpress.SolriNex.Core.ParameterType)new DevExpress.SolriNex.Core.StringParameterType());
			DevExpress.SolriNex.Core.Parameter templateParameter = new DevExpress.SolriNex.Core.Parameter((DevExpress.SolriNex.Core.ParameterType)new DevExpress.SolriNex.Core.StringParameterType());
			DevExpress.SolriNex.Core.Parameter firstTemplateParameter = new DevExpress.SolriNex.Core.Parameter((DevExpress.SolriNex.Core.ParameterType)new DevExpress.SolriNex.Core.StringParameterType());
			DevExpress.SolriNex.Core.Parameter betweenTemplateParameter = new DevExpress.SolriNex.Core.Parameter((DevExpress.SolriNex.Core.ParameterType)new DevExpress.SolriNex.Core.StringParameterType());
			DevExpress.SolriNex.Core.Parameter lastTemplateParameter = new DevExpress.SolriNex.Core.Parameter((DevExpress.SolriNex.Core.ParameterType)new DevExpress.SolriNex.Core.StringParameterType());
			this.txtCmdForEach = new DevExpress.SolriNex.Core.TextCommand(this.components);
			this.strDeclareOverrideItem = new DevExpress.SolriNex.Extensions.StringProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.txtCmdForEach)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.strDeclareOverrideItem)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// txtCmdForEach
			// 
			this.txtCmdForEach.CommandName = "ForEach";
			this.txtCmdForEach.Description = "Iterates through LanguageElements in the active or specified scope (Me, this, bas" +
				"e, inherited, method, property, ClipType, ClipClass, File, or block) calling th" +
				"e specified template once for each item found. Elements that can be iterated " +
				"include Field, Parameter, Property, Member, Method, Event, Class, etc. Members" +
				" can be preceded by a visibility filter (e.g,. \"public\", \"private\", etc.). I" +
				"nside the template you\'re calling, use «?Get(itemName)» and «?Get(itemType)»" +
				" to get the name and type of each item iterated.";
			iterationBoundsParameter.DefaultValue = "Public Member";
			iterationBoundsParameter.Description = "The elements to iterate through. Elements that can be iterated include Field, Para" +
				"meter, Property, Member, Method, Event, Class, etc. Elements can include a vis" +
				"ibility prefix, such as public, protected, private, internal, abstract, or MustI" +
				"nherit. For example, \"public property in base\" would iterate through each pub" +
				"lic property in the ancestor class.";
			iterationBoundsParameter.Name = "iterationBounds";
			iterationBoundsParameter.Optional = false;
			templateParameter.DefaultValue = "";
			templateParameter.Description = "The template to call for each item found. Inside this template you can use «?Get" +
				"(itemName)» and «?Get(itemType)» to get the name and type of each item iterate" +
				"d.";
			templateParameter.Name = "template";
			templateParameter.Optional = false;
			firstTemplateParameter.DefaultValue = "";
			firstTemplateParameter.Description = "The first template to call before the main template";
			firstTemplateParameter.Name = "firstTemplate";
			firstTemplateParameter.Optional = true;
			betweenTemplateParameter.DefaultValue = "";
			betweenTemplateParameter.Description = "The template to call between each call to the main template. This template will on" +
				"ly be called if there are two or more elements iterated over.";
			betweenTemplateParameter.Name = "betweenTemplate";
			betweenTemplateParameter.Optional = true;
			lastTemplateParameter.DefaultValue = "";
			lastTemplateParameter.Description = "The last template to call after the main template";
			lastTemplateParameter.Name = "lastTemplate";
			lastTemplateParameter.Optional = true;
			this.txtCmdForEach.Parameters.Add(iterationBoundsParameter);
			this.txtCmdForEach.Parameters.Add(templateParameter);
			this.txtCmdForEach.Parameters.Add(firstTemplateParameter);
			this.txtCmdForEach.Parameters.Add(betweenTemplateParameter);
			this.txtCmdForEach.Parameters.Add(lastTemplateParameter);
			this.txtCmdForEach.Execute += new DevExpress.SolriNex.Core.ExecuteEventHandler(this.txtCmdForEach_Execute);
			// 
			// strDeclareOverrideItem
			// 
			this.strDeclareOverrideItem.Description = "Returns a member override declaration for the abstract ForEach item. You can use the ForEach TextCommand like this: \r\n" +
				"\r\n" +
				"«ForEach(abstact method in base,TemplateToExpand)»\r\n" +
				"\r\n" +
				"Then inside your TemplateToExpand template, reference this DeclareOverrideItem StringProvider. This will create overrides for each abstract method found in the ancestor classes.\r\n" +
				"\r\n";
			this.strDeclareOverrideItem.DisplayName = "DeclareOverrideItem";
			this.strDeclareOverrideItem.ProviderName = "DeclareOverrideItem";
			this.strDeclareOverrideItem.Register = true;
			this.strDeclareOverrideItem.GetString += new DevExpress.SolriNex.Core.GetStringEventHandler(this.strDeclareOverrideItem_GetString);
			((System.ComponentModel.ISupportInitialize)(this.txtCmdForEach)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.strDeclareOverrideItem)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion

		/// <summary>
		/// The loop stops before the last token so that a match always has a following token to
		/// serve as the scope; returns -1 when no earlier token equals "in".
		/// </summary>
		private int GetInKeywordIndex(string[] tokens)
		{
			for (int i = 0; i < tokens.Length - 1; i++)
			{
				string testToken = tokens[i];
				if (IgnoreCaseMatch(testToken, "in"))
					return i;
			}
			return -1;
		}

		/// <summary>
		/// Compares the filter case-insensitively with the language's keyword for the visibility,
		/// and falls back to the enum name when the language offers none.
		/// </summary>
		private bool VisibilityMatch(string testFilter, MemberVisibility memberVisibility)
		{
			string strVisibility;
			if (SolriNex.Language.GetVisibility(memberVisibility, out strVisibility))
				return IgnoreCaseMatch(testFilter, strVisibility);
			else
				return IgnoreCaseMatch(testFilter, memberVisibility.ToString());
		}

		private bool IgnoreCaseMatch(string testStr1, string testStr2)
		{
			return String.Compare(testStr1, testStr2, true) == 0;
		}

		/// <summary>
		/// Splits on single spaces. For "public property in base" the tokens are [public, property,
		/// in, base]: "in" is at 2, so scope = "base", targetItem = "property" and filter =
		/// "public". For "Member" there is no "in", so targetItem = "Member" and filter and scope
		/// stay "". Any extra leading tokens are ignored.
		/// </summary>
		private bool GetIterationParameters(string iterationExpression, out string scope, out string filter, out string targetItem)
		{
			targetItem = "";
			string[] tokens = iterationExpression.Split(' ');
			int inIndex = GetInKeywordIndex(tokens);
			scope = "";
			filter = "";
			int upIndex;
			if (inIndex >= 0)
			{
				scope = tokens[inIndex + 1];
				upIndex = inIndex - 1;
			}
			else
				upIndex = tokens.Length - 1;
			// Only reached when "in" is the first token, which leaves no target before it.
			if (upIndex < 0)
				return false;
			targetItem = tokens[upIndex];
			if (upIndex > 0)
				filter = tokens[upIndex - 1];
			return true;
		}

		/// <summary>
		/// Checks the visibilities in a fixed order and returns the first that matches. Illegal
		/// means no visibility filter: either the filter is empty or it is a word such as
		/// "abstract" that the caller handles itself.
		/// </summary>
		private MemberVisibility GetMemberVisibility(string filter)
		{
			if (filter == "")
				return MemberVisibility.Illegal;

			if (VisibilityMatch(filter, MemberVisibility.Public))
				return MemberVisibility.Public;
			if (VisibilityMatch(filter, MemberVisibility.PublicProtected))
				return MemberVisibility.PublicProtected;
			if (VisibilityMatch(filter, MemberVisibility.PublicInternal))
				return MemberVisibility.PublicInternal;
			if (VisibilityMatch(filter, MemberVisibility.Protected))
				return MemberVisibility.Protected;
			if (VisibilityMatch(filter, MemberVisibility.ProtectedInternal))
				return MemberVisibility.ProtectedInternal;
			if (VisibilityMatch(filter, MemberVisibility.Internal))
				return MemberVisibility.Internal;
			if (VisibilityMatch(filter, MemberVisibility.Private))
				return MemberVisibility.Private;

			return MemberVisibility.Illegal;
		}

		/// <summary>
		/// Maps the item named in the iteration to what the children are matched against: "local",
		/// "field", "member" and "element" (or "all") to their target types, any other name to
		/// the element kind it names ("method", "properties"...), singular or plural.
		/// </summary>
		private void GetTargetDetails(string targetItem, out LanguageElementType targetElementType, out TargetType targetType)
		{
			// Stays Unknown unless TargetType.Other finds a matching element kind.
			targetElementType = LanguageElementType.Unknown;
			if (IgnoreCaseMatch(targetItem, "local") || IgnoreCaseMatch(targetItem, "locals"))
				targetType = TargetType.Locals;
			else if (IgnoreCaseMatch(targetItem, "field") || IgnoreCaseMatch(targetItem, "fields"))
				targetType = TargetType.Fields;
			else if (IgnoreCaseMatch(targetItem, "member") || IgnoreCaseMatch(targetItem, "members"))
				targetType = TargetType.Members;
			else if (IgnoreCaseMatch(targetItem, "element") || IgnoreCaseMatch(targetItem, "elements") || IgnoreCaseMatch(targetItem, "all"))
				targetType = TargetType.AllElements;
			else
			{
				targetType = TargetType.Other;
				// Four candidate singular forms are tried against the enum names, and the first
				// that matches wins. For "classes" these are "classes", "classe", "class" and
				// "class"; for "properties" the fourth form, "propert" + "y", gives "property". If
				// none matches, the type stays Unknown.
				string[] names = { targetItem, targetItem.TrimEnd('s', 'S'), targetItem.Length > 2 ? targetItem.Substring(0, targetItem.Length - 2) : targetItem,
					targetItem.Length > 3 ? targetItem.Substring(0, targetItem.Length - 3) + "y" : targetItem };
				foreach (string name in names)
					foreach (string kind in Enum.GetNames(typeof(LanguageElementType)))
						if (IgnoreCaseMatch(kind, name))
						{
							targetElementType = (LanguageElementType)Enum.Parse(typeof(LanguageElementType), kind);
							return;
						}
			}
		}

		/// <summary>
		/// An empty scope, "Me" or "this" means the active type, and any unrecognised word is
		/// looked up as a type name. The result can be null, in which case nothing is iterated.
		/// </summary>
		private IElement GetScopeElement(string scopeStr)
		{
			IElement scopeElement = null;
			if (scopeStr == "" || IgnoreCaseMatch(scopeStr, "Me") || IgnoreCaseMatch(scopeStr, "this"))
			{
				scopeElement = SolriNex.Source.ActiveType;
			}
			else if (IgnoreCaseMatch(scopeStr, "Block"))
			{
				scopeElement = SolriNex.Source.ActiveMethodOrPropertyAccessor;
			}
			else if (IgnoreCaseMatch(scopeStr, "Method"))
			{
				scopeElement = SolriNex.Source.ActiveMethod;
			}
			else if (IgnoreCaseMatch(scopeStr, "itemElement"))
			{
				scopeElement = _CurrentElement;
			}
			else if (IgnoreCaseMatch(scopeStr, "Property"))
			{
				scopeElement = SolriNex.Source.ActiveProperty;
			}
			else if (IgnoreCaseMatch(scopeStr, "ClipType"))
			{
				scopeElement = SolriNex.Clipboard.LastType;
			}
			else if (IgnoreCaseMatch(scopeStr, "ClipClass"))
			{
				// The clipboard text is used directly as the type name to find.
				string className = SolriNex.Clipboard.GetText();
				scopeElement = SolriNex.Source.FindType(className);
			}
			else if (IgnoreCaseMatch(scopeStr, "File"))
			{
				scopeElement = SolriNex.Source.ActiveFileNode;
			}
			else
			{
				scopeElement = SolriNex.Source.FindType(scopeStr);
			}
			return scopeElement;
		}

		/// <summary>
		/// With no visibility filter every node passes, except that in abstract mode member nodes
		/// must be abstract; non-member nodes still pass in that mode. With a visibility filter,
		/// only members with exactly that visibility pass.
		/// </summary>
		private bool VisibilityMatches(MemberVisibility memberVisibility, IElement node)
		{
			if (memberVisibility == MemberVisibility.Illegal)
			{
				if (_LookingForAbstractMembers && (node is IMemberElement))
				{
					IMemberElement memberElement = (IMemberElement)node;
					return memberElement.IsAbstract;
				}
				else
					return true;
			}
			if (!(node is IMemberElement))
				return false;
			IMemberElement currentMemberElement = (IMemberElement)node;
			return (currentMemberElement.Visibility == memberVisibility);
		}

		/// <summary>
		/// Fields and Locals both test for a variable, initialized or not, or a constant (a local
		/// may be implicit too) but differ in where the node sits. Fields need a class or struct
		/// parent; Locals need an enclosing member. Unmatched element types fall through and
		/// return false.
		/// </summary>
		private bool TargetMatches(IElement node, IElement parent, LanguageElementType elementType, TargetType targetType)
		{
			// AllElements and Members are decided at once; the other kinds are only tested when
			// the node's element type qualifies.
			if (targetType == TargetType.AllElements)
				return true;

			if (targetType == TargetType.Members)
				return (node is IMemberElement);

			if (targetType == TargetType.Fields)
			{
				if (node.ElementType == LanguageElementType.Variable
					|| node.ElementType == LanguageElementType.InitializedVariable
					|| node.ElementType == LanguageElementType.Const)
				{
					return (parent is IClassElement) || (parent is IStructElement);
				}
			}

			if (targetType == TargetType.Locals)
			{
				if (node.ElementType == LanguageElementType.Variable
					|| node.ElementType == LanguageElementType.InitializedVariable
					|| node.ElementType == LanguageElementType.ImplicitVariable
					|| node.ElementType == LanguageElementType.Const)
				{
					return node.ParentMember != null;
				}
			}

			if (targetType == TargetType.Other)
				return (elementType == node.ElementType);
			return false;
		}

		/// <summary>
		/// Searches the primary templates with that name in order and returns the first item whose
		/// context matches the current position, or null if none does.
		/// </summary>
		private TemplateData GetTemplateData(string name)
		{
			TemplateList templateList = SolriNex.Templates.Primary.FromName(name);
			for (int j = 0; j < templateList.Count; j++)
			{
				Template template = templateList[j];
				for (int i = 0; i < template.Items.Count; i++)
				{
					TemplateData templateData = template.Items[i];
					if (templateData.ContextMatches())
					{
						return templateData;
					}
				}
			}
			return null;
		}

		private string GetTypeName(Expression type)
		{
			return DevExpress.SolriNex.Core.SolriNex.Language.GenerateExpressionCode(type);
		}

		private string GetQualifiedTypeName(ITypeElement type)
		{
			return GetQualifiedTypeName(type, null);
		}

		/// <summary>
		/// Builds a qualifier relative to the active element. When a member's type reference is
		/// given, its type arguments are copied onto the qualifier so that generic arguments appear
		/// in the generated name.
		/// </summary>
		private string GetQualifiedTypeName(ITypeElement type, TypeReferenceExpression memberType)
		{
			LanguageElement active = DevExpress.SolriNex.Core.SolriNex.Source.Active;
			// Falls back to the element captured when the command started.
			if (active == null)
				active = _Active;
			TypeReferenceExpression qualifier = DevExpress.SolriNex.StructuralParser.SourceModelUtils.GetRelativeQualifier(active, type);
			if (memberType != null)
				qualifier.TypeArguments = memberType.TypeArguments;
			return DevExpress.SolriNex.Core.SolriNex.Language.GenerateElement(qualifier);
		}

		/// <summary>
		/// Works out the text that becomes itemType. A typed member uses its declared type,
		/// qualified when the declaration resolves. An enum member uses its parent type. A type
		/// element uses itself, and any other node uses its parent type or "Unknown".
		/// </summary>
		private string GetMemberTypeName(IElement node, IElement parent)
		{
			string memberTypeName = null;
			ITypeElement memberTypeDeclaration = null;

			// is node a member element (field, property, method, etc.)
			if ((node is IMemberElement) && (node is IHasType))
			{
				IHasType hasTypeMemberElement = (IHasType)node;
				if (hasTypeMemberElement.Type != null)
				{
					// Gives the unqualified text first, so a type whose declaration cannot be
					// found still gets a name.
					TypeReferenceExpression memberType = (TypeReferenceExpression)hasTypeMemberElement.Type.ToLanguageElement();
					memberTypeName = GetTypeName(memberType);
					memberTypeDeclaration = DevExpress.SolriNex.Core.SolriNex.Source.GetDeclaration(hasTypeMemberElement.Type) as ITypeElement;
					if(memberTypeDeclaration != null)
						memberTypeName = GetQualifiedTypeName(memberTypeDeclaration, memberType);
				}
				else
				{
					// Covers members whose IHasType.Type is null by reading the member's own type
					// reference instead.
					Member memberElement = node.ToLanguageElement() as Member;
					if (memberElement != null)
					{
						memberTypeName = GetTypeName(memberElement.MemberTypeReference);
						memberTypeDeclaration = DevExpress.SolriNex.Core.SolriNex.Source.GetDeclaration(memberElement.MemberTypeReference) as ITypeElement;
						if(memberTypeDeclaration != null)
							memberTypeName = GetQualifiedTypeName(memberTypeDeclaration, memberElement.MemberTypeReference);
					}
				}
				if (memberTypeName == null)
				{
					if (node is IEnumElement && parent is ITypeElement)
					{
						memberTypeDeclaration = (ITypeElement)parent;
						memberTypeName = GetQualifiedTypeName(memberTypeDeclaration);
					}
				}
			}
			else
			{
				// is node a type element (class, struct, interface, etc)
				if (node is ITypeElement)
				{
					memberTypeDeclaration = (ITypeElement)node;
					memberTypeName = GetQualifiedTypeName(memberTypeDeclaration);
				}
				else
					if (parent is ITypeElement)
				{
					memberTypeDeclaration = (ITypeElement)parent;
					memberTypeName = GetQualifiedTypeName(memberTypeDeclaration);
				}
				else
					memberTypeName = "Unknown";
			}

			// Built-in types take the language's simple name; every other name has its namespace
			// stripped, which also leaves the relative qualifier unqualified.
			if (SolriNex.Language.IsBuiltInType(memberTypeName))
				memberTypeName = DevExpress.SolriNex.Core.SolriNex.Language.GetSimpleTypeName(memberTypeName);
			else
				memberTypeName = SolriNex.Source.StripNamespace(memberTypeName);
			return memberTypeName;
		}


		/// <summary>
		/// An empty template name is skipped, so optional templates left at their default of "" do
		/// nothing. The item's name and type are set through the "Set" string provider as
		/// "name,value" before expansion, so the template can read them.
		/// </summary>
		private void ExpandTemplate(string template, ForEachNode forEachNode)
		{
			if (template == string.Empty || forEachNode == null)
				return;
			string itemName = forEachNode.Name;
			SolriNex.Strings.Get("Set", "itemName," + itemName);
			string itemType = forEachNode.MemberType;
			SolriNex.Strings.Get("Set", "itemType," + itemType);
			SolriNex.Templates.ExpandTemplate(template);
		}

		/// <summary>
		/// Expands the templates for a single item. The first item gets firstTemplate and each
		/// later item gets betweenTemplate before the main template. For three items the sequence
		/// is first, main, between, main, between, main. The counter is passed by ref so that it
		/// carries across the whole list.
		/// </summary>
		private void ChainTemplate(ForEachNode node, string templateToCall, string firstTemplate,
			string betweenTemplate, ref int numElementsIterated)
		{
			// Pushes before _CurrentElement is overwritten; the finally block's pop restores the
			// previous element even if an expansion throws.
			PushElement();
			try
			{
				_CurrentElement = node.Node;
				// Published so that DeclareOverrideItem and templates can see the item being
				// expanded.
				SolriNex.Templates.ForEachElement = _CurrentElement;
				if (numElementsIterated == 0)
					ExpandTemplate(firstTemplate, node);
				else
					if (numElementsIterated > 0)
					ExpandTemplate(betweenTemplate, node);
				ExpandTemplate(templateToCall, node);
				numElementsIterated++;
			}
			finally
			{
				PopElement();
			}
		}

		/// <summary>
		/// Runs one full first/between/main/last sequence over a list. A null or empty list expands
		/// nothing, not even the first or last template.
		/// </summary>
		private void ChainTemplate(string templateToCall, string firstTemplate, string betweenTemplate,
			string lastTemplate, List<ForEachNode> fullTypeNames)
		{
			if (fullTypeNames == null)
				return;
			int numElementsIterated = 0;
			ForEachNode node = ChainChildren(templateToCall, firstTemplate, betweenTemplate, ref numElementsIterated, fullTypeNames);
			if (node != null)
			{
				// lastTemplate runs once, after the loop, with the last item's name and type.
				PushElement();
				try
				{
					ExpandTemplate(lastTemplate, node);
				}
				finally
				{
					PopElement();
				}
			}
		}

		/// <summary>
		/// Returns the last node processed, or null when the list is empty; the caller relies on
		/// this to decide whether to run lastTemplate.
		/// </summary>
		private ForEachNode ChainChildren(string templateToCall, string firstTemplate, string betweenTemplate, ref int numElementsIterated, List<ForEachNode> fullTypeNames)
		{
			int numTypes = fullTypeNames.Count;
			ForEachNode forEachNode = null;
			for (int i = 0; i < numTypes; i++)
			{
				forEachNode = fullTypeNames[i];
				ChainTemplate(forEachNode, templateToCall, firstTemplate, betweenTemplate, ref numElementsIterated);
			}
			return forEachNode;
		}

		/// <summary>
		/// Resolves a namespace by its full name through the active project; returns null when
		/// there is no active project or the name is not a namespace there.
		/// </summary>
		private INamespaceElement GetNamespaces(string name)
		{
			ProjectElement project = SolriNex.Source.ActiveProject;
			if (project == null)
				return null;
			return project.FindElementByFullName(name) as INamespaceElement;
		}

		/// <summary>
		/// Works only when the active type is a TypeDeclaration with base types. Lists for all base
		/// types are collected first and then expanded, so each base type gets its own
		/// first/between/last sequence.
		/// </summary>
		private void ChainTemplateThroughAncestors(MemberVisibility memberVisibility, LanguageElementType targetElementType,
			TargetType targetType, string templateToCall, string firstTemplate, string betweenTemplate, string lastTemplate)
		{
			TypeDeclaration activeType = SolriNex.Source.ActiveType as TypeDeclaration;
			if (activeType == null)
				return;
			ITypeElement[] baseTypes = activeType.GetBaseTypes();
			if (baseTypes == null)
				return;

			Dictionary<ITypeElement, List<ForEachNode>> groups = new Dictionary<ITypeElement, List<ForEachNode>>();
			foreach (ITypeElement baseType in baseTypes)
			{
				List<ForEachNode> fullNames = GetFullTypeNames(baseType, memberVisibility,
					targetElementType, targetType);
				if (fullNames != null)
					groups[baseType] = fullNames;
			}
			foreach (ITypeElement baseType in baseTypes)
			{
				List<ForEachNode> forEachNodes = groups[baseType];
				ChainTemplate(templateToCall, firstTemplate, betweenTemplate, lastTemplate, forEachNodes);
			}
		}

		/// <summary>
		/// Iterates the namespace element resolved from the active namespace's full name, rather
		/// than the active Namespace node itself.
		/// </summary>
		private void ChainTemplateThroughNamespaces(MemberVisibility memberVisibility, LanguageElementType targetElementType,
			TargetType targetType, string templateToCall, string firstTemplate, string betweenTemplate, string lastTemplate)
		{
			Namespace activeNamespace = SolriNex.Source.ActiveNamespace;
			if (activeNamespace == null)
				return;
			string namespaceName = activeNamespace.FullName;
			INamespaceElement namespaceElement = GetNamespaces(namespaceName);
			if (namespaceElement == null)
				return;

			List<ForEachNode> forEachNodes = GetFullTypeNames(namespaceElement, memberVisibility,
				targetElementType, targetType);
			ChainTemplate(templateToCall, firstTemplate, betweenTemplate, lastTemplate, forEachNodes);
		}

		/// <summary>
		/// Parses the expression, resolves the target kind and the filter, then dispatches on
		/// scope: "Namespace", "base"/"inherited", or a single scope element.
		/// </summary>
		void txtCmdForEach_Execute(DevExpress.SolriNex.Core.ExecuteTextCommandEventArgs ea)
		{
			string iterationBoundsStr = txtCmdForEach.Parameters.GetString("iterationBounds");
			string templateToCall = txtCmdForEach.Parameters.GetString("template");
			string firstTemplate = txtCmdForEach.Parameters.GetString("firstTemplate");
			string betweenTemplate = txtCmdForEach.Parameters.GetString("betweenTemplate");
			string lastTemplate = txtCmdForEach.Parameters.GetString("lastTemplate");
			string scope, filter, targetItem;
			if (!GetIterationParameters(iterationBoundsStr, out scope, out filter, out targetItem))
				return;
			// Reset each run so that an earlier abstract search does not affect this one.
			_LookingForAbstractMembers = false;
			LanguageElementType targetElementType;
			TargetType targetType;
			GetTargetDetails(targetItem, out targetElementType, out targetType);
			MemberVisibility memberVisibility = GetMemberVisibility(filter);
			if (memberVisibility == MemberVisibility.Illegal)
			{
				// Only an unrecognised filter can switch on abstract mode; a real visibility
				// always takes precedence.
				if (IgnoreCaseMatch(filter, "Abstract") || IgnoreCaseMatch(filter, "MustOverride"))
				{
					_LookingForAbstractMembers = true;
				}
			}
			// BeginUpdate is paired with EndUpdate in the finally block, so an exception during
			// expansion still ends the update.
			SolriNex.Source.BeginUpdate();
			_Active = SolriNex.Source.Active;
			try
			{
				_Expansion = new StringBuilder();
				if (IgnoreCaseMatch(scope, "Namespace"))
				{
					ChainTemplateThroughNamespaces(memberVisibility, targetElementType, targetType,
						templateToCall, firstTemplate, betweenTemplate, lastTemplate);
				}
				else
					if (IgnoreCaseMatch(scope, "base") || IgnoreCaseMatch(scope, "inherited"))
				{
					ChainTemplateThroughAncestors(memberVisibility, targetElementType, targetType,
						templateToCall, firstTemplate, betweenTemplate, lastTemplate);
				}
				else
				{
					IElement scopeElement = GetScopeElement(scope);
					List<ForEachNode> fullTypeNames = GetFullTypeNames(scopeElement, memberVisibility,
						targetElementType, targetType);
					ChainTemplate(templateToCall, firstTemplate, betweenTemplate, lastTemplate, fullTypeNames);
				}
				// The expansion buffer is recreated on each run, and its text is expanded at the
				// empty source point once all iteration has finished.
				ea.TextDocument.ExpandText(DevExpress.SolriNex.StructuralParser.SourcePoint.Empty, _Expansion.ToString());
			}
			finally
			{
				_Active = null;
				SolriNex.Source.EndUpdate();
			}
		}

		/// <summary>
		/// Returns the other parts of a partial class that have at least one node, excluding the
		/// active part itself. Returns null when the class is not partial, has no project, cannot
		/// be found by full name, or converts to no elements.
		/// </summary>
		private LanguageElementCollection GetPartialClasses(Class activeClass)
		{
			if (activeClass == null || !activeClass.IsPartial)
				return null;
			IProjectElement project = activeClass.Project;
			if (project == null)
				return null;
			IElement partialItem = null;
			// Symbol sync is suspended only for the lookup and is re-enabled in the finally block.
			project.SourceModel.DisableSymbolsSync();
			try
			{
				partialItem = project.FindElementByFullName(activeClass.FullName);
			}
			finally
			{
				project.SourceModel.EnableSymbolsSync();
			}
			if (partialItem == null)
				return null;
			LanguageElementCollection partials = DevExpress.SolriNex.StructuralParser.LanguageElementRestorer.ConvertToLanguageElements(partialItem);
			if (partials == null || partials.Count == 0)
				return null;
			LanguageElementCollection realPartials = new LanguageElementCollection();
			foreach (LanguageElement partial in partials)
			{
				if (partial != activeClass)
				{
					int nodeCount = partial.NodeCount;
					if (nodeCount > 0)
						realPartials.Add(partial);
				}
			}
			return realPartials;
		}

		/// <summary>
		/// A null scope yields null, which ChainTemplate treats as nothing to iterate. Otherwise
		/// the scope's own children come first, followed by those of any other partial parts, each
		/// in source order.
		/// </summary>
		private List<ForEachNode> GetFullTypeNames(IElement scopeElement, MemberVisibility memberVisibility,
		  LanguageElementType targetElementType, TargetType targetType)
		{
			if (scopeElement == null)
				return null;
			IElementCollection scopeElementChildren = scopeElement.Children;
			List<ForEachNode> result = new List<ForEachNode>();
			AddChild(result, scopeElement, scopeElementChildren, memberVisibility, targetElementType, targetType);
			CheckForPartial(result, scopeElement, memberVisibility, targetElementType, targetType);
			return result;
		}

		/// <summary>
		/// Only classes are checked. Each other part is passed as the parent, so the Fields test
		/// sees a class parent for members declared in that part.
		/// </summary>
		private void CheckForPartial(List<ForEachNode> result, IElement scopeElement, MemberVisibility memberVisibility, LanguageElementType targetElementType, TargetType targetType)
		{
			if (scopeElement.ElementType != LanguageElementType.Class)
				return;
			LanguageElementCollection partialClasses = GetPartialClasses(scopeElement as Class);
			if (partialClasses != null && partialClasses.Count != 0)
				foreach (LanguageElement partial in partialClasses)
				{
					NodeList nextClassElementNodes = partial.Nodes;
					AddChild(result, partial, nextClassElementNodes, memberVisibility, targetElementType, targetType);
				}
		}

		/// <summary>
		/// The visibility filter is applied before the target test, and type names are computed
		/// only for nodes that pass both; the order of the nodes is preserved.
		/// </summary>
		private void AddChild(List<ForEachNode> result, IElement scopeElement, NodeList scopeElementNodes, MemberVisibility memberVisibility,
			LanguageElementType targetElementType, TargetType targetType)
		{
			foreach (IElement eachNode in scopeElementNodes)
			{
				if (!VisibilityMatches(memberVisibility, eachNode))
					continue;
				if (!TargetMatches(eachNode, scopeElement, targetElementType, targetType))
					continue;

				string memberTypeName = GetMemberTypeName(eachNode, scopeElement);
				result.Add(new ForEachNode(memberTypeName, eachNode.Name, eachNode));
			}
		}

		/// <summary>
		/// With an empty stack, the current element becomes null. ForEachElement is updated each
		/// time so that it tracks the restored element.
		/// </summary>
		private void PopElement()
		{
			if (_ElementStack.Count > 0)
				_CurrentElement = (IElement)_ElementStack.Pop();
			else
				_CurrentElement = null;
			SolriNex.Templates.ForEachElement = _CurrentElement;
		}

		private void PushElement()
		{
			if (_CurrentElement != null)
				_ElementStack.Push(_CurrentElement);
		}

		/// <summary>
		/// Reads the element that ChainTemplate published. For a member it returns that member's
		/// override code, passing true when the member is not abstract; for any other node the
		/// value is left unset.
		/// </summary>
		private void strDeclareOverrideItem_GetString(DevExpress.SolriNex.Core.GetStringEventArgs ea)
		{
			IElement node = SolriNex.Templates.ForEachElement;
			if (node is IMemberElement)
			{
				IMemberElement memberElement = (IMemberElement)node;
				string value = memberElement.GetOverrideCode(!memberElement.IsAbstract);
				ea.Value = value;
			}
		}
	}
}
