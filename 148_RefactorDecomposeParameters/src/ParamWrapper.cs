/*
 * Describes one new parameter taken from a property or field: its type, the member's name and
 * location, and a generated parameter name. The name comes from the FormatParamName string
 * resource applied to the member name. When a scope is given, that name is made unique within the
 * scope. The wrapper can emit declaration code, an XML doc param element or a Param element, and
 * in the first two the name can optionally be wrapped as a multi-link.
 */
using System;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;
using DevExpress.ZenmeRix.Constants;

namespace Refactor_DecomposeParameters
{
    public class ParamWrapper
    {
        TypeReferenceExpression _Type;
        string _TypeName;
        string _ParamName;
        string _PropertyOrField;
        string _PropertyOrFieldLocation;

        public ParamWrapper(LanguageElement scope, TypeReferenceExpression type, string typeName, string name, string fullName)
        {
            _Type = type;
            _TypeName = typeName;
            _PropertyOrField = name;
            _PropertyOrFieldLocation = fullName;
            // Runs last, after the other fields are set; only the name and scope feed it.
            _ParamName = DefineName(scope, name);
        }

        string DefineName(LanguageElement scope, string name)
        {
            // Null or empty names come back unchanged, skipping both the resource formatting and
            // the collision check.
            if (SolriNex.StrUtil.IsNullOrEmpty(name))
                return name;

            string result = SolriNex.Strings.Get("FormatParamName", name);

            // Without a scope no uniqueness check is made.
            if (scope != null)
                result = NameCollision.GetUniqueNameInsideScope(scope, result);

            return result;
        }

        public string GetParamCode()
        {
            return GetParamCode(false);
        }

        /// <summary>
        /// Code comes from the active language's element builder, so its syntax follows the current
        /// language. The stored type reference is preferred; a new one is built from the simple
        /// type name only when it is null.
        /// </summary>
        public string GetParamCode(bool addLinkTagsToName)
        {
            string typeName = SolriNex.Language.GetSimpleTypeName(_TypeName);

            string paramName = _ParamName;
            if (addLinkTagsToName)
                paramName = TextCommands.MultiLink(paramName);

            ElementBuilder elementBuilder = SolriNex.Language.GetActiveElementBuilder();

            Param pr = elementBuilder.AddInParam(null, typeName, paramName);

            if (this.Type != null)
                pr.MemberTypeReference = this.Type;
            else
                pr.MemberTypeReference = new TypeReferenceExpression(typeName);

            return elementBuilder.GenerateCode();
        }

        public string GetDescriptionCode(bool addLinkTagsToName)
        {
            // Builds a param XML element with a name attribute and renders it through the active
            // language.
            XmlElement xeParam = new XmlElement("param");
            string paramName = _ParamName;

            if (addLinkTagsToName)
                paramName = TextCommands.MultiLink(paramName);

            XmlAttribute xaName = new XmlAttribute("name");
            xaName.Value = paramName;

            xeParam.AddDetailNode(xaName);

            return SolriNex.Language.GenerateElement(xeParam);
        }

        /// <summary>
        /// Unlike GetParamCode, this assigns _Type even when it is null, with no fallback reference
        /// built from the type name.
        /// </summary>
        public Param ToParam()
        {
            string typeName = SolriNex.Language.GetSimpleTypeName(_TypeName);

            Param param = new Param(typeName, _ParamName);
            param.MemberTypeReference = _Type;

            return param;
        }
        public TypeReferenceExpression Type
        {
            get { return _Type; }
        }
        public string ParamName
        {
            get { return _ParamName; }
        }

        public string PropertyOrField
        {
            get { return _PropertyOrField; }
        }

        public string PropertyOrFieldLocation
        {
            get { return _PropertyOrFieldLocation; }
        }
    }
}
