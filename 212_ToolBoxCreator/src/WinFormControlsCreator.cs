/*
 * Rewrites the Visual Studio data-binding control list, WinFormControls.xml, stored under the
 * user's application data for Visual Studio 8.0 and 9.0. For each version folder that exists, it
 * makes sure the file is there, copying an embedded default if needed, and loads it into a
 * DataSet. It then rebuilds the BindableControlInfo child rows of every DataType row: entries from
 * an embedded dxControls.xml come first, filtered by the assembly names passed in, followed by the
 * file's existing entries that don't mention DevExpress. The old file is renamed to .bak before
 * the DataSet is written back.
 */
using System;
using System.Data;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using System.Collections;
using EnvDTE;
using System.ComponentModel.Design;

namespace ToolBoxCreator {
    public class WinFormControlsCreator {
        private ArrayList appNames;

        /// <summary>
        /// When any argument contains "RemoveDXControls", no embedded entries are added, so the
        /// pass only strips DevExpress entries; appNames decides which embedded entries are kept.
        /// </summary>
        public WinFormControlsCreator(string[] args, ArrayList appNames) {
            for(int i = 0; i < 2; i++) {
                // The cached DataSets and view are cleared so that this pass loads the files under
                // the new version's path instead of reusing the previous pass's data.
                fieldEditorsDataSet = null;
                fieldInfoDataView = null;
                fieldEditorsDataSetDX = null;
                _controlsFilePath = GetVSFilePathName(i);
                if(!System.IO.Directory.Exists(_controlsFilePath))
                    continue;
                _controlsFilePath += "\\DataBindingSetting";
                CreateWinFormControlsFile();
                // This returns rather than continues, so a file with no DataType table also stops
                // processing of any later version.
                if(this.TypeTable == null)
                    return;
                this.appNames = appNames;
                bool addEditors = true;
                foreach(string arg in args)
                    if(arg.IndexOf("RemoveDXControls") >= 0) {
                        addEditors = false;
                        break;
                    }
                foreach(DataRow currentRow in this.TypeTable.Rows)
                    AddDXEditors(currentRow, addEditors);
                // File.Move throws if the target exists, so an older backup is deleted first.
                if(File.Exists(this.ControlsFileNameBak))
                    File.Delete(this.ControlsFileNameBak);
                System.IO.File.Move(this.ControlsFileName, this.ControlsFileNameBak);
                this.EditorsDataSet.WriteXml(this.ControlsFileName, XmlWriteMode.IgnoreSchema);

            }
        }
        private string GetVSFilePathName(int i) {
            // i = 0 gives "...\VisualStudio\8.0" and i = 1 gives "...\VisualStudio\9.0".
            return string.Format("{0}{1}.0", ControlsVSPath, 8 + i);
        }
        private string ControlsFilePath {
            get { return _controlsFilePath; }
        }
        private string _controlsFilePath = string.Empty;
        private string ControlsVSPath {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Microsoft\\VisualStudio\\"; }
        }
        private string ControlsFileName {
            get { return ControlsFilePath + "\\WinFormControls.xml"; }
        }
        private string ControlsFileNameBak {
            get { return ControlsFilePath + "\\WinFormControls.bak"; }
        }
        /// <summary>
        /// Loaded once per pass; if the file is missing, the DataSet stays empty and TypeTable
        /// returns null.
        /// </summary>
        private DataSet EditorsDataSet {
            get {
                if(fieldEditorsDataSet == null) {
                    fieldEditorsDataSet = new DataSet();
                    if(File.Exists(ControlsFileName)) {
                        fieldEditorsDataSet.ReadXml(ControlsFileName);
                    }
                }
                return fieldEditorsDataSet;
            }
        }
        DataSet fieldEditorsDataSet = null;
        private DataView InfoDataView {
            get {
                if(fieldInfoDataView == null) {
                    this.fieldInfoDataView = this.EditorsDataSet.DefaultViewManager.CreateDataView(this.InfoTable);
                }
                return fieldInfoDataView;
            }
        }
        DataView fieldInfoDataView = null;
        private DataTable TypeTable {
            get { return this.EditorsDataSet.Tables["DataType"]; }
        }
        private DataTable InfoTable {
            get { return this.EditorsDataSet.Tables["BindableControlInfo"]; }
        }
        /// <summary>
        /// The first relation is taken as the link from DataType rows to their BindableControlInfo
        /// rows.
        /// </summary>
        private DataRelation InfoRelation {
            get { return this.EditorsDataSet.Relations[0]; }
        }

        private DataSet EditorsDataSetDX {
            get {
                if(fieldEditorsDataSetDX == null) {
                    fieldEditorsDataSetDX = new DataSet();
                    System.IO.Stream dxControls = Assembly.GetExecutingAssembly().GetManifestResourceStream("ToolBoxCreator.dxControls.xml");
                    fieldEditorsDataSetDX.ReadXml(dxControls);
                }
                return fieldEditorsDataSetDX;
            }
        }
        DataSet fieldEditorsDataSetDX = null;
        private DataTable TypeTableDX {
            get { return EditorsDataSetDX.Tables["DataType"]; }
        }
        private DataRelation InfoRelationDX {
            get { return EditorsDataSetDX.Relations[0]; }
        }
        /// <summary>
        /// Compares name with the first column of each collected entry; an entry that isn't an
        /// object[] counts as a match.
        /// </summary>
        private bool ContainsText(ArrayList arr, string name) {
            for(int i = 0; i < arr.Count; i++) {
                object[] arrText = arr[i] as object[];
                if(arrText == null) return true;
                if(name.Equals(arrText[0])) return true;
            }
            return false;
        }
        /// <summary>
        /// Uses the first DataType row in the embedded data whose Name equals key; returns null
        /// when none matches, and the caller then adds nothing.
        /// </summary>
        private DataRow[] GetRowsByKey(string key) {
            foreach(DataRow row in this.TypeTableDX.Rows) {
                if(key.Equals(row["Name"])) {
                    return row.GetChildRows(InfoRelationDX);
                }
            }
            return null;
        }
        private void AddDXEditorsFromSource(ArrayList arr, string key, object rowKey) {
            DataRow[] rows = GetRowsByKey(key);
            if(rows == null) return;
            for(int j = 0; j < rows.Length; j++) {
                // The cloned array leaves the embedded row untouched, and column 3 takes the
                // target file's DataType_Id so the row attaches to the current parent when added.
                object[] arrText = rows[j].ItemArray.Clone() as object[];
                arrText.SetValue(rowKey, 3);
                if (this.CheckAssembly(arrText[2]))
                    arr.Add(arrText);
            }
        }
        /// <summary>
        /// True when column 2's text contains a non-null app name starting after position 0. For
        /// example, "Foo.Bar, MyLib" matches "MyLib" at 9, but a name found at position 0 does not
        /// count.
        /// </summary>
        private bool CheckAssembly(object obj) {

            if (obj == null)
                return false;
            string text = obj.ToString();
            foreach (object name in this.appNames) {
                if (name == null)
                    continue;
                if (text.IndexOf(name.ToString()) > 0)
                    return true;
            }
            return false;
        }
        
        private void AddDXEditors(DataRow currentRow, bool addEditors) {
            if(currentRow == null) return;
            object rowKey = currentRow["DataType_Id"];
            var arr = new ArrayList();

            if(addEditors)
                AddDXEditorsFromSource(arr, currentRow["Name"].ToString(), rowKey);
            // Every existing child row is deleted, and the kept ones are re-added after the
            // embedded entries. Existing entries whose column 0 already appears among the embedded
            // ones are dropped.
            DataRow[] infoRows = currentRow.GetChildRows(this.InfoRelation);
            for(int i = 0; i < infoRows.Length; i++) {
                if((infoRows[i].ItemArray[1].ToString().IndexOf("DevExpress") == -1)
                    && !ContainsText(arr, infoRows[i].ItemArray[0].ToString()))
                    arr.Add(infoRows[i].ItemArray);
                infoRows[i].Delete();
            }
            for(int i = 0; i < arr.Count; i++) {
                this.InfoTable.Rows.Add(arr[i] as object[]);
            }
        }
        private void CreateWinFormControlsFile() {
            // The DataBindingSetting subfolder may be missing even when the version folder exists,
            // and FileStream cannot create directories.
            if(!Directory.Exists(ControlsFilePath)) {
                Directory.CreateDirectory(ControlsFilePath);
            }
            if(!File.Exists(ControlsFileName)) {
                using(Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream("ToolBoxCreator.WinFormControls.xml")) {
                    // The whole resource is read into memory and written out byte for byte;
                    // FileMode.CreateNew throws if the file already exists.
                    int all = (int)s.Length;
                    using(BinaryReader br = new BinaryReader(s)) {
                        byte[] b = br.ReadBytes(all);
                        using(FileStream fs = new FileStream(ControlsFileName, FileMode.CreateNew))
                        using(BinaryWriter w = new BinaryWriter(fs)) {
                            w.Write(b);
                        }
                    }
                }
            }
        }
    }
}
