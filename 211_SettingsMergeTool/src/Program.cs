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
                // A Log.Write here is never saved, because only End writes the log.
                Log.Write(ex.Message);
            }
        }
    }
}
