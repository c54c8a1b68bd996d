/*
 * Collects data-driven test cases. When a test method carries RowTest or TestCase, each Row or
 * TestCase attribute on it adds its Arguments and expected Result to the returned result, one
 * entry per attribute. Methods with neither attribute are skipped.
 */
using System;
using DevExpress.SolriNex.Core.Testing;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using System.Reflection;
using Attribute = System.Attribute;

namespace CR_NUnitTesting {
    public class NUnitRowTestTask : TestExecuteTask {
        public override TaskExecuteResult CollectTestParameters() {
            if (TestMethod == null)
                return TaskExecuteResult.SkippedTaskResult;
            Attribute rowAttr = GetMethodAttribute("NUnit.Framework.Extensions.RowTestAttribute");
            if(rowAttr == null)
                rowAttr = GetMethodAttribute("NUnit.Framework.TestCaseAttribute");
            if (rowAttr == null)
                return TaskExecuteResult.SkippedTaskResult;
            TaskExecuteResult result = TaskExecuteResult.SkippedTaskResult;
            foreach (Attribute attr in TestMethod.GetCustomAttributes(true)) {
                if (attr == null)
                    continue;
                Type attrType = attr.GetType();
                if (attrType == null)
                    continue;
                if (attrType.FullName != "NUnit.Framework.Extensions.RowAttribute" && attrType.FullName != "NUnit.Framework.TestCaseAttribute")
                    continue;
                object[] arguments = ReflectionHelper.GetPropertyValue<object[]>(attr, "Arguments");
                object expectedValue = ReflectionHelper.GetPropertyValue<object>(attr, "Result");
                // Rows without arguments, or whose arguments CorrectParametersTypes rejects, are
                // dropped. That call takes the array by ref, so the arguments added are whatever
                // it leaves in the array.
                if (arguments == null || !CorrectParametersTypes(ref arguments))
                    continue;

                result.AddParameters(attr, arguments, expectedValue);
            }
            return result;
        }
    }
}
