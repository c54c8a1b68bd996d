/*
 * Keeps one slot for each kind of engine a plug-in can provide. A Register call stores the given
 * engine in its slot, and the matching Unregister call sets that slot back to null. The internal
 * getters hand the current engine, or null, to the rest of the core. The register and unregister
 * calls for hinting, code style, dialogs, unit tests and XPO also set the Engine property of the
 * matching static class, so both the static route and this service reach the same engine. Nothing
 * checks for a second registration or for which engine is unregistering: the last call wins.
 */
using System;
using DevExpress.SolriNex.Core.Testing;
using DevExpress.ZenmeRix.CodeStyle;
using DevExpress.ZenmeRix.XPO;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the engines that system plug-ins register with the core
	/// (SolriNex.Interfaces): each plug-in registers itself as the one engine of its kind when it
	/// starts and unregisters when it stops; the core's services hand their work to the engine
	/// registered now (none while it is null).
	/// </summary>
	public sealed class InterfaceRegistration : Service
	{
		/// <summary>
		/// Each slot holds the engine registered now, or null before any registration and after
		/// unregistration. A second Register replaces the first engine without notice.
		/// </summary>
		IFeatureService _FeatureEngine;
		IIntellassistEngine _IntellassistEngine;
		IIncrementalParserEngine _IncrementalParserEngine;
		IHintingEngine _HintingEngine;
		ICodeStyleServices _CodeStyleEngine;
		ISmartTagEngine _SmartTagEngine;
		ICodeSmellEngine _CodeSmellEngine;
		ITextExpansionEngine _ExpansionEngine;
		ITemplateEngine _TemplateEngine;
		ILinkedIdentifierEngine _LinkedIdentifierEngine;
		IMultiDocumentLinkedIdentifierEngine _MultiDocumentLinkedIdentifierEngine;
		IDialogEngine _DialogEngine;
		IUnitTestServiceEngine _UnitTestEngine;
		IRefactoringEngine _RefactoringEngine;
		IXPOServices _XPOEngine;
		IShortcutEngine _ShortcutEngine;
		IMarkerEngine _MarkerEngine;

		/// <summary>
		/// The constructor is internal, so only code in the core's own assembly can create this
		/// service.
		/// </summary>
		internal InterfaceRegistration() : base()
		{
		}

		/// <summary>
		/// Overrides the base Service's name with a fixed string.
		/// </summary>
		protected internal override string Name
		{
			get { return "Interfaces"; }
		}

		public void RegisterFeatureEngine(IFeatureService engine)
		{
			_FeatureEngine = engine;
		}

		/// <summary>
		/// Clears the slot whatever engine is in it, including an engine that a later registration
		/// put there.
		/// </summary>
		public void UnRegisterFeatureEngine()
		{
			_FeatureEngine = null;
		}

		/// <summary>
		/// This getter returns null until a plug-in registers an engine and again after it
		/// unregisters, so every caller has to check for null.
		/// </summary>
		internal IFeatureService FeatureEngine
		{
			get { return _FeatureEngine; }
		}

		public void RegisterIntellassistEngine(IIntellassistEngine engine)
		{
			_IntellassistEngine = engine;
		}

		public void UnregisterIntellassistEngine()
		{
			_IntellassistEngine = null;
		}

		internal IIntellassistEngine IntellassistEngine
		{
			get { return _IntellassistEngine; }
		}

		public void RegisterIncrementalParserEngine(IIncrementalParserEngine engine)
		{
			_IncrementalParserEngine = engine;
		}

		public void UnregisterIncrementalParserEngine()
		{
			_IncrementalParserEngine = null;
		}

		internal IIncrementalParserEngine IncrementalParserEngine
		{
			get { return _IncrementalParserEngine; }
		}

		public void RegisterHintingEngine(IHintingEngine engine)
		{
			_HintingEngine = engine;
			// The static HintServices route gets the same engine, so callers that use it and
			// callers that use this service reach one object. Keep both assignments together so
			// the two routes cannot drift apart.
			HintServices.Engine = engine;
		}

		public void UnregisterHintingEngine()
		{
			_HintingEngine = null;
			// Clears the static route too, so it never keeps a stopped engine that this service
			// has already dropped.
			HintServices.Engine = null;
		}

		internal IHintingEngine HintingEngine
		{
			get { return _HintingEngine; }
		}

		/// <summary>
		/// The engine is the one SolriNex.CodeStyle forwards to.
		/// </summary>
		public void RegisterCodeStyleEngine(ICodeStyleServices engine)
		{
			_CodeStyleEngine = engine;
			// Like the hinting engine, this keeps the static CodeStyleServices route in step with
			// the slot.
			CodeStyleServices.Engine = engine;
		}

		public void UnregisterCodeStyleEngine()
		{
			_CodeStyleEngine = null;
			// Both routes are cleared together.
			CodeStyleServices.Engine = null;
		}

		internal ICodeStyleServices CodeStyleEngine
		{
			get { return _CodeStyleEngine; }
		}

		public void RegisterSmartTagEngine(ISmartTagEngine engine)
		{
			_SmartTagEngine = engine;
		}

		public void UnregisterSmartTagEngine()
		{
			_SmartTagEngine = null;
		}

		internal ISmartTagEngine SmartTagEngine
		{
			get { return _SmartTagEngine; }
		}

		public void RegisterCodeSmellEngine(ICodeSmellEngine engine)
		{
			_CodeSmellEngine = engine;
		}

		public void UnregisterCodeSmellEngine()
		{
			_CodeSmellEngine = null;
		}

		internal ICodeSmellEngine CodeSmellEngine
		{
			get { return _CodeSmellEngine; }
		}

		public void RegisterExpansionEngine(ITextExpansionEngine engine)
		{
			_ExpansionEngine = engine;
		}

		public void UnregisterExpansionEngine()
		{
			_ExpansionEngine = null;
		}

		internal ITextExpansionEngine ExpansionEngine
		{
			get { return _ExpansionEngine; }
		}

		public void RegisterTemplateEngine(ITemplateEngine engine)
		{
			_TemplateEngine = engine;
		}

		public void UnregisterTemplateEngine()
		{
			_TemplateEngine = null;
		}

		internal ITemplateEngine TemplateEngine
		{
			get { return _TemplateEngine; }
		}

		public void RegisterLinkedIdentifierEngine(ILinkedIdentifierEngine engine)
		{
			_LinkedIdentifierEngine = engine;
		}

		public void UnregisterLinkedIdentifierEngine()
		{
			_LinkedIdentifierEngine = null;
		}

		internal ILinkedIdentifierEngine LinkedIdentifierEngine
		{
			get { return _LinkedIdentifierEngine; }
		}

		/// <summary>
		/// The engine of the links that span several documents, when a plug-in other than the
		/// linked identifier engine keeps them.
		/// </summary>
		public void RegisterMultiDocumentLinkedIdentifierEngine(IMultiDocumentLinkedIdentifierEngine engine)
		{
			_MultiDocumentLinkedIdentifierEngine = engine;
		}

		public void UnregisterMultiDocumentLinkedIdentifierEngine()
		{
			_MultiDocumentLinkedIdentifierEngine = null;
		}

		internal IMultiDocumentLinkedIdentifierEngine MultiDocumentLinkedIdentifierEngine
		{
			get { return _MultiDocumentLinkedIdentifierEngine; }
		}

		/// <summary>
		/// The dialog engine is the one SolriNex.Dialogs hands its dialogs to.
		/// </summary>
		public void RegisterDialogEngine(IDialogEngine engine)
		{
			_DialogEngine = engine;
			// The static DialogServices route is set together with the slot.
			DialogServices.Engine = engine;
		}

		public void UnregisterDialogEngine()
		{
			_DialogEngine = null;
			DialogServices.Engine = null;
		}

		internal IDialogEngine DialogEngine
		{
			get { return _DialogEngine; }
		}

		public void RegisterUnitTestEngine(IUnitTestServiceEngine engine)
		{
			_UnitTestEngine = engine;
			// The static UnitTestService route is set together with the slot, and the matching
			// unregister call clears both of them.
			UnitTestService.Engine = engine;
		}

		public void UnRegisterUnitTestEngine()
		{
			_UnitTestEngine = null;
			UnitTestService.Engine = null;
		}

		internal IUnitTestServiceEngine UnitTestEngine
		{
			get { return _UnitTestEngine; }
		}

		public void RegisterRefactoringEngine(IRefactoringEngine engine)
		{
			_RefactoringEngine = engine;
		}

		public void UnregisterRefactoringEngine()
		{
			_RefactoringEngine = null;
		}

		internal IRefactoringEngine RefactoringEngine
		{
			get { return _RefactoringEngine; }
		}

		public void RegisterXPOEngine(IXPOServices engine)
		{
			_XPOEngine = engine;
			// The static XPOServices route is set together with the slot, and the matching
			// unregister call clears both of them.
			XPOServices.Engine = engine;
		}

		public void UnregisterXPOEngine()
		{
			_XPOEngine = null;
			XPOServices.Engine = null;
		}

		internal IXPOServices XPOEngine
		{
			get { return _XPOEngine; }
		}

		public void RegisterShortcutEngine(IShortcutEngine engine)
		{
			_ShortcutEngine = engine;
		}

		public void UnregisterShortcutEngine()
		{
			_ShortcutEngine = null;
		}

		internal IShortcutEngine ShortcutEngine
		{
			get { return _ShortcutEngine; }
		}

		public void RegisterMarkerEngine(IMarkerEngine engine)
		{
			_MarkerEngine = engine;
		}

		public void UnregisterMarkerEngine()
		{
			_MarkerEngine = null;
		}

		internal IMarkerEngine MarkerEngine
		{
			get { return _MarkerEngine; }
		}
	}
}
