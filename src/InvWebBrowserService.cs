using System;
using System.IO;
using System.Reflection;

namespace Autodesk.Inventor.WebBrowser
{
    /// <summary>
    /// Interface with the underlying browser.
    /// </summary>
    internal static class InvWebBrowserService
    {
        #region Provider methods

        /// <summary>
        /// Get the provider instance.
        /// </summary>
        public static IWebBrowserServiceProvider ServiceProvider
        {
            get;
            set;
        }

        /// <summary>
        /// Static initialization.
        /// </summary>
        /// <returns>True when initialization succeeded, false otherwise.</returns>
        public static bool Initialize()
        {
            // Uses the provider's default settings, since the callback changes nothing.
            return _InitializeServiceProviderWithCallback(() => { });
        }

        /// <summary>
        /// Static initialization.
        /// </summary>
        /// <param name="cachePath">Path to where cookies, disk cache, and other runtime data are stored.</param>
        /// <param name="locale">Parameter is optional. NULL uses language from the default system locale.
        /// Specify a language-only value e.g., "en", "pl" for generic language support or for complete
        /// language and country support e.g., "en-GB" or "pt-BR".</param>
        /// <param name="commandLineArguments">Parameter is optional. Additional command line arguments to be
        /// passed to the browser engine.</param>
        /// <param name="remoteDebuggingPort">Listening port for the remote debugging API provided by the
        /// browser engine.</param>
        /// <returns>True when initialization succeeded, false otherwise.</returns>
        public static bool Initialize(
            string cachePath,
            string locale,
            string commandLineArguments,
            int remoteDebuggingPort)
        {
            // The settings are applied after the provider is loaded and before it is initialized,
            // so they take effect at initialization.
            return _InitializeServiceProviderWithCallback(() =>
            {
                InvWebBrowserService.ServiceProvider.CachePath = cachePath;
                InvWebBrowserService.ServiceProvider.Locale = locale;
                InvWebBrowserService.ServiceProvider.RemoteDebuggingPort = remoteDebuggingPort;
                InvWebBrowserService.ServiceProvider.CommandLineArguments = commandLineArguments;
            });
        }

        /// <summary>
        /// Static initialization.
        /// </summary>
        /// <param name="callback">Callback to set up properties on the IWebBrowserServiceProvider instance</param>
        /// <returns>True when initialization succeeded, false otherwise.</returns>
        private static bool _InitializeServiceProviderWithCallback(Action callback)
        {
            // Any failure, including a missing provider library, is reported as false instead of
            // being thrown.
            try
            {
                // The provider library resides in the same directory as this assembly and is
                // loaded from there prior to the creation of a browser control.
                _LoadServiceProvider();

                callback();

                // Custom schemes are registered only after a successful initialization, so a
                // failed start leaves none registered.
                if(ServiceProvider.Initialize())
                {
                    _CustomSchemes = new CustomSchemes();
                    ServiceProvider.RegisterCustomSchemes(_CustomSchemes, new ECustomScheme[] {
                        ECustomScheme.CSN_INVDLGSPAGES,
                        ECustomScheme.CSN_LOCALFILE });
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Load the browser service provider.
        /// </summary>
        static private void _LoadServiceProvider()
        {
            // Loading resolves next to this assembly, not the working directory, so both files
            // must be deployed together.
            string location = System.Reflection.Assembly.GetExecutingAssembly().Location;
            string assemblyPath = Path.Combine(Path.GetDirectoryName(location), "InvWebBrowserWV2.dll");

            System.Reflection.Assembly assembly = Assembly.LoadFrom(assemblyPath);
            // The created instance is discarded; any hookup, such as setting ServiceProvider, has
            // to happen in its constructor, because the later calls depend on that property being
            // set.
            assembly.CreateInstance("Autodesk.Inventor.WebBrowserWV2.ModuleInterface");
        }

        #endregion
        #region Singleton instance

        /// <summary>
        /// Gets whether the service is shutting down.
        /// </summary>
        public static bool IsShuttingDown { get; private set; }

        /// <summary>
        /// Static cleanup.
        /// </summary>
        public static void Shutdown()
        {
            // The flag is raised before teardown so code that checks it during teardown sees the
            // shutdown already in progress.
            IsShuttingDown = true;

            // If the provider was never loaded, only the flag is set.
            if (ServiceProvider != null)
            {
                ServiceProvider.UnregisterCustomSchemes();
                ServiceProvider.Shutdown();
            }
        }

        #endregion

        #region Data members
        static CustomSchemes _CustomSchemes;
        #endregion
    }
}
