/*
 * Builds an options page of three drop-down lists, each filled with the member names of one enum,
 * and moves values between those lists and an IntroduceParameterObjectOptions object. The page
 * events drive the flow: on PreparePage the options are read from the event's storage and shown,
 * and on CommitChanges the selected names are parsed back into an options object and saved.
 * Category and page name come from static methods, so the static Storage property and LoadOptions
 * reach the same settings without a page instance.
 */
using System;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;

namespace Refactor_IntroduceParameterObject
{
	/// <summary>
	/// Options page under Editor\Refactoring, in its plainest form: a list for each of the three
	/// settings. PreparePage shows the stored options, CommitChanges saves them, and
	/// RestoreDefaults only resets the lists.
	/// </summary>
	public class OptIntroduceParameterObject : OptionsPage
	{
		ComboBox cbAccess;
		ComboBox cbType;
		ComboBox cbNest;

		public OptIntroduceParameterObject()
		{
			// Tops of 8, 36 and 64 give each row 28 pixels, and AddList puts the label 3 pixels
			// lower than its list, so for cbType the label sits at y 39 and the list at y 36.
			cbAccess = AddList("Parameter object members:", typeof(ParameterObjectAccess), 8);
			cbType = AddList("Parameter object type:", typeof(ParameterObjectType), 36);
			cbNest = AddList("Nest parameter object:", typeof(NestParameterObject), 64);
			PreparePage += OptIntroduceParameterObject_PreparePage;
			CommitChanges += OptIntroduceParameterObject_CommitChanges;
			RestoreDefaults += OptIntroduceParameterObject_RestoreDefaults;
		}

		/// <summary>
		/// Labels start at x 8 and lists at x 180. DropDownList style allows only the listed enum
		/// names, which is what lets GetOptionsFromUI parse any selection with Enum.Parse.
		/// </summary>
		ComboBox AddList(string caption, Type values, int top)
		{
			Label label = new Label();
			label.Text = caption;
			label.AutoSize = true;
			label.Location = new System.Drawing.Point(8, top + 3);
			ComboBox list = new ComboBox();
			list.DropDownStyle = ComboBoxStyle.DropDownList;
			list.Items.AddRange(Enum.GetNames(values));
			list.Location = new System.Drawing.Point(180, top);
			list.Width = 160;
			Controls.Add(label);
			Controls.Add(list);
			return list;
		}

		public static string GetCategory()
		{
			return @"Editor\Refactoring";
		}

		public static string GetPageName()
		{
			return "Introduce Parameter Object";
		}

		public static DecoupledStorage Storage
		{
			// Each read asks GetStorage for a new storage object, which the caller then owns and
			// must dispose, as LoadOptions does.
			get { return SolriNex.Options.GetStorage(GetCategory(), GetPageName()); }
		}

		public override string Category
		{
			get { return GetCategory(); }
		}

		public override string PageName
		{
			get { return GetPageName(); }
		}

		/// <summary>
		/// The storage is disposed once the options are read.
		/// </summary>
		public static IntroduceParameterObjectOptions LoadOptions()
		{
			using (DecoupledStorage storage = Storage)
				return IntroduceParameterObjectOptions.LoadFrom(storage);
		}

		void TransferOptionsToUI(IntroduceParameterObjectOptions options)
		{
			// The items are enum names, so each value's ToString name selects the matching entry.
			cbAccess.SelectedItem = options.ParameterObjectAccess.ToString();
			cbType.SelectedItem = options.ParameterObjectType.ToString();
			cbNest.SelectedItem = options.NestParameterObject.ToString();
		}

		IntroduceParameterObjectOptions GetOptionsFromUI()
		{
			// Starting from Default means a list with nothing selected keeps its default value,
			// and the null checks keep a missing selection from reaching the string cast.
			IntroduceParameterObjectOptions options = IntroduceParameterObjectOptions.Default;
			if (cbAccess.SelectedItem != null)
				options.ParameterObjectAccess = (ParameterObjectAccess)Enum.Parse(typeof(ParameterObjectAccess), (string)cbAccess.SelectedItem);
			if (cbType.SelectedItem != null)
				options.ParameterObjectType = (ParameterObjectType)Enum.Parse(typeof(ParameterObjectType), (string)cbType.SelectedItem);
			if (cbNest.SelectedItem != null)
				options.NestParameterObject = (NestParameterObject)Enum.Parse(typeof(NestParameterObject), (string)cbNest.SelectedItem);
			return options;
		}

		void OptIntroduceParameterObject_PreparePage(object sender, OptionsPageStorageEventArgs ea)
		{
			TransferOptionsToUI(IntroduceParameterObjectOptions.LoadFrom(ea.Storage));
		}

		void OptIntroduceParameterObject_CommitChanges(object sender, CommitChangesEventArgs ea)
		{
			GetOptionsFromUI().Save(ea.Storage);
		}

		void OptIntroduceParameterObject_RestoreDefaults(object sender, OptionsPageEventArgs ea)
		{
			TransferOptionsToUI(IntroduceParameterObjectOptions.Default);
		}
	}
}
