using System;

namespace SettingsMergeTool
{
    internal class Program
    {
        static void Main(string[] args)
        {
            try
            {
                MergeTool tool = new MergeTool(args);
                tool.Start();
            }
            catch (Exception ex)
            {
                // Saved here, because End, which saves the log otherwise, was not reached.
                Log.Write(ex.Message);
                Log.Save();
            }
        }
    }
}
