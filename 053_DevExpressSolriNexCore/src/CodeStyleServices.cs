/*
 * Exposes code-style settings (member visibility scopes, prefixes and suffixes for locals,
 * parameters and fields, and formatting switches) as a service whose members each forward to the
 * engine returned by the static Engine property. The engine comes from a static field filled
 * through the setter, or else from SolriNex.Interfaces.CodeStyleEngine. When neither holds a
 * value, the getter asks the loader for the "CodeStyle" service on that call and logs an error if
 * the demand is only partial. The field is static, so all instances share one engine, and
 * initialize and finalize do nothing.
 */
using System;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Diagnostics.Core;
using DevExpress.ZenmeRix.CodeStyle;
namespace DevExpress.SolriNex.Core
{
    sealed internal class CodeStyleServices : Service, ICodeStyleServices
    {
        /// <summary>
        /// Shared by every instance; once set, it takes precedence over the engine published on
        /// SolriNex.Interfaces.
        /// </summary>
        static ICodeStyleServices _Engine = null;

        internal CodeStyleServices() : base()
        { }

        protected internal override void InitializeService(InitializeCause cause)
        { }

        protected internal override void FinalizeService(FinalizeCause cause)
        { }

        /// <summary>
        /// The loader locates this service by this name, and the Engine getter demands the same
        /// string, so the two must stay identical.
        /// </summary>
        protected internal override string Name
        {
            get { return "CodeStyle"; }
        }

        internal static ICodeStyleServices Engine
        {
            get
            {
                // Demanding the "CodeStyle" service is expected to load the engine, which registers
                // itself with SolriNex.Interfaces (or is stored through the setter); this getter never
                // assigns _Engine itself.
                if (_Engine == null && SolriNex.Interfaces.CodeStyleEngine == null)
                {
                    // Demanding runs only while both sources are empty, so once either is filled
                    // no further loader calls or log entries happen.
                    DemandResult result = SolriNex.LoaderEngine.DemandService("CodeStyle");
                    // A partial result is only logged; execution continues and may still return
                    // null.
                    if (result.Partial())
                        Log.SendErrorWithStackTrace("Attempt to demand ICodeStyleServices has failed.");
                }
                // The field wins over the interface value, so an engine stored through the setter
                // shadows one registered globally.
                return _Engine != null ? _Engine : SolriNex.Interfaces.CodeStyleEngine;
            }
            set
            {
                // Assigning a second non-null engine throws, but null can always be assigned.
                // Example: setting A and then B throws; setting A, then null, then B succeeds, and
                // the getter falls back to the global engine while the field is null.
                if (_Engine != null && value != null)
                    throw new InvalidOperationException("ICodeStyleServices.Engine is already set.");
                _Engine = value;
            }
        }

        #region ICodeStyleServices Members
        /// <summary>
        /// Every forwarding member reads Engine on each access without caching; if no engine could
        /// be found, the access throws NullReferenceException rather than returning a default.
        /// </summary>
        public bool SuppressDefaultAccessModifiers
        {
            get { return Engine.SuppressDefaultAccessModifiers; }
        }

        public bool FormatTemplate
        {
            get { return Engine.FormatTemplate; }
        }

        public bool FormatSmartPaste
        {
            get { return Engine.FormatSmartPaste; }
        }

        public bool FormatDuplicateLine
        {
            get { return Engine.FormatDuplicateLine; }
        }

        public bool FormatMultiLineEmbedding
        {
            get { return Engine.FormatMultiLineEmbedding; }
        }

        public bool FormatSingleLineEmbedding
        {
            get { return Engine.FormatSingleLineEmbedding; }
        }

        public bool FormatAutoDeclaration
        {
            get { return Engine.FormatAutoDeclaration; }
        }

        public bool FormatCodeLibraryClip
        {
            get { return Engine.FormatCodeLibraryClip; }
        }

        public bool FormatRefactoring
        {
            get { return Engine.FormatRefactoring; }
        }

        public bool FormatSelectionInversion
        {
            get { return Engine.FormatSelectionInversion; }
        }

        public MemberVisibility ScopeField
        {
            get { return Engine.ScopeField; }
        }

        public MemberVisibility ScopeConstant
        {
            get { return Engine.ScopeConstant; }
        }

        public MemberVisibility ScopeMethod
        {
            get { return Engine.ScopeMethod; }
        }

        public MemberVisibility ScopeProperty
        {
            get { return Engine.ScopeProperty; }
        }

        public MemberVisibility ScopeEvent
        {
            get { return Engine.ScopeEvent; }
        }

        public MemberVisibility ScopeType
        {
            get { return Engine.ScopeType; }
        }

        public MemberVisibility ScopeNestedType
        {
            get { return Engine.ScopeNestedType; }
        }

        /// <summary>
        /// Prefix and suffix strings are passed through from the engine unchanged, so whether they
        /// can be null or empty depends on the engine.
        /// </summary>
        public string PrefixLocal
        {
            get { return Engine.PrefixLocal; }
        }

        public string SuffixLocal
        {
            get { return Engine.SuffixLocal; }
        }

        public string PrefixParam
        {
            get { return Engine.PrefixParam; }
        }

        public string SuffixParam
        {
            get { return Engine.SuffixParam; }
        }

        public string PrefixField
        {
            get { return Engine.PrefixField; }
        }

        public string SuffixField
        {
            get { return Engine.SuffixField; }
        }

        /// <summary>
        /// The name is handed to the engine as is; this class applies no check or normalization to
        /// it.
        /// </summary>
        public bool HasLocalStyle(string name)
        {
            return Engine.HasLocalStyle(name);
        }

        public bool HasFieldStyle(string name)
        {
            return Engine.HasFieldStyle(name);
        }

        public bool HasParamStyle(string name)
        {
            return Engine.HasParamStyle(name);
        }

        /// <summary>
        /// The obsolete members forward to the engine's own obsolete counterparts rather than to
        /// the Scope members here, so they return whatever the engine maps them to.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [Obsolete("Use ScopeField instead.")]
        public MemberVisibility FieldScope
        {
            get { return Engine.FieldScope; }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [Obsolete("Use ScopeConstant instead.")]
        public MemberVisibility ConstantScope
        {
            get { return Engine.ConstantScope; }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [Obsolete("Use ScopeMethod instead.")]
        public MemberVisibility MethodScope
        {
            get { return Engine.MethodScope; }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [Obsolete("Use ScopeProperty instead.")]
        public MemberVisibility PropertyScope
        {
            get { return Engine.PropertyScope; }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [Obsolete("Use ScopeEvent instead.")]
        public MemberVisibility EventScope
        {
            get { return Engine.EventScope; }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [Obsolete("Use ScopeType instead.")]
        public MemberVisibility TypeScope
        {
            get { return Engine.TypeScope; }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [Obsolete("Use ScopeNestedType instead.")]
        public MemberVisibility NestedTypeScope
        {
            get { return Engine.NestedTypeScope; }
        }
        #endregion
    }
}
