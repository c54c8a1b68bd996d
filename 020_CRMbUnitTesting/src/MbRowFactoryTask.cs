using System;
using System.Collections;
using System.Reflection;

using DevExpress.SolriNex.Core.Testing;

namespace CR_MbUnitTesting {
	/// <summary>
	/// Выполняет поиск параметров для тестового метода, описанных с помощью атрибутов
	/// FactoryAttribute и RowAttribute
	/// </summary>
	public class MbRowFactoryTask : TestExecuteTask {

		/// <summary>
		/// Производит поиск значений для параметров методов с помощью атрибута FactoryAttribute
		/// </summary>
		/// <param name="attr">Атрибут FactoryAttribute, который содержит имя метода или свойства,
		/// которые могут возвратить набор параметров для проверочного теста.
		/// </param>
		private void CollectFactoryParameters(Attribute attr, TaskExecuteResult result) {
			// Factory values are passed as the single argument, so methods with any other
			// parameter count get nothing from the factory.
			if (TestMethod.GetParameters().Length != 1)
				return;
			PropertyInfo memberNameMethod = attr.GetType().GetProperty("MemberName");
			if (memberNameMethod == null)
				return;
			string memberName = memberNameMethod.GetValue(attr, null) as string;
			if (string.IsNullOrEmpty(memberName))
				return;
			MemberInfo[] members = TestMethod.DeclaringType.GetMember(memberName);
			if (members == null || members.Length != 1)
				return;

			MethodInfo staticMethod = members[0] as MethodInfo;
			PropertyInfo dataProperty = members[0] as PropertyInfo;
			//получаем данные для параметра
			IEnumerable data = null;
			// A failing factory is swallowed and contributes no rows rather than failing the test.
			try {
				if (staticMethod != null)
					data = staticMethod.Invoke(TestClass, Type.EmptyTypes) as IEnumerable;
				if (dataProperty != null)
					data = dataProperty.GetValue(TestClass, null) as IEnumerable;
			} catch {
			}
			//если данных нет, выходим
			if (data == null)
				return;
			//Добавим данные для каждого из тестовых методов
			foreach (object dataItem in data) {
				result.AddParameters(attr, new object[] { dataItem }, null);
			}
		}

		/// <summary>
		/// Производит поиск значений параметров методов с помощью атрибута RowAttribute
		/// </summary>
		/// <param name="attr">атрибут RowAttribute, который содержит набор параметров
		/// для теста проверки</param>
		private void CollectRowParameters(Attribute attr, TaskExecuteResult result) {
			PropertyInfo valueProperty = attr.GetType().GetProperty("Values");
			if (valueProperty == null)
				return;
			object[] values = valueProperty.GetValue(attr, null) as object[];
			if (values == null)
				return;
			// Rows whose values cannot be converted to the parameter types are dropped silently.
			if (!CorrectParametersTypes(ref values))
				return;
			result.AddParameters(attr, values, null);
		}

		/// <summary>
		/// Возвращает набор параметров, соответствующих хранимым в промежуточных атрибутах
		/// </summary>
		/// <returns>возвращает результат успешного выполнения, который содержит наборы 
		/// параметров, соотстветствующих тому, что хранится в одном из методов
		/// семжества атрибутов FactoryAttribute и RowAttribute, помеченных для
		/// тестового метода. Каждый элемент результата содержит массив параметров, 
		/// которые соотвествуют типу параметров тестового метода. Если при выполнении
		/// метода какая- либо информация о пераметрах не была добавлена в результат, 
		/// метод отдает ссылку на singleton - TaskExecuteResult.SkippedTaskResult. 
		/// </returns>
		public override TaskExecuteResult CollectTestParameters() {
			if (TestMethod == null)
				return TaskExecuteResult.SkippedTaskResult;
			// Rows are added to this shared result; it is returned unchanged when no Row or
			// Factory attribute applies.
			TaskExecuteResult result = TaskExecuteResult.SkippedTaskResult;
			//Найдем ссылку на необходимые атрибуты
			foreach (Attribute attr in TestMethod.GetCustomAttributes(true)) {
				Type type = attr.GetType();
				if (type.FullName == "MbUnit.Framework.FactoryAttribute") {
					CollectFactoryParameters(attr, result);
				}
				if (type.FullName == "MbUnit.Framework.RowAttribute") {
					CollectRowParameters(attr, result);
				}
			}
			return result;
		}
	}
}
