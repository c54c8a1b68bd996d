/*
 * Copies the Timeout property of the method's Fact attribute, or else its Theory attribute, onto
 * the test.
 */
using System;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Core.Testing;

namespace CR_xUnitTesting {

    public class xTimeoutTask : TestExecuteTask {
        public override void SetupTestParameters(ITestMethod test) {
            if (TestMethod == null)
                return;
            Attribute xUnitAtt = GetMethodAttribute("Xunit.FactAttribute");
            if (xUnitAtt == null)
                xUnitAtt = GetMethodAttribute("Xunit.Extensions.TheoryAttribute");
            if (xUnitAtt == null)
                return;
            // Whatever value the attribute holds is assigned without checks. A method with neither
            // attribute keeps its existing timeout.
            test.Timeout = ReflectionHelper.GetPropertyValue<Int32>(xUnitAtt, "Timeout");
        }
    }

}
