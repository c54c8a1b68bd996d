/*
 * Builds the parameter rows for Theory test methods. Each InlineData attribute on the method
 * supplies one row, read from its private dataValues field. A row is added to the result only
 * after CorrectParametersTypes accepts it.
 */
using System;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Core.Testing;
using System.Reflection;

namespace CR_xUnitTesting {
    public class xRowTestTask : TestExecuteTask {
        public override TaskExecuteResult CollectTestParameters() {
            if (TestMethod == null)
                return TaskExecuteResult.SkippedTaskResult;
            Attribute xUnitAtt = ReflectionHelper.FindAttribute(TestMethod, "Xunit.Extensions.TheoryAttribute");
            if (xUnitAtt == null)
                return TaskExecuteResult.SkippedTaskResult;

            // If no InlineData row is added, the skipped result is returned unchanged.
            TaskExecuteResult result = TaskExecuteResult.SkippedTaskResult;
            foreach (Attribute att in TestMethod.GetCustomAttributes(true)) {
                if (att == null) continue;
                Type attType = att.GetType();
                if (attType == null) continue;
                // The type is matched by full name, so only this exact attribute type counts and
                // subclasses are ignored.
                if (attType.FullName != "Xunit.Extensions.InlineDataAttribute") continue;
                // The row values sit in a non-public instance field. An attribute without it is
                // skipped and is not treated as an error.
                FieldInfo dataField = attType.GetField("dataValues", BindingFlags.NonPublic | BindingFlags.Instance);
                if (dataField == null) continue;
                object[] fValues = dataField.GetValue(att) as object[];
                // Because the array is passed by ref, the call may replace the values (for
                // example, converted to the parameter types) before they are stored.
                if (CorrectParametersTypes(ref fValues))
                    result.AddParameters(att, fValues, null);
            }
            return result;
        }
    }
}
