using System.Windows.Controls;

namespace Autodesk.Inventor.WebBrowser
{    
    /// <summary>
    /// Plain settable holders with no validation. Each field holds whatever the raising code
    /// assigned, including null.
    /// </summary>
    public sealed class InvFrameLoadStartEventArgs
    {
        /// <summary>
        /// The UserControl that is wrapping the underlying browser
        /// </summary>
        public InvWebBrowserUserControl Browser { get; set; }

        /// <summary>
        /// The URL that the frame of the page is now starting to load
        /// </summary>
        public string Url { get; set; } 
    }

    public sealed class InvFrameLoadEndEventArgs
    {
        /// <summary>
        /// The UserControl that is wrapping the underlying browser
        /// </summary>
        public InvWebBrowserUserControl Browser { get; set; }

        /// <summary>
        /// The URL that the frame of the page was loaded from
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// Returns the HTTP status code of the request.  If the request was for file://xx.html then it returns 200
        /// just like a web server
        /// </summary>
        public int HttpStatusCode { get; set; }
    }

    public sealed class InvLoadErrorEventArgs
    {
        /// <summary>
        /// The UserControl that is wrapping the underlying browser
        /// </summary>
        public InvWebBrowserUserControl Browser { get; set; }

        /// <summary>
        /// The URL that the frame of the page was loaded from
        /// </summary>
        public string FailedUrl { get; set; }

        public ErrorCodes ErrorCode { get; set; }

        public string ErrorText { get; set; }
    }

    /// <summary>
    /// Values are as set when the event was raised and do not follow later navigation. The
    /// control's own CanGoBack and CanGoForward read the browser live.
    /// </summary>
    public sealed class InvLoadingStateChangedEventArgs
    {
        public bool CanGoForward { get; set; }
        public bool CanGoBack { get; set; }
        public bool CanReload { get; set; }
        public bool IsLoading { get; set; }

        /// <summary>
        /// The UserControl that is wrapping the underlying browser
        /// </summary>
        public InvWebBrowserUserControl Browser { get; set; }
    }
}
