/*
 * Reads Basic project settings from the EnvDTE automation model into a ProjectElement. LoadProject
 * lets the base loader build the element (through CreateProject, which returns a VBProjectElement)
 * and then calls ReloadOptions to copy Option Strict and Option Infer. ReadDefines builds the
 * conditional compilation symbols in two passes. First come built-in symbols taken from
 * configuration and project properties: DEBUG, TRACE, PLATFORM, CONFIG, _MyType, TARGET and
 * VBC_VER. Then each name=value entry of DefineConstants is evaluated by the preprocessor against
 * the symbols gathered so far, with later entries replacing earlier ones. IsEqualsValues compares
 * two define values by their runtime type.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.StructuralParser.Language.Preprocessing;
using VSLangProj;

namespace RalsaBex
{
    public class VBProjectLoader : ProjectLoaderBase
    {
        /// <summary>
        /// Never assigned in this class, so it keeps the enum's default value; it is returned
        /// whenever Option Infer cannot be read.
        /// </summary>
        OptionInfer _DefaultOptionInfer;
        /// <summary>
        /// Used with a split count of 2, so only the first '=' in a define separates the name from
        /// the value.
        /// </summary>
        char[] _ValueSeparator = { '=' };

        public override ProjectElement LoadProject(EnvDTE.Project project)
        {
            ProjectElement prj = base.LoadProject(project);
            if (prj == null)
                return null;
            // Options are applied only when the base load succeeded.
            ReloadOptions(prj, project);
            return prj;
        }
        public override void ReloadOptions(ProjectElement prj, EnvDTE.Project project)
        {
            if (project == null || prj == null) 
                return;
            EnvDTE.Properties props = project.Properties;
            EnvDTE.Property p = props.Item("OptionStrict");
            prjOptionStrict propertyStrict = (prjOptionStrict)p.Value;
            // Any value other than On or Off leaves prj.OptionStrict as it was, which is Off for a
            // new VBProjectElement.
            switch (propertyStrict)
            {
                case prjOptionStrict.prjOptionStrictOn:
                    prj.OptionStrict = OptionStrict.On;
                    break;
                case prjOptionStrict.prjOptionStrictOff:
                    prj.OptionStrict = OptionStrict.Off;
                    break;
            }
            prj.OptionInfer = GetOptionInfer(props);
        }
        private OptionInfer GetOptionInfer(EnvDTE.Properties props)
        {
            if (props == null)
                return _DefaultOptionInfer;
            try
            {
                EnvDTE.Property p = props.Item("OptionInfer");
                if (p == null)
                    return _DefaultOptionInfer;
                object val = p.Value;
                if (val == null)
                    return _DefaultOptionInfer;
                // A bool or the string "True"/"False" converts; any value ToBoolean rejects
                // throws, and the catch returns the default.
                bool onOff = System.Convert.ToBoolean(val);//On, Off
                if (onOff)
                    return OptionInfer.On;
                return OptionInfer.Off;
            }
            catch
            {
                // Any failure in the property lookup or the conversion falls back to the default
                // instead of propagating.
                return _DefaultOptionInfer;
            }
        }
        protected override ProjectElement CreateProject(string name)
        {
            return new VBProjectElement(name);
        }
        protected override Dictionary<string, object> ReadDefines(EnvDTE.Project project)
        {
            if (project == null)
                return null;
            EnvDTE.Configuration dteConfiguration = GetConfiguration(project);
            // A null project gives null, but a project without a configuration gives an empty
            // dictionary.
            if (dteConfiguration == null)
                return new Dictionary<string, object>();
            // Built-in symbols go in first, so DefineConstants entries can refer to them and
            // override them.
            Dictionary<string, object> result = GetProjectCondCompSymbols(dteConfiguration, project);
            string str = dteConfiguration.Properties.Item("DefineConstants").Value as string;
            if (!string.IsNullOrEmpty(str))
            {              
                // Entries are split by the inherited Separator and trimmed before parsing;
                // GetDefines updates this same dictionary and returns it.
                string[] consts = str.Split(Separator);
                consts = TrimAll(consts);
                result = GetDefines(consts, result);
            }
            return result;
        }
        protected override bool IsEqualsValues(object prevValue, object currentValue)
        {
            // A null on either side counts as unequal, even when both values are null.
            if (prevValue == null || currentValue == null)
                return false;
            try
            {
                // Only same-type pairs are compared; a mixed pair such as a bool and a string
                // returns false.
                if (prevValue is bool && currentValue is bool)
                    return (bool)prevValue == (bool)currentValue;
                if (prevValue is string && currentValue is string)
                    return (string)prevValue == (string)currentValue;
                if (prevValue is Nothing && currentValue is Nothing)
                    return true;
                if (prevValue is Number && currentValue is Number)
                    return ((Number)prevValue).IsEqualTo((Number)currentValue);
            }
            catch
            {
                return false;
            }
            return false;
        }

        private Dictionary<string, object> GetProjectCondCompSymbols(EnvDTE.Configuration dteConfiguration, EnvDTE.Project project)
        {
            EnvDTE.Properties dteProperties = dteConfiguration.Properties;
            Dictionary<string, object> result = new Dictionary<string, object>();
            // All reads share one try block, so the first failing read stops the sequence while
            // symbols added before it stay in the result.
            try
            {
                // DEBUG is added only when DefineDebug is true, and the bool is stored as the
                // preprocessor's number form.
                bool defDebug = (bool)dteProperties.Item("DefineDebug").Value;
                if (defDebug)
                    result.Add("DEBUG", VB90Preprocessor.Evaluator.GetNumberFromCondition(defDebug));

                bool defTrace = (bool)dteProperties.Item("DefineTrace").Value;
                if (defTrace)
                    result.Add("TRACE", VB90Preprocessor.Evaluator.GetNumberFromCondition(defTrace));

                string platform = dteProperties.Item("PlatformTarget").Value as string;
                if (platform != null)
                    result.Add("PLATFORM", platform);

                bool debugSym = (bool)dteProperties.Item("DebugSymbols").Value;
                // CONFIG comes from DebugSymbols rather than the configuration name: true gives
                // "Debug" and false gives "Release".
                string config = "Release";
                if (debugSym)
                    config = "Debug";
                result.Add("CONFIG", config);
                AddCondCompSymbols(project, result);
                AddVBC_VER(result);
            }
            catch
            {
            }
            return result;
        }
        private void AddVBC_VER(Dictionary<string, object> result)
        {
            // Below VS2008 no VBC_VER symbol is added.
            if (result == null || ParserServices.VSSettingsService.VersionLessThan(DevExpress.SolriNex.Core.VisualStudioVersion.VS2008))
                return;
            DevExpress.SolriNex.Core.VisualStudioVersion version = ParserServices.VSSettingsService.GetVersion();
            string constName = "VBC_VER";
            FloatNum floatNum = new FloatNum();
            // VS2008 maps to 8.0 and VS2010 to 9.0; any other version adds a FloatNum whose Item
            // is never assigned here.
            if (version == DevExpress.SolriNex.Core.VisualStudioVersion.VS2008)
                floatNum.Item = 8.0m;
            if (version == DevExpress.SolriNex.Core.VisualStudioVersion.VS2010)
                floatNum.Item = 9.0m;
            result.Add(constName, floatNum);
        }
        private void AddCondCompSymbols(EnvDTE.Project project, Dictionary<string, object> result)
        {
            if (project == null || result == null)
                return;
            EnvDTE.Properties projectProps = project.Properties;
            string myType = projectProps.Item("MyType").Value as string;
            if (myType == null)
                return;
            // The raw MyType string is stored as is; a null MyType adds neither _MyType nor
            // TARGET.
            result.Add("_MyType", myType);
            string target = GetTargetValue(myType);
            if (target == null)
                return;
            result.Add("TARGET", target);
        }
        private string GetTargetValue(string myType)
        {
            if (myType == null)
                return null;

            // Comparisons are case-sensitive; for example "Console" gives "exe", while any
            // unlisted value such as "Empty" gives "module".
            if (string.Compare(myType, "WindowsFormsWithCustomSubMain") == 0)
                return "winexe";
            if (string.Compare(myType, "Windows") == 0)
                return "library";
            if (string.Compare(myType, "Console") == 0)
                return "exe";
            if (string.Compare(myType, "WebControl") == 0)
                return "library";
            return "module";
        }
        private Dictionary<string, object> GetDefines(string[] consts, Dictionary<string, object> result)
        {
            // Null input yields null, and ReadDefines then returns that null.
            if (consts == null || result == null)
                return null;
            string constName = null;
            object constValue = null;
            foreach (string text in consts)
            {
                // Entries with no name are skipped; a repeated name keeps the value from its last
                // entry.
                GetDefineValue(text, result, out constName, out constValue);
                if (!String.IsNullOrEmpty(constName))
                {
                    if (result.ContainsKey(constName))
                        result[constName] = constValue;
                    else
                        result.Add(constName, constValue);
                }
            }
            return result;
        }
        private void GetDefineValue(string wholeDefine, Dictionary<string, object> prevProjectDefines, out string name, out object resultValue)
        {
            name = null;
            resultValue = null;
            if (String.IsNullOrEmpty(wholeDefine))
                return;
            // For "A=B=C" the name is "A" and the value is "B=C"; for "X = 1" the name trims to
            // "X" and the value " 1" is passed on untrimmed.
            string[] strings = wholeDefine.Split(_ValueSeparator, 2);
            // An entry with no '=', such as a bare "FLAG", produces no name and is ignored.
            if (strings.Length != 2)
                return;
            name = strings[0];
            // Emptiness is checked before trimming, so a name of only spaces becomes "" and
            // GetDefines then skips it.
            if (String.IsNullOrEmpty(name))
                return;
            name = name.Trim();
            string value = strings[1];
            // The value is evaluated against the defines collected so far, so "B=A" can use an A
            // defined earlier or built in.
            resultValue = GetValue(value, prevProjectDefines);
        }

        private object GetValue(string value, Dictionary<string, object> prevProjectDefines)
        {
            // An entry like "X=" still defines X, with a null value.
            if (string.IsNullOrEmpty(value))
                return null;
            return RalsaBex.VB90Preprocessor.Preprocessor.GetExpressionValue(value, prevProjectDefines);
        }
    }

}
