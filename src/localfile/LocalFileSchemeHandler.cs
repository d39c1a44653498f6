/*
 * Serves files from a base folder named by the scheme data, or from the current directory when
 * that is empty. Paths that resolve outside that folder are refused.
 */
using System;
using System.IO;
using System.IO.Compression;
using Path = System.IO.Path;
using System.Collections.Concurrent;

namespace Autodesk.Inventor.WebBrowser.localfile
{
    [CustomScheme(Scheme = ECustomScheme.CSN_LOCALFILE)]
    class LocalFileSchemeHandler : ICustomSchemeCallback
    {
        public CustomSchemeStream GetRequestContent(String filename, ECustomScheme scheme, String schemeData)
        {
            filename = filename.Trim(new char[] { '/', '\\' });

            string baseFolder = Path.GetFullPath(string.IsNullOrEmpty(schemeData) ? "." : schemeData);
            // The trailing separator stops "C:\data" from also matching "C:\data2\file".
            baseFolder = Path.TrimEndingDirectorySeparator(baseFolder) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(Path.Combine(baseFolder, filename));

            // For example, "../secret.txt" resolves to a path above the base folder and is refused
            // here.
            if (!fullPath.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            // File.OpenRead throws when the file is missing instead of returning null.
            FileStream stream = File.OpenRead(fullPath);
                        
            if (stream != null)
            {                
                return new CustomSchemeStream(stream, filename);
            }          
           
            return null;
        }
    }
}
