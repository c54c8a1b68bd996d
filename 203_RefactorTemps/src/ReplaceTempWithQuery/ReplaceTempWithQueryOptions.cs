/*
 * Holds two boolean option flags, both true after construction or after ResetToDefaults.
 */
namespace Refactor_Temps.ReplaceTempWithQuery {
    public class ReplaceTempWithQueryOptions {

#region Variables
        private bool _TypeScopeUniqueName;
        private bool _MemberScopeUniqueName;
      #endregion
        public ReplaceTempWithQueryOptions() {
            ResetToDefaults();
        }

        /// <summary>
        /// Sets both flags to true; the constructor calls this to establish the initial state, so a
        /// change of defaults belongs here.
        /// </summary>
        public void ResetToDefaults() {
            TypeScopeUniqueName = true;
            MemberScopeUniqueName = true;
        }


        #region Properties Public
        public bool TypeScopeUniqueName {
            get {
                return _TypeScopeUniqueName;
            }
            set {
                _TypeScopeUniqueName = value;
            }
        }
        public bool MemberScopeUniqueName {
            get {
                return _MemberScopeUniqueName;
            }
            set {
                _MemberScopeUniqueName = value;
            }
        }
        #endregion
    }
}
