/*
 * Checks that a resource path is given: the constructor throws ArgumentException naming
 * resourcePath when it is null or empty.
 */
using System;
using System.Resources;
using EnvDTE;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.ZenmeRix.Testing {
	using SolriNex = DevExpress.SolriNex.Core.SolriNex;
	public class TestFile {
		public TestFile(string resourcePath) {
			if(SolriNex.StrUtil.IsNullOrEmpty(resourcePath)) {
                throw new ArgumentException(@"Argument cannot be null or empty.", @"resourcePath");
			}
		}
	}
}
