// Stand-in for the browser engine provider: the class that the library creates by name.
namespace Autodesk.Inventor.WebBrowserWV2
{
    /// <summary>
    /// Created by the library when it loads this assembly; hands the library its service provider.
    /// </summary>
    public class ModuleInterface
    {
        public ModuleInterface()
        {
            Autodesk.Inventor.WebBrowser.ModuleInterface.SetWebBrowserServiceProvider(new WebBrowserServiceProvider());
        }
    }
}
