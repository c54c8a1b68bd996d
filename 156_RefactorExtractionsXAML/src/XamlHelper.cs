/*
 * Static helpers for XAML source files in the active project: they locate files by name, collect
 * merged resource dictionaries, read x:Key values, build a key not yet in use, resolve element
 * tags and attributes to code types, and apply file changes as one compound edit. Key generation
 * chains GetUniqueXKey through GetAllXKeys (which finds the XAML namespace prefix with
 * GetXmlnsQualifier) and GetDictionaryFiles (which resolves each Source through
 * GetSourceFileByName and GetFullFileName). Type lookup chains GetTypeForAttribute to
 * GetTypeForTag, which hands prefixed tags to GetTypeForQualifiedTag. The only shared state is
 * SolriNex.Source.ActiveProject, so file lookups and relative paths depend on which project is
 * active when they are called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core.Replacement;
using DevExpress.ZenmeRix.TextBuffers;

namespace Refactor_ExtractionsXAML
{
    static class XamlHelper
    {
        #region xml namespace

        /// <summary>
        /// Compared with xmlns attribute values to find the prefix a file uses for the XAML
        /// language namespace, so key attributes can be matched as prefix plus "Key".
        /// </summary>
        public const string STR_XMLnsSchemasMicrosoftWinFX2006Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";

        #endregion

        #region separator character

        /// <summary>
        /// Splits a prefixed XAML name into prefix and local name, and joins them in
        /// GetQualifiedName.
        /// </summary>
        public const char CHAR_XamlSeparator = ':';
        public const string STR_XamlSeparator = ":";

        #endregion

        #region private functions

        /// <summary>
        /// Returns the first attribute whose name equals attrName exactly, case included; null when
        /// the element is null, the name is empty or nothing matches.
        /// </summary>
        static IXmlAttribute GetAttribute(HtmlElement element, string attrName)
        {
            if (element == default(HtmlElement) || string.IsNullOrEmpty(attrName))
                return default(IXmlAttribute);

            foreach (IXmlAttribute attr in element.Attributes)
            {
                if (attr.Name == attrName)
                    return attr;
            }

            return default(IXmlAttribute);
        }

        #endregion

        #region resource dictionaries

        /// <summary>
        /// Returns the file itself when its first child is a ResourceDictionary, followed by each
        /// file named in the Source attribute of a ResourceDictionary under MergedDictionaries.
        /// Sources that cannot be matched to a project file are dropped without error. A null file
        /// yields null; otherwise the result is an array, possibly empty.
        /// </summary>
        public static SourceFile[] GetDictionaryFiles(SourceFile file)
        {
            if (file == default(SourceFile))
                return default(SourceFile[]);

            ArrayList result = new ArrayList();

            if (default(HtmlElement) != file.FirstChild && file.FirstChild.Name == "ResourceDictionary")
                result.Add(file);

            HtmlElement merged = file.FindChildByName("ResourceDictionary.MergedDictionaries") as HtmlElement;

            // With no MergedDictionaries element, or one without children, only the file itself
            // (if it qualified) is returned.
            if (default(HtmlElement) == merged || default(HtmlElementCollection) == merged.Nodes || merged.NodeCount == 0)
                return (SourceFile[])result.ToArray(typeof(SourceFile));

            // Children that are not HtmlElement nodes among the merged dictionaries are skipped.
            foreach (object node in merged.Nodes)
            {
                HtmlElement resDct = node as HtmlElement;

                if (default(HtmlElement) == resDct || resDct.Name != "ResourceDictionary")
                    continue;

                IXmlAttribute sourceAttr = GetAttribute(resDct, "Source");

                if (default(IXmlAttribute) == sourceAttr)
                    continue;

                // The Source text is used as written, so it resolves only when, after
                // GetFullFileName, it equals a project file's Name exactly.
                SourceFile sf = GetSourceFileByName(sourceAttr.Value);
                
                if (default(SourceFile) != sf)
                    result.Add(sf);
            }

            return (SourceFile[])result.ToArray(typeof(SourceFile));
        }

        /// <summary>
        /// A path with any root, including one starting with a single backslash, is returned
        /// unchanged; a relative path is joined to the folder of the active project file. For
        /// example "Themes\Dark.xaml" with project "C:\App\App.csproj" gives
        /// "C:\App\Themes\Dark.xaml". Without an active project the input comes back as given.
        /// </summary>
        public static string GetFullFileName(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return string.Empty;

            if (!string.IsNullOrEmpty(System.IO.Path.GetPathRoot(fileName)))
                return fileName;

            ProjectElement proj = SolriNex.Source.ActiveProject;

            if (default(ProjectElement) == proj)
                return fileName;

            string projFolder = System.IO.Path.GetDirectoryName(proj.FullName);

            return System.IO.Path.Combine(projFolder, fileName);
        }

        /// <summary>
        /// Expands the name to a full path, then returns the first file in the active project whose
        /// Name equals it exactly, case included; null for an empty name, no active project or no
        /// match.
        /// </summary>
        public static SourceFile GetSourceFileByName(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return default(SourceFile);

            fileName = GetFullFileName(fileName);

            ProjectElement activeProj = SolriNex.Source.ActiveProject;

            if (default(ProjectElement) == activeProj)
                return default(SourceFile);

            NodeList files = activeProj.AllFiles;

            if (default(NodeList) == files)
                return default(SourceFile);

            foreach (SourceFile file in files)
            {
                if (file.Name == fileName)
                    return file;
            }

            return default(SourceFile);
        }

        #endregion

        #region xmlns namespace

        /// <summary>
        /// Scans every attribute in the file and stops at the first whose value equals
        /// xmlNamespace, returning the text after the first colon of its name, so xmlns:x gives
        /// "x". If that first match has no colon, such as a plain xmlns, the result is empty and
        /// later declarations are not tried.
        /// </summary>
        public static string GetXmlnsQualifier(SourceFile file, string xmlNamespace)
        {
            if (file == default(SourceFile) || string.IsNullOrEmpty(xmlNamespace))
                return string.Empty;

            ElementEnumerable attributes = new ElementEnumerable(file, LanguageElementType.HtmlAttribute, true);

            foreach (HtmlAttribute attr in attributes)
            {
                if (attr.Value == xmlNamespace)
                {
                    string[] split = attr.Name.Split(CHAR_XamlSeparator);

                    if (default(string[]) == split || split.Length < 2)
                        return string.Empty;

                    return split[1];
                }
            }

            return string.Empty;
        }

        #endregion

        #region full names

        /// <summary>
        /// Joins as prefix, colon, name: ("Key", "x") gives "x:Key". An empty qualifier returns the
        /// name alone; an empty name returns empty.
        /// </summary>
        public static string GetQualifiedName(string name, string qualifier)
        {
            if (string.IsNullOrEmpty(name))
                return string.Empty;

            if (string.IsNullOrEmpty(qualifier))
                return name;

            return qualifier + CHAR_XamlSeparator + name;
        }

        #endregion

        #region 'key' helper functions

        /// <summary>
        /// defines whether the attribute is the key attribute of the given qualifier
        /// </summary>
        public static bool AttributeIsKey(HtmlAttribute attr, string qualifier)
        {
            // With an empty qualifier this is always false, so an unprefixed Key attribute never
            // counts.
            if (default(HtmlAttribute) == attr || string.IsNullOrEmpty(qualifier))
                return false;

            string name = attr.Name;

            return name == GetQualifiedName("Key", qualifier);
        }

        /// <summary>
        /// Collects the value of every prefixed Key attribute anywhere in the file, duplicates
        /// included. The list is empty when the file has no prefix for the XAML namespace.
        /// </summary>
        public static ArrayList GetAllXKeys(SourceFile file)
        {
            ArrayList keys = new ArrayList();

            if (file == default(SourceFile))
                return keys;

            string xMLnsQualifier = GetXmlnsQualifier(file, STR_XMLnsSchemasMicrosoftWinFX2006Xaml);

            if (string.IsNullOrEmpty(xMLnsQualifier))
                return keys;

            ElementEnumerable attributes = new ElementEnumerable(file, LanguageElementType.HtmlAttribute, true);

            foreach (HtmlAttribute attr in attributes)
            {
                if (AttributeIsKey(attr, xMLnsQualifier))
                    keys.Add(attr.Value);
            }

            return keys;
        }

        /// <summary>
        /// Looks only at the element's own attributes and returns the first key value, using the
        /// prefix declared in the element's file; empty when there is none.
        /// </summary>
        public static string GetElementKey(HtmlElement element)
        {
            if (default(HtmlElement) == element)
                return string.Empty;

            string xMLnsQualifier = GetXmlnsQualifier(element.FileNode, STR_XMLnsSchemasMicrosoftWinFX2006Xaml);

            if (string.IsNullOrEmpty(xMLnsQualifier))
                return string.Empty;

            foreach (HtmlAttribute attr in element.Attributes)
            {
                if (AttributeIsKey(attr, xMLnsQualifier))
                    return attr.Value;
            }

            return string.Empty;
        }

        /// <summary>
        /// Gathers keys from the file and from its dictionary files. The file's own keys appear
        /// twice when its root is a ResourceDictionary, since GetDictionaryFiles lists it as well.
        /// It then counts how far the sequence key, key1, key2 runs. An empty key or null file
        /// gives an empty string.
        /// </summary>
        public static string GetUniqueXKey(string key, SourceFile file)
        {
            if (string.IsNullOrEmpty(key) || default(SourceFile) == file)
                return string.Empty;

            ArrayList keys = GetAllXKeys(file);

            SourceFile[] dictFiles = GetDictionaryFiles(file);

            if (null != dictFiles && 0 != dictFiles.Length)
            {
                foreach (SourceFile f in dictFiles)
                    keys.AddRange(GetAllXKeys(f));
            }

            // Sorting puts the bare key ahead of its numbered forms so that one pass can step
            // through consecutive suffixes.
            keys.Sort();

            int i = 0;

            foreach (string str in keys)
            {
                // Trace with key "Brush" and keys {"Brush", "Brush1", "Brush2"}: i becomes 1, then
                // 2, then 3, and the result is "Brush3". If "Brush" is absent, i stays 0 and the
                // key is returned unchanged.
                if ((0 == i && str == key) || (i > 0 && str == key + i.ToString()))
                    i++;
            }

            if (0 == i)
                return key;

            return string.Format("{0}{1}", key, i);
        }

        #endregion

        #region get WPF resources

        public static HtmlElement GetResourceDictionary(string file)
        {
            return GetResourceDictionary(GetSourceFileByName(file));
        }

        /// <summary>
        /// Walks root element, then "&lt;Root&gt;.Resources", then its ResourceDictionary child,
        /// returning null at the first missing step.
        /// </summary>
        public static HtmlElement GetResourceDictionary(SourceFile file)
        {
            if (default(SourceFile) == file)
                return default(HtmlElement);

            HtmlElement resources = GetClassResourcesElement(file);

            if (default(HtmlElement) == resources)
                return default(HtmlElement);

            return resources.FindChildByName("ResourceDictionary") as HtmlElement;
        }

        public static HtmlElement GetClassResourcesElement(string file)
        {
            return GetClassResourcesElement(GetSourceFileByName(file));
        }

        public static HtmlElement GetClassResourcesElement(SourceFile file)
        {
            if (default(SourceFile) == file)
                return default(HtmlElement);

            HtmlElement xamlClass = GetClassElement(file);

            if (default(HtmlElement) == xamlClass)
                return default(HtmlElement);

            // The property-element name comes from the root tag as written, so "Window" gives
            // "Window.Resources" and a prefixed root keeps its prefix.
            return xamlClass.FindChildByName(xamlClass.Name + ".Resources") as HtmlElement;
        }

        public static HtmlElement GetClassElement(string file)
        {
            return GetClassElement(GetSourceFileByName(file));
        }

        /// <summary>
        /// Returns the file's first node when it is an HtmlElement, otherwise null.
        /// </summary>
        public static HtmlElement GetClassElement(SourceFile file)
        {
            if (default(SourceFile) == file || default(NodeList) == file.Nodes || 0 == file.NodeCount)
                return default(HtmlElement);

            return file.Nodes[0] as HtmlElement;
        }

        #endregion

        #region get class

        /// <summary>
        /// A prefixed tag is resolved through its xmlns mapping. Otherwise each namespace
        /// NamespaceHelper reports before the element's end is tried as "namespace.Tag", and the
        /// first that resolves to a type wins, so the order of those namespaces decides ties.
        /// </summary>
        public static ITypeElement GetTypeForTag(HtmlElement element)
        {
            if (null == element)
                return default(ITypeElement);

            if (element.Name.Contains(":"))
                return GetTypeForQualifiedTag(element);

            IEnumerable<string> nameSpaces = NamespaceHelper.GetNameSpacesBeforePoint(element.FileNode, element.Range.End);

            ITypeElement ite = default(ITypeElement);

            foreach (string ns in nameSpaces)
            {
                string fullname = ns + "." + element.Name;

                ite = ParserServices.SourceTreeResolver.ResolveFirst(element, fullname) as ITypeElement;

                if (default(ITypeElement) == ite)
                    continue;

                return ite;
            }

            return default(ITypeElement);
        }

        /// <summary>
        /// Resolves the tag through the value of the matching "xmlns:prefix" attribute: the part
        /// before the first ';', then the text after its first ':'. For example
        /// xmlns:local="clr-namespace:MyApp.Controls;assembly=MyApp" with tag local:Gauge resolves
        /// "MyApp.Controls.Gauge".
        /// </summary>
        public static ITypeElement GetTypeForQualifiedTag(HtmlElement element)
        {
            if (null == element || !element.Name.Contains(":"))
                return default(ITypeElement);

            string[] split = element.Name.Split(CHAR_XamlSeparator);

            string qualifier = split[0];
            string elementName = split[1];

            SourceFile sf = element.FileNode;

            if (string.IsNullOrEmpty(qualifier) || string.IsNullOrEmpty(elementName) || default(SourceFile) == sf)
                return default(ITypeElement);

            string resolveString = string.Empty;

            ElementEnumerable xmlnsDeclaration = new ElementEnumerable(sf, LanguageElementType.HtmlAttribute, true);

            foreach (HtmlAttribute attr in xmlnsDeclaration)
            {
                if (attr.Name != "xmlns:" + qualifier)
                    continue;

                resolveString = attr.Value.Split(';')[0].Split(':')[1];
                resolveString = resolveString + @"." + elementName;
                // The first declaration of the prefix found in the file is the one used.
                break;
            }

            if (string.IsNullOrEmpty(resolveString))
                return default(ITypeElement);

            return ParserServices.SourceTreeResolver.ResolveFirst(element, resolveString) as ITypeElement;
        }

        /// <summary>
        /// resolves the type of the assignment, if the attribute is a property
        /// </summary>
        /// <param name="attr"></param>
        /// <returns>
        /// the type of them property, if the property exists. otherwise NULL.
        /// </returns>
        public static ITypeElement GetTypeForAttribute(HtmlAttribute attr)
        {
            // Resolves the type of the owning tag, then the property named like the attribute. If
            // the declared type does not resolve, the property's full name is resolved instead. A
            // property typed System.Object is reported as System.String, the type of the literal
            // attribute text.
            ITypeElement ite = GetTypeForTag(attr.Parent as HtmlElement);

            if (default(ITypeElement) == ite)
                return default(ITypeElement);

            // The attribute name is looked up exactly as written, so a name with a prefix or a dot
            // must match a member name literally.
            IPropertyElement ipe = ite.FindMember(attr.Name, true) as IPropertyElement;

            if (default(IPropertyElement) == ipe || default(IExpression) == ipe.Type)
                return default(ITypeElement);

            ITypeElement result = ipe.Type.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;

            if (default(ITypeElement) == result)
                result = ParserServices.SourceTreeResolver.ResolveFirst(attr, ipe.FullName) as ITypeElement;

            if (default(ITypeElement) == result)
                return default(ITypeElement);

            if (result.FullName == "System.Object")
                return ParserServices.SourceTreeResolver.ResolveFirst(attr, "System.String") as ITypeElement;

            return result;
        }

        #endregion

        #region apply changes

        /// <summary>
        /// Wraps all changes in one multi-file compound action labelled displayName and a
        /// linked-identifier group. An exception from applying them is logged and not rethrown.
        /// Both scopes are closed in the finally block, the group before the compound action, so
        /// they end even on failure. A null collection or an empty display name does nothing.
        /// </summary>
        public static void ApplyChanges(FileChangeCollection changes, string displayName)
        {
            if (default(FileChangeCollection) == changes || string.IsNullOrEmpty(displayName))
                return;

            ICompoundAction compAction = SolriNex.TextBuffers.NewMultiFileCompoundAction(displayName, true);

            IMultiLidContainerGroup group = SolriNex.LinkedIdentifiers.OpenMultiLidContainerGroup();

            try
            {
                SolriNex.File.ApplyChanges(changes, true, true);
            }
            catch (Exception ex)
            {
                DevExpress.SolriNex.Diagnostics.Core.Log.SendException(ex);
            }
            finally
            {
                if (null != group)
                    group.Close();

                if (null != compAction)
                    compAction.Close();
            }
        }

        #endregion
    }
}
