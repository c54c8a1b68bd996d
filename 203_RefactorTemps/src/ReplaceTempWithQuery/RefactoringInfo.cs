/*
 * Holds everything gathered for turning one local variable into a query member: the target
 * element, its initializer, the member that contains it, the variables the initializer reads, the
 * generated member text with its calling text, and the built Method or Property.
 * RefactoringInfoBuilder fills each field in a fixed order and then reads them back to generate
 * code. The derived flags are computed from Target and Parameters each time they are read, so they
 * follow later changes to those fields.
 */
using System.Collections;
using System;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
namespace Refactor_Temps.ReplaceTempWithQuery
{
	#region RefactoringInfo
	public class RefactoringInfo
	{
		string _QueryName;
		string _Code;
		string _CallingCode;
		string _CallingCodeExpansion;
		TypeReferenceExpression _ReturnType;
		LanguageElement _Target;
		LanguageElement _ParentCode;
		LanguageElement _Initializer;
		LanguageElementCollection _Parameters;
		CodeDependency _Dependencies;
		ArrayList _References;
		Method _Method;
		Property _Property;
	
		public RefactoringInfo()
		{
			// Parameters has no setter, so this collection is the only one the object ever holds;
			// the builder adds to it in place.
			_Parameters = new LanguageElementCollection();
		}

		public string QueryName
		{
		  get{return _QueryName;}
		  set 
		  {
			if (_QueryName == value)
			  return;
        
			_QueryName = value;
		  }
		}
    
		public LanguageElement Target
		{
		  get {return _Target;}
		  set 
		  {
			if (_Target == value)
			  return;

			_Target = value;
		  }
		}
    
     
		public LanguageElement Initializer
		{
		  get {return _Initializer;}
		  set 
		  {
			if (_Initializer == value)
			  return;

			_Initializer = value;
		  }
		}
    
		public string Code
		{
		  get{return _Code;}
		  set 
		  {
			if (_Code == value)
			  return;
        
			_Code = value;
		  }
		}
    
		/// <summary>
		/// True exactly when no parameters are needed; for example, an initializer that reads two
		/// locals gives Count 2, so IsProperty is false and IsMethod is true.
		/// </summary>
		public bool IsProperty
		{
			get
			{
				if (_Parameters == null)
					return false;
      
				return _Parameters.Count == 0;
			}
		}

		public bool IsMethod
		{
			get
			{
				return !IsProperty;
			}
		}
		public string CallingCode
		{
		  get{return _CallingCode;}
		  set 
		  {
			if (_CallingCode == value)
			  return;
        
			_CallingCode = value;
		  }
		}

	
		public string CallingCodeExpansion
		{
		  get{return _CallingCodeExpansion;}
		  set 
		  {
			if (_CallingCodeExpansion == value)
			  return;
        
			_CallingCodeExpansion = value;
		  }
		}

		public LanguageElementCollection Parameters
		{
		  get {return _Parameters;}
		}

		public TypeReferenceExpression ReturnType
		{
		  get {return _ReturnType;}
		  set 
		  {
			if (_ReturnType == value)
			  return;
        
			_ReturnType = value;
		  }
		}

		public CodeDependency Dependencies
		{
		  get {return _Dependencies;}
		  set 
		  {
			if (_Dependencies == value)
			  return;

			_Dependencies = value;
		  }
		}

		/// <summary>
		/// False when there is no target or it is not inside a method; otherwise true only if that
		/// method has a name qualifier.
		/// </summary>
		public bool IsInsideImplementationMethod
		{
		  get 
		  {
			if (Target == null)
			  return false;

			Method member = Target.GetParentMethod();
			if (member == null)
			  return false;
			return (member.NameQualifier != null);
		  }
		}

		/// <summary>
		/// Target must already be set, because it is dereferenced without a check; only a class
		/// gives true, while a struct, interface or module gives false.
		/// </summary>
		public bool IsInsideNativeType
		{
		  get 
		  {
			LanguageElement parentTypeElement = Target.GetParentClassInterfaceStructOrModule();
			if (parentTypeElement == null)
			  return false;

			return (parentTypeElement.ElementType == LanguageElementType.Class); 
		  }
		}

		public LanguageElement ParentCode
		{
		  get {return _ParentCode;}
		  set {_ParentCode = value;}
		}

		public ArrayList References
		{
		  get {return _References;}
		  set {_References = value;}
		}

		public Method Method
		{
		  get {return _Method;}
		  set {_Method = value;}
		}

		public Property Property
		{
		  get {return _Property;}
		  set {_Property = value;}
		}
		
		/// <summary>
		/// Reads the active text document at each call, and returns an empty string when no
		/// document is active.
		/// </summary>
		public string FileName
		{
			get
			{
				Document document = SolriNex.Documents.ActiveTextDocument;
				if (document == null)
					return String.Empty;

				return document.FullName;
			}
		}
	}
	#endregion RefactoringInfo
}
