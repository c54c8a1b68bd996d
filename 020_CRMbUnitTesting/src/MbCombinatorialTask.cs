using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

using DevExpress.SolriNex.Core.Testing;

namespace CR_MbUnitTesting {
	/// <summary>
	/// Выполняет поиск и подготовку параметров для параметризированных тестовых методов
	/// </summary>
	public class MbCombinatorialTask : TestExecuteTask {
		/// <summary>
		/// Имя атрибута, указывающего какие методы или свойства
		/// необходимо использовать как фабрику для значений параметров.
		/// </summary>
		private const string STR_UsingFactoriesAttribute = "MbUnit.Framework.UsingFactoriesAttribute";
		/// <summary>
		/// Имя атрибута, указывающего, что метод является параметризированным
		/// комбинаторным тестом.
		/// </summary>
		private const string STR_CombinatorialTestAttribute = "MbUnit.Framework.CombinatorialTestAttribute";
		/// <summary>
		/// Имя атрибута, указывающий на то, что данный метод ожидает получить
		/// от MbUnit'а свойство или метод, которые возвратят фабрику значений параметров
		/// </summary>
		private const string STR_FactoryAttribute = "MbUnit.Framework.FactoryAttribute";
		/// <summary>
		/// Отдает объект, который может быть приведен к (IEnumerable), для данного параметра
		/// используя атрибут UsingFactoriesAttribute.
		/// </summary>
		/// <param name="parameter">Параметр, для которого необходимо извлечь возможные значения</param>
		/// <param name="type">Класс, в котором описан тестовый метод, которому принадлежит указанный
		/// параметр</param>
		/// <returns>Результат выполнения метода, на который указывает атрибут 
		/// UsingFactoriesAttribute. Этот объект должен реализовывать как минимум интерфейс
		/// IEnumerable, потому как, согласно логике, атрибут используется для указании
		/// методов, которые предоставляют и отдают массив допустимых значений
		/// для параметра.</returns>
		private IEnumerable GetDataFor(ParameterInfo parameter, Type type) {
			if (parameter == null || type == null)
				return null;
			Attribute attr = ReflectionHelper.GetAttribute(parameter, STR_UsingFactoriesAttribute);
			if (attr == null)
				return null;
			PropertyInfo propInfo = attr.GetType().GetProperty("MemberNames");
			if (propInfo == null)
				return null;
			string memberName = propInfo.GetValue(attr, null) as string;
			if (string.IsNullOrEmpty(memberName))
				return null;
			MemberInfo[] members = type.GetMember(memberName);
			// An overloaded or missing member name yields no data rather than a choice between
			// members.
			if (members == null || members.Length != 1)
				return null;
			MemberInfo memberInfo = members[0];
			if (ReflectionHelper.GetAttribute(memberInfo, STR_FactoryAttribute) == null)
				return null;
			PropertyInfo factoryProperty = memberInfo as PropertyInfo;
			if (factoryProperty != null)
				return factoryProperty.GetValue(TestClass, null) as IEnumerable;
			if (memberInfo.MemberType != MemberTypes.Method)
				return null;
			MethodInfo method = memberInfo as MethodInfo;
			if (method == null)
				return null;
			// The factory must take no parameters; a result that is not IEnumerable is treated the
			// same as no data.
			return method.Invoke(TestClass, null) as IEnumerable;
		}

		/// <summary>
		/// Enumerates the Cartesian product like an odometer, the first parameter changing fastest.
		/// For value counts {2,3} it yields 6 rows: (a0,b0),(a1,b0),(a0,b1)...
		/// </summary>
		private TaskExecuteResult CreateTestArguments(List<object[]> values) {
			if (values == null)
				return TaskExecuteResult.SkippedTaskResult;
			TaskExecuteResult result = TaskExecuteResult.SkippedTaskResult;
			// Every list must be non-empty or values[i][0] throws; CollectTestParameters rejects
			// that case through the count check.
			int[] indexes = new int[values.Count];
			bool finished = false;
			do {
				object[] parameters = new object[values.Count];
				for (int i = 0; i < values.Count; i++) {
					parameters[i] = values[i][indexes[i]];
				}
				result.AddParameters(null, parameters, null);
				// Stays true only when every index wraps back to zero, meaning all combinations
				// have been emitted.
				finished = true;
				for (int i = 0; i < values.Count; i++) {
					indexes[i]++;
					if (indexes[i] == values[i].Length) {
						// i never reaches values.Count inside this loop, so this branch is never
						// taken.
						if (i == values.Count)
							break;
						indexes[i] = 0;
					} else {
						finished = false;
						break;
					}
				}
			} while (!finished);
			return result;
		}

		/// <summary>
		/// Подготавливает список тестовых параметров для тестового метода.
		/// </summary>
		/// <returns>Метод возвращает TaskStatus.Skipped, если текущий тестовый метод не был найден
		/// или комбинаторный тест не был найден или тестовый метод не требует параметров.
		/// Метод возвращает TaskStatus.Failure, если значения, которые должны быть предоставлены
		/// каждым из параметров не могут быть найдены с помощью UsingFactoriesAttribute.
		/// Иначе метод возвращает результат со списком параметров каждого из комбинаторных тестов:
		/// перебираются все сочетания допустимых значений параметров. В этом случае, кол-во тестов
		/// будет зависить от кол-ва допустимых значений, которые возвращаются каждым из параметров.</returns>
		public override TaskExecuteResult CollectTestParameters() {
			if (TestMethod == null)
				return TaskExecuteResult.SkippedTaskResult;
			Attribute attr = ReflectionHelper.FindAttribute(TestMethod, STR_CombinatorialTestAttribute);
			if (attr == null)
				return TaskExecuteResult.SkippedTaskResult;
			ParameterInfo[] parameters = TestMethod.GetParameters();
			if (parameters == null || parameters.Length == 0)
				return TaskExecuteResult.SkippedTaskResult;
			List<object[]> values = new List<object[]>();
			foreach (ParameterInfo parameter in parameters) {
				List<object> list = new List<object>();
				IEnumerable data = GetDataFor(parameter, TestMethod.DeclaringType);
				if (data == null)
					return new TaskExecuteResult(TaskStatus.Failure, "Can't find values for parameter " + parameter.Name);
				foreach (object item in data) {
					list.Add(item);
				}
				// A factory returning no items leaves its parameter out, so the count check below
				// fails the whole test.
				if (list.Count > 0) {
					object[] array = list.ToArray();
					values.Add(array);
				}
			}
			if (values.Count != parameters.Length)
				return new TaskExecuteResult(TaskStatus.Failure, "No arguments were provided");
			return CreateTestArguments(values);
		}
	}
}
