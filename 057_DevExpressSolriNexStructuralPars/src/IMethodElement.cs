/*
 * Method member contract with kind checks. Extension, main procedure and InitializeComponent are
 * checked through method calls; constructor, destructor, type initializer, operator, cast and web
 * method are checked through properties. It also exposes an implicit variable with its flag, the
 * handles and implements expressions, and Lib and Alias strings.
 */
namespace DevExpress.SolriNex.StructuralParser {
    public interface IMethodElement : IMemberElement, IHasAttributes, IGenericElement, IElement, IHasType, IWithParameters {
        /// <summary>
        /// These three checks are methods, not properties, so implementations may compute them on
        /// each call.
        /// </summary>
        bool IsExtensionMethod();
        bool IsMainProcedure();
        bool IsInitializeComponent();
        bool IsConstructor {
            get;
        }
        bool IsDestructor {
            get;
        }
        bool IsTypeInitializer {
            get;
        }
        bool HasImplicitVariable {
            get;
        }
        MethodTypeEnum MethodType {
            get;
        }
        IBaseVariable ImplicitVariable {
            get;
        }
        bool IsMemberFunctionConst {
            get;
        }
        bool IsClassOperator {
            get;
        }
        bool IsImplicitCast {
            get;
        }
        bool IsExplicitCast {
            get;
        }
        bool IsWebMethod {
            get;
        }
        IExpressionCollection HandlesExpressions {
            get;
        }
        IExpressionCollection ImplementsExpressions {
            get;
        }
        string Lib {
            get;
        }
        string Alias {
            get;
        }

    }
}
