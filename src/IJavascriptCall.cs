/*
 * Completes a pending JavaScript call with a failure, a command success, or a string, bool or int
 * query result; each reports back as a bool.
 */
namespace Autodesk.Inventor.WebBrowser;

public interface IJavascriptCall
{
    bool RespondFailed();
    bool RespondCommandSuccess();
    bool RespondQuery(string response);
    bool RespondQuery(bool response);
    bool RespondQuery(int response);
}
