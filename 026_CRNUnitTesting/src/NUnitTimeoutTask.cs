/*
 * Copies the Timeout entry from an NUnit TimeoutAttribute's Properties dictionary onto the test
 * before it runs, unboxing it as an int. Tests without the attribute or without that entry keep
 * their timeout unchanged.
 */
using System;
using System.Collections.Generic;
using DevExpress.SolriNex.Core.Testing;
using System.Collections;

namespace CR_NUnitTesting {
    public class NUnitTimeoutTask : TestExecuteTask {
        public override void SetupTestParameters(ITestMethod test) {
            if (test == null || TestMethod == null)
                return;
            Attribute timeoutAttr = GetMethodAttribute("NUnit.Framework.TimeoutAttribute");
            if (timeoutAttr == null)
                return;

            IDictionary properties = ReflectionHelper.GetPropertyValue(timeoutAttr, "Properties") as IDictionary;
            if (properties == null || !properties.Contains("Timeout"))
                return;

            int timeout = (int)properties["Timeout"];
            test.Timeout = timeout;
        }
    }
}
