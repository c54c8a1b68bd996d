/*
 * Builds the LinkedIdentifier subclass that matches the data's runtime type, testing three data
 * types in a fixed order and otherwise using the base class.
 */
namespace ElmeLix {
    sealed class LidFactory {
        private LidFactory() {
        }

        public static LinkedIdentifier New(LidData data) {
            if (data is TypeAwareLidData) {
                return new TypeAwareLinkedIdentifier((TypeAwareLidData) data);
            }

            if (data is FormattableLidData) {
                return new FormattableLinkedIdentifier((FormattableLidData) data);
            }

            if (data is TextLidData) {
                return new TextLinkedIdentifier((TextLidData) data);
            }

            return new LinkedIdentifier(data);
        }
    }

}
