/*
 * Gives the host a static entry point into the browser component. ModuleInterface forwards
 * start-up, shutdown and provider access to InvWebBrowserService and keeps the bridge proxy used
 * for log writes. Util.IsTurboBuild reads Build.Config beside the assembly once and caches the
 * result for the rest of the process.
 */
using System;
using System.Linq;
using System.IO;

namespace Autodesk.Inventor.WebBrowser
{
    public static class ModuleInterface
    {
        /// <summary>
        /// Stays null until SetWebBrowserBridgeProxy is called, and until then WriteCERLog does
        /// nothing.
        /// </summary>
        private static IWebBrowserBridgeProxy BridgeProxy { get; set; }

        public static bool Initialize()
        {
            return InvWebBrowserService.Initialize();
        }

        public static bool Initialize(string cachePath, string locale, string commandLineArguments, int remoteDebuggingPort)
        {            
            return InvWebBrowserService.Initialize(cachePath, locale, commandLineArguments , remoteDebuggingPort);
        }

        public static void Uninitialize()
        {
            InvWebBrowserService.Shutdown();
        }
               
        public static void SetWebBrowserServiceProvider(IWebBrowserServiceProvider provider)
        {
            InvWebBrowserService.ServiceProvider = provider;
        }

        public static void WriteCERLog(string script)
        {
            if (BridgeProxy != null)
            {
                BridgeProxy.WriteCERLog(script);
            }
        }

        public static void SetWebBrowserBridgeProxy(IWebBrowserBridgeProxy proxy)
        {
            BridgeProxy = proxy;
        }

        public static IWebBrowserServiceProvider GetWebBrowserServiceProvider()
        {
            return InvWebBrowserService.ServiceProvider;
        }

        public static void SetWebBrowserCommandLineArguments(string commandLineArguments)
        {
            // Works on whatever provider was passed to SetWebBrowserServiceProvider, so that must
            // be set before this or the getter below is used.
            InvWebBrowserService.ServiceProvider.CommandLineArguments = commandLineArguments;
        }

        public static string GetWebBrowserCommandLineArguments()
        {
            return InvWebBrowserService.ServiceProvider.CommandLineArguments;
        }
    }


    public static class Util
    {
        private const string CONFIG_FILE = "Build.Config";
        private const string TURBO_BUILD = "Type=Turbo";

        /// <summary>
        /// Null means the config file has not been checked yet. After the first read, the value is
        /// never recomputed.
        /// </summary>
        private static bool? _IsTurboBuild;
        public static bool IsTurboBuild
        {
            get
            {
                if (!_IsTurboBuild.HasValue)
                {
                    try
                    {
                        string dllpath = System.Reflection.Assembly.GetExecutingAssembly().Location;
                        dllpath = Path.GetDirectoryName(dllpath);
                        dllpath = Path.Combine(dllpath, CONFIG_FILE);
                        if (File.Exists(dllpath))
                        {
                            // A line must equal "Type=Turbo" exactly apart from letter case. With
                            // no trimming, " Type=Turbo" does not match.
                            var val = File.ReadAllLines(dllpath).FirstOrDefault(x => string.Equals(x, TURBO_BUILD, StringComparison.CurrentCultureIgnoreCase));
                            _IsTurboBuild = !string.IsNullOrEmpty(val);

                            // Copies the matched line into a Build.Config file in the temp folder,
                            // but only when the build is Turbo.
                            if (_IsTurboBuild.Value)
                                File.WriteAllText(Path.Combine(Path.GetTempPath(), CONFIG_FILE), val);
                        }
                        else
                        {
                            _IsTurboBuild = false;
                        }
                    }
                    catch
                    {
                        // Any failure while reading or writing is treated as not Turbo, and that
                        // answer is cached too.
                        _IsTurboBuild = false;
                    }
                }

                return _IsTurboBuild.Value;
            }
        }
    }    
}
