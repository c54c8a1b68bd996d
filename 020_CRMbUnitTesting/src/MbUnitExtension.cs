/*
 * Plugs MbUnit support into the test add-in: the constructor builds a provider whose three event
 * handlers decide project support, fixture types and test methods, and InitializePlugIn then
 * registers five task objects handling Ignore, setup and teardown, expected exceptions,
 * combinatorial parameters and row or factory parameters.
 */
using System;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Core.Testing;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.PlugInCore;

namespace CR_MbUnitTesting {
	public partial class MbUnitExtension : StandardPlugIn {
		public MbUnitExtension() {
			InitializeComponent();
		}

		/// <summary>
		/// Инициализирует расширение надстройки тестов, заполняя
		/// коллекцию AvailableTasks необходимыми обработчиками событий.
		/// </summary>
		public override void InitializePlugIn() {
			base.InitializePlugIn();
			//Обработка атрибутов Ignore
			mbUnitProvider.AvailableTasks.Add(new MbIgnoreTask());
			//Обработка атрибутов SetUp и TearDown
			mbUnitProvider.AvailableTasks.Add(new MbSetupTearDownTasks());
			//Обработка атрибутов ExpectedException
			mbUnitProvider.AvailableTasks.Add(new MbExpectedExceptionTask());
			//Обработка атрибутов Combinatorial
			mbUnitProvider.AvailableTasks.Add(new MbCombinatorialTask());
			//Обработка атрибутов Row и Factory
			mbUnitProvider.AvailableTasks.Add(new MbRowFactoryTask());
		}

		public override void FinalizePlugIn() {
			base.FinalizePlugIn();
		}

		private void mbUnitProvider_CheckTestMethod(object sender, CheckTestMethodEventArgs ea) {
			IMethodElement method = ea.Method;
			// Because && binds tighter than ||, the null check guards only StartsWith; a method
			// named TestFoo counts as a test even without a Test or CombinatorialTest attribute.
			if (method.Name != null && method.Name.StartsWith("Test") || ea.GetAttribute("MbUnit.Framework", "Test", method) != null || ea.GetAttribute("MbUnit.Framework", "CombinatorialTest", method) != null) {
				ea.IsTestMethod = true;
				ea.Description = ea.GetAttributeText("MbUnit.Framework", "Description", method);
				ea.Category = ea.GetAttributeText("MbUnit.Framework", "Category", method);
			}
		}

		private void mbUnitProvider_IsTestFixture(object sender, IsTestFixtureEventArgs ea) {
			// Any type passed here is reported as a fixture, with no attribute check.
			ea.TypeIsTestFixture = true;
		}

		private void mbUnitProvider_IsProjectSupported(object sender, IsProjectSupportedEventArgs ea) {
			// A reference to either assembly name is enough.
			if (ea.ReferencesAssembly("MbUnit") || ea.ReferencesAssembly("MbUnit.Framework")) {
				ea.Supported = true;
			}
		}
	}
}
