/*
 * Turns NUnit ignore markers into Ignore results. A class-level IgnoreAttribute ignores the
 * fixture in AfterCreateFixture, and a method-level IgnoreAttribute or an ignoring TestCase row
 * ignores the test in BeforeMethodInvoke. A missing class or method is also reported as Ignore
 * instead of failing.
 */
using System;
using DevExpress.SolriNex.Core.Testing;

namespace CR_NUnitTesting {
    public class NUnitIgnoreTask : TestExecuteTask {
        public override TaskExecuteResult BeforeMethodInvoke() {
            if (TestMethod == null)
                return new TaskExecuteResult(TaskStatus.Ignore, "Test method was not found.");
            Attribute ignoreAttr = GetMethodAttribute("NUnit.Framework.IgnoreAttribute");
            // The method attribute takes precedence and reports its Reason. Only without it is the
            // current TestCase row consulted, and that row uses the property names Ignore and
            // IgnoreReason instead.
            if (ignoreAttr == null) {
                if (CurrentRowAttribute != null && CurrentRowAttribute.GetType().FullName == "NUnit.Framework.TestCaseAttribute")
                    ignoreAttr = CurrentRowAttribute;
                if (ignoreAttr == null)
                    return new TaskExecuteResult(TaskStatus.Pass);

                if (!ReflectionHelper.GetPropertyValue<bool>(ignoreAttr, "Ignore"))
                    return new TaskExecuteResult(TaskStatus.Pass);

                return new TaskExecuteResult(TaskStatus.Ignore, ReflectionHelper.GetPropertyValue<string>(ignoreAttr, "IgnoreReason"));
            }
            return new TaskExecuteResult(TaskStatus.Ignore, ReflectionHelper.GetPropertyValue<string>(ignoreAttr, "Reason"));
        }
        public override TaskExecuteResult AfterCreateFixture() {
            if (TestClass == null)
                return new TaskExecuteResult(TaskStatus.Ignore, "Test class was not found.");
            Attribute ignoreAttr = GetClassAttribute("NUnit.Framework.IgnoreAttribute");
            if (ignoreAttr == null)
                return new TaskExecuteResult(TaskStatus.Pass);
            return new TaskExecuteResult(TaskStatus.Ignore, ReflectionHelper.GetPropertyValue(ignoreAttr, "Reason") as string);
        }
    }
}
