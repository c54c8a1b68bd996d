/*
 * Reports a whole fixture or a single test as ignored when it carries NUnit's ExplicitAttribute
 * and the run is not explicit. The class is checked in AfterCreateFixture and the method in
 * BeforeMethodInvoke. Either check passes when the attribute is absent or ExplicitRun is set. The
 * reason falls back to a fixed text when Reason is null or empty. A missing class or method fails
 * here instead of being ignored.
 */
using DevExpress.SolriNex.Core.Testing;
using System;

namespace CR_NUnitTesting {
    public class NUnitExplicitTask : TestExecuteTask {
        const string STR_ExplicitAttribute = "NUnit.Framework.ExplicitAttribute";

        public override TaskExecuteResult AfterCreateFixture() {
            if (TestClass == null)
                return new TaskExecuteResult(TaskStatus.Fail, "Test class was not found.");
            Attribute ignoreAttr = GetClassAttribute(STR_ExplicitAttribute);
            if (ignoreAttr == null || (ignoreAttr != null && ExplicitRun))
                return new TaskExecuteResult(TaskStatus.Pass);
            string ignoreReason = ReflectionHelper.GetPropertyValue(ignoreAttr, "Reason") as string;
            if (string.IsNullOrEmpty(ignoreReason))
                ignoreReason = "Run only explicit";
            return new TaskExecuteResult(TaskStatus.Ignore, ignoreReason);
        }
        public override TaskExecuteResult BeforeMethodInvoke() {
            if (TestMethod == null)
                return new TaskExecuteResult(TaskStatus.Fail, "Test method was not found.");
            Attribute ignoreAttr = GetMethodAttribute(STR_ExplicitAttribute);
            if (ignoreAttr == null || (ignoreAttr != null && ExplicitRun))
                return new TaskExecuteResult(TaskStatus.Pass);
            string ignoreReason = ReflectionHelper.GetPropertyValue(ignoreAttr, "Reason") as string;
            if (string.IsNullOrEmpty(ignoreReason))
                ignoreReason = "Run only explicit";
            return new TaskExecuteResult(TaskStatus.Ignore, ignoreReason);
        }
    }
}
