/*
 * Describes a browser wrapper meant to sit inside a WPF user control. It takes event handlers by
 * category or all at once, navigates, runs script, pushes string values by id, and can cover its
 * content with a solid, gradient or image veil. Initialize, Cleanup and Dispose from IDisposable
 * mark its lifetime, and HwndSource exposes the Win32 window source it is tied to.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace Autodesk.Inventor.WebBrowser;

// A web browser that hosts separately a WebView. It is meant to be hosted in a UserControl
public interface IManagedWebBrowser : IDisposable
{
        #region Event Registration

        event RoutedEventHandler Unloaded;

        #endregion Event Registration

        #region Properties

        double Width { get; set; }
        double Height { get; set; }

        #endregion Properties

        #region Public Functions

    void RegisterConsoleHandler(IWebBrowserJavaScriptConsoleMessageEvents handler);

    void RegisterTextEventsHandler(IWebBrowserTextEvents handler);

    void RegisterFrameEventsHandler(IWebBrowserFrameEvents handler);

    void RegisterLoadingEventsHandler(IWebBrowserLoadingEvents handler);

    void RegisterRequestEventsHandler(IWebBrowserRequestEvents handler);

    void RegisterCallHandler(IWebBrowserJavaScriptCallEvents handler);

    /// <summary>
    /// Takes a single IWebBrowserEvents object, which every specific handler interface derives
    /// from, so one object implementing several of them can be passed here.
    /// </summary>
    void RegisterAllEventHandlers(IWebBrowserEvents handlers);

    void Initialize();

    void GoBack();

    void GoForward();

    void Reload(bool ignoreCache = false);

    void StopLoad();

        HwndSource HwndSource { get; set; }

    void Cleanup();

    /// <summary>
    /// This overload names a method and passes its arguments, while the next one runs a whole
    /// script; both report the outcome as a bool.
    /// </summary>
    bool ExecuteJavaScriptAsync(string methodName, params object[] args);

    bool ExecuteJavaScriptAsync(string script);

    void PushString(string id, string value);

    void Load(string url);

    void ShowDevTools();

        #endregion Public Functions

        #region Veil methods

        bool EnableContextMenu { get; set; }

        bool Veiled { get; set; }

        void SetSolidVeil(Color background);

        void SetGradientVeil(Color top, Color bottom);

        /// <summary>
        /// Unlike the two colour veils, this returns a bool, which gives the caller a result for
        /// the given image path.
        /// </summary>
        bool SetImageVeil(String imagePath);

        #endregion Veil methods
}
