/*
 * Visual Studio package that registers one menu command taking a string argument, decodes it into
 * a serialized toolbox item, and adds that item to the toolbox under the given name. Failures are
 * sent back to the caller by serializing the exception, hex-encoding it and writing it to the
 * command's output value. The toolbox service is fetched on first use and cached.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
namespace ToolBoxCreator
{
    /// <summary>
    /// This is the class that implements the package exposed by this assembly.
    /// </summary>
    [Guid("9315E082-6B57-4B14-9B09-1C3D13F5C17B")]
    public class ToolBoxPackage : Package
    {
        public static Guid menuGuid = new Guid("{ED6F44DD-F9EC-4b26-9B48-275108FE2914}");

        private IToolboxService service;

        private IToolboxService Service
        {
            get
            {
                // Fetched once and cached; if GetService returns null, service stays null and the
                // AddToolboxItem call throws into the callback's catch.
                if (service == null)
                {
                    object srv = GetService(typeof(IToolboxService));
                    service = (IToolboxService)srv;
                }

                return service;
            }
        }

        protected override void Initialize()
        {
            base.Initialize();

            // Add our command handlers for menu (commands must exist in the .vsct file)
            OleMenuCommandService mcs = GetService(typeof(IMenuCommandService)) as OleMenuCommandService;
            if ( null != mcs )
            {
                // Create the command for the menu item.
                CommandID menuCommandID = new CommandID(menuGuid, 256);
                OleMenuCommand menuItem = new OleMenuCommand(MenuItemCallback, menuCommandID );
                // A parameter description lets the command accept an argument, which reaches
                // MenuItemCallback as InValue.
                menuItem.ParametersDescription = "*";
                mcs.AddCommand( menuItem );
            }
        }

        /// <summary>
        /// Converts one hex digit: '0'-'9' give 0-9 and 'A'-'F' give 10-15; lowercase or other
        /// characters are not rejected and produce unrelated values.
        /// </summary>
        public static byte GetHex(char val)
        {
            if (val <= '9')
            {
                return (byte)(val - '0');
            }
            return (byte)(val - 'A' + 10);
        }
        /// <summary>
        /// This function is the callback used to execute a command when the a menu item is clicked.
        /// See the Initialize method to see how the menu item is associated to this function using
        /// the OleMenuCommandService service and the MenuCommand class.
        /// </summary>
        private void MenuItemCallback(object sender, EventArgs e)
        {
            try
            {
                OleMenuCmdEventArgs ee = e as OleMenuCmdEventArgs;
                string input = (string)ee.InValue;
                // Input has the form name;hexbytes. For example, "Tab;0AFF" gives sep 3 and name
                // "Tab", then data of (8-4)/2 = 2 bytes, 0x0A and 0xFF. An odd trailing digit is
                // dropped, and without a ';' Substring throws, so the catch runs.
                int sep = input.IndexOf(';');
                string name = input.Substring(0, sep);
                sep++;

                byte[] data = new byte[(input.Length - sep) / 2];
                for (int i = 0; i < data.Length; i++)
                    data[i] = (byte)(GetHex(input[sep + i * 2]) * 16 + GetHex(input[sep + i * 2 + 1]));
                MemoryStream ms = new MemoryStream(data, false);
                BinaryFormatter df = new BinaryFormatter();
                ToolboxItem tli = (ToolboxItem)df.Deserialize(ms);
                Service.AddToolboxItem(tli, name);

            }
            catch (Exception ex)
            {
                // The exception is serialized with the same formatter and written as uppercase hex
                // pairs, matching the input encoding; ToArray still works after Close.
                MemoryStream ms = new MemoryStream();
                BinaryFormatter df = new BinaryFormatter();
                df.Serialize(ms, ex);
                ms.Close();

                byte[] dat = ms.ToArray();
                StringBuilder sb = new StringBuilder(dat.Length * 2);

                for (int i = 0; i < dat.Length; i++)
                    sb.Append(dat[i].ToString("X2"));
                Marshal.GetNativeVariantForObject(sb.ToString(), ((OleMenuCmdEventArgs)e).OutValue);
            }
        }

    }
}
