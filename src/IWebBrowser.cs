using System;

namespace Autodesk.Inventor.WebBrowser;

/// <summary>
/// A web browser that renders HTML.
/// </summary>
public interface IWebBrowser : IDisposable
{
    /**********************************/

    /// <summary>
    /// Returns true if browser is disposed.
    /// </summary>
    bool IsDisposed { get; }

        /// <summary>
        /// Returns true if the current document is in the middle of loading and false otherwise.
        /// </summary>
        bool IsLoading { get; }

        /// <summary>
        /// Returns the current address anchor.
        /// </summary>
        string Address { get; }

    /// <summary>
    /// Retrieve the unique identifier.
    /// </summary>
    int Identifier { get; }

    /**********************************/

    /// <summary>
    /// Returns true if forward navigation is possible and false otherwise.
    /// </summary>
    bool CanGoForward { get; }

    /// <summary>
    /// Returns true if back navigation is possible and false otherwise.
    /// </summary>
    bool CanGoBack { get; }

    /**********************************/

    void CloseBrowser(bool forceClose);

    /// <summary>
    /// The same navigation calls are declared on IManagedWebBrowser and IWebBrowserProvider.
    /// </summary>
    void GoBack();

    void GoForward();

    /// <summary>
    /// An omitted ignoreCache is false. C# takes an optional parameter's default from the
    /// declaration the caller compiles against, so a call through another interface gets that
    /// interface's default.
    /// </summary>
    void Reload(bool ignoreCache = false);

    void StopLoad();
}
