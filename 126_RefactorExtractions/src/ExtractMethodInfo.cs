/*
 * Holds the state of one extract-method refactoring: the generated method and prototype, the
 * selection and target element it came from, the call-site code, the argument and parameter names,
 * and the return-value and return-flag data. The constructor allocates the calling-side collection
 * and builder, the argument collection and the parameter-name list, so these start empty rather
 * than null; every other field stays null or default until it is set. GetCallingSideString prefers
 * code generated from the first method call in CallingSide and otherwise falls back to the text in
 * CallingSideBuilder. CountOutParameters reads the parameter list of ExtractedMethod.
 */
using System;
using System.Text;
using System.Collections.Specialized;

// This block of code is needed for proper automatic indent
// inside namespace and class.
#pragma warning disable 1587
/// <summary>
/// Represents <see cref="Refactor_Extractions"/> namespace.
/// </summary>
#pragma warning restore 1587
namespace Refactor_Extractions
{
    using DevExpress.SolriNex.StructuralParser;
    using DevExpress.SolriNex.Core;

    public class ExtractMethodInfo
    {
        #region Private Fields

		private Method _ExtractedMethod;
		private MethodPrototype _ExtractedMethodPrototype;
		private Param _ReturnParameter;
		private Param _ReturnFlag;
		private Expression _Expression;
		private LanguageElementCollection _CallingSide;
		private ExpressionCollection _Arguments;
		private Variable _ReturnedValue;
		private Variable _ReturnFlagVariable;
		private StringBuilder _CallingSideBuilder;
		private string _InvokeExpression;
		private string _ExtractedCodeBody;
		private bool _IsExpressionExtract;
		private ExtractMethodOptions _Options;
		private LanguageElement _Target;
		private SourceRange _SelectionRange;
		/// <summary>
		/// Parameter names, matched by index to the entries of ExtractedMethod.Parameters when
		/// preview data is built, so the two lists must stay in the same order.
		/// </summary>
		private StringCollection _Parameters;

		private string _BlockStartTag;
		private string _BlockEndTag;

        #endregion region Private Fields

        public ExtractMethodInfo()
        {
            _CallingSide = new LanguageElementCollection();
            _CallingSideBuilder = new StringBuilder();
            _Arguments = new ExpressionCollection();
            _Parameters = new StringCollection();
        }

		/// <summary>
		/// Starts from the builder's text. If CallingSide contains a MethodCall, the first one
		/// found is regenerated as code, its trailing line terminator is removed, and that result
		/// replaces the builder text; later elements are ignored. A null or empty CallingSide, or
		/// one with no method call, returns the builder text, which is empty if nothing was
		/// appended.
		/// </summary>
		public string GetCallingSideString()
		{
			string callingSide = CallingSideBuilder.ToString();
			LanguageElementCollection calls = CallingSide;
			if (calls != null)
			{
				foreach (LanguageElement element in calls)
				{
					if (element is MethodCall)
					{
						callingSide = SolriNex.Language.GenerateElement(element);
						callingSide = SolriNex.StrUtil.RemoveLastLineTerminator(callingSide);
						break;
					}
				}
			}
			return callingSide;
		}

        /// <summary>
        /// Returns zero when no method has been extracted. Otherwise it counts the entries of the
        /// method's parameter list that are Param with IsOutParam set, skipping entries of any
        /// other type. The preview legend uses this count as a floor for its output tally.
        /// </summary>
        public int CountOutParameters()
        {
            if (_ExtractedMethod == null)
            {
                return 0;
            }
            int outCount = 0;
            LanguageElementCollection parameters = _ExtractedMethod.Parameters;
            // The count is read once into i when the loop starts.
            for (int i = parameters.Count, index = 0; index < i; ++index)
            {
                Param p = parameters[index] as Param;
                if (p != null && p.IsOutParam)
                {
                    ++outCount;
                }
            }
            return outCount;
        }

        #region Public Properties

		public Method ExtractedMethod
		{
			get
			{
				return _ExtractedMethod;
			}
			set
			{
				if (_ExtractedMethod == value)
				{
					return;
				}
				_ExtractedMethod = value;
			}
		}

		public LanguageElementCollection CallingSide
		{
			get
			{
				return _CallingSide;
			}
			set
			{
				if (_CallingSide == value)
				{
					return;
				}
				_CallingSide = value;
			}
		}

		/// <summary>
		/// No setter: callers append to this one builder instead of replacing it.
		/// </summary>
		public StringBuilder CallingSideBuilder
		{
			get
			{
				return _CallingSideBuilder;
			}
		}

		public Param ReturnParameter
		{
			get
			{
				return _ReturnParameter;
			}
			set
			{
				if (_ReturnParameter == value)
				{
					return;
				}
				_ReturnParameter = value;
			}
		}

		/// <summary>
		/// True whenever a ReturnFlag parameter has been assigned; ReturnFlagVariable is not
		/// consulted.
		/// </summary>
		public bool HasReturnFlag
		{
			get
			{
				return (_ReturnFlag != null);
			}
		}

		public Param ReturnFlag
		{
			get
			{
				return _ReturnFlag;
			}
			set
			{
				if (_ReturnFlag == value)
				{
					return;
				}
				_ReturnFlag = value;
			}
		}

		public Variable ReturnedValue
		{
			get
			{
				return _ReturnedValue;
			}
			set
			{
				if (_ReturnedValue == value)
				{
					return;
				}
				_ReturnedValue = value;
			}
		}

		public ExpressionCollection InvokeArguments
		{
			get
			{
				return _Arguments;
			}
			set
			{
				_Arguments = value;
			}
		}

		public string InvokeExpression
		{
			get
			{
				return _InvokeExpression;
			}
			set
			{
				_InvokeExpression = value;
			}
		}

		public string ExtractedCodeBody
		{
			get
			{
				return _ExtractedCodeBody;
			}
			set
			{
				_ExtractedCodeBody = value;
			}
		}

		public Variable ReturnFlagVariable
		{
			get
			{
				return _ReturnFlagVariable;
			}
			set
			{
				_ReturnFlagVariable = value;
			}
		}

		public ExtractMethodOptions Options
		{
			get
			{
				return _Options;
			}
			set
			{
				_Options = value;
			}
		}

		public bool IsExpressionExtract
		{
			get
			{
				return _IsExpressionExtract;
			}
			set
			{
				_IsExpressionExtract = value;
			}
		}

		public LanguageElement Target
		{
			get
			{
				return _Target;
			}
			set
			{
				if (_Target == value)
				{
					return;
				}
				_Target = value;
			}
		}

		public SourceRange SelectionRange
		{
			get
			{
				return _SelectionRange;
			}
			set
			{
				if (_SelectionRange == value)
				{
					return;
				}
				_SelectionRange = value;
			}
		}

		/// <summary>
		/// Read-only like CallingSideBuilder, so callers fill the list in place.
		/// </summary>
		public StringCollection Parameters
		{
			get
			{
				return _Parameters;
			}
		}

        public MethodPrototype ExtractedMethodPrototype
        {
            get
            {
                return _ExtractedMethodPrototype;
            }
            set
            {
                _ExtractedMethodPrototype = value;
            }
        }

        public Expression Expression
        {
            get
            {
                return _Expression;
            }
            set
            {
                _Expression = value;
            }
        }

		public string BlockStartTag
		{
			get
			{
				return _BlockStartTag;
			}
			set
			{
				_BlockStartTag = value;
			}
		}

		public string BlockEndTag
		{
			get
			{
				return _BlockEndTag;
			}
			set
			{
				_BlockEndTag = value;
			}
		}


	    #endregion region Public Properties
	}
}
