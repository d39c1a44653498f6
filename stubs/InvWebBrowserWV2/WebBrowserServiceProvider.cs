// Stand-in for the browser engine provider: the service that starts the engine and answers the
// custom schemes. It starts no renderer.
using System;
using System.IO;
using Autodesk.Inventor.WebBrowser;

namespace Autodesk.Inventor.WebBrowserWV2
{
    /// <summary>
    /// Keeps the engine's settings and the registered custom schemes, and creates browsers.
    /// </summary>
    public class WebBrowserServiceProvider : IWebBrowserServiceProvider
    {
        public bool IsInitialized { get; private set; }

        public string CachePath { get; set; }

        public string Locale { get; set; }

        public int RemoteDebuggingPort { get; set; }

        public string CommandLineArguments { get; set; }

        /// <summary>
        /// Creates the cache folder, where an engine keeps its data; a folder that cannot be made
        /// throws.
        /// </summary>
        public bool Initialize()
        {
            if (!string.IsNullOrEmpty(CachePath))
            {
                Directory.CreateDirectory(CachePath);
            }

            IsInitialized = true;
            return true;
        }

        public void Shutdown()
        {
            IsInitialized = false;
        }

        public bool RegisterCustomSchemes(ICustomSchemeCallback callback, params ECustomScheme[] schemes)
        {
            _SchemeCallback = callback;
            _Schemes = schemes;
            return true;
        }

        public void UnregisterCustomSchemes()
        {
            _SchemeCallback = null;
            _Schemes = null;
        }

        public IWebBrowserProvider CreateBrowser(EWebBrowserImplementationType type, bool bEnableContextMenu, IDragCallback callback, bool bHostObjectAsSyncProxies)
        {
            return new WebBrowserProvider(this, bEnableContextMenu);
        }

        /// <summary>
        /// Answers a custom-scheme URL the way an engine does when a page asks for one: null when
        /// its scheme is not registered.
        /// </summary>
        public CustomSchemeStream GetRequestContent(string url)
        {
            return TryParseCustomSchemeURL(url, out ECustomScheme scheme, out string fileName, out string schemeData)
                ? GetRequestContent(fileName, scheme, schemeData)
                : null;
        }

        /// <summary>
        /// Asks the registered callback for a parsed custom-scheme URL; null when its scheme is not
        /// registered.
        /// </summary>
        public CustomSchemeStream GetRequestContent(string fileName, ECustomScheme scheme, string schemeData)
        {
            if (_Schemes == null || Array.IndexOf(_Schemes, scheme) < 0)
            {
                return null;
            }

            return _SchemeCallback.GetRequestContent(fileName, scheme, schemeData);
        }

        /// <summary>
        /// Builds &lt;name&gt;://&lt;fileName&gt;?&lt;schemeData&gt;, name being the scheme without CSN_ in lower case.
        /// </summary>
        public static string BuildCustomSchemeURL(ECustomScheme scheme, string fileName, string schemeData)
        {
            return _SchemeName(scheme) + "://" + fileName + "?" + Uri.EscapeDataString(schemeData ?? string.Empty);
        }

        /// <summary>
        /// Reads back a URL built by BuildCustomSchemeURL; schemeData is null when the URL has no query.
        /// </summary>
        public static bool TryParseCustomSchemeURL(string url, out ECustomScheme scheme, out string fileName, out string schemeData)
        {
            scheme = default;
            fileName = schemeData = null;
            int nameEnd = url.IndexOf("://", StringComparison.Ordinal);
            string name = nameEnd > 0 ? url.Substring(0, nameEnd) : null;
            foreach (ECustomScheme candidate in Enum.GetValues<ECustomScheme>())
            {
                if (string.Equals(name, _SchemeName(candidate), StringComparison.OrdinalIgnoreCase))
                {
                    scheme = candidate;
                    string rest = url.Substring(nameEnd + 3);
                    int query = rest.IndexOf('?');
                    fileName = query < 0 ? rest : rest.Substring(0, query);
                    schemeData = query < 0 ? null : Uri.UnescapeDataString(rest.Substring(query + 1));
                    return true;
                }
            }

            return false;
        }

        private static string _SchemeName(ECustomScheme scheme)
        {
            return scheme.ToString().Replace("CSN_", string.Empty).ToLowerInvariant();
        }

        private ICustomSchemeCallback _SchemeCallback;
        private ECustomScheme[] _Schemes;
    }
}
