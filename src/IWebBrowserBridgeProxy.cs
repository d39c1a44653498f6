namespace Autodesk.Inventor.WebBrowser;

/// <summary>
/// Provides a proxy to write logs to Inventor on the main thread (CEF side)
/// </summary>
public interface IWebBrowserBridgeProxy
{
    /// <summary>
    /// Takes one preformatted message, with no level or category passed.
    /// </summary>
    void WriteCERLog(string message);
}
