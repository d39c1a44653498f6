/*
 * Provides do-nothing event handler bases, and an adapter that takes provider callbacks and
 * forwards each one to the handler registered on an InvWebBrowserUserControl. Every forward runs
 * through the control's Dispatcher. Void notifications go through _safecall_in_ui, which drops any
 * exception. The two request callbacks return a value, so they check the control first and then
 * call Invoke directly. A missing handler, a disposed control or a null Dispatcher leads to a
 * default answer.
 */
using System;
using System.IO.Compression;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;

namespace Autodesk.Inventor.WebBrowser
{
    /// <summary>
    /// Empty implementations; only title and status are virtual, so a subclass can override those
    /// two but not the address change.
    /// </summary>
    public class NoOpWebBrowserTextHandler : IWebBrowserTextEvents
    {
        public virtual void OnBrowserTitleChanged(string newTitle) { }

        public void OnBrowserAddressChanged(string newAddress) { }

        public virtual void OnWindowStatusChanged(string newStatus) { }
    }

    public class NoOpWebBrowserFrameHandler : IWebBrowserFrameEvents
    {
        public void OnFrameLoadStart(IWebBrowser browser, bool bIsMainFrame) { }

        public virtual void OnFrameLoadEnd(IWebBrowser browser, bool bIsMainFrame, int httpStatusCode) { }
    }

    public class NoOpWebBrowserLoadingHandler : IWebBrowserLoadingEvents
    {
        public virtual void OnLoadError(IWebBrowser browser, string errorCode, string errorText, string failedUrl) { }

        public virtual void OnLoadingStateChanged(IWebBrowser browser, bool canGoBack, bool canGoForward, bool isLoading) { }
    }

    public class NoOpWebBrowserRequestHandler : IWebBrowserRequestEvents
    {
        /// <summary>
        /// Disposes the callback without supplying credentials and returns false.
        /// InvWebBrowserProviderCallback.GetAuthCredentials turns that false into
        /// EAuthenticationResult.Cancelled.
        /// </summary>
        public virtual bool GetAuthCredentials(IWebBrowser browser, string originUrl, bool isProxy, string host, int port,
            string realm, string scheme, IAuthCallback callback)
        {
            callback.Dispose();
            return false;
        }

        /// <summary>
        /// This false is what LifeSpan_OnBeforePopup returns to the provider when this handler is
        /// registered.
        /// </summary>
        public bool OnBeforePopup(string targetUrl, string targetFrameName, bool userGesture, WindowOpenDisposition targetDisposition)
        {
            return false;
        }
    }

    /// <summary>
    /// Provides callback for the provider to allow the browser control to update itself.
    /// </summary>
    internal class InvWebBrowserProviderCallback : IWebBrowserProviderCallback
    {
        /// <summary>
        /// Set once in the constructor; every callback reads its handlers and its Dispatcher.
        /// </summary>
        InvWebBrowserUserControl _Control;

        public InvWebBrowserProviderCallback(InvWebBrowserUserControl control)
        {
            _Control = control;
        }

        #region IWebBrowserProviderCallback Members

        // Note that these callbacks (besides GetAuthCredentials) are running on the message pump thread.
        // To be safe, we invoke to the UI thread and also wrap everything in try...catch blocks to keep
        // the consumer (Inventor) from dying because of unhandled exceptions.

        public void OnIsInitializedChanged()
            => _safecall_in_ui(ctrl => ctrl.OnIsInitialized());

        public EAuthenticationResult GetAuthCredentials(string originUrl, bool isProxy, string host, int port, string realm, string scheme, IAuthCallback callback)
        {
            // Without a request handler, a live control and a Dispatcher, no handler runs and the
            // provider gets Default.
            if (_Control.RequestEventHandler == null || _Control.IsDisposed || _Control.Dispatcher == null)
                return EAuthenticationResult.Default;

            // These can current happen not on the main UI thread (C# calling COM/C++ to invoke this callback),
            // so we don't leave the result of any operations on _Control to the stack.
            bool waiting = true;
            // Captured by the lambda so the handler's answer, set on the dispatcher thread, is
            // readable here afterwards.
            bool approved = false;

            // Dispatcher.Invoke is synchronous, so the handler has finished or thrown before the
            // next statement. An exception here is not caught and reaches the provider.
            _Control.Dispatcher.Invoke(() =>
            {
                approved = _Control.RequestEventHandler.GetAuthCredentials(
                    _Control,
                    originUrl,
                    isProxy,
                    host,
                    port,
                    realm,
                    scheme,
                    callback);

                // Cleared only after the handler returns; if the handler throws, this line is
                // skipped.
                waiting = false;
            });

            SpinWait.SpinUntil(() => !waiting);

            // Only two results come from a handler: true gives Approved, false gives Cancelled.
            // Default comes only from the guard above.
            return approved
                ? EAuthenticationResult.Approved
                : EAuthenticationResult.Cancelled;
        }

        public bool LifeSpan_OnBeforePopup(string targetUrl, string targetFrameName, bool userGesture, WindowOpenDisposition targetDisposition)
        {
            // Same guard as GetAuthCredentials, but it answers false instead of Default.
            if (_Control.RequestEventHandler == null || _Control.IsDisposed || _Control.Dispatcher == null)
                return false;

            // The generic Invoke overload returns the handler's bool to the provider.
            return _Control.Dispatcher.Invoke(() => _Control.RequestEventHandler.OnBeforePopup(
                targetUrl,
                targetFrameName,
                userGesture,
                targetDisposition));
        }

        /// <summary>
        /// Title, status and address all go to BrowserTextHandler; with no handler registered, the
        /// null-conditional call does nothing.
        /// </summary>
        public void OnBrowserTitleChanged(string newTitle)
            => _safecall_in_ui(ctrl => ctrl.BrowserTextHandler?.OnBrowserTitleChanged(newTitle));

        public void OnBrowserStatusMessage(string msg)
            => _safecall_in_ui(ctrl => ctrl.BrowserTextHandler?.OnWindowStatusChanged(msg));

        public void OnBrowserAddressChanged(string newAddress)
            => _safecall_in_ui(ctrl => ctrl.BrowserTextHandler?.OnBrowserAddressChanged(newAddress));

        public void OnConsoleMessage(string message, string source, int line)
            => _safecall_in_ui(ctrl => ctrl.ConsoleMessageHandler?.OnJavaScriptConsoleMessage(message, source, line));

        /// <summary>
        /// The control itself is passed to frame handlers as the IWebBrowser argument.
        /// </summary>
        public void OnFrameLoadStart(bool bIsMainFrame)
            => _safecall_in_ui(ctrl => ctrl.FrameEventsHandler?.OnFrameLoadStart(ctrl, bIsMainFrame));

        public void OnFrameLoadEnd(bool bIsMainFrame, int httpStatusCode)
            => _safecall_in_ui(ctrl => ctrl.FrameEventsHandler?.OnFrameLoadEnd(ctrl, bIsMainFrame, httpStatusCode));

        public void OnLoadingStateChanged(bool canGoBack, bool canGoForward, bool isLoading)
            => _safecall_in_ui(ctrl => ctrl.LoadingEventsHandler?.OnLoadingStateChanged(ctrl, canGoBack, canGoForward, isLoading));

        public void OnLoadError(string errorCode, string errorText, string failedUrl)
            => _safecall_in_ui(ctrl => ctrl.LoadingEventsHandler.OnLoadError(ctrl, errorCode, errorText, failedUrl));
        #endregion
        /// <summary>
        /// The inner catch swallows exceptions thrown by the action on the dispatcher thread; the
        /// outer catch swallows those raised by the Invoke call itself. Unlike the two request
        /// callbacks, nothing checks IsDisposed first.
        /// </summary>
        private void _safecall_in_ui(Action<InvWebBrowserUserControl> action)
        {
            try
            {
                _Control.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        action(_Control);
                    }
                    catch (Exception) { }
                });
            }
            catch (Exception) { }
        }
    }
}
