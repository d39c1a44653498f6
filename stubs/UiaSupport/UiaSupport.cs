// Stand-in for the outside UI Automation support library: only the members the browser control calls.
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;

namespace Autodesk.UiaSupport
{
    /// <summary>
    /// Calls into the Windows UI Automation core.
    /// </summary>
    public static class UiaCoreProviderApi
    {
        /// <summary>
        /// True when any UI Automation client is listening for events.
        /// </summary>
        [DllImport("UIAutomationCore.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool UiaClientsAreListening();
    }

    public static class UIASupport
    {
        /// <summary>
        /// Raises the value-property change for the element through its WPF automation peer.
        /// </summary>
        public static void RaiseValueChangeEvent(UIElement element, string oldValue, string newValue)
        {
            AutomationPeer peer = UIElementAutomationPeer.CreatePeerForElement(element);
            peer?.RaisePropertyChangedEvent(ValuePatternIdentifiers.ValueProperty, oldValue, newValue);
        }
    }
}
