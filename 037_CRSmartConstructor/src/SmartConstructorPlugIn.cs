/*
 * Generates constructors, and optionally read-only properties, for the class, struct or module
 * around the caret, through two text commands. SmartConstructor loads options, snapshots the
 * active view, caret and every part of the type. It gathers instance fields and auto-properties,
 * drops those already initialized, then either applies at once or builds a field picker. The
 * picker is shown when a template expansion finishes. ApplySmartConstructor joins text snippets
 * for an optional serialization constructor, the main constructor and properties, and inserts them
 * as one undo step. Then it formats the result and declares namespaces. Instance fields carry the
 * state from command to dialog, and ClearFields resets it.
 */
namespace CR_SmartConstructor
{
using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Forms;

using DevExpress.SolriNex.Diagnostics.General;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Interop.OLE.Helpers;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.StructuralParser.CodeAnalysis;

using DevExpress.ZenmeRix.Controls.XtraEditors;

public class SmartConstructorPlugIn : StandardPlugIn
{
#region Private Variables
	/// <summary>
	/// Snippet lists hold this value as separate entries, and AddSmartConstructorExpansion compares
	/// the last entry against it so no double break is added.
	/// </summary>
	private const string STR_LineTerminator = "\r\n";
	/// <summary>
	/// Threshold used with _SelectWhenGrater: when that option is on and the candidate count is at
	/// most this value, the picker is skipped.
	/// </summary>
	private int _MaxFieldsCount;
	private bool _AlwaysSelect;
	private bool _SelectWhenGrater;
	private bool _NeverSelect;
	private bool _GenerateProperties;
	private bool _GenerateXmlComments;
	private bool _GenerateBaseFields;
	private bool _UseSerialization;

	/// <summary>
	/// Set by GetPropertiesInsertionPoint when properties land at the very end of the type block;
	/// FormatRange then formats the whole type instead of the inserted range.
	/// </summary>
	private bool _FormatClass;
	/// <summary>
	/// Set once the main constructor text has been queued; lets FormatRange format the inserted
	/// range when whole-type formatting was not chosen.
	/// </summary>
	private bool _FormatActiveRange;

	private string _DefaultSummaryText;
	private ElementBuilder _Builder;
	private ITypeElement _TypeElement;
	/// <summary>
	/// A clone of the declaration under the caret; the generated constructor takes its name, static
	/// flag and struct-ness from it.
	/// </summary>
	private TypeDeclaration _ActiveTypeDeclaration;
	private MemberVisibility _TypeVisibility;
	/// <summary>
	/// Clones of every part of the type, with the active part's entry being _ActiveTypeDeclaration
	/// itself; fields are collected across all of them.
	/// </summary>
	private LanguageElementCollection _TypeDeclarations;
	private LanguageElementCollection _BaseTypes;
	private NodeList _TypeAttributes;
	private IMethodElement _InitializeComponentMethod;
	private TextView _ActiveView;
	private TextDocument _ActiveDocument;
	/// <summary>
	/// Only non-null while ApplySmartConstructor runs; the visibility checks resolve field types
	/// against it and skip resolution when it is null.
	/// </summary>
	private LanguageElement _ResolvePoint;
	/// <summary>
	/// Caret captured when variables are initialized, so it can be restored after the picker has
	/// taken focus.
	/// </summary>
	private SourcePoint _Caret;
	/// <summary>
	/// Candidate members after filtering; _AvailableFields starts as a copy and is replaced by the
	/// picker's selection, while this list still feeds the serialization constructor.
	/// </summary>
	private ArrayList _Fields;
	private ArrayList _AvailableFields;
	private StringCollection _ClassProperties;
	/// <summary>
	/// Non-null from CreateFieldsDialog until the dialog closes; its presence is what makes
	/// ehAfterTemplateExpand show it.
	/// </summary>
	private CheckFieldsDialog _FieldsDialog;
#endregion //Private Variables

#region oTor
	public SmartConstructorPlugIn()
	{
		InitializeComponent();
	}

	public override void InitializePlugIn()
	{
		base.InitializePlugIn();
		// Paired with the removal in FinalizePlugIn; removing a freshly created delegate works
		// because delegates compare equal by target and method.
		DevExpress.SolriNex.Core.EventNexus.AfterTemplateExpand += new DevExpress.SolriNex.Core.AfterTemplateExpandEventHandler(ehAfterTemplateExpand);
	}

	public override void FinalizePlugIn()
	{
		DevExpress.SolriNex.Core.EventNexus.AfterTemplateExpand -= new DevExpress.SolriNex.Core.AfterTemplateExpandEventHandler(ehAfterTemplateExpand);
		base.FinalizePlugIn();
	}

	#region Component Designer generated code
	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
		this.components = new System.ComponentModel.Container();
		this.txtSmartConstructor = new DevExpress.SolriNex.Core.TextCommand(this.components);
		this.txtDefaultConstructor = new DevExpress.SolriNex.Core.TextCommand(this.components);
		this.FieldsHint = new DevExpress.SolriNex.PlugInCore.BigHint(this.components);
		((System.ComponentModel.ISupportInitialize)(this.txtSmartConstructor)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.txtDefaultConstructor)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.FieldsHint)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
		// 
		// txtSmartConstructor
		// 
		this.txtSmartConstructor.CommandName = "SmartConstructor";
		this.txtSmartConstructor.Description = "Generates constructor for the current class";
		this.txtSmartConstructor.Execute += new DevExpress.SolriNex.Core.ExecuteEventHandler(this.txtSmartConstructor_Execute);
		this.txtSmartConstructor.AfterExpand += new DevExpress.SolriNex.Core.AfterTextExpansionEventHandler(this.txtSmartConstructor_AfterExpand);
		// 
		// txtDefaultConstructor
		// 
		this.txtDefaultConstructor.CommandName = "DefaultConstructor";
		this.txtDefaultConstructor.Description = "Generates default constructor for the current class";
		this.txtDefaultConstructor.Execute += new DevExpress.SolriNex.Core.ExecuteEventHandler(this.txtDefaultConstructor_Execute);
		// 
		// _FieldsHint
		// 
		this.FieldsHint.Color = System.Drawing.Color.DarkGray;
		this.FieldsHint.Feature = null;
		this.FieldsHint.IsSingleton = false;
		this.FieldsHint.OptionsPath = null;
		this.FieldsHint.ResetDisplayCountOnStartup = false;
		this.FieldsHint.Text = null;
		this.FieldsHint.Title = null;
		this.FieldsHint.UserGuidePage = null;
		((System.ComponentModel.ISupportInitialize)(this.txtSmartConstructor)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.txtDefaultConstructor)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.FieldsHint)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this)).EndInit();
	}
	#endregion
#endregion //oTor

#region Options
	/// <summary>
	/// Copies the loaded option values into fields so later generation steps read them directly
	/// instead of reloading.
	/// </summary>
	private void TransferOptionsToFields(SmartConstructorOptions options)
	{
		_MaxFieldsCount = options.FieldsCount;
		_AlwaysSelect = options.AlwaysSelect;
		_SelectWhenGrater = options.SelectWhenGrater;
		_NeverSelect = options.NeverSelect;
		_UseSerialization = options.UseSerialization;
		_GenerateProperties = options.GenerateProperties;
		_GenerateBaseFields = options.GenerateBaseFields;
		_GenerateXmlComments = options.GenerateXmlComments;
		_DefaultSummaryText = options.DefaultSummaryText;
	}

	private void LoadOptions()
	{
		// Called at the start of each SmartConstructor run, so option changes apply on the next
		// run; txtDefaultConstructor_Execute does not call it.
		SmartConstructorOptions options = OptSmartConstructor.LoadOptions();
		TransferOptionsToFields(options);
	}
#endregion //Options

#region Caclculate Fields/Properties/Params
	/// <summary>
	/// Returns the first member, in member order, that is a method named exactly
	/// InitializeComponent, or null when the type is null, empty or has none.
	/// </summary>
	private IMethodElement GetInitializeComponentMethod(ITypeElement type)
	{
		if (type == null || type.Members.Count == 0)
			return null;
		int memberCount = type.Members.Count;
		for (int i = 0; i < memberCount; i++)
		{
			IMethodElement methodElement = type.Members[i] as IMethodElement;
			if (methodElement == null)
				continue;
			if (methodElement.Name == "InitializeComponent")
				return methodElement;
		}
		return null;
	}

	/// <summary>
	/// Accepts instance fields only; constants and static fields are never constructor parameters.
	/// </summary>
	private bool IsValidField(LanguageElement element)
	{
		Variable variable = element as Variable;
		return (variable != null && variable.IsField && (!variable.IsConst) && (!variable.IsStatic));
	}

	/// <summary>
	/// Despite the name, protected auto-implemented properties are accepted as well as public ones.
	/// </summary>
	private bool IsPublicAutoimplementedProperty(LanguageElement element)
	{
		Property property = element as Property;
		return (property != null && property.IsAutoImplemented && (property.Visibility == MemberVisibility.Protected || 
			property.Visibility == MemberVisibility.Public));
	}

	/// <summary>
	/// Looks only at direct child nodes, so members of nested types are not picked up; declaration
	/// order is kept and becomes parameter order.
	/// </summary>
	private ArrayList GetTypeFields(TypeDeclaration type)
	{
		ArrayList fields = new ArrayList();
		if (type == null)
			return fields;
		int elementCount = type.NodeCount;
		for (int i = 0; i < elementCount; i++)
		{
			LanguageElement element = type.Nodes[i] as LanguageElement;
			if (IsValidField(element) || IsPublicAutoimplementedProperty(element))
				fields.Add(element);
		}
		return fields;
	}

	private bool IsVisible(Member element)
	{
		return (element != null && (element.Visibility == MemberVisibility.Protected || element.Visibility == MemberVisibility.Public));
	}

	/// <summary>
	/// For base types considerVisibility is true, so only protected or public members are added,
	/// since private base members are not accessible from the derived class.
	/// </summary>
	private void CollectTypeFields(ArrayList list, LanguageElementCollection types, bool considerVisibility)
	{
		if (list == null || types == null || types.Count == 0)
			return;
		int typeCount = types.Count;
		for (int i = 0; i < typeCount; i++)
		{
			ArrayList fields = GetTypeFields(types[i] as TypeDeclaration);
			if (fields == null || fields.Count == 0)
				continue;
			for (int j = 0; j < fields.Count; j++)
			{
				Member member = fields[j] as Member;
				if (member == null)
					continue;
				if (considerVisibility && (!IsVisible(member)))
					continue;
				list.Add(member);
			}
		}
	}

	/// <summary>
	/// Own parts come first and base members after, so parameters for the type's own fields lead
	/// the list; base members are added only when the option is on and a base type was found.
	/// </summary>
	private ArrayList GetTypesFields(LanguageElementCollection types, LanguageElementCollection baseTypes)
	{
		ArrayList fields = new ArrayList();
		CollectTypeFields(fields, types, false);
		if (_GenerateBaseFields)
			CollectTypeFields(fields, baseTypes, true);
		return fields;
	}

	/// <summary>
	/// Names of every property on the resolved type element; IsPropertyExists checks against this
	/// to avoid generating a property that already exists.
	/// </summary>
	private StringCollection GetClassProperties()
	{
		StringCollection properties = new StringCollection();
		if (_TypeElement == null || _TypeElement.Members == null || _TypeElement.Members.Count == 0)
			return properties;
		int memberCount = _TypeElement.Members.Count;
		for (int i = 0; i < memberCount; i++)
		{
			IPropertyElement propertyElement = _TypeElement.Members[i] as IPropertyElement;
			if (propertyElement == null)
				continue;
			properties.Add(propertyElement.Name);
		}
		return properties;
	}

	/// <summary>
	/// Compares each attribute's Name with the given text for an exact match; a null list or name
	/// gives false.
	/// </summary>
	private bool HasAttribute(NodeList attributes, string attribute)
	{
		if (attributes == null || attribute == null)
			return false;
		for (int i = 0; i < attributes.Count; i++)
		{
			DevExpress.SolriNex.StructuralParser.Attribute someAttribute = (DevExpress.SolriNex.StructuralParser.Attribute)attributes[i];
			if (someAttribute.Name == attribute)
				return true;
		}
		return false;
	}

	/// <summary>
	/// A struct reaches here as null through the as-cast, so only classes can match; each entry of
	/// the implements list is compared with the given name.
	/// </summary>
	private bool Implements(Class someClass, string someInterface)
	{
		if (someClass == null || someInterface == null || someClass.Implements == null)
			return false;
		for (int i = 0; i < someClass.Implements.Count; i++)
		{
			if (someClass.Implements[i] == someInterface)
				return true;
		}
		return false;
	}

#endregion //Calculate Fields/Properties/Params

#region Fields Dialog
	/// <summary>
	/// The dialog is only created and wired here; it becomes visible later through
	/// ShowFieldsDialog.
	/// </summary>
	private void CreateFieldsDialog(ArrayList fields)
	{
		_FieldsDialog = new CheckFieldsDialog(fields);
		_FieldsDialog.Accepted += new AcceptedEventHandler(_FieldsDialog_Accepted);
		_FieldsDialog.Closed += new EventHandler(_FieldsDialog_Closed);
	}

	/// <summary>
	/// When the dialog has no location yet, it is placed at the caret converted to screen
	/// coordinates; if that still yields an empty point it is not shown at all, though
	/// _FieldsDialog stays set.
	/// </summary>
	private void ShowFieldsDialog()
	{
		Log.IncreaseLevel("ShowFieldsDialog");
		try
		{
			if (_FieldsDialog == null)
			{
				Log.SendMsg("FieldsDialog is null");
				return;
			}
			Point loc = _FieldsDialog.Location;
			if (loc.IsEmpty)
			{
				SourcePoint caret = _ActiveView.Caret.SourcePoint;
				Point caretLocation;
				if (_ActiveView.GetPoint(caret, out caretLocation))
				{
					// Need to convert the TextView point to a client screen point
					_FieldsDialog.Location = _ActiveView.ToScreenPoint(caretLocation);
				}
				if (_FieldsDialog.Location.IsEmpty)
				{
					Log.SendError("SmartConstructor: Empty location for field picker");
					return;
				}
			}
			Log.SendMsg("Fields Dialog Shown");
			_FieldsDialog.Show();
		}
		finally
		{
			Log.DecreaseLevel();
		}
	}
#endregion //Fields Dialog

#region Gererate SmartConstructor Methods
	private void AdjustTextViewIfNeeded(int recCount)
	{
		if (_ActiveView == null)
			return;
		int bottomLine = _ActiveView.BottomLine;
		int storedCaretLine = _ActiveView.Caret.Line;

		if (storedCaretLine + recCount < bottomLine) return;
		int offset = (storedCaretLine + recCount) - bottomLine;
		_ActiveView.VerticalScrollPosition += offset;
	}

	/// <summary>
	/// Reads only the leading run of statements in InitializeComponent and stops at the first node
	/// that is not an assignment to a bare or this-qualified name. For a = ..; this.b = ..; Foo();
	/// c = .. it returns a and b only.
	/// </summary>
	private StringCollection GetInitializedFields()
	{
		StringCollection fields = new StringCollection();
		if (_InitializeComponentMethod == null)
			return fields;
		Method method = LanguageElementRestorer.ConvertToLanguageElement(_InitializeComponentMethod) as Method;
		if (method == null)
			return fields;
		for (int i = 0; i < method.NodeCount; i++)
		{
			Assignment assignment = method.Nodes[i] as Assignment;
			if (assignment == null) break;
			ElementReferenceExpression leftSide = assignment.LeftSide as ElementReferenceExpression;
			if (leftSide == null) break;
			// NodeCount 0 means a bare name; a single ThisReferenceExpression child means
			// this.name; any other qualifier ends the scan.
			if (leftSide.NodeCount != 0 && (leftSide.NodeCount != 1 || !(leftSide.Nodes[0] is ThisReferenceExpression))) break;
			fields.Add(leftSide.Name);
		}
		return fields;
	}

	/// <summary>
	/// Turns the field name into a property name with the host's PropertyNameFromField string rule
	/// and looks it up in _ClassProperties.
	/// </summary>
	private bool IsPropertyExists(Variable field)
	{
		if (field == null)
			return false;
		string propertyName = SolriNex.Strings.Get("PropertyNameFromField", field.Name);
		return (_ClassProperties.Contains(propertyName));
	}

	/// <summary>
	/// Removes fields that have an initializer or are assigned at the top of InitializeComponent.
	/// When the type has no InitializeComponent method the list is returned as is, so fields with
	/// initializers are kept in that case.
	/// </summary>
	private ArrayList FilterNotInitializedFields(ArrayList fields)
	{
		if (_InitializeComponentMethod == null)
			return fields;
		StringCollection initializedFields = GetInitializedFields();
		ArrayList notInitializedFields = new ArrayList();
		for (int i = 0; i < fields.Count; i++)
		{
			if (fields[i] is InitializedVariable)
				continue;
			LanguageElement fld = (LanguageElement)fields[i];
			if (initializedFields.Contains(fld.Name))
				continue;
			notInitializedFields.Add(fld);
		}
		return notInitializedFields;
	}

	/// <summary>
	/// Keeps elements that are code elements without a NonSerialized attribute; anything else is
	/// dropped.
	/// </summary>
	private ArrayList FilterSerializableFields(ArrayList fields)
	{
		ArrayList resultFields = new ArrayList();
		for (int i = 0; i < fields.Count; i++)
		{
			CodeElement codeElement = fields[i] as CodeElement;
			if (codeElement == null)
				continue;
			if (HasAttribute(codeElement.Attributes, "NonSerialized"))
				continue;
			resultFields.Add(fields[i]);
		}
		return resultFields;
	}

	/// <summary>
	/// Returns a separate list holding the same element references, so replacing or changing
	/// _AvailableFields leaves _Fields intact; null or empty input gives an empty list.
	/// </summary>
	private ArrayList CopyFields(ArrayList fields)
	{
		ArrayList resultFields = new ArrayList();
		if (fields == null || fields.Count == 0)
			return resultFields;
		resultFields.AddRange(fields);
		return resultFields;
	}

	private void MakeOverloaded(Method method)
	{
		if (method != null)
			method.IsOverloads = true;
	}

	/// <summary>
	/// Used for the serialization constructor, which is protected for classes and private for
	/// structs.
	/// </summary>
	private void MakeProtected(Method method)
	{
		if (method != null)
			method.Visibility = MemberVisibility.Protected;
	}

	private void MakePrivate(Method method)
	{
		if (method != null)
			method.Visibility = MemberVisibility.Private;
	}

	private string GetLinkedParamName(string name)
	{
		return GetLinkedParamName(name, false);
	}

	/// <summary>
	/// Links the formatted parameter name through the host's Link text command. When the name comes
	/// back wrapped in square brackets, the inner word is linked. The brackets are put back unless
	/// ignoreServiceSymbols is set, as for XML param names.
	/// </summary>
	private string GetLinkedParamName(string name, bool ignoreServiceSymbols)
	{
		string paramName = GetParamName(name);
		if (paramName.StartsWith("[") && paramName.EndsWith("]"))
		{
			string brWord = paramName.Trim('[', ']');
			if (ignoreServiceSymbols)
				return SolriNex.TextCommands.Format("Link", new string[] { brWord });
			else
				return "[" + SolriNex.TextCommands.Format("Link", new string[] { brWord }) + "]";
		}
		else
			return SolriNex.TextCommands.Format("Link", new string[] { paramName });
	}

	/// <summary>
	/// Two host string rules in sequence: field name to property name, then property name to
	/// parameter name.
	/// </summary>
	private string GetParamName(string name)
	{
		string paramName = SolriNex.Strings.Get("PropertyNameFromField", name);
		return SolriNex.Strings.Get("FormatParamName", paramName);
	}

	/// <summary>
	/// The type reference is cloned so the new parameter does not share the field's node; the type
	/// name string is passed regardless.
	/// </summary>
	private Param FieldToParameter(Member member)
	{
		if (member == null)
			return null;
		string linkedParamName = GetLinkedParamName(member.Name);

		string memberType = member.MemberType;
		Param param = new Param(memberType, linkedParamName);
		if (member.MemberTypeReference != null)
			param.MemberTypeReference = member.MemberTypeReference.Clone() as TypeReferenceExpression;
		return param;
	}

	private ArrayList FieldsToParameters(ArrayList fields)
	{
		ArrayList resultParameters = new ArrayList();
		if (fields == null)
			return resultParameters;
		for (int i = 0; i < fields.Count; i++)
		{
			Param param = FieldToParameter(fields[i] as Member);
			if (param != null)
				resultParameters.Add(param);
		}
		return resultParameters;
	}

	private Assignment FieldToAssignment(Member field)
	{
		return FieldToAssignment(field, false);
	}

	/// <summary>
	/// When the parameter name equals the field name, case-insensitively in case-insensitive
	/// languages, the target becomes this.field. For example, if the rules turn field count into
	/// count, the result is this.count = count. Otherwise the bare field name is used, and the
	/// Marker token is prepended when pasteMarker is set.
	/// </summary>
	private Assignment FieldToAssignment(Member field, bool pasteMarker)
	{
		if (field == null)
			return null;
		string fieldName = field.Name;
		string linkedParamName = GetLinkedParamName(field.Name);
		string originalParamName = GetParamName(field.Name);

		bool stringsAreEqual = (string.Compare(originalParamName, fieldName, !(SolriNex.Language.IsCaseSensitive)) == 0);
		if (pasteMarker && (!stringsAreEqual))
			fieldName = Marker + fieldName;

		Expression left = new QualifiedElementReference(fieldName, SourceRange.Empty);
		if (stringsAreEqual)
			left = _Builder.BuildMemberAccessReference(new ThisReferenceExpression(), fieldName, MemberAccesOperatorType.PointSeparated);
		return _Builder.BuildAssignment(left, linkedParamName);
	}

	private Assignment FieldToDefaultAssignment(Member field)
	{
		return FieldToDefaultAssignment(field, false);
	}

	/// <summary>
	/// Assigns the default value text for the field's type name; the Marker prefix is added only
	/// when requested, the name differs from the value text and the language is not Basic.
	/// </summary>
	private Assignment FieldToDefaultAssignment(Member field, bool pasteMarker)
	{
		if (field == null)
			return null;
		string fieldName = field.Name;
		string fieldValue = DefaultValueGenerator.GenerateDefaultValueForType(field.MemberType);
		if (pasteMarker && (string.Compare(fieldName, fieldValue, !(SolriNex.Language.IsCaseSensitive)) != 0))
			if(!SolriNex.Language.IsBasic) fieldName = Marker + fieldName;
		return _Builder.BuildAssignment(fieldName, fieldValue);
	}

	private ArrayList FieldsToDefaultAssignments(ArrayList fields)
	{
		AssignmentGenerationEventHandler proc = new AssignmentGenerationEventHandler(FieldToDefaultAssignment);
		return FieldsToAssignments(fields, proc);
	}
	
	private ArrayList FieldsToAssignments(ArrayList fields)
	{
		AssignmentGenerationEventHandler proc = new AssignmentGenerationEventHandler(FieldToAssignment);
		return FieldsToAssignments(fields, proc);
	}

	/// <summary>
	/// Only the assignment at index 0 gets pasteMarker, so a single marker lands on the first
	/// statement; null results are skipped.
	/// </summary>
	private ArrayList FieldsToAssignments(ArrayList fields, AssignmentGenerationEventHandler proc)
	{
		ArrayList resultAssignments = new ArrayList();
		if (fields == null || proc == null)
			return resultAssignments;
		for (int i = 0; i < fields.Count; i++)
		{
			bool pasteMarker = (i == 0);
			Assignment assignment = proc(fields[i] as Member, pasteMarker);
			if (assignment != null)
				resultAssignments.Add(assignment);
		}
		return resultAssignments;
	}

	/// <summary>
	/// Builds a getter-only property returning the field. If the name rule leaves the name
	/// unchanged, "p" is prefixed, so Value becomes pValue. Visibility starts Public and drops to
	/// the field type's visibility when that resolves lower. It is reset to Public if the
	/// containing type is less visible than that result.
	/// </summary>
	private Property FieldToProperty(Variable field)
	{
		if (field == null)
			return null;
		string propertyNameMask = "p";
		string propertyName = SolriNex.Strings.Get("PropertyNameFromField", field.Name);
		if (propertyName == field.Name)
			propertyName = string.Format("{0}{1}", propertyNameMask, propertyName);
		Property newProperty = _Builder.BuildProperty(field.MemberType, propertyName);
		newProperty.MemberTypeReference = field.MemberTypeReference;

		Get get = _Builder.AddGetter(newProperty);
		_Builder.AddReturn(get, field.Name);

		MemberVisibility resultVisibility = MemberVisibility.Public;
		TypeReferenceExpression typeRef = field.MemberTypeReference;
		if (_ResolvePoint != null && typeRef != null)
		{
			SourceTreeResolver resolver = new SourceTreeResolver(new SourceTreeResolverOptions());
			ITypeElement typeDecl = resolver.ResolveType(_ResolvePoint, typeRef.Name) as ITypeElement;
			if (typeDecl != null && CompareVisibilities(typeDecl.Visibility, resultVisibility) < 0)
				resultVisibility = typeDecl.Visibility;
		}

		if (CompareVisibilities(_TypeVisibility, resultVisibility) < 0)
			resultVisibility = MemberVisibility.Public;
		newProperty.Visibility = resultVisibility;
		return newProperty;
	}

	/// <summary>
	/// Skips non-variables such as auto-properties, public fields, and fields whose derived
	/// property name already exists.
	/// </summary>
	private ArrayList FieldsToProperties(ArrayList fields)
	{
		ArrayList resultProperties = new ArrayList();
		if (fields == null || fields.Count == 0)
			return resultProperties;
		for (int i = 0; i < fields.Count; i++)
		{
			Variable variable = fields[i] as Variable;
			if (variable == null)
				continue;
			if (variable.Visibility == MemberVisibility.Public)
				continue;
			if (IsPropertyExists(variable))
				continue;
			Property newProperty = FieldToProperty(variable);
			if (newProperty == null)
				continue;
			resultProperties.Add(newProperty);
		}
		return resultProperties;
	}

	private string RemoveBrackets(string expansion)
	{
		if (SolriNex.Language.IsBasic || expansion.Length == 0)
			return expansion;

		string result = expansion;
		int firstBracket = result.IndexOf("(");
		int lastBracket = result.LastIndexOf(")");

		if (firstBracket > -1 && lastBracket > -1)
		{
			result = result.Remove(lastBracket, 1);
			result = result.Remove(firstBracket, 1);
		}
		return result;
	}

	/// <summary>
	/// Maps the field's full CLR type name to the matching SerializationInfo getter; any other type
	/// uses GetValue and reports isSimpleType false.
	/// </summary>
	private string GetInfoMethodName(Member field, out bool isSimpleType)
	{
		isSimpleType = true;
		if (field == null)
			return "";
		string fullTypeName = SolriNex.Language.GetFullTypeName(field.MemberType);
		switch (fullTypeName)
		{
			case "System.Boolean":
				return "GetBoolean";
			case "System.Byte":
				return "GetByte";
			case "System.Char":
				return "GetChar";
			case "System.DateTime":
				return "GetDateTime";
			case "System.Decimal":
				return "GetDecimal";
			case "System.Double":
				return "GetDouble";
			case "System.Int16":
				return "GetInt16";
			case "System.Int32":
				return "GetInt32";
			case "System.Int64":
				return "GetInt64";
			case "System.SByte":
				return "GetSByte";
			case "System.Single":
				return "GetSingle";
			case "System.String":
				return "GetString";
			case "System.UInt16":
				return "GetUInt16";
			case "System.UInt32":
				return "GetUInt32";
			case "System.UInt64":
				return "GetUInt64";
			default:
				isSimpleType = false;
				return "GetValue";
		}
	}

	private TypeCastExpression TransformToTypeCast(Expression expression, string typeName)
	{
		TypeReferenceExpression typeRef = new TypeReferenceExpression(typeName);
		return new TypeCastExpression(typeRef, expression);
	}

	/// <summary>
	/// Produces info.GetX("field") for listed types, or (T)info.GetValue("field", typeof(T)) for
	/// others, with T taken from the field's type name.
	/// </summary>
	private Expression GetInfoRightSideExpression(Member field)
	{
		if (field == null)
			return null;
		bool isSimpleValue;
		string methodName = GetInfoMethodName(field, out isSimpleValue);
		ElementReferenceExpression leftSideMethodRef = new ElementReferenceExpression("info");
		MethodReferenceExpression methodRef = new MethodReferenceExpression(leftSideMethodRef, methodName, SourceRange.Empty);
		MethodCallExpression methodCall = new MethodCallExpression(methodRef);
		PrimitiveExpression nameArg = new PrimitiveExpression(String.Empty);
		// The string argument is created empty and then given the field name as its value, so it
		// is emitted as a string literal.
		nameArg.PrimitiveType = PrimitiveType.String;
		nameArg.PrimitiveValue = field.Name;
		methodCall.Arguments.Add(nameArg);
		if (isSimpleValue)
		{
			return methodCall;
		}
		else
		{
			TypeOfExpression typeValue = new TypeOfExpression(new TypeReferenceExpression(field.MemberType));
			methodCall.Arguments.Add(typeValue);
			return TransformToTypeCast(methodCall, field.MemberType);
		}
	}

	private Assignment FieldToInfoAssignment(Member field)
	{
		return FieldToInfoAssignment(field, false);
	}

	/// <summary>
	/// Unlike the plain assignments, the marker here is added whenever requested, with no name
	/// comparison.
	/// </summary>
	private Assignment FieldToInfoAssignment(Member field, bool pasteMarker)
	{
		if (field == null)
			return null;
		string fieldName = field.Name;
		if (pasteMarker)
			fieldName = Marker + field.Name;
		return _Builder.BuildAssignment(fieldName, GetInfoRightSideExpression(field));
	}

	private ArrayList FieldsToInfoAssignments(ArrayList fields)
	{
		ArrayList resultAssignments = new ArrayList();
		if (fields == null)
			return resultAssignments;
		for (int i = 0; i < fields.Count; i++)
		{
			bool pasteMarker = (i == 0);
			Assignment statement = FieldToInfoAssignment(fields[i] as Member, pasteMarker);
			if (statement != null)
				resultAssignments.Add(statement);
		}
		return resultAssignments;
	}

	private void AddParametersFromFields(Method method, ArrayList fields)
	{
		if (fields == null || method == null)
			return;

		ArrayList parameters = FieldsToParameters(fields);
		for (int i = 0; i < parameters.Count; i++)
		{
			Param param = parameters[i] as Param;
			if (param != null)
				method.Parameters.Add(param);
		}
	}

	private void AddFieldsIntialization(Method method, ArrayList fields)
	{
		if (fields == null || method == null)
			return;

		ArrayList assignments = FieldsToAssignments(fields);
		AddCodeStatements(method, assignments);
	}

	private void AddFieldsDefaultIntialization(Method method, ArrayList fields)
	{
		if (fields == null || method == null)
			return;

		ArrayList assignments = FieldsToDefaultAssignments(fields);
		AddCodeStatements(method, assignments);
	}

	/// <summary>
	/// Adds the SerializationInfo info and StreamingContext context parameters that the generated
	/// info.Get calls refer to; GetConstructorExpansions adds System.Runtime.Serialization to
	/// match.
	/// </summary>
	private void AddSerializationParameters(Method method)
	{
		if (method == null)
			return;
		Param infoParam = _Builder.BuildInParam("SerializationInfo", "info");
		Param contextParam = _Builder.BuildInParam("StreamingContext", "context");
		method.Parameters.Add(infoParam);
		method.Parameters.Add(contextParam);
	}

	private void AddInfoStatementsFromFields(Method method, ArrayList fields)
	{
		if (fields == null || method == null)
			return;

		ArrayList assignments = FieldsToInfoAssignments(fields);
		AddCodeStatements(method, assignments);
	}

	/// <summary>
	/// Appends statements in list order, skipping entries that are not language elements; null or
	/// empty input does nothing.
	/// </summary>
	private void AddCodeStatements(Method method, ArrayList codeStatements)
	{
		if (method == null || codeStatements == null || codeStatements.Count == 0)
			return;

		for (int i = 0; i < codeStatements.Count; i++)
		{
			LanguageElement statement = codeStatements[i] as LanguageElement;
			if (statement != null)
				method.AddNode(statement);
		}
	}

	/// <summary>
	/// Appended after the field assignments, so the generated body calls InitializeComponent last;
	/// nothing is added when the type has no such method.
	/// </summary>
	private void AddInitializeComponentCall(Method method)
	{
		if (_InitializeComponentMethod == null)
			return;

		MethodCall call = new MethodCall();
		call.Qualifier = new MethodReferenceExpression(_InitializeComponentMethod.Name, SourceRange.Empty);

		method.AddNode(call);
	}

	/// <summary>
	/// Constructor named after the active type, copying its static flag so a static type gets a
	/// static constructor; starts Public and callers may change it.
	/// </summary>
	private Method GetCodeConstructor()
	{
		string className = _ActiveTypeDeclaration.Name;
		Method constructor = _Builder.BuildConstructor(className);
		constructor.IsStatic = _ActiveTypeDeclaration.IsStatic;
		constructor.Visibility = MemberVisibility.Public;
		return constructor;
	}

	private Method GetDefaultConstructor()
	{
		return GetCodeConstructor();
	}

	/// <summary>
	/// Orders visibilities from Private as 1 to Published as 6; Local and Static weigh 0, and
	/// Illegal or unknown values weigh -1.
	/// </summary>
	private int GetVisibilityWeight(MemberVisibility visibility)
	{
		switch (visibility)
		{
			case MemberVisibility.Illegal:
				return -1;
			case MemberVisibility.Local:
				return 0;
			case MemberVisibility.Static:
				return 0;
			case MemberVisibility.Private:
				return 1;
			case MemberVisibility.Internal:
				return 2;
			case MemberVisibility.Protected:
				return 3;
			case MemberVisibility.ProtectedInternal:
				return 4;
			case MemberVisibility.Public:
				return 5;
			case MemberVisibility.Published:
				return 6;
		}
		return -1;
	}

	/// <summary>
	/// Returns the sign of the weight difference, for example Private against Public gives -1 and
	/// equal weights give 0.
	/// </summary>
	private int CompareVisibilities(MemberVisibility first, MemberVisibility second)
	{
		int firstVisibility = GetVisibilityWeight(first);
		int secondVisibility = GetVisibilityWeight(second);

		if (firstVisibility == secondVisibility)
			return 0;
		else if (firstVisibility < secondVisibility)
			return -1;
		return 1;
	}

	/// <summary>
	/// Starts at Public and lowers to the least visible resolved field type. If the declaring type
	/// is no more visible than that, Public is returned, since the type already limits access. A
	/// private nested type with an internal field type returns Public; a public type with one
	/// returns Internal.
	/// </summary>
	private MemberVisibility GetLessVisibilityFromFields(ArrayList fields)
	{
		MemberVisibility resultVisibility = MemberVisibility.Public;
		if (_ResolvePoint == null || fields == null || fields.Count == 0)
			return resultVisibility;
		int fieldCount = fields.Count;
		for (int i = 0; i < fieldCount; i++)
		{
			Member member = fields[i] as Member;
			if (member == null)
				continue;
			if (member.MemberTypeReference == null)
				continue;
			TypeReferenceExpression typeRef = member.MemberTypeReference;
			SourceTreeResolver resolver = new SourceTreeResolver(new SourceTreeResolverOptions());
			ITypeElement typeDecl = resolver.ResolveType(_ResolvePoint, typeRef.Name) as ITypeElement;
			if (typeDecl != null && CompareVisibilities(typeDecl.Visibility, resultVisibility) < 0)
				resultVisibility = typeDecl.Visibility;
		}

		if (CompareVisibilities(_TypeVisibility, resultVisibility) <= 0)
			return MemberVisibility.Public;
		return resultVisibility;
	}

	/// <summary>
	/// With no fields, the FinalTarget token is placed in the body. A struct without fields gets a
	/// static constructor and returns early. A static type gets default-value assignments.
	/// Otherwise visibility, parameters, assignments and the InitializeComponent call are added in
	/// that order.
	/// </summary>
	private Method GetConstructor()
	{
		Method lConstructor = GetCodeConstructor();

		if (_AvailableFields == null || _AvailableFields.Count == 0)
			AddFinalTarget(lConstructor);

		if (_ActiveTypeDeclaration is Struct && _AvailableFields.Count == 0)
		{
			lConstructor.IsStatic = true;
			return lConstructor;
		}

		if (_ActiveTypeDeclaration.IsStatic)
		{
			AddFieldsDefaultIntialization(lConstructor, _AvailableFields);
		}
		else
		{
			lConstructor.Visibility = GetLessVisibilityFromFields(_AvailableFields);
			AddParametersFromFields(lConstructor, _AvailableFields);
			AddFieldsIntialization(lConstructor, _AvailableFields);
			AddInitializeComponentCall(lConstructor);
		}
		return lConstructor;
	}

	private void AddFinalTarget(Method lConstructor)
	{
		if (lConstructor == null)
			return;
		// Appends the literal FinalTarget token and a line break as a raw snippet inside the
		// constructor body.
		lConstructor.AddNode(new SnippetCodeElement(FinalTarget + STR_LineTerminator));
	}

	/// <summary>
	/// Works from _Fields rather than the picker's selection, minus NonSerialized members; it is
	/// protected, or private for structs.
	/// </summary>
	private Method GetSerializibleConstructor()
	{
		Method constructor = GetCodeConstructor();
		MakeProtected(constructor);
		if (_ActiveTypeDeclaration is Struct)
			MakePrivate(constructor);

		ArrayList fields = FilterSerializableFields(_Fields);
		AddSerializationParameters(constructor);
		AddInfoStatementsFromFields(constructor, fields);
		AddInitializeComponentCall(constructor);
		return constructor;
	}
#endregion //Gererate SmartConstructor Methods

#region Gererate Xml Comments
	private XmlElement CreateSummaryElement(string description)
	{
		XmlElement xmlElement = new XmlElement("summary");
		XmlText xmlText = new XmlText();
		xmlText.Text = description;

		xmlElement.AddNode(xmlText);
		return xmlElement;
	}

	private XmlElement CreateParamElement(string name)
	{
		XmlElement xmlElement = new XmlElement("param");
		XmlAttribute xmlAttribute = new XmlAttribute("name");
		xmlAttribute.Value = name;

		xmlElement.AddDetailNode(xmlAttribute);
		return xmlElement;
	}

	/// <summary>
	/// The summary holds the default text on its own line; each member then adds one param element
	/// named with the plain linked name, without brackets.
	/// </summary>
	private XmlDocComment CreateXmlComment(ArrayList fields)
	{
		XmlDocComment xmlComment = new XmlDocComment();
		string description = STR_LineTerminator + _DefaultSummaryText + STR_LineTerminator;
		
		XmlElement summary = CreateSummaryElement(description);
		xmlComment.AddNode(summary);

		if (fields == null)
			return xmlComment;
		for (int i = 0; i < fields.Count; i++)
		{
			Member variable = fields[i] as Member;
			if (variable == null)
				continue;
			string name = GetLinkedParamName(variable.Name, true);
			XmlElement param = CreateParamElement(name);
			xmlComment.AddNode(param);
		}
		return xmlComment;
	}
#endregion //Gererate Xml Comments

#region Gererate Properties
	/// <summary>
	/// Walks the whole type tree and returns the first visibility specifier whose name is public in
	/// any case, or null.
	/// </summary>
	private MemberVisibilitySpecifier GetPublicMemberVisibilitySpecifier()
	{
		if (_ActiveTypeDeclaration == null)
			return null;
		SourceTreeEnumerator iter = new SourceTreeEnumerator(_ActiveTypeDeclaration);
		while (iter.MoveNext())
		{
			MemberVisibilitySpecifier spec = iter.Current as MemberVisibilitySpecifier;
			if (spec != null && spec.Name.ToLower() == "public")
				return spec;
		}
		return null;
	}

	/// <summary>
	/// C++ properties go right after the public: specifier, or at the end of the type's code block
	/// when there is none.
	/// </summary>
	private SourcePoint GetCPPPropertiesSourcePoint()
	{
		if (_ActiveTypeDeclaration == null)
			return SourcePoint.Empty;

		MemberVisibilitySpecifier member = GetPublicMemberVisibilitySpecifier();
		if (member != null)
			return member.Range.End;

		return _ActiveTypeDeclaration.BlockCodeRange.End;
	}

	/// <summary>
	/// Returns the start of the first public property so new ones go before it; otherwise the end
	/// of the last property; otherwise empty.
	/// </summary>
	private SourcePoint GetPositionInProperties()
	{
		if (_ActiveTypeDeclaration == null)
			return SourcePoint.Empty;
		Property lastVisibleProperty = null;
		for (int i = 0; i < _ActiveTypeDeclaration.NodeCount; i++)
		{
			Property property = _ActiveTypeDeclaration.Nodes[i] as Property;
			if (property == null)
				continue;
			if (property.Visibility == MemberVisibility.Public)
				return property.Range.Start;
			lastVisibleProperty = property;
		}

		if (lastVisibleProperty != null)
			return lastVisibleProperty.Range.End;
		
		return SourcePoint.Empty;
	}

	/// <summary>
	/// Defaults to the end of the type block. Outside C++, an existing property position is used,
	/// but never one before the caret; the caret wins when it is further down. Landing at the block
	/// end is what switches on whole-type formatting.
	/// </summary>
	private SourcePoint GetPropertiesInsertionPoint()
	{
		if (_ActiveTypeDeclaration == null)
			return SourcePoint.Empty;

		SourcePoint result = _ActiveTypeDeclaration.BlockEnd.Start;
		if (SolriNex.Language.IsCPlusPlus)
		{
			result = GetCPPPropertiesSourcePoint();
		}
		else
		{
			SourcePoint propertiesCaretLocation = GetPositionInProperties();
			if (!propertiesCaretLocation.IsEmpty)
				result = propertiesCaretLocation;

			SourcePoint caret = _ActiveView.Caret.SourcePoint;
			if (!caret.IsEmpty && result < caret)
				result = caret;
		}
		_FormatClass = (result == _ActiveTypeDeclaration.BlockEnd.Start);
		return result;
	}
#endregion //Gererate Properties

#region Position Navigation
	/// <summary>
	/// Moves the caret back only when a position was captured and a view is set.
	/// </summary>
	private void RestoreCaretPos()
	{
		if ((!_Caret.IsEmpty) && _ActiveView != null)
			_ActiveView.Caret.MoveTo(_Caret);
	}

	private bool IsEmptyLine(int line)
	{
		return (_ActiveView.TextDocument.GetText(line).Trim() == string.Empty);
	}
#endregion //Position Navigation

#region Gererate Code
	/// <summary>
	/// Builds a constructor with no fields and adds a trailing line break when the document needs
	/// one at the caret.
	/// </summary>
	private string GetDefaultConstructorExpansion()
	{
		Method ctor = GetDefaultConstructor();
		string ctorExpansion = GetConstructorExpansion(ctor);
		if (SolriNex.StrUtil.IsEndLineTerminatorNeeded(_ActiveDocument, _Caret))
			ctorExpansion += STR_LineTerminator;
		return ctorExpansion;
	}

	private string GetSerializibleConstructorExpansion()
	{
		Method ctor = GetSerializibleConstructor();
		return GetConstructorExpansion(ctor);
	}

	/// <summary>
	/// Generates source text for the method in the active language and trims surrounding
	/// whitespace.
	/// </summary>
	private string GetConstructorExpansion(Method constructor)
	{
		if (constructor == null)
			return string.Empty;
		string result = SolriNex.Language.GenerateElement(constructor);
		return result.Trim();
	}
	private string GetPropertyExpansion(Property property)
	{
		if (property == null)
			return string.Empty;
		string result = SolriNex.Language.GenerateElement(property);
		return result.Trim();
	}

	/// <summary>
	/// One generated text per new property, in field order; empty results are skipped.
	/// </summary>
	private StringCollection GetPropertiesExpansions(ArrayList fields)
	{
		StringCollection expCollection = new StringCollection();
		ArrayList properties = FieldsToProperties(fields);
		if (properties == null || properties.Count == 0)
			return expCollection;

		for (int i = 0; i < properties.Count; i++)
		{
			Property prop = properties[i] as Property;
			if (prop == null)
				continue;
			string propExpansion = GetPropertyExpansion(prop);
			if (propExpansion == null || propExpansion.Length == 0)
				continue;
			expCollection.Add(propExpansion);
		}
		return expCollection;
	}

	private string GetXmlCommentExpansion(ArrayList fields)
	{
		XmlDocComment xmlComment = CreateXmlComment(fields);
		if (xmlComment == null)
			return string.Empty;
		return SolriNex.Language.GenerateXmlCode(xmlComment);
	}

	/// <summary>
	/// Adds the serialization constructor only when the option is on and the type carries a
	/// Serializable attribute or is a class implementing ISerializable; wasAdded tells the caller
	/// to declare the namespace.
	/// </summary>
	private void AddSerializableConstructorExpansion(StringCollection collection, out bool wasAdded)
	{
		wasAdded = false;
		if ((!_UseSerialization) || (_ActiveTypeDeclaration == null))
			return;
		if (HasAttribute(_TypeAttributes, "Serializable") || Implements(_ActiveTypeDeclaration as Class, "ISerializable"))
		{
			wasAdded = true;
			collection.Add(GetSerializibleConstructorExpansion());
			if (SolriNex.StrUtil.IsEndLineTerminatorNeeded(_ActiveDocument, _Caret))
				collection.Add(STR_LineTerminator);
		}
	}

	/// <summary>
	/// With no fields, CursorWithField is inserted right after the first "(". In "public Foo()" the
	/// "(" sits at 10, so the text goes in at 11, inside the empty parameter list. XML comments are
	/// skipped for static types, and a line break separates this from a previous snippet.
	/// </summary>
	private void AddSmartConstructorExpansion(StringCollection collection)
	{
		Method constructor = GetConstructor();
		string constructorExpansion = GetConstructorExpansion(constructor);
		int pos;
		if (_AvailableFields == null || _AvailableFields.Count == 0)
		{
			pos = constructorExpansion.IndexOf("(");
			if (pos > 0) constructorExpansion = constructorExpansion.Insert(pos += 1, CursorWithField);
		}
		string xmlExpansion = string.Empty;
		if (_GenerateXmlComments && (!_ActiveTypeDeclaration.IsStatic))
			xmlExpansion = GetXmlCommentExpansion(_AvailableFields);
		string result = xmlExpansion + constructorExpansion;
		if ((collection.Count > 0) && (collection[collection.Count - 1] != STR_LineTerminator))
			collection.Add(STR_LineTerminator);
		collection.Add(result);
		if (SolriNex.StrUtil.IsEndLineTerminatorNeeded(_ActiveDocument, _Caret))
			collection.Add(STR_LineTerminator);
		_FormatActiveRange = true;
	}

	private void AddPropertiesExpansion(StringCollection collection)
	{
		if (!_GenerateProperties || _ActiveTypeDeclaration == null || collection == null)
			return;
		SourcePoint insertionPoint = GetPropertiesInsertionPoint();
		StringCollection properties = GetPropertiesExpansions(_AvailableFields);
		if (insertionPoint.IsEmpty || properties == null || properties.Count == 0)
			return;

		// Storing a named insertion point and then emitting GotoInsertionPoint makes the following
		// property text land there instead of at the caret.
		_ActiveDocument.StoreInsertionPoint("properties", insertionPoint, InsertionPointOptions.Format);

		collection.Add(GotoInsertionPoint);
		collection.Add(STR_LineTerminator);
		int count = properties.Count;
		for (int i = 0; i < count; i++)
		{
			string propertyExpansion = properties[i];
			collection.Add(propertyExpansion);
			// Line breaks go between properties; after the last one only if the document needs it
			// at the insertion point.
			if (i < count - 1 || SolriNex.StrUtil.IsEndLineTerminatorNeeded(_ActiveDocument, insertionPoint))
				collection.Add(STR_LineTerminator);
		}
	}

	/// <summary>
	/// Static types and fieldless structs get only the constructor. Other types get the
	/// serialization constructor first, then the main constructor, then properties; namespaces to
	/// declare come back through the out array.
	/// </summary>
	private StringCollection GetConstructorExpansions(out string[] namespaceReferences)
	{
		ArrayList references = new ArrayList();
		StringCollection expansions = new StringCollection();
		if (_ActiveTypeDeclaration.IsStatic || _ActiveTypeDeclaration is Struct && _AvailableFields.Count == 0)
		{
			AddSmartConstructorExpansion(expansions);
		}
		else
		{
			bool wasAdded;
			AddSerializableConstructorExpansion(expansions, out wasAdded);
			if (wasAdded)
				references.Add("System.Runtime.Serialization");
			AddSmartConstructorExpansion(expansions);
			AddPropertiesExpansion(expansions);
		}
		namespaceReferences = (string[])references.ToArray(typeof(string));
		return expansions;
	}

	/// <summary>
	/// Prefers the project-wide element found by full name, which spans every part of the type;
	/// falls back to the declaration itself when there is no project or no match.
	/// </summary>
	private ITypeElement GetActiveTypeElement(TypeDeclaration type)
	{
		if (type == null)
			return null;
		IProjectElement projectElement = type.Project;
		if (projectElement == null)
			return type;
		ITypeElement typeElement = projectElement.FindElementByFullName(type.FullName) as ITypeElement;
		if (typeElement != null)
			return typeElement;
		return type;
	}

	/// <summary>
	/// Two nodes count as the same part when their name ranges match and their file names match
	/// case-insensitively; null nodes or files never match.
	/// </summary>
	private bool NodesAreEqual(LanguageElement first, LanguageElement second)
	{
		if (first == null || second == null)
			return false;
		if (first.NameRange != second.NameRange)
			return false;
		if (first.FileNode == null || second.FileNode == null || string.Compare(first.FileNode.Name, second.FileNode.Name, true) != 0)
			return false;
		return true;
	}

	/// <summary>
	/// Uses only the first base type, and only when it is a class, converted into its declarations;
	/// otherwise null, and no base members are collected.
	/// </summary>
	private LanguageElementCollection GetBaseTypes(ITypeElement type)
	{
		if (type == null)
			return null;
		ITypeElement [] baseTypes = SolriNex.Source.GetBaseTypes(type);
		if (baseTypes == null || baseTypes.Length == 0)
			return null;
		ITypeElement baseType = baseTypes[0];
		if (!(baseType is IClassElement))
			return null;
		return LanguageElementRestorer.ConvertToLanguageElements(baseType);
	}

	/// <summary>
	/// Needs at least two parts to go through matching. With fewer, the active declaration is
	/// cloned alone. Otherwise every part is cloned and the part matching the caret's declaration
	/// becomes active. If no part matches, the active declaration stays null and false is returned.
	/// </summary>
	private bool InitializeTypes()
	{
		TypeDeclaration type = SolriNex.Source.ActiveClassInterfaceStructOrModule;
		if (type == null)
		{
			Log.SendMsg("Can't get active type!");
			return false;
		}

		if (type.Attributes != null)
			_TypeAttributes = type.Attributes.DeepClone();
		_TypeElement = GetActiveTypeElement(type);

		_TypeDeclarations = LanguageElementRestorer.ConvertToLanguageElements(_TypeElement);
		_BaseTypes = GetBaseTypes(_TypeElement);

		_TypeVisibility = MemberVisibility.Public;
		if (_TypeElement != null)
			_TypeVisibility = _TypeElement.Visibility;

		if (_TypeDeclarations == null || _TypeDeclarations.Count < 2)
		{
			_TypeDeclarations = new LanguageElementCollection();
			_ActiveTypeDeclaration = type.Clone() as TypeDeclaration;
			_TypeDeclarations.Add(_ActiveTypeDeclaration);
		}
		else
		{
			LanguageElementCollection declarations = new LanguageElementCollection();
			for (int i = 0; i < _TypeDeclarations.Count; i++)
			{
				if (NodesAreEqual(_TypeDeclarations[i], type))
				{
					_ActiveTypeDeclaration = type.Clone() as TypeDeclaration;
					declarations.Add(_ActiveTypeDeclaration);
				}
				else
				{
					declarations.Add(_TypeDeclarations[i].Clone() as TypeDeclaration);
				}
			}
			_TypeDeclarations.Clear();
			_TypeDeclarations = declarations;
		}

		if (_ActiveTypeDeclaration == null)
			Log.SendMsg("_ActiveTypeDeclaration is null");
		return (_ActiveTypeDeclaration != null);
	}

	/// <summary>
	/// ClearFields runs first so nothing from a previous run leaks in. InitializeTypes must succeed
	/// before field collection, since it sets the type element, parts and base types used there.
	/// </summary>
	private bool InitializeVariables()
	{
		Log.IncreaseLevel("InitializeVariables");
		try
		{
			ClearFields();
			_Builder = SolriNex.Language.GetActiveElementBuilder();
			_ActiveView = SolriNex.Documents.ActiveTextView;
			_ActiveDocument = SolriNex.Documents.ActiveTextDocument;
			_Caret = _ActiveView.Caret.SourcePoint;

			if (!InitializeTypes())
			{
				Log.SendMsg("InitializeTypes returned false");
				return false;
			}

			_InitializeComponentMethod = GetInitializeComponentMethod(_TypeElement);
			_Fields = GetTypesFields(_TypeDeclarations, _BaseTypes);
			_Fields = FilterNotInitializedFields(_Fields);
			_AvailableFields = CopyFields(_Fields);

			_ClassProperties = GetClassProperties();
			Log.SendMsg("InitializeTypes returned true");
			return true;
		}
		finally
		{
			Log.DecreaseLevel();
		}
	}

	/// <summary>
	/// The picker may have moved focus, so view and document are re-read, the caret is put back at
	/// the stored point and then recaptured.
	/// </summary>
	private void RestoreVariables()
	{
		_ActiveView = SolriNex.Documents.ActiveTextView;
		_ActiveDocument = SolriNex.Documents.ActiveTextDocument;
		RestoreCaretPos();
		_Caret = _ActiveView.Caret.SourcePoint;
	}

	/// <summary>
	/// _Caret and _FieldsDialog are left as they are, so a pending dialog and the saved caret
	/// outlive this reset.
	/// </summary>
	private void ClearFields()
	{
		_Builder = null;
		_ActiveView = null;
		_ActiveDocument = null;
		_ActiveTypeDeclaration = null;
		_TypeAttributes = null;
		_TypeDeclarations = null;
		_TypeElement = null;
		_BaseTypes = null;
		_InitializeComponentMethod = null;
		_Fields = null;
		_AvailableFields = null;
		_ClassProperties = null;
	}

	/// <summary>
	/// When the node at the point is an XML doc comment, its target method is returned, so text
	/// that starts with the comment still finds the constructor.
	/// </summary>
	private Method GetActiveMethod(SourcePoint point)
	{
		if (point.IsEmpty)
			return null;
		LanguageElement element = SolriNex.Source.GetNodeAt(point);
		if (element is Method)
			return element as Method;
		if (element is XmlDocComment)
		{
			XmlDocComment comment = (XmlDocComment)element;
			return comment.TargetNode as Method;
		}
		return null;
	}

	/// <summary>
	/// Prefers the start of the first parameter; for an empty list, the point just after "(", else
	/// empty.
	/// </summary>
	private SourcePoint GetMethodCaretLocation(Method method)
	{
		if (method == null)
			return SourcePoint.Empty;
		if (method.ParameterCount > 0)
			return method.Parameters[0].Range.Start;
		SourcePoint openParam = method.ParamOpenRange.End;
		if (!openParam.IsEmpty)
			return method.ParamOpenRange.End;
		return SourcePoint.Empty;
	}

	private void PlaceCaret(SourceRange range)
	{
		SourcePoint start = range.Start;
		TextView view = SolriNex.Documents.ActiveTextView;
		if (view == null && start.IsEmpty)
			return;

		Method method = GetActiveMethod(start);
		if (method != null)
			start = GetMethodCaretLocation(method);
		if (!start.IsEmpty)
			view.Caret.MoveTo(start);
	}

	/// <summary>
	/// Reparses first so the inserted text is in the tree before the type and the method at the
	/// range start are looked up.
	/// </summary>
	private void FormatRange(SourceRange range)
	{
		SolriNex.Source.ParseIfTextChanged(_ActiveDocument);
		LanguageElement type = SolriNex.Source.ActiveClassInterfaceStructOrModule;
		PlaceCaret(range);
		if (_FormatClass)
		{
			if (type != null)
				_ActiveDocument.Format(type.Range);
		}
		else if (_FormatActiveRange)
			if (!range.IsEmpty)
				_ActiveDocument.Format(range);
	}

	private void AddNamespaceReferences(string[] references)
	{
		if (references == null || references.Length == 0)
			return;
		for (int i = 0; i < references.Length; i++)
		{
			SolriNex.Source.DeclareNamespaceReference(references[i]);
		}
	}

	/// <summary>
	/// _ResolvePoint is set for the duration of generation and cleared in finally. The undo unit is
	/// committed there too, even when nothing is generated, so insertion, formatting and namespace
	/// declarations undo as one step.
	/// </summary>
	private void ApplySmartConstructor()
	{
		_ResolvePoint = SolriNex.Source.Active;
		Log.SendMsg("Apply");
		ParentUndoUnit parentUndoUnit = SolriNex.UndoStack.OpenParentUnit("Smart Constructor");
		try
		{
			string[] namespaceReferences;
			StringCollection snippets = GetConstructorExpansions(out namespaceReferences);
			if (snippets == null || snippets.Count == 0)
				return;
			string expansion = SolriNex.StrUtil.JoinLines(snippets, LineTerminator.Default);
			Log.SendMsgData("Expansion", expansion);
			SourceRange range = SolriNex.TextExpansions.Insert(expansion, false);
			FormatRange(range);
			AddNamespaceReferences(namespaceReferences);
		}
		finally
		{
			_ResolvePoint = null;
			if (parentUndoUnit != null)
				SolriNex.UndoStack.CommitParentUnit(parentUndoUnit);
		}
	}

#endregion //Gererate Code

	/// <summary>
	/// Requires the source service, editor focus, an active document and a class, interface, struct
	/// or module at the caret.
	/// </summary>
	private bool IsAvailable()
	{
		if (SolriNex.Source == null)
			return false;

		if (!(SolriNex.Editor.HasFocus))
			return false;

		TextDocument activeDocument = SolriNex.Documents.ActiveTextDocument;
		if (activeDocument == null)
			return false;

		return (SolriNex.Source.ActiveClassInterfaceStructOrModule != null);

	}

#region Ui Handlers
	/// <summary>
	/// The picker's selection replaces _AvailableFields before generating; all state is cleared
	/// afterwards.
	/// </summary>
	private void _FieldsDialog_Accepted(object sender, CheckFieldsArgs ea)
	{
		Log.IncreaseLevel("FieldsDialog Accepted");
		try
		{
			RestoreVariables();
			_AvailableFields = ea.AvailableFields;
			ApplySmartConstructor();
			ClearFields();
		}
		finally
		{
			Log.DecreaseLevel();
		}
	}

	/// <summary>
	/// Dropping the reference stops later template expansions from showing it again; the editor
	/// window is reactivated before the caret is restored.
	/// </summary>
	private void _FieldsDialog_Closed(object sender, System.EventArgs e)
	{
		_FieldsDialog = null;
		SolriNex.Windows.Active.Activate();
		RestoreCaretPos();
		ClearFields();
	}
#endregion //_Ui Handlers

#region TextCommand Handlers
	private void txtSmartConstructor_Execute(DevExpress.SolriNex.Core.ExecuteTextCommandEventArgs ea)
	{
		if (!IsAvailable())
			return;

		Log.IncreaseLevel("Smart Constructor");
		try
		{

		LoadOptions();
		if (!InitializeVariables())
		{
			Log.SendMsg("InitializeVariables returned false");
			ClearFields();
			return;
		}

		Log.SendMsg("InitializeVariables returned true");

		try
		{
			Log.SendMsg("Fields: {0}", _Fields.Count);
			Log.SendMsg("NeverSelect: {0}", _NeverSelect);
			Log.SendMsg("MaxFieldsCount: {0}", _MaxFieldsCount);
			Log.SendMsg("SelectWhenGreater: {0}", _SelectWhenGrater);
			// Generates at once when there are no candidates, NeverSelect is on, or
			// SelectWhenGrater is on and the count is within the limit. For example, with limit 5,
			// 4 fields apply directly and 6 open the picker; with both options off, any field
			// opens it.
			if (_Fields.Count == 0 || _NeverSelect || (_SelectWhenGrater && _Fields.Count <= _MaxFieldsCount))
			{
				Log.SendMsg("Before ApplySmartConstructor");
				ApplySmartConstructor();
				ClearFields();
			}
			else
			{
				Log.SendMsg("Creating Fields Dialog");
				// State is not cleared on this path; it stays until the picker is accepted or
				// closed.
				AdjustTextViewIfNeeded(_Fields.Count);
				CreateFieldsDialog(_Fields);
			}
		}
		finally
		{
			// The feature is reported whether generation ran directly or a picker was prepared.
			DevExpress.SolriNex.Core.EventNexus.OnFeatureInvoked("Code Creation", "Smart Constructor");
		}
		}
		catch (Exception ex)
		{
			Log.SendExceptionSync(ex);
		}
		finally
		{
			Log.DecreaseLevel();
		}
	}

	private void txtSmartConstructor_AfterExpand(DevExpress.SolriNex.Core.AfterTextExpansionEventArgs ea)
	{
	}

	/// <summary>
	/// Shows a pending picker whenever any template expansion finishes.
	/// </summary>
	private void ehAfterTemplateExpand(DevExpress.SolriNex.Core.AfterTemplateExpandEventArgs ea)
	{
		if (_FieldsDialog != null)
			ShowFieldsDialog();
	}

	/// <summary>
	/// Inserts a parameterless constructor at the caret; the return value of InitializeVariables is
	/// not checked, and state is cleared in finally.
	/// </summary>
	private void txtDefaultConstructor_Execute(DevExpress.SolriNex.Core.ExecuteTextCommandEventArgs ea)
	{
		if (!IsAvailable())
			return;
		InitializeVariables();
		try
		{
			SolriNex.TextExpansions.Insert(GetDefaultConstructorExpansion());
		}
		finally
		{
			ClearFields();
		}
	}
#endregion //TextCommand Handlers

#region Marker
	/// <summary>
	/// Tokens built from host text commands and embedded in expansion text; FinalTarget is a fixed
	/// literal, and GotoInsertionPoint targets the "properties" point stored in
	/// AddPropertiesExpansion.
	/// </summary>
	private string Cursor { get { return SolriNex.TextCommands.Format("Cursor"); } }
	private string CursorWithField { get { return Cursor + SolriNex.TextCommands.Format("Field"); } }
	private string FinalTarget { get { return "«FinalTarget»"; } }
	private string Marker { get { return SolriNex.TextCommands.Format("Marker"); } }
	private string BlockAnchor { get { return SolriNex.TextCommands.Format("BlockAnchor"); } }
	private string BeginFormat { get { return SolriNex.TextCommands.Format("BeginFormat"); } }
	private string EndFormat { get { return SolriNex.TextCommands.Format("EndFormat"); } }
	private string GotoInsertionPoint { get { return SolriNex.TextCommands.Format("GotoInsertionPoint", new string[] { "properties" }); } }

#endregion //Marker

	#region Component Designer generated code
	private DevExpress.SolriNex.Core.TextCommand txtSmartConstructor;
	private DevExpress.SolriNex.Core.TextCommand txtDefaultConstructor;
	private DevExpress.SolriNex.PlugInCore.BigHint FieldsHint;
	private System.ComponentModel.IContainer components = null;
	#endregion

}

}
