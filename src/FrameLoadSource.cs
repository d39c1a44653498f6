/*
 * Names what started a frame load, such as a link click, an explicit call, a subframe, a form
 * submit or a reload; values number from zero.
 */
namespace Autodesk.Inventor.WebBrowser;

public enum FrameLoadSource
{
    LinkClicked,
    Explicit,
    AutoSubFrame,
    ManualSubFrame,
    FormSubmit,
    Reload
}
