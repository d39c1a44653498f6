/*
 * Serves files out of zip archives that sit next to the executing assembly, holding each archive's
 * contents in memory keyed by archive name and then by entry path. On the first request for an
 * archive, GetStream reads every non-empty entry into a byte array, stores the filled dictionary
 * under the host, and passes the lookup to StreamFromFile. If two calls miss at once, each reads
 * the archive and the last one stored replaces the other. ReleaseCache drops an archive so the
 * next request reads it again.
 */
using System;
using System.Reflection;
using System.IO;
using System.IO.Compression;
using Path = System.IO.Path;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Autodesk.Inventor.WebBrowser.DlgsSupport
{
    class DlgsCache
    {
        static ConcurrentDictionary<String, ConcurrentDictionary<String, byte[]>> sZipFiles = new ConcurrentDictionary<String, ConcurrentDictionary<String, byte[]>>(CaseInsensitiveEqualityComparer.Instance);

        internal static Stream GetStream(String filename, String host)
        {            
            ConcurrentDictionary<String, byte[]> zipDictionary;       

            if (sZipFiles.TryGetValue(host, out zipDictionary))
            {
                return StreamFromFile(filename, zipDictionary);
            }
            else
            {                
                zipDictionary = new ConcurrentDictionary<String, byte[]>(CaseInsensitiveEqualityComparer.Instance);

                using (ZipArchive archive = ZipFile.OpenRead(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), host)))
                {
                    foreach (ZipArchiveEntry entry in archive.Entries)
                    {
                        // Directory entries have an empty Name and are skipped, as are zero-length
                        // files, so requests for an empty file get null.
                        if (entry.Length > 0 && entry.Name.Length > 0)
                        {
                            MemoryStream stream = new MemoryStream();
                            using (Stream entryStream = entry.Open())
                            {
                                entryStream.CopyTo(stream);
                            }
                            byte[] bytes = stream.ToArray();

                            // Entry paths in the archive carry no leading slash, which is why
                            // StreamFromFile trims one from the request.
                            zipDictionary.AddOrUpdate(entry.FullName, bytes, (key, value) => bytes);
                        }
                    }

                    archive.Dispose();
                }
                                            
                sZipFiles.AddOrUpdate(host, zipDictionary, (key, val) => zipDictionary);

                return StreamFromFile(filename, zipDictionary);
            }
        }

        internal static Stream StreamFromFile(String path, ConcurrentDictionary<String, byte[]> zipFile)
        {
            // For example, "/css/main.css" becomes "css/main.css" to match the stored entry key.
            path = path.TrimStart('/');
    
            byte[] bytes;

            if (zipFile.TryGetValue(path, out bytes))
            {
                // A read-only stream over the shared cached array keeps callers from changing the
                // bytes that later requests will see.
                return new MemoryStream(bytes, false);
            }

            return null;
        }

        internal static void ReleaseCache(String zipKey)
        {
            try
            {
                zipKey = zipKey.ToUpper();
                ConcurrentDictionary<String, byte[]> cacheEntry;

                // A null key makes ToUpper throw, and the empty catch swallows that, so a bad key
                // is simply ignored.
                if (sZipFiles.TryRemove(zipKey, out cacheEntry))
                {
                    cacheEntry.Clear();
                }                    
            }
            catch { }
        }
    }
}
