using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.IO;

using Autodesk.AdUiaSupport;
using Autodesk.UiaSupport;

namespace Autodesk.Inventor.WebBrowser
{
    /// <summary>
    /// Interaction logic for InvWebBrowserUserControl.xaml
    /// </summary>
    /// 
    public partial class InvWebBrowserUserControl : IManagedWebBrowser, IDisposable, IWebBrowser
    {
        /// <summary>
        /// Defaults to WinForms. The provider may create a different type, and initialization
        /// overwrites this field with the type it actually created.
        /// </summary>
        private EWebBrowserImplementationType _WebBrowserImplementation = EWebBrowserImplementationType.WinForms;
        private bool _EnableContextMenu = true;
        private bool _IsNewWindowUsingOSDefaultBrowser = false;

        /// <summary>
        /// Bindings added before the browser exists are kept here and handed to Browser.Initialize.
        /// Later ones are also forwarded straight to the browser.
        /// </summary>
        private Dictionary<string, object> RegisteredHostBindings { get; set; }

        /// <summary>
        /// Holds at most one deferred action; see _ExecuteAfterInitialization.
        /// </summary>
        private Action _InitializedAction = null;

        private IWebBrowserJavaScriptConsoleMessageEvents m_consoleMessageHandler;
        private IWebBrowserTextEvents m_browserTextHandler;
        private IWebBrowserFrameEvents m_frameEventsHandler;
        private IWebBrowserLoadingEvents m_loadingEventsHandler;
        private IWebBrowserRequestEvents m_requestEventsHandler;

        /// <summary>
        /// The Inventor window that we need to transfer focus to when back-tabbing out of a WebBrowser control
        /// </summary>
        private System.Windows.Interop.HwndSource m_hwndSource = null;

        public InvWebBrowserUserControl()
        {
            InitializeComponent();
            RegisteredHostBindings = new Dictionary<string, object>();
            // The default host object exists from construction, so RegisterCallHandler can set its
            // handler before any browser is created.
            DefaultHostObject = new EventsHostObject(this);
        }

        #region Public Members

        /// <summary>
        /// Javascript host object that has direct access to the browser object
        /// </summary>
        [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
        [System.Runtime.InteropServices.ComVisible(true)]
        public class EventsHostObject
        {
            /// <summary>
            /// Keeps the control so that calls coming from script can reach its Dispatcher and its
            /// browser.
            /// </summary>
            public EventsHostObject(InvWebBrowserUserControl ctrl)
            {
                _Ctrl = ctrl;
            }

            /// <summary>
            /// IWebBrowserJavaScriptCall.OnCommandCall
            /// </summary>
            public void executeCommandAsync(object resolve, object reject, string name, string jsonParameters)
            {
                if (_Ctrl.Dispatcher == null) { return; } // guard against disposed control

                // Invoke blocks the calling script thread until the UI thread has run the handler
                // and sent the reply.
                _Ctrl.Dispatcher.Invoke(new System.Action(() =>
                    {
                        var jsCall = _Ctrl.Browser.CreateJavascriptCall(resolve, reject);
                        if (jsCall == null) { return; } // should never happen, but need to be careful, since it holds a pointer to the browser object...

                        // The command counts as succeeded once OnCommandCall returns. With no
                        // handler, the promise is rejected through RespondFailed.
                        if (CallEventsHandler != null)
                        {
                            CallEventsHandler.OnCommandCall(name, jsonParameters);
                            jsCall.RespondCommandSuccess();
                        }
                        else
                        {
                            jsCall.RespondFailed();
                        }
                    })
                );
            }

            /// <summary>
            /// IWebBrowserJavaScriptCall.OnQueryCall
            /// </summary>
            public void executeQueryAsync(object resolve, object reject, string name, string jsonParameters)
            {
                if (_Ctrl.Dispatcher == null) { return; } // guard against disposed control

                _Ctrl.Dispatcher.Invoke(new System.Action(() =>
                    {
                        var jsCall = _Ctrl.Browser.CreateJavascriptCall(resolve, reject);
                        if (jsCall == null) { return; } // should never happen, but need to be careful, since it holds a pointer to the browser object...

                        if (CallEventsHandler != null)
                        { 
                            var result = CallEventsHandler.OnQueryCall(name, jsonParameters);
                            // int and bool keep their type in the reply; every other result goes
                            // back as its ToString text, and null as null.
                            if (result is int)
                            {
                                jsCall.RespondQuery((int)result);
                            }
                            else if (result is bool)
                            {
                                jsCall.RespondQuery((bool)result);
                            }
                            else
                            {
                                jsCall.RespondQuery(result?.ToString());
                            }
                        }
                        else
                        {
                            // Without a handler the promise still resolves, with this text as its
                            // value rather than as a rejection.
                            jsCall.RespondQuery("no managed handler");
                        }                      
                    })
                );
            }

            /// <summary>
            /// IWebBrowserJavaScriptCall.OnCommandCall
            /// </summary>
            public bool executeCommand(string name, string jsonParameters)
            {
                // The checks run in this order, so a missing handler wins over an empty name, and
                // both return false before the Dispatcher is touched.
                if (CallEventsHandler == null) { return false;}
                if (string.IsNullOrEmpty(name)) { return false; }
                if (_Ctrl.Dispatcher == null) { return false; } // guard against disposed control

                _Ctrl.Dispatcher.Invoke(new System.Action(() =>
                    {
                        CallEventsHandler.OnCommandCall(name, jsonParameters);
                    })
                );

                // true means the handler ran, since Invoke waits for it. It says nothing about
                // what the command did.
                return true;
            }

            /// <summary>
            /// IWebBrowserJavaScriptCall.OnQueryCall
            /// </summary>
            public string executeQuery(string name, string jsonParameters)
            {
                // Error texts come back through the same string as real results, so a caller
                // cannot tell them apart from a handler that returns the same words.
                if (CallEventsHandler == null) { return "no managed handler"; }
                if (string.IsNullOrEmpty(name)) { return "name is empty"; }
                if (_Ctrl.Dispatcher == null) { return "no Dispatcher"; } // guard against disposed control

                // The result is captured into ret inside the delegate; the value returned by
                // Invoke is not used.
                string ret = string.Empty;
                _Ctrl.Dispatcher.Invoke(new System.Func<string>(() =>
                    {
                        return ret = CallEventsHandler.OnQueryCall(name, jsonParameters).ToString();
                    })
                );
                return ret;
            }

            /// <summary>
            /// IWebBrowserJavaScriptCall.OnNotifyCallback
            /// </summary>
            public void onNotifyCallback(string callbackName, string callbackId)
            {
                // Unlike the other entry points, this runs on the calling thread and not through
                // the Dispatcher.
                if (CallEventsHandler != null)
                {
                    CallEventsHandler.OnNotifyCallback(callbackName, callbackId);
                }
            }

            /// <summary>
            /// Write-only from outside, because only this host object reads the handler.
            /// RegisterCallHandler sets it to null on a disposed control.
            /// </summary>
            public IWebBrowserJavaScriptCallEvents CallEventsHandler { private get; set; }

            private InvWebBrowserUserControl _Ctrl;
        }

        /// <summary>
        /// Identify the web browser implementation to use.
        /// This property can only be set before the Initialize function is called.
        /// </summary>
        public EWebBrowserImplementationType WebBrowserImplementation 
        { 
            get => _WebBrowserImplementation;
            set
            {
                // Ignored once a browser exists or after dispose. Any value other than WinForms or
                // WPF is dropped without notice.
                if (Browser != null || this.IsDisposed) { return; }

                if (value == EWebBrowserImplementationType.WinForms || value == EWebBrowserImplementationType.Wpf)
                {
                    _WebBrowserImplementation = value;
                }
            }
        }

        /// <summary>
        /// When a page is visited via a link or form post,
        /// should the IC WebBrowser show its context menu.
        /// </summary>
        public bool EnableContextMenu
        {
            get => _EnableContextMenu;
            set
            {
                // Stored even before a browser exists, so the value is passed to CreateBrowser
                // during initialization.
                if (_EnableContextMenu != value)
                {
                    if (this.IsDisposed) { return; }

                    _EnableContextMenu = value;
                    if (Browser != null)
                    {
                        Browser.EnableContextMenu = _EnableContextMenu;
                    }
                }
            }
        }

        /// <summary>
        /// When target="_blank" causes the browser to call OnBeforePopup, or is some other way
        /// requested to open a page in a new browser, there are two ways to respond
        /// 
        ///  1. Create a new instance of the browser provider and navigate to the requested url.
        ///     In this case the browser provider sets Handled = true
        ///  2. Use the OS (or WinForms in the case of CefSharp.BrowserSubProcess) to open the url in the
        ///     OS default browser.  In this case bHandled is set to false.
        /// 
        ///  In the case of CefSharp.BrowserSubProcess, currently WinForms is used because CefSharp.BrowserSubProcess
        ///  does not support WPF controls
        ///  
        /// </summary>
        public bool IsNewWindowUsingOSDefaultBrowser
        {
            get => _IsNewWindowUsingOSDefaultBrowser;
            set
            {
                // Stored for a browser created later too; initialization applies it after
                // InstallWithin.
                if (_IsNewWindowUsingOSDefaultBrowser != value)
                {
                    if (IsDisposed) { return; }

                    _IsNewWindowUsingOSDefaultBrowser = value;
                    if (Browser != null)
                    {
                        Browser.IsNewWindowUsingOSDefaultBrowser = _IsNewWindowUsingOSDefaultBrowser;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true if the native window for the underlying web browser implementation has been initialized
        /// </summary>
        public bool IsBrowserInitialized
        {
            get
            {
                return (Browser != null) && !IsDisposed && Browser.IsInitialized;
            }
        }

        /// <summary>
        /// ToolTipText is the custom tooltip as set by the web page.
        /// The web page must call the host object's SetTooltipText method with the necessary jscript
        /// to set the value
        /// 
        ///    javascript.call('SetTooltipText', { 'tooltip': this.title });
        /// </summary>
        public string TooltipText => Browser != null && !IsDisposed ? Browser.ToolTipText : string.Empty;

        /// <summary>
        /// If true, for CEF based browsers, ability to run Java script in main frame.
        /// Does not apply to the WinForms WebBrowser implementation.
        /// </summary>
        public bool CanExecuteJavascriptInMainFrame
        {
            get
            {
                return Browser != null && !IsDisposed && Browser.CanExecuteJavascriptInMainFrame;
            }
        }

        /// <summary>
        /// Execute a top level function defined in the main frame
        /// </summary>
        /// <param name="methodName"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public bool ExecuteJavaScriptAsync(string methodName, params object[] args)
        {
            // The check also covers a missing browser and dispose, so false stands for every case
            // where nothing was sent.
            if (!CanExecuteJavascriptInMainFrame) { return false; }

            // Invoke is synchronous. true only means the call was handed to the engine, not that
            // the script ran or succeeded.
            this.Dispatcher.Invoke(() =>
            {
                // Cef Chromium in particular, can terminate the entire app if not guarded this way
                Browser.ExecuteScriptAsync(methodName, args);
            });

            return true;
        }

        /// <summary>
        /// Execute Javascript specified by Code string
        /// </summary>
        /// <param name="script"></param>
        /// <returns></returns>
        public bool ExecuteJavaScriptAsync(string script)
        {
            if (!CanExecuteJavascriptInMainFrame) { return false; }

            // This overload calls the browser on the current thread, without the Dispatcher.
            Browser.ExecuteScriptAsync(script);

            return true;
        }

        /// <summary>
        /// Triggers the underlying engine to navigate to the specified url
        /// </summary>
        /// <param name="url"></param>
        public void Load(string url)
        {
            // Calls made before a browser is created are dropped, not queued. Only calls between
            // creation and the engine becoming ready are deferred.
            if (Browser == null || string.IsNullOrWhiteSpace(url)) { return; }

            this._ExecuteAfterInitialization(() =>Browser.Load(url));
        }

        /// <summary>
        /// Loads html contents
        /// </summary>
        /// <param name="html"></param>
        public void LoadHtml(string html)
        {
            // Same rule as Load: nothing happens without a browser or with blank html.
            if (Browser == null || string.IsNullOrWhiteSpace(html)) { return; }

            this._ExecuteAfterInitialization(() => Browser.LoadHtml(html));
        }

        /// <summary>
        /// Takes the form ICCUSTOM://filename.html?data where data is up to you.
        /// Your implementation of IInvWebBrowserFrameEvents.OnCustomSchemeRequested
        /// is responsible for loading this URL
        /// </summary>
        /// <param name="url"></param>
        public string BuildCustomSchemeURL(ECustomScheme scheme, string fileName, string schemeData)
        {
            // Returns null when no browser has been created.
            return Browser?.BuildCustomSchemeURL(scheme, fileName, schemeData);
        }

        /// <summary>
        /// Loads html file within a custom scheme that allows it to have loosened security restrictions
        /// </summary>
        /// <param name="url"></param>
        public void LoadCustomSchemeFile(string fileName, ECustomScheme scheme, string schemeData)
        {
            // Unlike Load, fileName is not checked for blank values and is passed on as given.
            if (Browser == null) { return; }

            this._ExecuteAfterInitialization(() => 
            {
                Browser.LoadCustomScheme(fileName, scheme, schemeData);
            });
        }

        /// <summary>
        /// Clears cache for a specified standard ribbon panel.
        /// </summary>
        /// <param name="dlgsName">Power Query, Student Projects, Tools</param>
        public void ReleaseDlgs(string dlgsName)
        {
            Autodesk.Inventor.WebBrowser.DlgsSupport.DlgsCache.ReleaseCache(dlgsName);
        }

        #endregion

        #region Public Properties


        /// <summary>
        /// For CEF, this launches the developer tools dialog.
        /// For WinForms version of the control, this simulated right click-; inspect element.
        /// </summary>
        public void ShowDevTools()
        {
            if (Browser == null) { return; }
            if (IsDisposed) { return; }
            if (!Browser.IsInitialized) { return; }

            Browser.ShowDevTools();
        }

        /// <summary>
        /// Registers a new host object binding.  This can be called after Initialize.
        /// This function is recommended for use instead of RegisterSingleHostObject because it
        /// allows multiple different scripts or applications to host this browser control.
        /// </summary>
        /// <param name="jsBindingName">The name exposed to javascript.  for example 'hostObject'</param>
        /// <param name="eventHostObject">The object that will be the end of the javascript binding call target. </param>
        public void RegisterDynamicHostObject(string jsBindingName = "hostObject", object eventHostObject = null)
        {
            // A null object means the default EventsHostObject, and the flag tells the provider
            // that it is that default.
            bool bDefaultHostObject = false;
            if (eventHostObject == null) 
            { 
                eventHostObject = this.DefaultHostObject;
                bDefaultHostObject = true;
            }

            // Registering the same name with the same object again changes nothing. The same name
            // with a different object replaces the earlier one and is forwarded again.
            if (RegisteredHostBindings.ContainsKey(jsBindingName) && 
                RegisteredHostBindings[jsBindingName] == eventHostObject)
            {
                return;
            } 
            // Recorded even without a browser, so Browser.Initialize picks it up later.
            RegisteredHostBindings[jsBindingName] = eventHostObject;

            if (Browser != null)
            {
                Browser.RegisterJavascriptObjectBinding(jsBindingName, eventHostObject, bDefaultHostObject);
            }
        }

        /// <summary>
        /// Unregisters a previously registered dynamic host object binding, via RegisterDynamicHostObject
        /// /// </summary>
        /// <param name="jsBindingName">The name exposed to javascript.  for example 'hostObject'</param>
        public void UnregisterDynamicHostObject(string jsBindingName = "hostObject")
        {
            // Unknown names are ignored, so a second call for the same name returns here.
            if (!RegisteredHostBindings.ContainsKey(jsBindingName)) { return; }
            RegisteredHostBindings.Remove(jsBindingName);

            if (Browser != null)
            {
                Browser.UnregisterJavascriptObjectBinding(jsBindingName);
            }
        }

        /// <summary>
        /// Explicitly call initialize if the web browser is not visible.  Otherwise,
        /// the browser is lazy initialized when it becomes visible for the first time.
        /// Then call InstallWithin to attach it to UI.
        /// </summary>
        public void Initialize()
        {
            _InitializeCore(true);
        }

        /// <summary>
        /// Synchronous initialization.
        /// </summary>
        public void InitializeSync() => _InitializeCore(false);

        /// <summary>
        /// Creates the underlying browser and installs it in the browser holder
        /// </summary>
        /// <param name="bAsyncInitialize"></param>
        private void _InitializeCore(bool bAsyncInitialize)
        {
            // Only the first call creates a browser; later calls, sync or async, do nothing.
            if (Browser != null) { return; }

            if (ProviderCallback == null)
            {
                ProviderCallback = new InvWebBrowserProviderCallback(this);
            }

            // BrowserHolder is a WPF element, so creation and InstallWithin run on its Dispatcher
            // thread. Invoke also blocks until setup ends.
            this.Dispatcher.Invoke(() =>
                {
                    Browser = InvWebBrowserService.ServiceProvider.CreateBrowser(_WebBrowserImplementation, EnableContextMenu, InvDisabledDragHandler.x,
                        HostObjectsAsSyncProxies);
                    // The provider may create a different implementation than the one asked for,
                    // so keep the one it actually made.
                    _WebBrowserImplementation = Browser.ImplementationType;

                    RegisterBrowserEventHandlers();

                    // Receives every binding recorded so far through RegisterDynamicHostObject.
                    Browser.Initialize(this.RegisteredHostBindings, ProviderCallback, bAsyncInitialize );

                    Browser.InstallWithin(BrowserHolder);

                    Browser.IsNewWindowUsingOSDefaultBrowser = _IsNewWindowUsingOSDefaultBrowser;
                });
        }

        /// <summary>
        /// When set to true, a veil is shown, covering the browser.  This is useful for
        /// creating a splash screen while the browser is still initializing or if something
        /// had gone wrong.
        /// </summary>
        public bool Veiled
        {
            get
            {
                // The veil is the last child of BrowserHolder. When that child is hidden, the
                // holder's background shows through. With no children this reads false.
                return (BrowserHolder != null) && (BrowserHolder.Children.Count > 0) &&
                        BrowserHolder.Children[BrowserHolder.Children.Count - 1].Visibility == Visibility.Hidden;
            }
            set
            {
                if (BrowserHolder == null || BrowserHolder.Children.Count < 1) { return; } // nothing to do
                BrowserHolder.Children[BrowserHolder.Children.Count - 1].Visibility = value ? Visibility.Hidden : Visibility.Visible;
            }
        }

        /// <summary>
        /// Requires that browser object has bManualVeilHandling == true in constructor.
        /// If the veil is showing (Veiled = true), use this to set it to a solid color.
        /// </summary>
        /// <param name="background"></param>
        public void SetSolidVeil(System.Windows.Media.Color background)
        {
            // The brush is set on BrowserHolder, so it only shows where its children leave it
            // uncovered, as when Veiled is true.
            BrowserHolder.Background = new SolidColorBrush(background);
        }

        /// <summary>
        /// Requires that browser object has bManualVeilHandling == true in constructor.
        /// If the veil is showing (Veiled = true), use this to set it to a translucent black vertical gradient.
        /// </summary>
        /// <param name="top"></param>
        /// <param name="bottom"></param>
        public void SetGradientVeil(System.Windows.Media.Color top, System.Windows.Media.Color bottom)
        {
            // Points are relative, so for any size the top colour sits at the upper edge (0.5, 0)
            // and blends into bottom at the lower edge (0.5, 1).
            BrowserHolder.Background = new System.Windows.Media.LinearGradientBrush
            {
                StartPoint = new System.Windows.Point(0.5, 0.0),
                EndPoint = new System.Windows.Point(0.5, 1.0),
                GradientStops =
                {
                    new System.Windows.Media.GradientStop(top, 0.0),
                    new System.Windows.Media.GradientStop(bottom, 1.0)
                }
            };
        }

        /// <summary>
        /// Requires that browser object has bManualVeilHandling == true in constructor.
        /// If the veil is showing (Veiled = true), use this to set it to a transparent background
        /// with a central centered image.  This image is drawn scaled (preserving aspect ratio)
        /// if neccessary, wo that it appears centered with some transparency to make it usable
        /// </summary>
        /// <param name="imagePath">A file path to any image Windows WPF recognizes (most extensions)</param>
        public bool SetImageVeil(string imagePath)
        {
            // Returns false for blank or missing paths and for any load failure, leaving the
            // previous background in place.
            if (string.IsNullOrWhiteSpace(imagePath) || !System.IO.File.Exists(imagePath)) { return false; }
            try
            {
                // A Uri built with UriKind.Absolute throws for a relative path, and the catch
                // turns that into false.
                BrowserHolder.Background = new System.Windows.Media.ImageBrush
                {
                    ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(imagePath, UriKind.Absolute))
                };
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// This will be obsolete as soon as the old components of the Inventor user interface
        /// are ported to Managed WPF.  This is a bridge that allows Inventor to use this browser,
        /// without changing their legacy code.
        /// </summary>
        /// <param name="eventsHostObject"></param>
        /// <param name="isAsync"></param>
        public void InitializeLegacySingleSite(string jsBindingName, object eventHostObject, bool isAsync = false)
        {
            // Does nothing if a browser already exists, whichever initializer created it.
            if (Browser != null) { return; }

            this.Dispatcher.Invoke(() =>
                {
                    // Blank names fall back to hostObject.
                    if (string.IsNullOrWhiteSpace(jsBindingName)) { jsBindingName = "hostObject"; }

                    bool bDefaultHostObject = false;
                    if (eventHostObject == null)
                    {
                        eventHostObject = this.DefaultHostObject;
                        bDefaultHostObject = true;
                    }

                    if (ProviderCallback == null)
                    {
                        ProviderCallback = new InvWebBrowserProviderCallback(this);
                    }

                    Browser = InvWebBrowserService.ServiceProvider.CreateBrowser(_WebBrowserImplementation, EnableContextMenu, InvDisabledDragHandler.x,
                        HostObjectsAsSyncProxies);
                    // Always initialized asynchronously, and before the stored handlers are
                    // re-applied, which is the reverse of the order in _InitializeCore.
                    Browser.Initialize(this.RegisteredHostBindings, ProviderCallback, true);
                    _WebBrowserImplementation = Browser.ImplementationType;

                    // isAsync applies only to this legacy binding; RegisteredHostBindings was
                    // already handed over above.
                    Browser.RegisterLegacyJavascriptObjectBinding(jsBindingName, eventHostObject, isAsync, bDefaultHostObject);

                    RegisterBrowserEventHandlers();

                    Browser.InstallWithin(BrowserHolder);

                    Browser.IsNewWindowUsingOSDefaultBrowser = _IsNewWindowUsingOSDefaultBrowser;
                });
        }

        /// <summary>
        /// The implementation of this interface for the WinfForms and WPF managed browser implementations
        /// automattically wraps the javascript function call with an asyncronous javascript task.  See the
        /// HostObjectWrapper.cs for more info.  That wrapper is hand-coded for the demo but can be reflection
        /// generated for any host object as part of the build process.  However, The CefSharp and WebKit wrappers
        /// are both fully asynchronous
        /// 
        /// The advantage of a synchoronous binding is that your javascript code does not need to be
        /// promisified; in other words javascript:
        /// 
        ///    var names = await popupApi.methods.allNames();
        ///    console.log(names);
        ///    
        /// becomes simply
        /// 
        ///    console.log(popupApi.methods.allNames());
        /// 
        /// This sincronous capability is a convenient porting aide to help with the transition from
        /// legacy web browser code like CEF 3.26.1700 to this project.
        /// 
        /// In your C# host object, an event handler IWebBrowserJavaScriptCallEvents will receive OnCommandCall
        /// or OnQueryCall events.  This is independant of the underlying implementation and allows you to call
        /// your own procedural code or InvokeJavascriptCallback function below to return your results to javascript.
        /// </summary>
        /// <value></value>
        public bool HostObjectsAsSyncProxies { get; set; } = false;

        #endregion

        #region Events

        /// <summary>
        /// This event is provided for classes who want to wait until the browser is usable
        /// immediately before doing something, if the browser may not be initialized yet..
        /// </summary>
        public event EventHandler IsInitializedChanged;

        private string WhenBrowserIsInitializedUrl { get; set; }

        /// <summary>
        /// Called by the provider when the IsIntialized property becomes true
        /// </summary>
        internal void OnIsInitialized()
        {
            // The deferred action runs before subscribers are told, and is cleared so that it runs
            // only once.
            if (_InitializedAction != null)
            {
                _InitializedAction();

                _InitializedAction = null;
            }

            if (IsInitializedChanged != null)
            {
                // Subscribers see an initialized browser with any deferred load already issued.
                IsInitializedChanged(this, new EventArgs());
            }
        }

        #endregion

        #region Private Properties

        private EventsHostObject DefaultHostObject { get; set; }
        private IWebBrowserProvider Browser { get; set; }
        private InvWebBrowserProviderCallback ProviderCallback { get; set; }

        #endregion

        #region Private Methods

        /// <summary>
        /// Helper - generic way to execute an action after the underlying browser is initialized
        /// </summary>
        /// <param name="act"></param>
        private void _ExecuteAfterInitialization(Action act)
        {
            // Only one action is held. Load(a) followed by LoadHtml(b) before the engine is ready
            // runs only b.
            if (Browser != null && Browser.IsInitialized)
            {
                act();
            }
            else
            {
                // guard between instantiation of browser and before initialization has completed only
                _InitializedAction = act;
            }
        }

        #endregion

        #region IInvWebBrowserSite Implementation

        public void RegisterConsoleHandler(IWebBrowserJavaScriptConsoleMessageEvents handler)
        {
            // A disposed control always stores null, so no handler outlives dispose. The other
            // Register methods below follow the same rule.
            if (IsDisposed) { handler = null; }
            m_consoleMessageHandler = handler;
        }

        public void RegisterTextEventsHandler(IWebBrowserTextEvents handler)
        {
            if (IsDisposed) { handler = null; }
            m_browserTextHandler = handler;
        }

        public void RegisterFrameEventsHandler(IWebBrowserFrameEvents handler)
        {
            if (IsDisposed) { handler = null; }
            m_frameEventsHandler = handler;
        }

        public void RegisterLoadingEventsHandler(IWebBrowserLoadingEvents handler)
        {
            if (IsDisposed) { handler = null; }
            m_loadingEventsHandler = handler;
        }

        public void RegisterRequestEventsHandler(IWebBrowserRequestEvents handler)
        {
            if (IsDisposed) { handler = null; }
            m_requestEventsHandler = handler;
        }

        public void RegisterCallHandler(IWebBrowserJavaScriptCallEvents handler)
        {
            if (IsDisposed) { handler = null; }
            // The call handler lives on the default host object rather than in a field here, so it
            // applies only to script calls reaching that object.
            this.DefaultHostObject.CallEventsHandler = handler;
        }

        public void RegisterLoadHandler(ILoadHandlerEvents handler)
        {
            // Not stored. With no browser yet the handler is dropped, including when it comes
            // through RegisterAllEventHandlers.
            if (Browser != null)
            {
                Browser.RegisterLoadHandler(this, handler);
            }
        }

        public void RegisterAllEventHandlers(IWebBrowserEvents handlers)
        {
            // One object may implement several interfaces. Each interface it implements replaces
            // the matching handler, and the others stay as they were. A null argument changes
            // nothing.
            IWebBrowserJavaScriptConsoleMessageEvents consoleLog = handlers as IWebBrowserJavaScriptConsoleMessageEvents;
            if (consoleLog != null)
            {
                RegisterConsoleHandler(consoleLog);
            }

            IWebBrowserTextEvents textEvents = handlers as IWebBrowserTextEvents;
            if (textEvents != null)
            {
                RegisterTextEventsHandler(textEvents);
            }

            IWebBrowserFrameEvents frameEvents = handlers as IWebBrowserFrameEvents;
            if (frameEvents != null)
            {
                RegisterFrameEventsHandler(frameEvents);
            }

            IWebBrowserLoadingEvents loadEvents = handlers as IWebBrowserLoadingEvents;
            if (loadEvents != null)
            {
                RegisterLoadingEventsHandler(loadEvents);
            }

            IWebBrowserRequestEvents requestEvents = handlers as IWebBrowserRequestEvents;
            if (requestEvents != null)
            {
                RegisterRequestEventsHandler(requestEvents);
            }

            IWebBrowserJavaScriptCallEvents callEvents = handlers as IWebBrowserJavaScriptCallEvents;
            if (callEvents != null)
            {
                RegisterCallHandler(callEvents);
            }

            ILoadHandlerEvents load = handlers as ILoadHandlerEvents;
            if (load != null)
            {
                RegisterLoadHandler(load);
            }
        }

        /// <summary>
        /// This function signals to the browser object that an asynchronous javascript
        /// function call identified by the unique callbackId is has results in the form
        /// of the parameter "value".  This must only be called after the refered
        /// OnQueryCall event handler has returned.  The implementation uses this
        /// information to know the context from which to finish the asychronous call.
        /// </summary>
        /// <param name="callbackId"></param>
        /// <param name="value"></param>
		public void InvokeJavascriptCallback(string callbackId, string value)
		{
            // Dropped when no browser exists.
            if (Browser != null)
            {
                Browser.InvokeJavascriptCallback(callbackId, value);
            }
		}

        /// <summary>
        /// A simple convenience function around the string version of this function
        /// </summary>
        /// <param name="callbackId"></param>
        /// <param name="value"></param>
        public void InvokeJavascriptCallback(string callbackId, bool value)
        {
            if (Browser != null)
            {
                Browser.InvokeJavascriptCallback(callbackId, value);
            }
        }

        /// <summary>
        /// A simple convenience function around the string version of this function
        /// </summary>
        /// <param name="callbackId"></param>
        /// <param name="value"></param>
        public void InvokeJavascriptCallback(string callbackId, int value)
        {
            if (Browser != null)
            {
                Browser.InvokeJavascriptCallback(callbackId, value);
            }
        }

        private void RegisterBrowserEventHandlers()
        {
            // Passes the stored handlers back through the Register methods, which turns them to
            // null if the control is disposed. Request and call handlers are not touched here.
            RegisterConsoleHandler(m_consoleMessageHandler);
            RegisterTextEventsHandler(m_browserTextHandler);
            RegisterFrameEventsHandler(m_frameEventsHandler);
            RegisterLoadingEventsHandler(m_loadingEventsHandler);
        }

        private void UnregisterBrowserEventHandlers()
        {
            // Clears all six handler slots, including the request and call handlers that
            // RegisterBrowserEventHandlers leaves out.
            RegisterConsoleHandler(null);
            RegisterTextEventsHandler(null);
            RegisterFrameEventsHandler(null);
            RegisterLoadingEventsHandler(null);
            RegisterRequestEventsHandler(null);
            RegisterCallHandler(null);
        }

        #endregion

        #region ManagedBrowser Implementation

        /// <summary>
        /// An internal use event handler so that host objects can be handled a variety of events
        /// </summary>
        internal IWebBrowserRequestEvents RequestEventHandler { get => m_requestEventsHandler; }
        /// <summary>
        /// An internal use event handler so that host objects can be handled a variety of events
        /// </summary>
        internal IWebBrowserTextEvents BrowserTextHandler { get => m_browserTextHandler; }
        /// <summary>
        /// An internal use event handler so that host objects can be handled a variety of events
        /// </summary>
        internal IWebBrowserJavaScriptConsoleMessageEvents ConsoleMessageHandler { get => m_consoleMessageHandler; }
        /// <summary>
        /// An internal use event handler so that host objects can be handled a variety of events
        /// </summary>
        internal IWebBrowserFrameEvents FrameEventsHandler { get => m_frameEventsHandler; }
        /// <summary>
        /// An internal use event handler so that host objects can be handled a variety of events
        /// </summary>
        internal IWebBrowserLoadingEvents LoadingEventsHandler { get => m_loadingEventsHandler; }

        #endregion

        #region Accessibility Members

        public HwndSource HwndSource 
        {
            get {
                return m_hwndSource;
            }
            set
            {
                // Ignored during shutdown so the window tree is left alone while the application
                // closes.
                if (InvWebBrowserService.IsShuttingDown) { return; }

                // Each step has its own try, so a failure in one still lets the rest run.
                try
                {
                    // Removing first means that assigning the same source twice still leaves a
                    // single Disposed subscription.
                    if (value != null)
                    {
                        value.Disposed -= OnHwndSourceDisposed;
                    }
                }
                catch {}

                // The previous source gives up this control as its root before the new one is
                // attached.
                try
                {
                    if (m_hwndSource != null)
                    {
                        m_hwndSource.RootVisual = null;
                        m_hwndSource.Disposed -= OnHwndSourceDisposed;
                    }
                }
                catch {}

                // A disposed control never keeps a source.
                try { m_hwndSource = IsDisposed ? null : value; } catch { }
                try
                {
                    if (m_hwndSource != null)
                    {
                        // The new source shows this control and sizes its window to it. When that
                        // source is disposed, the control disposes itself.
                        m_hwndSource.RootVisual = this;
                        m_hwndSource.SizeToContent = SizeToContent.WidthAndHeight;
                        m_hwndSource.Disposed += OnHwndSourceDisposed;
                    }
                }
                catch {}
            }
        }

        /// <summary>
        /// Ties the control's lifetime to the window that hosts it. Errors are swallowed because
        /// this runs during the source's own teardown.
        /// </summary>
        private void OnHwndSourceDisposed(object sender, EventArgs e)
        {
            try
            {
                if (!IsDisposed)
                {
                    Dispose();
                }
            }
            catch { }
        }

        #endregion

        public void PushString(string _id, string _value)
        {
        }

        /// <summary>
        /// Note: Class addressable from javascript as event.currentTarget or target when calling
        ///     javascript.call('CreateUIAButtonInvokeEvent', { 'btnId': kUIAShowHome,  'btnName': event.currentTarget.textContent });
        ///     
        /// </summary>
        public void CreateUIAButtonInvokeEvent(string btnId, string btnName)
        {
            // Returns early only when btnName is non-empty and btnId matches none of these: a -btn
            // suffix, inv-app-home-project-dropdown, or a scopeNavigation prefix. An empty name
            // always gets through, and in that case btnId is not read.
            if ((btnName != string.Empty) && !btnId.EndsWith("-btn") && (btnId != "inv-app-home-project-dropdown") && !btnId.StartsWith("scopeNavigation")) { return; }

            this.CreateUIAInvokeEvent(btnId, btnName);
        }

        /// <summary>
        /// Note: Class addressable from javascript as event.currentTarget or target when calling
        ///     javascript.call('CreateUIAMenuItemInvokeEvent', { 'itemName': event.srcElement.textContent });
        ///     
        /// </summary>
        public void CreateUIAMenuItemInvokeEvent(string itemName)
        {
            // Menu items share the ActionMenu id and differ only by name.
            this.CreateUIAInvokeEvent("ActionMenu", itemName);
        }

        private void CreateUIAInvokeEvent(string id, string name)
        {
            // Skips building and serializing the event when no UI Automation client is listening.
            if (!UiaCoreProviderApi.UiaClientsAreListening()) { return; }

            var infoMod = new AutomationElementInfo();
            {
                infoMod.LocalizedControlType = "button";
                infoMod.AutomationId = id;
                infoMod.Name = name;
                infoMod.Framework = "AppHome";
                infoMod.IsEnabled = true;
                infoMod.HasKeyboardFocus = true;
            }

            var json = Autodesk.AdUiaSupport.ElementInfoHelper.SerializeAutomationElementInfo(new ElementInfoCollector(20009, null, infoMod));
            // The event is raised as a value change whose new value is the serialized element
            // description.
            UIASupport.RaiseValueChangeEvent(this, string.Empty, json);
        }

        /// <summary>
        /// For a MouseClick of any modes and buttons
        /// </summary>
        public void CreateUIARecentClickEvent(string docId)
        {
            CreateRecentMouseClickAction(docId, MouseButton.Left);
        }

        public void CreateUIAContextMenuEvent(string docId)
        {
            CreateRecentMouseClickAction(docId, MouseButton.Right);
        }

        private void CreateRecentMouseClickAction(string docId, MouseButton button)
        {
            if (!UiaCoreProviderApi.UiaClientsAreListening()) { return; }

            // For a right click this gives MouseClick:Right:None: with an empty last field.
            var action = $"MouseClick:{button}:{ModifierKeys.None}:{string.Empty}";

            var infoMod = new AutomationElementInfo();
            {
                infoMod.LocalizedControlType = "item";
                infoMod.AutomationId = "AppHomeItem";
                infoMod.Name = docId;
                infoMod.Framework = "AppHome";
                infoMod.IsEnabled = true;
                infoMod.HasKeyboardFocus = true;
            }

            var json = Autodesk.AdUiaSupport.ElementInfoHelper.SerializeAutomationElementInfo(new ElementInfoCollector(30045, action, infoMod));
            UIASupport.RaiseValueChangeEvent(this, string.Empty, json);
        }


        /// <summary>
        /// Gives the control a fixed class name and automation id, so UI Automation identifies it
        /// the same way in every host.
        /// </summary>
        private class InvWebBrowserUserControlPeer : System.Windows.Automation.Peers.FrameworkElementAutomationPeer
        {
            private const string sInvWebBrowserUserControlId = "InvWebBrowserUserControl";
            InvWebBrowserUserControl invWebBrowserUserControl;

            public InvWebBrowserUserControlPeer(InvWebBrowserUserControl invWebBrowserUserControl) : base(invWebBrowserUserControl)
            {
                this.invWebBrowserUserControl = invWebBrowserUserControl;
            }

            protected override string GetClassNameCore()
            {
                return sInvWebBrowserUserControlId;
            }

            protected override string GetAutomationIdCore()
            {
                return sInvWebBrowserUserControlId;
            }
        }

        protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
        {
            return new InvWebBrowserUserControlPeer(this);
        }

        #region IManagedWebBrowser

        public string Address
        {
            get { return Browser != null && !IsDisposed ? Browser.Address : string.Empty; }
        }
        public int Identifier
        {
            // -1 stands for no browser or a disposed control.
            get { return Browser != null && !IsDisposed ? Browser.Identifier : -1; }
        }
        public bool IsLoading
        {
            get { return (Browser != null) && !IsDisposed && Browser.IsLoading; }
        }
        public bool CanGoForward
        {
            get { return (Browser != null) && !IsDisposed && Browser.CanGoForward; ; }
        }
        public bool CanGoBack
        {
            get { return (Browser != null) && !IsDisposed && Browser.CanGoBack; }
        }
        public bool IsDisposed
        {
            get;
            private set;
        }

        public void CloseBrowser(bool forceClose)
        {
            if (Browser == null) { return; }
            if (IsDisposed) { return; }
            if (!Browser.IsInitialized) { return; }

            // Reached only with an initialized, undisposed browser; otherwise the call returns
            // without doing anything.
            Browser.Close(forceClose);
        }
        public void GoBack()
        {
            Browser?.GoBack();
        }
        public void GoForward()
        {
            Browser?.GoForward();
        }
        public void Reload(bool ignoreCache = false)
        {
            Browser?.Reload(ignoreCache);
        }
        public void StopLoad()
        {
            Browser?.StopLoad();
        }

        /// <summary>
        /// Windows Events (Foundation)
        /// </summary>

        #region IManagedWebBrowser Members

        event RoutedEventHandler IManagedWebBrowser.Unloaded
        {
            // These explicit members map the interface onto the FrameworkElement members, so
            // callers that hold only IManagedWebBrowser reach the same event and size.
            add { base.Unloaded += value; }
            remove { base.Unloaded -= value; }
        }
        double IManagedWebBrowser.Width
        {
            get
            {
                return base.Width;
            }
            set
            {
                base.Width = value;
            }
        }
        double IManagedWebBrowser.Height
        {
            get
            {
                return base.Height;
            }
            set
            {
                base.Height = value;
            }
        }

        #endregion

        #endregion

        #region IDisposable Members

        protected virtual void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
                // Mark as Disposed first so that if any client code provokes us, we won't
                // repeat this cleanup.
                IsDisposed = true;

                // Only unmanaged resources can be freed during a shutdown, the underlying browser processes will take care of the rest,
                // doing too much cleanup at this point could result in crashes, deadlocks, and other assorted fun
                Cleanup();

                // During shutdown, disposal stops after Cleanup and leaves the HwndSource and the
                // browser reference as they are.
                if (InvWebBrowserService.IsShuttingDown) { return; }

                // Actually dispose of things
                // NOTE: Don't clean this stuff up during a shutdown, the
                // browser process should take care of the underlying fixture
                // objects
                try
                {
                    if (HwndSource != null)
                    {
                        HwndSource.Dispose();
                        // IsDisposed is already true, so the setter stores null and does not
                        // attach anything.
                        HwndSource = null;
                    }
                }
                catch {}
                try
                {
                    if (Browser != null)
                    {
                        // Only the reference is dropped; Cleanup has already uninitialized the
                        // browser.
                        Browser = null;
                    }
                }
                catch {}
            }
        }

        /// <summary>
        /// Frees resources usually before a manual call to dispose which does not occur until Inventor
        /// shuts down.  During a shutdown we do not want to clean up any managed resources as these have
        /// and are handled specially.
        /// </summary>
        public void Cleanup()
        {
            // Each stage is guarded on its own so a failure in one still lets the next run.
            // Detaching the window is skipped during shutdown, but uninitializing the browser is
            // not.
            try
            {
                if (!InvWebBrowserService.IsShuttingDown)
                {
                    var source = this.HwndSource;
                    if (source != null)
                    {
                        source.Disposed -= OnHwndSourceDisposed;
                        source.RootVisual = null;
                    }
                }
            }
            catch { }

            try
            {
                if (Browser != null)
                {
                    Browser.Uninitialize();
                    UnregisterBrowserEventHandlers();
                    this.WhenBrowserIsInitializedUrl = string.Empty;
                }
            }
            catch { }

            try
            {
                if (!InvWebBrowserService.IsShuttingDown && Browser != null)
                {
                    Browser.Close(true);
                }
            }
            catch { }
        }

        ~InvWebBrowserUserControl()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            // SuppressFinalize keeps the finalizer from entering Dispose again; IsDisposed would
            // stop a repeat of the cleanup in any case.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
