/*
 * A plug-in that registers an Add Contract code provider and four contract providers for
 * exit-method, throw-exceptions, assertion and out-parameter checks. The constructor builds the
 * components, replaces their design-time text with UI strings, then pairs each contract provider
 * with its refactoring object in a BaseRefactoringWrapper. When availability is checked, Add
 * Contract lists each currently available contract provider as a submenu item. Applying a submenu
 * item looks up that provider by name, deactivates Add Contract, and executes the chosen provider.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Diagnostics;
using SolriNexDesignSurface = DevExpress.ZenmeRix.PlugInCore.Design.PlugInDesigner;
using UI = DevExpress.Refactor.Core.UI;

namespace Refactor_CreateMethodContract
{
  [Designer(typeof(SolriNexDesignSurface))]
  public class CreateMethodContractPlugIn : StandardPlugIn
  {
    #region InitializePlugIn
    public override void InitializePlugIn()
    {
      base.InitializePlugIn();
    }
    #endregion

    #region FinalizePlugIn
    public override void FinalizePlugIn()
    {
      base.FinalizePlugIn();
    }

    #endregion

    /// <summary>
    /// InitializeComponent must run first, since the text loading and the wrappers both use the
    /// provider fields it creates.
    /// </summary>
    public CreateMethodContractPlugIn()
    {
      InitializeComponent();

      LoadUserInterfaceText();
      InitializeRefactoringWrappers();
    }

    /// <summary>
    /// Overwrites the "$"-prefixed placeholder texts set in InitializeComponent, and the empty
    /// contract descriptions, with strings from the UI classes.
    /// </summary>
    public void LoadUserInterfaceText()
    {
      cpAddContract.Description = UI.AddContract.Description;
      cpAddContract.DisplayName = UI.AddContract.Name;

      cpAssertion.DisplayName = UI.UseParameterAssertionsContract.Name;
      cpAssertion.Description = UI.UseParameterAssertionsContract.Description;

      cpExitMethod.DisplayName = UI.ExitMethodContract.Name;
      cpExitMethod.Description = UI.ExitMethodContract.Description;

      cpThrowExceptions.DisplayName = UI.ThrowExceptionsContract.Name;
      cpThrowExceptions.Description = UI.ThrowExceptionsContract.Description;

      cpCheckOut.DisplayName = UI.AddContractOutParameters.Name;
      cpCheckOut.Description = UI.AddContractOutParameters.Description;

      ahContract.Feature = SharedText.Refactoring;
      ahContract.Text = UI.AddContract.Name;
    }

    /// <summary>
    /// Only cpAddContract gets event handlers, AutoUndo and async mode here; the four contract
    /// providers are set up with names and registration only.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();

      this.ahContract = new DevExpress.SolriNex.PlugInCore.ActionHint(this.components);
      this.cpExitMethod = new DevExpress.SolriNex.Core.ContractProvider(this.components);
      this.cpThrowExceptions = new DevExpress.SolriNex.Core.ContractProvider(this.components);
      this.cpAssertion = new DevExpress.SolriNex.Core.ContractProvider(this.components);
      this.cpCheckOut = new DevExpress.SolriNex.Core.ContractProvider(this.components);
      this.cpAddContract = new DevExpress.SolriNex.Core.CodeProvider(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.ahContract)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.cpExitMethod)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.cpThrowExceptions)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.cpAssertion)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.cpCheckOut)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.cpAddContract)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      // 
      // ahContract
      // 
      this.ahContract.Color = System.Drawing.Color.Red;
      this.ahContract.Feature = "Refactoring";
      this.ahContract.OptionsPath = null;
      this.ahContract.ResetDisplayCountOnStartup = false;
      this.ahContract.Text = "$Add Contract";
      // 
      // cpExitMethod
      // 
      this.cpExitMethod.ActionHintText = "";
      this.cpExitMethod.AutoActivate = true;
      this.cpExitMethod.AutoUndo = false;
      this.cpExitMethod.Description = "";
      this.cpExitMethod.ProviderName = "Exit Method";
      this.cpExitMethod.Register = true;
      this.cpExitMethod.SupportsAsyncMode = false;
      // 
      // cpThrowExceptions
      // 
      this.cpThrowExceptions.ActionHintText = "";
      this.cpThrowExceptions.AutoActivate = true;
      this.cpThrowExceptions.AutoUndo = false;
      this.cpThrowExceptions.Description = "";
      this.cpThrowExceptions.ProviderName = "Throw Exceptions";
      this.cpThrowExceptions.Register = true;
      this.cpThrowExceptions.SupportsAsyncMode = false;
      // 
      // cpAssertion
      // 
      this.cpAssertion.ActionHintText = "";
      this.cpAssertion.AutoActivate = true;
      this.cpAssertion.AutoUndo = false;
      this.cpAssertion.Description = "";
      this.cpAssertion.ProviderName = "Assertion";
      this.cpAssertion.Register = true;
      this.cpAssertion.SupportsAsyncMode = false;
      // 
      // cpCheckOut
      // 
      this.cpCheckOut.ActionHintText = "";
      this.cpCheckOut.AutoActivate = true;
      this.cpCheckOut.AutoUndo = false;
      this.cpCheckOut.Description = "";
      this.cpCheckOut.ProviderName = "Out Parameters";
      this.cpCheckOut.Register = true;
      this.cpCheckOut.SupportsAsyncMode = false;
      // 
      // cpAddContract
      // 
      this.cpAddContract.ActionHintText = "";
      this.cpAddContract.AutoActivate = true;
      this.cpAddContract.AutoUndo = true;
      this.cpAddContract.Description = "$Add a contract for the current caret position.";
      this.cpAddContract.ProviderName = "Add Contract";
      this.cpAddContract.Register = true;
      this.cpAddContract.SupportsAsyncMode = true;
      this.cpAddContract.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.cpCreateMethodContract_LanguageSupported);
      this.cpAddContract.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpCreateMethodContract_Apply);
      this.cpAddContract.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpCreateMethodContract_CheckAvailability);
      ((System.ComponentModel.ISupportInitialize)(this.ahContract)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.cpExitMethod)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.cpThrowExceptions)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.cpAssertion)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.cpCheckOut)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.cpAddContract)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

    }

    /// <summary>
    /// Backing fields for the lazily created refactoring properties below.
    /// </summary>
    private ExitMethodRefactoring _Exit;
    private ThrowExceptionsRefactoring _ThrowExceptions;
    private AssertionRefactoring _Assertion;
    private OutParametersCheckRefactoring _OutParametersCheck;

    private BaseRefactoringWrapper _ExitWrapper;
    private BaseRefactoringWrapper _ThrowExceptionsWrapper;
    private BaseRefactoringWrapper _AssertionWrapper;
    private BaseRefactoringWrapper _OutParametersWrapper;

    private ContractProvider cpExitMethod;
    private ContractProvider cpThrowExceptions;
    private ContractProvider cpAssertion;
    private ContractProvider cpCheckOut;
    private ActionHint ahContract;
    private CodeProvider cpAddContract;
    private IContainer components;

    /// <summary>
    /// Reading Exit, ThrowExceptions, Assertion and OutParametersCheck here creates each
    /// refactoring object, so all four exist once the constructor finishes.
    /// </summary>
    private void InitializeRefactoringWrappers()
    {
      _ExitWrapper = new BaseRefactoringWrapper(cpExitMethod, Exit, true);
      _ThrowExceptionsWrapper = new BaseRefactoringWrapper(cpThrowExceptions, ThrowExceptions, true);
      _AssertionWrapper = new BaseRefactoringWrapper(cpAssertion, Assertion, true);
      _OutParametersWrapper = new BaseRefactoringWrapper(cpCheckOut,OutParametersCheck, true);
    }
    private void InitializeExitRefactoring()
    {
      _Exit = new ExitMethodRefactoring();
    }
    private void InitializeThrowExceptionsRefactoring()
    {
      _ThrowExceptions = new ThrowExceptionsRefactoring();
    }
    private void InitializeAssertionRefactoring()
    {
      _Assertion = new AssertionRefactoring();
    }
    private void InitializeOutCheckRefactoring()
    {
      _OutParametersCheck = new OutParametersCheckRefactoring();
    }
    
    /// <summary>
    /// Linear search of all registered contract providers by ProviderName. The first match wins,
    /// and null is returned when none matches.
    /// </summary>
    private ContractProvider GetContractProviderByName(string name)
    {
      IEnumerable< ContractProvider> providers = SolriNex.Contract.ContractProviders;
      foreach (ContractProvider provider in providers)
      {
        if (provider.ProviderName == name)
          return provider;
      }
      return null;
    }
   
    /// <summary>
    /// Creates the refactoring object on its first read and returns the same instance after that.
    /// </summary>
    private ExitMethodRefactoring Exit
    {
      get
      {
        if (_Exit == null)
          InitializeExitRefactoring();
        return _Exit;
      }
    }
    private ThrowExceptionsRefactoring ThrowExceptions
    {
      get
      {
        if (_ThrowExceptions == null)
          InitializeThrowExceptionsRefactoring();
        return _ThrowExceptions;
      }
    }
    private AssertionRefactoring Assertion
    {
      get
      {
        if (_Assertion == null)
          InitializeAssertionRefactoring();
        return _Assertion;
      }
    }
    private OutParametersCheckRefactoring OutParametersCheck
    {
      get
      {
        if (_OutParametersCheck == null)
          InitializeOutCheckRefactoring();
        return _OutParametersCheck;
      }
    }

    /// <summary>
    /// Handled is set to true only for the CSharp, Basic and C/C++ language IDs; any other language
    /// leaves it false.
    /// </summary>
    private void cpCreateMethodContract_LanguageSupported(LanguageSupportedEventArgs ea)
    {
      ea.Handled = false;
      if (ea.LanguageID == "CSharp" || ea.LanguageID == "Basic" || 
          ea.LanguageID == "C/C++")
        ea.Handled = true;
    }
    
    private void cpCreateMethodContract_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
    {
      // Availability stays Unknown when no contract provider is available, and becomes Available
      // once one is listed. Each submenu item carries its provider so that Apply can retrieve it.
      ea.Availability = RefactoringAvailability.Unknown;
      IEnumerable< ContractProvider> providers = SolriNex.Contract.AvailableContractProviders;
      foreach (ContractProvider provider in providers)
      {
        ea.Availability = RefactoringAvailability.Available;
        SubMenuItem subItem =ea. AddSubMenuItem(provider.DisplayName, provider.DisplayName, provider.Description);
        subItem.SetProvider(provider);
      }    
    }

    private void cpCreateMethodContract_Apply(object sender, ApplyContentEventArgs ea)
    {
      try
      {
        if (ea.SelectedSubMenuItem == null)
          return;
        // The provider attached to the submenu item is resolved again by name against the
        // registered contract providers. A missing item or provider ends the call silently, while
        // an unknown name is logged.
        ContentProvider provider = ea.SelectedSubMenuItem.Provider;
        if (provider == null)
          return;
        ContractProvider selected = GetContractProviderByName(provider.ProviderName);
        if (selected != null)
        {
          // Add Contract is deactivated before the selected provider executes.
          cpAddContract.Deactivate();
          selected.Execute();
        }
        else
          Log.SendError(string.Format("ContractProvider {0} was not found.", provider.ProviderName));
      }
      catch
      {
        // Any exception is caught and swallowed here; only this generic message is logged.
        Log.SendError("Add Contract: can not make refactoring.");
      }
    }
  }
}
