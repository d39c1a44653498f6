/*
 * Builds new IManagedWebBrowser instances, so callers can create browsers without naming a
 * concrete type.
 */
namespace Autodesk.Inventor.WebBrowser;

public interface IManagedWebBrowserFactory
{
    IManagedWebBrowser CreateManagedWebBrowser();
}
