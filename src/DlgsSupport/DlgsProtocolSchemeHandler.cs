/*
 * Answers requests for the CSN_INVDLGSPAGES scheme by treating the scheme data as the archive file
 * name for DlgsCache. It wraps the cached stream with the requested filename, or returns null when
 * the archive has no such entry.
 */
using System;
using System.IO;
using System.IO.Compression;
using Path = System.IO.Path;
using System.Collections.Concurrent;

namespace Autodesk.Inventor.WebBrowser.DlgsSupport
{
    [CustomScheme(Scheme = ECustomScheme.CSN_INVDLGSPAGES)]
    class DlgsProtocolSchemeHandler : ICustomSchemeCallback
    {
        public CustomSchemeStream GetRequestContent(String filename, ECustomScheme scheme, String schemeData)
        {
            Stream stream = DlgsCache.GetStream(filename, schemeData);

            if (stream != null)
            {
                return new CustomSchemeStream(stream, filename);
            }

            return null;
        }
    }
}
