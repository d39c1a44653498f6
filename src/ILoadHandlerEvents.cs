/*
 * Receives load notifications for a browser user control: frame load start and end, load errors
 * and loading-state changes, each passed the control that raised it along with its event-args
 * object.
 */
namespace Autodesk.Inventor.WebBrowser;

public interface ILoadHandlerEvents
{
    void OnFrameLoadEnd(
        InvWebBrowserUserControl browserUserControl,
        InvFrameLoadEndEventArgs frameLoadEndArgs);

    void OnFrameLoadStart(
        InvWebBrowserUserControl browserUserControl,
        InvFrameLoadStartEventArgs frameLoadStartArgs);

    void OnLoadError(
        InvWebBrowserUserControl browserUserControl,
        InvLoadErrorEventArgs loadErrorArgs);

    void OnLoadingStateChange(
        InvWebBrowserUserControl browserUserControl,
        InvLoadingStateChangedEventArgs loadingStateChangedArgs);
}
