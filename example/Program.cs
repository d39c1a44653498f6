using System;
using System.IO;
using Autodesk.Inventor.WebBrowser;
using WebBrowserServiceProvider = Autodesk.Inventor.WebBrowserWV2.WebBrowserServiceProvider;

namespace InvWebBrowser.Example
{
    /// <summary>
    /// Does the host application's part: starts the browser service and prints what the engine
    /// gets for each custom-scheme URL given on the command line.
    /// </summary>
    class Program
    {
        /// <summary>
        /// Prints CER log lines where the host application would write them.
        /// </summary>
        class ConsoleBridgeProxy : IWebBrowserBridgeProxy
        {
            public void WriteCERLog(string message)
            {
                Console.WriteLine("CER log: " + message);
            }
        }

        static int Main(string[] args)
        {
            ModuleInterface.SetWebBrowserBridgeProxy(new ConsoleBridgeProxy());

            string cachePath = Path.Combine(Path.GetTempPath(), "InvWebBrowserExample");
            if (!ModuleInterface.Initialize(cachePath, null, null, 0))
            {
                Console.WriteLine("The browser service did not start.");
                return 1;
            }
            ModuleInterface.WriteCERLog("browser service started, cache in " + cachePath);

            var engine = (WebBrowserServiceProvider)ModuleInterface.GetWebBrowserServiceProvider();
            foreach (string url in args)
            {
                Console.WriteLine(url + ":");
                CustomSchemeStream content = engine.GetRequestContent(url);
                if (content == null)
                {
                    Console.WriteLine("(no content)");
                    continue;
                }
                using (var reader = new StreamReader(content.Stream))
                {
                    Console.WriteLine(reader.ReadToEnd());
                }
            }

            ModuleInterface.Uninitialize();
            return 0;
        }
    }
}
