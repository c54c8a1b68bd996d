/*
 * Stores template categories for each language in the binary file templates.bin through the
 * SerializedLanguageStorage base, using a custom binder for deserialization.
 * TemplateSerializationBinder maps System.Drawing.Color directly. It resolves any other type by
 * asking AssemblyManager for the named assembly and looking the type up there, and returns null if
 * either step fails. TemplateLanguages supplies that binder, creates an empty
 * TemplateCategoryCollection for each new language entry, and exposes a typed indexer keyed by
 * language ID.
 */
using System;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using Image = System.Drawing.Image;
using Color = System.Drawing.Color;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Reflection;

namespace CR_Templates
{
  #region Serialization
  public class TemplateSerializationBinder : SerializationBinder
  {
    private Assembly GetZenmeRixAssembly(string assemblyName)
    {
      if (String.IsNullOrEmpty(assemblyName))
        return null;
      return AssemblyManager.ResolveAssembly(assemblyName);
    }

    public override Type BindToType(string assemblyName, string typeName)
    {
      // This check matches only the exact short name "System.Drawing" and runs before assembly
      // resolution; other System.Drawing types take the general path.
      if (assemblyName == "System.Drawing" && typeName == "System.Drawing.Color")
        return typeof(Color);

      Assembly assembly = GetZenmeRixAssembly(assemblyName);
      if (assembly != null)
      {
        Type type = assembly.GetType(typeName, false);
        if (type != null)
        {
          return type;
        }
      }
      return null;
    }
  }

  public class TemplateLanguages : SerializedLanguageStorage
  {
    public TemplateLanguages()
      : base(optTemplateEditor.GetCategory(), optTemplateEditor.GetPageName(), STR_TemplatesFile)
    {
    }
    public TemplateLanguages(OptionsPage optionsPage)
      : base(optionsPage.Category, optionsPage.PageName, STR_TemplatesFile)
    {
    }
    protected override SerializationBinder GetBinder()
    {
      return new TemplateSerializationBinder();
    }

    protected override object NewItem() 
    { 
      return new TemplateCategoryCollection(); 
    }
    new public TemplateCategoryCollection this[string languageID]
    {
      get { return (TemplateCategoryCollection)base.GetValue(languageID); }
      set { base.SetValue(languageID, value);}
    }

    private const string STR_TemplatesFile = @"templates.bin";
    public static string TemplatesFile
    {
      get { return STR_TemplatesFile; }
    }
  }
  #endregion
}
