/*
 * Wraps one plug-in assembly file for the loader. Load locates the file, loads it with
 * Assembly.LoadFrom, and checks authorization, enablement, restrictions and evaluation status. It
 * then scans the assembly's types into tool windows, options pages, plug-ins and view panes and
 * registers them. Descriptive data such as names, update links, dates and assembly attributes is
 * computed lazily from the loaded assembly or restored from an XML plug-in profile, and validity
 * flags decide when it is recomputed. State moves through Loading to Loaded or back to Unloaded,
 * and Unload finalizes the created plug-in instances in reverse order. The instance shares state
 * with its LoaderEngine (current and profiling assembly, expired, future and evaluation lists,
 * event listeners) and with the owning PlugInAssemblyCollection, which it notifies on load and
 * unload.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using DevExpress.ZenmeRix.Loader;
using DevExpress.ZenmeRix.Win32;
using DevExpress.ZenmeRix.Diagnostics.Loader;

namespace DevExpress.ZenmeRix.Loader
{
    using SolriNex = DevExpress.SolriNex.Core.SolriNex;

    /// <summary>
    /// Implements IXmlStorable through the StoreToXml and LoadFromXml overloads near the end, whose
    /// element order must stay identical; both one-argument overloads default the profile version
    /// to "1.82".
    /// </summary>
    public class PlugInAssembly : IPlugInAssembly, IXmlStorable {

        //- private constants -----------------------------------------------------------

        private const PlugInLoadResult ALREADY_LOADED = PlugInLoadResult.AlreadyLoaded;
        private const PlugInLoadResult ALREADY_LOADING = PlugInLoadResult.AlreadyLoading;
        private const PlugInLoadResult DOES_NOT_EXIST = PlugInLoadResult.DoesNotExist;
        private const PlugInLoadResult INVALID_PLUGIN = PlugInLoadResult.InvalidPlugIn;
        private const PlugInLoadResult FAILURE = PlugInLoadResult.Failure;
        private const PlugInLoadResult SUCCESS = PlugInLoadResult.Success;
        private const PlugInLoadResult UNAUTHORIZED = PlugInLoadResult.Unauthorized;
        /// <summary>
        /// Restriction outcomes are flag combinations, so a caller that compares a result with
        /// SUCCESS by equality treats SUCCESS_HAS_RESTRICTIONS as not a success; GetType depends on
        /// exactly that equality test.
        /// </summary>
        private const PlugInLoadResult SUCCESS_HAS_RESTRICTIONS = PlugInLoadResult.Success | PlugInLoadResult.WasRestricted;
        private const PlugInLoadResult FAILURE_HAS_RESTRICTIONS = PlugInLoadResult.Failure | PlugInLoadResult.WasRestricted;


        //- private fields --------------------------------------------------------------

        LoaderEngine _Loader;
        /// <summary>
        /// Owning collection set through SetCollection; Clear removes this instance from it and
        /// Load and Unload notify it, each time only when it is not null.
        /// </summary>
        PlugInAssemblyCollection _Collection;

        /// <summary>
        /// Created lazily by the LoadOptions property; read it through the property so it is never
        /// null.
        /// </summary>
        PlugInLoadOptions _LoadOptions;

        /// <summary>
        /// Load ability declared by ZenmeRixAssemblyAttribute; CorrectLoadOptionsIfNeeded copies it
        /// into LoadOptions only when the stored ability is not valid.
        /// </summary>
        LoadAbilityType _AtrLoadAbility = LoadAbilityType.Normal;
        bool _ProfileOnLoad;
        /// <summary>
        /// Fallback load type. CalculateZenmeRixAssemblyFields and ActiveLoadType both turn
        /// External into Annoying, so External does not stay here after either has run.
        /// </summary>
        PlugInLoadType _DefaultLoadType = PlugInLoadType.Annoying;
        PlugInState _State;
        EvaluationStatus _EvaluationStatus;

        /// <summary>
        /// Created on first access through DemandableItems, with this instance as owner.
        /// </summary>
        DemandableItemTable _DemandableItems;

        /// <summary>
        /// Starts true. DefineRegisterDemandablesValue recomputes it while a profile is read, and
        /// SetEventListener and RegisterDemandableProxy consult it.
        /// </summary>
        bool _RegisterDemandables = true;

        /// <summary>
        /// Stays null until LoadAssembly succeeds and is kept after Unload; the lazy properties
        /// treat a non-null value as the sign that live metadata is available.
        /// </summary>
        Assembly _Assembly;

        /// <summary>
        /// Empty arrays rather than null, so the public type and plug-in arrays can be enumerated
        /// before LoadTypes has run or after Unload.
        /// </summary>
        Type[] _PlugInTypes = new Type[0];
        Type[] _OptionsPageTypes = new Type[0];
        Type[] _ToolWindowTypes = new Type[0];
        IPlugIn[] _PlugIns = new IPlugIn[0];
        Type[] _ViewPaneTypes = new Type[0];

        string _FileName;
        /// <summary>
        /// The write time and size are captured by Load's profiling step or read from the profile;
        /// AssemblyChanged compares them with the file currently on disk.
        /// </summary>
        DateTime _FileLastWriteTime;
        long _FileSize;
        /// <summary>
        /// Set from the timer around Assembly.LoadFrom, whatever the outcome of the load.
        /// </summary>
        double _LoadTime;

        string _Name;
        string _UpdateLinkText;
        string _UpdateLinkURL;
        ZenmeRixAssemblyType _AssemblyType;
        DateTime _StartDate;
        DateTime _ExpirationDate;

        string _AssemblyName;
        string _AssemblyTitle;
        string _AssemblyDescription;
        string _AssemblyProduct;
        string _AssemblyCompany;
        string _AssemblyCopyright;
        string _AssemblyTrademark;
        string _AssemblyCulture;
        string _AssemblyVersion;

        /// <summary>
        /// Cache flags: each group of lazily computed values is rebuilt while its flag is false.
        /// Load's profiling step clears _EvaluationStatusValid, _ZenmeRixAssemblyFieldsValid and
        /// _AssemblyFieldsValid, and _CalculatedAfterLoad marks ZenmeRix fields taken from a live
        /// assembly rather than from a profile.
        /// </summary>
        bool _EvaluationStatusValid;
        bool _ZenmeRixAssemblyFieldsValid;
        bool _CalculatedAfterLoad;
        bool _AssemblyFieldsValid;

        /// <summary>
        /// Read from the profile, then overwritten from the assembly whenever ProductModuleKey is
        /// read after a load.
        /// </summary>
        string _ProductModuleKey;

        bool _HasZenmeRixAssemblyAttribute;
        /// <summary>
        /// Filled by RetrieveRestrictions once an assembly is loaded; of these, only
        /// _HasRestrictions is also restored from the profile.
        /// </summary>
        VisualStudioVersionRestrictionAttribute _VersionRestriction;
        ZenmeRixProductRestrictionAttribute[] _ProductRestrictions;
        bool _HasRestrictions;
        /// <summary>
        /// _RegisterProxyKnown makes the computation of _RegisterDemandableProxy a once-only step.
        /// </summary>
        bool _RegisterProxyKnown;
        bool _RegisterDemandableProxy;
        /// <summary>
        /// Set by ReLoadSomeOptions when the load type becomes Never; otherwise changed from
        /// outside through the FreshInCollection property.
        /// </summary>
        bool _FreshInCollection;
        /// <summary>
        /// Records whether the file was found when the profile entry was read.
        /// </summary>
        bool _ExistOnStartUp;
        string _ShortFileName;

        //- constructors ----------------------------------------------------------------

        public PlugInAssembly(LoaderEngine loader) {
            // The loading paths and the status bookkeeping in IsLoadablePlugIn all dereference
            // _Loader, so this constructor requires it.
            if (loader == null) throw new ArgumentNullException("loader");
            _Loader = loader;
        }

        /// <summary>
        /// Builds an instance with no loader from a non-empty file name. _ProfileOnLoad is set so
        /// that the first Load captures the file's time and size and discards cached metadata.
        /// </summary>
        public PlugInAssembly(string fileName) {
            if (fileName == null) throw new ArgumentNullException("fileName");
            if (fileName.Length == 0) throw new ArgumentException("fileName cannot be empty.", "fileName");
            _FileName = fileName;
            SetShortFileName(_FileName);
            _ProfileOnLoad = true;
        }

        /// <summary>
        /// Restores an instance from a plug-in profile; the reader must be positioned on a plugin
        /// element written by StoreToXml. LoadFromXml logs and absorbs read errors, so construction
        /// still succeeds for a broken entry, which leaves the instance marked for profiling.
        /// </summary>
        public PlugInAssembly(LoaderEngine loader, XmlReader reader,
            string version, PlugInAssemblyCollection ownerCollection)
            : this(loader) {
            LoadFromXml(reader, version, ownerCollection);
        }

        /// <summary>
        /// Same checks as the file-name-only constructor, plus a loader, so the instance can take
        /// part in Load and in the loader's bookkeeping.
        /// </summary>
        public PlugInAssembly(LoaderEngine loader, string fileName) : this(loader) {
            
            if (fileName == null) throw new ArgumentNullException("fileName");
            if (fileName.Length == 0) throw new ArgumentException("fileName cannot be empty.", "fileName");
            _FileName = fileName;
            SetShortFileName(_FileName);
            _ProfileOnLoad = true;
        }

        //- private methods -------------------------------------------------------------

        private bool ImplementsInterface(Type type, Type interfaceType) {
            
            // Check args
            if (type == null) throw new ArgumentNullException("type");
            if (interfaceType == null) throw new ArgumentNullException("interfaceType");

            // The interface is matched by full name with case ignored, not by type identity, so an
            // interface of the same full name from another loaded copy of the assembly also
            // counts.
            Type interfaceType2 = type.GetInterface(interfaceType.FullName, true);

            return (interfaceType2 != null);
        }

        private bool HasPublicStaticMethod(Type type, string methodName) {
            
            // Check method
            BindingFlags bindingAttr = BindingFlags.IgnoreCase | BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.Static;
            // DeclaredOnly limits the search to methods declared on the type itself, so a static
            // method inherited from a base options page does not satisfy the check; the name match
            // ignores case.
            MemberInfo memberInfo = type.GetMethod(methodName, bindingAttr);
            
            
            return (memberInfo != null);
        }

        private object GetCustomAttribute(Type attributeType) {
            // Uses the field _Assembly, so it returns null while nothing is loaded.
            return GetCustomAttribute(_Assembly, attributeType);
        }

        /// <summary>
        /// Returns the first attribute of the given type, with inherit set to false, or null when
        /// either argument is null or no such attribute is declared.
        /// </summary>
        private object GetCustomAttribute(Assembly assembly, Type attributeType) {
            
            // Make sure all arguments are valid
            if (assembly == null || attributeType == null) return null;

            // Retrieve the attributes
            object[] attrs = assembly.GetCustomAttributes(attributeType, false);
            
            // Determine if any were found
            if (attrs == null || attrs.Length == 0) return null;

            // Return the first
            return attrs[0];
        }

        private object[] GetCustomAttributes(Type attributeType) {
            return GetCustomAttributes(_Assembly, attributeType);
        }

        /// <summary>
        /// Returns an empty array when an argument is null or nothing matches, so callers can test
        /// Length without a null check.
        /// </summary>
        private object[] GetCustomAttributes(Assembly assembly, Type attributeType) {
            // Make sure all arguments are valid
            if (assembly == null || attributeType == null) return new object[0];

            // Retrieve the attributes
            object[] attrs = assembly.GetCustomAttributes(attributeType, false);

            // Determine if any were found
            if (attrs == null || attrs.Length == 0) {
                return new object[0];
            }

            return attrs;
        }

        /// <summary>
        /// Only concrete, strict subclasses of ViewPaneBase qualify; ViewPaneBase itself fails
        /// IsSubclassOf.
        /// </summary>
        private bool IsViewPane(Type type) {

            // Check argument
            if (type == null) throw new ArgumentNullException("type");

            // See if type is loadable
            if (type.IsAbstract) return false;

            // See if type is view pane
            if (!type.IsSubclassOf(typeof(ViewPaneBase))) return false;
            
            return true;
        }

        /// <summary>
        /// An options page must be a concrete subclass of OptionsPage that declares public static
        /// GetCategory and GetPageName. A type missing either method is not classed as an options
        /// page and falls through to the later tests in LoadTypes.
        /// </summary>
        private bool IsOptionsPage(Type type) {
            
            // Check argument
            if (type == null) throw new ArgumentNullException("type");
            
            // See if type is loadable
            if (type.IsAbstract) return false;
            
            // See if type is option page
            if (!type.IsSubclassOf(typeof(OptionsPage))) return false;

            if (!HasPublicStaticMethod(type, "GetCategory")) return false;

            if (!HasPublicStaticMethod(type, "GetPageName")) return false;

            return true;
        }

        /// <summary>
        /// Concrete types implementing IPlugIn; these are the types RegisterPlugIns instantiates.
        /// </summary>
        private bool IsStandardPlugIn(Type type) {
            
            // Check argument
            if (type == null) throw new ArgumentNullException("type");

            // See if type is loadable
            if (type.IsAbstract) return false;

            // See if type is plug-in
            if (!ImplementsInterface(type, typeof(IPlugIn))) return false;

            return true;
        }

        /// <summary>
        /// Concrete types implementing IToolWindowPlugIn; LoadTypes tests this first, ahead of
        /// every other kind.
        /// </summary>
        private bool IsToolWindowPlugIn(Type type) {
            
            // Check argument
            if (type == null) throw new ArgumentNullException("type");

            // See if type is loadable
            if (type.IsAbstract) return false;

            // See if type is tool window plug-in
            if (!ImplementsInterface(type, typeof(IToolWindowPlugIn))) return false;

            return true;
        }

        /// <summary>
        /// Copies into a new Type array of the same length, so an empty list gives an empty array.
        /// </summary>
        private Type[] ArrayListToTypeArray(ArrayList list) {
            
            // Check argument
            if (list == null) throw new ArgumentNullException("list");

            // Convert
            Type[] array = new Type[list.Count];
            list.CopyTo(array);

            return array;
        }

        /// <summary>
        /// Resets every ZenmeRix field to a default, then overlays attribute values and finally
        /// product module values. The name defaults to the file name without extension, so
        /// "Dx\aa\a.dll" gives "a" when no attribute supplies a name.
        /// </summary>
        private void CalculateZenmeRixAssemblyFields() {
            
            _Name = Path.GetFileNameWithoutExtension(_FileName);
            _UpdateLinkText = string.Empty;
            _UpdateLinkURL = string.Empty;
            _AssemblyType = ZenmeRixAssemblyType.Unknown;
            _StartDate = DateTime.MinValue;
            _ExpirationDate = DateTime.MinValue;
            _DefaultLoadType = PlugInLoadType.Annoying;

            // With no assembly, the defaults stay in place but the validity flags stay false, so
            // every property read recomputes them until an assembly is present.
            if (_Assembly == null) return;

            // ZenmeRixAssemblyAttribute wins when both attributes are declared. Only that
            // attribute supplies a default load type and load ability; a SolriNex-only assembly
            // keeps Annoying and the existing ability.
            if (_Assembly.IsDefined(typeof(ZenmeRixAssemblyAttribute), false)) {
                ZenmeRixAssemblyAttribute atr = GetCustomAttribute(typeof(ZenmeRixAssemblyAttribute)) as ZenmeRixAssemblyAttribute;
                // Returning here skips setting the flags, so the cache stays invalid and the next
                // read tries again.
                if (atr == null) return;
                _Name = atr.Name;
                _UpdateLinkText = atr.UpdateLinkText;
                _UpdateLinkURL = atr.UpdateURL;
                _AssemblyType = atr.Type;
                _StartDate = atr.StartDate;
                _ExpirationDate = atr.ExpirationDate;
                _DefaultLoadType = atr.DefaultLoadType;
                // External is not usable as a default load type, so it becomes Annoying.
                if (_DefaultLoadType == PlugInLoadType.External) _DefaultLoadType = PlugInLoadType.Annoying;
                _AtrLoadAbility = atr.LoadAbility;
            }
            else if (_Assembly.IsDefined(typeof(SolriNexAssemblyAttribute), false)) {
                SolriNexAssemblyAttribute atr = GetCustomAttribute(typeof(SolriNexAssemblyAttribute)) as SolriNexAssemblyAttribute;
                if (atr == null) return;
                _Name = atr.Name;
                _UpdateLinkText = atr.UpdateLinkText;
                _UpdateLinkURL = atr.UpdateURL;
                _AssemblyType = atr.AssemblyType;
                _StartDate = atr.StartDate;
                _ExpirationDate = atr.ExpirationDate;
            }

            // An expiring product module overrides the dates and update link taken from the
            // attributes.
            ProductModule module = GetProductModule();
            if (module != null && module.Expires) {
                _StartDate = module.StartDate;
                _ExpirationDate = module.ExpirationDate;
                _UpdateLinkURL = module.GetUpdateUrl();
                _UpdateLinkText = module.GetUpdateUrlText();
            }

            // With both flags set, CalculateZenmeRixFieldsNeeded stays false until Load's
            // profiling step clears _ZenmeRixAssemblyFieldsValid.
            _CalculatedAfterLoad = true;
            _ZenmeRixAssemblyFieldsValid = true;
        }

        /// <summary>
        /// Resets all assembly attribute strings to empty, then fills each one from the first
        /// matching attribute; strings with no attribute stay empty rather than null.
        /// </summary>
        private void CalculateAssemblyFields() {
            
            _AssemblyName = string.Empty;
            _AssemblyTitle = string.Empty;
            _AssemblyDescription = string.Empty;
            _AssemblyProduct = string.Empty;
            _AssemblyCompany = string.Empty;
            _AssemblyCopyright = string.Empty;
            _AssemblyTrademark = string.Empty;
            _AssemblyCulture = string.Empty;
            _AssemblyVersion = string.Empty;
            
            // Before a load, the flag stays false, so these empty strings are recomputed on every
            // read until an assembly is loaded.
            if (_Assembly == null) return;

            _AssemblyName = _Assembly.GetName().Name;

            AssemblyTitleAttribute titleAttr = GetCustomAttribute(typeof(AssemblyTitleAttribute)) as AssemblyTitleAttribute;
            if (titleAttr != null) _AssemblyTitle = titleAttr.Title;

            AssemblyDescriptionAttribute descAttr = GetCustomAttribute(typeof(AssemblyDescriptionAttribute)) as AssemblyDescriptionAttribute;
            if (descAttr != null) _AssemblyDescription = descAttr.Description;

            AssemblyProductAttribute productAttr = GetCustomAttribute(typeof(AssemblyProductAttribute)) as AssemblyProductAttribute;
            if (productAttr != null) _AssemblyProduct = productAttr.Product;

            AssemblyCompanyAttribute companyAttr = GetCustomAttribute(typeof(AssemblyCompanyAttribute)) as AssemblyCompanyAttribute;
            if (companyAttr != null) _AssemblyCompany = companyAttr.Company;

            AssemblyCopyrightAttribute copyrightAttr = GetCustomAttribute(typeof(AssemblyCopyrightAttribute)) as AssemblyCopyrightAttribute;
            if (copyrightAttr != null) _AssemblyCopyright = copyrightAttr.Copyright;

            AssemblyTrademarkAttribute trademarkAttr = GetCustomAttribute(typeof(AssemblyTrademarkAttribute)) as AssemblyTrademarkAttribute;
            if (trademarkAttr != null) _AssemblyTrademark = trademarkAttr.Trademark;

            AssemblyCultureAttribute cultureAttr = GetCustomAttribute(typeof(AssemblyCultureAttribute)) as AssemblyCultureAttribute;
            if (cultureAttr != null) _AssemblyCulture = cultureAttr.Culture;

            AssemblyVersionAttribute versionAttr = GetCustomAttribute(typeof(AssemblyVersionAttribute)) as AssemblyVersionAttribute;
            if (versionAttr != null) _AssemblyVersion = versionAttr.Version;

            _AssemblyFieldsValid = true;
        }

        /// <summary>
        /// Builds nine "Label: value" lines in fixed order; reading the properties runs
        /// CalculateAssemblyFields when its flag is false.
        /// </summary>
        private string[] GetAssemblyInfo() {
            string[] info = new string[9];
            info[0] = "Name: " + AssemblyName;
            info[1] = "Title: " + AssemblyTitle;
            info[2] = "Description: " + AssemblyDescription;
            info[3] = "Product: " + AssemblyProduct;
            info[4] = "Company: " + AssemblyCompany;
            info[5] = "Copyright: " + AssemblyCopyright;
            info[6] = "Trademark: " + AssemblyTrademark;
            info[7] = "Culture: " + AssemblyCulture;
            info[8] = "Version: " + AssemblyVersion;
            return info;
        }

        /// <summary>
        /// Registers each options page type in scan order; a failure is logged for that type and
        /// the loop carries on with the next.
        /// </summary>
        private void RegisterOptionsPages() {
            for (int i = 0; i < _OptionsPageTypes.Length; i++) {
                Type optionsPageType = _OptionsPageTypes[i];
                try {
                    SolriNex.Options.Register(optionsPageType);
                }
                catch (Exception ex) {
                    Log.SendException(string.Format("Exception raised while registering options page: {0}", optionsPageType.Name), ex);
                }
                Log.SendMsg(ImageType.OptionsPage, "Options page registered: {0}", optionsPageType.Name);
            }
        }

        /// <summary>
        /// Same per-type pattern as the options pages: an exception from one tool window is logged
        /// and does not stop the others.
        /// </summary>
        private void RegisterToolWindows() {
            for (int i = 0; i < _ToolWindowTypes.Length; i++) {
                Type toolWindowType = _ToolWindowTypes[i];
                try {
                    SolriNex.ToolWindows.Register(toolWindowType);
                }
                catch (Exception ex) {
                    Log.SendException(string.Format("Exception raised while registering tool window: {0}", toolWindowType.Name), ex);
                }
                Log.SendMsg(ImageType.ToolWindow, "Tool window registered: {0}", toolWindowType.Name);
            }
        }

        /// <summary>
        /// Creates one instance of each plug-in type through its parameterless constructor. A type
        /// whose construction throws is logged and left out, so _PlugIns can be shorter than
        /// _PlugInTypes, and the array is rebuilt on every call.
        /// </summary>
        private void RegisterPlugIns() {
            ArrayList plugInsArray = new ArrayList();
            for (int i = 0; i < _PlugInTypes.Length; i++) {
                Type plugInType = _PlugInTypes[i];
                try {
                    plugInsArray.Add(Activator.CreateInstance(plugInType) as IPlugIn);
                }
                catch (Exception ex) {
                    Log.SendException(string.Format("Exception raised while registering plug-in: {0}", plugInType.Name), ex);
                }
                Log.SendMsg(ImageType.PlugIn, "Plug-in registered: {0}", plugInType.Name);
            }
            _PlugIns = new IPlugIn[plugInsArray.Count];
            plugInsArray.CopyTo(_PlugIns);
        }

        /// <summary>
        /// Registers view panes with the same per-type error handling as the other kinds.
        /// </summary>
        private void RegisterViewPanes() {
            for (int i = 0; i < _ViewPaneTypes.Length; i++) {
                Type viewPaneType = _ViewPaneTypes[i];
                try {
                    SolriNex.ViewPane.Register(viewPaneType);
                }
                catch (Exception ex) {
                    Log.SendException(string.Format("Exception raised while registering ViewPane: {0}", viewPaneType.Name), ex);
                }
                Log.SendMsg(ImageType.ViewPane, "ViewPane registered: {0}", viewPaneType.Name);
            }
        }

        /// <summary>
        /// View panes, options pages and tool windows are registered before any plug-in instance is
        /// created.
        /// </summary>
        private void RegisterAll() {
            RegisterViewPanes();
            RegisterOptionsPages();
            RegisterToolWindows();
            RegisterPlugIns();
        }

        /// <summary>
        /// Adds this assembly to the loader's expired, future or evaluation list as a side effect,
        /// so each call adds it again. Expired and not-yet-available assemblies are not loadable;
        /// Indeterminate, InEvaluation and any other status are.
        /// </summary>
        private bool IsLoadablePlugIn() {
            switch (EvaluationStatus) {

                case EvaluationStatus.Expired:
                    _Loader.ExpiredAssemblies.Add(this);
                    return false;

                case EvaluationStatus.NotYetAvailable:
                    _Loader.FutureAssemblies.Add(this);
                    return false;

                case EvaluationStatus.Indeterminate:
                    break;

                case EvaluationStatus.InEvaluation:
                    _Loader.EvaluationAssemblies.Add(this);
                    break;

                default:
                    break;
            }
            return true;
        }

        private bool IsPlugIn() {
            // Only ProPlugIn and Source assembly types count as plug-ins; reading AssemblyType may
            // run CalculateZenmeRixAssemblyFields first.
            return ((AssemblyType == ZenmeRixAssemblyType.ProPlugIn) || (AssemblyType == ZenmeRixAssemblyType.Source));
        }

        /// <summary>
        /// Returns null unless the assembly is a signed plug-in and its file can be located; the
        /// module is then looked up by the located path.
        /// </summary>
        private ProductModule GetProductModule() {
            
            if (!ProductManager.IsSignedPlugIn(_Assembly)) return null;

            string path;
            if (!LoaderEngine.FindPlugIn(_FileName, out path)) return null;

            return ProductManager.GetProductModule(path);
        }

        private EvaluationStatus GetEvaluationStatus() {

            // A product module key plus a file found on disk lets the product manager decide.
            // Otherwise, an assembly with no ZenmeRix or SolriNex attribute is Indeterminate, and
            // the rest are judged by their start and expiration dates.
            string path;
            if (!String.IsNullOrEmpty(ProductModuleKey) &&
                (LoaderEngine.FindPlugIn(_FileName, out path)))
                return ProductManager.GetEvaluationStatus(path);

            if (!HasZenmeRixAssemblyAttribute)
                return EvaluationStatus.Indeterminate;

            return ProductManager.GetEvaluationStatus(StartDate, ExpirationDate);
        }

        /// <summary>
        /// Requires a loaded assembly. It scans all types once and puts each into at most one list,
        /// testing in the order tool window, options page, plug-in, view pane: a concrete type that
        /// passes both the tool window and plug-in tests ends up only among the tool windows.
        /// </summary>
        private void LoadTypes() {
            
            // Check assembly
            if (_Assembly == null) throw new InvalidOperationException("PlugInAssembly.LoadTypes called but Assembly was never loaded.");

            // Prepare
            HighResolutionTimer timer = new HighResolutionTimer();
            Log.BeginUpdate();
            Log.Enter("Loading types...");

            try {
                
                // Go
                timer.Start();
                
                // Create arrays
                ArrayList plugInsArray = new ArrayList();
                ArrayList optionsPageArray = new ArrayList();
                ArrayList toolWindowArray = new ArrayList();
                ArrayList viewPaneArray = new ArrayList();

                // Get types
                try {
                    // If GetTypes itself throws, all lists stay empty; a throw during
                    // classification keeps the types sorted so far.
                    Type[] types = _Assembly.GetTypes();
                    for (int i = 0; i < types.Length; i++) {
                        Type type = types[i];
                        if (IsToolWindowPlugIn(type))
                            toolWindowArray.Add(type);
                        else
                            if (IsOptionsPage(type))
                                optionsPageArray.Add(type);
                            else
                                if (IsStandardPlugIn(type))
                                    plugInsArray.Add(type);
                                else
                                    if (IsViewPane(type))
                                        viewPaneArray.Add(type);
                    }
                }
                catch (Exception ex) {
                    Log.SendException("Exception raised while loading types", ex);
                }

                // Collect types
                _PlugInTypes = ArrayListToTypeArray(plugInsArray);
                _OptionsPageTypes = ArrayListToTypeArray(optionsPageArray);
                _ToolWindowTypes = ArrayListToTypeArray(toolWindowArray);
                _ViewPaneTypes = ArrayListToTypeArray(viewPaneArray);

            }
            finally {
                
                // Stop timer
                timer.Stop();

                Log.Exit("Loading types... (Time: {0})", timer.Duration);
                Log.EndUpdate();
            }
        }

        /// <summary>
        /// Only assigns the field and notifies no one, which is why Load and Unload call the
        /// collection themselves.
        /// </summary>
        private void ChangeState(PlugInState newState) {
            _State = newState;
        }

        /// <summary>
        /// Loads and times the assembly without the load-ability, authorization and restriction
        /// steps that LoadAssembly performs; a load exception is logged and reported as FAILURE.
        /// </summary>
        private PlugInLoadResult TestLoad(string path, out Assembly loadedAssembly) {

            loadedAssembly = null;

            // Load assembly
            // *******************

            HighResolutionTimer timer = new HighResolutionTimer(true);

            try {
                loadedAssembly = Assembly.LoadFrom(path);
                return SUCCESS;
            }
            catch (Exception ex) {
                Log.SendException(string.Format("Exception occurred while attempting to load assembly at \"{0}\".", path), ex);
                return FAILURE;
            }
            finally {
                _LoadTime = timer.Stop();
                Log.SendMsg("Assembly load time: {0}", timer);
            }
        }

        /// <summary>
        /// Drops the demandables, detaches from the owning collection and marks the state Unloaded.
        /// Load uses it when the assembly is disabled, restricted outside collection loading, or
        /// not a plug-in.
        /// </summary>
        private void Clear() {

            // Kill all demandables
            DemandableItems.Clear();

            // Un-register
            if (_Collection != null) _Collection.Remove(this);

            // Update state
            ChangeState(PlugInState.Unloaded);
        }

        /// <summary>
        /// Returns SUCCESS, FAILURE or UNAUTHORIZED. An UnderDevelopment load ability fails before
        /// the file is opened; when the loader accepts authorized plug-ins only, a missing
        /// ZenmeRixAuthorizedAssemblyAttribute counts the same as NotAuthorized.
        /// </summary>
        private PlugInLoadResult LoadAssembly(string path, out Assembly loadedAssembly) {

            loadedAssembly = null;

            // Check Load Ability
            if (LoadAbility == LoadAbilityType.UnderDevelopment) {
                Log.SendWarning("Attempted to load \"{0}\" but it is Under Development.", _Name);
                return FAILURE;
            }

            // Load assembly
            // *******************

            HighResolutionTimer timer = new HighResolutionTimer(true);

            try {

                loadedAssembly = Assembly.LoadFrom(path);

                if(_Loader.LoadDXPlugInsOnly){
                    object temp = GetCustomAttribute(loadedAssembly, typeof(ZenmeRixAuthorizedAssemblyAttribute));
                    ZenmeRixAuthorizedAssemblyAttribute attribute = temp as ZenmeRixAuthorizedAssemblyAttribute;
                    if(attribute == null || attribute.Authorization == LoadAuthorization.NotAuthorized ){
                        Log.SendWarning("Attempted to load \"{0}\" but it is not authorized.", _Name);
                        return UNAUTHORIZED;
                    }
                }

                // RetrieveRestrictions reads the field _Assembly. It is already assigned at this
                // point only because both callers pass _Assembly itself as the out argument.
                RetrieveRestrictions();
                return SUCCESS;
            }
            catch (Exception ex) {
                Log.SendException(string.Format("Exception occurred while attempting to load assembly at \"{0}\".", path), ex);
                return FAILURE;
            }
            finally {
                // Runs on every outcome, so LoadTime also records failed and unauthorized
                // attempts.
                _LoadTime = timer.Stop();
                Log.SendMsg("Assembly load time: {0}", timer);
            }
        }

        /// <summary>
        /// Takes the first version restriction and every product restriction; _HasRestrictions is
        /// true when either kind exists.
        /// </summary>
        private void RetrieveRestrictions() {
            _VersionRestriction = GetCustomAttribute(typeof(VisualStudioVersionRestrictionAttribute)) as VisualStudioVersionRestrictionAttribute;
            _ProductRestrictions = GetCustomAttributes(typeof(ZenmeRixProductRestrictionAttribute)) as ZenmeRixProductRestrictionAttribute[];
            _HasRestrictions = _VersionRestriction != null || (_ProductRestrictions != null && _ProductRestrictions.Length > 0);
        }

        private bool IsEnabledAssembly(string path) {
            // The product manager decides from both the loaded assembly and its located path.
            return ProductManager.CanLoadPlugIn(_Assembly, path);
        }

        /// <summary>
        /// Demandables are not registered when the name is already in the collection, the file has
        /// changed since it was profiled, or the load ability is UnderDevelopment. Otherwise
        /// IsLoadablePlugIn decides, and it also adds the assembly to the loader's status lists.
        /// </summary>
        private void DefineRegisterDemandablesValue(bool inCollection) {
            
            _RegisterDemandables = true;
            if ((inCollection) || AssemblyChanged || (LoadAbility == LoadAbilityType.UnderDevelopment)) {
                _RegisterDemandables = false;
                return;
            }
            
            _RegisterDemandables = IsLoadablePlugIn();
        }
 
        /// <summary>
        /// Fills in only what the stored options lack: the load type from DefaultLoadType, and both
        /// the current and the after-restart ability from the attribute value.
        /// </summary>
        private void CorrectLoadOptionsIfNeeded() {
            if (!LoadOptions.LoadTypeValid) LoadOptions.LoadType = DefaultLoadType;
            if (!LoadOptions.LoadAbilityValid) {
                LoadOptions.LoadAbility = _AtrLoadAbility;
                LoadOptions.LoadAbilityAfterRestart = _AtrLoadAbility;
            }
            
        }

        /// <summary>
        /// Runs after the demandables are read from the profile. Only load-triggering
        /// event-listener items are handed to the loader, and only when the file exists and
        /// demandables are to be registered.
        /// </summary>
        private void SetEventListener() {
            _ExistOnStartUp = ExistsOnDisk;
            if (_ExistOnStartUp && _RegisterDemandables) {
                foreach (DemandableItem item in DemandableItems[DemandType.EventListener]) {
                    if (item.TriggersLoad)  _Loader.AddEventListener(item, this);
                }
            }
        }

        // suppose the file name is path-like à la "Dx\aa\a.dll"
        // it is returns "a" 
        private void SetShortFileName(string fileName) {
            _ShortFileName = Path.GetFileNameWithoutExtension(fileName);
        }

        //- IPlugInAssembly implementation ----------------------------------------------

        IDemandableItemTable IPlugInAssembly.DemandableItems { get { return DemandableItems; } }

        //- internal properties and methods ---------------------------------------------

        internal string ProductModuleKey {
            get {
                // Once an assembly is loaded, the key is recomputed from it on every read and
                // cached, replacing any profile value; before that, the profile value is returned.
                if (Assembly != null) _ProductModuleKey = ProductManager.GetProductModuleKey(Assembly);
                return _ProductModuleKey;
            }
            set { _ProductModuleKey = value; }
        }

        private bool HasZenmeRixAssemblyAttribute {
            get {
                // Without an assembly, the value restored from the profile is returned; with one,
                // it is recomputed from the attributes and cached for later profile writes.
                if (_Assembly == null) return _HasZenmeRixAssemblyAttribute;
                _HasZenmeRixAssemblyAttribute = (_Assembly.IsDefined(typeof(ZenmeRixAssemblyAttribute), false)
                    || _Assembly.IsDefined(typeof(SolriNexAssemblyAttribute), false));
                return _HasZenmeRixAssemblyAttribute;
            }
        }

        private bool CalculateZenmeRixFieldsNeeded {
            // Fields need computing when they were never computed, or when they came from a
            // profile and an assembly has since been loaded. After LoadFromXml, for example, the
            // profile values serve until Load assigns _Assembly, and the next property read then
            // recomputes them from the attributes.
            get { return !_ZenmeRixAssemblyFieldsValid || (!_CalculatedAfterLoad && (_Assembly != null)); }
        }

        protected internal virtual void SetCollection(PlugInAssemblyCollection collection) {
            _Collection = collection;
        }

        internal void SetProfileOnLoad(bool value) {
            _ProfileOnLoad = value;
        }

        /// <summary>
        /// Copies the after-restart ability from another instance and rereads the stored load type;
        /// returns true when either one changed. A switch to Never also marks the entry as fresh in
        /// the collection.
        /// </summary>
        internal bool ReLoadSomeOptions(PlugInAssembly assembly) {
            bool changed = false;

            if (assembly.LoadAbilityAfterRestart != LoadAbilityAfterRestart) {
                LoadAbilityAfterRestart = assembly.LoadAbilityAfterRestart;
                changed = true;
            }
            PlugInLoadType newLoadType = LoadOptions.ReadLoadType();
            if (LoadType != newLoadType) {
                LoadType = newLoadType;
                if (newLoadType == PlugInLoadType.Never) _FreshInCollection = true;
                changed = true;
            }

            return changed;
        }

        internal bool RegisterDemandableProxy {
            get {
                // Computed on first read and cached, so later changes to load ability, the file or
                // restrictions do not change the answer. All five conditions must hold.
                if (!_RegisterProxyKnown) {
                    _RegisterDemandableProxy = LoadAbility == LoadAbilityType.Normal
                                       && RegisterDemandables
                                       && ExistsOnDisk
                                       && !AssemblyChanged
                                       && !HasRestrictions;
                    _RegisterProxyKnown = true;
                }
                return _RegisterDemandableProxy;
            }
        }

        internal bool FreshInCollection {
            get { return _FreshInCollection; }
            set { _FreshInCollection = value; }
        }

        internal bool ExistOnStartUp {
            get { return _ExistOnStartUp; }
        }

        internal string ShortFileName {
            get { return _ShortFileName; }
        }

        //- public methods --------------------------------------------------------------

        public PlugInLoadResult Load() {

            // Check state
            if (Loaded) {
                // A second Load on a loaded or loading instance returns a status instead of
                // starting over, so callers must check the result.
                Log.SendWarning("Attempted to load \"{0}\" but it is already loaded.",_Name);
                return ALREADY_LOADED;
            }
            if (Loading) {
                Log.SendWarning("Attempted to load \"{0}\" but it is already loading.", _Name);
                return ALREADY_LOADING;
            }

            // Marks this as the loader's current assembly for the whole attempt; the outer finally
            // clears the mark on every exit, including the early returns below.
            _Loader.SetLoadedAssembly(this);

            // Change state to loading.
            // ************************
            ChangeState(PlugInState.Loading);

            try {

                // Locate plugin

                string path;
                // The file is located again on each attempt; a missing file leaves the state
                // Unloaded and returns DOES_NOT_EXIST.
                if (!LoaderEngine.FindPlugIn(_FileName, out path)) {
                    Log.SendWarning("Cannot load \"{0}\" because it could not be found.",_FileName );
                    ChangeState(PlugInState.Unloaded);
                    return DOES_NOT_EXIST;
                }

                // The idle timer stays disabled for the rest of the attempt, and the inner finally
                // resumes it on every return path.
                SolriNex.DisableIdleTimer();
                try {

                    // Load assembly, if needed
                    // ************************

                    if (_Assembly == null) {
                        // Only the first Load reads the file. After Unload, _Assembly is kept and
                        // this step is skipped.
                        PlugInLoadResult result = LoadAssembly(path, out _Assembly);
                        if (result != SUCCESS) {
                            ChangeState(PlugInState.Unloaded);
                            return result;
                        }
                    }

                    // Check whether enabled
                    // *********************

                    if (IsEnabledAssembly(path) == false) {
                        
                        // Unregister
                        Clear();
                        return FAILURE;
                    }

                    // Check whether restricted
                    // ************************
                    if (_Loader._LoadingCollection) {
                        // While the loader is loading its collection, a restricted assembly stays
                        // in the collection as Unloaded and reports success with the restricted
                        // flag. At other times it is removed through Clear and reports failure
                        // with the flag; during collection loading, IsRestricted is evaluated only
                        // when HasRestrictions is true.
                        if (HasRestrictions && IsRestricted) {
                            ChangeState(PlugInState.Unloaded);
                            return SUCCESS_HAS_RESTRICTIONS;
                        }
                    } else if (IsRestricted) {
                        Clear();
                        return FAILURE_HAS_RESTRICTIONS;
                    }

                    // Profile, if needed
                    // ******************

                    if (AssemblyChanged) _ProfileOnLoad = true;

                    // Profiling captures the file's time and size, invalidates every metadata
                    // cache and clears the demandables, so later reads are taken from the live
                    // assembly.
                    if (_ProfileOnLoad) {
                        FileInfo info = new FileInfo(path);
                        _FileLastWriteTime = info.LastWriteTime;
                        _FileSize = info.Length;
                        _ZenmeRixAssemblyFieldsValid = false;
                        _AssemblyFieldsValid = false;
                        _EvaluationStatusValid = false;
                        DemandableItems.Clear();
                    }

                    // Check plug-in status
                    // ********************

                    if (!IsPlugIn()) {
                        // IsPlugIn reads AssemblyType, which is recomputed from the loaded
                        // assembly whenever the cached values came from a profile or were
                        // invalidated just above.
                        Clear();
                        return INVALID_PLUGIN;
                    }

                    // Process options
                    // ***************
                    if (IsLoadablePlugIn()) {
                        // Expired and not-yet-available assemblies still reach Loaded, but without
                        // any types being scanned or registered.
                        if (_ProfileOnLoad) _Loader.SetProfilingAssembly(this);
                        try {
                            LoadTypes();
                            RegisterAll();
                        }
                        finally {
                            // The profiling mark is cleared even when scanning or registration
                            // throws.
                            if (_ProfileOnLoad) _Loader.SetProfilingAssembly(null);
                        }
                    }

                    // Done
                    // ****

                    ChangeState(PlugInState.Loaded);

                    // Notify collection
                    if (_Collection != null) _Collection.PlugInLoaded();

                    // Load options are corrected after the state becomes Loaded, when
                    // DefaultLoadType can be taken from the loaded assembly's attributes.
                    CorrectLoadOptionsIfNeeded();

                    return SUCCESS;
                }
                finally {
                    SolriNex.ResumeIdleTimer();
                }
            }
            //- Update the PlugIn's state and re-throw any unhandled exceptions.
            catch (Exception ex) {
                // Any unexpected exception leaves the state Unloaded before it propagates; the
                // outer finally still clears the loader's current assembly.
                ChangeState(PlugInState.Unloaded);
                throw ex;
            }
            finally { _Loader.SetLoadedAssembly(null); }
        }

        public PlugInLoadResult ForceAssemblyLoad(){

            // Loads only the assembly. It does not change state, check enablement or restrictions,
            // scan types or register anything, and it returns SUCCESS at once when an assembly is
            // already present.
            if( Assembly != null) {
                return SUCCESS;
            }

            // Locate plugin
            string path;
            if (!LoaderEngine.FindPlugIn(_FileName, out path)) {
                Log.SendWarning("Cannot load \"{0}\" because it could not be found.",_FileName );
                return DOES_NOT_EXIST;
            }
            
            // Goes through LoadAssembly, so the UnderDevelopment and authorization checks still
            // apply and the restriction attributes are read.
            return LoadAssembly(path, out _Assembly);
        }

        public void Unload() {

            int i;
            IPlugIn plugIn;

            // Check State
            if (Unloading) {
                Log.SendWarning("Attempted to unload \"{0}\" but it is already unloading.", _Name);
                return;
            }
            // Unloading an instance that is not Loaded, including one that is still Loading, does
            // nothing.
            if (!Loaded) return;
            ChangeState(PlugInState.Unloading);

            // Unload Plug-ins
            for (i = _PlugIns.Length - 1; i >= 0; i--) {
                // Instances are taken in reverse creation order. Each is disposed first when it
                // implements IDisposable, then finalized; an exception is logged and the loop
                // moves on, so one failing plug-in does not stop the rest.
                try {
                    plugIn = _PlugIns[i];
                    if (plugIn is IDisposable) (plugIn as IDisposable).Dispose();
                    plugIn.FinalizePlugIn();
                }
                catch (Exception ex) {
                    Log.SendException(string.Format("Problem finalizing plug-in: {0}", _Name), ex);
                }
            }
            // Only the instance array is emptied. _Assembly is kept, so a later Load skips
            // LoadAssembly and rescans types from the same assembly.
            _PlugIns = new IPlugIn[0];
            ChangeState(PlugInState.Unloaded);
            if (_Collection != null) _Collection.PlugInUnloaded();
        }

        public Type GetType(string typeName) {
            
            // Make sure assembly is loaded
            if (!Loaded) {
                // Loads on demand. Any result other than plain SUCCESS gives null, including
                // SUCCESS_HAS_RESTRICTIONS and ALREADY_LOADING.
                PlugInLoadResult result = Load();
                if (result != SUCCESS) return null;
            }

            // Get type from assembly
            try {
                // Assembly.GetType returns null for an unknown name; exceptions it does raise are
                // logged and also turned into null.
                return _Assembly.GetType(typeName);
            }
            catch (Exception ex) {
                Log.SendException(string.Format("Exception raised while getting type, '{0}', from assembly, '{1}'", typeName, _Assembly.FullName), ex);
                return null;
            }
        }

        public override string ToString() {
            // Gives the same text as the short file name, for example "a" for "Dx\aa\a.dll".
            return Path.GetFileNameWithoutExtension(_FileName);
        }

        //- public properties -----------------------------------------------------------

        public bool RegisterDemandables {
            get { return _RegisterDemandables; }
            set { _RegisterDemandables = value; }
        }

        public Assembly Assembly { get { return _Assembly; } }

        public Type[] PlugInTypes { get { return _PlugInTypes; } }

        public Type[] OptionsPageTypes { get { return _OptionsPageTypes; } }

        public Type[] ToolWindowTypes { get { return _ToolWindowTypes; } }

        public IPlugIn[] PlugIns { get { return _PlugIns; } }

        public Type[] ViewPaneTypes { get { return _ViewPaneTypes; } }

        /// <summary>
        /// Reflects _ProfileOnLoad, which file-name construction, a changed file, or a failed
        /// profile read sets to true.
        /// </summary>
        public bool NeedsProfiling { get { return _ProfileOnLoad; } }

        public DemandableItemTable DemandableItems {
            get {
                // Created on first access with this instance as owner, so Clear and profile
                // loading can always call into it.
                if (_DemandableItems == null) _DemandableItems = new DemandableItemTable(this);
                return _DemandableItems;
            }
        }

        public bool HasRestrictions { get { return _HasRestrictions; } }

        /// <summary>
        /// Reads the attributes gathered by RetrieveRestrictions, so an instance restored from a
        /// profile but not loaded yet has none and reports unrestricted, even when HasRestrictions
        /// is true.
        /// </summary>
        public bool IsRestricted {
            get {
                // Version restrictions
                if (_VersionRestriction != null && _VersionRestriction.IsRestricted()) return true;

                // Product restrictions
                if (_ProductRestrictions != null && _ProductRestrictions.Length > 0) {
                    // ExceptInstalled restrictions collect the product IDs they restrict. The
                    // assembly is restricted only if every installed product other than ZenmeRix is
                    // in that list. Any other restriction type restricts as soon as it matches.
                    ArrayList productIds = new ArrayList();
                    for (int i = 0; i < _ProductRestrictions.Length; i++) {
                        ZenmeRixProductRestrictionAttribute attribute = _ProductRestrictions[i];
                        if (attribute.RestrictionType == RestrictionType.ExceptInstalled) {
                            if (attribute.IsRestricted()) {
                                productIds.Add(attribute.ProductID);
                            }
                        }
                        else {
                            if (attribute.IsRestricted()) return true;
                        }
                    }
                    // Without ExceptInstalled matches there is nothing to compare with installed
                    // products.
                    if (productIds.Count == 0) return false;

                    bool exists = false;
                    // Example: the installed products are ZenmeRix, A and B, and ExceptInstalled
                    // attributes for A and B both report restricted. productIds then holds A and
                    // B, no other product is found, and the assembly is restricted. If product C
                    // is also installed, it is missing from the list and the assembly is not
                    // restricted.
                    foreach (ZenmeRixProduct product in ProductManager.Products) {
                        if (product.ID == ProductIds.ZenmeRix) continue;
                        if (!productIds.Contains(product.ID)) {
                            exists = true;
                            break;
                        }
                    }
                    if (!exists) return true;
                }
                return false;
            }
        }

        public bool AssemblyChanged {
            get {
                string fullPath;
                // A file that cannot be found counts as unchanged.
                if (!LoaderEngine.FindPlugIn(_FileName, out fullPath)) return false;
                FileInfo info = new FileInfo(fullPath);
                // Times are compared by their default text form, so differences that form does not
                // show, such as fractions of a second, are ignored, and a size difference alone
                // also counts. Before any profiling, the captured values are defaults, so an
                // existing file reads as changed.
                return ((_FileLastWriteTime.ToString() != info.LastWriteTime.ToString()) || (_FileSize != info.Length));
            }
        }

        public bool ExistsOnDisk {
            get {
                string fullPath;
                // The file is searched for on every read; nothing is cached.
                return LoaderEngine.FindPlugIn(_FileName, out fullPath);
            }
        }

        public PlugInLoadType LoadType {
            // Stored in LoadOptions, so reads and writes go to the persisted options rather than
            // to a field here.
            get { return LoadOptions.LoadType; }
            set { LoadOptions.LoadType = value; }
        }

        public PlugInLoadType DefaultLoadType {
            get {
                // May compute all ZenmeRix fields first, which also maps an External default to
                // Annoying.
                if (CalculateZenmeRixFieldsNeeded)
                    CalculateZenmeRixAssemblyFields();
                return _DefaultLoadType;
            }
        }

        public LoadAbilityType LoadAbility {
            get { return LoadOptions.LoadAbility; }
            set { LoadOptions.LoadAbility = value; }
        }

        public LoadAbilityType LoadAbilityAfterRestart {
            get { return LoadOptions.LoadAbilityAfterRestart; }
            set { LoadOptions.LoadAbilityAfterRestart = value; }
        }

        /// <summary>
        /// The four state tests each compare against a single value, so at most one of them is true
        /// at a time.
        /// </summary>
        public bool Loaded { get { return _State == PlugInState.Loaded; } }

        public bool Loading { get { return _State == PlugInState.Loading; } }

        public bool Unloaded { get { return _State == PlugInState.Unloaded; } }

        public bool Unloading { get { return _State == PlugInState.Unloading; } }

        public PlugInState State { get { return _State; } }

        public string FileName { get { return _FileName; } }

        internal PlugInLoadOptions LoadOptions {
            get {
                // Created on first access with this instance as owner; LoadFromXml and StoreToXml
                // both go through it.
                if (_LoadOptions == null) _LoadOptions = new PlugInLoadOptions(this);
                return _LoadOptions;
            }
            set {
                _LoadOptions = value;
            }
        }

        public EvaluationStatus EvaluationStatus {
            get {
                // Without an assembly, the status is recomputed on every read, so the answer can
                // change once Load assigns _Assembly; after that it is cached until Load's
                // profiling step invalidates it.
                if (!_EvaluationStatusValid) {
                    _EvaluationStatus = GetEvaluationStatus();
                    // If assembly is null, the evaluation status is not valid
                    _EvaluationStatusValid = (_Assembly != null);
                }
                return _EvaluationStatus;
            }
        }

        public string Name {
            get {
                // Each ZenmeRix property below runs the same check, so reading any one of them can
                // recompute all of those fields together.
                if (CalculateZenmeRixFieldsNeeded)
                    CalculateZenmeRixAssemblyFields();
                return _Name;
            }
        }

        public string UpdateLinkText {
            get {
                if (CalculateZenmeRixFieldsNeeded)
                    CalculateZenmeRixAssemblyFields();
                return _UpdateLinkText;
            }
        }

        public string UpdateLinkURL {
            get {
                if (CalculateZenmeRixFieldsNeeded)
                    CalculateZenmeRixAssemblyFields();
                return _UpdateLinkURL;
            }
        }

        public ZenmeRixAssemblyType AssemblyType {
            get {
                if (CalculateZenmeRixFieldsNeeded)
                    CalculateZenmeRixAssemblyFields();
                return _AssemblyType;
            }
        }

        public DateTime StartDate {
            get {
                if (CalculateZenmeRixFieldsNeeded)
                    CalculateZenmeRixAssemblyFields();
                return _StartDate;
            }
        }

        public DateTime ExpirationDate {
            get {
                if (CalculateZenmeRixFieldsNeeded)
                    CalculateZenmeRixAssemblyFields();
                return _ExpirationDate;
            }
        }

        public PlugInLoadType ActiveLoadType {
            get {
                PlugInLoadType result = LoadType;
                // An External load type defers to the default. The field is read directly, without
                // the recomputation DefaultLoadType performs, and an External default is turned
                // into Annoying on the spot, so a stored External with an External default gives
                // Annoying.
                if (result == PlugInLoadType.External) {
                    if (_DefaultLoadType == PlugInLoadType.External) _DefaultLoadType = PlugInLoadType.Annoying;
                    return _DefaultLoadType;
                }
                else
                    return result;
            }
        }

        /// <summary>
        /// While the flag is false, each assembly attribute property runs CalculateAssemblyFields,
        /// which fills all of them at once.
        /// </summary>
        public string AssemblyName { get { if (!_AssemblyFieldsValid) CalculateAssemblyFields(); return _AssemblyName; } }

        public string AssemblyTitle { get { if (!_AssemblyFieldsValid) CalculateAssemblyFields(); return _AssemblyTitle; } }

        public string AssemblyDescription { get { if (!_AssemblyFieldsValid) CalculateAssemblyFields(); return _AssemblyDescription; } }

        public string AssemblyProduct { get { if (!_AssemblyFieldsValid) CalculateAssemblyFields(); return _AssemblyProduct; } }

        public string AssemblyCompany { get { if (!_AssemblyFieldsValid) CalculateAssemblyFields(); return _AssemblyCompany; } }

        public string AssemblyCopyright { get { if (!_AssemblyFieldsValid) CalculateAssemblyFields(); return _AssemblyCopyright; } }

        public string AssemblyTrademark { get { if (!_AssemblyFieldsValid) CalculateAssemblyFields(); return _AssemblyTrademark; } }

        public string AssemblyCulture { get { if (!_AssemblyFieldsValid) CalculateAssemblyFields(); return _AssemblyCulture; } }

        public string AssemblyVersion { get { if (!_AssemblyFieldsValid) CalculateAssemblyFields(); return _AssemblyVersion; } }

        public double LoadTime { get { return _LoadTime; } }

        public DateTime FileLastWriteTime { get { return _FileLastWriteTime; } }

        public long FileSize { get { return _FileSize; } }

        //- public methods --------------------------------------------------------------

        public void StoreToXml(XmlWriter writer, string version) {

            // Check argument
            if (writer == null) throw new ArgumentNullException("writer");

            // Dates are written with the en-US full date-time pattern, so LoadFromXml can parse
            // them back with ParseExact whatever the user's culture is; that pattern keeps whole
            // seconds only.
            CultureInfo ciEnUS = new CultureInfo("en-US", false);

            // The order of elements here is the order in which LoadFromXml reads them, so adding
            // or moving an element needs the same change there. Many values are read through
            // properties, which can compute them from the loaded assembly first.
            writer.WriteStartElement("plugin");
            writer.WriteElementString("file_name", _FileName);
            writer.WriteElementString("last_write_time", _FileLastWriteTime.ToString(ciEnUS.DateTimeFormat.FullDateTimePattern, ciEnUS));
            writer.WriteElementString("load_time", _LoadTime.ToString());
            writer.WriteElementString("file_size", Convert.ToString(_FileSize));
            writer.WriteElementString("name", Name);
            writer.WriteElementString("update_link_text", UpdateLinkText);
            writer.WriteElementString("update_link_url", UpdateLinkURL);
            writer.WriteElementString("assembly_type", AssemblyType.ToString());
            writer.WriteElementString("default_load_type", DefaultLoadType.ToString());
            writer.WriteElementString("assembly_name", _AssemblyName);
            writer.WriteElementString("assembly_title", AssemblyTitle);
            writer.WriteElementString("assembly_description", AssemblyDescription);
            writer.WriteElementString("assembly_product", AssemblyProduct);
            writer.WriteElementString("assembly_company", AssemblyCompany);
            writer.WriteElementString("assembly_copyright", AssemblyCopyright);
            writer.WriteElementString("assembly_trademark", AssemblyTrademark);
            writer.WriteElementString("assembly_culture", AssemblyCulture);
            writer.WriteElementString("assembly_version", AssemblyVersion);
            writer.WriteElementString("has_restrictions", Convert.ToString(_HasRestrictions));
            writer.WriteElementString("product_module_key", ProductModuleKey);
            writer.WriteElementString("has_zenmerix_attribute", Convert.ToString(HasZenmeRixAssemblyAttribute));
            // Demandable items are nested inside the plugin element, after the fixed fields.
            DemandableItems.StoreToXml(writer, version);
            writer.WriteEndElement();

            // Load options are persisted through PlugInLoadOptions, apart from this XML stream.
            LoadOptions.Save();
        }

        public void StoreToXml(XmlWriter writer) {
            // Uses "1.82" as the profile version, the same default as the one-argument
            // LoadFromXml.
            StoreToXml(writer, "1.82");
        }

        /// <summary>
        /// Start and expiration dates are not stored in the profile. They come from the product
        /// module when the profile has a module key, the file is found and the module expires;
        /// otherwise they keep their current values.
        /// </summary>
        private void LoadEvalDates() {
            string path;
            if (String.IsNullOrEmpty(_ProductModuleKey))
                return;
            if (!LoaderEngine.FindPlugIn(_FileName, out path))
                return;
            ProductModule module = ProductManager.GetProductModule(path);
            if (module == null || !module.Expires)
                return;
            _StartDate = module.StartDate;
            _ExpirationDate = module.ExpirationDate;
        }

        public void LoadFromXml(XmlReader reader, string version, PlugInAssemblyCollection ownerCollection) {

            // Check argument
            if (reader == null) throw new ArgumentNullException("reader");

            // Any read failure is logged and absorbed. The catch invalidates every cache, clears
            // the demandables and marks the instance for profiling, so the next Load rebuilds
            // everything from the file; the reader is left wherever the failure happened.
            try {
                CultureInfo ciEnUS = new CultureInfo("en-US", false);

                reader.ReadStartElement("plugin");
                _FileName = reader.ReadElementString("file_name");
                SetShortFileName(_FileName);
                // Parsed with the same en-US full pattern that StoreToXml writes, so the text must
                // match it exactly.
                _FileLastWriteTime = DateTime.ParseExact(reader.ReadElementString("last_write_time"), ciEnUS.DateTimeFormat.FullDateTimePattern, ciEnUS);
                _LoadTime = double.Parse(reader.ReadElementString("load_time"));
                _FileSize = Convert.ToInt64(reader.ReadElementString("file_size"));
                _Name = reader.ReadElementString("name");
                _UpdateLinkText = reader.ReadElementString("update_link_text");
                _UpdateLinkURL = reader.ReadElementString("update_link_url");
                _AssemblyType = (ZenmeRixAssemblyType)Enum.Parse(typeof(ZenmeRixAssemblyType), reader.ReadElementString("assembly_type"), true);
                _DefaultLoadType = (PlugInLoadType)Enum.Parse(typeof(PlugInLoadType), reader.ReadElementString("default_load_type"), true);
                _AssemblyName = reader.ReadElementString("assembly_name");
                _AssemblyTitle = reader.ReadElementString("assembly_title");
                _AssemblyDescription = reader.ReadElementString("assembly_description");
                _AssemblyProduct = reader.ReadElementString("assembly_product");
                _AssemblyCompany = reader.ReadElementString("assembly_company");
                _AssemblyCopyright = reader.ReadElementString("assembly_copyright");
                _AssemblyTrademark = reader.ReadElementString("assembly_trademark");
                _AssemblyCulture = reader.ReadElementString("assembly_culture");
                _AssemblyVersion = reader.ReadElementString("assembly_version");
                _HasRestrictions = Convert.ToBoolean(reader.ReadElementString("has_restrictions"));
                _ProductModuleKey = reader.ReadElementString("product_module_key");
                _HasZenmeRixAssemblyAttribute = Convert.ToBoolean(reader.ReadElementString("has_zenmerix_attribute"));
                // Runs after product_module_key is read, because it depends on that field.
                LoadEvalDates();
                // Done
                _ZenmeRixAssemblyFieldsValid = true;
                // With both caches marked valid, the properties serve these profile values until
                // an assembly is loaded; _CalculatedAfterLoad stays false, so the ZenmeRix fields
                // are recomputed after a load.
                _AssemblyFieldsValid = true;

                // Options are read before LoadAbility is changed below.
                LoadOptions.Load();

                //as long as _LoadAbility isn't read, read LoadAbilityAfterRestart
                bool containsName = ownerCollection.ContainsName(_Name);
                // When the owning collection has no entry with this name, the ability chosen for
                // after a restart becomes current; an existing entry keeps its stored ability.
                // ownerCollection must not be null here.
                if (!containsName) LoadAbility = LoadAbilityAfterRestart;


                // Misc
                DefineRegisterDemandablesValue(containsName);

                // Demandable items follow the fixed elements inside the plugin element, so they
                // must be read after has_zenmerix_attribute and before ReadEndElement.
                DemandableItems.LoadFromXml(reader, version);
                reader.ReadEndElement();

                //- event listeners
                SetEventListener();

            }
            catch (Exception ex) {
                Log.SendException(string.Format("Could not load {0} from plug-in profile", _FileName), ex);
                _ZenmeRixAssemblyFieldsValid = false;
                _AssemblyFieldsValid = false;
                _EvaluationStatusValid = false;
                DemandableItems.Clear();
                _ProfileOnLoad = true;
            }
        }

        public void LoadFromXml(XmlReader reader) {
            // Uses the collection set through SetCollection as owner, with the default version
            // "1.82".
            LoadFromXml(reader, "1.82", _Collection);
        }
    }
}
