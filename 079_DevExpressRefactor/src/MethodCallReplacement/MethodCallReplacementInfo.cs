using System;
using System.Collections;
namespace DevExpress.Refactor.MethodCallReplacement {
/// <summary>
/// Holds the target signature that every call site is rewritten to match.
/// </summary>
public class MethodCallReplacementInfo{
  // method signature changes
  private string    _InitialReturnParamName; // return parameter name in hosting method body
  private string    _NewMethodName;          // new called method NAME   
  private int       _NewReturnParamNumber;   // new return parameter index 
  private ArrayList _NewParamsOrder;         // new method parameters order 
  //-------------------------------------------------------------
  public MethodCallReplacementInfo(){
    this.ClearFields();    
  }
  //-------------------------------------
  private void ClearFields(){    
    this._InitialReturnParamName = String.Empty; // return parameter name in hosting method body
    this._NewMethodName = String.Empty;          // new called method NAME   
    // -2 serves as the unset value, distinct from any real index and from -1.
    this._NewReturnParamNumber = -2;             // new return parameter index 
    this._NewParamsOrder = new ArrayList();      // new method parameters order 
  }
  //------------------------------------
  public string InitialReturnParamName{
    get{return this._InitialReturnParamName;}
    set{this._InitialReturnParamName = value;}
  }
  //------------------------------------
  public string NewMethodName{
    get{return this._NewMethodName;}
    set{this._NewMethodName = value;}
  }
  //-------------------------------------
  public int NewReturnParamNumber{
    get{return this._NewReturnParamNumber;}
    set{this._NewReturnParamNumber = value;}
  }
  //-------------------------------------
  public ArrayList NewParamsOrder{
    get{return this._NewParamsOrder;}
    set{this._NewParamsOrder = value;}
  }
    }
}
