//----------------------------------------------------------------------
#region using system
using System;
#endregion
//-----------------------------------------------
#region using DevExpress.
using DevExpress.SolriNex.Diagnostics.General;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
#endregion
//----------------------------------------------------------------------
namespace DevExpress.Refactor.MethodCallReplacement{
//-------------------------------------------------------  
public class MethodCallSearchHelper{
  //-----------------------------
  private MethodCallSearchHelper(){}
  //-----------------------------------------------------------------------
  private static bool NeedMakeTotalSearching(DevExpress.SolriNex.StructuralParser.Method method){
    // A null method gives false; Public, Protected, ProtectedAndInternal, Internal and
    // ProtectedOrInternal give true and any other visibility false.
    if(method == null) return false;
    return (method.Visibility == MemberVisibility.Public) || 
           (method.Visibility == MemberVisibility.Protected) ||
           (method.Visibility == MemberVisibility.ProtectedAndInternal)||
           (method.Visibility == MemberVisibility.Internal)||
           (method.Visibility == MemberVisibility.ProtectedOrInternal);
  }
  //---------------------------------------------------
  private static LanguageElement GetScope(DevExpress.SolriNex.StructuralParser.Method method) {        
    // method is dereferenced without a check, so callers must pass a non-null method, as
    // GetMethodCallCollectionForSolution does.
    SolutionElement theSolution = method.Solution;
    ProjectElement  theProject = method.Project;                    
    // The as cast yields null when the Document is not a TextDocument, which leads to the null
    // fallbacks below.
    TextDocument    theCurrentDocument = method.Document as TextDocument;
    // if method is public or protected, return solution,
    // else, rerurn project
    if(NeedMakeTotalSearching(method)){      
      // A widely visible method is searched as broadly as possible: solution first, then project,
      // then the file node of its own document.
      if(theSolution != null) return theSolution;
      if(theProject  != null) return theProject;
      if(theCurrentDocument != null) return theCurrentDocument.FileNode;
      return null;
    } 
    // if method is a prototype, or there is an explicit name qualifier,
    // make searching in current project      
    if((method is MethodPrototype)||(method.NameQualifier != null)){
      if(theProject != null) return theProject;      
      if(theCurrentDocument != null) return theCurrentDocument.FileNode;
      return null;
    }         
    // Any other method, for example one with a visibility outside the list above and no qualifier,
    // is searched only in its own file; null means no scope could be found.
    if(theCurrentDocument != null)return theCurrentDocument.FileNode;
    return null;      
  }
  //--------------------------------------------------------
  private static MethodCallCollection GetMethodCallCollection(DevExpress.SolriNex.StructuralParser.Method method) {
    //---------------------
    MethodCallCollection resultCollection = null;
    if(method == null) return resultCollection;
    //---------------------
    ProjectElement       currentProject          = method.Project;        
    TextDocument         currentDocument         = method.Document as TextDocument;   
    //---------------------
    SourceTreeResolver   resolver                = MethodCallSearchHelper.GetResolver();
    MethodCallSearcher   methodCallSearcher      = new MethodCallSearcher(resolver);
    ObjectCreationSearcher objectCreationSearcher = new ObjectCreationSearcher(resolver);
    //--------------------
    switch(method.MethodType){
      case MethodTypeEnum.Constructor :
        if(NeedMakeTotalSearching(method)&&(currentProject != null))
          resultCollection = MethodCallCollection.CreateInstanceFromScope(
                                                                            currentProject,method,
                                                                            objectCreationSearcher
                                                                         );        
        else
          resultCollection = MethodCallCollection.CreateInstanceFromScope(
                                                                            currentDocument.FileNode,method,
                                                                            objectCreationSearcher
                                                                         );
        break;
      case MethodTypeEnum.Event    :
      case MethodTypeEnum.Function :
        if(NeedMakeTotalSearching(method)&&(currentProject != null))
          resultCollection = MethodCallCollection.CreateInstanceFromScope(
                                                                             currentProject,method,
                                                                             methodCallSearcher
                                                                         );
        else
          resultCollection = MethodCallCollection.CreateInstanceFromScope(
                                                                             currentDocument.FileNode,method,
                                                                             methodCallSearcher
                                                                         );
        break;        
    }//switch
    return resultCollection;
  }
  //--------------------------------------------------------
  private static MethodCallCollection GetMethodCallCollectionForSolution(DevExpress.SolriNex.StructuralParser.Method method){
    //--------------
    MethodCallCollection resultCollection = null;    
    // The resolver is created before the null check, so a null method still costs one resolver.
    SourceTreeResolver   resolver         = MethodCallSearchHelper.GetResolver();
    if((method == null) || (resolver == null))  return resultCollection;
    //--------------
    MethodCallSearcher     methodCallSearcher     = new MethodCallSearcher(resolver);
    ObjectCreationSearcher objectCreationSearcher = new ObjectCreationSearcher(resolver);
    // The search scope follows GetScope; with no scope the result is null.
    LanguageElement localScope = GetScope(method);
    if(localScope == null)  return resultCollection;
    //--------------
    switch(method.MethodType){
      // Constructors are found as object creation expressions, so they use the
      // ObjectCreationSearcher.
      case MethodTypeEnum.Constructor :
        resultCollection = MethodCallCollection.CreateInstanceFromScope(
                                                                          localScope,method,
                                                                          objectCreationSearcher
                                                                       );        
        break;
      // Events, functions, void methods and properties all use the same MethodCallSearcher over
      // the same scope.
      case MethodTypeEnum.Event    :
      case MethodTypeEnum.Function :        
      case MethodTypeEnum.Void     :
      case MethodTypeEnum.Property :        
        resultCollection = MethodCallCollection.CreateInstanceFromScope(
                                                                          localScope,method,
                                                                          methodCallSearcher
                                                                       );        
        break;        
    }//switch
    // Null for any MethodType not named in the switch, as well as for the early exits above.
    return resultCollection;
  }
  //--------------------------
  public static SourceTreeResolver GetResolver() {      
    // Each call builds a new resolver that caches elements loaded from assemblies and is bound to
    // the active language.
    SourceTreeResolverOptions resolverOptions = new SourceTreeResolverOptions();       
    resolverOptions.CacheElementsFromAssemblies = true;
    return new SourceTreeResolver(resolverOptions, DevExpress.SolriNex.Core.SolriNex.Language);
  }
  //---------------------------------------------------------------------
  public static MethodCallReorderingReplacer GetMethodCallReorderingReplacer(
                                                                              DevExpress.SolriNex.StructuralParser.Method method
                                                                            ) {
    //---------------
    MethodCallReorderingReplacer replacer = null;
    //---------------
    if(method == null) return replacer;            
    //---------------
    try{
      // get method call collection in expected range
      MethodCallCollection methodCallCollection = MethodCallSearchHelper.GetMethodCallCollectionForSolution(method);      
      // create replacer
      if(methodCallCollection != null) 
        replacer = new MethodCallReorderingReplacer(methodCallCollection);                  
    }catch(Exception e){
      // An exception thrown while searching is logged with its message and does not reach the
      // caller.
      Log.SendError(string.Format("MethodCallSearchHelper: Exception occured during method calls serching : {0}",
                                             e.Message));
      replacer = null;
    }
    // Null when the method is null, no collection was found or the search threw; otherwise a
    // replacer over the found calls.
    return replacer;
  }
  //-------------------------------------------------------
  public static MethodCallToPropertyReplacer GetMethodCallToPropertyReplacer(
                                                                               DevExpress.SolriNex.StructuralParser.Method method
                                                                             ){
    //---------------
    MethodCallToPropertyReplacer replacer = null;
    //---------------
    if(method == null) return replacer;            
    //---------------
    try{
      // get method call collection in expected range
      MethodCallCollection methodCallCollection = MethodCallSearchHelper.GetMethodCallCollectionForSolution(method);      
      // create replacer
      if(methodCallCollection != null) 
        replacer = new MethodCallToPropertyReplacer(methodCallCollection);                  
    }catch(Exception e){
      // The same scope search as for the reordering replacer; only the replacer type differs.
      Log.SendError(string.Format("MethodCallSerchHelper: Exception occured during method calls serching : {0}",
                                             e.Message));
      replacer = null;
    }
    // Null for a null method, for no collection or after a logged exception.
    return replacer;
  }
  //--------------------------------------------------------
  public static ConvertToParametersReplacer GetConvertToParametersReplacer(
                                                                            DevExpress.SolriNex.StructuralParser.Method method
                                                                          ){
    //---------------
    ConvertToParametersReplacer replacer = null;
    //---------------
    if(method == null) return replacer;            
    //---------------
    try{
      // get method call collection in expected range
      MethodCallCollection methodCallCollection = MethodCallSearchHelper.GetMethodCallCollectionForSolution(method);      
      // create replacer
      if(methodCallCollection != null) 
        replacer = new ConvertToParametersReplacer(methodCallCollection);                  
    }catch(Exception e){
      // Search failures are logged and swallowed in the same way as in the other two factory
      // methods.
      Log.SendError(string.Format("MethodCallSerchHelper: Exception occured during method calls serching : {0}",
                                             e.Message));
      replacer = null;
    }
    // Null when no call collection could be built; otherwise a new ConvertToParametersReplacer
    // over it.
    return replacer;
  }

}
//------------------------------------------
} // DevExpress.Refactor.MethodCallReplacement
