/*
 * Runs NUnit setup and teardown methods inside the runner's lifecycle hooks. AfterCreateFixture
 * stores the test class's SetUp and TearDown methods in fields, which BeforeMethodInvoke and
 * AfterMethodInvoke call around each test, and then runs the TestFixtureSetUp methods.
 * BeforeDestroyFixture clears those fields, runs the TestFixtureTearDown methods and disposes the
 * test instance. NamespaceChanged runs SetUpFixture classes, whose instances are built once per
 * assembly and cached. A call that returns normally gives Skipped, a thrown exception gives Fail,
 * and a sequence of calls stops at the first failure.
 */
using System;
using System.Collections.Generic;
using DevExpress.SolriNex.Core.Testing;
using System.Reflection;

namespace CR_NUnitTesting {
    public class NUnitSetupTearDownTasks : TestExecuteTask {
        const string STR_NUnitFrameworkTestFixtureSetUpAttribute = "NUnit.Framework.TestFixtureSetUpAttribute";
        const string STR_NUnitFrameworkTestFixtureTearDownAttribute = "NUnit.Framework.TestFixtureTearDownAttribute";
        const string STR_NUnitFrameworkSetUpAttribute = "NUnit.Framework.SetUpAttribute";
        const string STR_NUnitFrameworkTearDownAttribute = "NUnit.Framework.TearDownAttribute";

        /// <summary>
        /// Per-test SetUp and TearDown methods of the current fixture. They are null between
        /// fixtures, which makes the per-test hooks do nothing.
        /// </summary>
        MethodInfo _SetUp;
        MethodInfo _TearDown;
        /// <summary>
        /// SetUpFixture instances for _CurrentAssembly, built once and reused until a different
        /// assembly is requested.
        /// </summary>
        object[] _SetUpFixtures;
        Assembly _CurrentAssembly;

        TaskExecuteResult InvokeMethodIfNeeded(string attrFullName, string errorMessage) {
            if (TestClass == null)
                return TaskExecuteResult.SkippedTaskResult;

            // Each method carrying the attribute runs on the test instance in the order returned.
            // A failing one stops the remaining methods from running.
            MethodInfo[] methods = ReflectionHelper.GetAllMethodsWithAttribute(TestClass, attrFullName);
            if (methods == null || methods.Length == 0)
                return TaskExecuteResult.SkippedTaskResult;

            foreach (MethodInfo invoked in methods) {
                TaskExecuteResult invokeResult = InvokeMethod(invoked, errorMessage);
                if (invokeResult.Status == TaskStatus.Fail)
                    return invokeResult;
            }
            return TaskExecuteResult.SkippedTaskResult;
        }
        TaskExecuteResult InvokeMethods(MethodInfo[] methods, string errorMessage) {
            if (methods == null || methods.Length == 0)
                return TaskExecuteResult.SkippedTaskResult;
            foreach (MethodInfo method in methods) {
                TaskExecuteResult invokeResult = InvokeMethod(method, errorMessage);
                if (invokeResult.Status == TaskStatus.Fail)
                    return invokeResult;
            }
            return TaskExecuteResult.SkippedTaskResult;
        }
        TaskExecuteResult InvokeMethod(MethodInfo method, string errorMessage) {
            return InvokeMethod(method, TestClass, errorMessage);
        }
        TaskExecuteResult InvokeMethod(MethodInfo method, object instance, string errorMessage) {
            // A null method or instance does nothing, so callers can pass lookup results without
            // checking them first.
            if (method == null || instance == null)
                return TaskExecuteResult.SkippedTaskResult;
            try {
                // Type.EmptyTypes is an empty array, so the method is called with no arguments.
                method.Invoke(instance, Type.EmptyTypes);
            } catch(Exception ex) {
                // MethodInfo.Invoke wraps the invoked method's own exception in a
                // TargetInvocationException, so the inner exception is the one reported.
                return new TaskExecuteResult(TaskStatus.Fail, errorMessage, ex.InnerException);
            }
            return TaskExecuteResult.SkippedTaskResult;
        }

        object[] GetSetupFixtures(Assembly assembly) {
            // The cache is used only for the same assembly with an already built list. A null
            // assembly returns a new empty array and leaves the cache untouched.
            if (_CurrentAssembly == assembly && _SetUpFixtures != null)
                return _SetUpFixtures;
            if (assembly == null)
                return new object[] { };
            _CurrentAssembly = assembly;
            List<object> fixturesList = new List<object>();
            Type[] types = assembly.GetTypes();
            foreach (var t in types) {
                if (ReflectionHelper.GetAttribute(t, "NUnit.Framework.SetUpFixtureAttribute") == null)
                    continue;
                // Types whose parameterless construction throws are silently left out, so their
                // setup and teardown never run.
                try {
                    fixturesList.Add(Activator.CreateInstance(t));
                } catch { }
            }
            _SetUpFixtures = fixturesList.ToArray();
            return _SetUpFixtures;
        }
        object GetSetupFixture(Assembly assembly, string @namespace) {
            if (string.IsNullOrEmpty(@namespace) || assembly == null)
                return null;
            object[] fixtures = GetSetupFixtures(assembly);
            if (fixtures == null || fixtures.Length == 0)
                return null;
            foreach (object fixture in fixtures) {
                // Namespaces must match exactly: a fixture in A.B is not found for tests in A.B.C.
                if (fixture.GetType().Namespace == @namespace)
                    return fixture;
            }
            return null;
        }
        MethodInfo GetSetupFixtureSetupMethod(object fixture) {
            if (fixture == null)
                return null;
            return ReflectionHelper.GetMethodWithAttribute(fixture, STR_NUnitFrameworkSetUpAttribute, false);
        }
        MethodInfo GetSetupFixtureTeardownMethod(object fixture) {
            if (fixture == null)
                return null;
            return ReflectionHelper.GetMethodWithAttribute(fixture, STR_NUnitFrameworkTearDownAttribute, false);
        }
        public override TaskExecuteResult AfterCreateFixture() {
            // Only one SetUp method and one TearDown method are kept per fixture, while the
            // fixture-level hooks run every matching method.
            _SetUp = ReflectionHelper.GetMethodWithAttribute(TestClass, STR_NUnitFrameworkSetUpAttribute, true);
            _TearDown = ReflectionHelper.GetMethodWithAttribute(TestClass, STR_NUnitFrameworkTearDownAttribute, true);

            return InvokeMethodIfNeeded(STR_NUnitFrameworkTestFixtureSetUpAttribute, "Failure invoke test fixture setup method");
        }
        public override TaskExecuteResult BeforeDestroyFixture() {
            _SetUp = null;
            _TearDown = null;

            TaskExecuteResult result = InvokeMethodIfNeeded(STR_NUnitFrameworkTestFixtureTearDownAttribute, "Failure invoke test fixture tear down method");
            if (result.Status == TaskStatus.Fail)
                return result;
            // Disposal happens only when the fixture teardown did not fail. An exception from
            // Dispose is swallowed so it cannot change the result.
            IDisposable disposable = TestClass as IDisposable;
            if (disposable != null)
                try { disposable.Dispose(); } catch { }
            return result;
        }
        public override TaskExecuteResult BeforeMethodInvoke() {
            return InvokeMethod(_SetUp, "Failure invoke test setup method");
        }
        public override TaskExecuteResult AfterMethodInvoke() {
            return InvokeMethod(_TearDown, "Failure invoke test tear down method");
        }
        /// <summary>
        /// The teardown of the old namespace's fixture must pass before the new one is set up.
        /// InvokeMethod returns Skipped on success, so only a failed teardown stops here and the
        /// new setup then does not run from this path.
        /// </summary>
        public override TaskExecuteResult NamespaceChanged(string lastNamespace, string newNamespace, Assembly assembly) {
            // An empty or null lastNamespace finds no fixture. The teardown step is then skipped
            // and only the new namespace's setup runs.
            object lastFixture = GetSetupFixture(assembly, lastNamespace);
            TaskExecuteResult result = InvokeMethod(GetSetupFixtureTeardownMethod(lastFixture), lastFixture, "Failure invoke TearDown method for namespace");
            if (result.Status == TaskStatus.Fail)
                return result;
            object newFixture = GetSetupFixture(assembly, newNamespace);
            return InvokeMethod(GetSetupFixtureSetupMethod(newFixture), newFixture, "Failure invoke SetUp method for namespace");
        }
    }
}
