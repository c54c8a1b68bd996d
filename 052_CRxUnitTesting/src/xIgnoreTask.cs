/*
 * Before a test method runs, the Skip property of its Fact attribute, or else its Theory
 * attribute, is read. A non-empty Skip text stops the test with a FatalError result that carries
 * the skip reason as its message.
 */
using System;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Core.Testing;
using DevExpress.SolriNex.StructuralParser;
using Attribute = System.Attribute;

namespace CR_xUnitTesting {
    public class xIgnoreTask : TestExecuteTask 
    {
        public override TaskExecuteResult BeforeMethodInvoke()
        {
            if (TestMethod == null)
                return new TaskExecuteResult(TaskStatus.FatalError, "Test method was not found.");
            // Fact is checked first, so Theory is consulted only when the method has no Fact
            // attribute.
            Attribute skipAttribute = GetMethodAttribute("Xunit.FactAttribute");
            if (skipAttribute == null)
                skipAttribute = GetMethodAttribute("Xunit.Extensions.TheoryAttribute");
            // A method with neither attribute is allowed to run.
            if (skipAttribute == null)
                return new TaskExecuteResult(TaskStatus.Success);
                
            string ignoreMessage = ReflectionHelper.GetPropertyValue<string>(skipAttribute, "Skip");
            if (!string.IsNullOrEmpty(ignoreMessage))
                return new TaskExecuteResult(TaskStatus.FatalError, ignoreMessage);
            return new TaskExecuteResult(TaskStatus.Success);
        }
    }
}
