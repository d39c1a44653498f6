/*
 * Lists where a browser was asked to open a target; Unknown is zero, so it is the default value.
 */
namespace Autodesk.Inventor.WebBrowser;

public enum WindowOpenDisposition
{
    Unknown,
    CurrentTab,
    SingletonTab,
    NewForegroundTab,
    NewBackgroundTab,
    NewPopup,
    NewWindow,
    SaveToDisk,
    OffTheRecord,
    IgnoreAction,
}
