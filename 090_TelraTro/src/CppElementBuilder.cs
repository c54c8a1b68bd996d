/*
 * Builds C++ syntax tree nodes in place of the base element builder's defaults. Constructor
 * initializers added to a method are gathered into one complex initializer placed at the method's
 * first node. Interfaces are built as class or struct kinds. Member access and type references are
 * built as qualified forms when a source expression is given. A derived builder adds managed
 * object creation expressions.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using TelraTro;
using TelraTro.CppCompileUnit;

namespace TelraTro {
    public class CppElementBuilder : ElementBuilder {
        public CppElementBuilder() {
        }

        /// <summary>
        /// The target name is stored as an element reference child node. The arguments go both into
        /// Arguments and into the detail nodes.
        /// </summary>
        public override ConstructorInitializer BuildConstructorInitializer(string name, ExpressionCollection arguments) {
            ConstructorInitializer routeParam = new ConstructorInitializer();
            routeParam.Target = InitializerTarget.None;
            AddNode(routeParam, new ElementReferenceExpression(name));
            routeParam.Arguments.AddRange(arguments);
            AddDetailNodes(routeParam, arguments);
            return routeParam;
        }

        public override ConstructorInitializer AddConstructorInitializer(Method parent, ConstructorInitializer initializer) {
            if (initializer == null)
                return null;
            // With no parent method, the initializer is added as a standalone node and is not
            // grouped.
            if (parent == null)
                return (ConstructorInitializer)AddNode(null, initializer);

            ComplexConstructorInitializer complexInitializer = null;
            if (parent.Initializer != null)
                complexInitializer = parent.Initializer as ComplexConstructorInitializer;
            bool isNewComplexInitializer = false;
            if (complexInitializer == null) {
                complexInitializer = new ComplexConstructorInitializer();
                isNewComplexInitializer = true;
                // A plain initializer the method already has moves into the new one, ahead of
                // the added initializer.
                if (parent.HasInitializer) {
                    ConstructorInitializer plainInitializer = parent.Initializer;
                    parent.RemoveNode(plainInitializer);
                    complexInitializer.AddDetailNode(plainInitializer);
                }
            }
            complexInitializer.AddDetailNode(initializer);

            // The complex initializer is inserted only when it is newly built, so an existing
            // one is reused and not added twice.
            if (isNewComplexInitializer)
                parent.InsertNode(0, complexInitializer);
            return initializer;
        }

        /// <summary>
        /// BuildInterface and BuildInterfaceClass both return InterfaceClass. Only
        /// BuildInterfaceStruct builds the struct kind.
        /// </summary>
        public override Interface BuildInterface(string interfaceName) {
            return new InterfaceClass(interfaceName);
        }

        public override Interface BuildInterfaceClass(string interfaceName) {
            return new InterfaceClass(interfaceName);
        }

        public override Interface BuildInterfaceStruct(string interfaceName) {
            return new InterfaceStruct(interfaceName);
        }

        public override ConstructorInitializer BuildBaseConstructorInitializer(ExpressionCollection arguments) {
            return null;
        }

        public override ConstructorInitializer BuildThisConstructorInitializer(ExpressionCollection arguments) {
            return null;
        }

        /// <summary>
        /// With no usable source expression, the result is an unqualified reference to the name.
        /// Pointer and Nested operators get dedicated reference types. Any other operator falls
        /// back to the base qualified reference built from the raw source.
        /// </summary>
        public override ElementReferenceExpression BuildMemberAccessReference(object source, string name, MemberAccesOperatorType operatorType) {
            Expression expr = GetExpression(source);
            if (expr == null)
                return new QualifiedElementReference(name);

            if (operatorType == MemberAccesOperatorType.Pointer)
                return new PointerElementReference(expr, name, SourceRange.Empty);
            else if (operatorType == MemberAccesOperatorType.Nested)
                return new QualifiedNestedReference(expr, name, SourceRange.Empty);

            return BuildQualifiedElementReference(source, name);
        }

        /// <summary>
        /// When the source gives a type reference, the new name nests under it. Otherwise a plain
        /// type reference is built.
        /// </summary>
        public override TypeReferenceExpression BuildTypeReference(object source, string name) {
            TypeReferenceExpression typeReference = GetTypeReferenceExpression(source);
            if (typeReference == null)
                return new TypeReferenceExpression(name);
            return new QualifiedNestedTypeReference(typeReference, name, SourceRange.Empty);
        }
    }

    public class Cpp20ElementBuilder : CppElementBuilder {
        public override ObjectCreationExpression BuildManagedObjectCreationExpression(string typeName, string[] arguments) {
            // The string arguments are turned into snippet expressions and sent to the collection
            // overload.
            return BuildManagedObjectCreationExpression(typeName, GetSnippetExpressions(arguments));
        }

        public override ObjectCreationExpression BuildManagedObjectCreationExpression(string typeName, ExpressionCollection arguments) {
            TypeReferenceExpression typeReference = new TypeReferenceExpression(typeName);
            return new ManagedObjectCreationExpression(typeReference, arguments);
        }

        public Cpp20ElementBuilder() {
        }
    }
}
