namespace Autodesk.Inventor.WebBrowser;

/// <summary>
/// Provides a callback interface to capture drag events made on the browser.
/// </summary>
public interface IDragCallback
{
    /// <returns>Return false to allow the drag; true to cancel it.
    /// </returns>
    bool OnDragEnter();

    /// <summary>
    /// Takes no arguments, so it only signals that the draggable regions changed.
    /// </summary>
    void OnDraggableRegionsChanged();
}
