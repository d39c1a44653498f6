namespace Autodesk.Inventor.WebBrowser;

/// <summary>
/// Defines an interface for IWebBrowserProvider to signal events back to
/// consumers of this interface.
/// </summary>
public interface IWebBrowserProviderCallback
{
    /// <summary>
    /// Callback that is signaled by an IWebBrowserProvider when its internal
    /// IsInitialized property changes.
    /// </summary>
    void OnIsInitializedChanged();

    /// <summary>
    /// Callback that is signaled by an IWebBrowserProvider whenever a dialog requires authentication
    /// to continue loading.
    /// </summary>
    EAuthenticationResult GetAuthCredentials(string originUrl, bool isProxy, string host, int port, string realm, string scheme,
            IAuthCallback callback);

    /// <summary>
    /// Carries the same arguments as IWebBrowserRequestEvents.OnBeforePopup. winPos here
    /// corresponds to targetDisposition there, so a forwarding implementation passes each value
    /// across in the same position.
    /// </summary>
    bool LifeSpan_OnBeforePopup(string targetUrl, string targetFrameName, bool userGesture, WindowOpenDisposition winPos);

    /// <summary>
    /// Callback that is signalled by an IWebBrowserProvider whenever the
    /// web is frame requests this functionality.
    /// </summary>
    /// <param name="newTitle">The new title specified by the web page.</param>
    void OnBrowserTitleChanged(string newTitle);

    /// <summary>
    /// Corresponds to IWebBrowserTextEvents.OnWindowStatusChanged under a different name.
    /// </summary>
    void OnBrowserStatusMessage(string msg);

    /// <summary>
    /// Callback that is signalled by an IWebBrowserProvider whenever the
    /// web frame requests this functionality.
    /// </summary>
    /// <param name="newAddress">The new URL specified by the web page.</param>
    void OnBrowserAddressChanged(string newAddress);

    /// <summary>
    /// Callback that is signalled by an IWebBrowserProvider whenever a
    /// Javascript produces any console message.
    /// </summary>
    /// <param name="message">The message to log</param>
    /// <param name="source">The URL of the source containing the Javascript call.</param>
    /// <param name="line">The line number containing the Javascritp call.</param>
    void OnConsoleMessage(string message, string source, int line);

    /// <summary>
    /// Callback that is signalled by an IWebBrowserProvider whenever load begins.
    /// </summary>
    /// <param name="bIsMainFrame">True if the main frame is being loaded.</param>
    void OnFrameLoadStart(bool bIsMainFrame);

    /// <summary>
    /// Callback that is signalled by an IWebBrowserProvider whenever load is completed.
    /// </summary>
    /// <param name="bIsMainFrame">True if the main frame has successfull loaded.</param>
    /// <param name="httpStatusCode">Status code for the HTTP request.</param>
    void OnFrameLoadEnd(bool bIsMainFrame, int httpStatusCode);

    /// <summary>
    /// Callback that is signalled by an IWebBrowserProvider whenever loading state has changed.
    /// </summary>
    /// <param name="canGoBack">True if the browser can navigate back.</param>
    /// <param name="canGoForward">True if the browser can navigate forward.</param>
    /// <param name="isLoading">True if browser is currently loading the URL</param>
    void OnLoadingStateChanged(bool canGoBack, bool canGoForward, bool isLoading);

    /// <summary>
    /// Callback that is signalled by an IWebBrowserProvider whenever loading an error occurs.
    /// </summary>
    /// <param name="errorCode">The Error Code.</param>
    /// <param name="errorText">The error text.</param>
    /// <param name="failedUrl">The URL that failed to load.</param>
    void OnLoadError(string errorCode, string errorText, string failedUrl);
}
