/*
 * Builds the syntax tree for a new class or struct that gathers a method's parameters into one
 * object, with one field per parameter, a public constructor that assigns them, and, in the
 * default access mode, public properties over the fields. Build is the entry point: it may switch
 * the shared options' ParameterObjectAccess for the duration of the call, creates the type
 * element, then adds fields, constructor and properties in that order. The fields collection
 * produced first is indexed in parallel with the parameters by the constructor and property steps.
 * Language-specific nodes come from the active language's ElementBuilder, fetched lazily.
 */
using System;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;
using DevExpress.ZenmeRix.Constants;

namespace Refactor_IntroduceParameterObject
{
    public sealed class ObjectBuilder
    {
        #region Fields

        /// <summary>
        /// Filled on first read of the ElementBuilder property and then reused for the lifetime of
        /// this builder.
        /// </summary>
        ElementBuilder _ElementBuilder;
        /// <summary>
        /// Shared with the caller; Build temporarily overwrites ParameterObjectAccess and restores
        /// it before returning.
        /// </summary>
        IntroduceParameterObjectOptions _Options;

        #endregion //Fields

        #region Ctors

        public ObjectBuilder(IntroduceParameterObjectOptions options)
        {
            _Options = options;
        }

        #endregion //Ctors

        #region Methods

        /// <summary>
        /// Emits one assignment per parameter into the constructor body, pairing parameters[i] with
        /// fields[i]; nothing is emitted when either collection is null or their counts differ.
        /// </summary>
        void AddParameterObjectConstructorNodes(Method constructor, LanguageElementCollection parameters, LanguageElementCollection fields)
        {
            if (constructor == null || parameters == null || fields == null)
                return;

            if (parameters.Count != fields.Count)
                return;

            for (int i = 0; i < parameters.Count; i++)
            {
                LanguageElement param = parameters[i];
                LanguageElement field = fields[i];
                // fieldName actually holds the parameter name and becomes the right side of the
                // assignment; fieldValue holds the field name and becomes the left side.
                string fieldName = param.Name;
                string fieldValue = field.Name;
                object left;
                // When the field has the same name as the parameter, a bare name would assign the
                // parameter to itself, so the target is qualified with this; for example field
                // "count" and parameter "count" give this.count = count.
                if (fieldValue == fieldName)
                    left = new QualifiedElementReference(new ThisReferenceExpression(), fieldValue, SourceRange.Empty);
                else
                    left = fieldValue;

                Assignment assignment = ElementBuilder.BuildAssignment(left, fieldName);
                constructor.AddNode(assignment);
            }
        }

        void AddParameterObjectConstructor(TypeDeclaration objectClass, string objectName, LanguageElementCollection parameters, LanguageElementCollection fields)
        {
            if (objectClass == null || objectName == null || parameters == null || fields == null)
                return;

            // The constructor name carries the same MultiLink command as the type name built in
            // GetParameterObjectElement.
            Method method = new Method(TextCommands.MultiLink(objectName));
            method.MethodType = MethodTypeEnum.Constructor;
            // Parameters are copied as In clones, so ref or out parameters of the original method
            // become by-value constructor parameters.
            method.Parameters.AddRange(ConvertParameters(parameters));
            method.Visibility = MemberVisibility.Public;

            // Add assignment pairs
            AddParameterObjectConstructorNodes(method, parameters, fields);

            objectClass.AddNode(method);
        }

        /// <summary>
        /// Returns through fields every variable it added, in parameter order, so later steps can
        /// index them alongside parameters; fields stays empty when the type or parameters are
        /// null.
        /// </summary>
        void AddParameterObjectFields(TypeDeclaration objectClass, LanguageElementCollection parameters, out LanguageElementCollection fields)
        {
            fields = new LanguageElementCollection();
            if (objectClass == null || parameters == null)
                return;

            foreach (Param param in parameters)
            {
                Variable variable = GetFieldElement(param);
                objectClass.AddNode(variable);
                fields.Add(variable);
            }
        }

        void AddParameterObjectProperties(TypeDeclaration objectClass, LanguageElementCollection parameters, LanguageElementCollection fields)
        {
            if (objectClass == null || fields == null)
                return;

            // In Public access mode the fields themselves are public and read-only, so no wrapping
            // properties are generated.
            if (Options.ParameterObjectAccess == ParameterObjectAccess.Public)
                return;

            // Properties are matched to fields by index, so a count mismatch would pair the wrong
            // names.
            if (parameters.Count != fields.Count)
                return;

            for (int i = 0; i < parameters.Count; i++)
            {
                Property property = GetPropertyElement(parameters, fields, i);
                objectClass.AddNode(property);
            }
        }

        /// <summary>
        /// True when some reference to the parameter lies inside the left side of an assignment,
        /// meaning the method body writes to it; this decides both whether a property gets a setter
        /// and whether Public access is downgraded.
        /// </summary>
        bool AssignmentToReferenceExist(Param param)
        {
            if (param == null)
                return false;

            System.Collections.ArrayList references = param.References;
            if (references == null || references.Count == 0)
                return false;

            // An out parameter with exactly one reference is treated as not assigned.
            if (param.IsOutParam && references.Count == 1)
                return false;

            for (int i = 0; i < references.Count; i++)
            {
                LanguageElement reference = (LanguageElement)references[i];
                Assignment assignment = reference.GetParent(LanguageElementType.Assignment) as Assignment;
                if (assignment != null)
                {
                    Expression leftSide = assignment.LeftSide;
                    if (leftSide != null)
                    {
                        // A reference on the right side or inside an argument of an assignment
                        // does not count; only one within the assignment's left-hand range does.
                        if (leftSide.Range.Contains(reference.Range))
                            return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Each parameter is cloned rather than moved, so the original method's parameter list is
        /// left unchanged.
        /// </summary>
        public LanguageElementCollection ConvertParameters(LanguageElementCollection parameters)
        {
            LanguageElementCollection result = new LanguageElementCollection();
            if (parameters == null)
                return result;

            foreach (Param paramElement in parameters)
            {
                Param newParam = (Param)paramElement.Clone();
                newParam.Direction = ArgumentDirection.In;
                result.Add(newParam);
            }

            return result;
        }

        Variable GetFieldElement(Param param)
        {
            if (param == null)
                return null;

            string fieldName = GetFieldMemberName(param.Name);
            TypeReferenceExpression type = param.MemberTypeReference;
            Variable variable = ElementBuilder.BuildVariable(type, fieldName);
            // Default access gives private fields that properties wrap; any other mode gives
            // public read-only fields exposed directly.
            if (Options.ParameterObjectAccess == default(ParameterObjectAccess))
            {
                variable.Visibility = MemberVisibility.Private;
            }
            else
            {
                variable.Visibility = MemberVisibility.Public;
                variable.IsReadOnly = true;
            }

            return variable;
        }

        /// <summary>
        /// Field names follow the same access-mode split as GetFieldElement, so in non-default mode
        /// a field gets the name a property would otherwise have.
        /// </summary>
        string GetFieldMemberName(string name)
        {
            if (Options.ParameterObjectAccess == default(ParameterObjectAccess))
                return SolriNex.Strings.Get("FormatFieldName", name);
            else
                return SolriNex.Strings.Get("PropertyNameFromLocal", name);
        }

        Get GetGetterAccessor(string fieldName)
        {
            Get getAccessor = new Get();
            Return returnNode = ElementBuilder.BuildReturn(fieldName);
            getAccessor.AddNode(returnNode);
            return getAccessor;
        }

        /// <summary>
        /// A setter is produced only when the method body assigns the parameter; otherwise the
        /// property is get-only.
        /// </summary>
        Set GetSetterAccessor(Param param, string fieldName)
        {
            if (param == null || SolriNex.StrUtil.IsNullOrEmpty(fieldName))
                return null;

            if (!AssignmentToReferenceExist(param))
                return null;

            Set setAccessor = new Set();
            Assignment assignment = ElementBuilder.BuildAssignment(fieldName, "value");
            setAccessor.AddNode(assignment);
            return setAccessor;
        }

        Property GetPropertyElement(LanguageElementCollection parameters, LanguageElementCollection fields, int i)
        {
            if (parameters == null || fields == null)
                return null;

            Param param = (Param)parameters[i];
            LanguageElement field = fields[i];
            string propertyName = GetPropertyMemberName(param.Name);
            Property property = GetPropertyMember(param, propertyName, field.Name);
            // The type reference is cloned so the property does not share the node that still
            // belongs to the original parameter.
            if (param.MemberTypeReference != null)
                property.MemberTypeReference = (TypeReferenceExpression)param.MemberTypeReference.Clone();
            property.Visibility = MemberVisibility.Public;
            return property;
        }

        string GetPropertyMemberName(string paramName)
        {
            if (SolriNex.StrUtil.IsNullOrEmpty(paramName))
                return string.Empty;

            return SolriNex.Strings.Get("PropertyNameFromLocal", paramName);
        }

        Property GetPropertyMember(Param param, string propertyName, string fieldName)
        {
            if (param == null || SolriNex.StrUtil.IsNullOrEmpty(propertyName) || SolriNex.StrUtil.IsNullOrEmpty(fieldName))
                return null;

            Get getter = GetGetterAccessor(fieldName);
            Set setter = GetSetterAccessor(param, fieldName);
            return ElementBuilder.BuildProperty(param.MemberType, propertyName, getter, setter);
        }

        TypeDeclaration GetParameterObjectElement(Method method, string objectName, LanguageElementCollection parameters)
        {
            if (method == null || SolriNex.StrUtil.IsNullOrEmpty(objectName) || parameters == null)
                return null;

            // C++ needs managed struct or class elements instead of plain ones.
            bool isCpp = SolriNex.Language.IsCPlusPlus;
            // The type name is wrapped in text commands, with the MultiLink part matching the
            // constructor name.
            string caret = TextCommands.Caret +
                            TextCommands.MultiLink(objectName) +
                            TextCommands.BlockAnchor;

            TypeDeclaration objectClass = null;
            if (Options.ParameterObjectType == ParameterObjectType.Struct)
                objectClass = !isCpp ? (TypeDeclaration)new Struct(caret) : new ManagedStruct(caret);
            else
                objectClass = (!isCpp ? (TypeDeclaration)new Class(caret) : new ManagedClass(caret));

            // A generic method's type parameters are copied onto the new type so parameter types
            // that use them still resolve.
            if (method.GenericModifier != null)
                objectClass.SetGenericModifier((GenericModifier)method.GenericModifier.Clone());

            // A pointer-typed parameter marks the whole new type unsafe.
            objectClass.IsUnsafe = HasUnsafeParameters(parameters);

            return objectClass;
        }

        bool HasUnsafeParameters(LanguageElementCollection parameters)
        {
            if (parameters == null)
                return false;

            // Only C# and Basic are checked; other languages always report false.
            if (!SolriNex.Language.IsCSharp && !SolriNex.Language.IsBasic)
            {
                // Don't support C++ and XML
                return false;
            }

            foreach (Param param in parameters)
            {
                TypeReferenceExpression paramType = param.MemberTypeReference;
                if (paramType != null && paramType.TypeReferenceType == TypeReferenceType.Pointer)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// When a non-default access mode is requested but the method writes to any parameter, the
        /// mode is forced to Private for this build, so read-only public fields are not generated
        /// for values that are changed.
        /// </summary>
        void SetParameterObjectAccess(Method method, LanguageElementCollection parameters)
        {
            if (method == null || parameters == null)
                return;

            if (Options.ParameterObjectAccess == default(ParameterObjectAccess))
                return;

            foreach (Param param in parameters)
            {
                if (AssignmentToReferenceExist(param))
                {
                    Options.ParameterObjectAccess = ParameterObjectAccess.Private;
                    break;
                }
            }
        }
        #endregion //Methods

        #region Build
        public TypeDeclaration Build(Method method, string objectName, LanguageElementCollection parameters)
        {
            if (method == null || SolriNex.StrUtil.IsNullOrEmpty(objectName) || parameters == null)
                return null;

            // Saved so the change made by SetParameterObjectAccess lasts only for this call.
            ParameterObjectAccess oldAccessMode = Options.ParameterObjectAccess;
            SetParameterObjectAccess(method, parameters);
            TypeDeclaration objectClass = GetParameterObjectElement(method, objectName, parameters);
            try
            {
                LanguageElementCollection fields;
                // Fields must exist before the constructor and properties, which both index into
                // them.
                AddParameterObjectFields(objectClass, parameters, out fields);
                AddParameterObjectConstructor(objectClass, objectName, parameters, fields);
                AddParameterObjectProperties(objectClass, parameters, fields);
            }
            finally
            {
                // Restored even if building throws, so the caller's options are not left changed.
                Options.ParameterObjectAccess = oldAccessMode;
            }

            return objectClass;
        }
        #endregion //Build

        #region Properties
        /// <summary>
        /// Returns the options passed to the constructor; Build and the access-mode helpers read
        /// and may temporarily change ParameterObjectAccess through it.
        /// </summary>
        IntroduceParameterObjectOptions Options
        {
            get { return _Options; }
        }

        ElementBuilder ElementBuilder
        {
            get
            {
                // Taken from whichever language is active at first use and not refreshed
                // afterwards.
                if (_ElementBuilder == null)
                    _ElementBuilder = SolriNex.Language.GetActiveElementBuilder();

                return _ElementBuilder;
            }
        }
        #endregion //Properties
    }
}
