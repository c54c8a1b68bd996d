/*
 * Rewrites every collected call site of a method after its signature changes (new name, new return
 * parameter position, new parameter order) by turning each call range into a DocChangeElement of
 * text changes. Initialize first checks through the call collection whether the new signature
 * differs at all, then snapshots the request in a MethodCallReplacementInfo and reparses changed
 * source. It then marks calls sharing one declarator, lets every call range define its signature
 * replacements and paste points, and builds the change elements. The inherited ExecuteAllChanges
 * applies them. BeginUpdate and EndUpdate are a pair that restore call paste ranges across an
 * outside edit.
 */
using System;
using System.Collections;
using System.Collections.Specialized;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Core.Replacement;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Diagnostics.General;
using DevExpress.SolriNex.Text;

namespace DevExpress.Refactor.MethodCallReplacement{
public class MethodCallReorderingReplacer : CodeReplacer{
  /// <summary>
  /// Call ranges for the method, given once to the constructor and set to null by CleanUp at the
  /// end of a processing Initialize, so one instance can prepare changes only once.
  /// </summary>
  private MethodCallCollection _MethodCallCollection;
  /// <summary>
  /// Copied into InitialReturnParamName when Initialize builds the info, so SetReturnParamName must
  /// be called before Initialize to take effect; empty by default.
  /// </summary>
  private string               _ReturnParamName;      
  /// <summary>
  /// Link list for the new method name; it is used only for calls whose Document equals this list's
  /// TextDocument.
  /// </summary>
  private ILinkedIdentifierList _NameLinksList;
  /// <summary>
  /// Info from the last successful necessity check in Initialize; it stays set after CleanUp.
  /// </summary>
  private MethodCallReplacementInfo _ReplacementInfo;
  /// <summary>
  /// Calls captured by BeginUpdate in collection order; EndUpdate pairs them by index with edit
  /// point pairs and then empties the list.
  /// </summary>
  private ArrayList _RefreshedMethodCalls;
  //-----------------------------------------------------------
  public MethodCallReorderingReplacer(MethodCallCollection methodCallCollection){
    //------------
    this._NameLinksList = null;
    this._ReplacementInfo = null;
    //------------                  
    this._MethodCallCollection = methodCallCollection;
    this._ReturnParamName      = String.Empty;
    this._RefreshedMethodCalls = new ArrayList();
  }
  //----------------------------------------------------
  private MethodCallReplacementInfo GetMethodCallReplacementInfo(string newMethodName,int newReturnParamNumber,
                                                                 ArrayList paramsOrder){
    // paramsOrder is stored by reference, so later changes to the caller's list show through
    // NewParamsOrder.
    MethodCallReplacementInfo replacementInfo = new MethodCallReplacementInfo();
    replacementInfo.InitialReturnParamName = this._ReturnParamName;
    replacementInfo.NewMethodName          = newMethodName;
    replacementInfo.NewReturnParamNumber   = newReturnParamNumber;
    replacementInfo.NewParamsOrder         = paramsOrder;
    return replacementInfo;    
  }
  //-----------------------------------------------------------------
  private bool HaveCommonDeclarationList(MethodCallRange firstCall,MethodCallRange secondCall){
    // Ignores the position inside the declaration list, so any two calls in one list with equal
    // PasteRange in the same document match.
    return firstCall .InVariableDeclarationList &&
           secondCall.InVariableDeclarationList &&
           firstCall .Document  == secondCall.Document &&
           firstCall .PasteRange == secondCall.PasteRange;
  }
  //----------------------------------------------------------------
  private bool HaveCommonDeclaration(MethodCallRange firstCall,MethodCallRange secondCall){
    // Stricter than HaveCommonDeclarationList: the calls must also have the same
    // IndexInDeclarationList, i.e. sit in the same declarator.
    return firstCall .InVariableDeclarationList && 
           secondCall.InVariableDeclarationList &&
           firstCall .Document             == secondCall.Document && 
           firstCall .PasteRange           == secondCall.PasteRange && 
           firstCall .IndexInDeclarationList == secondCall.IndexInDeclarationList;
  }
  //-------------------------------------------------------------------
  private ArrayList GetCommonMethodCalls(MethodCallRange call,
                                         CompareMethodCallsHandler compareProc){
    // Returns the calls that directly follow call in the collection and satisfy compareProc; the
    // result is empty for null, for a call outside a declaration list or for one not in the
    // collection.
    ArrayList calls = new ArrayList();
    if((call == null)||(!call.InVariableDeclarationList)) return calls;
    int idx = _MethodCallCollection.Find(call);
    if(idx < 0) return calls;
    // Scanning stops at the first mismatch, so only an unbroken run of matches is collected: for
    // [A,B,C,D,E] with call A, B and C matching, D not and E matching, the result is [B,C].
    while(true){
      idx++;
      if(idx > _MethodCallCollection.Count -1) break;
      MethodCallRange refreshedCall = this._MethodCallCollection[idx];
      if(!compareProc(call,refreshedCall)) break;
      calls.Add(refreshedCall);    
    }
    return calls;
  }
  //---------------------------------------------------------------------
  private void CombineCommonReplacements(MethodCallRange call,ArrayList commonReplacements){
    // Nothing happens for a null call or an empty or null list, so the collection is left
    // unchanged in those cases.
    if(call                == null) return;
    if(commonReplacements  == null) return;
    if(commonReplacements.Count==0) return;
    call.CombineWithNewVariables  (commonReplacements);
    call.CombineWithCurrentExpressions(commonReplacements);
    // Removal comes after both Combine calls because they read the other calls' data; afterwards
    // the merged calls produce no change elements of their own.
    this._MethodCallCollection.RemoveCalls(commonReplacements);
  }
  //----------------------------------------------------------------------
  private void MarkCommonMethodCalls(){
    // With fewer than two calls there is nothing to compare.
    if(_MethodCallCollection == null) return;
    if(_MethodCallCollection.Count < 2) return;
    int idx = 0;
    do{
      MethodCallRange call = _MethodCallCollection[idx];
      ArrayList commonCalls = this.GetCommonMethodCalls(call,new CompareMethodCallsHandler(this.HaveCommonDeclaration));
      // The collection itself is not changed here; the call only records which followers share its
      // declarator.
      call.MarkCommonMethodCalls(commonCalls);
      if(commonCalls == null || commonCalls.Count == 0) idx++;
      else idx = idx + commonCalls.Count + 1;      
    }while(idx < _MethodCallCollection.Count - 1);
  }
  //------------------------------------------------------------------------
  private void DefineReplacements(MethodCallReplacementInfo info){
    // Runs after MarkCommonMethodCalls in ProcessMethodCallCollection, so each range already knows
    // its group when it defines its replacements.
    if(info == null) return;
    for(int i = 0;i<this._MethodCallCollection.Count;i++)
      this._MethodCallCollection[i].DefineSignatureReplacements(info,true);
  }
  //-------------------------------------------------------------------------
  private void ReplaceCommonReplacements(){
    if(_MethodCallCollection.Count < 2) return;
    int idx = 0;
    do{
      MethodCallRange call = this._MethodCallCollection[idx];
      ArrayList commonCalls = this.GetCommonMethodCalls(call,new CompareMethodCallsHandler(this.HaveCommonDeclarationList));
      this.CombineCommonReplacements(call,commonCalls);   
      idx++;      
    }while(idx < this._MethodCallCollection.Count-1);     
  }
  //----------------------------------------------------------------------------
  private void DefinePastePoints(){
    // Paste points depend on the replacements defined just before, which is why
    // ProcessMethodCallCollection calls this last.
    for(int i = 0;i<this._MethodCallCollection.Count;i++)
      this._MethodCallCollection[i].DefineSignaturePastePoints();
  }
  //------------------------------------------------------------------------
  private void ProcessMethodCallCollection(MethodCallReplacementInfo info){
    // mark common method calls into one collection
    this.MarkCommonMethodCalls();
    // define signature changes for collection items or for hostMethodBody
    this.DefineReplacements(info);    
    // define source positions in method body for each changed member of collection
    this.DefinePastePoints();    
  }
  //------------------------------------------------------------------
  private TagText GetNameTagFromLine(string name,string line){    
    //-----------------------
    TagText nameTag = new TagText(-1,-1,String.Empty);        
    // Returns a tag with -1 bounds when name or line is empty, when the line has no "(" or when
    // name is absent before it.
    if(name == String.Empty)     return nameTag;
    if(line == String.Empty)     return nameTag;
    //-----------------------
    int bracketIdx = line.IndexOf("(");
    if(bracketIdx < 0)           return nameTag;
    string buffer = line.Substring(0,bracketIdx);    
    // Only the text before the first "(" is searched and the last match wins: for name "Foo" and
    // line "x = Foo(a);" the buffer is "x = Foo", firstIdx is 4 and lastIdx 7 (exclusive).
    int firstIdx = buffer.LastIndexOf(name);
    int lastIdx = -1;
    // lastIdx is set only when the name was found, so the check below comes down to firstIdx >= 0.
    if(firstIdx > -1) lastIdx = firstIdx + name.Length;
    if((firstIdx>=0)&&(lastIdx >= 0))
      nameTag = new TagText(firstIdx,lastIdx,name);
    return nameTag;      
  }
  //------------------------------------------
  private ArrayList GetNewNameRanges(string name,string text){
    //---------------
    ArrayList ranges = new ArrayList();
    //---------------
    StringCollection lines = DevExpress.SolriNex.Core.SolriNex.StrUtil.CollectionFromString(text);
    // An empty or missing text gives no ranges.
    if(lines == null) return ranges;
    if(lines.Count == 0) return ranges;
    //---------------
    for(int i = 0;i<lines.Count;i++){
      string line = lines[i];
      TagText tag =  GetNameTagFromLine(name,line);
      if((tag.StartIndex >= 0)&&(tag.EndIndex    >= 0) &&(tag.Text != String.Empty)){                
        // Indices become 1-based and relative to the given text, not to the document: the tag
        // (4,7) on the first line gives SourceRange (1,5,1,8); each line yields at most one range.
        SourceRange range = new SourceRange(i+1,tag.StartIndex+1,i+1,tag.EndIndex+1);
        ranges.Add(range);
      }
    }
    return ranges;
  }
  //---------------------------------------
  private bool MethodCallIsLinked(MethodCallRange methodCallRange){
    //-------------
    if(methodCallRange == null) return false;
    // A call counts as linked only when it has its own NameLinkList and a Document, and the
    // replacer's link list belongs to that same document.
    if(methodCallRange.NameLinkList == null) return false;
    if(methodCallRange.Document == null) return false;     
    //-------------
    if(this._NameLinksList == null) return false;    
    return (this._NameLinksList.TextDocument == methodCallRange.Document);    
  }
  //--------------------------------------
  private void SetMethodCallLinks(SmartSetTextChange change,MethodCallRange methodCallRange){
    // Scans change.NewText, so SetVariableLinks must already have removed the name tags from it,
    // which SetLinks ensures by calling it first.
    if(change == null) return;    
    if(!MethodCallIsLinked(methodCallRange)) return;    
    //-------------------
    ArrayList ranges = GetNewNameRanges(methodCallRange.NewMethodName,change.NewText);
    //-------------------
    for(int i = 0;i<ranges.Count;i++){
      SourceRange range = (SourceRange)ranges[i];
      // Empty ranges are skipped and each kept one joins the shared _NameLinksList under the new
      // method name.
      if(range.IsEmpty) continue;
      LinkRange linkRange  = new LinkRange(this._NameLinksList,range,methodCallRange.NewMethodName);
      change.LinkRanges.Add(linkRange);
    }    
  }
  //--------------------------------------
  private void SetVariableLinks(SmartSetTextChange change){
    // RemoveNameTags strips the name tags from the text through the ref buffer and returns them as
    // TagText entries.
    if(change == null) return;
    string buffer = change.NewText;
    ArrayList nameTags = DevExpress.SolriNex.Core.SolriNex.StrUtil.RemoveNameTags(ref buffer);
    // NewText must hold the text without tags before ToSourceRange runs, since the tag indices
    // refer to that text.
    change.NewText = buffer;
    for(int i = 0;i < nameTags.Count;i++){
      TagText tag = (TagText)nameTags[i];
      string varName               = tag.Text;
      SourceRange linkRange        = DevExpress.SolriNex.Core.SolriNex.StrUtil.ToSourceRange(change.NewText,tag.StartIndex,tag.EndIndex);      
      // Variable links are created with a null list, unlike method name links, which join
      // _NameLinksList.
      LinkRange linkRangeForChange = new LinkRange(null,linkRange,varName);
      change.LinkRanges.Add(linkRangeForChange);      
    }        
  }
  //--------------------------------------
  private void SetLinks(SmartSetTextChange change,MethodCallRange methodCallRange){            
    // Variable tags are removed first so that the method name search in SetMethodCallLinks sees
    // the text without tags.
    this.SetVariableLinks(change);   
    // set method call name link ranges 
    this.SetMethodCallLinks(change,methodCallRange);    
  }
  //-------------------------------------------
  private LineTerminatorOptions GetStartTerminatorOptions(MethodCallRange methodCallRange){            
    //-------------
    LineTerminatorOptions startTerminatorOptions = LineTerminatorOptions.Detect;
    //-------------
    if(methodCallRange == null) return startTerminatorOptions;
    //-------------    
    if(DevExpress.SolriNex.Core.SolriNex.Language.Active == "CSharp") return startTerminatorOptions;
    // Every branch returns Detect, including the CSharp branch.
    return startTerminatorOptions;                       
  }
  //-------------------------------------
  private string GetVariableExpressions(MethodCallRange methodCallRange){
    // Joined lines are trimmed, so a collection of blank lines ends up as String.Empty, which
    // GetChangeFromVariables and GetCommonChage treat as nothing to insert.
    if(methodCallRange == null) return String.Empty;        
    string variableExpressions = DevExpress.SolriNex.Core.SolriNex.StrUtil.JoinLines(methodCallRange.NewVariables);                
    return variableExpressions.Trim();
  }
  //-------------------------------------
  private string GetBaseExpressions(MethodCallRange methodCallRange){
    // Trimmed for the same reason: GetChangeFromBaseExpressions and GetCommonChage skip an empty
    // result.
    if(methodCallRange == null) return String.Empty;    
    string baseExpressions = DevExpress.SolriNex.Core.SolriNex.StrUtil.JoinLines(methodCallRange.BaseExpressions)    ;                    
    return baseExpressions.Trim();
  }
  //----------------------------------------------------
  private StringCollection SplitLinesInCollection(StringCollection collection){
    // -------------
    StringCollection splittedLines = new StringCollection();
    //--------------
    if(collection == null) return splittedLines;
    if(collection.Count == 0) return splittedLines;    
    //----------------
    for(int i = 0; i< collection.Count; i++){
      string[] lines = DevExpress.SolriNex.Core.SolriNex.StrUtil.SplitLines(collection[i],true);
      splittedLines.AddRange(lines);
    }
    return splittedLines;    
  }
  //--------------------------------------
  private string GetCurrentText(MethodCallRange methodCallRange){
    if(methodCallRange == null) return string.Empty;
    // -------------
    string baseText = methodCallRange.TextBuffer.Text;    
    // JoinLines is told whether any buffer text follows; if Text is null the concatenation below
    // treats it as empty.
    bool baseTextAvailable = ((baseText != null)&&(baseText.Length > 0));
    string currentExpressions = DevExpress.SolriNex.Core.SolriNex.StrUtil.JoinLines(methodCallRange.CurrentExpressions,
                                                           baseTextAvailable);    
    // Current expressions come first, then the call's own buffer text; the whole string replaces
    // PasteRange.
    return currentExpressions + baseText;                                      
  }  
  //---------------------------------------
  private string GetCommonText(string firstText,string secondText){
    //--------------
    if((firstText == null)||(firstText == String.Empty))
      if((secondText == null)||(secondText == String.Empty)) 
        return String.Empty;
    // If both texts are null or empty the nested check above already returned String.Empty;
    // otherwise a single non-empty side is returned unchanged.
    if((firstText == null)||(firstText == String.Empty)) return secondText;
    if((secondText == null)||(secondText == String.Empty)) return firstText;
    // Joined with a CRLF: "int a;" and "F(a);" give "int a;\r\nF(a);".
    return string.Format("{0}{1}{2}",firstText,"\r\n",secondText);    
  }
  //---------------------
  private bool CanGetCommonChage(MethodCallRange methodCallRange){
    if(methodCallRange == null) return false;
    if(methodCallRange.NewVariablesPoint.IsEmpty) return false;
    if(methodCallRange.BaseExpressionsPoint.IsEmpty) return false;
    // Both points must be set and equal; only then can one insert carry the variables and the base
    // expressions together.
    return (methodCallRange.NewVariablesPoint == methodCallRange.BaseExpressionsPoint);   
  }

  //----------------------------------------------------
  private Change GetChangeFromVariables(DocChangeElement parent,MethodCallRange methodCallRange){    
    // get string text from call variables                
    string variableExpressions = this.GetVariableExpressions(methodCallRange);       
    // get new variables source point
    SourcePoint newVariablesPoint = methodCallRange.NewVariablesPoint;    
    // A null result means nothing to insert here, either because the text is empty or because no
    // point was defined.
    if( variableExpressions  == String.Empty)      return null;    
    if(newVariablesPoint.IsEmpty)      return null;
    // get change 
    SmartInsertTextChange change = new SmartInsertTextChange(parent,newVariablesPoint,
                                                             variableExpressions);    
    // set name links for variables
    this.SetLinks(change,methodCallRange);
    // set indention parameters
    change.StartTerminatorOptions = LineTerminatorOptions.Detect;
    change.EndTerminatorOptions = LineTerminatorOptions.Detect;   
    return change;    
  }

  //----------------------------------------------------
  private Change GetChangeFromBaseExpressions(DocChangeElement parent,MethodCallRange methodCallRange){    
    // get string text from base expressions collection
    string baseExpressions = this.GetBaseExpressions(methodCallRange);                                     
    // get baseExpressions source point
    SourcePoint baseExpressionsPoint = methodCallRange.BaseExpressionsPoint;
    // Null when there are no base expressions or no paste point for them.
    if(baseExpressions == String.Empty)      return null;    
    if(baseExpressionsPoint.IsEmpty)         return null;
    // get change
    SmartInsertTextChange change = 
      new SmartInsertTextChange(parent,baseExpressionsPoint,baseExpressions); 
    // set links
    this.SetLinks(change,methodCallRange);
    // define indention parameters
    change.StartTerminatorOptions = LineTerminatorOptions.Detect;
    change.EndTerminatorOptions = LineTerminatorOptions.Detect;
    return change;   

  }
  //---------------------------------------------------------
  private Change GetChangeFromCurrentExpressions(DocChangeElement parent,
                                                 MethodCallRange methodCallRange){    
    // get full current method call text
    string currentText = this.GetCurrentText(methodCallRange);                     
    // get current expressions (or method call itself) source range
    SourceRange pasteRange = methodCallRange.PasteRange;
    // Unlike the two inserts, this change overwrites the whole PasteRange with the rebuilt call
    // text.
    if(currentText  == String.Empty)      return null;    
    if(pasteRange.IsEmpty)                return null;
    // get change
    SmartSetTextChange change = new SmartSetTextChange(parent,pasteRange,currentText);    
    // set links
    this.SetLinks(change,methodCallRange);
    // define indention parameters
    change.StartTerminatorOptions = this.GetStartTerminatorOptions(methodCallRange);
    change.EndTerminatorOptions = LineTerminatorOptions.Detect;
    change.PushStartBorder = true;
    change.PushEndBorder = false;
    return change;   

  }
  //-----------------------------------------------
  private Change GetCommonChage(DocChangeElement parent,MethodCallRange methodCallRange){
    //-------------
    string firstExpressions = this.GetVariableExpressions(methodCallRange);
    string secondExpressions = this.GetBaseExpressions(methodCallRange);
    string commonExpressions = this.GetCommonText(firstExpressions,secondExpressions);  
    //-------------
    SourcePoint newVariablesPoint = methodCallRange.NewVariablesPoint;

    // Inserts at NewVariablesPoint, which CanGetCommonChage has checked to equal
    // BaseExpressionsPoint, with the variables placed before the base expressions.
    if( commonExpressions  == String.Empty)      return null;    
    if(newVariablesPoint.IsEmpty)                return null;
    //-------------
    SmartInsertTextChange change = 
      new SmartInsertTextChange(parent,newVariablesPoint,commonExpressions);    
    this.SetLinks(change,methodCallRange);
    change.StartTerminatorOptions = LineTerminatorOptions.Detect;
    change.EndTerminatorOptions = LineTerminatorOptions.Detect;
    return change;    
  }
  //----------------------------------------------
  private DocChangeElement GetChangeElementFromMethodCallRange(MethodCallRange methodCallRange){
    // if given method call range is empty, return null
    if(methodCallRange == null) return null;
    // create change element
    DocChangeElement changeElement = null;
    // Without a Document the element is built from SourceFile.
    if(methodCallRange.Document == null)
      changeElement = new DocChangeElement(methodCallRange.SourceFile);
    else
      changeElement = new DocChangeElement(methodCallRange.Document);
    // create changes
    if(this.CanGetCommonChage(methodCallRange)){
      // if new variables and base expressions are in the same place, get common change
      Change commonChange  = this.GetCommonChage(changeElement,methodCallRange);      
      // add change into change element
      changeElement.AddChange(commonChange);      
    }else{       
      // get change from new variables collection
      Change variableChage = this.GetChangeFromVariables(changeElement,methodCallRange);            
      // get change from base expressionss collection
      Change baseChage     = this.GetChangeFromBaseExpressions(changeElement,methodCallRange);            
      // add changes into changeElement      
      changeElement.AddChange(variableChage);
      // Variables are added before base expressions, and the current expression change is always
      // added last after either branch.
      changeElement.AddChange(baseChage);
    }
    // get change from current expressions
    Change currentChage    = this.GetChangeFromCurrentExpressions(changeElement,methodCallRange);            
    // add changes into changeElement      
    changeElement.AddChange(currentChage);    
    // return result
    return changeElement;
  }
  //-------------------------------------------------
  private void InitializeDocChangeElements(){
    // if collection is not allocated, return
    if(this._MethodCallCollection == null) return;    
    // get changes for each method call range in collection 
    for(int i = 0;i<_MethodCallCollection.Count;i++){
      // Only a null entry yields no element, so every other remaining call range contributes
      // exactly one element.
      DocChangeElement changeElement =this.GetChangeElementFromMethodCallRange(_MethodCallCollection[i]);
      if(changeElement == null) continue;
      this.AddChangeElement(changeElement);
    }      
  }
  //---------------------------------------------------------------------
  private void CleanUp(){
    // After this GetChangeNecessity returns false and BeginUpdate returns at once.
    this._MethodCallCollection = null;
  }
  //---------------------------------------------------------------------  
  public bool Initialize(string newMethodName,int newReturnParamNumber,ArrayList paramsOrder){
    // set the result 
    bool result = false;
    //------------
    // recreate changes
    this.ClearChangeElements();
    //------------
    // check for difference between old and new signature
    if(!this.GetChangeNecessity(newMethodName,newReturnParamNumber,paramsOrder))
      return result;
    //------------
    // get method call replacement info
    this._ReplacementInfo = this.GetMethodCallReplacementInfo(newMethodName,newReturnParamNumber,paramsOrder);
    //------------
    try{
      // Source is reparsed if its text changed before the call ranges are processed, so that
      // processing works on up-to-date parse data.
      DevExpress.SolriNex.Core.SolriNex.Source.ParseIfTextChanged();
      //------------
      // process method call collection
      this.ProcessMethodCallCollection(this._ReplacementInfo);            
      //------------
      // initialize doc changeElements
      this.InitializeDocChangeElements();
      // Reached only if processing and element building finish without throwing; an exception
      // still propagates, since there is no catch.
      result = true;
    }finally{
      // Runs whether or not an exception is thrown, but not when the necessity check fails
      // earlier, so in that case the collection is kept for another attempt.
      this.CleanUp();
    }
    return result;
  }
  //--------------------------------
  public bool GetChangeNecessity(string newMethodName,int newReturnParamNumber,
                                 ArrayList paramsOrder){
    // Without a collection, for example after a completed Initialize, no change is ever reported
    // as needed.
    if(this._MethodCallCollection == null) return false;
    return this._MethodCallCollection.GetChangeNecessity(newMethodName,newReturnParamNumber,paramsOrder);
  }  
  //---------------------------------------------------
  // returns all method call in given range into ReplacementInfoCollection 
  public void BeginUpdate(SourceRange range){
    // An empty range or a dropped collection leaves the previous capture untouched.
    if(range == SourceRange.Empty) return;
    if(_MethodCallCollection == null) return;
    // Each call clears the capture again; only calls whose PasteRange lies fully inside range are
    // kept, in collection order.
    this._RefreshedMethodCalls.Clear();
    // get all method calls in range       
    for(int i = 0;i < this._MethodCallCollection.Count;i++)
      if(range.Contains(this._MethodCallCollection[i].PasteRange)) 
        this._RefreshedMethodCalls.Add(this._MethodCallCollection[i]);   
  }
  //---------------------------------------------------
  public void EndUpdate(ArrayList editPoints) {
    if(editPoints == null) return;
    if(editPoints.Count == 0) return;
    if(this._RefreshedMethodCalls.Count == 0) return;
    // Two edit points per captured call are expected: three calls need six points, and points 4
    // and 5 restore the third. Integer division lets seven points pass too, with the last ignored.
    if(editPoints.Count/2 != this._RefreshedMethodCalls.Count) return;
    try{                  
      for(int i =0;i <editPoints.Count/2;i++){
        EditPoint startPoint = editPoints[2*i] as EditPoint;
        EditPoint endPoint = editPoints[2*i+1] as EditPoint;
        (this._RefreshedMethodCalls[i] as MethodCallRange).SetPasteRangePoints(startPoint,endPoint);
      }      
    }catch (Exception e) {        
      // Errors during the restore are logged and not rethrown.
      Log.SendError("MethodCallReplacer : can not restore deleted EditPoits {0}", new object[]{e.Message});
    }finally{
      // The capture is cleared even after an error, so each EndUpdate must follow its own
      // BeginUpdate.
      this._RefreshedMethodCalls.Clear();      
    }    
  }
  //----------------------
  public void ExecuteAllChanges(string newMethodName,
                                int newReturnParamNumber,
                                ArrayList paramsOrder){
    // Changes are applied only when Initialize reports success; Initialize clears earlier change
    // elements first.
    if(this.Initialize(newMethodName,newReturnParamNumber,paramsOrder))
      base.ExecuteAllChanges();
  }
  //-----------------------------------
  public void SetNameLinkList(ILinkedIdentifierList list){
    // A null list is ignored and any earlier list stays in place.
    if(list == null) return;
    this._NameLinksList = list;    
  }
  //------------------------------
  public void SetReturnParamName(string name){
    // Not checked for null; whatever is set here is copied into the info at the next Initialize.
    this._ReturnParamName = name;
  }
}//class

}//namespace
