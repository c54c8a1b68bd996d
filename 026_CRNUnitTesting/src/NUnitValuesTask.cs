/*
 * Builds NUnit argument sets for a test method whose parameters each carry NUnit's Values
 * attribute, which is found and called through reflection by name. CollectTestParameters gathers
 * each parameter's values into one array, then CreateTestArguments walks every combination of
 * those arrays and adds each one that passes type correction to the result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using DevExpress.SolriNex.Core.Testing;
namespace CR_NUnitTesting {
	public class NUnitValuesTask : TestExecuteTask {
		const string STR_ValuesAttribute = "NUnit.Framework.ValuesAttribute";
		const string STR_GetDataMethod = "GetData";
		/// <summary>
		/// Returns null if the attribute or its GetData(ParameterInfo) method is absent, or if the
		/// returned data is not an IEnumerable.
		/// </summary>
		IEnumerable GetDataFor(ParameterInfo parameter) {
			Attribute attribute = ReflectionHelper.GetAttribute(parameter, STR_ValuesAttribute);
			if (attribute == null)
				return null;
			MethodInfo getDataMethod = attribute.GetType().GetMethod(STR_GetDataMethod, new Type[] { typeof(ParameterInfo) });
			if (getDataMethod == null)
				return null;
			return getDataMethod.Invoke(attribute, new object[] { parameter }) as IEnumerable;
		}
		TaskExecuteResult CreateTestArguments(List<object[]> values) {
			if (values == null)
				return TaskExecuteResult.SkippedTaskResult;
			TaskExecuteResult result = TaskExecuteResult.SkippedTaskResult;
			// Counts like an odometer with indexes[0] fastest: arrays of 2 and 3 values give 6
			// sets, (0,0),(1,0),(0,1),(1,1),(0,2),(1,2).
			int[] indexes = new int[values.Count];
			bool done = false;
			do {
				object[] methodArgs = new object[values.Count];
				for (int i = 0; i < values.Count; i++)
					methodArgs[i] = values[i][indexes[i]];
				// Combinations that CorrectParametersTypes rejects are skipped without any report.
				if (CorrectParametersTypes(ref methodArgs))
					result.AddParameters(null, methodArgs, null);
				done = true;
				// Ending the pass with every index wrapped to zero leaves done true, which stops
				// the loop.
				for (int i = 0; i < values.Count; i++) {
					indexes[i]++;
					if (indexes[i] == values[i].Length) {
						if (i == values.Count)
							break;
						indexes[i] = 0;
					} else {
						done = false;
						break;
					}
				}
			} while (!done);
			return result;
		}
		public override TaskExecuteResult CollectTestParameters() {
			if (TestMethod == null) return TaskExecuteResult.SkippedTaskResult;
			ParameterInfo[] methodPars = TestMethod.GetParameters();
			if (methodPars == null || methodPars.Length == 0)
				return TaskExecuteResult.SkippedTaskResult;
			List<object[]> valuesCollection = new List<object[]>();
			foreach (ParameterInfo parameter in methodPars) {
				List<object> values = new List<object>();
				IEnumerable data = GetDataFor(parameter);
				if (data == null)
					return TaskExecuteResult.SkippedTaskResult;
				foreach (object value in data)
					values.Add(value);
				// An empty value list is left out, so the count check below catches it before
				// CreateTestArguments would index an empty array.
				if (values.Count > 0) {
					object[] valuesArray = values.ToArray();
					valuesCollection.Add(valuesArray);
				}
			}
			if (valuesCollection.Count != methodPars.Length)
				return new TaskExecuteResult(TaskStatus.ReportIfRun, "No arguments were provided");
			return CreateTestArguments(valuesCollection);
		}
	}
}
