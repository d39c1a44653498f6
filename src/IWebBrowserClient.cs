namespace Autodesk.Inventor.WebBrowser;

/// <summary>
/// Provides a generic event view.
/// </summary>
public interface IWebBrowserEvents
{
}

/// <summary>
/// Provides a view of events pertaining to Frame navigation.
/// </summary>
public interface IWebBrowserFrameEvents : IWebBrowserEvents
{
    /// <summary>
    /// Callback that is called when loading starts.
    /// </summary>
    /// <param name="browser">Browser object.</param>
    /// <param name="bIsMainFrame">True if the main frame is being loaded.</param>
    void OnFrameLoadStart(IWebBrowser browser, bool bIsMainFrame);

    /// <summary>
    /// Callback that is called when loading is completed.
    /// </summary>
    /// <param name="browser">Browser object.</param>
    /// <param name="bIsMainFrame">True if the main frame has successfull loaded.</param>
    /// <param name="httpStatusCode">Status code for the HTTP request.</param>
    void OnFrameLoadEnd(IWebBrowser browser, bool bIsMainFrame, int httpStatusCode);
}

/// <summary>
/// Provides a view of events pertaining to Javascript calls.
/// </summary>
public interface IWebBrowserJavaScriptCallEvents : IWebBrowserEvents
{
    /// <summary>
    /// Callback that is called when a Javascript command call is initiated from a document's host object.
    /// </summary>
    /// <param name="name">The host object's name that is initiating this call.</param>
    /// <param name="jsonParameters">Parameters of the jsonParameters object.</param>
    void OnCommandCall(string name, string jsonParameters);

    /// <summary>
    /// Callback that is called when a Javascript query call is initiated from a document's host
    /// object.
    /// </summary>
    /// <param name="name">The host object's name that is initiating this call.</param>
    /// <param name="jsonParameters">Parameters of the jsonParameters object.</param>
    /// <returns>String result to return as part of the callback.</returns>
    object OnQueryCall(string name, string jsonParameters);

    /// <summary>
    /// Callback that is called when a Javascript NOTIFY is initiated from a Javascript function through
    /// <see cref="IWebBrowserProvider.ExecuteScriptAsync(string)"/>
    ///
    /// This signals that the command is completed.
    /// </summary>
    /// <param name="callbackName">The external name for this call.</param>
    /// <param name="callbackId">The provided callback Id that was returned as an argument
    /// from the caller function.</param>
    void OnNotifyCallback(string callbackName, string callbackId);
}

/// <summary>
/// Proposes a view of events pertaining to Javascript console.
/// </summary>
public interface IWebBrowserJavaScriptConsoleMessageEvents : IWebBrowserEvents
{
    /// <summary>
    /// Callback that is called when a Javascript message is logged by the browser control.
    /// </summary>
    /// <param name="message">The message to log</param>
    /// <param name="source">The URL of the source containing the Javascript call.</param>
    /// <param name="line">The line number containing the Javascritp call.</param>
    void OnJavaScriptConsoleMessage(string message, string source, int line);
}

/// <summary>
/// Provides a view of events pertaining to browser loading operations.
/// </summary>
public interface IWebBrowserLoadingEvents : IWebBrowserEvents
{
    /// <summary>
    /// Callback that is called when the loading state has been changed - this generally will
    /// signal when a finish page has been loaded.
    /// </summary>
    /// <param name="browser">Browser object.</param>
    /// <param name="canGoBack">True if the browser can navigate back.</param>
    /// <param name="canGoForward">True if the browser can navigate forward.</param>
    /// <param name="isLoading">True if browser is currently loading the URL</param>
    void OnLoadingStateChanged(IWebBrowser browser, bool canGoBack, bool canGoForward,
        bool isLoading);


    /// <summary>
    /// Callback that is called if an error has occurred during browser load.
    /// </summary>
    /// <param name="browser">Browser object.</param>
    /// <param name="errorCode">The Error Code.</param>
    /// <param name="errorText">The error text.</param>
    /// <param name="failedUrl">The URL that failed to load.</param>
    void OnLoadError(IWebBrowser browser, string errorCode, string errorText,
        string failedUrl);
}

/// <summary>
/// Provides a view of events pertaining to generic window operations.
/// </summary>
public interface IWebBrowserTextEvents : IWebBrowserEvents
{
    /// <summary>
    /// Unlike the frame and loading events, these text events carry no browser argument. A handler
    /// shared by several browsers cannot tell which one raised them.
    /// </summary>
    void OnBrowserTitleChanged(string newTitle);

    /// <summary>
    /// Receives the new URL as a plain string, with no frame information.
    /// </summary>
    void OnBrowserAddressChanged(string newAddress);

    /// <summary>
    /// The provider callback raises the matching event as OnBrowserStatusMessage with a parameter
    /// named msg, so forwarding code maps msg to newStatus.
    /// </summary>
    void OnWindowStatusChanged(string newStatus);
}

/// <summary>
/// Provides a view of events pertaining to browser requests.
/// </summary>
public interface IWebBrowserRequestEvents : IWebBrowserEvents
{
    /// <summary>
    /// Returns bool, while IWebBrowserProviderCallback.GetAuthCredentials returns
    /// EAuthenticationResult, so code forwarding between the two has to convert the result. Here
    /// scheme is a plain string, not an ECustomScheme. The other parameters match the provider
    /// callback in name and order, and this one adds the browser first.
    /// </summary>
    bool GetAuthCredentials(
        IWebBrowser browser,
        string originUrl,
        bool isProxy,
        string host,
        int port,
        string realm,
        string scheme,
        IAuthCallback callback);

    /// <summary>
    /// Has the same parameter types and order as
    /// IWebBrowserProviderCallback.LifeSpan_OnBeforePopup. There the last parameter is named
    /// winPos, and here it is targetDisposition.
    /// </summary>
    bool OnBeforePopup(
        string targetUrl,
        string targetFrameName,
        bool userGesture,
        WindowOpenDisposition targetDisposition);
}
