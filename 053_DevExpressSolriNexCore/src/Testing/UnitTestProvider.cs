/*
 * Lets an extension describe a testing framework by handling events. SupportsProject,
 * TypeIsTestFixture and AddTestMethodIfPossible each build an event-args object, raise the
 * matching event so handlers can fill it in, and read the answer back; with no handler attached
 * the answer is whatever the args hold initially. QualifiesAsTestMethod is a separate filter that
 * raises no event and is driven by the Supports switches. The provider also records the assembly
 * that called its constructor and exposes a task list that starts empty.
 */
using System;
using System.Collections.Generic;
using DevExpress.SolriNex.StructuralParser;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace DevExpress.SolriNex.Core.Testing
{
    public class UnitTestProvider : ProviderBase
    {
        /// <summary>
        /// Created in the constructor and handed out as the same object by AvailableTasks, so
        /// changes made through the property change this provider's list.
        /// </summary>
        private List<TestExecuteTask> _AvailableTasks;
        private Assembly _CallingAssembly;

        // Constructor
        public UnitTestProvider()
        {
            _AvailableTasks = new List<TestExecuteTask>();
            // GetCallingAssembly in a constructor gives the assembly whose code called it;
            // AssemblyFullName and AssemlyLocation report that assembly.
            _CallingAssembly = Assembly.GetCallingAssembly();
        }

        // IsProjectSupported
        [field: NonSerialized]
        public event IsProjectSupportedEventHandler IsProjectSupported;
        public delegate void IsProjectSupportedEventHandler(object sender, IsProjectSupportedEventArgs ea);
        private void OnIsProjectSupported(IsProjectSupportedEventArgs ea)
        {
            // Null when no handler is attached; the args then keep their initial values.
            if (IsProjectSupported != null)
                IsProjectSupported(this, ea);
        }
        public bool SupportsProject(IProjectElement project)
        {
            IsProjectSupportedEventArgs ea = new IsProjectSupportedEventArgs(project);
            OnIsProjectSupported(ea);
            // The result is whatever the last handler left in Supported.
            return ea.Supported;
        }

        // IsTestFixture
        [field: NonSerialized]
        public event IsTestFixtureEventHandler IsTestFixture;
        public delegate void IsTestFixtureEventHandler(object sender, IsTestFixtureEventArgs ea);
        private void OnIsTestFixture(IsTestFixtureEventArgs ea)
        {
            if (IsTestFixture != null)
                IsTestFixture(this, ea);
        }
        public bool TypeIsTestFixture(ITypeElement type)
        {
            IsTestFixtureEventArgs ea = new IsTestFixtureEventArgs(type);
            OnIsTestFixture(ea);
            return ea.TypeIsTestFixture;
        }

        // Extension Category
        protected internal override string ExtensionCategory
        {
            get { return "UnitTestProvider"; }
        }

        // IsLanguageSupported
        public override bool IsLanguageSupported(string languageID)
        {
            // Returns true for any language ID, including null.
            return true;
        }

        // Qualifies As Test Method
        public bool QualifiesAsTestMethod(IMethodElement method)
        {
            if (method == null)
                return false;

            // With SupportsVisibleMethodsOnly set (the default), only Public or Published methods
            // pass; a private method returns false here, but passes once the switch is cleared.
            if (SupportsVisibleMethodsOnly && method.Visibility != MemberVisibility.Public &&
                method.Visibility != MemberVisibility.Published)
                return false;

            // These kinds of method are rejected whatever the switches say.
            if (method.IsAbstract || method.IsConstructor || method.IsDestructor || method.IsMainProcedure())
                return false;

            // The switch defaults to true, so static methods are rejected unless it is turned off.
            if (SupportsInstanceMethodsOnly && method.IsStatic)
                return false;

            // Passing adds nothing to any collection; only AddTestMethodIfPossible does that.
            return true;
        }

        // CheckTestMethod
        [field: NonSerialized]
        public event CheckTestMethodEventHandler CheckTestMethod;
        public delegate void CheckTestMethodEventHandler(object sender, CheckTestMethodEventArgs ea);
        private void OnAddTestMethod(CheckTestMethodEventArgs ea)
        {
            if (CheckTestMethod != null)
                CheckTestMethod(this, ea);
        }
        /// <summary>
        /// The args receive the method and resolver; the fixture goes only into the new TestMethod.
        /// result must not be null when a handler reports a test, since Add is called on it.
        /// </summary>
        public bool AddTestMethodIfPossible(IMethodElement method, ITypeElement fixture, TestMethodCollection result, SourceTreeResolver resolver)
        {
            CheckTestMethodEventArgs ea = new CheckTestMethodEventArgs(method, resolver);
            OnAddTestMethod(ea);
            if (ea.IsTestMethod)
            {
                // Takes the method, category and description from the args rather than from the
                // parameters, so the values handlers left there are what gets recorded.
                result.Add(new TestMethod(ea.Method, this, fixture, ea.Category, ea.Description));
                return true;
            }
            return false;
        }

        // AssemblyFullName
        public string AssemblyFullName
        {
            get 
            {
                // Returns an empty string when no assembly is recorded, while AssemlyLocation
                // returns null in the same case.
                if (_CallingAssembly == null)
                    return string.Empty;
                return _CallingAssembly.FullName;
            }
        }

        // AssemlyLocation
        [Browsable(false)]
        public string AssemlyLocation
        {
            get
            {
                if (_CallingAssembly == null)
                    return null;
                return _CallingAssembly.Location;
            }
        }

         // AvailableTasks
        [Browsable(false)]
        public List<TestExecuteTask> AvailableTasks
        {
            get { return _AvailableTasks; }
        }
        
        // SupportsVisibleMethodsOnly
        private bool _SupportsVisibleMethodsOnly = true;
        [DefaultValue(true),
        Category("Behavior"),
        Description("Set to true if the testing framework you're supporting only recognizes public test methods.")]
        public bool SupportsVisibleMethodsOnly
        {
            get { return _SupportsVisibleMethodsOnly; }
            set { _SupportsVisibleMethodsOnly = value; }
        }

        // SupportsInstanceMethodsOnly
        private bool _SupportsInstanceMethodsOnly = true;
        [DefaultValue(true),
        Category("Behavior"),
        Description("Set to true if the testing framework you're supporting only recognizes instance test methods (in other words not static, not shared).")]
        public bool SupportsInstanceMethodsOnly
        {
            get { return _SupportsInstanceMethodsOnly; }
            set { _SupportsInstanceMethodsOnly = value; }
        }

        // SupportsTestsFromBaseTypes
        private bool _SupportsTestsFromBaseTypes = true;
        /// <summary>
        /// Not consulted by QualifiesAsTestMethod, unlike the two switches above.
        /// </summary>
        [DefaultValue(true),
        Category("Behavior"),
        Description("Set to true if the testing framework you're supporting searching test methods in base types.")]
        public bool SupportsTestsFromBaseTypes
        {
            get { return _SupportsTestsFromBaseTypes; }
            set { _SupportsTestsFromBaseTypes = value; }
        }
    }
}
