/*
 * On install, records an install time under HKCR: the current time, encrypted and Base64-encoded,
 * plus a version number, in a Licenses key for a fixed id with one subkey per product module. It
 * writes only when no date is stored yet or the stored version is lower than the current one, so
 * reinstalling the same or an older version keeps the earlier date. The constructor registers a
 * combined IDE configuration; uninstall and rollback only log, leaving the values in place.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Security;
using System.Xml.Serialization;
using Microsoft.Win32;
using System.Globalization;

namespace DevExpress.ZenmeRix.Installer {
    /// <summary>
    /// StartDateInstaller for the installer.
    /// </summary>
    public abstract class StartDateInstaller:BaseZenmeRixInstaller{
        
        /// <summary>
        /// Used when the VersionID parameter is zero in InstallStartDate, or zero or negative in
        /// WriteInstallDateIfNeeded.
        /// </summary>
        private const int INT_DefaultVersionId = 920;
        /// <summary>
        /// Relative to HKEY_CLASSES_ROOT; the values land in Licenses\{id}\{module}.
        /// </summary>
        private const string STR_Root = @"Licenses\";
        private const string STR_Installed = "Installed";
        private const string STR_Version = "Version";
        /// <summary>
        /// RSA key used to encode the installation date.
        /// </summary>
        private const string signPKey = @"<RSAKeyValue>YOUR_RSA_KEY_XML_HERE</RSAKeyValue>";
        
        /// <summary>
        /// Created on first use by SignProvider and reused for every Encode call.
        /// </summary>
        RSACryptoServiceProvider signProvider;

        protected abstract string ProductName { get; }
        
        public StartDateInstaller()
        {
         AddConfiguration(new VSConfigurationCommon());
        }

        /// <summary>
        /// The 800 passed to the constructor is only a starting size; FromXmlString then imports
        /// the key from the XML, and that key decides the modulus actually used.
        /// </summary>
        private RSACryptoServiceProvider SignProvider {
            get {
                if (signProvider == null) {
                    signProvider = new RSACryptoServiceProvider(800);
                    signProvider.FromXmlString(signPKey);
                }
                return signProvider;
            }
        }

        /// <summary>
        /// Null or empty text is returned as is. The text is UTF-16 encoded, so a 19-character date
        /// becomes 38 bytes. It is then encrypted with PKCS#1 v1.5 padding (false selects it over
        /// OAEP), which limits the input to the modulus size minus 11 bytes.
        /// </summary>
        private string Encode(string value) {
            if (string.IsNullOrEmpty(value))
                return value;
            byte[] vbytes = Encoding.Unicode.GetBytes(value);
            vbytes = SignProvider.Encrypt(vbytes, false);
            return Convert.ToBase64String(vbytes);
        }

        /// <summary>
        /// Read-only open; a missing key gives null, and the key is closed in the finally whether
        /// or not GetValue succeeds.
        /// </summary>
        private object ReadValue(string module, Guid id, string name) {
            RegistryKey r = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(STR_Root + id.ToString() + "\\" + module);
            object result = null;
            try {
                if (r == null)
                    return result;
                result = r.GetValue(name);
            } finally {
                if (r != null)
                    r.Close();
            }
            return result;
        }

        /// <summary>
        /// No Installed value means write. With a date present, a missing or non-integer Version
        /// blocks the write; otherwise the write needs a strictly newer id. For example, a stored "
        /// 900 " trims to 900, so 920 may write, while a stored 920 or 930 blocks 920.
        /// </summary>
        private bool CanWriteInstallDate(string module, Guid id, int versionID) {
            object s = ReadValue(module, id, STR_Installed);
            if (s == null)
                return true;
            object v = ReadValue(module, id, STR_Version);
            if (v == null)
                return false;
            int version = 0;
            try {
                version = int.Parse(v.ToString().Trim());
            } catch (Exception) {
                return false;
            }
            return versionID > version;
        }

        private void WriteInstallDateIfNeeded(string module, Guid id) {
            // The cast throws when VersionID is missing or is not a boxed int.
            int versionID = (int)Parameters["VersionID"];
            if (versionID <= 0)
                versionID = INT_DefaultVersionId;
            if (CanWriteInstallDate(module, id, versionID)) {
                WriteInstallDate(module, id, versionID);
            }
        }

        private void WriteInstallDate(string module, Guid id, int versionId) {
            // Opens for writing and creates the id and module keys when absent; both keys are
            // closed in the finally blocks, and both values are overwritten.
            RegistryKey r = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(STR_Root + id.ToString(), true);
            try {
                if (r == null) {
                    r = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(STR_Root + id.ToString());
                }
                RegistryKey k = r.OpenSubKey(module, true);
                if (k == null) {
                    k = r.CreateSubKey(module);
                }
                try {
                    // Invariant culture keeps the date text independent of the user's locale.
                    string dateString = DateTime.Now.ToString(DateTimeFormatInfo.InvariantInfo);
                    dateString = this.Encode(dateString);
                    k.SetValue(STR_Installed, dateString);
                    k.SetValue(STR_Version, versionId.ToString());
                } finally {
                    k.Close();
                }
            } finally {
                if (r != null)
                    r.Close();
            }
        }

        protected override string FeatureName {
            get { return "Installation date"; }
        }

        private void InstallStartDate() {

            Guid ZenmeRixGuid = new Guid(1466098261, (short)5699, (short)19790, (byte)182, (byte)97, (byte)48, (byte)116, (byte)253, (byte)116, (byte)240, (byte)118);

            // Unlike WriteInstallDateIfNeeded, only zero is replaced here; a negative id is used
            // as given.
            int versionID = (int)Parameters["VersionID"];
            if (versionID == 0)
                versionID = INT_DefaultVersionId;
            if (CanWriteInstallDate(ProductName, ZenmeRixGuid, versionID)) {
                WriteInstallDate(ProductName, ZenmeRixGuid, versionID);
            }
        }

        protected override void InstallFeature(VSConfiguration cfg, System.Collections.IDictionary stateSaver) {
            LogEntry();
            try {
                // The inner catch logs and swallows any failure, so a failed date write never
                // aborts the installation, and the outer finally still logs the exit.
                try {
                    LogMessage("Installing date!");
                    InstallStartDate();
                } catch (Exception e) {
                    LogException(e);
                }
            } finally {
                LogExit();
            }
        }

        protected override void UninstallFeature(VSConfiguration cfg, System.Collections.IDictionary stateSaver) {
            LogEntry();
            LogMessage("Uninstalling start date!");
            LogExit();
        }

        protected override void RollbackFeature(VSConfiguration cfg, System.Collections.IDictionary stateSaver) {
            LogEntry();
            LogMessage("Rollback start date!");
            LogExit();
        }

    }
}
