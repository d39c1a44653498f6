/*
 * Sets up and shuts down the browser service, holds its cache path, locale, remote debugging port
 * and command-line arguments, registers custom URL schemes with a content callback, and creates
 * browser providers of a chosen implementation type.
 */
namespace Autodesk.Inventor.WebBrowser;

public interface IWebBrowserServiceProvider
{
    bool Initialize();

    void Shutdown();

    bool IsInitialized
    {
        get;
    }

    string CachePath
    {
        get; set;
    }

    string Locale
    {
        get; set;
    }

    int RemoteDebuggingPort
    {
        get; set;
    }

    string CommandLineArguments
    {
        get; set;
    }

    /// <summary>
    /// Because the parameter uses params, callers can list any number of schemes, including none.
    /// </summary>
    bool RegisterCustomSchemes(
        ICustomSchemeCallback callback,
        params ECustomScheme[] schemes);

    void UnregisterCustomSchemes();

    IWebBrowserProvider CreateBrowser(EWebBrowserImplementationType type, bool bEnableContextMenu, IDragCallback callback, bool bHostObjectAsSyncProxies);
}
