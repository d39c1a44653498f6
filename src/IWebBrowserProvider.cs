using System.Collections.Generic;
using System.Windows.Controls;

namespace Autodesk.Inventor.WebBrowser;

/// <summary>
/// Defines a Web Browser Provider class that encapsulates the functionality of a web
/// browser. Implementations of this Interface should serve as adapters of a specific
/// implementation of a browser.
/// </summary>
public interface IWebBrowserProvider
{
    /// <summary>
    /// Fixed per provider, with no setter on this interface.
    /// </summary>
    EWebBrowserImplementationType ImplementationType { get; }

    /// <summary>
    /// The callback passed here is the one that receives OnIsInitializedChanged whenever
    /// IsInitialized changes.
    /// </summary>
    bool Initialize(Dictionary<string, object> javascriptObjects, IWebBrowserProviderCallback callback,
        bool bAsyncInitialize);

    void Uninitialize();

    void InstallWithin(Panel holder);

    void Load(string url);

    void LoadHtml(string html);

    /// <summary>
    /// Takes scheme first, while LoadCustomScheme and ICustomSchemeCallback.GetRequestContent both
    /// take fileName first. Keep argument order in mind when switching between them.
    /// </summary>
    string BuildCustomSchemeURL(ECustomScheme scheme, string fileName, string schemeData);

    void LoadCustomScheme(string fileName, ECustomScheme scheme, string schemeData);

    void ExecuteScriptAsync(string script);

    /// <summary>
    /// A call with a single string binds to the single-string overload above, not to this params
    /// form.
    /// </summary>
    void ExecuteScriptAsync(string methodName, params object[] args);

    /// <summary>
    /// Overloaded by value type, so a literal 5 picks the int form, true the bool form, and text
    /// the string form.
    /// </summary>
    void InvokeJavascriptCallback(string callbackId, string value);
    void InvokeJavascriptCallback(string callbackId, bool value);
    void InvokeJavascriptCallback(string callbackId, int value);

    void ShowDevTools();

    // For default host objects, it basically redefine them as an actual binding name.
    void RegisterLegacyJavascriptObjectBinding(string jsBindingName, object hostObject, bool isAsync, bool isDefaultHostObject);

    void RegisterJavascriptObjectBinding(string jsBindingName, object hostObject, bool isDefaultHostObject);

    void UnregisterJavascriptObjectBinding(string jsBindingName);

    void RegisterLoadHandler(InvWebBrowserUserControl ctrl, ILoadHandlerEvents handler);

    IJavascriptCall CreateJavascriptCall(object resolve, object reject);

    void Close(bool bForceClose);

    bool IsInitialized
    {
        get;
    }

    string ToolTipText
    {
        get;
    }

    bool CanExecuteJavascriptInMainFrame
    {
        get;
    }
        string Address
        {
            get;
        }

        int Identifier { get;  }
        bool IsLoading { get; }


        bool CanGoForward { get; }
        bool CanGoBack { get; }

        bool EnableContextMenu { get; set; }

        bool IsNewWindowUsingOSDefaultBrowser { get; set; }

        void GoForward();
        void GoBack();
        /// <summary>
        /// An omitted ignoreCache is false, taken from this declaration when called through this
        /// interface.
        /// </summary>
        void Reload(bool ignoreCache = false);
        void StopLoad();
    }
