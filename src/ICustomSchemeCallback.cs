namespace Autodesk.Inventor.WebBrowser;

/// <summary>
/// Provides a callback mechanism for registering custom scheme handlers.
/// </summary>
public interface ICustomSchemeCallback
{
    /// <summary>
    /// This callback is invoked by WebUI when a custom schemed URL is requested so that the consumer can provide
    /// the content of the request.
    /// </summary>
    CustomSchemeStream GetRequestContent(string filename, ECustomScheme scheme, string schemeData);
}
