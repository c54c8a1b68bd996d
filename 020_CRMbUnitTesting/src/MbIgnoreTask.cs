using System;

using DevExpress.SolriNex.Core.Testing;
using CR_MbUnitTesting;

namespace CR_MbUnitTesting {
	/// <summary>
	/// Обрабатывает атрибут IgnoreAttribute, предотвращая выполнение классов и методов,
	/// помеченных этим арибутом, и показывая причину, по которой это сделано.
	/// </summary>
	public class MbIgnoreTask : TestExecuteTask {
		/// <summary>
		/// Полное имя атрибута, который указывает на метод или класс,
		/// которые необходимо исключить из выполнения тестов
		/// </summary>
		private const string STR_IgnoreAttribute = "MbUnit.Framework.IgnoreAttribute";
		
		/// <summary>
		/// Возвращает причину исключения из тестсвоего класса или метода
		/// </summary>
		/// <param name="attr">атрибут IgnoreAttribute</param>
		/// <returns>Если атрибут равен NULL, функция возвращает пустую строку,
		/// иначе, функция возвращает значение свойства Reason
		/// атрибута IgnoreAttribute, а если оно пусто - значение свойства Description</returns>
		private string GetReasonText(Attribute attr) {
			// With no Reason or Description the result can be null rather than empty.
			if (attr == null)
				return string.Empty;
			string reason = ReflectionHelper.GetPropertyValue<string>(attr, "Reason");
			if (string.IsNullOrEmpty(reason))
				reason = ReflectionHelper.GetPropertyValue<string>(attr, "Description");
			return reason;
		}

		/// <summary>
		/// Метод предварительного выполнения
		/// </summary>
		/// <returns>Если тест может выполняться, метод возвращает TaskStatus.Success,
		/// иначе, если тест не найден или должен быть проигнорирован, метод возвращает
		/// TaskStatus.Skipped</returns>
		public override TaskExecuteResult BeforeMethodInvoke() {
			//Проверяем существует ли текущий тестовый метод
			if (TestMethod == null)
				return new TaskExecuteResult(TaskStatus.Skipped, "Test method was not found.");
			//Получаем атрибут IgnoreAttribute
			Attribute attr = GetMethodAttribute(STR_IgnoreAttribute);
			//Если нет атрибута - все ОК, метод может выполняться
			if (attr == null)
				return new TaskExecuteResult(TaskStatus.Success);
			//Иначе, сигнализируем надстройке о том, что тест должен быть проигнорирован
			//и сообщаем ей причину
			return new TaskExecuteResult(TaskStatus.Skipped, GetReasonText(attr));
		}

		/// <summary>
		/// Метод вызывается после создания тестового класса
		/// </summary>
		/// <returns>Если тестовый класс может выполняться, метод возвращает TaskStatus.Success,
		/// иначе, если класс не найден или должен быть проигнорирован, метод возвращает
		/// TaskStatus.Skipped</returns>
		public override TaskExecuteResult AfterCreateFixture() {
			//Проверяем существует ли текущий тестовый класс
			if (TestClass == null)
				return new TaskExecuteResult(TaskStatus.Skipped, "Test class was not found.");
			//Получаем атрибут IgnoreAttribute
			Attribute attr = GetClassAttribute(STR_IgnoreAttribute);
			//Если нет атрибута - все ОК, класс может выполняться
			if (attr == null)
				return new TaskExecuteResult(TaskStatus.Success);
			//Иначе, сигнализируем надстройке о том, что тест должен быть проигнорирован
			//и сообщаем ей причину
			return new TaskExecuteResult(TaskStatus.Skipped, GetReasonText(attr));
		}
	}
}
