using System;
using System.Collections.Specialized;

namespace DevExpress.SolriNex.StructuralParser.Language.Preprocessing
{
	/// <summary>
	/// A preprocessor symbol as #define declares it: the text of its definition, and where its
	/// name stands (the file's path and the name's range).
	/// </summary>
	public class DefineBase
	{
		readonly string _ConstantDefinition;
		SourceRange _NameRange = SourceRange.Empty;
		string _Path;

		public DefineBase(string constantDefinition)
		{
			_ConstantDefinition = constantDefinition;
		}
		public string ConstantDefinition
		{
			get { return _ConstantDefinition; }
		}
		public SourceRange NameRange
		{
			get { return _NameRange; }
			set { _NameRange = value; }
		}
		public string Path
		{
			get { return _Path; }
			set { _Path = value; }
		}
	}

	/// <summary>
	/// An object-like macro: #define NAME definition.
	/// </summary>
	public class DefineConst : DefineBase
	{
		public DefineConst(string constantDefinition)
			: base(constantDefinition)
		{
		}
	}

	/// <summary>
	/// A function-like macro: #define NAME(params) definition.
	/// </summary>
	public class DefineMacro : DefineBase
	{
		readonly ParamsStringCollection _Params;

		public DefineMacro(string constantDefinition, ParamsStringCollection parameters)
			: base(constantDefinition)
		{
			_Params = parameters;
		}
		public ParamsStringCollection Params
		{
			get { return _Params; }
		}
	}

	/// <summary>
	/// The parameter names of a function-like macro, in order.
	/// </summary>
	public class ParamsStringCollection : StringCollection
	{
	}
}
