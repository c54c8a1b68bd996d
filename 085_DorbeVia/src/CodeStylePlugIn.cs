/*
 * Implements the host's code-style engine. InitializePlugIn registers the instance with
 * SolriNex.Interfaces, then LoadSettings copies the visibility, formatting, method-reference,
 * identifier naming, scope and default-name options for the active language into private fields.
 * InitializeComponent creates the StringProvider extensions and binds each to a GetString handler
 * that answers only from those cached fields, so text expansions can ask for styled names,
 * property names, scope keywords and prefixes or suffixes. The same cache backs the
 * ICodeStyleServices properties. The cache is rebuilt whenever the document language changes or
 * one of four code-style option pages changes. FormatIdentifier is the naming pipeline shared by
 * the six name-formatting providers.
 */
using System;
using System.Collections;
using System.ComponentModel;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Extensions;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.UserControls;
using DevExpress.ZenmeRix.CodeStyle;
using System.IO;


namespace DorbeVia
{
	/// <summary>
	/// Registers the code-style engine with SolriNex and publishes the naming, scope and formatting
	/// settings as string providers. All cached settings come from LoadSettings.
	/// </summary>
	public class CodeStylePlugIn : StandardPlugIn, ICodeStyleServices
	{
		#region FieldNameFromLocal
		private StringProvider spFormatFieldName;
		private StringProvider spFormatParamName;
		private StringProvider spFormatLocalName;
		#endregion FieldNameFromLocal

		#region PropertyNameFromLocal
		private StringProvider spPropertyNameFromField;
		private StringProvider spPropertyNameFromLocal;
		private StringProvider spPropertyNameFromParam;
		#endregion PropertyNameFromLocal

		#region SelectScopeCombo
		private StringProvider spMethodScope;

		private StringProvider spFieldScope;

		private StringProvider spPropertyScope;

		private StringProvider spTypeScope;

		private StringProvider spEventScope;

		private StringProvider spNestedTypeScope;
		#endregion SelectScopeCombo

		#region PrefixLocal ... SuffixParam
		private StringProvider strPrefixLocal;
		private StringProvider strSuffixLocal;
		private StringProvider strPrefixField;
		private StringProvider strSuffixField;
		private StringProvider strPrefixParam;
		private StringProvider strSuffixParam;
		private StringProvider spRootFormatLocalName;
		private StringProvider spRootFormatFieldName;
		private StringProvider spRootFormatParamName;
		private StringProvider spMethodAsParameter;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Default-name records for the active language, filled by LoadSettings; FormatIdentifier
		/// looks them up by raw identifier, stripped name and full type name.
		/// </summary>
		private DefaultNameRecordCollection _DefaultNameRecordCollection;

		/// <summary>
		/// Copied from the collection's Enabled flag; when false, FormatIdentifier skips the
		/// default-name lookup entirely.
		/// </summary>
		private bool _UseDefVals;
		private IdentiferStyle _FieldStyle;
		private string _FieldPrefix;
		private string _FieldSuffix;
		private IdentiferStyle _ParamStyle;
		private string _ParamPrefix;
		private string _ParamSuffix;
		private IdentiferStyle _LocalStyle;
		private string _LocalPrefix;
		private string _LocalSuffix;
		/// <summary>
		/// Scope choices for ordinary files; stays null until LoadScopeOptions runs, and every
		/// scope handler and property checks for that.
		/// </summary>
		private ScopeOptions _ScopeOptions;
		/// <summary>
		/// Scope choices used instead of _ScopeOptions by the scope providers when the active file
		/// is a code-behind file.
		/// </summary>
		private ScopeOptions _CodeBehindScopeOptions;
		private bool _SuppressDefaultAccessModifiers;
		private bool _FormatTemplate;
		private bool _FormatSmartPaste;
		private bool _FormatDuplicateLine;
		private bool _FormatMultiLineEmbedding;
		private bool _FormatSingleLineEmbedding;
		private bool _FormatCodeLibraryClip;
		private bool _FormatAutoDeclaration;
		private bool _FormatRefactoring;
		private StringProvider spConstantScope;
		private bool _FormatSelectionInversion;
		private MethodReferenceStyle _MethodAsParameter;
		#endregion PrefixLocal ... SuffixParam

		public CodeStylePlugIn()
		{
			// Only wires providers and events here; the cached settings stay at field defaults
			// until InitializePlugIn calls LoadSettings.
			InitializeComponent();
		}

		public override void InitializePlugIn()
		{
			base.InitializePlugIn();

			// Handlers answer only from cached fields, so LoadSettings must follow; before it
			// runs, _ScopeOptions is null and the scope providers return without setting a value.
			SolriNex.Interfaces.RegisterCodeStyleEngine(this);

			LoadSettings();
		}

		public override void FinalizePlugIn()
		{
			// Unregisters before the base class tears down, in reverse order to InitializePlugIn.
			SolriNex.Interfaces.UnregisterCodeStyleEngine();

			base.FinalizePlugIn();
		}

		/// <summary>
		/// Each StringProvider is created inside the components container so Dispose releases it,
		/// and its setup sits between BeginInit and EndInit. Every provider gets a name, a
		/// description, Register set to true and a GetString handler. The name providers declare
		/// one required string parameter; ScopeMethod and ScopeProperty declare an optional
		/// IsAbstract flag defaulting to false; the other providers take none. The plug-in's own
		/// OptionsChanged and DocumentLanguageChanged events are hooked near the end.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
			global::System.ComponentModel.ComponentResourceManager resources = new global::System.ComponentModel.ComponentResourceManager(typeof(CodeStylePlugIn));
			global::DevExpress.SolriNex.Core.Parameter parameter27 = new global::DevExpress.SolriNex.Core.Parameter(new global::DevExpress.SolriNex.Core.StringParameterType());
			global::DevExpress.SolriNex.Core.Parameter parameter28 = new global::DevExpress.SolriNex.Core.Parameter(new global::DevExpress.SolriNex.Core.StringParameterType());
			global::DevExpress.SolriNex.Core.Parameter parameter29 = new global::DevExpress.SolriNex.Core.Parameter(new global::DevExpress.SolriNex.Core.StringParameterType());
			global::DevExpress.SolriNex.Core.Parameter parameter30 = new global::DevExpress.SolriNex.Core.Parameter(new global::DevExpress.SolriNex.Core.StringParameterType());
			global::DevExpress.SolriNex.Core.Parameter parameter31 = new global::DevExpress.SolriNex.Core.Parameter(new global::DevExpress.SolriNex.Core.StringParameterType());
			global::DevExpress.SolriNex.Core.Parameter parameter32 = new global::DevExpress.SolriNex.Core.Parameter(new global::DevExpress.SolriNex.Core.StringParameterType());
			global::DevExpress.SolriNex.Core.Parameter parameter77 = new global::DevExpress.SolriNex.Core.Parameter(new global::DevExpress.SolriNex.Core.BooleanParameterType());
			global::DevExpress.SolriNex.Core.Parameter parameter78 = new global::DevExpress.SolriNex.Core.Parameter(new global::DevExpress.SolriNex.Core.BooleanParameterType());
			global::DevExpress.SolriNex.Core.Parameter parameter79 = new global::DevExpress.SolriNex.Core.Parameter(new global::DevExpress.SolriNex.Core.StringParameterType());
			global::DevExpress.SolriNex.Core.Parameter parameter80 = new global::DevExpress.SolriNex.Core.Parameter(new global::DevExpress.SolriNex.Core.StringParameterType());
			global::DevExpress.SolriNex.Core.Parameter parameter81 = new global::DevExpress.SolriNex.Core.Parameter(new global::DevExpress.SolriNex.Core.StringParameterType());
			this.spFormatFieldName = new DevExpress.SolriNex.Extensions.StringProvider(this.components);
			this.spFormatParamName = new DevExpress.SolriNex.Extensions.StringProvider(this.components);
			this.spFormatLocalName = new DevExpress.SolriNex.Extensions.StringProvider(this.components);
			this.spPropertyNameFromField = new DevExpress.SolriNex.Extensions.StringProvider(this.components);
			this.spPropertyNameFromLocal = new DevExpress.SolriNex.Extensions.StringProvider(this.components);
			this.spPropertyNameFromParam = new DevExpress.SolriNex.Extensions.StringProvider(this.components);
			this.spMethodScope = new DevExpress.SolriNex.Extensions.StringProvider(this.components);
			this.spFieldScope = new DevExpress.SolriNex.Extensions.StringProvider(this.components);
			this.spPropertyScope = new DevExpress.SolriNex.Extensions.StringProvider(this.components);
			this.spTypeScope = new DevExpress.SolriNex.Extensions.StringProvider(this.components);
			this.spEventScope = new DevExpress.SolriNex.Extensions.StringProvider(this.components);
			this.spNestedTypeScope = new DevExpress.SolriNex.Extensions.StringProvider(this.components);
			this.spConstantScope = new DevExpress.SolriNex.Extensions.StringProvider(this.components);
			this.strPrefixLocal = new DevExpress.SolriNex.Extensions.StringProvider(this.components);
			this.strSuffixLocal = new DevExpress.SolriNex.Extensions.StringProvider(this.components);
			this.strPrefixParam = new DevExpress.SolriNex.Extensions.StringProvider(this.components);
			this.strSuffixParam = new DevExpress.SolriNex.Extensions.StringProvider(this.components);
			this.strPrefixField = new DevExpress.SolriNex.Extensions.StringProvider(this.components);
			this.strSuffixField = new DevExpress.SolriNex.Extensions.StringProvider(this.components);
			this.spRootFormatLocalName = new DevExpress.SolriNex.Extensions.StringProvider(this.components);
			this.spRootFormatFieldName = new DevExpress.SolriNex.Extensions.StringProvider(this.components);
			this.spRootFormatParamName = new DevExpress.SolriNex.Extensions.StringProvider(this.components);
			this.spMethodAsParameter = new DevExpress.SolriNex.Extensions.StringProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.spFormatFieldName)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.spFormatParamName)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.spFormatLocalName)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.spPropertyNameFromField)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.spPropertyNameFromLocal)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.spPropertyNameFromParam)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.spMethodScope)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.spFieldScope)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.spPropertyScope)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.spTypeScope)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.spEventScope)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.spNestedTypeScope)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.spConstantScope)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.strPrefixLocal)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.strSuffixLocal)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.strPrefixParam)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.strSuffixParam)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.strPrefixField)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.strSuffixField)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.spRootFormatLocalName)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.spRootFormatFieldName)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.spRootFormatParamName)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.spMethodAsParameter)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// spFormatFieldName
			// 
			((global::DevExpress.SolriNex.Core.PlugInExtension)(this.spFormatFieldName)).Description = ((string)(resources.GetString("spFormatFieldName.Description")));
			parameter27.DefaultValue = "";
			parameter27.Description = "Name of the field to format";
			parameter27.Name = "Name";
			parameter27.Optional = false;
			((global::DevExpress.SolriNex.Core.StringProviderBase)(this.spFormatFieldName)).Parameters.Add(parameter27);
			((global::DevExpress.SolriNex.Core.ProviderBase)(this.spFormatFieldName)).ProviderName = "FormatFieldName";
			((global::DevExpress.SolriNex.Core.PlugInExtension)(this.spFormatFieldName)).Register = true;
			this.spFormatFieldName.GetString += new global::DevExpress.SolriNex.Core.GetStringEventHandler(this.spFormatFieldName_GetString);
			// 
			// spFormatParamName
			// 
			((global::DevExpress.SolriNex.Core.PlugInExtension)(this.spFormatParamName)).Description = ((string)(resources.GetString("spFormatParamName.Description")));
			parameter28.DefaultValue = "";
			parameter28.Description = "Name of the parameter to format";
			parameter28.Name = "Name";
			parameter28.Optional = false;
			((global::DevExpress.SolriNex.Core.StringProviderBase)(this.spFormatParamName)).Parameters.Add(parameter28);
			((global::DevExpress.SolriNex.Core.ProviderBase)(this.spFormatParamName)).ProviderName = "FormatParamName";
			((global::DevExpress.SolriNex.Core.PlugInExtension)(this.spFormatParamName)).Register = true;
			this.spFormatParamName.GetString += new global::DevExpress.SolriNex.Core.GetStringEventHandler(this.spFormatParamName_GetString);
			// 
			// spFormatLocalName
			// 
			((global::DevExpress.SolriNex.Core.PlugInExtension)(this.spFormatLocalName)).Description = ((string)(resources.GetString("spFormatLocalName.Description")));
			parameter29.DefaultValue = "";
			parameter29.Description = "Name of the local variable to format";
			parameter29.Name = "Name";
			parameter29.Optional = false;
			((global::DevExpress.SolriNex.Core.StringProviderBase)(this.spFormatLocalName)).Parameters.Add(parameter29);
			((global::DevExpress.SolriNex.Core.ProviderBase)(this.spFormatLocalName)).ProviderName = "FormatLocalName";
			((global::DevExpress.SolriNex.Core.PlugInExtension)(this.spFormatLocalName)).Register = true;
			this.spFormatLocalName.GetString += new global::DevExpress.SolriNex.Core.GetStringEventHandler(this.spFormatLocalName_GetString);
			// 
			// spPropertyNameFromField
			// 
			((global::DevExpress.SolriNex.Core.PlugInExtension)(this.spPropertyNameFromField)).Description = "Converts a field name (passed as a parameter to this StringProvider) to a proper" +
				"ty name. You can change style options in the Editor\\Code Style section of the C" +
				"odeRush Options dialog.";
			parameter30.DefaultValue = "";
			parameter30.Description = "The field name to convert";
			parameter30.Name = "FieldName";
			parameter30.Optional = false;
			((global::DevExpress.SolriNex.Core.StringProviderBase)(this.spPropertyNameFromField)).Parameters.Add(parameter30);
			((global::DevExpress.SolriNex.Core.ProviderBase)(this.spPropertyNameFromField)).ProviderName = "PropertyNameFromField";
			((global::DevExpress.SolriNex.Core.PlugInExtension)(this.spPropertyNameFromField)).Register = true;
			this.spPropertyNameFromField.GetString += new global::DevExpress.SolriNex.Core.GetStringEventHandler(this.spPropertyNameFromField_GetString);
			// 
			// spPropertyNameFromLocal
			// 
			((global::DevExpress.SolriNex.Core.PlugInExtension)(this.spPropertyNameFromLocal)).Description = "Converts a local name (passed as a parameter to this StringProvider) to a proper" +
				"ty name. You can change style options in the Editor\\Code Style section of the C" +
				"odeRush Options dialog.";
			parameter31.DefaultValue = "";
			parameter31.Description = "The local name to convert";
			parameter31.Name = "LocalName";
			parameter31.Optional = false;
			((global::DevExpress.SolriNex.Core.StringProviderBase)(this.spPropertyNameFromLocal)).Parameters.Add(parameter31);
			((global::DevExpress.SolriNex.Core.ProviderBase)(this.spPropertyNameFromLocal)).ProviderName = "PropertyNameFromLocal";
			((global::DevExpress.SolriNex.Core.PlugInExtension)(this.spPropertyNameFromLocal)).Register = true;
			this.spPropertyNameFromLocal.GetString += new global::DevExpress.SolriNex.Core.GetStringEventHandler(this.spPropertyNameFromLocal_GetString);
			// 
			// spPropertyNameFromParam
			// 
			((global::DevExpress.SolriNex.Core.PlugInExtension)(this.spPropertyNameFromParam)).Description = "Converts a parameter name (passed as a parameter to this StringProvider) to a pro" +
				"perty name. You can change style options in the Editor\\Code Style section of the" +
				" SolriNex Options dialog.";
			parameter32.DefaultValue = "";
			parameter32.Description = "The parameter name to convert";
			parameter32.Name = "ParamName";
			parameter32.Optional = false;
			((global::DevExpress.SolriNex.Core.StringProviderBase)(this.spPropertyNameFromParam)).Parameters.Add(parameter32);
			((global::DevExpress.SolriNex.Core.ProviderBase)(this.spPropertyNameFromParam)).ProviderName = "PropertyNameFromParam";
			((global::DevExpress.SolriNex.Core.PlugInExtension)(this.spPropertyNameFromParam)).Register = true;
			this.spPropertyNameFromParam.GetString += new global::DevExpress.SolriNex.Core.GetStringEventHandler(this.spPropertyNameFromParam_GetString);
			// 
			// spMethodScope
			// 
			((global::DevExpress.SolriNex.Core.PlugInExtension)(this.spMethodScope)).Description = "Returns default scope for methods.";
			parameter77.DefaultValue = false;
			parameter77.Description = "Defines if member is abstract and scope can\'t be private.";
			parameter77.Name = "IsAbstract";
			parameter77.Optional = true;
			((global::DevExpress.SolriNex.Core.StringProviderBase)(this.spMethodScope)).Parameters.Add(parameter77);
			((global::DevExpress.SolriNex.Core.ProviderBase)(this.spMethodScope)).ProviderName = "ScopeMethod";
			((global::DevExpress.SolriNex.Core.PlugInExtension)(this.spMethodScope)).Register = true;
			this.spMethodScope.GetString += new global::DevExpress.SolriNex.Core.GetStringEventHandler(this.spMethodScope_GetString);
			// 
			// spFieldScope
			// 
			((global::DevExpress.SolriNex.Core.PlugInExtension)(this.spFieldScope)).Description = "Returns default scope for fields";
			((global::DevExpress.SolriNex.Core.ProviderBase)(this.spFieldScope)).ProviderName = "ScopeField";
			((global::DevExpress.SolriNex.Core.PlugInExtension)(this.spFieldScope)).Register = true;
			this.spFieldScope.GetString += new global::DevExpress.SolriNex.Core.GetStringEventHandler(this.spFieldScope_GetString);
			// 
			// spPropertyScope
			// 
			((global::DevExpress.SolriNex.Core.PlugInExtension)(this.spPropertyScope)).Description = "Returns default scope for properties.";
			parameter78.DefaultValue = false;
			parameter78.Description = "Defines if member is abstract and scope can\'t be private.";
			parameter78.Name = "IsAbstract";
			parameter78.Optional = true;
			((global::DevExpress.SolriNex.Core.StringProviderBase)(this.spPropertyScope)).Parameters.Add(parameter78);
			((global::DevExpress.SolriNex.Core.ProviderBase)(this.spPropertyScope)).ProviderName = "ScopeProperty";
			((global::DevExpress.SolriNex.Core.PlugInExtension)(this.spPropertyScope)).Register = true;
			this.spPropertyScope.GetString += new global::DevExpress.SolriNex.Core.GetStringEventHandler(this.spPropertyScope_GetString);
			// 
			// spTypeScope
			// 
			((global::DevExpress.SolriNex.Core.PlugInExtension)(this.spTypeScope)).Description = "Returns default scope for types.";
			((global::DevExpress.SolriNex.Core.ProviderBase)(this.spTypeScope)).ProviderName = "ScopeType";
			((global::DevExpress.SolriNex.Core.PlugInExtension)(this.spTypeScope)).Register = true;
			this.spTypeScope.GetString += new global::DevExpress.SolriNex.Core.GetStringEventHandler(this.spTypeScope_GetString);
			// 
			// spEventScope
			// 
			((global::DevExpress.SolriNex.Core.PlugInExtension)(this.spEventScope)).Description = "Returns default scope for events.";
			((global::DevExpress.SolriNex.Core.ProviderBase)(this.spEventScope)).ProviderName = "ScopeEvent";
			((global::DevExpress.SolriNex.Core.PlugInExtension)(this.spEventScope)).Register = true;
			this.spEventScope.GetString += new global::DevExpress.SolriNex.Core.GetStringEventHandler(this.spEventScope_GetString);
			// 
			// spNestedTypeScope
			// 
			((global::DevExpress.SolriNex.Core.PlugInExtension)(this.spNestedTypeScope)).Description = "Returns default scope for nested types.";
			((global::DevExpress.SolriNex.Core.ProviderBase)(this.spNestedTypeScope)).ProviderName = "ScopeNestedType";
			((global::DevExpress.SolriNex.Core.PlugInExtension)(this.spNestedTypeScope)).Register = true;
			this.spNestedTypeScope.GetString += new global::DevExpress.SolriNex.Core.GetStringEventHandler(this.spNestedTypeScope_GetString);
			// 
			// spConstantScope
			// 
			((global::DevExpress.SolriNex.Core.PlugInExtension)(this.spConstantScope)).Description = "Returns default scope for constants.";
			((global::DevExpress.SolriNex.Core.ProviderBase)(this.spConstantScope)).ProviderName = "ScopeConstant";
			((global::DevExpress.SolriNex.Core.PlugInExtension)(this.spConstantScope)).Register = true;
			this.spConstantScope.GetString += new global::DevExpress.SolriNex.Core.GetStringEventHandler(this.spConstantScope_GetString);
			// 
			// strPrefixLocal
			// 
			((global::DevExpress.SolriNex.Core.PlugInExtension)(this.strPrefixLocal)).Description = "Returns the prefix associated with local variables for the active language based" +
				" on customer settings (on the Editor\\Code Style\\Identifiers options page).";
			((global::DevExpress.SolriNex.Core.ProviderBase)(this.strPrefixLocal)).ProviderName = "PrefixLocal";
			((global::DevExpress.SolriNex.Core.PlugInExtension)(this.strPrefixLocal)).Register = true;
			this.strPrefixLocal.GetString += new global::DevExpress.SolriNex.Core.GetStringEventHandler(this.strPrefixLocal_GetString);
			// 
			// strSuffixLocal
			// 
			((global::DevExpress.SolriNex.Core.PlugInExtension)(this.strSuffixLocal)).Description = "Returns the suffix associated with local variables for the active language based" +
				" on customer settings (on the Editor\\Code Style\\Identifiers options page).";
			((global::DevExpress.SolriNex.Core.ProviderBase)(this.strSuffixLocal)).ProviderName = "SuffixLocal";
			((global::DevExpress.SolriNex.Core.PlugInExtension)(this.strSuffixLocal)).Register = true;
			this.strSuffixLocal.GetString += new global::DevExpress.SolriNex.Core.GetStringEventHandler(this.strSuffixLocal_GetString);
			// 
			// strPrefixParam
			// 
			((global::DevExpress.SolriNex.Core.PlugInExtension)(this.strPrefixParam)).Description = "Returns the prefix associated with parameters for the active language based on c" +
				"ustomer settings (on the Editor\\Code Style\\Identifiers options page).";
			((global::DevExpress.SolriNex.Core.ProviderBase)(this.strPrefixParam)).ProviderName = "PrefixParam";
			((global::DevExpress.SolriNex.Core.PlugInExtension)(this.strPrefixParam)).Register = true;
			this.strPrefixParam.GetString += new global::DevExpress.SolriNex.Core.GetStringEventHandler(this.strPrefixParam_GetString);
			// 
			// strSuffixParam
			// 
			((global::DevExpress.SolriNex.Core.PlugInExtension)(this.strSuffixParam)).Description = "Returns the suffix associated with parameters for the active language based on c" +
				"ustomer settings (on the Editor\\Code Style\\Identifiers options page).";
			((global::DevExpress.SolriNex.Core.ProviderBase)(this.strSuffixParam)).ProviderName = "SuffixParam";
			((global::DevExpress.SolriNex.Core.PlugInExtension)(this.strSuffixParam)).Register = true;
			this.strSuffixParam.GetString += new global::DevExpress.SolriNex.Core.GetStringEventHandler(this.strSuffixParam_GetString);
			// 
			// strPrefixField
			// 
			((global::DevExpress.SolriNex.Core.PlugInExtension)(this.strPrefixField)).Description = "Returns the prefix associated with field variables for the active language based " +
				"on customer settings (on the Editor\\Code Style\\Identifiers options page).";
			((global::DevExpress.SolriNex.Core.ProviderBase)(this.strPrefixField)).ProviderName = "PrefixField";
			((global::DevExpress.SolriNex.Core.PlugInExtension)(this.strPrefixField)).Register = true;
			this.strPrefixField.GetString += new global::DevExpress.SolriNex.Core.GetStringEventHandler(this.strPrefixField_GetString);
			// 
			// strSuffixField
			// 
			((global::DevExpress.SolriNex.Core.PlugInExtension)(this.strSuffixField)).Description = "Returns the suffix associated with field variables for the active language based" +
				" on customer settings (on the Editor\\Code Style\\Identifiers options page).";
			((global::DevExpress.SolriNex.Core.ProviderBase)(this.strSuffixField)).ProviderName = "SuffixField";
			((global::DevExpress.SolriNex.Core.PlugInExtension)(this.strSuffixField)).Register = true;
			this.strSuffixField.GetString += new global::DevExpress.SolriNex.Core.GetStringEventHandler(this.strSuffixField_GetString);
			// 
			// spRootFormatLocalName
			// 
			((global::DevExpress.SolriNex.Core.PlugInExtension)(this.spRootFormatLocalName)).Description = "Returns the local variable name formatted according to customer preferences (eit" +
				"her camel case or pascal case) without a leading prefix or a trailing suffix.";
			parameter79.DefaultValue = "";
			parameter79.Description = "Name of the local variable to format";
			parameter79.Name = "Name";
			parameter79.Optional = false;
			((global::DevExpress.SolriNex.Core.StringProviderBase)(this.spRootFormatLocalName)).Parameters.Add(parameter79);
			((global::DevExpress.SolriNex.Core.ProviderBase)(this.spRootFormatLocalName)).ProviderName = "RootFormatLocalName";
			((global::DevExpress.SolriNex.Core.PlugInExtension)(this.spRootFormatLocalName)).Register = true;
			this.spRootFormatLocalName.GetString += new global::DevExpress.SolriNex.Core.GetStringEventHandler(this.spRootFormatLocalName_GetString);
			// 
			// spRootFormatFieldName
			// 
			((global::DevExpress.SolriNex.Core.PlugInExtension)(this.spRootFormatFieldName)).Description = "Returns the field variable name formatted according to customer preferences (eit" +
				"her camel case or pascal case) without a leading prefix or a trailing suffix.";
			parameter80.DefaultValue = "";
			parameter80.Description = "Name of the local variable to format";
			parameter80.Name = "Name";
			parameter80.Optional = false;
			((global::DevExpress.SolriNex.Core.StringProviderBase)(this.spRootFormatFieldName)).Parameters.Add(parameter80);
			((global::DevExpress.SolriNex.Core.ProviderBase)(this.spRootFormatFieldName)).ProviderName = "RootFormatFieldName";
			((global::DevExpress.SolriNex.Core.PlugInExtension)(this.spRootFormatFieldName)).Register = true;
			this.spRootFormatFieldName.GetString += new global::DevExpress.SolriNex.Core.GetStringEventHandler(this.spRootFormatFieldName_GetString);
			// 
			// spRootFormatParamName
			// 
			((global::DevExpress.SolriNex.Core.PlugInExtension)(this.spRootFormatParamName)).Description = "Returns the parameter variable name formatted according to customer preferences " +
				"(either camel case or pascal case) without a leading prefix or a trailing suffix" +
				".";
			parameter81.DefaultValue = "";
			parameter81.Description = "Name of the local variable to format";
			parameter81.Name = "Name";
			parameter81.Optional = false;
			((global::DevExpress.SolriNex.Core.StringProviderBase)(this.spRootFormatParamName)).Parameters.Add(parameter81);
			((global::DevExpress.SolriNex.Core.ProviderBase)(this.spRootFormatParamName)).ProviderName = "RootFormatParamName";
			((global::DevExpress.SolriNex.Core.PlugInExtension)(this.spRootFormatParamName)).Register = true;
			this.spRootFormatParamName.GetString += new global::DevExpress.SolriNex.Core.GetStringEventHandler(this.spRootFormatParamName_GetString);
			// 
			// spMethodAsParameter
			// 
			((global::DevExpress.SolriNex.Core.PlugInExtension)(this.spMethodAsParameter)).Description = "Returns the type reference of method that will be associated with refactorings (" +
				"and code providers) that work with method references (on the Editor\\Code Style\\I" +
				"dentifiers options page).";
			((global::DevExpress.SolriNex.Core.ProviderBase)(this.spMethodAsParameter)).ProviderName = "Method As Parameter";
			((global::DevExpress.SolriNex.Core.PlugInExtension)(this.spMethodAsParameter)).Register = true;
			this.spMethodAsParameter.GetString += new global::DevExpress.SolriNex.Core.GetStringEventHandler(this.spMethodAsParameter_GetString);
			// 
			// CodeStylePlugIn
			// 
			this.OptionsChanged += new DevExpress.SolriNex.Core.OptionsChangedEventHandler(this.CodeStylePlugIn_OptionsChanged);
			this.DocumentLanguageChanged += new DevExpress.SolriNex.Core.DocumentLanguageChangedHandler(this.CodeStylePlugIn_DocumentLanguageChanged);
			((System.ComponentModel.ISupportInitialize)(this.spFormatFieldName)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.spFormatParamName)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.spFormatLocalName)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.spPropertyNameFromField)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.spPropertyNameFromLocal)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.spPropertyNameFromParam)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.spMethodScope)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.spFieldScope)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.spPropertyScope)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.spTypeScope)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.spEventScope)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.spNestedTypeScope)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.spConstantScope)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.strPrefixLocal)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.strSuffixLocal)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.strPrefixParam)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.strSuffixParam)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.strPrefixField)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.strSuffixField)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.spRootFormatLocalName)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.spRootFormatFieldName)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.spRootFormatParamName)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.spMethodAsParameter)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }

        protected override void Dispose(bool aDisposing)
        {
            // Disposing the container releases every StringProvider created in
            // InitializeComponent.
            if (aDisposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(aDisposing);
        }
		#region Methods

		private string FormatFieldName(string identifier, bool rootOnly)
		{
			// The three wrappers hand FormatIdentifier the style, prefix and suffix cached for
			// their identifier kind; rootOnly true stops the prefix and suffix from being added.
			return FormatIdentifier(identifier, _FieldStyle, _FieldPrefix, _FieldSuffix, rootOnly);
		}

		private string FormatLocalName(string identifier, bool rootOnly)
		{
			return FormatIdentifier(identifier, _LocalStyle, _LocalPrefix, _LocalSuffix, rootOnly);
		}

		private string FormatParamName(string identifier, bool rootOnly)
		{
			return FormatIdentifier(identifier, _ParamStyle, _ParamPrefix, _ParamSuffix, rootOnly);
		}

		private string[] GetDelimiters()
		{
			// Collects the active language's member, pointer and type access operators, skipping
			// any that are empty, so RemoveDelimiters works for every language; the array can come
			// back empty.
			ArrayList values = new ArrayList();
			if (!SolriNex.StrUtil.IsNullOrEmpty(SolriNex.Language.MemberAccessOperator))
				values.Add(SolriNex.Language.MemberAccessOperator);
			if (!SolriNex.StrUtil.IsNullOrEmpty(SolriNex.Language.PointerAccessOperator))
				values.Add(SolriNex.Language.PointerAccessOperator);
			if (!SolriNex.StrUtil.IsNullOrEmpty(SolriNex.Language.TypeAccessOperator))
				values.Add(SolriNex.Language.TypeAccessOperator);
			return (string[])values.ToArray(typeof(string));
		}

		private int GetLastIndex(string text, string[] values, out string lastValue)
		{
			// Returns the rightmost position at which any value occurs and reports which value it
			// was; -1 with an empty lastValue when text is empty or no value occurs.
			lastValue = string.Empty;
			int result = -1;
			if ((SolriNex.StrUtil.IsNullOrEmpty(text)) || (values == null) || (values.Length == 0))
				return result;
			int count = values.Length;
			// Example: text "a.b::c" with values "." and "::" finds "." at 1 and "::" at 3, so it
			// returns 3 with lastValue "::". On equal positions the earlier array entry wins
			// because the test is a strict greater-than.
			for (int i = 0; i < count; i++)
			{
				int index = text.LastIndexOf(values[i]);
				if (index > result)
				{
					result = index;
					lastValue = values[i];
				}
			}
			return result;
		}

		/// <summary>
		/// Helper function to determine if a name has similar style to an existing style.
		/// </summary>
		private bool HasSimilarStyle(string name, IdentiferStyle style, string prefix, string suffix)
		{
			// A name matches only if it begins with the prefix and ends with the suffix; a null
			// prefix or suffix always gives false.
			bool result = false;

			if (SolriNex.StrUtil.IsNullOrEmpty(name))
				return (false);
			if (prefix == null)
				return (false);
			if (suffix == null)
				return (false);
			if (!name.StartsWith(prefix))
				return (false);
			if (!name.EndsWith(suffix))
				return (false);

            // The character just after the prefix decides the match: lower case for CamelCase,
            // upper case for PascalCase. For example, prefix "_" with CamelCase accepts "_count"
            // and rejects "_Count". Any other style falls through to false.
            switch (style)
            {
                case IdentiferStyle.CamelCase:
                    return (char.IsLower(name, prefix.Length));
                case IdentiferStyle.PascalCase:
                    return (char.IsUpper(name, prefix.Length));
            }

		    return (result);
		}

		private string RemoveDelimiters(string name)
		{
			// Keeps only the text after the last access operator, so "System.Text.StringBuilder"
			// becomes "StringBuilder"; names without an operator come back unchanged, and null or
			// empty becomes "".
			if ((name == null) || (name == ""))
				return ("");

			string[] mem = GetDelimiters();
			if ((mem == null) || (mem.Length == 0))
				return (name);

			string lastDelimiter;
			int lastDelimiterIndex = GetLastIndex(name, mem, out lastDelimiter);
			if (lastDelimiterIndex < 0)
				return (name);

			return (name.Substring(lastDelimiterIndex + lastDelimiter.Length));
		}

		private string MethodAsParameter()
		{
			// Maps the stored reference style to the string the provider returns; any value
			// outside the three listed cases yields an empty string.
			string result = string.Empty;
			switch (_MethodAsParameter)
			{
				case MethodReferenceStyle.AlwaysUseDelegates:
					result = "UseDelegateAlways";
					break;
				case MethodReferenceStyle.WhenNeededUseDelegates:
					result = "UseDelegateWhenNeeded";
					break;
				case MethodReferenceStyle.AlwaysUseMethodReferences:
					result = "UseMethodReferences";
					break;
			}
			return result;
		}

		private string RemoveNotTrailingSymbols(string name, bool useUppercase)
		{
			// Drops every character the active language does not allow inside an identifier. Null
			// or empty input is returned unchanged.
			if (SolriNex.StrUtil.IsNullOrEmpty(name))
				return(name);
			
			int length = name.Length;
			string result = string.Empty;
			bool notTrailing = false;
			for (int i = 0; i < length; i++)
			{
				char ch = name[i];
				if (!SolriNex.Language.IsTrailingIdentifierChar(ch))
					notTrailing = true;
				else
				{
					// With useUppercase, the first kept character after a dropped run is
					// upper-cased to mark a word boundary, also when the dropped run is at the
					// very start. If '-' and ' ' are not identifier characters, "my-list item"
					// becomes "myListItem".
					if (notTrailing)
						if (useUppercase)
							ch = char.ToUpper(ch);
					notTrailing = false;
					result = result + ch;
				}
			}
			return result;
		}

		private bool NameStartsWithPrefix(string name, string prefix)
		{
			// Decides whether text already carries the prefix, so that it is not added twice.
			if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(prefix))
				return false;

			int pos = name.IndexOf(prefix);
			if (pos != 0)
				return false;

			int prefixLength = prefix.Length;
			if (name.Length == prefixLength)
				return true;

			// A prefix that does not start with a letter, such as "_", counts as present on any
			// literal match. A letter prefix counts only when the prefix repeats or an upper-case
			// character follows it, so with prefix "m", "mCount" has it but "month" does not.
			if (!char.IsLetter(prefix[0]))
				return true;
			string rest = name.Substring(prefixLength);
			return rest.StartsWith(prefix) || char.IsUpper(name, prefixLength);
		}

		private string FormatIdentifier(string identifier, IdentiferStyle style, string prefix, string suffix, bool rootOnly)
		{
			// Null or empty identifiers give an empty string before any language service is
			// called.
			if ((identifier == null) || (identifier.Length == 0))
				return (string.Empty);

			// The identifier is first reduced by GetSimpleTypeName, then stripped of
			// access-operator qualification, so only the last segment is styled.
			string text = SolriNex.Language.GetSimpleTypeName(identifier);
			text = RemoveDelimiters(text);

			DefaultNameRecord dr;
			// The lookup tries the identifier as passed, then the stripped text, then the full
			// type name; the first record with a non-empty DefaultValue replaces the text, so a
			// configured default name for a type becomes the suggestion.
			if (_UseDefVals)
			{
				dr = _DefaultNameRecordCollection[identifier];
				if (dr == null)
					dr = _DefaultNameRecordCollection[text];
				if (dr == null)
					dr = _DefaultNameRecordCollection[SolriNex.Language.GetFullTypeName(identifier)];
				if (dr != null && dr.DefaultValue != null && dr.DefaultValue != "")
					text = dr.DefaultValue;
			}

			if (text == null)
				return string.Empty;
			// Removes non-identifier characters and upper-cases each following character to keep
			// word boundaries.
			text = RemoveNotTrailingSymbols(text, true);

			// isPrefix means the prefix still has to be added: it is configured and
			// NameStartsWithPrefix does not find it. isSuffix is worked out the same way with a
			// plain EndsWith test.
			bool isPrefix = (prefix != null) && (prefix != string.Empty);
			if (isPrefix)
				isPrefix = !NameStartsWithPrefix(text, prefix);

			bool isSuffix = (suffix != null) && (suffix != string.Empty);
			if (isSuffix)
				isSuffix = !text.EndsWith(suffix);

            if (text.Length > 0)
            {
                // The case change applies to the first character after a prefix that is already
                // present, never to the prefix itself. With prefix "_" and CamelCase, "_Count"
                // starts at 1 and becomes "_count", while "Count" starts at 0, becomes "count" and
                // later gets "_". Text made up only of the prefix is left as is.
                int iStartPos = 0;
                if (!isPrefix && prefix != null && prefix.Length > 0)
                    iStartPos = prefix.Length;
                if (iStartPos < text.Length)
                {
                    switch (style)
                    {
                        case IdentiferStyle.CamelCase:
                            {
                                char[] chars = text.ToCharArray();
                                chars[iStartPos] = char.ToLower(chars[iStartPos]);
                                text = new string(chars);
                            }

                            break;
                        case IdentiferStyle.PascalCase:
                            {
                                char[] chars = text.ToCharArray();
                                chars[iStartPos] = char.ToUpper(chars[iStartPos]);
                                text = new string(chars);
                            }
                            break;
                    }
                }
            }
			// rootOnly only stops the prefix and suffix from being added; a prefix already present
			// in the text is kept.
			if (rootOnly)
			{
				isPrefix = false;
				isSuffix = false;
			}

			if (isPrefix)
				text = prefix + text;
			if (isSuffix)
				text = text + suffix;

			// GetIdentifierFromKeyword runs only when no prefix is configured and rootOnly is
			// false, so prefixed results never go through it.
			if (!rootOnly && (SolriNex.StrUtil.IsNullOrEmpty(prefix)))
				text = SolriNex.Language.GetIdentifierFromKeyword(text);

			return (text);
		}

		/// <summary>
		/// Converts a variable name to a property equivalent.
		/// </summary>
		private string PropertyNameFromVariable(string identifier, string prefix, string suffix)
		{
			// Strips the prefix and the suffix once each, removes keyword escape characters,
			// upper-cases the first character and re-escapes the result if it is a keyword. With
			// field prefix "_", "_count" becomes "count" and then "Count".
			if (identifier.StartsWith(prefix))
				identifier = SolriNex.StrUtil.RightString(identifier, identifier.Length - prefix.Length);
			if (identifier.EndsWith(suffix))
				identifier = SolriNex.StrUtil.LeftString(identifier, identifier.Length - suffix.Length);

			SolriNex.Language.RemoveKeywordEscapeCharactersFromIdentifier(ref identifier);

            if (identifier.Length > 0)
            {
                identifier = char.ToUpper(identifier[0]) + SolriNex.StrUtil.RightString(identifier, identifier.Length - 1);
            }

			return (SolriNex.Language.GetIdentifierFromKeyword(identifier));
		}

		private void LoadDefaultSettings()
		{
			//Reset to Defaults
			this._FieldStyle = IdentiferStyle.CamelCase;
			this._FieldPrefix = "";
			if (SolriNex.Language.IsBasic)
				this._FieldPrefix = "_";
			this._FieldSuffix = "";
			this._ParamStyle = IdentiferStyle.CamelCase;
			this._ParamPrefix = "";
			this._ParamSuffix = "";
			this._LocalStyle = IdentiferStyle.CamelCase;
			this._LocalPrefix = "";
			this._LocalSuffix = "";
		}

		private void LoadScopeOptions()
		{
			// Both scope sets start from ScopeOptions.Default and are then overwritten from their
			// own options storage; the using blocks dispose each storage after loading.
			this._ScopeOptions = ScopeOptions.Default;
			using (DecoupledStorage storage = OptCodeStyleScopes.Storage)
			this._ScopeOptions.Load(storage);

			this._CodeBehindScopeOptions = ScopeOptions.Default;
			using (DecoupledStorage storage = OptCodeBehindStyleScopes.Storage)
			this._CodeBehindScopeOptions.Load(storage);
		}

		private void LoadSettings()
		{
            // Missing values fall back to these defaults: false for suppressing access modifiers,
            // true for every formatting flag and AlwaysUseDelegates for method references.
            using (DecoupledStorage storage = SolriNex.Options.GetStorage("Editor\\Code Style", "Visibility"))
                _SuppressDefaultAccessModifiers = storage.ReadBoolean("Preferences", "SuppressDefaultAccessModifiers", false);

            using (DecoupledStorage storage = SolriNex.Options.GetStorage("Editor\\Code Style", "Formatting"))
            {
                _FormatTemplate = storage.ReadBoolean("Preferences", "FormatTemplate", true);
                _FormatSmartPaste = storage.ReadBoolean("Preferences", "FormatSmartPaste", true);
                _FormatDuplicateLine = storage.ReadBoolean("Preferences", "FormatDuplicateLine", true);
                _FormatSelectionInversion = storage.ReadBoolean("Preferences", "FormatSelectionInversion", true);
                _FormatMultiLineEmbedding = storage.ReadBoolean("Preferences", "FormatMultiLineEmbedding", true);
                _FormatSingleLineEmbedding = storage.ReadBoolean("Preferences", "FormatSingleLineEmbedding", true);
                _FormatCodeLibraryClip = storage.ReadBoolean("Preferences", "FormatCodeLibraryClip", true);
                _FormatAutoDeclaration = storage.ReadBoolean("Preferences", "FormatAutoDeclaration", true);
                _FormatRefactoring = storage.ReadBoolean("Preferences", "FormatRefactoring", true);
            }

			using (DecoupledStorage storage = SolriNex.Options.GetStorage("Editor\\Code Style", "Method References"))
				_MethodAsParameter = storage.ReadEnum<MethodReferenceStyle>("MethodReferences", "UseAsParameterType", MethodReferenceStyle.AlwaysUseDelegates); 
			
			// All nine naming fields are reset before the identifier records are read, so values
			// from a previously active language do not carry over.
			this.LoadDefaultSettings();
			this.LoadScopeOptions();

			IdentifierLanguages identifierLanguages = new IdentifierLanguages();
			IdentifierRecordCollection identifierRecords = identifierLanguages[SolriNex.Language.Active];
			// Only records for fields, parameters and local variables are used; if a kind appears
			// twice, the later record overwrites the earlier one.
			for (int i = 0; i < identifierRecords.Count; i++)
			{
				IdentifierRecord identifierRecord = identifierRecords[i];
				switch (identifierRecord.Name)
				{
					case IdentifierName.Fields:
						this._FieldStyle = identifierRecord.Style;
						this._FieldPrefix = identifierRecord.Prefix;
						this._FieldSuffix = identifierRecord.Suffix;
						break;

					case IdentifierName.Parameters:
						this._ParamStyle = identifierRecord.Style;
						this._ParamPrefix = identifierRecord.Prefix;
						this._ParamSuffix = identifierRecord.Suffix;
						break;

					case IdentifierName.LocalVariables:
						this._LocalStyle = identifierRecord.Style;
						this._LocalPrefix = identifierRecord.Prefix;
						this._LocalSuffix = identifierRecord.Suffix;
						break;
				}
			}

			DefaultNameLanguages defaults = new DefaultNameLanguages();
			// Default names are also taken per active language, and the collection's Enabled flag
			// decides whether FormatIdentifier uses them.
			_DefaultNameRecordCollection = defaults[SolriNex.Language.Active];
			_UseDefVals = _DefaultNameRecordCollection.Enabled;

		}
		#endregion

		private void CodeStylePlugIn_DocumentLanguageChanged(DocumentLanguageChangedEventArgs ea)
		{
			// Naming rules and default names are read for the active language, so the whole cache
			// is rebuilt when it changes.
			this.LoadSettings();
		}

		private void CodeStylePlugIn_OptionsChanged(OptionsChangedEventArgs ea)
		{
			// Run code when a particular options page is changed.
			if(ea.OptionsPages.Contains(typeof(OptCodeStyleIdentifiers)) ||
				ea.OptionsPages.Contains(typeof(OptCodeStyleDefaultNames)) ||
				ea.OptionsPages.Contains(typeof(OptCodeStyleScopes)) ||
				ea.OptionsPages.Contains(typeof(OptCodeStyleFormatting)))
				this.LoadSettings();
		}

		#region spFormatFieldName
		private void spFormatFieldName_GetString(GetStringEventArgs ea)
		{
			// The whole parameter text is taken as the identifier, and the same holds for the
			// other five name-formatting handlers.
			string identifier = ea.Parameters.All;
			ea.Value = FormatFieldName(identifier, false);
		}
		#endregion spFormatFieldName

		#region spFormatLocalName
		private void spFormatLocalName_GetString(GetStringEventArgs ea)
		{
			string identifier = ea.Parameters.All;
			ea.Value = FormatLocalName(identifier, false);
		}
		#endregion spFormatLocalName

		#region spFormatParamName
		private void spFormatParamName_GetString(GetStringEventArgs ea)
		{
			string identifier = ea.Parameters.All;
			ea.Value = FormatParamName(identifier, false);
		}
		#endregion spFormatParamName

		#region spPropertyNameFromField
		private void spPropertyNameFromField_GetString(GetStringEventArgs ea)
		{
			// Each property-name provider reads its named parameter and strips the prefix and
			// suffix cached for that identifier kind.
			ea.Value = PropertyNameFromVariable(ea.Parameters["FieldName"].ValueAsStr, _FieldPrefix, _FieldSuffix);
		}
		#endregion spPropertyNameFromField

		#region spPropertyNameFromLocal
		private void spPropertyNameFromLocal_GetString(GetStringEventArgs ea)
		{
			ea.Value = PropertyNameFromVariable(ea.Parameters["LocalName"].ValueAsStr, _LocalPrefix, _LocalSuffix);
		}
		#endregion spPropertyNameFromLocal

		#region spPropertyNameFromParam
		private void spPropertyNameFromParam_GetString(GetStringEventArgs ea)
		{
			ea.Value = PropertyNameFromVariable(ea.Parameters["ParamName"].ValueAsStr, _ParamPrefix, _ParamSuffix);
		}
		#endregion spPropertyNameFromParam

		private void spMethodAsParameter_GetString(GetStringEventArgs ea)
		{
			ea.Value = MethodAsParameter();
		}

		private void spRootFormatFieldName_GetString(GetStringEventArgs ea)
		{
			string identifier = ea.Parameters.All;
			ea.Value = FormatFieldName(identifier, true);
		}

		private void spRootFormatLocalName_GetString(GetStringEventArgs ea)
		{
			string identifier = ea.Parameters.All;
			ea.Value = FormatLocalName(identifier, true);
		}

		private void spRootFormatParamName_GetString(GetStringEventArgs ea)
		{
			string identifier = ea.Parameters.All;
			ea.Value = FormatParamName(identifier, true);
		}
		#region spScopes
		private bool InCodeBehindFile()
		{
			// With no active document or no file name, the file is treated as an ordinary file.
			TextDocument td = SolriNex.Documents.ActiveTextDocument;
			if (td == null)
				return false;

			string fileName = td.FullName;
			if (SolriNex.StrUtil.IsNullOrEmpty(fileName))
				return false;

			// Only the last extension is removed before the test, so "Default.aspx.cs" leaves
			// "Default.aspx" and matches, while "Default.aspx" leaves "Default" and does not.
			fileName = Path.GetFileNameWithoutExtension(fileName);

			return fileName != null && fileName.Contains(".aspx");
		}

		private bool IsAbstract(GetStringEventArgs ea)
		{
			// IsAbstract is optional for the provider, so a missing parameter means false.
			bool isAbstract = false;
			if(ea.Parameters.Contains("IsAbstract"))
				isAbstract = ea.Parameters["IsAbstract"].ValueAsBool;
			return isAbstract;
		}

		private void spMethodScope_GetString(GetStringEventArgs ea)
		{
			// The scope handlers leave ea.Value unset until LoadScopeOptions has run. In a
			// code-behind file the code-behind scope replaces the ordinary one, and the method and
			// property handlers also pass IsAbstract to the expansion.
			if (this._ScopeOptions == null)
				return;

			MemberScope scope = this._ScopeOptions.MethodScope;
			if (InCodeBehindFile())
				scope = this._CodeBehindScopeOptions.MethodScope;
			ea.Value = Utils.GetMemberScopeExpansion(scope, SolriNex.Language.Active, IsAbstract(ea));
		}

		private void spFieldScope_GetString(GetStringEventArgs ea)
		{
			if (this._ScopeOptions == null)
				return;

			MemberScope scope = this._ScopeOptions.FieldScope;
			if (InCodeBehindFile())
				scope = this._CodeBehindScopeOptions.FieldScope;
			// When the scope expands to nothing, the language's variable modifier followed by a
			// space is used instead, so the returned text is empty only if the language has no
			// such modifier.
			string output = Utils.GetMemberScopeExpansion(scope, SolriNex.Language.Active);
			if (SolriNex.StrUtil.IsNullOrEmpty(output))
			{
				string variableModifier = SolriNex.Language.GetVariableModifier();
				if (!SolriNex.StrUtil.IsNullOrEmpty(variableModifier))
					output = variableModifier + " ";
			}
			ea.Value = output;
		}

		private void spPropertyScope_GetString(GetStringEventArgs ea)
		{
			if (this._ScopeOptions == null)
				return;

			MemberScope scope = this._ScopeOptions.PropertyScope;
			if (InCodeBehindFile())
				scope = this._CodeBehindScopeOptions.PropertyScope;
			ea.Value = Utils.GetMemberScopeExpansion(scope, SolriNex.Language.Active, IsAbstract(ea));
		}

		private void spTypeScope_GetString(GetStringEventArgs ea)
		{
			// The type, event, nested-type and constant handlers follow the same pattern, with no
			// IsAbstract flag and no empty-output fallback.
			if (this._ScopeOptions == null)
				return;

			MemberScope scope = this._ScopeOptions.TypeScope;
			if (InCodeBehindFile())
				scope = this._CodeBehindScopeOptions.TypeScope;
			ea.Value = Utils.GetMemberScopeExpansion(scope, SolriNex.Language.Active);
		}

		private void spEventScope_GetString(GetStringEventArgs ea)
		{
			if (this._ScopeOptions == null)
				return;

			MemberScope scope = this._ScopeOptions.EventScope;
			if (InCodeBehindFile())
				scope = this._CodeBehindScopeOptions.EventScope;
			ea.Value = Utils.GetMemberScopeExpansion(scope, SolriNex.Language.Active);
		}

		private void spNestedTypeScope_GetString(GetStringEventArgs ea)
		{
			if (this._ScopeOptions == null)
				return;

			MemberScope scope = this._ScopeOptions.NestedTypeScope;
			if (InCodeBehindFile())
				scope = this._CodeBehindScopeOptions.NestedTypeScope;
			ea.Value = Utils.GetMemberScopeExpansion(scope, SolriNex.Language.Active);
		}
		private void spConstantScope_GetString(GetStringEventArgs ea)
		{
			if (this._ScopeOptions == null)
				return;

			MemberScope scope = this._ScopeOptions.ConstantScope;
			if (InCodeBehindFile())
				scope = this._CodeBehindScopeOptions.ConstantScope;
			ea.Value = Utils.GetMemberScopeExpansion(scope, SolriNex.Language.Active);
		}

		#endregion spScopes

		#region PrefixAndSuffix
		private void strPrefixLocal_GetString(GetStringEventArgs ea)
		{
			// These handlers return the public properties, which turn a null cached prefix or
			// suffix into an empty string.
			ea.Value = this.PrefixLocal;
		}

		private void strSuffixLocal_GetString(GetStringEventArgs ea)
		{
			ea.Value = this.SuffixLocal;
		}

		private void strPrefixParam_GetString(GetStringEventArgs ea)
		{
			ea.Value = this.PrefixParam;
		}

		private void strSuffixParam_GetString(GetStringEventArgs ea)
		{
			ea.Value = this.SuffixParam;
		}

		private void strPrefixField_GetString(GetStringEventArgs ea)
		{
			ea.Value = this.PrefixField;
		}

		private void strSuffixField_GetString(GetStringEventArgs ea)
		{
			ea.Value = this.SuffixField;
		}
		#endregion PrefixAndSuffix

        #region ICodeStyleServices Members

        public bool SuppressDefaultAccessModifiers
        {
            // The ICodeStyleServices flags return the values LoadSettings cached; nothing is read
            // from storage here.
            get { return _SuppressDefaultAccessModifiers; }
        }

        public bool FormatTemplate
        {
            get { return _FormatTemplate; }
        }

        public bool FormatSmartPaste
        {
            get { return _FormatSmartPaste; }
        }

        public bool FormatDuplicateLine
        {
            get { return _FormatDuplicateLine; }
        }

        public bool FormatMultiLineEmbedding
        {
            get { return _FormatMultiLineEmbedding; }
        }

        public bool FormatSingleLineEmbedding
        {
            get { return _FormatSingleLineEmbedding; }
        }

        public bool FormatCodeLibraryClip
        {
            get { return _FormatCodeLibraryClip; }
        }
        public bool FormatAutoDeclaration
        {
            get { return _FormatAutoDeclaration; }
        }
        public bool FormatRefactoring
        {
            get { return _FormatRefactoring; }
        }

        public bool FormatSelectionInversion
        {
            get { return _FormatSelectionInversion; }
        }


        /// <summary>
        /// The Scope* properties read only _ScopeOptions, so unlike the scope providers they ignore
        /// code-behind settings; before settings load they return Private.
        /// </summary>
        public DevExpress.SolriNex.StructuralParser.MemberVisibility ScopeField
        {
            get
            {
                if (_ScopeOptions == null)
                    return MemberVisibility.Private;

                return Utils.GetVisibilityFromScope(_ScopeOptions.FieldScope);
            }
        }

        public DevExpress.SolriNex.StructuralParser.MemberVisibility ScopeConstant
        {
            get
            {
                if (_ScopeOptions == null)
                    return MemberVisibility.Private;

                return Utils.GetVisibilityFromScope(_ScopeOptions.ConstantScope);
            }
        }
        public DevExpress.SolriNex.StructuralParser.MemberVisibility ScopeMethod
        {
            get
            {
                if (_ScopeOptions == null)
                    return MemberVisibility.Private;

                return Utils.GetVisibilityFromScope(_ScopeOptions.MethodScope);
            }
        }

        public DevExpress.SolriNex.StructuralParser.MemberVisibility ScopeProperty
        {
            get
            {
                if (_ScopeOptions == null)
                    return MemberVisibility.Private;

                return Utils.GetVisibilityFromScope(_ScopeOptions.PropertyScope);
            }
        }

        public DevExpress.SolriNex.StructuralParser.MemberVisibility ScopeEvent
        {
            get
            {
                if (_ScopeOptions == null)
                    return MemberVisibility.Private;

                return Utils.GetVisibilityFromScope(_ScopeOptions.EventScope);
            }
        }

        public DevExpress.SolriNex.StructuralParser.MemberVisibility ScopeType
        {
            get
            {
                if (_ScopeOptions == null)
                    return MemberVisibility.Private;

                return Utils.GetVisibilityFromScope(_ScopeOptions.TypeScope);
            }
        }

        public DevExpress.SolriNex.StructuralParser.MemberVisibility ScopeNestedType
        {
            get
            {
                if (_ScopeOptions == null)
                    return MemberVisibility.Private;

                return Utils.GetVisibilityFromScope(_ScopeOptions.NestedTypeScope);
            }
        }

        public string PrefixLocal
        {
            // Each prefix and suffix property maps a null cached value to an empty string.
            get
            {
                if (_LocalPrefix == null)
                    return string.Empty;

                return _LocalPrefix;
            }
        }
        public string SuffixLocal
        {
            get
            {
                if (_LocalSuffix == null)
                    return string.Empty;

                return _LocalSuffix;
            }
        }

        public string PrefixParam
        {
            get
            {
                if (_ParamPrefix == null)
                    return string.Empty;

                return _ParamPrefix;
            }
        }
        public string SuffixParam
        {
            get
            {
                if (_ParamSuffix == null)
                    return string.Empty;

                return _ParamSuffix;
            }
        }

        public string PrefixField
        {
            get
            {
                if (_FieldPrefix == null)
                    return string.Empty;

                return _FieldPrefix;
            }
        }

        public string SuffixField
        {
            get
            {
                if (_FieldSuffix == null)
                    return string.Empty;

                return _FieldSuffix;
            }
        }

        public bool HasLocalStyle(string name)
        {
            // These style checks pass the raw cached fields, not the null-mapping properties, so a
            // null prefix or suffix makes HasSimilarStyle return false.
            return HasSimilarStyle(name, _LocalStyle, _LocalPrefix, _LocalSuffix);
        }

        public bool HasFieldStyle(string name)
        {
            return HasSimilarStyle(name, _FieldStyle, _FieldPrefix, _FieldSuffix);
        }

        public bool HasParamStyle(string name)
        {
            return HasSimilarStyle(name, _ParamStyle, _ParamPrefix, _ParamSuffix);
        }


        #region Obsolete

        /// <summary>
        /// Older names that return the same values as the matching Scope* properties, hidden from
        /// editor browsing.
        /// </summary>
        [Obsolete("Use ScopeField instead.")]
	 	[EditorBrowsable(EditorBrowsableState.Never)]
        public DevExpress.SolriNex.StructuralParser.MemberVisibility FieldScope
		{
			get 
			{
				if (_ScopeOptions == null)
					return MemberVisibility.Private;

				return Utils.GetVisibilityFromScope(_ScopeOptions.FieldScope);
			}
		}

        [Obsolete("Use ScopeConstant instead.")]
	 	[EditorBrowsable(EditorBrowsableState.Never)]
        public DevExpress.SolriNex.StructuralParser.MemberVisibility ConstantScope
		{
			get
			{
				if (_ScopeOptions == null)
					return MemberVisibility.Private;

				return Utils.GetVisibilityFromScope(_ScopeOptions.ConstantScope);
			}
		}

        [Obsolete("Use ScopeMethod instead.")]
	 	[EditorBrowsable(EditorBrowsableState.Never)]
		public DevExpress.SolriNex.StructuralParser.MemberVisibility MethodScope
		{
			get 
			{
				if (_ScopeOptions == null)
					return MemberVisibility.Private;

				return Utils.GetVisibilityFromScope(_ScopeOptions.MethodScope);
			}
		}

        [Obsolete("Use ScopeProperty instead.")]
	 	[EditorBrowsable(EditorBrowsableState.Never)]
        public DevExpress.SolriNex.StructuralParser.MemberVisibility PropertyScope
		{
			get 
			{
				if (_ScopeOptions == null)
					return MemberVisibility.Private;

				return Utils.GetVisibilityFromScope(_ScopeOptions.PropertyScope);
			}
		}

        [Obsolete("Use ScopeEvent instead.")]
	 	[EditorBrowsable(EditorBrowsableState.Never)]
        public DevExpress.SolriNex.StructuralParser.MemberVisibility EventScope
		{
			get 
			{
				if (_ScopeOptions == null)
					return MemberVisibility.Private;

				return Utils.GetVisibilityFromScope(_ScopeOptions.EventScope);
			}
		}

        [Obsolete("Use ScopeType instead.")]
	 	[EditorBrowsable(EditorBrowsableState.Never)]
        public DevExpress.SolriNex.StructuralParser.MemberVisibility TypeScope
		{
			get 
			{
				if (_ScopeOptions == null)
					return MemberVisibility.Private;

				return Utils.GetVisibilityFromScope(_ScopeOptions.TypeScope);
			}
		}

        [Obsolete("Use ScopeNestedType instead.")]
	 	[EditorBrowsable(EditorBrowsableState.Never)]
        public DevExpress.SolriNex.StructuralParser.MemberVisibility NestedTypeScope
		{
			get 
			{
				if (_ScopeOptions == null)
					return MemberVisibility.Private;

				return Utils.GetVisibilityFromScope(_ScopeOptions.NestedTypeScope);
			}
		}

        #endregion Obsolete

        #endregion
    }
}
