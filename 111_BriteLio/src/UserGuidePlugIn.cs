/*
 * Builds the pages of an in-IDE User Guide on request: each registered content provider answers a
 * named page by writing HTML into the event's Result, mostly straight from the environment's
 * actions, text commands, context providers and string providers. The class-documentation page
 * takes the longest path: a class name is resolved to a Type by reflection, first through system
 * assemblies and then through a fixed map of plug-in assemblies tried with namespace prefixes. Its
 * public properties, events and methods become a Tag tree, enriched with XML doc comments looked
 * up through _DocReaders and wrapped with option flags, and an XSL file then turns that tree into
 * HTML. Settings are loaded at construction and again whenever options change, and the loaded
 * visibility flags decide which members appear. Two actions open the guide window at a given page
 * or reload the page it shows.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.IO;
using System.Web;
using System.Reflection;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Xsl;
using EnvDTE;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Menus;
using DevExpress.SolriNex.Diagnostics.General;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Extensions;

namespace BriteLio
{
	/// <summary>
	/// Plug-in component whose designer-built actions and content providers are wired to the
	/// handlers at the end of this class; all state besides the designer fields is the
	/// settings-derived flags, the assembly search map and the doc reader collection.
	/// </summary>
	public class UserGuidePlugIn : StandardPlugIn
	{
        /// <summary>
        /// Root tag name wrapped around the options and class tags handed to the stylesheet.
        /// </summary>
        private const string STR_Classdoc         = "classdoc";
        /// <summary>
        /// Serves both as the tag name of the class element and as the page parameter key that
        /// carries the requested class name.
        /// </summary>
        private const string STR_Class            = "class";

        /// <summary>
        /// Header images passed to Html.GetTitleTable by the single-item pages for actions, context
        /// providers, string providers and text commands.
        /// </summary>
        private const string STR_ActionImg         = "HdrImg_Action.gif";
        private const string STR_ContextProviderImg    = "HdrImg_ContextProvider.gif";
        private const string STR_StringProviderImg    = "HdrImg_StringProvider.gif";
        private const string STR_TextCommandImg    = "HdrImg_TextCommand.gif";
        /// <summary>
        /// Separator image appended at the bottom of the command and context provider pages.
        /// </summary>
        private const string STR_GradientLineImg   = "LightBlueGradientLine.gif";

		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Backs the "test" page, which echoes its parameters back as a list.
		/// </summary>
		private TutorialContentProvider testContentProvider;
		#region --- Content Providers ---
		private TutorialContentProvider cntCommandDoc;
		private TutorialContentProvider cntClassDoc;
		private TutorialContentProvider cntStringProviderDoc;
		private TutorialContentProvider cntAllStringProviders;
		private TutorialContentProvider cntAllTextCommands;
		private TutorialContentProvider cntAllContexts;
		private TutorialContentProvider cntAllSolriNexCommands;
		private TutorialContentProvider cntTextCommandDoc;
		private TutorialContentProvider cntContextProviderDoc;
		#endregion

		//Assembly name/name spaces map
		private Hashtable _SearchAssemblies;
		/// <summary>
		/// Looked up by an assembly's CodeBase in GetDocItem; when no reader is found there,
		/// members are emitted with an empty doc tag.
		/// </summary>
		private XmlDocReaderCollection _DocReaders;
		/// <summary>
		/// LoadTutorialSettings resets this flag and the next one to false on every load; they
		/// reach the output only as option tags for the stylesheet.
		/// </summary>
		private bool _ShowSectionLinks;
		private bool _ShowMemberLinks;
		/// <summary>
		/// Copied from Settings on each load; when false, BuildPropertiesXml, BuildEventsXml and
		/// BuildMethodsXml drop members whose declaring type is not the documented class.
		/// </summary>
		private bool _ShowInheritedMembers;
		/// <summary>
		/// When false, the member builders drop members that IsHidden reports as hidden.
		/// </summary>
		private bool _ShowHiddenMembers;
		private DevExpress.SolriNex.Core.Action actShowUserGuide;
		private DevExpress.SolriNex.Core.Action actRefreshTutorial;
		/// <summary>
		/// Created lazily by the Settings property, so it is usable even before
		/// LoadTutorialSettings runs.
		/// </summary>
		private UserGuideSettings _Settings;

		/// <summary>
		/// Parameterless constructor: the designer components are built first, then the search map,
		/// settings and doc readers.
		/// </summary>
		public UserGuidePlugIn()
		{
			// Required for Win Form Designer support
			InitializeComponent();
			Initialize();
		}

		/// <summary>
		/// Constructor used when the component is hosted in a designer container; it registers
		/// itself with the container before doing the same setup as the parameterless one.
		/// </summary>
		public UserGuidePlugIn(IContainer container)
		{
			/// Required for Windows.Forms Class Composition Designer support
			container.Add(this);
			InitializeComponent();
			Initialize();
		}

		/// <summary>
		/// Shared setup for both constructors; it fills _SearchAssemblies, reads the stored
		/// settings into the flag fields and starts with an empty doc reader collection.
		/// </summary>
		private void Initialize()
		{
			InitializeKnownAssemblies();
			LoadTutorialSettings();
			_DocReaders = new XmlDocReaderCollection();
		}

		/// <summary>
		/// Maps each assembly file name, resolved later under the SolriNex install path, to the
		/// namespaces tried as prefixes when a class name is given without its namespace.
		/// </summary>
		private void InitializeKnownAssemblies()
		{
			// Hashtable enumeration does not follow insertion order, so the order in which
			// SearchTypeInKnownAssemblies visits these assemblies is unspecified and the first
			// assembly that yields a match wins.
			_SearchAssemblies = new Hashtable();

			StringCollection nameSpaces = null;
			// SolriNex.Core
			nameSpaces = new StringCollection();
			nameSpaces.Add("DevExpress.SolriNex.Core");
			nameSpaces.Add("DevExpress.SolriNex.Core.BubbleHints");
			nameSpaces.Add("DevExpress.SolriNex.Core.BubbleHints.Design");
			nameSpaces.Add("DevExpress.SolriNex.Core.Design");
			nameSpaces.Add("DevExpress.SolriNex.Core.Interop");
			nameSpaces.Add("DevExpress.SolriNex.Core.Interop.OLE");
			nameSpaces.Add("DevExpress.SolriNex.Core.Interop.VSIP");
			nameSpaces.Add("DevExpress.SolriNex.Core.Interop.VSIP.Helpers");
			// Keys are bare file names; LoadKnownAssemblyIfNeeded joins each one to the install
			// path before loading it.
			_SearchAssemblies.Add("DevExpress.SolriNex.Core.dll", nameSpaces);

			// SolriNex.PlugInCore
			nameSpaces = new StringCollection();
			nameSpaces.Add("DevExpress.SolriNex.PlugInCore");
			nameSpaces.Add("DevExpress.SolriNex.PlugInCore.Design");
			_SearchAssemblies.Add("DevExpress.SolriNex.PlugInCore.dll", nameSpaces);

			// SolriNex.StructuralParser
			nameSpaces = new StringCollection();
			nameSpaces.Add("DevExpress.SolriNex.StructuralParser");
			_SearchAssemblies.Add("DevExpress.SolriNex.StructuralParser.dll", nameSpaces);

			// SolriNex.Extensions
			nameSpaces = new StringCollection();
			nameSpaces.Add("DevExpress.SolriNex.Extensions");
			_SearchAssemblies.Add("DevExpress.SolriNex.Extensions.dll", nameSpaces);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(UserGuidePlugIn));
			components = new System.ComponentModel.Container();
			DevExpress.SolriNex.Core.Parameter parameter1 = new DevExpress.SolriNex.Core.Parameter(new DevExpress.SolriNex.Core.StringParameterType());
			actShowUserGuide = new DevExpress.SolriNex.Core.Action(this.components);
			testContentProvider = new DevExpress.SolriNex.Extensions.TutorialContentProvider();
			actRefreshTutorial = new DevExpress.SolriNex.Core.Action(this.components);
			cntClassDoc = new DevExpress.SolriNex.Extensions.TutorialContentProvider();
			cntAllSolriNexCommands = new DevExpress.SolriNex.Extensions.TutorialContentProvider();
			cntCommandDoc = new DevExpress.SolriNex.Extensions.TutorialContentProvider();
			cntTextCommandDoc = new DevExpress.SolriNex.Extensions.TutorialContentProvider();
			cntAllTextCommands = new DevExpress.SolriNex.Extensions.TutorialContentProvider();
			cntAllContexts = new DevExpress.SolriNex.Extensions.TutorialContentProvider();
			cntAllStringProviders = new DevExpress.SolriNex.Extensions.TutorialContentProvider();
			cntContextProviderDoc = new DevExpress.SolriNex.Extensions.TutorialContentProvider();
			cntStringProviderDoc = new DevExpress.SolriNex.Extensions.TutorialContentProvider();
			((System.ComponentModel.ISupportInitialize)(actShowUserGuide)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(testContentProvider)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(actRefreshTutorial)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(cntClassDoc)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(cntAllSolriNexCommands)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(cntCommandDoc)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(cntTextCommandDoc)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(cntAllTextCommands)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(cntAllContexts)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(cntAllStringProviders)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(cntContextProviderDoc)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(cntStringProviderDoc)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// actShowUserGuide
			// 
			this.actShowUserGuide.ActionName = "ShowUserGuide";
			this.actShowUserGuide.ButtonText = "&User Guide...";
			this.actShowUserGuide.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.Help;
			this.actShowUserGuide.Description = "Displays the SolriNex User Guide";
			this.actShowUserGuide.Image = (Bitmap)resources.GetObject("actShowUserGuide.Image");
			this.actShowUserGuide.ImageBackColor = Color.FromArgb(((System.Byte)(0)), ((System.Byte)(254)), ((System.Byte)(0)));
			parameter1.DefaultValue = "";
			parameter1.Description = "The path to the page to show after the user guide is opened.\r\nThe path could be" +
				" interpreted in two ways: as a path to *.htm file or as a path in the User Guide" +
				" tree structure.";
			parameter1.Name = "PagePath";
			parameter1.Optional = true;
			this.actShowUserGuide.Parameters.Add(parameter1);
			this.actShowUserGuide.Position = 3;
			this.actShowUserGuide.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.cmdShowTutorial_Execute);
			// 
			// testContentProvider
			// 
			this.testContentProvider.ContentName = "test";
			this.testContentProvider.Description = "";
			this.testContentProvider.Register = true;
			this.testContentProvider.GetContent += new DevExpress.SolriNex.Extensions.TutorialContentEventHandler(this.testContentProvider_GetContent);
			// 
			// actRefreshTutorial
			// 
			this.actRefreshTutorial.ActionName = "ReloadUserGuidePage";
			this.actRefreshTutorial.ButtonText = "Reload User Guide Page";
			this.actRefreshTutorial.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
			this.actRefreshTutorial.Description = "Reloads the active page in the User Guide.";
			this.actRefreshTutorial.Image = (Bitmap)resources.GetObject("actRefreshTutorial.Image");
			this.actRefreshTutorial.ImageBackColor = Color.FromArgb(((System.Byte)(0)), ((System.Byte)(0)), ((System.Byte)(0)), ((System.Byte)(0)));
			this.actRefreshTutorial.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.cmdReloadTutorial_Execute);
			// 
			// cntClassDoc
			// 
			this.cntClassDoc.ContentName = "ClassDoc";
			this.cntClassDoc.Description = "";
			this.cntClassDoc.Register = true;
			this.cntClassDoc.GetContent += new DevExpress.SolriNex.Extensions.TutorialContentEventHandler(this.cntClassDoc_GetContent);
			// 
			// cntAllSolriNexCommands
			// 
			this.cntAllSolriNexCommands.ContentName = "AllSolriNexCommands";
			this.cntAllSolriNexCommands.Description = "";
			this.cntAllSolriNexCommands.Register = true;
			this.cntAllSolriNexCommands.GetContent += new DevExpress.SolriNex.Extensions.TutorialContentEventHandler(this.cntAllSolriNexCommands_GetContent);
			// 
			// cntCommandDoc
			// 
			this.cntCommandDoc.ContentName = "CommandDoc";
			this.cntCommandDoc.Description = "";
			this.cntCommandDoc.Register = true;
			this.cntCommandDoc.GetContent += new DevExpress.SolriNex.Extensions.TutorialContentEventHandler(this.cntCommandDoc_GetContent);
			// 
			// cntTextCommandDoc
			// 
			this.cntTextCommandDoc.ContentName = "TextCommandDoc";
			this.cntTextCommandDoc.Description = "";
			this.cntTextCommandDoc.Register = true;
			this.cntTextCommandDoc.GetContent += new DevExpress.SolriNex.Extensions.TutorialContentEventHandler(this.cntTextCommandDoc_GetContent);
			// 
			// cntAllTextCommands
			// 
			this.cntAllTextCommands.ContentName = "AllTextCommands";
			this.cntAllTextCommands.Description = "";
			this.cntAllTextCommands.Register = true;
			this.cntAllTextCommands.GetContent += new DevExpress.SolriNex.Extensions.TutorialContentEventHandler(this.cntAllTextCommands_GetContent);
			// 
			// cntAllContexts
			// 
			this.cntAllContexts.ContentName = "AllContexts";
			this.cntAllContexts.Description = "";
			this.cntAllContexts.Register = true;
			this.cntAllContexts.GetContent += new DevExpress.SolriNex.Extensions.TutorialContentEventHandler(this.cntAllContexts_GetContent);
			// 
			// cntAllStringProviders
			// 
			this.cntAllStringProviders.ContentName = "AllStringProviders";
			this.cntAllStringProviders.Description = "";
			this.cntAllStringProviders.Register = true;
			this.cntAllStringProviders.GetContent += new DevExpress.SolriNex.Extensions.TutorialContentEventHandler(this.cntAllStringProviders_GetContent);
			// 
			// cntContextProviderDoc
			// 
			this.cntContextProviderDoc.ContentName = "ContextProviderDoc";
			this.cntContextProviderDoc.Description = "";
			this.cntContextProviderDoc.Register = true;
			this.cntContextProviderDoc.GetContent += new DevExpress.SolriNex.Extensions.TutorialContentEventHandler(this.cntContextProviderDoc_GetContent);
			// 
			// cntStringProviderDoc
			// 
			this.cntStringProviderDoc.ContentName = "StringProviderDoc";
			this.cntStringProviderDoc.Description = "";
			this.cntStringProviderDoc.Register = true;
			this.cntStringProviderDoc.GetContent += new DevExpress.SolriNex.Extensions.TutorialContentEventHandler(this.cntStringProviderDoc_GetContent);
			// 
			// UserGuidePlugIn
			// 
			this.OptionsChanged += new DevExpress.SolriNex.Core.OptionsChangedEventHandler(this.UserGuidePlugIn_OptionsChanged);
			((System.ComponentModel.ISupportInitialize)(actShowUserGuide)).EndInit();
			((System.ComponentModel.ISupportInitialize)(testContentProvider)).EndInit();
			((System.ComponentModel.ISupportInitialize)(actRefreshTutorial)).EndInit();
			((System.ComponentModel.ISupportInitialize)(cntClassDoc)).EndInit();
			((System.ComponentModel.ISupportInitialize)(cntAllSolriNexCommands)).EndInit();
			((System.ComponentModel.ISupportInitialize)(cntCommandDoc)).EndInit();
			((System.ComponentModel.ISupportInitialize)(cntTextCommandDoc)).EndInit();
			((System.ComponentModel.ISupportInitialize)(cntAllTextCommands)).EndInit();
			((System.ComponentModel.ISupportInitialize)(cntAllContexts)).EndInit();
			((System.ComponentModel.ISupportInitialize)(cntAllStringProviders)).EndInit();
			((System.ComponentModel.ISupportInitialize)(cntContextProviderDoc)).EndInit();
			((System.ComponentModel.ISupportInitialize)(cntStringProviderDoc)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#endregion
		#region --- RetrieveType methods ---
		/// <summary>
		/// Looks in system assemblies first, then in the known SolriNex assemblies. It returns null
		/// when the type is not found or any step throws; the exception is logged, not rethrown.
		/// </summary>
		private Type RetrieveType(string aClassName) 
		{
			// Every LogIncreaseLevel in this class is paired with a LogDecreaseLevel in a finally
			// block, so the log nesting stays balanced on early returns and exceptions.
			LogIncreaseLevel("RetrieveType");
			try
			{
				LogMessage("Trying to get type for {0}", aClassName);
				Type type = null;
				//try system assemblies first
				type = SearchTypeInSystemAssemblies(aClassName);
				// Reached only when neither the name as given nor the name qualified with the
				// System assembly resolved.
				if (type == null)
				{
					//try SolriNex assemblies next
					LogMessage("Type for {0} was not found in system assemblies, trying SolriNex assemblies.", 
						aClassName);
					type = SearchTypeInKnownAssemblies(aClassName);
					if (Settings.LogMessages && type == null)
						LogMessage("Type for {0} was not found in SolriNex assemblies.", aClassName);
				}
				if (type != null)
				{
					if (Settings.LogMessages)
						LogMessage("Type {0} was found in {1}.", type.FullName, type.AssemblyQualifiedName);
				}
				return type;
			}	
			catch (Exception ae) 
			{
				// A failure is logged and reported as null, the same result as a type that was not
				// found, so BuildClassXml shows its not-found path for both.
				Log.SendException(ae);
				return null;
			}
			finally
			{
				LogDecreaseLevel();
			}
		}

		private Type SearchTypeInSystemAssemblies(string aClassName)
		{
			Type type = null;
			// Both lookups are case-insensitive and do not throw on a miss; the second appends the
			// assembly name so that types living in the System assembly, for example "System.Uri",
			// resolve as "System.Uri, System".
			type = Type.GetType(aClassName, false, true);
			if (type == null)
				type = Type.GetType(aClassName+", System", false, true);
			return type;
		}

		private Type SearchTypeInKnownAssemblies(string aClassName)
		{
			Type type = null;
			// For each assembly that loads, the name is tried first as given and then behind each
			// mapped namespace, so "Action" resolves as "DevExpress.SolriNex.Core.Action" inside
			// the Core assembly.
			foreach (string assemblyName in _SearchAssemblies.Keys) 
			{
				// Null here means the file is missing or failed to load; that assembly is skipped
				// and the search continues with the next key.
				Assembly mainAssembly = LoadKnownAssemblyIfNeeded(assemblyName);
				if (mainAssembly != null) 
				{
					type = mainAssembly.GetType(aClassName, false, true);
					if (type != null) 
						return type;
					
					StringCollection nameSpaces = (StringCollection)_SearchAssemblies[assemblyName];
					foreach (string nameSpace in nameSpaces) 
					{
						string className = nameSpace + "." + aClassName;
						type = mainAssembly.GetType(className, false, true);
						if (type != null) 
						{
							LogMessage("Type {0} was found inside {1} namespace.", 
								type.FullName, nameSpace);
							return type;
						}
					}
				}
			}
			// Every match returns early, so reaching this point yields null.
			return type;
		}

		/// <summary>
		/// Two names match only when their full display names are equal, which covers name,
		/// version, culture and public key token; an installed file with a different version is
		/// therefore loaded again instead of being reused.
		/// </summary>
		private bool AssemblyNamesMatch(AssemblyName firstName, AssemblyName secondName)
		{
			if (firstName == null || secondName == null)
				return false;
			if (firstName.FullName != secondName.FullName)
				return false;
			return true;
		}

		private Assembly FindLoadedAssembly(string assemblyFile)
		{
			// The missing-file case throws rather than returning null; LoadKnownAssemblyIfNeeded
			// catches and logs it.
			if (!File.Exists(assemblyFile))
				throw new Exception(String.Format("Assembly file {0} does not exists!", assemblyFile));
			// AssemblyName.GetAssemblyName reads the identity from the file's metadata without
			// loading the assembly into the domain.
			AssemblyName fileName = AssemblyName.GetAssemblyName(assemblyFile);
			Assembly[] loadedAssemblies = AppDomain.CurrentDomain.GetAssemblies();
			if (loadedAssemblies == null || loadedAssemblies.Length == 0)
				return null;
			for (int i = 0; i < loadedAssemblies.Length; i++) 
			{
				AssemblyName currAssyName = loadedAssemblies[i].GetName();
				if (AssemblyNamesMatch(currAssyName, fileName))
					return loadedAssemblies[i];
			}
			return null;
		}

		/// <summary>
		/// Returns the copy already loaded in the current AppDomain when its identity matches the
		/// file, otherwise loads the file with LoadFrom; any failure, including a missing file, is
		/// logged and yields null.
		/// </summary>
		private Assembly LoadKnownAssemblyIfNeeded(string assemblyName)
		{
			try
			{
				if (assemblyName == null || assemblyName.Length == 0)
					return null;
				// For example, the key "DevExpress.SolriNex.Core.dll" becomes that file name under
				// the install directory.
				string assemblyFile = Path.Combine(SolriNex.Options.Paths.InstallPath, assemblyName);
				Assembly mainAssembly = FindLoadedAssembly(assemblyFile);
				if (mainAssembly == null)
				{
					LogMessage("Assembly {0} was not found among loaded assemblies, trying to load it.", 
						assemblyFile);
					mainAssembly = Assembly.LoadFrom(assemblyFile);
				} 
				else
					LogMessage("Assembly {0} was already loaded.", mainAssembly.FullName);
				return mainAssembly;
			}
			catch (Exception ae)
			{
				Log.SendException(ae);
			}
			return null;
		}

		/// <summary>
		/// Reads the stored options into Settings, disposing the storage when done, then refreshes
		/// the four flags that the XML builders read.
		/// </summary>
		private void LoadTutorialSettings()
		{
			using (DecoupledStorage store = OptUserGuide.Storage) 
			{
				Settings.LoadFrom(store);
			}
			// These two are fixed to false here regardless of what is stored.
			_ShowSectionLinks = false;
			_ShowMemberLinks = false;
			_ShowInheritedMembers = Settings.ShowInheritedMembers;
			_ShowHiddenMembers = Settings.ShowHiddenMembers;
		}

		/// <summary>
		/// Runs when the user changes options, so both this plug-in's flags and the log helper's
		/// settings follow the new values without a restart.
		/// </summary>
		private void UserGuidePlugIn_OptionsChanged(OptionsChangedEventArgs ea)
		{
			LoadTutorialSettings();
			UserGuideLogHelper.ReloadSettings();
		}

		/// <summary>
		/// The assembly argument is a CodeBase string; either a missing reader or a missing member
		/// yields null.
		/// </summary>
		private XmlDocItem GetDocItem(string name, string assembly)
		{
			XmlDocReader docs = _DocReaders[assembly];
			if (docs != null)
				return docs[name];
			return null;
		}

		/// <summary>
		/// Builds one parameter element; lastParam is "true" only for the parameter whose Position
		/// equals the last index, for example the second one of (int a, string b), which lets the
		/// stylesheet recognize the final entry.
		/// </summary>
		private Tag GetParameterXMLTag(ParameterInfo parameterInfo, int indexOfLastParam, Tag aDocItem)
		{
			string strLastParam = "";

			if (parameterInfo.Position == indexOfLastParam)
				strLastParam = "true";
			else
				strLastParam = "false";

			// GetTypeName strips a trailing "&" from by-reference type names, so "System.Int32&"
			// is shown and linked as "System.Int32".
			string strType = GetTypeName(parameterInfo.ParameterType.FullName);
			Tag docTag = new Tag("doc");
			// The documentation item is nested inside a "doc" element, which stays empty when no
			// documentation exists.
			if (aDocItem != null)
				docTag.InnerTags.Add(aDocItem);
			Tag result = new Tag("parameter");
			result.Attributes["name"] = parameterInfo.Name;
			result.Attributes["image"] = GetParameterImageName(parameterInfo);
			result.Attributes["type"] = GetSimpleTypeName(strType);
			result.Attributes["link"] = TypeToLink(parameterInfo.ParameterType);
			result.Attributes["dispatch"] = GetParameterDispatchString(parameterInfo);
			result.Attributes["lastParam"] = strLastParam;
			result.InnerTags.Add(docTag);
			return result;
		}

		/// <summary>
		/// Each parameter's documentation is picked by position from the doc item's Parameters;
		/// with three parameters and two documented ones, the third gets an empty doc.
		/// </summary>
		private Tag GetParametersXMLTag(MethodInfo methodInfo, XmlDocItem xmlDocItem)
		{
			Tag result = new Tag("parameters");
			ParameterInfo[] parameters = methodInfo.GetParameters();
			if (parameters != null)
			{
				// A parameterless method gives an index of -1, the loop does not run and an empty
				// tag is returned, which callers detect through InnerTags.Count.
				int indexOfLastParam = parameters.Length - 1;
				Tag paramDesc;
				Tag xmlParameterTag;
				foreach(ParameterInfo parameter in parameters) 
				{
					if (xmlDocItem != null && xmlDocItem.Parameters.Count > parameter.Position)
						paramDesc = xmlDocItem.Parameters[parameter.Position];
					else
						paramDesc = null;
					xmlParameterTag = GetParameterXMLTag(parameter, indexOfLastParam, paramDesc);
					result.InnerTags.Add(xmlParameterTag);
				}
			}
			return result;
		}

		/// <summary>
		/// Describes an event's arguments through its handler delegate's Invoke method; the doc key
		/// becomes, for example, "M:System.EventHandler.Invoke(System.Object,System.EventArgs)".
		/// Returns null when the handler type or Invoke is not found.
		/// </summary>
		private Tag GetEventParamXMLTag(EventInfo aEventInfo)
		{
			if (aEventInfo.EventHandlerType == null)
				return null;
			// Type.FilterName treats a trailing "*" as a prefix wildcard, so the pattern "*"
			// matches every public method name.
			MemberInfo[] mi = aEventInfo.EventHandlerType.FindMembers(
				MemberTypes.Method, 
				BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static,
				Type.FilterName, 
				"*");
			if (mi == null || mi.Length == 0)
				return null;
			for (int i=0; i < mi.Length; i++)
			{
				if ((mi[i].MemberType == MemberTypes.Method) && 
					(mi[i] as MethodInfo) != null &&
					mi[i].Name == "Invoke" ) 
				{
					MethodInfo methodInfo = (MethodInfo)mi[i];
					string xmlDocItemName = string.Format("M:{0}.{1}{2}", 
						aEventInfo.EventHandlerType.FullName, 
						methodInfo.Name,
						GetParameters(methodInfo));
					XmlDocItem xmlDocItem = GetDocItem(xmlDocItemName, methodInfo.DeclaringType.Assembly.CodeBase);
					return GetParametersXMLTag(methodInfo, xmlDocItem);
				}
			}
			return null;
		}

		/// <summary>
		/// The icon is picked from the metadata In and Out flags: both give the ref icon, Out alone
		/// the out icon, and everything else the plain one.
		/// </summary>
		private string GetParameterImageName(ParameterInfo parameterInfo)
		{
			if (parameterInfo.IsOut)
			{
				if (parameterInfo.IsIn)
					return "ParamRef.gif";
				else
					return "ParamOut.gif";
			} 
			else 
				return "Param.gif";
		}

		/// <summary>
		/// Produces the parameter part of an XML doc member ID from each ParameterType's text: two
		/// parameters give "(System.String,System.Int32)" and none gives an empty string, so the
		/// key carries no parentheses.
		/// </summary>
		private string GetParameters(MethodInfo methodInfo)
		{
			string result = "";
			ParameterInfo[] parameters = methodInfo.GetParameters();
			if (parameters != null)
			{
				foreach(ParameterInfo parameter in parameters) 
				{
					if (result == "")
						result = "(" + parameter.ParameterType;
					else
						result = result + "," + parameter.ParameterType;
				}
				if (result != "")
					result = result + ")";
			} 
			return result;
		}

		/// <summary>
		/// Only the Out and Out-plus-In combinations produce a prefix ("out " or "ref "); all other
		/// flag combinations give an empty string.
		/// </summary>
		private string GetParameterDispatchString(ParameterInfo parameterInfo)
		{
			if (parameterInfo.IsOut) 
			{
				if (parameterInfo.IsIn)
					return "ref ";
				else
					return "out ";
			} 
			else if (parameterInfo.IsIn)
				return "";
			else if (parameterInfo.IsRetval)
				return "";
			else if (parameterInfo.IsLcid)
				return "";
			else if (parameterInfo.IsOptional)
				return "";
			return "";
		}

		private string GetTypeName(string type)
		{
			if (type.EndsWith("&"))
				return type.Substring(0, type.Length - 1);
			return type;
		}

		/// <summary>
		/// "Void" is special-cased first; after the language's simplification, anything up to the
		/// last "+" nested-type separator is dropped, so "Outer+Inner" is shown as "Inner".
		/// </summary>
		private string GetSimpleTypeName(string typeName)
		{
			if (typeName == "Void")
				return "void";
			string simpleName = SolriNex.Language.GetSimpleTypeName(typeName);
			int lastDotIndex = simpleName.LastIndexOf("+");
			if (lastDotIndex >= 0)
				simpleName = simpleName.Substring(lastDotIndex + 1);
			return simpleName;
		}

		/// <summary>
		/// The order of checks decides the icon: delegates are classes and get Class.gif, enums are
		/// tested before IsValueType because they are value types too, and primitives such as Int32
		/// are tested before structs.
		/// </summary>
		private string GetTypeImageName(Type aType)
		{
			if (aType.IsClass)
				return "Class.gif";
			else if (aType.IsEnum)
				return "Enum.gif";
			else if (aType.IsInterface)
				return "Interface.gif";
			else if (aType.IsPrimitive)
				return "BaseType.gif";
			else if (aType.IsValueType)
				return "Struct.gif";
			return "Class.gif";
		}

		/// <summary>
		/// Static methods get their own icon; the default is Method.gif.
		/// </summary>
		private string GetMethodImageName(MethodInfo aMethodInfo)
		{
			string result = "Method.gif";

			if (aMethodInfo.IsConstructor)
			{
				if (aMethodInfo.IsStatic)
					result = "StaticConstructor.gif";
				else
					result = "Constructor.gif";
			}
			else if (aMethodInfo.IsStatic)
				result = "StaticMethod.gif";

			return result;
		}

		/// <summary>
		/// Anything neither public nor private is labelled protected; BuildMethodsXml asks only for
		/// public methods.
		/// </summary>
		private string GetMethodAccess(MethodInfo aMethodInfo)
		{
			string result;

			if (aMethodInfo.IsPublic)
				result = "public";
			else if (aMethodInfo.IsPrivate)
				result = "private";
			else
				result = "protected";

			return result;
		}

		/// <summary>
		/// Checked in order: a final method is "sealed" even when it overrides; otherwise abstract,
		/// then virtual, which is reported as "override" when the hide-by-signature flag is set and
		/// "virtual" when it is not; non-virtual methods get an empty modifier.
		/// </summary>
		private string GetMethodModifier(MethodInfo aMethodInfo)
		{
			string result;

			if (aMethodInfo.IsFinal)
				result = "sealed";
			else if (aMethodInfo.IsAbstract)
				result = "abstract";
			else if (aMethodInfo.IsVirtual)
				if (aMethodInfo.IsHideBySig)
					result = "override";
				else
					result = "virtual";
			else
				result = "";

			return result;
		}

		/// <summary>
		/// Returns the first matching attribute or null; the inherited flag is passed straight to
		/// GetCustomAttributes.
		/// </summary>
		private Attribute GetCustomAttribute(MemberInfo memberInfo, Type attributeType, bool inherited)
		{
			object[] attributes = memberInfo.GetCustomAttributes(attributeType, inherited);
			if (attributes.Length > 0)
				return (Attribute)attributes[0];
			return null;
		}

		/// <summary>
		/// The comparison uses full names, so className must be a namespace-qualified name;
		/// BuildClassXml normalizes it before calling the member builders.
		/// </summary>
		private bool IsInherited(string className, MemberInfo memberInfo)
		{
			if (memberInfo.DeclaringType.FullName != className)
				return true;
			else
				return false;
		}

		/// <summary>
		/// Hidden means [Browsable(false)] or [EditorBrowsable(EditorBrowsableState.Never)]; the
		/// Advanced state does not hide a member.
		/// </summary>
		private bool IsHidden(MemberInfo memberInfo)
		{	
			BrowsableAttribute browsableAttr = GetCustomAttribute(memberInfo, typeof(BrowsableAttribute), true) as BrowsableAttribute;
			if (browsableAttr != null && browsableAttr.Browsable == false)
				return true;
			EditorBrowsableAttribute editorAttr = GetCustomAttribute(memberInfo, typeof(EditorBrowsableAttribute), true) as EditorBrowsableAttribute;
			if (editorAttr != null && editorAttr.State == EditorBrowsableState.Never)
				return true;
			return false;
		}
		#endregion

		#region --- BuildClassXml methods ---
		/// <summary>
		/// Lists public instance and static properties, inherited ones included, after applying the
		/// hidden and inherited filters; returns null when none survive so that BuildClassXml omits
		/// the section.
		/// </summary>
		private Tag BuildPropertiesXml(string className, Type type) 
		{
			MemberInfo[] mi = type.FindMembers(
				MemberTypes.Property, 
				BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static,
				Type.FilterName, 
				"*");

			// A type with no public properties at all gets no properties section.
			if (mi.Length == 0)
				return null;

			Tag properties = new Tag("properties");
			int propertyCount = 0;

			for (int i = 0; i < mi.Length; i++) 
			{
				PropertyInfo propertyInfo = (PropertyInfo)mi[i];
				if (_ShowHiddenMembers == false && IsHidden(propertyInfo))
					continue;

				if (_ShowInheritedMembers == false && IsInherited(className, propertyInfo))
					continue;

				propertyCount++;
				// Stays empty for the class's own members; inherited ones carry the declaring
				// type's full name as their link and its simple name as the shown text.
				string declaredIn = string.Empty;
				if (propertyInfo.DeclaringType.FullName != className)
					declaredIn = propertyInfo.DeclaringType.FullName;

				Tag property = new Tag("property");
				properties.InnerTags.Add(property);

				bool isIndexed = false;
				// A property named "Item" is treated as the indexer and displayed as "this[...]"
				// with its index parameters.
				if (propertyInfo.Name == "Item") 
				{
					isIndexed = true;
					property.Attributes["name"] = "this";
					property.Attributes["isIndexed"] = "true";
					property.Attributes["openParen"] = "[";
					property.Attributes["closeParen"] = "]";
				} 
				else 
				{
					property.Attributes["name"] = propertyInfo.Name;
					property.Attributes["isIndexer"] = "false";
				}
				string img = "Property.gif";
				if (isIndexed)
					img = "IndexedProperty.gif";
				// GetGetMethod() returns only a public getter, so a property with a non-public or
				// missing getter keeps the instance icon even when it is static.
				MethodInfo getMethod = propertyInfo.GetGetMethod();
				if (getMethod != null && getMethod.IsStatic) 
				{
					if (isIndexed)
						img = "StaticIndexedProperty.gif";
					else
						img = "StaticProperty.gif";
				}

				// The key is built from the documented class, not the declaring type, for example
				// "P:Ns.Widget.Name", while the reader is chosen by the declaring type's assembly.
				string docName = string.Format("P:{0}.{1}", className, propertyInfo.Name);
				XmlDocItem docItem = GetDocItem(docName, 
					propertyInfo.DeclaringType.Assembly.CodeBase);
				Tag docTag = new Tag("doc");
				if (docItem != null) 
					docTag.InnerTags = docItem.Summary.InnerTags;
				property.Attributes["image"] = img;
				property.Attributes["type"] = GetSimpleTypeName(propertyInfo.PropertyType.FullName);
				property.Attributes["link"] = TypeToLink(propertyInfo.PropertyType);
				property.Attributes["declaredIn"] = GetSimpleTypeName(declaredIn);
				property.Attributes["declaredInLink"] = declaredIn;
				property.InnerTags.Add(docTag);

				
				//If indexed then get parameters
				if (isIndexed) 
				{
					ParameterInfo[] indexParams = propertyInfo.GetIndexParameters();
					if (indexParams.Length > 0) 
					{
						Tag parameters = new Tag("parameters");
						// Index parameter values are wrapped in single quotes; with two index
						// parameters the first gets 'false' and the second 'true', since the value
						// changes only at the last index.
						string strLastParam = "'false'";

						for (int j = 0; j < indexParams.Length; j++) 
						{
							if (j == indexParams.Length - 1)
								strLastParam = "'true'";

							ParameterInfo paramInfo = indexParams[j];
							Tag parameter = new Tag("parameter");
							parameter.Attributes["name"] = paramInfo.Name;
							parameter.Attributes["type"] = GetSimpleTypeName(paramInfo.ParameterType.FullName);
							parameter.Attributes["link"] = TypeToLink(paramInfo.ParameterType);
							parameter.Attributes["lastParam"] = strLastParam;
							parameters.InnerTags.Add(parameter);
						}
						property.InnerTags.Add(parameters);
					}
				}
				// The list is sorted again after every addition, so it is in order when the loop
				// ends.
				if (properties.HasInnerTags)
					properties.InnerTags.Sort();
			}
			// The counter tracks members that passed the filters; if every property was filtered
			// out, the section is dropped.
			if (propertyCount > 0)
				return properties;
			return null;
		}

		/// <summary>
		/// Follows the same filter, declared-in and doc pattern as BuildPropertiesXml, with "E:"
		/// doc keys and handler parameters added under each event; returns null when no event
		/// survives.
		/// </summary>
		public Tag BuildEventsXml(string aClassName, Type aType)
		{
			MemberInfo[] mi = aType.FindMembers(
				MemberTypes.Event, 
				BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public,
				Type.FilterName, 
				"*");

			if (mi.Length > 0)
			{
				Tag result = new Tag("events");
				int methodCount = 0;
				for (int i = 0; i < mi.Length; i++) 
				{
					EventInfo eventInfo = (EventInfo)mi[i];
					if (IsHidden(eventInfo) && _ShowHiddenMembers == false)
						continue;
					if (IsInherited(aClassName, eventInfo) && _ShowInheritedMembers == false)
						continue;
					methodCount++;
					string declaredIn = "";
					if (eventInfo.DeclaringType.FullName != aClassName)
						declaredIn = eventInfo.DeclaringType.FullName;

					Tag evnt = new Tag("event");
					result.InnerTags.Add(evnt);
					string img = "Event.gif";
					// The add accessor is fetched even when it is not public, so static events
					// still get the static icon.
					MethodInfo addMethodInfo = eventInfo.GetAddMethod(true);
					if (addMethodInfo != null && addMethodInfo.IsStatic)
						img = "StaticEvent.gif";
					string docName = string.Format("E:{0}.{1}", aClassName, eventInfo.Name);
					XmlDocItem docItem = GetDocItem(docName, 
						eventInfo.DeclaringType.Assembly.CodeBase);
					Tag docTag = new Tag("doc");
					if (docItem != null)
						docTag.InnerTags = docItem.Summary.InnerTags;
					evnt.Attributes["name"] = eventInfo.Name;
					evnt.Attributes["image"] = img;
					evnt.Attributes["type"] = GetSimpleTypeName(eventInfo.EventHandlerType.FullName);
					evnt.Attributes["link"] = TypeToLink(eventInfo.EventHandlerType);
					evnt.Attributes["declaredIn"] = GetSimpleTypeName(declaredIn);
					evnt.Attributes["declaredInLink"] = declaredIn;
					// Handler parameters are attached only when Invoke actually takes parameters,
					// and they come before the event's own doc tag.
					Tag eventParametersXmlTag = GetEventParamXMLTag(eventInfo);
					if (eventParametersXmlTag != null &&
						eventParametersXmlTag.InnerTags.Count > 0)
						evnt.InnerTags.Add(eventParametersXmlTag);
					evnt.InnerTags.Add(docTag);
					if (result.HasInnerTags)
						result.InnerTags.Sort();
				}
				if (methodCount > 0)
					return result;
			}
			return null;
		}

		/// <summary>
		/// Lists public instance and static methods with access, modifier, return type, parameters
		/// and docs; returns null when every method was skipped.
		/// </summary>
		private Tag BuildMethodsXml(string aClassName, Type aType)
		{
			MemberInfo[] mi = aType.FindMembers(
				MemberTypes.Method, 
				BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public,
				Type.FilterName, 
				"*");
			Tag result = new Tag("methods");
			int methodCount = 0;
			for (int i = 0; i < mi.Length; i++) 
			{
				MethodInfo methodInfo = (MethodInfo)mi[i];
				// Property and event accessors are listed in their own sections, so names starting
				// with these prefixes are skipped here, including any ordinary method that happens
				// to be named that way.
				if (methodInfo.Name.StartsWith("get_") || 
					methodInfo.Name.StartsWith("set_") || 
					methodInfo.Name.StartsWith("add_") || 
					methodInfo.Name.StartsWith("remove_"))
					continue;
			
				if(IsHidden(methodInfo) && !_ShowHiddenMembers) 
					continue;
				
				if (IsInherited(aClassName, methodInfo) && !_ShowInheritedMembers)
					continue;

				methodCount++;
				string declaredIn = "";
				if (methodInfo.DeclaringType.FullName != aClassName)
					declaredIn = methodInfo.DeclaringType.FullName;
				
				Tag method = new Tag("method");
				result.InnerTags.Add(method);

				// For example "M:Ns.Widget.Resize(System.Int32,System.Int32)", or
				// "M:Ns.Widget.Clear" with no parentheses for a parameterless method.
				string docMethodName = string.Format("M:{0}.{1}{2}", aClassName, 
					methodInfo.Name, GetParameters(methodInfo));
				XmlDocItem docItem = GetDocItem(docMethodName, 
					methodInfo.DeclaringType.Assembly.CodeBase);
				Tag docTag = new Tag("doc");
				if (docItem != null)
					docTag.InnerTags = docItem.Summary.InnerTags;
				// The same doc item supplies the per-parameter documentation by position.
				Tag xmlParameterTags = GetParametersXMLTag(methodInfo, docItem);
				if (xmlParameterTags.InnerTags.Count > 0)
					method.InnerTags.Add(xmlParameterTags);
				method.Attributes["name"] = methodInfo.Name;
				method.Attributes["image"] = GetMethodImageName(methodInfo);
				method.Attributes["access"] = GetMethodAccess(methodInfo);
				method.Attributes["modifier"] = GetMethodModifier(methodInfo);
				method.Attributes["type"] = GetSimpleTypeName(methodInfo.ReturnType.FullName);
				method.Attributes["link"] = TypeToLink(methodInfo.ReturnType);
				method.Attributes["declaredIn"] = GetSimpleTypeName(declaredIn);
				method.Attributes["declaredInLink"] = declaredIn;
				method.InnerTags.Add(docTag);
	
				if (result.HasInnerTags)
					result.InnerTags.Sort();
			}
			if (methodCount > 0)
				return result;
			return null;
		}

		/// <summary>
		/// Emits the four flags as option tags whose values are the bool text "True" or "False",
		/// for the stylesheet to read.
		/// </summary>
		private Tag BuildOptionsXml()
		{
			Tag result = new Tag("options");
			Tag option = null;

			option = new Tag("option");
			option.Attributes["name"] = "ShowSectionLinks";
			option.Attributes["value"] = _ShowSectionLinks.ToString();
			result.InnerTags.Add(option);

			option = new Tag("option");
			option.Attributes["name"] = "ShowMemberLinks";
			option.Attributes["value"] = _ShowMemberLinks.ToString();
			result.InnerTags.Add(option);

			option = new Tag("option");
			option.Attributes["name"] = "ShowInheritedMembers";
			option.Attributes["value"] = _ShowInheritedMembers.ToString();
			result.InnerTags.Add(option);

			option = new Tag("option");
			option.Attributes["name"] = "ShowHiddenMembers";
			option.Attributes["value"] = _ShowHiddenMembers.ToString();
			result.InnerTags.Add(option);

			return result;
		}

		/// <summary>
		/// Returns null when the type cannot be resolved. On an exception the error is logged, with
		/// the file name and fusion log for FileLoadException, and whatever result holds at that
		/// point is returned.
		/// </summary>
		public Tag BuildClassXml(string aClassName)
		{
			LogIncreaseLevel("BuildClassXml");
			Tag result = null;
			try
			{
				LogMessage("Getting type {0}", aClassName);
				Type type = RetrieveType(aClassName);
				if (type == null)
					return null;
				LogMessage("Type {0} retrieved.", aClassName);
				// Replaces the requested name with the resolved full name; the member builders and
				// IsInherited compare against it, and a short name such as "Action" would
				// otherwise mark every member as inherited.
				aClassName = type.FullName;
				Type baseType = type.BaseType;
				// Types without a base type, such as Object or interfaces, get empty type and link
				// attributes.
				string baseTypeName = "";
				if (baseType != null) 
					baseTypeName = baseType.FullName;
				result = new Tag(STR_Class);
				result.Attributes["classname"] = type.Name;
				result.Attributes["namespace"] = type.Namespace;
				result.Attributes["classImage"] = GetTypeImageName(type);
				result.Attributes["type"] = GetSimpleTypeName(baseTypeName);
				result.Attributes["link"] = baseTypeName;
				LogMessage("Getting type {0} documentation.", aClassName);
				// Type documentation uses the "T:" key, for example "T:Ns.Widget".
				string docName = string.Format("T:{0}", aClassName);
				XmlDocItem docItem = GetDocItem(docName, type.Assembly.CodeBase);
				Tag docTag = new Tag("doc");
				if (docItem != null) 
				{
					LogMessage("Type {0} documentation retrieved.", aClassName);
					docTag.InnerTags = docItem.Summary.InnerTags;
				}
				result.InnerTags.Add(docTag);

				LogMessage("Generating xml nodes for type {0} members.", aClassName);
				// Build the property Xml
				Tag memberTag = BuildPropertiesXml(aClassName, type);
				if (memberTag != null)
					result.InnerTags.Add(memberTag);

				// Build the events Xml
				memberTag = BuildEventsXml(aClassName, type);
				if (memberTag != null)
					result.InnerTags.Add(memberTag);

				// Build the method Xml
				memberTag = BuildMethodsXml(aClassName, type);
				if (memberTag != null)
					result.InnerTags.Add(memberTag);
				LogMessage("Xml nodes for type {0} members generated.", aClassName);
				return result;
			} 
			catch (Exception ae) 
			{
				// An exception thrown after result was created leaves the partly built class tag
				// to be returned at the end; an earlier one leaves null.
				StringBuilder sb = new StringBuilder("");
				sb.AppendFormat("Exception has been raised while trying to build {0} documentation.", aClassName);
				if (ae is FileLoadException)
				{
					FileLoadException fle = (FileLoadException)ae;
					sb.AppendFormat("FileName: {0} , FusionLog: {1}", fle.FileName, fle.FusionLog);
				}
				Log.SendException(sb.ToString(), ae);
			}
			finally
			{
				LogDecreaseLevel();
			}
			return result;
		}

		#endregion

		/// <summary>
		/// Lazily creates the settings object so that LoadTutorialSettings and RetrieveType can use
		/// it at any time.
		/// </summary>
		private UserGuideSettings Settings
		{
			get
			{
				if (_Settings == null)
					_Settings = new UserGuideSettings();
				return _Settings;
			}
		}
		/// <summary>
		/// Strips a trailing by-reference "&amp;" and maps every array type to "System.Array", so
		/// an int[] parameter links to "System.Array".
		/// </summary>
		private string TypeToLink(Type aType)
		{
			string result = GetTypeName(aType.FullName);
			if (aType.IsArray)
				result = "System.Array";
			return result;
		}

		/// <summary>
		/// Double quotes become two single quotes; "&amp;" is escaped before "&lt;" and "&gt;" so
		/// the entities added afterwards are not escaped twice: "a&lt;b &amp; c" becomes
		/// "a&amp;lt;b &amp;amp; c".
		/// </summary>
		private string DocTextToXML(string docText)
		{
			//Transform doc text to valid xml by escaping the following chars
			docText = docText.Replace("\"", "''");
			docText = docText.Replace("&", "&amp;");
			docText = docText.Replace("<", "&lt;");
			docText = docText.Replace(">", "&gt;");
			return docText;
		}

		/// <summary>
		/// Builds a standalone error page showing the class name and the exception's full text,
		/// stack trace included.
		/// </summary>
		private string ExceptionAsHtml(Exception ae, string className)
		{
			StringBuilder outputStr = new StringBuilder();

			outputStr.Append("<html>");
			outputStr.Append("<head>");
			outputStr.Append("<meta http-equiv=\"Content-Language\" content=\"en-us\">");
			outputStr.Append("<meta http-equiv=\"Content-Type\" content=\"text/html; charset=windows-1252\">");
			outputStr.Append("<meta name=\"GENERATOR\" content=\"Microsoft FrontPage 4.0\">");
			outputStr.Append("<meta name=\"ProgId\" content=\"FrontPage.Editor.Document\">");
			outputStr.Append("<title>Exception</title>");
			outputStr.Append("</head>");
			outputStr.Append("<body>");

			string dqBR = "<br>";

			outputStr.Append("<h3><font color=\"#CC0000\">Exception Thrown While Parsing XML Documentation</font></h3>");
			outputStr.AppendFormat("<p>Class: <b>{0}</b>" + dqBR, className);
			outputStr.AppendFormat("<p>Exception: <b>{0}</b>" + dqBR, ae.ToString());

			outputStr.Append("</body>");
			outputStr.Append("</html>");

			return outputStr.ToString();
		}

		/// <summary>
		/// Error page for malformed XML: shows the message, class, line and column, then the
		/// offending line of the tag text with a red marker above it.
		/// </summary>
		private string XmlExceptionAsHtml(Exception ae, string className, Tag aXmlContent, int lineNumber, int column)
		{
			StringBuilder outputStr = new StringBuilder();

			outputStr.Append("<html>");
			outputStr.Append("<head>");
			outputStr.Append("<meta http-equiv=\"Content-Language\" content=\"en-us\">");
			outputStr.Append("<meta http-equiv=\"Content-Type\" content=\"text/html; charset=windows-1252\">");
			outputStr.Append("<meta name=\"GENERATOR\" content=\"Microsoft FrontPage 4.0\">");
			outputStr.Append("<meta name=\"ProgId\" content=\"FrontPage.Editor.Document\">");
			outputStr.Append("<title>Exception</title>");
			outputStr.Append("</head>");
			outputStr.Append("<body>");

			string dqBR = "<br>";

			outputStr.Append("<h3><font color=\"#CC0000\">Exception Thrown While Parsing XML Documentation</font></h3>");
			outputStr.AppendFormat("<p>Exception: <b>{0}</b>" + dqBR, ae.Message);
			outputStr.AppendFormat("<p>Class: <b>{0}</b>" + dqBR, className);
			outputStr.AppendFormat("Line: <b>{0}</b>" + dqBR, lineNumber);
			outputStr.AppendFormat("Column: <b>{0}</b>" + dqBR, column);
			outputStr.Append("XML :</p>");
			
			string xmlLineInvestigated = "";
			string xmlAsString = aXmlContent.ToString();
			// Splits on carriage returns into at most lineNumber + 5 pieces and picks the reported
			// line by its one-based number.
			string[] lines = xmlAsString.Split(new char[] { '\r' }, lineNumber + 5);
			if (lines.Length >= (lineNumber - 1) && lineNumber > 0)
				xmlLineInvestigated = lines[lineNumber-1];

			string pointer = "";
			// The marker is indented by column - 1 spaces, so column 5 puts it after four spaces,
			// above the fifth character.
			if (column > 0)
				pointer = new string(' ', column - 1);

			pointer = pointer + "<font color=\"#CC0000\">|</font>";

			outputStr.Append("<pre>" + pointer + "\n");
			outputStr.Append(xmlLineInvestigated + "</pre>");

			outputStr.Append("</body>");
			outputStr.Append("</html>");

			return outputStr.ToString();
		}

		/// <summary>
		/// Parses the XML with no resolver, so nothing external is fetched during the load, then
		/// applies the stylesheet given as text and returns the output; a parse failure surfaces as
		/// XmlException to ConvertToHtml.
		/// </summary>
		private string XmlToHtml(string aXml, string aXsl)
		{
			XmlDocument xsl = new XmlDocument();
			xsl.XmlResolver = null;
			xsl.LoadXml(aXml);
			XslTransform xslTransform = new XslTransform();
			StringReader xslTransformStringReader = new StringReader(aXsl);
			xslTransform.Load(new System.Xml.XPath.XPathDocument(xslTransformStringReader), null);
			StringWriter targetBuffer = new StringWriter();
			xslTransform.Transform(xsl, null, targetBuffer);
			return targetBuffer.ToString();
		}

		private UserGuideWindow GetUserGuideWindow()
		{
			return GetUserGuideWindow(false);
		}

		/// <summary>
		/// With show set, the tool window is opened first so the control exists; the result is null
		/// when no window control is available.
		/// </summary>
		private UserGuideWindow GetUserGuideWindow(bool show)
		{
			if (show)
				ShowUserGuide();
			return SolriNex.ToolWindows.GetPlugInControl(
				typeof(UserGuideWindow))as UserGuideWindow;
		}

		private Window ShowUserGuide()
		{
			return SolriNex.ToolWindows.Show(typeof(UserGuideWindow));
		}

		/// <summary>
		/// Reloads only a guide window that already exists and is visible; it never opens one.
		/// </summary>
		private void ReloadPage()
		{
			UserGuideWindow window = GetUserGuideWindow();
			if (window != null && window.Visible)
				window.ReloadPage();
		}

		/// <summary>
		/// Opens the guide window if needed, then navigates it to the path.
		/// </summary>
		private void ShowUserGuidePage(string path)
		{
			UserGuideWindow window = GetUserGuideWindow(true);
			if (window != null && window.Visible)
				window.ShowPage(path);
		}

		/// <summary>
		/// Combines the options and the class description under one root; returns null when the
		/// class could not be built, which the content provider turns into a not-found message.
		/// </summary>
		private Tag GenerateClassDocXml(string className)
		{
			LogIncreaseLevel("GenerateClassDocXml");
			try
			{
				LogMessage("Generating documetation for {0}", className);
				Tag classDoc = new Tag(STR_Classdoc);

				Tag options = BuildOptionsXml();
				Tag classXml = BuildClassXml(className);
				
                if (classXml == null)
                    return null;

				classDoc.InnerTags.Add(options);
				classDoc.InnerTags.Add(classXml);
				return classDoc;
			}
			finally
			{
				LogDecreaseLevel();
			}
		}

		/// <summary>
		/// Transformation errors do not propagate: an XmlException becomes a page pointing at its
		/// line and column, and any other exception becomes a generic error page while the XML and
		/// the exception are logged.
		/// </summary>
		private string ConvertToHtml(string className, Tag classDoc, string xsl)
		{
			LogIncreaseLevel("ConvertToHtml");
			try
			{
				string html = string.Empty;
				try
				{
					string xml = classDoc.ToString();
					html = XmlToHtml(xml, xsl);
				}
				catch (XmlException exc)
				{
					html = XmlExceptionAsHtml(exc, className, classDoc, exc.LineNumber, exc.LinePosition);
				}
				catch (Exception ae) 
				{
					html = ExceptionAsHtml(ae, className);
					Log.SendString("lClassDoc", classDoc.ToString());
					Log.SendException("Exception thrown in call to XmlToHtml: ", ae);
				}

				return html;
			}
			finally
			{
				LogDecreaseLevel();
			}
		}

		/// <summary>
		/// Returns the whole stylesheet file as text; a missing or unreadable file throws out to
		/// the content provider.
		/// </summary>
		private string GetXslTransform()
		{
			LogIncreaseLevel("GetXslTransform");
			try
			{
				string xslPath = UserGuidePaths.XslTransformFilePath;
				XslTransform xslTransform = new XslTransform();
				string xsl;
				using (StreamReader  objReader = new StreamReader(xslPath)) 
				{
					xsl = objReader.ReadToEnd();
				}
				return xsl;
			}
			finally
			{
				LogDecreaseLevel();
			}
		}

		/// <summary>
		/// Thin wrappers that route this class's logging through UserGuideLogHelper.
		/// </summary>
		private void LogIncreaseLevel(string msg)
		{
			UserGuideLogHelper.LogIncreaseLevel(msg);
		}

		private void LogDecreaseLevel()
		{
			UserGuideLogHelper.LogDecreaseLevel();

		}

		private void LogMessage(string msg)
		{
			UserGuideLogHelper.LogMessage(msg);
		}

		private void LogMessage(string format, params object[] args)
		{
			UserGuideLogHelper.LogMessage(format, args);

			
		}
		private void LogException(string msg, Exception exception)
		{
			UserGuideLogHelper.LogException(msg, exception);
		}

		//-------------------------------------------------------------------
		#region Actions and Content providers

		private void cmdShowTutorial_Execute(DevExpress.SolriNex.Core.ExecuteEventArgs ea)
		{
			// PagePath is optional with an empty default and is passed on unchanged to the
			// window's ShowPage.
			string path = ea.Action.Parameters["PagePath"].ValueAsStr;
			ShowUserGuidePage(path);
		}

		private void cmdReloadTutorial_Execute(DevExpress.SolriNex.Core.ExecuteEventArgs ea)
		{
			ReloadPage();
		}

		/// <summary>
		/// Diagnostic page: lists each parameter as "key = value" and adds a random number from 0
		/// to 4, seeded from the current millisecond.
		/// </summary>
		private void testContentProvider_GetContent(object aSender, DevExpress.SolriNex.Extensions.TutorialContentEventArgs ea)
		{
			StringBuilder sb = new StringBuilder("<ul>");
			for (int i = 0 ; i < ea.Params.Count ; i++)
			{
				string key = ea.Params.GetKey(i);
				sb.AppendFormat("<li>{0} = {1}</li>", key, ea.Params[key]);
			}
			sb.Append("<li>Random number = " + new Random(DateTime.Now.Millisecond).Next(5).ToString());
			sb.Append("</ul>");
			ea.Result = sb.ToString();
		}

		private void cntClassDoc_GetContent(object aSender, DevExpress.SolriNex.Extensions.TutorialContentEventArgs ea)
		{
			// The cursor in effect before the call is restored in finally, even when generation
			// throws.
			Cursor defCursor = Cursor.Current;
			LogIncreaseLevel("ClassDocGetContent");
			try
			{
				Cursor.Current = Cursors.WaitCursor;

				// For example, a page requested with class=System.String documents that type.
				string className = ea.Params[STR_Class];

				Tag classDoc = GenerateClassDocXml(className);
				if (classDoc == null)
				{
					// Plain text rather than HTML is returned when the class cannot be resolved or
					// built.
					ea.Result = string.Format("Reflection information for class \"{0}\" not found.", className);
					return;
				}
				string xsl = GetXslTransform();
				ea.Result = ConvertToHtml(className, classDoc, xsl);
			}
			finally
			{
				LogDecreaseLevel();
				Cursor.Current = defCursor;
			}
		}

		private void cntAllSolriNexCommands_GetContent(object aSender, DevExpress.SolriNex.Extensions.TutorialContentEventArgs ea)
		{
			Cursor defCursor = Cursor.Current;
			try
			{
				Cursor.Current = Cursors.WaitCursor;
				SharedStringBuilder sb = SolriNex.StrUtil.GetSharedStringBuilder();
				sb.Append(Html.TableStart());
				sb.Append(Html.HeaderRow("Action", "Description", "Shortcut"));
				// Passed by reference to every Html.Row call in the loop, so its value carries
				// from one row to the next.
				int alternationCount = 0;
				ActionCollection actions = SolriNex.Actions;
				// Sorts the shared action collection in place, which also reorders it for every
				// other user of SolriNex.Actions.
				actions.Sort();	// Alphabetize
				foreach (DevExpress.SolriNex.Core.Action action in actions)
				{
					// Actions hidden from users are left out of the table.
					if (action.VisibleToUsers == false)
						continue;

					string description = Html.GetDescription(action.Description);

					// Each action name links to the CommandDoc page for that action.
					string actionName = Html.CommandLink(action.ActionName, "CommandDoc.htm", action.ActionName);

					string activationKey = UserGuideWindow.GetKeyCommandHtml(action.ActionName);
					sb.Append(Html.Row(ref alternationCount, Html.Bold(actionName), description, activationKey));
				}
				sb.Append(Html.TableEnd());
				ea.Result = sb.ToString();
			}
			finally
			{
				Cursor.Current = defCursor;
			}
		}

		private void cntCommandDoc_GetContent(object aSender, DevExpress.SolriNex.Extensions.TutorialContentEventArgs ea)
		{
			Cursor defCursor = Cursor.Current;
			try
			{
				Cursor.Current = Cursors.WaitCursor;
				SharedStringBuilder sb = SolriNex.StrUtil.GetSharedStringBuilder();
				string commandname = ea.Params["command"];
				// An unknown command still gets a page: its name as a heading and a red notice.
				DevExpress.SolriNex.Core.Action action = SolriNex.Actions.Get(commandname);
				if (action == null) 
				{
					sb.Append(Html.h3(commandname));
					sb.Append(Html.RedText("Command is not yet loaded in the environment"));
					ea.Result = sb.ToString();
					return;
				}
				sb.Append(Html.GetTitleTable(STR_ActionImg, action.ActionName));
				string description = Html.GetDescription(action.Description, action.GetType().Name);
				sb.Append(Html.p(description));
				if (action.Enabled == false)
					sb.Append(Html.p("This shortcut is disabled."));
				sb.Append("Registered In SolriNex: " + Html.Bold(action.RegisterInCR.ToString()) + Html.br());
				sb.Append("Registered In Visual Studio: " + Html.Bold(action.RegisterInVS.ToString()) + Html.br());
				// Menu placement is shown only for actions registered in Visual Studio that have a
				// non-empty parent menu.
				if (action.RegisterInVS && action.ParentMenu != "" && action.ParentMenu != null)
				{
					sb.Append("The following properties determine menu position in Visual Studio:" + Html.br());
					sb.Append("Parent Menu: " + Html.Bold(action.ParentMenu) + Html.br());
					sb.Append("Menu Position: " + Html.Bold(action.Position.ToString()) + Html.br());
					sb.Append("Caption: " + Html.Bold(action.ButtonText) + Html.br());
				}
				sb.Append(Html.ParameterTable(action.Parameters, "Action"));
				sb.Append(Html.br());
				sb.Append(Html.img(STR_GradientLineImg) + Html.br());
				ea.Result = sb.ToString();
			}
			finally
			{
				Cursor.Current = defCursor;
			}
		}

		private void cntTextCommandDoc_GetContent(object aSender, DevExpress.SolriNex.Extensions.TutorialContentEventArgs ea)
		{
			// An unknown text command returns without setting Result.
			string name = ea.Params["textcommand"];
			TextCommand command = SolriNex.TextCommands[name];
			if (command == null)
				return;
			SharedStringBuilder sb = SolriNex.StrUtil.GetSharedStringBuilder();
			string className = command.GetType().Name;
			string description = Html.GetDescription(command.Description, className);
			sb.Append(Html.GetTitleTable(STR_TextCommandImg, command.CommandName));
			sb.Append(Html.p(description));
			sb.Append(Html.ParameterTable(command.Parameters, className) + Html.br());
			ea.Result = sb.ToString();
		}

		private void cntAllTextCommands_GetContent(object aSender, DevExpress.SolriNex.Extensions.TutorialContentEventArgs ea)
		{
			SharedStringBuilder sb = SolriNex.StrUtil.GetSharedStringBuilder();
			sb.Append(Html.TableStart());
			sb.Append(Html.HeaderRow("TextCommand", "Description"));
			int alternationCount = 0;
			foreach (TextCommand tc in SolriNex.TextCommands.GetAll(true))
			{
				// Only visible text commands are listed.
				if (tc.Visible)
				{
					string description = Html.GetDescription(tc.Description);
					string linkedCommand = Html.CommandLink(tc.CommandName, "TextCommandDoc.htm", tc.CommandName);
					sb.Append(Html.Row(ref alternationCount, Html.Bold(linkedCommand), description));
				}
			}
			sb.Append(Html.TableEnd());
			ea.Result = sb.ToString();
		}

		/// <summary>
		/// Null input gives null; null entries are skipped and every other entry is cast to
		/// ProviderBase. The object cast makes the null check compare references and bypass any
		/// overloaded equality operator.
		/// </summary>
		private ProviderCollection GetAllProviders(PlugInExtension[] array)
		{
			if (array == null)
				return null;
			ProviderCollection col = new ProviderCollection();
			foreach (PlugInExtension item in array)
			{
				if ((object)item != null)
					col.Add((ProviderBase)item);
			}
			return col;
		}

		private ProviderCollection GetAllProviders(PlugInExtensionCollection collection)
		{
			if (collection == null)
				return null;
			ProviderCollection col = new ProviderCollection();
			foreach (PlugInExtension item in collection)
			{
				if ((object)item != null)
					col.Add((ProviderBase)item);
			}
			return col;
		}

		private void cntAllContexts_GetContent(object aSender, DevExpress.SolriNex.Extensions.TutorialContentEventArgs ea)
		{
			SharedStringBuilder sb = SolriNex.StrUtil.GetSharedStringBuilder();
			sb.Append(Html.TableStart());
			sb.Append(Html.HeaderRow("Context", "Description"));
			// When there is no provider array the method returns before setting Result.
			ProviderCollection col = GetAllProviders((PlugInExtension[])DevExpress.SolriNex.Core.SolriNex.Context.Providers);
			
			if (col == null)
				return;
			
			col.Sort(ProviderCollection.SortByName);

			int alternationCount = 0;
			foreach (ContextProvider cp in col)
			{
				// The last segment of the backslash path becomes the title, so "A\B\C" yields
				// "(DocTitle=C)".
				string[] path = cp.ProviderName.Split('\\');
				string docTitle = "(DocTitle=" + path[path.Length - 1] + ")";
				string contextNameLink = Html.CommandLink(cp.ProviderName, docTitle, "ContextProviderDoc.htm", cp.ProviderName);
				string description = Html.GetDescription(cp.Description);
				sb.Append(Html.Row(ref alternationCount,contextNameLink, description));
			}
			sb.Append(Html.TableEnd());
			ea.Result = sb.ToString();
		}

		private void cntAllStringProviders_GetContent(object aSender, DevExpress.SolriNex.Extensions.TutorialContentEventArgs ea)
		{
			SharedStringBuilder sb = SolriNex.StrUtil.GetSharedStringBuilder();
			sb.Append(Html.TableStart());
			sb.Append(Html.HeaderRow("String", "Description"));
			// Same flow as the context list: null means no Result, otherwise providers are sorted
			// by name and each links to its own page.
			ProviderCollection col = GetAllProviders((PlugInExtension[])DevExpress.SolriNex.Core.SolriNex.Strings.Providers);
			
			if (col == null)
				return;
			col.Sort(ProviderCollection.SortByName);

			int alternationCount = 0;
			foreach (StringProvider sp in col)
			{
				string providerName = Html.CommandLink(sp.ProviderName, "StringProviderDoc.htm", sp.ProviderName);
				string description = Html.GetDescription(sp.Description);
				sb.Append(Html.Row(ref alternationCount, providerName, description));
			}
			sb.Append(Html.TableEnd());
			ea.Result = sb.ToString();
		}

		private void cntContextProviderDoc_GetContent(object aSender, DevExpress.SolriNex.Extensions.TutorialContentEventArgs ea)
		{
			string name = ea.Params["contextprovider"];
			// Slashes in the page parameter become backslashes to match provider names, so "A/B/C"
			// looks up "A\B\C".
			name = name.Replace("/", "\\");
			ContextProvider cp = (ContextProvider)SolriNex.Context.GetContextProvider(name);			
			if (cp == null)
				return;
			SharedStringBuilder sb = SolriNex.StrUtil.GetSharedStringBuilder();
			string className = cp.GetType().Name;
			string description = Html.GetDescription(cp.Description, className);
			name = cp.ProviderName;
			string category = cp.ProviderName;
			// Expects the provider name to contain at least one backslash: "A\B\C" gives the title
			// "C" and the category "A\B".
			name = name.Substring(name.LastIndexOf("\\")+1);
			category = category.Substring(0, category.LastIndexOf("\\"));
			sb.Append(Html.GetTitleTable(STR_ContextProviderImg, name));
			sb.Append(Html.p(description));
			sb.Append(Html.p(Html.Bold("Category: " + category)));
			sb.Append(Html.ParameterTable(cp.Parameters, className) + Html.br());
			sb.Append(Html.img(STR_GradientLineImg) + Html.br());
			ea.Result = sb.ToString();
		}

		/// <summary>
		/// Linear search with an exact, case-sensitive name comparison; every entry is cast to
		/// StringProvider, and null is returned when nothing matches.
		/// </summary>
		private StringProvider FindStringProvider(StringProviderBase[] array, string name)
		{
			foreach (StringProviderBase item in array)
			{
				StringProvider sp = (StringProvider)item;
				if (sp.ProviderName == name)
					return sp;
			}
			return null;
		}

		private void cntStringProviderDoc_GetContent(object aSender, DevExpress.SolriNex.Extensions.TutorialContentEventArgs ea)
		{
			string name = ea.Params["stringprovider"];
			// An unknown string provider returns without setting Result.
			StringProvider sp = FindStringProvider(DevExpress.SolriNex.Core.SolriNex.Strings.Providers, name);
			if (sp == null)
				return;
			SharedStringBuilder sb = SolriNex.StrUtil.GetSharedStringBuilder();
			string className = sp.GetType().Name;
			string description = Html.GetDescription(sp.Description, className);
			sb.Append(Html.GetTitleTable(STR_StringProviderImg, sp.ProviderName));
			sb.Append(Html.p(description));
			sb.Append(Html.ParameterTable(sp.Parameters, className));
			ea.Result = sb.ToString();
		}

		#endregion

	}
}
