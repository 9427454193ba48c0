// Stand-in for the desktop estimating program that loads this plug-in. It does the host's part and
// no more: loads TalraVan.dll by reflection, finds the class that implements IPlugIn, runs the
// action named on the command line and prints what the plug-in returns.
// Usage: Host.exe configure | customer | product | export FILE
using bpmPlugin;
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Host
{
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            var assembly = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TalraVan.dll"));
            var type = assembly.GetTypes().First(t => typeof(IPlugIn).IsAssignableFrom(t) && !t.IsAbstract);
            var plugin = (IPlugIn)Activator.CreateInstance(type);
            Console.WriteLine("Plug-in: " + plugin.DisplayName);

            string action = args.Length > 0 ? args[0] : "";
            if (action == "configure")
                plugin.Configure("<Configure />");
            else if (action == "customer")
                Console.WriteLine(plugin.PerformAction(IPlugIn.PlugInAction.GetData, "<GetData><Type>CUSTOMER</Type></GetData>"));
            else if (action == "product")
                Console.WriteLine(plugin.PerformAction(IPlugIn.PlugInAction.GetData, "<GetData><Type>PRODUCT</Type></GetData>"));
            else if (action == "export" && args.Length > 1)
                Console.WriteLine(plugin.PerformAction(IPlugIn.PlugInAction.ExportWorksheet, File.ReadAllText(args[1])));
            else
            {
                Console.WriteLine("Usage: Host.exe configure | customer | product | export FILE");
                return 1;
            }
            return 0;
        }
    }
}
