using System;
using System.IO;
using DevExpress.SolriNex.Common;
using Xunit;
using LicensedModule = CR_ProductModule.SolriNexProductModule;
using XpressModule = CR_XpressCSharpProductModule.SolriNexProductModule;

namespace SolriNex.Tests.Common
{
  public class ProductManagerTests
  {
    // The loader brings the product modules' assemblies into the domain; here naming their types does.
    static void InitializeWithModules()
    {
      Type[] modules = { typeof(LicensedModule), typeof(XpressModule) };
      ProductManager.Initialize();
    }

    // A product module whose licence provider grants no licence is refused, and the plug-ins only
    // it names don't load; the free edition loads, and so do the plug-ins it names (compared
    // ignoring case) and those no product names.
    [Fact]
    public void PlugInsLoadThroughLoadedProductModulesOnly()
    {
      InitializeWithModules();

      Assert.True(ProductManager.IsProductLoaded(ProductIds.RefactorForCSharp));
      Assert.False(ProductManager.IsProductLoaded(ProductIds.SolriNex));
      Assert.False(ProductManager.CanLoadPlugIn(null, Path.Combine("PlugIns", "CR_ClickIdentifier.dll")));
      Assert.True(ProductManager.CanLoadPlugIn(null, Path.Combine("PlugIns", "cr_quicknav.dll")));
      Assert.True(ProductManager.CanLoadPlugIn(null, Path.Combine("PlugIns", "Someone_Else.dll")));
      Assert.Equal("SolriNexXpress", ProductManager.GetProductModule("CR_QuickNav.dll").InternalName);
    }

    // A feature that a loaded product restricts in a language is not offered there unless a loaded
    // product extends it to that language.
    [Fact]
    public void FeaturesFollowTheirRestrictionsAndExtensionsByLanguage()
    {
      InitializeWithModules();

      Assert.False(ProductManager.IsLanguageSupported("Rename", "CSharp"));
      Assert.True(ProductManager.IsLanguageSupported("Rename", "Basic"));
      Assert.True(ProductManager.IsLanguageSupported("Rename (VS)", "CSharp"));
      Assert.False(ProductManager.IsLanguageSupported("Introduce ForEach Action", "Basic"));
      Assert.False(ProductManager.IsLanguageSupported("Rename", "C/C++"));
    }
  }
}
