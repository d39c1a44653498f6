namespace Autodesk.Inventor.WebBrowser
{
    public enum EWebBrowserImplementationType
    {
        WinForms = 1,
        Wpf = 2
    };

    public enum EAuthenticationResult
    {
        Approved = 0,
        Cancelled = 1,
        Default = 2
    }

    public enum ECustomScheme
    {
        /// <summary>
        /// Each value selects a handler through its CustomScheme attribute.
        /// </summary>
        CSN_INVDLGSPAGES = 1,
        CSN_LOCALFILE = 2
    }

    /// <summary>
    /// Load error codes, numbered like Chromium's network error codes.
    /// </summary>
    public enum ErrorCodes
    {
        Failed = -2,
        FileNotFound = -6
    }
}
