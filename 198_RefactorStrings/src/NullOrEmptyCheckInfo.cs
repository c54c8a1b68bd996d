/*
 * Recognizes source expressions that test a string for null or emptiness, such as s == null, s !=
 * "", s == String.Empty, s.Length == 0, s.Length > 0, s.Length < 1 and the Is/IsNot Nothing type
 * checks, and records what each one tests. A NullOrEmptyCheck is built from one relational or
 * type-check operation: it resolves the compared reference, sets the check type from the other
 * operand, then accepts or rejects the operator and notes whether the test is negated. Only a
 * fully recognized expression ends with IsValid true; otherwise the object keeps its reset
 * defaults. NullOrEmptyCheckCollection holds these results as a typed list, and NullOrEmptyUtils
 * finds the outermost logical operation around an element.
 */
using System;
using System.Collections;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.UserControls;

namespace Refactor_Strings
{
    /// <summary>
    /// Classifies a single comparison once, in its constructor; after that only IsUsed can change.
    /// </summary>
    public class NullOrEmptyCheck
    {
        #region Consts

        /// <summary>
        /// Full type names compared against resolved elements, and the member name that marks a
        /// string length access.
        /// </summary>
        private const string STR_SystemString = "System.String";
        private const string STR_SystemInt32 = "System.Int32";
        private const string STR_Length = "Length";

        #endregion

        #region Fields

        /// <summary>
        /// Full signature of the tested string; for s.Length it is the signature of s, not of
        /// Length.
        /// </summary>
        private string _ReferenceName;
        private NullOrEmptyCheckType _CheckType;
        private RelationalOperator _Operator;
        private SourceRange _Range;
        /// <summary>
        /// Stays empty unless the comparison sits directly inside an and/or operation.
        /// </summary>
        private SourceRange _ParentLogicalOperationRange;
        /// <summary>
        /// Arguments of an indexer operand such as args[0] == null; null when no indexer was
        /// involved.
        /// </summary>
        private ExpressionCollection _IndexerArguments;
        private bool _IsValid;
        private bool _IsUsed;
        /// <summary>
        /// True when the comparison is the negated form, meaning the string is not null or not
        /// empty, e.g. != null or Length &gt; 0.
        /// </summary>
        private bool _IsInvertion;
        private bool _IsIndexer;

        #endregion

        #region SetUpFields

        /// <summary>
        /// Both constructors call this first, so a rejected expression leaves Unknown, an empty
        /// name, empty ranges and IsValid false.
        /// </summary>
        private void SetUpFields()
        {
            _ParentLogicalOperationRange = SourceRange.Empty;
            _CheckType = NullOrEmptyCheckType.Unknown;
            _ReferenceName = String.Empty;
            _IndexerArguments = null;
            _IsInvertion = false;
            _IsIndexer = false;
            _IsValid = false;
            _IsUsed = false;
            _Range = SourceRange.Empty;
        }
        
        #endregion

        #region Constructor

        /// <summary>
        /// Handles ==, !=, &lt;, &lt;= and &gt; comparisons; check IsValid before using any other
        /// property.
        /// </summary>
        public NullOrEmptyCheck(RelationalOperation operation)
        {
            SetUpFields();
            AddFromRelationalOperation(operation);
        }

        /// <summary>
        /// Handles the Is/IsNot Nothing form of a null test.
        /// </summary>
        public NullOrEmptyCheck(TypeCheck operation)
        {
            SetUpFields();
            AddFromTypeCheckOperation(operation);
        }
      
        #endregion

        #region Private methods
        /// <summary>
        /// Derives the check type from the operand opposite the reference; isString says whether
        /// that reference is the string itself (true) or its Int32 Length (false). Any other
        /// operand leaves the type Unknown.
        /// </summary>
        private void SetCheckType(Expression expression, bool isString)
        {
            if (expression == null)
                return;
            if (expression is PrimitiveExpression)
            {
                PrimitiveExpression primitive = (PrimitiveExpression)expression;
                if (primitive.PrimitiveType == PrimitiveType.Void || primitive.PrimitiveType == PrimitiveType.Number) 
                {
                    if (isString)
                        _CheckType = NullOrEmptyCheckType.StringReferenceNull;
                }
                // The literal whose name is two double quotes is the empty string literal, matched
                // only against the string itself.
                if (primitive.PrimitiveType == PrimitiveType.String && expression.Name == "\"\"") 
                {
                    if (isString)
                        _CheckType = NullOrEmptyCheckType.StringReferenceEmpty;
                }
                else if (primitive.PrimitiveType == PrimitiveType.Number && !isString) 
                {
                    // Only the literals 0 and 1 count for a length: Length compared with 0 or with
                    // 1; any other number leaves the type Unknown.
                    switch (expression.Name)
                    {
                        case "0":
                            _CheckType = NullOrEmptyCheckType.IntReferenceAndZero;
                            break;
                        case "1":
                            _CheckType = NullOrEmptyCheckType.IntReferenceAndOne;
                            break;
                    }
                }
            }
            else if (expression is QualifiedElementReference || expression is CppQualifiedElementReference)
            {
                // Accepts String.Empty or the bracketed [String].Empty form, matching the
                // qualifier name without regard to case.
                if (expression.Name == "Empty" && expression.NodeCount == 1) 
                {
                    string qualifierName = ((LanguageElement)expression.Nodes[0]).Name.ToLower();
                    if (qualifierName == "string" || qualifierName == "[string]")
                        _CheckType = NullOrEmptyCheckType.StringReferenceEmpty;
                }
            }
        }

        /// <summary>
        /// Returns false when the operator cannot express this check type, which makes the caller
        /// drop the expression; on success it records whether the test is negated.
        /// </summary>
        private bool SetInversionField(RelationalOperation operation, RelationalOperator relationalOperator)
        {
            switch (_CheckType)
            {
                case NullOrEmptyCheckType.StringReferenceNull:
                case NullOrEmptyCheckType.StringReferenceEmpty:
                    switch (relationalOperator)
                    {
                        case RelationalOperator.Equality:
                            _IsInvertion = false;
                            break;
                        case RelationalOperator.Inequality:
                            _IsInvertion = true;
                            break;
                        default:
                            return false;
                    }
                    break;

                // For a length against 0, == and <= mean empty and != and > mean not empty; < and
                // >= are rejected.
                case NullOrEmptyCheckType.IntReferenceAndZero:
                    switch (relationalOperator)
                    {
                        case RelationalOperator.Equality:
                            _IsInvertion = false;
                            break;
                        case RelationalOperator.Inequality:
                            _IsInvertion = true;
                            break;
                        case RelationalOperator.LessOrEqual:
                            _IsInvertion = false;
                            break;
                        case RelationalOperator.GreaterThan:
                            _IsInvertion = true;
                            break;
                        default:
                            return false;
                    }
                    break;
                // Length < 1 is the only accepted form against 1, and it means empty.
                case NullOrEmptyCheckType.IntReferenceAndOne:
                    switch (relationalOperator)
                    {
                        case RelationalOperator.LessThan:
                            _IsInvertion = false;
                            break;
                        default:
                            return false;
                    }
                    break;

            }
            return true;
        }

        /// <summary>
        /// Resolves the reference's type and accepts either a System.String, with isString true, or
        /// a Length member of type System.Int32 whose qualifier resolves to a non-array
        /// System.String, with isString false. On acceptance it stores the string's signature in
        /// _ReferenceName.
        /// </summary>
        private bool IsValidReferenceType(ElementReferenceExpression reference , out bool isString)
        {
            isString = false;
            if (reference == null)
                return false;
            SourceTreeResolver resolver = new SourceTreeResolver(new SourceTreeResolverOptions());
            IElement resolvedElement = reference.Resolve(resolver);
            if (resolvedElement == null)
                return false;
            // A reference that resolves to a type reference is resolved once more to its element
            // type, so the full-name checks below compare actual type elements.
            if (resolvedElement is ITypeReferenceExpression)
            {
                ITypeReferenceExpression typeReference = ((ITypeReferenceExpression)resolvedElement).GetElementType();
                resolvedElement = resolver.ResolveType(typeReference) as ITypeElement;

                if (resolvedElement == null)
                    return false;
            }
            if (resolvedElement.FullName != STR_SystemString)
            {
                if (resolvedElement.FullName != STR_SystemInt32)
                    return false;
                // The name test is case-sensitive, so only a member spelled Length qualifies.
                if (reference.Name == STR_Length && reference.Qualifier != null)
                {
                    ElementReferenceExpression localReference = reference.Qualifier as ElementReferenceExpression;
                    if (localReference == null)
                        return false;
                    IElement resolvedLocalElement = localReference.Resolve(resolver);
                    if (resolvedLocalElement == null)
                        return false;
                    if (resolvedLocalElement is ITypeReferenceExpression)
                    {
                        ITypeReferenceExpression typeReference = (ITypeReferenceExpression)resolvedLocalElement;
                        // Excludes arr.Length on arrays, since only a string's length is an
                        // emptiness test here.
                        if (typeReference.IsArrayType)
                            return false;
                        ITypeReferenceExpression localTypeReference = typeReference.GetElementType();
                        resolvedLocalElement = resolver.ResolveType(localTypeReference) as ITypeElement;

                        if (resolvedLocalElement == null)
                            return false;
                    }
                    if (resolvedLocalElement.FullName != STR_SystemString)
                        return false;
                    // For s.Length the name recorded is that of s, so every check on the same
                    // string shares one ReferenceName.
                    _ReferenceName = localReference.FullSignature;
                }
                else
                    return false;
            }
            else
            {
                _ReferenceName = reference.FullSignature;
                isString = true;
            }
            return true;
        }

        /// <summary>
        /// Does nothing if either side is missing or the reference is not a string or string
        /// length, leaving the check type Unknown.
        /// </summary>
        private void CheckReferenceType(ElementReferenceExpression reference, Expression expression)
        {
            if (reference == null || expression == null)
                return;
            bool isString;
            if (!IsValidReferenceType(reference, out isString))
                return;
            SetCheckType(expression, isString);
        }

        /// <summary>
        /// Chooses the reference side in a fixed order: a plain reference on the left, then one on
        /// the right, then an indexer on the left, then one on the right. So null == s is handled
        /// like s == null. Example s.Length &gt; 0: the left Length reference resolves to Int32 on
        /// a string s, 0 gives IntReferenceAndZero, and GreaterThan sets _IsInvertion true.
        /// </summary>
        private void AddFromRelationalOperation(RelationalOperation operation)
        {
            Expression leftSide = operation.LeftSide;
            Expression rightSide = operation.RightSide;
            if (leftSide == null || rightSide == null)
                return;
            if (leftSide is ElementReferenceExpression)
                CheckReferenceType((ElementReferenceExpression)leftSide, rightSide);
            else if (rightSide is ElementReferenceExpression)
                CheckReferenceType((ElementReferenceExpression)rightSide, leftSide);
            else if (leftSide is IndexerExpression)
            {
                // _IsIndexer is set before the check is known to succeed, so a rejected indexer
                // comparison still reports IsIndexer true.
                _IsIndexer = true;
                _IndexerArguments = ((IndexerExpression)leftSide).Arguments;
                CheckReferenceType(((IndexerExpression)leftSide).Qualifier as ElementReferenceExpression, rightSide);
            }
            else if (rightSide is IndexerExpression)
            {
                _IsIndexer = true;
                _IndexerArguments = ((IndexerExpression)rightSide).Arguments;
                CheckReferenceType(((IndexerExpression)rightSide).Qualifier as ElementReferenceExpression, leftSide);
            }
            // Unknown here means the operand or the reference was not recognized, so the operator
            // is never examined.
            if (_CheckType == NullOrEmptyCheckType.Unknown)
                return;
            RelationalOperator relationalOperator = operation.RelationalOperator;
            if (!SetInversionField(operation, relationalOperator))
                return;
            // Range, operator and validity are set only after both the type and the operator were
            // accepted.
            _Operator = operation.RelationalOperator;
            _Range = operation.Range;
            _IsValid = true;

            // Only a direct and/or parent is recorded; deeper nesting is reached through
            // NullOrEmptyUtils.GetTopLogicalOperationElement.
            if (operation.Parent is LogicalOperation)
                _ParentLogicalOperationRange = operation.Parent.Range;
        }

        /// <summary>
        /// Accepts only a string reference on the left and a Void primitive on the right; any other
        /// shape keeps the object invalid.
        /// </summary>
        private void AddFromTypeCheckOperation(TypeCheck operation) // Is, IsNot
        {
            Expression leftSide = operation.LeftSide;
            Expression rightSide = operation.RightSide;
            if (leftSide == null || rightSide == null)
                return;
            if (!(leftSide is ElementReferenceExpression) || !(rightSide is PrimitiveExpression))
                return;
            if (((PrimitiveExpression)rightSide).PrimitiveType != PrimitiveType.Void )
                return;
            bool isString;
            if (!IsValidReferenceType((ElementReferenceExpression)leftSide, out isString) || !isString)
                return;
            // Is maps to an equality null test and IsNot to an inequality, so both share the same
            // representation as the relational forms.
            if (operation is Is)
            {
                _CheckType = NullOrEmptyCheckType.StringReferenceNull;
                _Operator = RelationalOperator.Equality;
                _IsInvertion = false;
            }
            else if (operation is IsNot)
            {
                _CheckType = NullOrEmptyCheckType.StringReferenceNull;
                _Operator = RelationalOperator.Inequality;
                _IsInvertion = true;
            }

            // A type check that is neither Is nor IsNot leaves the type Unknown and the object
            // invalid.
            if (_CheckType == NullOrEmptyCheckType.Unknown)
                return;

            _Range = operation.Range;
            _IsValid = true;

            if (operation.Parent is LogicalOperation)
                _ParentLogicalOperationRange = operation.Parent.Range;
        }
        #endregion

        #region Public properties
        public string ReferenceName
        {
            get { return _ReferenceName; }
        }

        public RelationalOperator Operator
        {
            get { return _Operator; }
        }

        public NullOrEmptyCheckType CheckType
        {
            get { return _CheckType; }
        }

        public SourceRange Range
        {
            get{ return _Range; }
        }

        public SourceRange ParentLogicalOperationRange
        {
            get { return _ParentLogicalOperationRange; }
        }

        public bool IsValid
        {
            get { return _IsValid; }
        }

        /// <summary>
        /// The only settable property, so a consumer can mark a check as handled; assigning the
        /// current value changes nothing.
        /// </summary>
        public bool IsUsed
        {
            get { return _IsUsed; }
            set
            {
                if (_IsUsed == value)
                    return;
                _IsUsed = value;
            }
        }

        public bool IsIndexer
        {
            get { return _IsIndexer; }
        }
        
        public bool IsInvertion
        {
            get { return _IsInvertion; }
        }

        /// <summary>
        /// Null unless the tested operand was an indexer expression.
        /// </summary>
        public ExpressionCollection IndexerArguments
        {
            get { return _IndexerArguments; }
        }
        #endregion
    }

    /// <summary>
    /// Typed wrapper over CollectionBase's inner list, which casts each stored item back to
    /// NullOrEmptyCheck.
    /// </summary>
    public class NullOrEmptyCheckCollection : CollectionBase
    {
        public int Add(NullOrEmptyCheck nullOrEmptyCheck)
        {
            return List.Add(nullOrEmptyCheck);
        }

        public int IndexOf(NullOrEmptyCheck nullOrEmptyCheck)
        {
            for (int i = 0; i < this.List.Count; i++)
            {
                // Compares with the class's default ==, which is reference identity, and returns
                // -1 when the instance is absent.
                if (this[i] == nullOrEmptyCheck)
                    return i;
            }
            return -1;
        }

        public void Insert(int index, NullOrEmptyCheck nullOrEmptyCheck)
        {
            List.Insert(index, nullOrEmptyCheck);
        }

        public void Remove(NullOrEmptyCheck nullOrEmptyCheck)
        {
            List.Remove(nullOrEmptyCheck);
        }

        public NullOrEmptyCheck this[int index]
        {
            get { return ((NullOrEmptyCheck)List[index]); }
            set { List[index] = value; }
        }
    }

    public sealed partial class NullOrEmptyUtils
    {
        /// <summary>
        /// The private constructor means the class is used only through its static members.
        /// </summary>
        private NullOrEmptyUtils() { }
 
        /// <summary>
        /// An If statement yields its condition directly. Otherwise it climbs while
        /// GetLogicalOperationParent returns a parent, and the last element reached is returned
        /// when it is an Expression, or null when it is not.
        /// </summary>
        /// <summary>
        /// The logical operation (an and, an or) that holds the element directly, or null.
        /// </summary>
        private static LanguageElement GetLogicalOperationParent(LanguageElement element)
        {
            return element.Parent as LogicalOperation;
        }

        public static Expression GetTopLogicalOperationElement(LanguageElement active)
        {
            // A null element yields null.
            if (active == null)
                return null;
            if (active is If)
                return ((If)active).Expression;

            LanguageElement parentLogicalOperation = active;
            LanguageElement parentSourceFile = parentLogicalOperation;

            // Example: for s == null inside s == null || s.Length == 0, whose own parent is not a
            // logical operation, the first pass moves to the or operation and the second finds no
            // logical parent, so the loop ends holding the or operation.
            while (parentLogicalOperation != null) {
                parentSourceFile = parentLogicalOperation;
                parentLogicalOperation = GetLogicalOperationParent(parentLogicalOperation);
            }
            // The last element reached is returned only if it is an Expression.
            return parentSourceFile as Expression;
        }
    }
}
