/*
 * After the test class instance is created, the fixture data are supplied for each generic
 * IUseFixture interface the class implements. An instance of the generic argument is created and
 * passed to that interface's SetFixture method. Any exception becomes a Failure result, and in
 * every other case the task reports itself as skipped.
 */
using System;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Core.Testing;
using DevExpress.SolriNex.StructuralParser;
using System.Reflection;

namespace CR_xUnitTesting {
    public class xSetupTearDownTasks : TestExecuteTask {
        private const string STR_xUnitFrameworkFixtureSetUpInterface = "Xunit.IUseFixture";
        public override TaskExecuteResult AfterCreateFixture()
        {
            if (TestClass == null)
                return TaskExecuteResult.SkippedTaskResult;

            TaskExecuteResult result;
            try
            {
                Type classType = TestClass.GetType();
                Type[] interfaces = classType.GetInterfaces();
                foreach (Type iType in interfaces)
                {
                    if (!iType.IsGenericType) continue;
                    // The generic type definition's full name carries an arity suffix, as in
                    // "Xunit.IUseFixture`1", which is why a prefix match is used.
                    if (!iType.GetGenericTypeDefinition().FullName.StartsWith(STR_xUnitFrameworkFixtureSetUpInterface)) continue;
                    Type dataType = iType.GetGenericArguments()[0];
                    // Using the test class as its own fixture type is rejected before any instance
                    // is created.
                    if (dataType == classType)
                        return new TaskExecuteResult(TaskStatus.Failure, "Cannot use a test class as its own fixture data");
                    // The fixture type needs a public parameterless constructor. Without one,
                    // Activator throws, and the catch below turns that into a Failure.
                    object data = Activator.CreateInstance(dataType);
                    MethodInfo setFixtureMethod = iType.GetMethod("SetFixture", new Type[] { dataType });
                    // A new fixture object is created and set on every call, one for each
                    // implemented IUseFixture interface.
                    setFixtureMethod.Invoke(TestClass, new object[] { data });
                }
            }
            catch (Exception ex)
            {
                result = new TaskExecuteResult(TaskStatus.Failure, "Failed to invoke setup method", ex);
                return result;
            }
            return TaskExecuteResult.SkippedTaskResult;
        }
    }

}
