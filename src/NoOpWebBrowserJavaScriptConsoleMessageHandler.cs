namespace Autodesk.Inventor.WebBrowser
{
    /// <summary>
    /// Some internal diagnostic code assigns a conole message handler, but for convenience,
    /// clients of this browser object are not expected to need to handle console messages -
    /// however if the WinFormsWebBrowser class registers a NULL callback object, it can cause
    /// complications.  There is no way to unregister a message handler.  If a client does not
    /// need the console messages, they may simply register this object at runtime post-instantiation
    /// and things will function without complication.
    ///
    /// The class is automatically registered prior to initilizing the browser events so that
    /// internal code in WinFormsWebBrowser has no chance of registering an implementation
    /// of IWebBrowserJavaScriptConsoleMessageEvents as null.
    /// </summary>
    public class NoOpWebBrowserJavaScriptConsoleMessageHandler : IWebBrowserJavaScriptConsoleMessageEvents, IWebBrowserEvents
    {
        /// <summary>
        /// Empty and virtual, so a subclass can override it to handle only the messages it needs,
        /// while other clients get a non-null handler that discards everything.
        /// </summary>
        public virtual void OnJavaScriptConsoleMessage(string message, string source, int line)
        {
            // do nothing
        }
    }
}
