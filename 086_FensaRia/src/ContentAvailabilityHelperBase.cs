/*
 * Base for helpers that decide whether a code action applies to an element. Subclasses override
 * the two-argument IsAvailable, which returns false here, and share the code-inspection helpers
 * below.
 */
using DevExpress.SolriNex.StructuralParser;
namespace FensaRia {
	public class ContentAvailabilityHelperBase {
        private const string STR_InitializeComponent = "InitializeComponent";
        internal ContentAvailabilityHelperBase(){
        }
		protected bool HasCode(IElement element) {
			return HasCode(element, true);
		}
		/// <summary>
		/// Returns true on the first code child that is not a throw statement, or on any child when
		/// ignoreThrow is false. By default a body holding only throw new X(); counts as having no
		/// code.
		/// </summary>
		protected bool HasCode(IElement element, bool ignoreThrow) {
			if (element == null)
				return false;
			IElementCollection elements = element.CodeChildren;
			if (elements == null || elements.Count == 0)
				return false;
			foreach (IElement current in elements)
				if (!(current is IThrowStatement))
					return true;
				else if (!ignoreThrow)
					return true;
			return false;
		}
        protected bool IsCaseSensitive(IElement element) {
            if (element == null)
                return false;
            IProjectElement project = element.Project;
            if (project == null)
                return false;
            // Without an element or a project, names compare without case.
            return project.IsCaseSensitive(element);
        }
        protected bool IsInitializeComponent(IElement declaration) {
            if (declaration == null)
                return false;
            return string.Compare(declaration.Name, STR_InitializeComponent, !IsCaseSensitive(declaration)) == 0;
        }
		public bool IsAvailable(IElement element) {
			return IsAvailable(null, element);
		}
		public virtual bool IsAvailable(ScopeResolveResult resolveResult, IElement element) {
			return false;
		}
	}
}
