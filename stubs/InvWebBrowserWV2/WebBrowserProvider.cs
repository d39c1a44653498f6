// Stand-in for the browser engine provider: a plain browser that shows a page's text in a
// read-only TextBox. It has no renderer, no script engine and no dev tools.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Autodesk.Inventor.WebBrowser;

namespace Autodesk.Inventor.WebBrowserWV2
{
    /// <summary>
    /// One browser: a history of loaded pages, the current one shown as text. Loads end before
    /// Load returns.
    /// </summary>
    public class WebBrowserProvider : IWebBrowserProvider
    {
        public WebBrowserProvider(WebBrowserServiceProvider service, bool bEnableContextMenu)
        {
            _Service = service;
            EnableContextMenu = bEnableContextMenu;
        }

        public EWebBrowserImplementationType ImplementationType => EWebBrowserImplementationType.Wpf;

        public bool Initialize(Dictionary<string, object> javascriptObjects, IWebBrowserProviderCallback callback,
            bool bAsyncInitialize)
        {
            _Bindings = new Dictionary<string, object>(javascriptObjects);
            _Callback = callback;
            IsInitialized = true;
            _Callback.OnIsInitializedChanged();
            return true;
        }

        public void Uninitialize()
        {
            IsInitialized = false;
        }

        public void InstallWithin(Panel holder)
        {
            _View = new TextBox { IsReadOnly = true, Text = _Text, TextWrapping = TextWrapping.Wrap };
            holder.Children.Add(_View);
        }

        public void Close(bool bForceClose)
        {
            (_View?.Parent as Panel)?.Children.Remove(_View);
            _View = null;
            IsInitialized = false;
        }

        public void Load(string url)
        {
            _Navigate(url, null);
        }

        public void LoadHtml(string html)
        {
            _Navigate("about:blank", html);
        }

        public string BuildCustomSchemeURL(ECustomScheme scheme, string fileName, string schemeData)
        {
            return WebBrowserServiceProvider.BuildCustomSchemeURL(scheme, fileName, schemeData);
        }

        public void LoadCustomScheme(string fileName, ECustomScheme scheme, string schemeData)
        {
            Load(BuildCustomSchemeURL(scheme, fileName, schemeData));
        }

        public void ExecuteScriptAsync(string script) { }

        public void ExecuteScriptAsync(string methodName, params object[] args) { }

        public void InvokeJavascriptCallback(string callbackId, string value) { }
        public void InvokeJavascriptCallback(string callbackId, bool value) { }
        public void InvokeJavascriptCallback(string callbackId, int value) { }

        public void ShowDevTools() { }

        public void RegisterLegacyJavascriptObjectBinding(string jsBindingName, object hostObject, bool isAsync, bool isDefaultHostObject)
        {
            _Bindings[jsBindingName] = hostObject;
        }

        public void RegisterJavascriptObjectBinding(string jsBindingName, object hostObject, bool isDefaultHostObject)
        {
            _Bindings[jsBindingName] = hostObject;
        }

        public void UnregisterJavascriptObjectBinding(string jsBindingName)
        {
            _Bindings.Remove(jsBindingName);
        }

        public void RegisterLoadHandler(InvWebBrowserUserControl ctrl, ILoadHandlerEvents handler)
        {
            _LoadControl = ctrl;
            _LoadHandler = handler;
        }

        public IJavascriptCall CreateJavascriptCall(object resolve, object reject)
        {
            return new JavascriptCall(resolve, reject);
        }

        public bool IsInitialized { get; private set; }

        public string ToolTipText => string.Empty;

        public bool CanExecuteJavascriptInMainFrame => IsInitialized;

        public string Address => _Current >= 0 ? _History[_Current].Url : string.Empty;

        public int Identifier { get; } = Interlocked.Increment(ref sLastIdentifier);

        public bool IsLoading { get; private set; }

        public bool CanGoForward => _Current < _History.Count - 1;

        public bool CanGoBack => _Current > 0;

        public bool EnableContextMenu { get; set; }

        public bool IsNewWindowUsingOSDefaultBrowser { get; set; }

        public void GoForward()
        {
            if (CanGoForward)
            {
                _Current++;
                _Show();
            }
        }

        public void GoBack()
        {
            if (CanGoBack)
            {
                _Current--;
                _Show();
            }
        }

        /// <summary>
        /// ignoreCache is ignored in this stub: nothing is cached, so each reload reads the current
        /// entry again, while an engine-backed browser uses the flag to choose whether its cache is
        /// skipped.
        /// </summary>
        public void Reload(bool ignoreCache = false)
        {
            if (_Current >= 0)
            {
                _Show();
            }
        }

        /// <summary>
        /// This is empty in the stub because a load has already ended by the time Load returns; an
        /// engine-backed browser stops a navigation that is still in progress.
        /// </summary>
        public void StopLoad() { }

        /// <summary>
        /// Adds a history entry, dropping the forward ones, and shows it.
        /// </summary>
        private void _Navigate(string url, string html)
        {
            _History.RemoveRange(_Current + 1, _History.Count - _Current - 1);
            _History.Add((url, html));
            _Current = _History.Count - 1;
            _Show();
        }

        /// <summary>
        /// Loads the current entry and raises the load events through the provider callback and
        /// the load handler.
        /// </summary>
        private void _Show()
        {
            (string url, string html) = _History[_Current];
            _RaiseLoadingState(true);
            _Callback.OnFrameLoadStart(true);
            _LoadHandler?.OnFrameLoadStart(_LoadControl, new InvFrameLoadStartEventArgs { Browser = _LoadControl, Url = url });
            _Callback.OnBrowserAddressChanged(url);

            int httpStatusCode = 200;
            ErrorCodes errorCode = ErrorCodes.FileNotFound;
            string errorText = "No content for " + url;
            try
            {
                html ??= _Read(url, ref httpStatusCode);
            }
            catch (Exception ex)
            {
                errorCode = ErrorCodes.Failed;
                errorText = ex.Message;
            }

            _Text = html ?? string.Empty;
            if (_View != null)
            {
                _View.Text = _Text;
            }

            if (html != null)
            {
                Match title = Regex.Match(html, "<title>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                if (title.Success)
                {
                    _Callback.OnBrowserTitleChanged(title.Groups[1].Value.Trim());
                }

                _Callback.OnFrameLoadEnd(true, httpStatusCode);
                _LoadHandler?.OnFrameLoadEnd(_LoadControl, new InvFrameLoadEndEventArgs { Browser = _LoadControl, Url = url, HttpStatusCode = httpStatusCode });
            }
            else
            {
                _Callback.OnLoadError(errorCode.ToString(), errorText, url);
                _LoadHandler?.OnLoadError(_LoadControl, new InvLoadErrorEventArgs { Browser = _LoadControl, FailedUrl = url, ErrorCode = errorCode, ErrorText = errorText });
            }

            _RaiseLoadingState(false);
        }

        /// <summary>
        /// The content of a custom-scheme URL from the service, of a file path or file: URL from
        /// disk, of any other URL over HTTP; null when there is none.
        /// </summary>
        private string _Read(string url, ref int httpStatusCode)
        {
            if (WebBrowserServiceProvider.TryParseCustomSchemeURL(url, out ECustomScheme scheme, out string fileName, out string schemeData))
            {
                CustomSchemeStream content = _Service.GetRequestContent(fileName, scheme, schemeData);
                if (content == null) { return null; }
                using (StreamReader reader = new StreamReader(content.Stream))
                {
                    return reader.ReadToEnd();
                }
            }

            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri) || uri.IsFile)
            {
                string path = uri?.LocalPath ?? url;
                return File.Exists(path) ? File.ReadAllText(path) : null;
            }

            using (HttpResponseMessage response = sHttpClient.Send(new HttpRequestMessage(HttpMethod.Get, uri)))
            using (StreamReader reader = new StreamReader(response.Content.ReadAsStream()))
            {
                httpStatusCode = (int)response.StatusCode;
                return reader.ReadToEnd();
            }
        }

        private void _RaiseLoadingState(bool isLoading)
        {
            IsLoading = isLoading;
            _Callback.OnLoadingStateChanged(CanGoBack, CanGoForward, isLoading);
            _LoadHandler?.OnLoadingStateChange(_LoadControl, new InvLoadingStateChangedEventArgs
            {
                Browser = _LoadControl, CanGoBack = CanGoBack, CanGoForward = CanGoForward, CanReload = true, IsLoading = isLoading
            });
        }

        private static int sLastIdentifier;
        private static readonly HttpClient sHttpClient = new HttpClient();

        private readonly WebBrowserServiceProvider _Service;
        private readonly List<(string Url, string Html)> _History = new List<(string Url, string Html)>();
        private int _Current = -1;
        private Dictionary<string, object> _Bindings = new Dictionary<string, object>();
        private IWebBrowserProviderCallback _Callback;
        private InvWebBrowserUserControl _LoadControl;
        private ILoadHandlerEvents _LoadHandler;
        private TextBox _View;
        private string _Text = string.Empty;
    }

    /// <summary>
    /// Answers a script call by invoking its resolve or reject, when they are delegates.
    /// </summary>
    public class JavascriptCall : IJavascriptCall
    {
        public JavascriptCall(object resolve, object reject)
        {
            _Resolve = resolve;
            _Reject = reject;
        }

        public bool RespondFailed() => _Invoke(_Reject);
        public bool RespondCommandSuccess() => _Invoke(_Resolve);
        public bool RespondQuery(string response) => _Invoke(_Resolve, response);
        public bool RespondQuery(bool response) => _Invoke(_Resolve, response);
        public bool RespondQuery(int response) => _Invoke(_Resolve, response);

        private static bool _Invoke(object callback, params object[] args)
        {
            if (callback is not Delegate function) { return false; }
            function.DynamicInvoke(args);
            return true;
        }

        private readonly object _Resolve;
        private readonly object _Reject;
    }
}
