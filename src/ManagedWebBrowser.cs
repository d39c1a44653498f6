using System;
using System.Timers;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace Autodesk.Inventor.WebBrowser
{
    /// <summary>
    /// Implementation of IManagedWebBrowser.
    /// </summary>
    public class ManagedWebBrowser : IManagedWebBrowser, IDisposable
    {
        /// <summary>
        /// Gets or sets the browser control.
        /// </summary>
        public InvWebBrowserUserControl Browser { get; set; }

        /// <summary>
        /// Browser control unload event.
        /// </summary>
        public virtual event RoutedEventHandler Unloaded
        {
            // With no Browser, adding does nothing and is silently dropped, and it is not replayed
            // once a Browser is set.
            add { if (Browser != null) Browser.Unloaded += value; }
            remove { if (Browser != null) Browser.Unloaded -= value; }
        }

        /// <summary>
        /// Gets or sets the Width property.
        /// </summary>
        public virtual double Width
        {
            get
            {
                // Once a width has been set it is reported even while the control still shows the
                // jiggled value; before any set, the control's own width is read.
                return (m_width >= 0) ? m_width : ((Browser != null) ? Browser.Width : 0);
            }
            set
            {
                if (Browser != null)
                    Jiggle(value);
            }
        }

        // Internal API for a workaround for the rendering problem, which state that after the browser width changes,
        // the rendering don't update immediately.
        void Jiggle(double width)
        {
            m_width = width;

            // Makes a temporary width one pixel off the target so a real change is forced, for
            // example 300 becomes 299 and 0.5 becomes 1.5, before the target is restored.
            double size = (width > 1) ? width - 1 : width + 1;

            Browser.Width = size;

            // Subscribes for a single firing and the handler unsubscribes itself; calling this
            // twice before the tick stacks two subscriptions for that tick.
            m_timer.Elapsed += OnSetWidth;
            m_timer.Enabled = true;
        }

        /// <summary>
        /// Timer callback.
        /// </summary>
        void OnSetWidth(object sender, ElapsedEventArgs e)
        {
            // The timer fires on a thread-pool thread, so the width has to be set through the
            // control's dispatcher.
            Browser.Dispatcher.Invoke(() => Browser.Width = m_width);
            m_timer.Elapsed -= OnSetWidth;
            m_timer.Enabled = false;
        }


        /// <summary>
        /// Gets or sets the Height property.
        /// </summary>
        public virtual double Height
        {
            get
            {
                return (Browser != null) ? Browser.Height : 0;
            }
            set
            {
                if (Browser != null)
                    Browser.Height = value;
            }
        }

        /// <summary>
        /// Listens to JavaScript console sent to the control.
        /// </summary>
        /// <param name="handler">The event handler.</param>
        public virtual void RegisterConsoleHandler(IWebBrowserJavaScriptConsoleMessageEvents handler) { if(Browser != null) Browser.RegisterConsoleHandler(handler); }

        /// <summary>
        /// Listens to Text event sent to the control.
        /// </summary>
        /// <param name="handler">The event handler.</param>
        public virtual void RegisterTextEventsHandler(IWebBrowserTextEvents handler) { if (Browser != null) Browser.RegisterTextEventsHandler(handler); }

        /// <summary>
        /// Listens to Frame event sent to the control.
        /// </summary>
        /// <param name="handler">The event handler.</param>
        public virtual void RegisterFrameEventsHandler(IWebBrowserFrameEvents handler) { if (Browser != null) Browser.RegisterFrameEventsHandler(handler); }

        /// <summary>
        /// Listens to Loading event sent to the control.
        /// </summary>
        /// <param name="handler">The event handler.</param>
        public virtual void RegisterLoadingEventsHandler(IWebBrowserLoadingEvents handler) { if (Browser != null) Browser.RegisterLoadingEventsHandler(handler); }

        /// <summary>
        /// Listens to Requests event sent to the control.
        /// </summary>
        /// <param name="handler">The event handler.</param>
        public virtual void RegisterRequestEventsHandler(IWebBrowserRequestEvents handler) { if (Browser != null) Browser.RegisterRequestEventsHandler(handler); }

        /// <summary>
        /// Listens to JavaScript calls out to C# sent to the control.
        /// </summary>
        /// <param name="handler">The event handler.</param>
        public virtual void RegisterCallHandler(IWebBrowserJavaScriptCallEvents handler) { if (Browser != null) Browser.RegisterCallHandler(handler); }

        /// <summary>
        /// Listens to all available events using a provided combination handler.
        /// </summary>
        /// <param name="handlers">A combination of handler event interfaces.</param>
        public void RegisterAllEventHandlers(IWebBrowserEvents handlers)
        {
            // One object can implement several event interfaces; it is registered once for each
            // interface it implements, and interfaces it lacks are left untouched.
            if (handlers is IWebBrowserJavaScriptConsoleMessageEvents consoleEvents)
                RegisterConsoleHandler(consoleEvents);

            if (handlers is IWebBrowserTextEvents textEvents)
                RegisterTextEventsHandler(textEvents);

            if (handlers is IWebBrowserFrameEvents frameEvents)
                RegisterFrameEventsHandler(frameEvents);

            if (handlers is IWebBrowserLoadingEvents loadingEvents)
                RegisterLoadingEventsHandler(loadingEvents);

            if (handlers is IWebBrowserRequestEvents requestEvents)
                RegisterRequestEventsHandler(requestEvents);

            if (handlers is IWebBrowserJavaScriptCallEvents callHandler)
                RegisterCallHandler(callHandler);
        }

        /// <summary>
        /// Initializes the web browser instance.
        /// </summary>
        public virtual void Initialize() { if (Browser != null) Browser.Initialize(); }

        /// <summary>
        /// Back button overridden handler.
        /// </summary>
        public virtual void GoBack() { if (Browser != null) Browser.GoBack(); }

        /// <summary>
        /// Forward button overridden handler.
        /// </summary>
        public virtual void GoForward() { if (Browser != null) Browser.GoForward(); }

        /// <summary>
        /// Reload button overridden handler.
        /// </summary>
        /// <param name="ignoreCache">Optional argument that controls whether or not the cache is used.</param>
        public virtual void Reload(bool ignoreCache = false) { if (Browser != null) Browser.Reload(ignoreCache); }

        /// <summary>
        /// Stop button overridden handler.
        /// </summary>
        public virtual void StopLoad() { if (Browser != null) Browser.StopLoad(); }

        /// <summary>
        /// Gets or sets HwndSource.
        /// </summary>
        public virtual HwndSource HwndSource
        {
            get
            {
                return Browser?.HwndSource;
            }
            set
            {
                if (Browser != null) Browser.HwndSource = value;
            }
        }

        /// <summary>
        /// Cleanup.
        /// </summary>
        public virtual void Cleanup() { if (Browser != null) Browser.Cleanup(); }

        /// <summary>
        /// Execute JavaScript.
        /// </summary>
        /// <seealso cref="ExecuteJavaScriptAsync(string, object[])"/>
        /// <param name="methodName">Name of the JavaScript method to execute.</param>
        /// <param name="args">Arguments to the JavaScript method.</param>
        /// <returns>True if the script was executed, otherwise false.</returns>
        public virtual bool ExecuteJavaScriptAsync(string methodName, params object[] args) 
        {
            if (Browser != null)
                return Browser.ExecuteJavaScriptAsync(methodName, args);

            return false;
        }

        /// <summary>
        /// Execute JavaScript.
        /// </summary>
        /// <seealso cref="ExecuteJavaScriptAsync(string)"/>
        /// <param name="script">The script to execute.</param>
        /// <returns>True if the script was executed, otherwise false.</returns>
        public virtual bool ExecuteJavaScriptAsync(string script)
        {
            if (Browser != null)
                return Browser.ExecuteJavaScriptAsync(script);

            return false;
        }

        /// <summary>
        /// Push a JSON-encoded dictionary of string key-value pairs to the iLogic scope.
        /// </summary>
        /// <param name="id">The (case sensitive) JSON key (a.k.a object name) to use when this data is retireved in iLogic.</param>
        /// <param name="value">The serialized JSON containing a string : string dictionary.</param>
        public virtual void PushString(string id, string value) { if (Browser != null) Browser.PushString(id, value); }

        /// <summary>
        /// Load a web page.
        /// </summary>
        /// <param name="url">Url of the page to load.</param>
        public virtual void Load(string url) { if (Browser != null) Browser.Load(url); }

        /// <summary>
        /// Show dev tools.
        /// </summary>
        public virtual void ShowDevTools() { if (Browser != null) Browser.ShowDevTools(); }

        /// <summary>
        /// Enable default context menu.
        /// </summary>
        public bool EnableContextMenu
        {
            get
            {
                // Reports the context menu as enabled when there is no Browser.
                return Browser != null ? Browser.EnableContextMenu : true;
            }
            set
            {
                if (Browser != null)
                    Browser.EnableContextMenu = value;
            }
        }

        #region Veil-related methods

        /// <summary>
        /// Gets or sets the veil.
        /// </summary>
        public virtual bool Veiled
        {
            get
            {
                return Browser != null ? Browser.Veiled : false;
            }
            set
            {
                if (Browser != null)
                    Browser.Veiled = value;
            }
        }

        /// <summary>
        /// Creates a background veil using a provided solid color.
        /// </summary>
        /// <param name="background">The background color for the veil.</param>
        public virtual void SetSolidVeil(Color background) { if (Browser != null) Browser.SetSolidVeil(background); }

        /// <summary>
        /// Creates a background veil using a provided two-point gradient color.
        /// </summary>
        /// <param name="top">The top color for the gradient veil.</param>
        /// <param name="bottom">The bottom color for the gradient veil.</param>
        public virtual void SetGradientVeil(Color top, Color bottom) { if (Browser != null) Browser.SetGradientVeil(top, bottom); }

        /// <summary>
        /// Set veil to an image..
        /// </summary>
        /// <param name="imagePath">Path to the image that is to be used as the veil.</param>
        /// <returns>True if the image file is loadable, otherwise false.</returns>
        public virtual bool SetImageVeil(string imagePath)
        {
            if (Browser != null)
                return Browser.SetImageVeil(imagePath);

            return false;
        }

        #endregion

        #region IDisposable implementation

        /// <summary>
        /// IDisposable implementation to cleanup the unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) below.
            Dispose(true);
            // The finalizer call is suppressed even though this class declares no finalizer, so a
            // derived class that adds one is covered.
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Dispose method for deterministic release of resources.
        /// </summary>
        /// <param name="disposing">True if being called from the Dispose() method, false if being called from finalize.</param>
        /// Override this method instead of the Dispose method itself.
        protected virtual void Dispose(bool disposing)
        {
            // The timer is disposed first so a pending width restore cannot fire against a Browser
            // that is already disposed.
            m_timer?.Dispose();
            Browser?.Dispose();
        }


        #endregion IDisposable implementation

        #region Data members

        /// <summary>
        /// The 1 ms one-shot interval only defers the width restore until after the temporary width
        /// has been applied.
        /// </summary>
        private System.Timers.Timer m_timer = new System.Timers.Timer() { Interval = 1, AutoReset = false, Enabled = false };
        /// <summary>
        /// A value of -1 means no width has been set yet; see the Width getter.
        /// </summary>
        private double m_width = -1;

        #endregion
    }
}
