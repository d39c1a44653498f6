using System;
using System.Collections.Generic;

namespace Autodesk.Inventor.WebBrowser.DlgsSupport
{
    /// <summary>
    /// Compares strings ignoring case, so zip file names and entry paths match in any case.
    /// </summary>
    class CaseInsensitiveEqualityComparer : IEqualityComparer<String>
    {
        public static CaseInsensitiveEqualityComparer Instance { get; } = new CaseInsensitiveEqualityComparer();

        public bool Equals(String x, String y)
        {
            return StringComparer.OrdinalIgnoreCase.Equals(x, y);
        }

        public int GetHashCode(String obj)
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(obj);
        }
    }
}
