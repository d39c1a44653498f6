/*
 * Routes custom-scheme content requests: the constructor fills a dictionary with one handler per
 * scheme, and GetRequestContent forwards the filename and scheme data to the handler registered
 * for the requested scheme.
 */
using System;
using System.Collections.Generic;

namespace Autodesk.Inventor.WebBrowser
{
	/// <summary>
	/// AllowMultiple lets one class carry several schemes.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class CustomSchemeAttribute : Attribute
	{
		public ECustomScheme Scheme { get; set; }
	}
	sealed public class CustomSchemeStream
	{
		public CustomSchemeStream(System.IO.Stream stream, string filename) 
		{
			Stream = stream;
			FileName = filename;
		}
		public System.IO.Stream Stream { get; private set; } = null;
		public string FileName { get; private set; } = null;
		public bool AutoDisposeStream { get; private set; } = true;
	}

	internal class CustomSchemes : ICustomSchemeCallback
	{
		private Dictionary<ECustomScheme, ICustomSchemeCallback> _customSchemeCallbacks = new();

		public CustomSchemes()
		{
			_BuildCustomSchemeCallbacks();
		}

		private void _BuildCustomSchemeCallbacks()
		{
			_customSchemeCallbacks.Add(ECustomScheme.CSN_INVDLGSPAGES, new DlgsSupport.DlgsProtocolSchemeHandler());
			// Dictionary.Add throws on a duplicate key, so each scheme can be registered only
			// once.
			_customSchemeCallbacks.Add(ECustomScheme.CSN_LOCALFILE, new localfile.LocalFileSchemeHandler());
		}

		public CustomSchemeStream GetRequestContent(string filename, ECustomScheme scheme, string schemeData)
        {
            // An unregistered scheme makes the indexer throw KeyNotFoundException, so it returns
            // null, the same as an exception from a handler.
            try
            {
                return _customSchemeCallbacks[scheme].GetRequestContent(filename, scheme, schemeData);
            }
            catch (Exception ex)
            {
                return null;
            }
        }
	}
}
